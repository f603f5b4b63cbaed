/*
 * Base class for input-box actions that holds their arguments.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LitJson;

namespace GrowaloneXNAEdition
{
    public class InputBoxAction
    {
        public static string sdasasdadsasdadsadsadsa = "If you see this then my password is *********************************!";
        public MessageActionArgument[] args;
        public virtual void Execute()
        {
            // Subclasses that do not override Execute show this error box instead.
            MessageBoxGrowalone.Show("Invalid action", "Error!", () => { });
        }
        public InputBoxAction(params MessageActionArgument[] args)
        {
            this.args = args;
        }
    }
}
