/*
 * Emulates touch input with the mouse. GetState yields a one-touch collection at the cursor while
 * the left button is held and an empty one otherwise. IntersectsTouch reports whether any pressed
 * or moved touch lies inside a rectangle, so the two together give mouse-driven hit tests.
 */
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using System;

namespace GrowaloneXNAEdition
{
    public static class VirtualTouchPanel
    {
        public static TouchCollection GetState()
        {
            // Helper class for mouse-to-touch emulation.
            MouseState vms = Mouse.GetState();

            // Touch id 0 with Pressed as both its current and previous state, so a held button
            // reads as a fresh press on every call rather than as Moved.
            TouchLocation touchLocation = new TouchLocation(0, TouchLocationState.Pressed, vms.Position.ToVector2(), TouchLocationState.Pressed, Microsoft.Xna.Framework.Vector2.Zero);

            TouchCollection c;
            if (vms.LeftButton == ButtonState.Pressed)
                c = new TouchCollection(new TouchLocation[] { touchLocation });
            else
                c = new TouchCollection();

            return c;
        }

        public static bool IntersectsTouch(this Microsoft.Xna.Framework.Rectangle rectangle, TouchCollection touchCollection)
        {
            foreach (var item in touchCollection)
            {
                // Released touches never match.
                if (rectangle.Contains(item.Position) && (item.State == TouchLocationState.Pressed || item.State == TouchLocationState.Moved))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
