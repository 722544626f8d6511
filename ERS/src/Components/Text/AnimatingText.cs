/*
 * Draws a line of text with a shadow offset to its left, and the colors of both pulse back and
 * forth between an off and an on color. Each UpdateText call moves a timer up to the interval and
 * back down to zero. It turns the timer into a fraction and blends both the text and shadow colors
 * by it. Nothing updates or draws until Visible is set, and ChangeText keeps the text's center
 * fixed when the string changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace ERS.Components.Text
{
    public class AnimatingText
    {
        /// <summary>
        /// Horizontal shadow offset; the shadow is drawn this far left of the text.
        /// </summary>
        private const float _shadowSpacing = 1.5f;

        private string text = string.Empty;
        private Vector2 position = Vector2.Zero;
        private float scale = 1;

        private Color colorOn = Color.White;
        private Color colorOff = Color.Black;
        private Color currentColor = Color.White;

        private Color shadowColorOn = Color.White;
        private Color shadowColorOff = Color.Black;
        private Color currentShadowColor = Color.White;

        /// <summary>
        /// Milliseconds for one swing from off to on; it must be above zero because the rate
        /// divides by it.
        /// </summary>
        private float interval = 0;
        private float elapsedTime = 0;

        private SpriteFont font;

        /// <summary>
        /// True while the timer counts back down toward zero.
        /// </summary>
        private bool negativeRate = false;
        private bool visible;

        #region Properties

        public bool Visible { get { return visible; } set { visible = value; } }

        #endregion

        public AnimatingText(string text, Vector2 position, float scale, Color colorOn, Color colorOff, Color shadowColorOn, Color shadowColorOff, float interval, SpriteFont font)
            : base()
        {
            this.text = text;
            this.position = position;
            this.scale = scale;

            this.colorOn = colorOn;
            this.colorOff = colorOff;
            // Both colors start at their off values until the first visible update.
            this.currentColor = colorOff;

            this.shadowColorOn = shadowColorOn;
            this.shadowColorOff = shadowColorOff;
            this.currentShadowColor = shadowColorOff;

            this.interval = interval;
            this.elapsedTime = 0;

            this.font = font;
        }

        public void UpdateText(GameTime gameTime)
        {
            if (visible)
            {
                float rate = CalculateRate(gameTime);

                // Each channel is blended separately and cast back to a byte, truncating: on R
                // 255, off R 0 and rate 0.5 give red 127.
                currentColor = new Color(
                    (byte)LinearInterpolation(rate, colorOn.R, colorOff.R),
                    (byte)LinearInterpolation(rate, colorOn.G, colorOff.G),
                    (byte)LinearInterpolation(rate, colorOn.B, colorOff.B),
                    (byte)LinearInterpolation(rate, colorOn.A, colorOff.A)
                );

                currentShadowColor = new Color(
                    (byte)LinearInterpolation(rate, shadowColorOn.R, shadowColorOff.R),
                    (byte)LinearInterpolation(rate, shadowColorOn.G, shadowColorOff.G),
                    (byte)LinearInterpolation(rate, shadowColorOn.B, shadowColorOff.B),
                    (byte)LinearInterpolation(rate, shadowColorOn.A, shadowColorOff.A)
                );
            }
        }

        public void ChangeText(string text)
        {
            // Both branches shift X by half the scaled width difference: old width 100, new 60 and
            // scale 1 move X right by 20, so the center stays put.
            if (font.MeasureString(this.text).X > font.MeasureString(text).X)
            {
                this.position.X += ((font.MeasureString(this.text).X * scale) - (font.MeasureString(text).X * scale)) / 2;
            }
            else
            {
                this.position.X -= ((font.MeasureString(text).X * scale) - (font.MeasureString(this.text).X * scale)) / 2;
            }
            this.text = text;
        }

        public void DrawText(SpriteBatch sb)
        {
            if (visible)
            {
                // The shadow is drawn first with the larger layer depth, so it sits behind the
                // text whether the batch draws in call order or sorts back to front.
                sb.DrawString(font, text, new Vector2(position.X - _shadowSpacing, position.Y), currentShadowColor, 0, Vector2.Zero, scale, SpriteEffects.None, .11f);
                sb.DrawString(font, text, position, currentColor, 0, Vector2.Zero, scale, SpriteEffects.None, .10f);
            }
        }

        private float CalculateRate(GameTime gameTime)
        {
            if (!negativeRate)
            {
                // The timer counts up to interval, clamps there and turns around; any overshoot is
                // dropped, not carried into the way back.
                elapsedTime += gameTime.ElapsedGameTime.Milliseconds;

                if (elapsedTime > interval)
                {
                    elapsedTime = interval;
                    negativeRate = true;
                }
            }
            else
            {
                elapsedTime -= gameTime.ElapsedGameTime.Milliseconds;

                if (elapsedTime < 0)
                {
                    elapsedTime = 0;
                    negativeRate = false;
                }
            }

            // Returns a value from 0 to 1: rate 0 gives the off colors and 1 gives the on colors.
            return elapsedTime / interval;
        }

        private static float LinearInterpolation(float rate, float targetValue, float baseValue)
        {
            // Weights targetValue by rate and baseValue by the rest: rate 0.25 with 200 and 100
            // gives 125.
            return (targetValue * rate) + (baseValue * (1.0f - rate));
        }
    }
}
