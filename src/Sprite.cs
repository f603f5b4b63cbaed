/*
 * Base sprite holding a texture and an animation timer; Update and Draw do nothing unless a
 * subclass overrides them, as PlayerSprite does.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LitJson;

namespace GrowaloneXNAEdition
{
    public class Sprite
    {
        public Texture2D texture;
        public float fTimer;
        public Sprite(Texture2D sprite)
        {
            texture = sprite;
            fTimer = 0.0f;
        }
        public virtual void Update(Growalone growalone, float fElapsedTime)
        {
        }
        public virtual void Draw(SpriteBatch spriteBatch, float fElapsedTime, int PositionX, int PositionY, Color color)
        {
        }
    }
}
