/*
 * Wraps the Visual Basic InputBox so callers receive the typed text through a callback instead of
 * a return value.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LitJson;

namespace GrowaloneXNAEdition
{
    public class InputBoxGrowalone
    {
        /// <summary>
        /// Shows an initialized InputBox
        /// </summary>
        public static void ShowInputBox(string prompt, string title, Action<string> whatComesNext)
        {
            // With a null callback the method returns before any dialog is shown.
            if (whatComesNext == null) return;
            // The -1 positions leave placement to the default; InputBox returns an empty string on
            // Cancel, so the callback cannot tell Cancel from an empty entry.
            whatComesNext(Microsoft.VisualBasic.Interaction.InputBox(prompt, title, "", -1, -1));
        }

        /// <summary>
        /// Shows an initiaized InputBox
        /// </summary>
        public static void ShowInputBox(string prompt, string title, string DefaultResponse, Action<string> whatComesNext)
        {
            if (whatComesNext == null) return;
            whatComesNext(Microsoft.VisualBasic.Interaction.InputBox(prompt, title, DefaultResponse, -1, -1));
        }
    }
}
