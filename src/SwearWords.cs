using System;
using System.Text.RegularExpressions;

namespace GrowaloneXNAEdition
{
    public static class SwearWords
    {
        // swear words currently are only considered racist slurs, explicit sexual words, or other religious insults (however, some of them are usually used in normal contexts which I also could not censor.)
        public static string swearwordsregex = @"(fuck|shit|bitch|slut|cunnilingus|annilingus|anilingus|g-spot|g spot|anus|scrotum|pussy|penis|porn|klux|dick|1488|heil|hitler|kkk|ku|pula|faggot|faggots|pizda|vittu|nigger|nigga|cunt|suka|blyat|cyka|asshole|tits|titties|tit|titty|tiddies|cock|blowjob|jackass|jack off|jerk off|cum)";

        /// <summary>
        /// The pattern has no word boundaries, so matches inside longer words are masked too. Every
        /// match, whatever its length or case, becomes four '#'. Null input throws.
        /// </summary>
        public static string Censor(this string i)
        {
            Regex swearWords = new Regex(swearwordsregex, RegexOptions.IgnoreCase);
            return swearWords.Replace(i, "####");
        }
    }
}
