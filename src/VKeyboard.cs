/*
 * Returns the real keyboard state, except that while the shared script processor reports no user
 * control, W, A and D are removed from the pressed set and every other key passes through.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace GrowaloneXNAEdition
{
    internal class VKeyboard
    {
        public static KeyboardState GetState(Growalone growalone)
        {
            if (Growalone.scriptProcessor.UserControl)
            {
                return Keyboard.GetState();
            }
            else
            {
                KeyboardState vks = Keyboard.GetState();
                List<Keys> l = vks.GetPressedKeys().ToList();
                if (l.Contains(Keys.W))
                    l.Remove(Keys.W);
                if (l.Contains(Keys.A))
                    l.Remove(Keys.A);
                if (l.Contains(Keys.D))
                    l.Remove(Keys.D);
                // Rebuilding the state from the filtered list lets callers keep using IsKeyDown on
                // the result.
                return new KeyboardState(l.ToArray());
            }
        }
    }
}
