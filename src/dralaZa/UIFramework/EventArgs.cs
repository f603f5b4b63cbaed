/*
 * Carry a single character or a single Keys value as event data.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace dralaZa.UIFramework
{
    public class CharacterEventArgs : EventArgs
    {
        public char Character;
    }

    public class KeyEventArgs : EventArgs
    {
        public Keys KeyCode;
    }
}
