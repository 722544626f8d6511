/*
 * Builds and animates the title screen. On load it takes the logo, five menu labels, a camel and
 * two palm trees from content, starts each on its idle or sway sequence and adds it to the shared
 * SequenceEntities list. It then measures a selection rectangle for each label from that label's
 * first sequence block and places the selection brackets on Start. Each Update counts down a
 * random delay, plays one randomly chosen rat animation on one of four rats, waits for it to
 * finish and then rearms the delay. UpdateSelection moves the brackets to the rectangle for the
 * chosen menu item, so LoadContent must run first because the rectangles are filled there.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ObneRa;
using ERS.Components.Entity;

namespace ERS.Components.Screens.Title
{
    /// <summary>
    /// Title menu manager. Only one rat animates at a time, and the ratActive and ratIndex fields
    /// track which one.
    /// </summary>
    public class TitleScreenManager : ScreenComponentManager
    {
        #region Constants

        private const string LOGO_SEQUENCE_ASSET = "Sequences/Title/Logo";
        private const string LOGO_SEQUENCE_IDLE_KEY = "Idle";
        private const string START_LABEL_SEQUENCE_ASSET = "Sequences/Title/StartLabel";
        private const string OPTIONS_LABEL_SEQUENCE_ASSET = "Sequences/Title/OptionsLabel";
        private const string RECORDS_LABEL_SEQUENCE_ASSET = "Sequences/Title/RecordsLabel";
        private const string TUTORIAL_LABEL_SEQUENCE_ASSET = "Sequences/Title/TutorialLabel";
        private const string CREDITS_LABEL_SEQUENCE_ASSET = "Sequences/Title/CreditsLabel";
        private const string STATIC_SEQUENCE_IDLE_KEY = "Idle";
        private const string CAMEL_SEQUENCE_ASSET = "Sequences/Title/Camel";
        private const string PALM_TREE1_SEQUENCE_ASSET = "Sequences/Title/PalmTree1";
        private const string PALM_TREE2_SEQUENCE_ASSET = "Sequences/Title/PalmTree2";
        private const string PALM_TREE_SEQUENCE_SWAY_KEY = "Sway";
        /// <summary>
        /// Bounds in milliseconds for the pause between rat animations. Random.Next excludes the
        /// upper bound, so delays run from 2000 to 9999 ms.
        /// </summary>
        private const int ANIMATION_MIN_INTERVAL = 2000;
        private const int ANIMATION_MAX_INTERVAL = 10000;

        #endregion

        #region Fields

        private SequenceEntity logo;

        private SequenceEntity startLabel;

        private SequenceEntity optionsLabel;

        private SequenceEntity recordsLabel;

        private SequenceEntity tutorialLabel;

        private SequenceEntity creditsLabel;

        private SequenceEntity camel;

        private SequenceEntity palmTree1;

        private SequenceEntity palmTree2;

        /// <summary>
        /// Milliseconds left before the next rat animation may start. It only decreases while no
        /// rat is playing.
        /// </summary>
        private float animationTimer = 0;

        /// <summary>
        /// Which of the four rats plays the current animation. It only matters while ratActive is
        /// true.
        /// </summary>
        private PlayerIndex ratIndex = PlayerIndex.One;

        /// <summary>
        /// True from the moment a rat animation starts until its sequence reports Done.
        /// </summary>
        private bool ratActive = false;

        /// <summary>
        /// Screen area of the Start label at the label's own pixel size. It is handed to the
        /// bracket methods when Start is selected.
        /// </summary>
        private Rectangle startSelectionRectangle;

        private Rectangle optionsSelectionRectangle;

        private Rectangle recordsSelectionRectangle;

        private Rectangle tutorialSelectionRectangle;

        private Rectangle creditsSelectionRectangle;

        #endregion

        #region Constructor

        /// <summary>
        /// Asks the base for no particles, turns on the hieroglyphics and rat flags and picks the
        /// Exit button guide.
        /// </summary>
        public TitleScreenManager(Game game, ContentManager content, SpriteBatch sb, 
            string backgroundAsset) : base(game, content, sb, 
            backgroundAsset, ParticleType.None)
        {
            this.HieroglyphicsFlag = true;
            this.ButtonGuide = ButtonGuideType.Exit;
            this.RatFlag = true;
        }

        #endregion

        #region Methods

        #region XNA Methods

        protected override void LoadContent()
        {
            base.LoadContent();

            // Each entity is loaded through Game.Content, switched to its starting sequence and
            // added to SequenceEntities. The labels and the camel use the Idle key, and the palm
            // trees use Sway.
            this.logo = this.Game.Content.Load<SequenceEntity>(
                LOGO_SEQUENCE_ASSET);
            this.logo.ChangeSequence(LOGO_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(this.logo);

            this.startLabel = this.Game.Content.Load<SequenceEntity>(
                START_LABEL_SEQUENCE_ASSET);
            this.startLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(this.startLabel);

            this.optionsLabel = this.Game.Content.Load<SequenceEntity>(
                OPTIONS_LABEL_SEQUENCE_ASSET);
            this.optionsLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(this.optionsLabel);

            this.recordsLabel = this.Game.Content.Load<SequenceEntity>(
                RECORDS_LABEL_SEQUENCE_ASSET);
            this.recordsLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(this.recordsLabel);

            this.tutorialLabel = this.Game.Content.Load<SequenceEntity>(
                TUTORIAL_LABEL_SEQUENCE_ASSET);
            this.tutorialLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(this.tutorialLabel);

            this.creditsLabel = this.Game.Content.Load<SequenceEntity>(
                CREDITS_LABEL_SEQUENCE_ASSET);
            this.creditsLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(this.creditsLabel);

            this.camel = this.Game.Content.Load<SequenceEntity>(
                CAMEL_SEQUENCE_ASSET);
            this.camel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(this.camel);

            this.palmTree1 = this.Game.Content.Load<SequenceEntity>(
                PALM_TREE1_SEQUENCE_ASSET);
            this.palmTree1.ChangeSequence(PALM_TREE_SEQUENCE_SWAY_KEY);
            this.SequenceEntities.Add(this.palmTree1);

            this.palmTree2 = this.Game.Content.Load<SequenceEntity>(
                PALM_TREE2_SEQUENCE_ASSET);
            this.palmTree2.ChangeSequence(PALM_TREE_SEQUENCE_SWAY_KEY);
            this.SequenceEntities.Add(this.palmTree2);

            Random rand = new Random();

            // The first rat animation waits between 2000 and 9999 ms after loading.
            this.animationTimer = rand.Next(ANIMATION_MIN_INTERVAL, 
                ANIMATION_MAX_INTERVAL);

            // The corner comes from the target position of the first block in the label's first
            // sequence chain, truncated to int, and the size comes from that block's texture
            // rectangle. ElementAt throws if the label has no chain or no block, so each label
            // asset needs at least one of each.
            this.startSelectionRectangle = new Rectangle(
                (int)this.startLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)this.startLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.Y,
                this.startLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                this.startLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Height);
            this.optionsSelectionRectangle = new Rectangle(
                (int)this.optionsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)this.optionsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.Y,
                this.optionsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                this.optionsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Height);
            this.recordsSelectionRectangle = new Rectangle(
                (int)this.recordsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)this.recordsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.Y,
                this.recordsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                this.recordsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Height);
            this.tutorialSelectionRectangle = new Rectangle(
                (int)this.tutorialLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)this.tutorialLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.Y,
                this.tutorialLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                this.tutorialLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Height);
            this.creditsSelectionRectangle = new Rectangle(
                (int)this.creditsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)this.creditsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TargetPosition.Y,
                this.creditsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                this.creditsLabel.SequenceChainDictionary.ElementAt(0).Value.
                SequenceBlocks.ElementAt(0).TextureRectangle.Height);
            // Start is the initial selection, so the brackets begin around it. Later moves go
            // through UpdateSelection.
            this.AddSelectionBrackets(this.startSelectionRectangle);
        }

        public override void Update(GameTime gameTime)
        {
            // Two phases share the expired timer: start a rat if none is active, otherwise wait
            // for the running one to finish. The timer does not count down while a rat plays.
            if (this.animationTimer <= 0)
            {
                if (!this.ratActive)
                {
                    // start a specific type of animation
                    this.ratActive = true;
                    // Seeded from the clock's tick count cast to int.
                    Random rand = new Random((int)DateTime.Now.Ticks);
                    // Values 0-99, 100-199 and 200-299 pick rats One to Three, and 300-499 fall to
                    // Four. Four therefore comes up twice as often as each other rat; for example,
                    // 350 selects Four.
                    int randValue = rand.Next(0, 500);
                    if (randValue < 100)
                    {
                        this.ratIndex = PlayerIndex.One;
                    }
                    else if (randValue < 200)
                    {
                        this.ratIndex = PlayerIndex.Two;
                    }
                    else if (randValue < 300)
                    {
                        this.ratIndex = PlayerIndex.Three;
                    }
                    else
                    {
                        this.ratIndex = PlayerIndex.Four;
                    }
                    // A second generator, seeded from the ticks shifted right by one so its seed
                    // differs from the first. The range 0-799 splits into four even bands of 200
                    // for bottom peek, side peek, fly and bounce; for example, 450 plays fly.
                    Random specificRand = new Random(
                        (int)(DateTime.Now.Ticks >> 1));
                    int specificRandValue = specificRand.Next(0, 800);
                    if (specificRandValue < 200)
                    {
                        this.Rats[this.ratIndex].ChangeSequence(
                            RAT_SEQUENCE_TITLE_BOTTOM_PEEK_KEY);
                    }
                    else if (specificRandValue < 400)
                    {
                        this.Rats[this.ratIndex].ChangeSequence(
                            RAT_SEQUENCE_TITLE_SIDE_PEEK_KEY);
                    }
                    else if (specificRandValue < 600)
                    {
                        this.Rats[this.ratIndex].ChangeSequence(
                            RAT_SEQUENCE_TITLE_FLY_KEY);
                    }
                    else
                    {
                        this.Rats[this.ratIndex].ChangeSequence(
                            RAT_SEQUENCE_TITLE_BOUNCE_KEY);
                    }
                }
                else
                {
                    // Checked every frame until the active sequence reports Done.
                    if (this.Rats[this.ratIndex].GetActiveSequence().Done)
                    {
                        // An empty key clears the rat's sequence. The rat is then marked inactive
                        // and the delay is drawn again from the same 2000-9999 ms range.
                        this.Rats[this.ratIndex].ChangeSequence(
                            String.Empty);
                        this.ratActive = false;
                        Random rand = new Random();
                        this.animationTimer = rand.Next(ANIMATION_MIN_INTERVAL,
                            ANIMATION_MAX_INTERVAL);
                    }
                }
            }
            else
            {
                // Subtracts the Milliseconds part of the elapsed frame time. A timer at 30 with a
                // 16 ms frame drops to 14, then to -2, and the following frame starts a rat.
                this.animationTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // Runs on every path, after the rat logic.
            base.Update(gameTime);
        }

        #endregion

        /// <summary>
        /// Maps the menu choice to its stored rectangle and moves the brackets there. A value that
        /// matches none of the five leaves the brackets where they are.
        /// </summary>
        public void UpdateSelection(SelectionType selection)
        {
            if (selection == SelectionType.Start)
            {
                this.UpdateSelectionBrackets(
                    this.startSelectionRectangle);
            }
            else if (selection == SelectionType.Options)
            {
                this.UpdateSelectionBrackets(
                    this.optionsSelectionRectangle);
            }
            else if (selection == SelectionType.Records)
            {
                this.UpdateSelectionBrackets(
                    this.recordsSelectionRectangle);
            }
            else if (selection == SelectionType.Tutorial)
            {
                this.UpdateSelectionBrackets(
                    this.tutorialSelectionRectangle);
            }
            else if (selection == SelectionType.Credits)
            {
                this.UpdateSelectionBrackets(
                    this.creditsSelectionRectangle);
            }
        }

        #endregion
    }
}
