using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ObneRa;
using ERS.Components.Text;
using System.Linq;

namespace ERS.Components.Entity
{
    /// <summary>
    /// A class which holds the animation sequences needed for a text bar.
    /// </summary>
    public class TextBarSequenceWrapper
    {
        #region Constants
        // Text
        protected const float TEXT_SCALE = 1.25f;
        /// <summary>
        /// Interval handed to AnimatingText, which uses it with the on and off colours.
        /// </summary>
        protected const float TEXT_INTERVAL = 1000f;
        /// <summary>
        /// Extra downward shift for the text; half of it, 2.5, is added to the centred Y position.
        /// </summary>
        protected const float TEXT_SPACING = 5f;

        // Color On
        protected Color TEXT_COLOR_ON = Color.White;

        // Color Off
        protected Color TEXT_COLOR_OFF = Color.WhiteSmoke;
        #endregion Constants

        #region Fields

        // Shadow Color On
        protected Color TEXT_SHADOW_COLOR_ON = Color.Black;

        // Shadow Color Off
        protected Color TEXT_SHADOW_COLOR_OFF = Color.Gray;
        /// <summary>
        /// Owned box animation; Update and Draw always advance it before the text.
        /// </summary>
        SequenceEntity textBarAnimation;
        AnimatingText textAnimation;
        SpriteFont font;

        // Which text to render
        string text;
        #endregion Fields

        #region Properties
        /// <summary>
        /// The animation of the text bar.
        /// </summary>
        public SequenceEntity Animation
        {
            // The same instance given to the constructor, so outside changes to it affect this
            // bar.
            get { return textBarAnimation; }
        }

        /// <summary>
        /// The animating text of the text bar.
        /// </summary>
        public AnimatingText TextAnimation
        {
            // Built in the constructor, so never null after construction.
            get { return textAnimation; }
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Constructs a new box wrapper.
        /// </summary>
        /// <param name="textBarAnimation">The current animation of the box.</param>
        public TextBarSequenceWrapper(SequenceEntity textBarAnimation, SpriteFont font, string text)
        {
            // The first block of the first chain sets the box the text is centred in, so the
            // sequence must have at least one chain and one block or ElementAt throws.
            this.textBarAnimation = textBarAnimation;
            this.font = font;
            // The text is measured only in this constructor, so the position below follows this
            // string.
            this.text = text;
            // Calculate the position of the text
            var pos = new Vector2(textBarAnimation.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X + 
                ((textBarAnimation.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width - 
                font.MeasureString(text).X * TEXT_SCALE) / 2),
                textBarAnimation.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y +
                ((textBarAnimation.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height -
                font.MeasureString(text).Y * TEXT_SCALE) / 2) + TEXT_SPACING / 2);

            // Initialize the text animation
            textAnimation = new AnimatingText(text, pos, TEXT_SCALE, TEXT_COLOR_ON, TEXT_COLOR_OFF, 
                TEXT_SHADOW_COLOR_ON, TEXT_SHADOW_COLOR_OFF, TEXT_INTERVAL, font);
            // Starts visible, matching the state Show and Reset leave it in.
            textAnimation.Visible = true;
        }
        #endregion Constructor

        #region Logic
        /// <summary>
        /// Updates the current animation.
        /// </summary>
        /// <param name="gameTime">The game timing.</param>
        public void Update(GameTime gameTime)
        {
            // Update the current text box
            textBarAnimation.Update(gameTime);

            // Update the current text
            textAnimation.UpdateText(gameTime);
        }

        /// <summary>
        /// Changes the text of the current text bar.
        /// </summary>
        /// <param name="text">The new text to display.</param>
        public void ChangeText(string text)
        {
            // Only the text changes; the centred position worked out in the constructor stays as
            // it was.
            textAnimation.ChangeText(text);
        }

        /// <summary>
        /// Changes the current text bar to the dominant sequence
        /// and the text to visible.
        /// </summary>
        public void Show()
        {
            // Assumes the sequence holds a chain named "Idle".
            textBarAnimation.ChangeSequence("Idle");
            textAnimation.Visible = true;
        }

        /// <summary>
        /// Changes the current text bar to the not active sequence
        /// and the text to not visible.
        /// </summary>
        public void Hide()
        {
            // Box and text are hidden together so neither is left on screen alone.
            textBarAnimation.ChangeSequence(string.Empty);
            textAnimation.Visible = false;
        }

        /// <summary>
        /// Changes the current text bar to the starting sequence,
        /// but the text to be kept visible.
        /// </summary>
        public void Reset()
        {
            // Same steps as Show; callers may use either name.
            textBarAnimation.ChangeSequence("Idle");
            textAnimation.Visible = true;
        }

        /// <summary>
        /// Draws the current animation and text bar.
        /// </summary>
        /// <param name="batch">The current batch.</param>
        public void Draw(SpriteBatch batch)
        {
            // Draw the current text bar
            textBarAnimation.Draw(batch);

            // Draw the text
            textAnimation.DrawText(batch);
        }
        #endregion Logic
    }
}
