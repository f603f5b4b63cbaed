/*
 * Draws and measures text with a fixed-width bitmap font, where each character is an 8-pixel
 * square cell in one spritesheet picked by its character code. The constructor stores the
 * SpriteBatch and loads the sheet, so DrawString only issues Draw calls inside a batch the caller
 * has begun.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GrowaloneXNAEdition
{
	public class FontEngine
	{
		public Microsoft.Xna.Framework.Graphics.Texture2D spritesheet;
		public SpriteBatch spriteBatch;
		public byte LetterWidth = 8;
		public FontEngine(SpriteBatch sb, Microsoft.Xna.Framework.Content.ContentManager Content)
		{
			spriteBatch = sb;
			LoadContent(Content);
		}
		public void LoadContent(Microsoft.Xna.Framework.Content.ContentManager Content)
		{
			spritesheet = Program.LoadTexture2D(Content, "Fonts/font");
		}
		public Vector2 MeasureString(string text, float scale)
		{
			int ofx = 0;
			int ofy = 0;
			int width = 0;
			for(int i = 0; i < text.Length; i++){
				Char c = text[i];
				if (c != '\n') {

					// Scale is truncated to an int, so 1.5 advances like 1 and anything below 1
					// advances by zero.
					ofx += LetterWidth * (int)scale;
					width = Math.Max(width, ofx);
				} else {
					ofx = 0;
					ofy += LetterWidth * (int)scale;
				}
			}
			return new Vector2(width, ofy);
		}
		public void DrawString(string text, float scale, Vector2 position)
		{
			int ofx = 0;
			int ofy = 0;
			for (int i = 0; i < text.Length; i++) {
				Char c = text [i];
				if (c != '\n') {
					// Cells run row-major across the sheet; with a 128-wide sheet, 'A' (65) gives
					// 520, so x = 520 % 128 = 8 and y = 520 / 128 * 8 = 32. Convert.ToByte throws
					// for characters above 255.
					spriteBatch.Draw (spritesheet, new Rectangle ((int)position.X + ofx, (int)position.Y + ofy, LetterWidth * (int)scale, LetterWidth * (int)scale), 
						new Rectangle?(new Rectangle (Convert.ToByte (c) * LetterWidth % spritesheet.Width, Convert.ToByte (c) * LetterWidth / spritesheet.Width * LetterWidth, LetterWidth, LetterWidth)), Color.White);
					ofx += LetterWidth * (int)scale;
				} else {
					// A newline returns to the left edge and moves down one scaled cell.
					ofx = 0;
					ofy += LetterWidth * (int)scale;
				}
			}
		}
	}
}
