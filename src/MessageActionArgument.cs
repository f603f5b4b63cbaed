/*
 * Carries one int, string or bool value to a dialog action.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LitJson;

namespace GrowaloneXNAEdition
{
    public class MessageActionArgument
    {
        public int IntParam;
        public string StringParam;
        public bool BoolParam;
        /// <summary>
        /// Each constructor sets only its own field; the other two keep their defaults of 0, null
        /// or false.
        /// </summary>
        public MessageActionArgument(int param)
        {
            IntParam = param;
        }
        public MessageActionArgument(string param)
        {
            StringParam = param;
        }
        public MessageActionArgument(bool param)
        {
            BoolParam = param;
        }
    }
}
