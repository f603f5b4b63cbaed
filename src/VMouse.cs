/*
 * Returns the mouse state unmodified; the UI elements poll the mouse through it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    public class VMouse
    {
        public static MouseState GetState()
        {
            MouseState vms = Mouse.GetState();

            return vms;
        }
    }
}
