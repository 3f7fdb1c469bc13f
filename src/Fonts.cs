/*
 * Loads four sprite fonts into shared static fields and draws text centered on the viewport or
 * inside a rectangle. Init must run with a content manager before any draw call reads those
 * fields. The wrapping variant breaks text into lines narrower than 80% of the viewport width. It
 * then stacks those lines around the vertical center, with each line centered horizontally.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Ixmetix
{
    static class Fonts
    {
        public static SpriteFont menufont;
        public static SpriteFont storyfont;
        public static SpriteFont creditstextfont;
        public static SpriteFont creditstitlefont;

        public static void Init(ContentManager cm)
        {
            menufont = cm.Load<SpriteFont>("Fonts\\MenuFont");
            storyfont = cm.Load<SpriteFont>("Fonts\\StoryFont");
            creditstextfont = cm.Load<SpriteFont>("Fonts\\CreditsTextFont");
            creditstitlefont = cm.Load<SpriteFont>("Fonts\\CreditsTitleFont");
        }

        /// <summary>
        /// Places the text by halving the leftover space on each axis. For example, a 200-wide
        /// string on an 800-wide viewport starts at x = 300. Text larger than the viewport gets a
        /// negative offset and is clipped on both sides.
        /// </summary>
        public static void DrawCentered(SpriteBatch spriteBatch, SpriteFont font, string text, Color color)
        {
            Vector2 size = font.MeasureString(text);
            Vector2 position =
                new Vector2(
                    (spriteBatch.GraphicsDevice.Viewport.Width - size.X) / 2,
                    (spriteBatch.GraphicsDevice.Viewport.Height - size.Y) / 2);

            spriteBatch.DrawString(font, text, position, color);
        }

        /// <summary>
        /// Same halving as the viewport version, but offset by the rectangle's origin so the text
        /// centers inside rect instead of on screen.
        /// </summary>
        public static void DrawCentered(SpriteBatch spriteBatch, SpriteFont font, string text, Rectangle rect, Color color)
        {
            Vector2 size = font.MeasureString(text);
            Vector2 position =
                new Vector2(
                    rect.X + (rect.Width - size.X) / 2,
                    rect.Y + (rect.Height - size.Y) / 2);

            spriteBatch.DrawString(font, text, position, color);
        }

        public static void DrawCenteredWrap(SpriteBatch spriteBatch, SpriteFont font, string text, Color color)
        {
            List<string> lines = new List<string>();

            // For example, an 800-wide viewport gives a maxwidth of 640.
            int maxwidth = (int)Math.Floor(spriteBatch.GraphicsDevice.Viewport.Width * 0.8f);

            if (font.MeasureString(text).X < maxwidth)
            {
                lines.Add(text);
            }
            else
            {
                // Splitting on single spaces keeps empty entries where spaces repeat, and those
                // entries still add separators to the line.
                string[] words = text.Split(' ');

                for (int wordIdx = 0; wordIdx < words.Length; )
                {
                    int wordsOnLine = 0;
                    string line = string.Empty;

                    // Greedy fill: wordIdx is shared with the outer loop. A break leaves it on the
                    // word that did not fit, so that word starts the next line.
                    for (; wordIdx < words.Length; wordIdx++)
                    {
                        string longerline = line;
                        // Two spaces follow a word ending in '.', '?' or '!', otherwise one space,
                        // and the measured width includes this extra space.
                        if (longerline.Length < 1)
                            longerline += words[wordIdx];
                        else if (longerline[longerline.Length - 1] == '.' || longerline[longerline.Length - 1] == '?' || longerline[longerline.Length - 1] == '!')
                            longerline += "  " + words[wordIdx];
                        else
                            longerline += ' ' + words[wordIdx];

                        // The first word on a line is always accepted, even if it is wider than
                        // maxwidth. This guarantees wordIdx advances, so the outer loop cannot
                        // spin forever.
                        if (wordsOnLine > 0 && font.MeasureString(longerline).X > maxwidth)
                            break;

                        line = longerline;
                        wordsOnLine++;
                    }

                    lines.Add(line);
                }
            }

            // Line height is the first line's height plus 10%, and the whole block is centered
            // vertically. For example, 3 lines at 30 px each give a height of 33; on a 600-high
            // viewport they start at (600 - 99) / 2 = 250.5.
            float lineheight = font.MeasureString(lines[0]).Y * 1.1f;
            float lineposy = (spriteBatch.GraphicsDevice.Viewport.Height - lineheight * lines.Count) / 2;
            foreach (string line in lines)
            {
                spriteBatch.DrawString(
                    font,
                    line,
                    new Vector2(
                        (spriteBatch.GraphicsDevice.Viewport.Width - font.MeasureString(line).X) / 2,
                        lineposy),
                    color);
                lineposy += lineheight;
            }
        }
    }
}
