/*
 * A static array of name fragments; the entry "Zero" appears twice, so a uniform pick by index
 * lands on it twice as often as on any other entry.
 */
namespace GrowaloneXNAEdition
{
    public static class Utils
    {
        public static string[] nameVariants = new string[]
        {
            "You", "Duck", "Smile", "Squish", "Tor", "Rat", "Zero", "Lite", "Joy", "Smell", "Sickle", "Pie", "Bill", "Head", "Snake", "Wave", "Death",
            "Brave", "Watch", "Banana", "Fire", "Grow", "Dawn", "Fairy", "Burp", "Mouse", "Bucks", "Bad", "Einst", "Len", "Grip", "Tickle", "Pickle",
            "Cry", "Fun", "Luck", "Gar", "Cake", "Shiny", "Board", "Wiggle", "Bob", "Tiny", "Dar", "Good", "Zero", "Krazy", "Punch", "Azure", "Solid", "Laugh", "Flash"
        };
    }
}
