/*
 * Particles hold X/Y pixel positions in world space. Update moves or fades each one by a fixed
 * step per call. Draw subtracts the camera offset, scaled by 32, to place it on screen. Block
 * particles fall, smoke rises, textured ones stay put, and death particles drift upward while
 * fading.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace GrowaloneXNAEdition
{
    [Serializable]
    public class Particle
    {
        public int X = 0;
        public int Y = 0;

        public Particle()
        {

        }

        public Particle(int X, int Y, int tileID)
        {

        }

        public virtual void Draw(Growalone game, Color color)
        {
        }

        public virtual void Update(Growalone game)
        {
        }
    }

    public class FlyoutParticle : Particle
    {
        public int pixel_vel_y = 0;
    }

    [Serializable]
    public class BlockParticle : Particle
    {
        public int tile = 0;
        public int alpha = 255;

        public BlockParticle() : base()
        {

        }

        public BlockParticle(int X, int Y, int tileID) : base()
        {
            this.X = X;
            this.Y = Y;
            this.tile = tileID;
        }

        /// <summary>
        /// Screen position is the world pixel minus the offset times 32; e.g. X 400 with fOffsetX
        /// 10 draws at 80. The caller's color supplies RGB and this particle supplies alpha.
        /// </summary>
        public override void Draw(Growalone game, Color color)
        {
            game.spriteBatch.Draw(game.flatPanel, new Rectangle((int)(X - game.platformer.fOffsetX * 32), (int)(Y - game.platformer.fOffsetY * 32), 2, 2), Color.FromNonPremultiplied(color.R, color.G, color.B, alpha));
        }

        public override void Update(Growalone game)
        {
            // Moves down a fixed 4 pixels each Update.
            Y += 4;
        }
    }

    [Serializable]
    public class SmokeParticle : Particle
    {
        public SmokeParticle() : base()
        {

        }

        public SmokeParticle(int X, int Y) : base()
        {
            this.X = X;
            this.Y = Y;
        }

        public override void Draw(Growalone game, Color color)
        {
            // Ignores the color argument and always draws black.
            game.spriteBatch.Draw(game.flatPanel, new Rectangle((int)(X - game.platformer.fOffsetX * 32), (int)(Y - game.platformer.fOffsetY * 32), 2, 2), Color.Black);
        }

        public override void Update(Growalone game)
        {
            Y -= 4;
        }
    }

    [Serializable]
    public class TexturedParticle : Particle
    {
        public Rectangle sRect;

        public TexturedParticle(int X, int Y, int oX, int oY, int w, int h) : base()
        {
            this.X = X;
            this.Y = Y;
            this.sRect = new Rectangle(oX, oY, w, h);
        }

        public override void Draw(Growalone game, Color color)
        {
            // The sRect region of the particle sheet is squeezed into a 2x2 screen square.
            game.spriteBatch.Draw(game.particles, new Rectangle((int)(X - game.platformer.fOffsetX * 32), (int)(Y - game.platformer.fOffsetY * 32), 2, 2), sRect, Color.White);
        }

        public override void Update(Growalone game)
        {

        }
    }

    [Serializable]
    public class DeathParticle : TexturedParticle
    {
        public float alpha = 255;

        public DeathParticle(int X, int Y, int oX, int oY, int w, int h) : base(X, Y, oX, oY, w, h)
        {

        }

        public override void Draw(Growalone game, Color color)
        {
            // Drawn at 32x32 rather than 2x2, with the float alpha truncated to int.
            game.spriteBatch.Draw(game.particles, new Rectangle((int)(X - game.platformer.fOffsetX * 32), (int)(Y - game.platformer.fOffsetY * 32), 32, 32), sRect, Color.FromNonPremultiplied(255, 255, 255, (int)alpha));
        }

        public override void Update(Growalone game)
        {
            // Each Update lowers alpha by 1 and lifts the particle 1 pixel, so from 255 it is
            // fully transparent after 255 Updates, 255 pixels above its start.
            alpha -= 1;
            Y -= 1;
        }
    }
}
