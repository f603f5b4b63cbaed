/*
 * Numeric helper for stepping a value toward a target.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LitJson;

namespace GrowaloneXNAEdition
{
    public class GrowaloneMath
    {
        public static float MoveTowards(float current, float target, float speed)
        {
            // Steps up by speed without passing target, e.g. current 4.5, target 5, speed 1 gives
            // 5; a current at or above target returns target directly.
            return current < target ? MathHelper.Min(current + speed, target) : target;
        }
    }
}
