/*
 * Builds the options screen on top of ScreenComponentManager. It loads label and selection
 * sequences for BGM volume, SFX volume and difficulty, wraps each selection in a text bar, and
 * stores each selection's screen rectangle so the selection brackets can move between rows. The
 * owner sets BgmVolume, SfxVolume and Difficulty and calls UpdateSelection, and each Update
 * rewrites the three texts from those fields. Update also runs a random countdown that makes one
 * of four rats peek; when the peek finishes, the countdown starts again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ObneRa;
using ERS.Components.Entity;

namespace ERS.Components.Screens.Options
{
    public class OptionsScreenManager : ScreenComponentManager
    {
        private const string BGMVOLUME_LABEL_SEQUENCE_ASSET = "Sequences/Options/BGMVolumeLabel";
        private const string BGMVOLUME_SELECTION_SEQUENCE_ASSET = "Sequences/Options/BGMVolumeSelection";

        private const string SFXVOLUME_LABEL_SEQUENCE_ASSET = "Sequences/Options/SFXVolumeLabel";
        private const string SFXVOLUME_SELECTION_SEQUENCE_ASSET = "Sequences/Options/SFXVolumeSelection";

        private const string DIFFICULTY_LABEL_SEQUENCE_ASSET = "Sequences/Options/DifficultyLabel";
        private const string DIFFICULTY_SELECTION_SEQUENCE_ASSET = "Sequences/Options/DifficultySelection";

        private const string STATIC_SEQUENCE_IDLE_KEY = "Idle";

        private const string EASY = "Easy";
        private const string NORMAL = "Normal";
        private const string HARD = "Hard";

        private SequenceEntity bgmVolumeLabel;
        private SequenceEntity bgmVolumeSelection;

        private SequenceEntity sfxVolumeLabel;
        private SequenceEntity sfxVolumeSelection;

        private SequenceEntity difficultyLabel;
        private SequenceEntity difficultySelection;

        /// <summary>
        /// These stay null until LoadContent, which is why Update checks each one before changing
        /// its text.
        /// </summary>
        private TextBarSequenceWrapper bgmVolumeText = null;
        private TextBarSequenceWrapper sfxVolumeText = null;
        private TextBarSequenceWrapper difficultyText = null;

        /// <summary>
        /// Each rectangle takes the first sequence block's target position as its corner and that
        /// block's texture size as its width and height.
        /// </summary>
        private Rectangle bgmVolumeSelectionRectangle;
        private Rectangle sfxVolumeSelectionRectangle;
        private Rectangle difficultySelectionRectangle;

        /// <summary>
        /// The Original* values are only stored and returned here; nothing in this class reads
        /// them.
        /// </summary>
        private int originalBGMVolume;
        public int OriginalBgmVolume
        {
            get { return originalBGMVolume; }
            set { originalBGMVolume = value; }
        }
        private int originalSFXVolume;
        public int OriginalSfxVolume
        {
            get { return originalSFXVolume; }
            set { originalSFXVolume = value; }
        }
        private int originalDifficulty;
        public int OriginalDifficulty
        {
            get { return originalDifficulty; }
            set { originalDifficulty = value; }
        }

        /// <summary>
        /// The defaults 9, 9 and 1 are what the text bars show if nothing is set before
        /// LoadContent; a difficulty of 1 appears as Normal.
        /// </summary>
        private int bgmVolume = 9;
        public int BgmVolume
        {
            get { return bgmVolume; }
            set { bgmVolume = value; }
        }
        private int sfxVolume = 9;
        public int SfxVolume
        {
            get { return sfxVolume; }
            set { sfxVolume = value; }
        }
        private int difficulty = 1;
        public int Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }

        private const string HEADER_LABEL_SEQUENCE_ASSET = "Sequences/Options/HeaderLabel";

        /// <summary>
        /// In milliseconds, the wait before each peek comes from Random.Next(2000, 10000), so it
        /// ranges from 2000 to 9999.
        /// </summary>
        private const int ANIMATION_MIN_INTERVAL = 2000;
        private const int ANIMATION_MAX_INTERVAL = 10000;

        /// <summary>
        /// ratIndex chooses which rat entry peeks; ratActive stays true from the start of the peek
        /// until that rat's sequence reports Done.
        /// </summary>
        private PlayerIndex ratIndex = PlayerIndex.One;
        private bool ratActive = false;

        /// <summary>
        /// Counts down only while no peek is running; at zero or below it starts a peek or watches
        /// the current one.
        /// </summary>
        private float animationTimer = 0;

        public OptionsScreenManager(Game game, ContentManager content, SpriteBatch sb, string backgroundAsset) :
            base(game, content, sb, backgroundAsset, ParticleType.None)
        {
            HieroglyphicsFlag = true;
            ButtonGuide = ButtonGuideType.Both;
            RatFlag = true;
            HeaderAsset = HEADER_LABEL_SEQUENCE_ASSET;
        }

        protected override void LoadContent()
        {
            // The base content loads first, before this method uses Font and the base
            // SequenceEntities and ScreenTextBars collections.
            base.LoadContent();

            bgmVolumeLabel = Game.Content.Load<SequenceEntity>(BGMVOLUME_LABEL_SEQUENCE_ASSET);
            // Each entity is switched to Idle straight after loading. Labels go into
            // SequenceEntities, while selections are reached only through their text bar wrappers.
            bgmVolumeLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);

            SequenceEntities.Add(bgmVolumeLabel);

            bgmVolumeSelection = Game.Content.Load<SequenceEntity>(BGMVOLUME_SELECTION_SEQUENCE_ASSET);
            bgmVolumeSelection.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);

            // The text starts from the field value, for example "9" for the default BGM volume.
            bgmVolumeText = new TextBarSequenceWrapper(bgmVolumeSelection, Font, bgmVolume.ToString());
            ScreenTextBars.Add(bgmVolumeText);

            // Uses the first chain in the dictionary and its first block; ElementAt throws if
            // either is empty. A block at (100.7, 200.2) with a 64x32 texture gives Rectangle(100,
            // 200, 64, 32), because the cast truncates the position.
            this.bgmVolumeSelectionRectangle = new Rectangle(
                (int)bgmVolumeSelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)bgmVolumeSelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                bgmVolumeSelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                bgmVolumeSelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);

            sfxVolumeLabel = Game.Content.Load<SequenceEntity>(SFXVOLUME_LABEL_SEQUENCE_ASSET);
            sfxVolumeLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);

            SequenceEntities.Add(sfxVolumeLabel);

            sfxVolumeSelection = Game.Content.Load<SequenceEntity>(SFXVOLUME_SELECTION_SEQUENCE_ASSET);
            sfxVolumeSelection.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);

            sfxVolumeText = new TextBarSequenceWrapper(sfxVolumeSelection, Font, sfxVolume.ToString());
            ScreenTextBars.Add(sfxVolumeText);

            this.sfxVolumeSelectionRectangle = new Rectangle(
                (int)sfxVolumeSelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)sfxVolumeSelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                sfxVolumeSelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                sfxVolumeSelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);

            difficultyLabel = Game.Content.Load<SequenceEntity>(DIFFICULTY_LABEL_SEQUENCE_ASSET);
            difficultyLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);

            SequenceEntities.Add(difficultyLabel);

            difficultySelection = Game.Content.Load<SequenceEntity>(DIFFICULTY_SELECTION_SEQUENCE_ASSET);
            difficultySelection.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);

            // The default difficulty of 1 starts this text as "Normal".
            difficultyText = new TextBarSequenceWrapper(difficultySelection, Font, ConvertDifficultyToString());
            ScreenTextBars.Add(difficultyText);

            this.difficultySelectionRectangle = new Rectangle(
                (int)difficultySelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)difficultySelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                difficultySelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                difficultySelection.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);

            // The brackets start on the BGM volume row; UpdateSelection moves them later.
            AddSelectionBrackets(bgmVolumeSelectionRectangle);

            Random rand = new Random();
            // Sets the first wait before a rat peek.
            animationTimer = rand.Next(ANIMATION_MIN_INTERVAL, ANIMATION_MAX_INTERVAL);
        }

        public override void Update(GameTime gameTime)
        {
            // The texts are rebuilt every frame from the fields, so a change made through a setter
            // shows on the next Update.
            if (bgmVolumeText != null)
            {
                bgmVolumeText.ChangeText(bgmVolume.ToString());
            }

            if (sfxVolumeText != null)
            {
                sfxVolumeText.ChangeText(sfxVolume.ToString());
            }

            if (difficultyText != null)
            {
                difficultyText.ChangeText(ConvertDifficultyToString());
            }

            if (animationTimer <= 0)
            {
                if (ratActive == false)
                {
                    ratActive = true;

                    // Seeded from the clock ticks truncated to int.
                    Random rand = new Random((int)DateTime.Now.Ticks);
                    // val is in 0..499. Values 0-99 pick One, 100-199 pick Two, 200-299 pick
                    // Three, and 300-499 pick Four, so Four gets 40% of draws and each other rat
                    // gets 20%. For example, 250 selects Three.
                    int val = rand.Next(0, 500);
                    if (val < 100)
                    {
                        ratIndex = PlayerIndex.One;
                    }
                    else if (val < 200)
                    {
                        ratIndex = PlayerIndex.Two;
                    }
                    else if (val < 300)
                    {
                        ratIndex = PlayerIndex.Three;
                    }
                    else
                    {
                        ratIndex = PlayerIndex.Four;
                    }

                    Rats[ratIndex].ChangeSequence(RAT_SEQUENCE_OPTIONS_PEEK_KEY);
                }
                else
                {
                    // During a peek the timer is not decremented; this branch runs each frame
                    // until the rat's active sequence is Done.
                    if (Rats[ratIndex].GetActiveSequence().Done == true)
                    {
                        // This moves the rat off the peek sequence, clears the active flag and
                        // draws a fresh wait, so the next peek starts 2 to 10 seconds later.
                        Rats[ratIndex].ChangeSequence(string.Empty);
                        ratActive = false;

                        Random rand = new Random();
                        animationTimer = rand.Next(ANIMATION_MIN_INTERVAL, ANIMATION_MAX_INTERVAL);
                    }
                }
            }
            else
            {
                // Uses the milliseconds part of the frame time, so at about 16 ms a frame a 2000
                // ms wait lasts roughly 125 frames.
                animationTimer -= gameTime.ElapsedGameTime.Milliseconds;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Moves the brackets to the row that matches the selection; any other SelectionType value
        /// leaves them where they are.
        /// </summary>
        public void UpdateSelection(SelectionType selection)
        {
            if (selection == SelectionType.BGMVolume)
            {
                UpdateSelectionBrackets(bgmVolumeSelectionRectangle);
            }
            else if (selection == SelectionType.SFXVolume)
            {
                UpdateSelectionBrackets(sfxVolumeSelectionRectangle);
            }
            else if (selection == SelectionType.Difficulty)
            {
                UpdateSelectionBrackets(difficultySelectionRectangle);
            }
        }

        /// <summary>
        /// A difficulty of 0 gives Easy and 2 gives Hard. Every other value, including 1 and
        /// out-of-range ones such as -1 or 5, gives Normal.
        /// </summary>
        public string ConvertDifficultyToString()
        {
            string result = NORMAL;
            if (difficulty == 0)
                result = EASY;
            else if (difficulty == 2)
                result = HARD;
            return result;
        }
    }
}
