/*
 * Loads, updates and draws what every game screen shares: a background, a tiled transition cover,
 * optional scrolling hieroglyphics, a header, a button guide, player rats, a pause menu with four
 * selection brackets, and an optional explosion or bonk particle system. Flags such as
 * HieroglyphicsFlag, RatFlag, ButtonGuide and HeaderAsset have to be set before LoadContent runs,
 * because LoadContent reads them to decide what to load. Update and Draw branch first on the
 * paused flag and then, while unpaused, on TransitionState: Off animates the cover away, Ready
 * updates the screen's entities, On brings the cover back and Done leaves it in place. Pause,
 * Unpause and UpdatePauseSelection switch the pause labels and buttons between an idle sequence
 * and an empty key and move the brackets between the Resume and Exit rectangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ERS.Particle;
using ObneRa;

namespace ERS.Components.Entity {
    #region Enums

    /// <summary>
    /// Chooses which guide buttons LoadContent loads: None loads neither, Ok and Back load one
    /// each, and Both, Pause and Exit load both. With Pause both buttons are loaded but hidden
    /// until Pause is called, and with Exit the back button gets the exit label instead of the back
    /// label.
    /// </summary>
    public enum ButtonGuideType {
        None,
        Ok,
        Back,
        Both,
        Pause,
        Exit
    }

    /// <summary>
    /// Defines the types of particles that can appear on screen.
    /// </summary>
    public enum ParticleType {
        /// <summary>
        /// None creates no particle system at all; Explosion spawns bursts at random viewport
        /// positions on a timer; Bonk spawns one burst at the viewport center each time the Bonk
        /// property is set to true.
        /// </summary>
        None,
        Bonk,
        Explosion
    }

    #endregion

    /// <summary>
    /// Manages components that are natural to the GameScreen class.
    /// </summary>
    public class ScreenComponentManager : EntityComponentManager {

        #region Member Variables

        /// <summary>
        /// The asset name and texture of the screen background.
        /// </summary>
        private string backgroundAsset;
        /// <summary>
        /// Stays null when the background asset name is null or empty, and DrawBackground then
        /// draws nothing.
        /// </summary>
        private Texture2D backgroundTexture;

        /// <summary>
        /// Manages transition animations that play between screens.
        /// </summary>
        private TransitionStateType transitionState = TransitionStateType.Off;
        /// <summary>
        /// Screen position of each transition tile, indexed [row, column]; filled once in
        /// LoadContent and never moved afterwards.
        /// </summary>
        private Vector2[,] transitionPositions = new Vector2[TILE_ROWS, TILE_COLUMNS];
        /// <summary>
        /// True means the tile at [row, column] is drawn. LoadContent sets every entry to true, so
        /// a screen starts fully covered and the Off transition uncovers it.
        /// </summary>
        private bool[,] transitionTracker = new bool[TILE_ROWS, TILE_COLUMNS];
        /// <summary>
        /// Cursor of the tile sweep, with X holding the column and Y the row; both are floats and
        /// are cast to int when used as indices.
        /// </summary>
        private Vector2 transitionTrackerIndex = Vector2.Zero;
        /// <summary>
        /// Direction the tile cursor walks within a column, +1 for down and -1 for up; it flips at
        /// each column end to make the snake-shaped sweep.
        /// </summary>
        private int rowDirection = 1;
        /// <summary>
        /// Tile rotation in degrees; DrawTransition converts it to radians.
        /// </summary>
        private float transitionRotation = 0;
        /// <summary>
        /// Uniform tile scale passed to SpriteBatch.Draw; 1 is full size and 0 makes the tiles
        /// vanish.
        /// </summary>
        private float transitionScale = 1;
        /// <summary>
        /// While true, a transition step only waits TRANSITION_INTERVAL_HOLD milliseconds before it
        /// starts animating. Off steps clear it and never set it back; Rotate On and Scale On set
        /// it again when they finish.
        /// </summary>
        private bool transitionHold = true;
        /// <summary>
        /// Milliseconds accumulated by whichever transition step is running; every phase change
        /// resets it to zero, so the rotate, scale and tile steps share it in turn.
        /// </summary>
        private float elapsedGameTime = 0;
        private Texture2D transitionTexture;
        /// <summary>
        /// Keeps track of the type of transition the ScreenComponentManager
        /// will utilize.
        /// </summary>
        private TransitionType transitionType;

        /// <summary>
        /// The font used on each screen.
        /// </summary>
        private SpriteFont font;

        /// <summary>
        /// The scrolling hieroglyphics sequences.
        /// </summary>
        private SequenceEntity upperHieroglyphics1;
        /// <summary>
        /// The two upper and the two lower hieroglyphics sequences are only loaded when
        /// HieroglyphicsFlag is set, and they are all switched to the Scroll sequence.
        /// </summary>
        private SequenceEntity upperHieroglyphics2;
        private SequenceEntity lowerHieroglyphics1;
        private SequenceEntity lowerHieroglyphics2;

        /// <summary>
        /// The button guide sequences.
        /// </summary>
        private SequenceEntity okButton;
        /// <summary>
        /// These stay null when ButtonGuide is None, and only one pair is loaded for Ok or Back.
        /// </summary>
        private SequenceEntity okButtonLabel;
        private SequenceEntity backButton;
        private SequenceEntity backButtonLabel;

        /// <summary>
        /// Loaded only when HeaderAsset is not null or empty.
        /// </summary>
        private SequenceEntity headerLabel;

        /// <summary>
        /// Pause state and the pause menu sequences.
        /// </summary>
        private bool paused;
        /// <summary>
        /// The three pause labels are always loaded, but the first unpaused Update clears their
        /// sequence key, so they only show after Pause.
        /// </summary>
        private SequenceEntity pauseLabel;
        private SequenceEntity resumeLabel;
        private SequenceEntity exitLabel;
        /// <summary>
        /// Screen areas around the Resume and Exit labels that the brackets frame. Each is built
        /// from the target position and texture size of the label's first sequence block.
        /// </summary>
        private Rectangle resumeSelectionRectangle;
        private Rectangle exitSelectionRectangle;

        /// <summary>
        /// NOTE (12/07/2011):
        /// This list is no longer needed, because each ScreenEntity loads its
        /// own TextBarSequenceWrappers.  (Each object locally loads its own
        /// TextBarSequenceWrappers.)
        /// 
        /// However, until further notice, this list will remain so everything
        /// doesn't crumble down.
        /// 
        /// Otherwise, each TextBarSequenceWrapper contains a TextBarSequence
        /// that moves and animates text.
        /// </summary>
        private List<TextBarSequenceWrapper> screenTextBars = new List<TextBarSequenceWrapper>();
        /// <summary>
        /// Contains the selection brackets used on the screens that require
        /// user selection.
        /// </summary>
        private SelectionBracketEntity[] selectionBrackets = new SelectionBracketEntity[4];

        /// <summary>
        /// Contains the character rats that each player controls on the screens.
        /// The PlayerIndex is the key, while the SequenceEntity is the value.
        /// </summary>
        private Dictionary<PlayerIndex, SequenceEntity> rats;

        /// <summary>
        /// Represents whether or not the title screen has hieroglyphics.  
        /// </summary>
        private bool hieroglyphicsFlag = false;

        /// <summary>
        /// Represents the header on the screens.  For example,
        /// on the "Options" screen there's an "Options" header featured prominently.
        /// </summary>
        private string headerAsset = String.Empty;

        /// <summary>
        /// Specifies the button guide shown at the bottom of the screen.
        /// </summary>
        private ButtonGuideType buttonGuide = ButtonGuideType.None;

        /// <summary>
        /// This is a hack that I know we shouldn't use, but I'm doing so
        /// because it's the last thing I need to do before alpha, and I 
        /// don't want to risk losing performance.
        /// 
        /// This flag makes it so Update is / isn't called while transition is
        /// ticking down.
        /// </summary>
        private bool fudgeFlag = false;

        /// <summary>
        /// Describes the type of particles that are drawn to the screen.
        /// </summary>
        private ParticleType particles = ParticleType.None;
        /// <summary>
        /// Defines the amount of time until the next explosion appears on the
        /// screen.
        /// </summary>
        private float timeTillExplosion = 0.0f;
        /// <summary>
        /// The explosion particle system that is drawn on the screen.
        /// </summary>
        private ExplosionParticleSystem explosion;
        /// <summary>
        /// Randomly generates values.
        /// </summary>
        private Random random = new Random();
        /// <summary>
        /// Describes whether or not the "bonk" particle system should appear
        /// directly in the middle of the screen.
        /// </summary>
        private bool bonk = false;
        /// <summary>
        /// Describes if the character rats will be loaded for this screen.
        /// </summary>
        private bool ratFlag = false;

        #endregion

        #region Assets

        /// <summary>
        /// One bracket texture serves all four corner brackets, and each bracket is cut from the 25
        /// by 25 area at its top-left.
        /// </summary>
        private const string SELECTION_BRACKET_ASSET = @"Textures/Common/png/SelectionBracket";
        /// <summary>
        /// Size passed to each selection bracket, and the size of its source rectangle in
        /// LoadContent.
        /// </summary>
        private const int SELECTION_BRACKET_WIDTH = 25;
        private const int SELECTION_BRACKET_HEIGHT = 25;

        /// <summary>
        /// Each transition tile is drawn from the top-left 128 by 72 pixels of this texture.
        /// </summary>
        private const string TRANSITION_ASSET = @"Textures/Common/png/Brick";
        private const float TRANSITION_WIDTH = 128;
        private const float TRANSITION_HEIGHT = 72;
        /// <summary>
        /// The rotate and scale animations each run for 1000 ms.
        /// </summary>
        private const float TRANSITION_INTERVAL_ROTATE = 1000;
        /// <summary>
        /// The wait in milliseconds before an animation starts, and the extra delay Rotate On adds
        /// before it reports Done.
        /// </summary>
        private const float TRANSITION_INTERVAL_HOLD = 10;
        private const float TRANSITION_INTERVAL_SCALE = 1000;
        /// <summary>
        /// The tile sweep moves on by one tile once more than 10 ms have built up since the last
        /// step, and by at most one tile per Update.
        /// </summary>
        private const float TRANSITION_INTERVAL_TILE = 10;
        /// <summary>
        /// The grid has 12 by 12 = 144 tiles, and a full sweep visits each of them once.
        /// </summary>
        private const int  TILE_ROWS = 12;
        private const int TILE_COLUMNS = 12;

        private const string FONT_ASSET = @"Textures/Font/ERSFont";

        /// <summary>
        /// The four hieroglyphics sequences are all started on the sequence named by
        /// HIEROGLYPHICS_SEQUENCE_SCROLL_KEY.
        /// </summary>
        private const string UPPER_HIEROGLYPHICS1_SEQUENCE_ASSET = @"Sequences/Common/UpperHieroglyphics1";
        private const string UPPER_HIEROGLYPHICS2_SEQUENCE_ASSET = @"Sequences/Common/UpperHieroglyphics2";
        private const string LOWER_HIEROGLYPHICS1_SEQUENCE_ASSET = @"Sequences/Common/LowerHieroglyphics1";
        private const string LOWER_HIEROGLYPHICS2_SEQUENCE_ASSET = @"Sequences/Common/LowerHieroglyphics2";
        private const string HIEROGLYPHICS_SEQUENCE_SCROLL_KEY = "Scroll";

        /// <summary>
        /// The ok and back guide assets; the exit label takes the place of the back label when
        /// ButtonGuide is Exit.
        /// </summary>
        private const string OK_BUTTON_SEQUENCE_ASSET = @"Sequences/Common/OkButton";
        private const string OK_BUTTON_LABEL_SEQUENCE_ASSET = @"Sequences/Common/OkButtonLabel";
        private const string BACK_BUTTON_SEQUENCE_ASSET = @"Sequences/Common/BackButton";
        private const string BACK_BUTTON_LABEL_SEQUENCE_ASSET = @"Sequences/Common/BackButtonLabel";
        private const string EXIT_BUTTON_LABEL_SEQUENCE_ASSET = @"Sequences/Common/ExitButtonLabel";
        /// <summary>
        /// Pause switches the guide buttons to this key, and it has the same text as
        /// STATIC_SEQUENCE_IDLE_KEY.
        /// </summary>
        private const string BUTTON_SEQUENCE_IDLE_KEY = "Idle";

        /// <summary>
        /// The pause label, the Resume option and the Exit option of the pause menu.
        /// </summary>
        private const string PAUSE_LABEL_SEQUENCE_ASSET = @"Sequences/Common/PauseLabel";
        private const string RESUME_LABEL_SEQUENCE_ASSET = @"Sequences/Common/ResumeLabel";
        private const string EXIT_LABEL_SEQUENCE_ASSET = @"Sequences/Common/ExitLabel";

        /// <summary>
        /// One rat sequence per player, loaded into the Rats dictionary when RatFlag is set.
        /// </summary>
        private const string PLAYER1_RAT_SEQUENCE_ASSET = @"Sequences/Common/Player1Rat";
        private const string PLAYER2_RAT_SEQUENCE_ASSET = @"Sequences/Common/Player2Rat";
        private const string PLAYER3_RAT_SEQUENCE_ASSET = @"Sequences/Common/Player3Rat";
        private const string PLAYER4_RAT_SEQUENCE_ASSET = @"Sequences/Common/Player4Rat";
        /// <summary>
        /// Sequence names that subclasses pass to ChangeSequence on the rats for each screen and
        /// gameplay moment.
        /// </summary>
        protected const string RAT_SEQUENCE_LOGO_KEY = "Logo";
        protected const string RAT_SEQUENCE_TITLE_BOTTOM_PEEK_KEY = "TitleBottomPeek";
        protected const string RAT_SEQUENCE_TITLE_SIDE_PEEK_KEY = "TitleSidePeek";
        protected const string RAT_SEQUENCE_TITLE_FLY_KEY = "TitleFly";
        protected const string RAT_SEQUENCE_TITLE_BOUNCE_KEY = "TitleBounce";
        protected const string RAT_SEQUENCE_CREDITS_CELEBRATE_KEY = "CreditsCelebrate";
        protected const string RAT_SEQUENCE_RECORDS_FALL_KEY = "RecordsFall";
        protected const string RAT_SEQUENCE_OPTIONS_PEEK_KEY = "OptionsPeek";
        protected const string RAT_SEQUENCE_GP_DIZZY_KEY = "GPDizzy";
        protected const string RAT_SEQUENCE_GP_SICK_KEY = "GPSick";
        protected const string RAT_SEQUENCE_GP_NORMAL_KEY = "GPNormal";
        protected const string RAT_SEQUENCE_GP_JUMP_KEY = "GPJump";
        protected const string RAT_SEQUENCE_GP_FLIP_KEY = "GPFlip";
        protected const string RAT_SEQUENCE_GP_TOCARDPILE_KEY = "GPToCardPile";
        protected const string RAT_SEQUENCE_GP_TOPLATFORM_KEY = "GPToPlatform";
        protected const string RAT_SEQUENCE_GP_OOPS_KEY = "GPOops";
        protected const string RAT_SEQUENCE_GP_SMASH_KEY = "GPSmash";

        /// <summary>
        /// Key for the one sequence of a static label; switching to String.Empty is how this class
        /// hides a label.
        /// </summary>
        private const string STATIC_SEQUENCE_IDLE_KEY = "Idle";

        #endregion

        #region Constants
        /// <summary>
        /// Defines the amount of time until next explosion when the system is in
        /// its idle, "Explosion mode."
        /// </summary>
        private const float TimeBetweenExplosions = 2f;

        #endregion

        #region Properties

        /// <summary>
        /// Set to true to ask for one burst at the viewport center; the next unpaused Update in
        /// Bonk mode fires it and clears the flag. In other particle modes the flag is not read.
        /// </summary>
        public bool Bonk {
            get { return bonk; }
            set { bonk = value; }
        }
        /// <summary>
        /// Must be set before LoadContent, since only LoadContent checks it when deciding whether
        /// to load the four rats.
        /// </summary>
        public bool RatFlag {
            get { return ratFlag; }
            set { ratFlag = value; }
        }
        /// <summary>
        /// Always holds the four keys One to Four. The values stay null unless RatFlag was set
        /// before LoadContent.
        /// </summary>
        public Dictionary<PlayerIndex, SequenceEntity> Rats {
            get { return rats; }
        }
        /// <summary>
        /// Writing this directly only changes the flag, while Pause and Unpause also switch the
        /// labels, buttons and brackets.
        /// </summary>
        public bool Paused {
            get { return paused; }
            set { paused = value; }
        }
        /// <summary>
        /// Screens set this to On to start the cover coming back, then watch for Done. Draw draws
        /// the tiles in every state except Ready.
        /// </summary>
        public TransitionStateType TransitionState {
            get { return transitionState; }
            set { transitionState = value; }
        }
        public SpriteFont Font {
            get { return font; }
        }
        /// <summary>
        /// The bars in this list are updated and drawn while unpaused and reset by ResetComponents.
        /// </summary>
        public List<TextBarSequenceWrapper> ScreenTextBars {
            get { return screenTextBars; }
            set { screenTextBars = value; }
        }
        /// <summary>
        /// Only read by LoadContent, so changing it afterwards has no effect on what is loaded.
        /// </summary>
        public bool HieroglyphicsFlag {
            get { return hieroglyphicsFlag; }
            set { hieroglyphicsFlag = value; }
        }
        /// <summary>
        /// Read by LoadContent and by the two guide button loaders it calls.
        /// </summary>
        public ButtonGuideType ButtonGuide {
            get { return buttonGuide; }
            set { buttonGuide = value; }
        }
        /// <summary>
        /// Content name of the header sequence; when null or empty, no header is loaded.
        /// </summary>
        public string HeaderAsset {
            get { return headerAsset; }
            set { headerAsset = value; }
        }

        /// <summary>
        /// Returns the array itself, so changes made through it affect the brackets this manager
        /// updates and draws.
        /// </summary>
        public SelectionBracketEntity[] SelectionBrackets {
            get { return selectionBrackets; }
        }
        /// <summary>
        /// Shared generator that RandomBetween also uses.
        /// </summary>
        public Random Random {
            get { return random; }
        }
        #endregion

        #region Construction and Initialization

        /// <summary>
        /// The transition style is fixed here for the whole life of the manager: Next(0, 3) returns
        /// 0, 1 or 2, which map to Rotate, Scale and Tile. The particle system is only created, and
        /// added to the game's components, when particles is not None. Each of the four player keys
        /// is added with a null value, so LoadContent can assign rats by indexer and callers can
        /// look up any player without a missing key.
        /// </summary>
        public ScreenComponentManager(
            Game game,
            ContentManager content,
            SpriteBatch sb,
            string backgroundAsset,
            ParticleType particles)
            : base(game, content, sb) {
                this.backgroundAsset = backgroundAsset;
                // Grab a random transition and use that.
                Random random = new Random();
                // This local generator is separate from the random field, which RandomBetween
                // uses.
                int rand = random.Next(0, 3);
                if (rand == 0) {
                    transitionType = TransitionType.Rotate;
                } else if (rand == 1) {
                    transitionType = TransitionType.Scale;
                } else {
                    transitionType = TransitionType.Tile;
                }
                this.particles = particles;
                if (particles != ParticleType.None) {
                    explosion = new ExplosionParticleSystem(game, sb, 1);
                    Game.Components.Add(explosion);
                }
                rats = new Dictionary<PlayerIndex, SequenceEntity>();
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; ++i) {
                    rats.Add(i, null);
                }
            } // ScreenComponentManager

        public override void Initialize() {
            base.Initialize();
        } // Initialize

        #endregion

        #region Content Handling

        /// <summary>
        /// This loads everything the flags ask for and adds each sequence to SequenceEntities,
        /// where Reset and the unpaused Draw reach them.
        /// </summary>
        protected override void LoadContent() {
            if (!String.IsNullOrEmpty(backgroundAsset)) {
                backgroundTexture = content.Load<Texture2D>(backgroundAsset);
            }
            transitionTexture = content.Load<Texture2D>(TRANSITION_ASSET);
            // Tile (i, j) is placed at (-128 + 128j, -72 + 72i), so tile (0,0) sits at (-128,-72)
            // and tile (11,11) at (1280,720). With the origin at the tile center, the grid spans x
            // from -192 to 1344 and y from -108 to 756.
            for (int i = 0; i < TILE_ROWS; ++i) {
                for (int j = 0; j < TILE_COLUMNS; ++j) {
                    // Every tile starts visible, and the Off sweep then hides them one at a time.
                    transitionTracker[i, j] = true;
                    transitionPositions[i, j] =
                        new Vector2(-TRANSITION_WIDTH + j * TRANSITION_WIDTH,
                            -TRANSITION_HEIGHT + i * TRANSITION_HEIGHT);
                }
            }

            //  If the hieroglyphics flag is set, load the hieroglyphics sequence
            //objects
            if (HieroglyphicsFlag) {
                upperHieroglyphics1 = Game.Content.Load<SequenceEntity>(UPPER_HIEROGLYPHICS1_SEQUENCE_ASSET);
                upperHieroglyphics1.ChangeSequence(HIEROGLYPHICS_SEQUENCE_SCROLL_KEY);
                SequenceEntities.Add(upperHieroglyphics1);

                upperHieroglyphics2 = Game.Content.Load<SequenceEntity>(UPPER_HIEROGLYPHICS2_SEQUENCE_ASSET);
                upperHieroglyphics2.ChangeSequence(HIEROGLYPHICS_SEQUENCE_SCROLL_KEY);
                SequenceEntities.Add(upperHieroglyphics2);

                lowerHieroglyphics1 = Game.Content.Load<SequenceEntity>(LOWER_HIEROGLYPHICS1_SEQUENCE_ASSET);
                lowerHieroglyphics1.ChangeSequence(HIEROGLYPHICS_SEQUENCE_SCROLL_KEY);
                SequenceEntities.Add(lowerHieroglyphics1);

                lowerHieroglyphics2 = Game.Content.Load<SequenceEntity>(LOWER_HIEROGLYPHICS2_SEQUENCE_ASSET);
                lowerHieroglyphics2.ChangeSequence(HIEROGLYPHICS_SEQUENCE_SCROLL_KEY);
                SequenceEntities.Add(lowerHieroglyphics2);
            }

            //  Load the font for each screen
            font = content.Load<SpriteFont>(FONT_ASSET);

            //  Load the selection brackets
            Texture2D selectionBracketTexture = content.Load<Texture2D>(SELECTION_BRACKET_ASSET);
            Rectangle selectionBracketRectangle = new Rectangle(0, 0,
                SELECTION_BRACKET_WIDTH,
                SELECTION_BRACKET_HEIGHT);
            // 12 is the integer half of the 25-pixel bracket size, so the origin is close to the
            // bracket's center.
            Vector2 selectionBracketOrigin = new Vector2(
                12,
                12);
            // The four brackets take the corners in clockwise order from the upper left, and all
            // share one texture, source area and origin.
            selectionBrackets[0] = new SelectionBracketEntity(
                selectionBracketTexture,
                selectionBracketRectangle,
                Vector2.Zero,
                selectionBracketOrigin, Color.White,
                0, 0, 0, 0, BracketType.UpperLeft,
                SELECTION_BRACKET_WIDTH, SELECTION_BRACKET_HEIGHT);
            selectionBrackets[1] = new SelectionBracketEntity(
                selectionBracketTexture,
                selectionBracketRectangle,
                Vector2.Zero,
                selectionBracketOrigin, Color.White,
                0, 0, 0, 0, BracketType.UpperRight,
                SELECTION_BRACKET_WIDTH, SELECTION_BRACKET_HEIGHT);
            selectionBrackets[2] = new SelectionBracketEntity(
                selectionBracketTexture,
                selectionBracketRectangle,
                Vector2.Zero,
                selectionBracketOrigin, Color.White,
                0, 0, 0, 0, BracketType.LowerRight,
                SELECTION_BRACKET_WIDTH, SELECTION_BRACKET_HEIGHT);
            selectionBrackets[3] = new SelectionBracketEntity(
                selectionBracketTexture,
                selectionBracketRectangle,
                Vector2.Zero,
                selectionBracketOrigin, Color.White,
                0, 0, 0, 0, BracketType.LowerLeft,
                SELECTION_BRACKET_WIDTH, SELECTION_BRACKET_HEIGHT);

            //  Call the base class
            base.LoadContent();

            // Load the button guide
            if (ButtonGuide == ButtonGuideType.Ok) {
                // Both, Pause and Exit load both buttons, and None loads neither.
                LoadOkGuideButton();
            } else if (ButtonGuide == ButtonGuideType.Back) {
                LoadBackGuideButton();
            } else if (ButtonGuide == ButtonGuideType.Both ||
                ButtonGuide == ButtonGuideType.Pause ||
                ButtonGuide == ButtonGuideType.Exit) {
                    LoadOkGuideButton();
                    LoadBackGuideButton();
                }

            if (!String.IsNullOrEmpty(HeaderAsset)) {
                headerLabel = Game.Content.Load<SequenceEntity>(HeaderAsset);
                headerLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
                SequenceEntities.Add(headerLabel);
            }

            // The pause labels start on their idle sequence, but the first unpaused Update clears
            // them to an empty key, so they stay hidden until Pause.
            pauseLabel = Game.Content.Load<SequenceEntity>(PAUSE_LABEL_SEQUENCE_ASSET);
            pauseLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(pauseLabel);

            resumeLabel = Game.Content.Load<SequenceEntity>(RESUME_LABEL_SEQUENCE_ASSET);
            resumeLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(resumeLabel);

            exitLabel = Game.Content.Load<SequenceEntity>(EXIT_LABEL_SEQUENCE_ASSET);
            exitLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(exitLabel);

            // Initialize pause screen selection rectangles (used to detect input)
            resumeSelectionRectangle = new Rectangle(
                (int)resumeLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)resumeLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                resumeLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                resumeLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);
            exitSelectionRectangle = new Rectangle(
                (int)exitLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)exitLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                exitLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                exitLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);

            if (RatFlag) {
                // These overwrite the null placeholders the constructor put in, so Rats is only
                // filled when RatFlag was set before loading.
                rats[PlayerIndex.One] = Game.Content.Load<SequenceEntity>(PLAYER1_RAT_SEQUENCE_ASSET);
                SequenceEntities.Add(rats[PlayerIndex.One]);
                rats[PlayerIndex.Two] = Game.Content.Load<SequenceEntity>(PLAYER2_RAT_SEQUENCE_ASSET);
                SequenceEntities.Add(rats[PlayerIndex.Two]);
                rats[PlayerIndex.Three] = Game.Content.Load<SequenceEntity>(PLAYER3_RAT_SEQUENCE_ASSET);
                SequenceEntities.Add(rats[PlayerIndex.Three]);
                rats[PlayerIndex.Four] = Game.Content.Load<SequenceEntity>(PLAYER4_RAT_SEQUENCE_ASSET);
                SequenceEntities.Add(rats[PlayerIndex.Four]);
            }
        } // LoadContent

        /// <summary>
        /// Starts both ok pieces on Idle and adds them to SequenceEntities. For a Pause guide it
        /// then clears their sequence at once, so they stay hidden until Pause switches them back
        /// to Idle.
        /// </summary>
        private void LoadOkGuideButton() {
            okButton = Game.Content.Load<SequenceEntity>(OK_BUTTON_SEQUENCE_ASSET);
            okButton.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(okButton);
            okButtonLabel = Game.Content.Load<SequenceEntity>(OK_BUTTON_LABEL_SEQUENCE_ASSET);
            okButtonLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(okButtonLabel);
            if (ButtonGuide == ButtonGuideType.Pause) {
                okButton.ChangeSequence(String.Empty);
                okButtonLabel.ChangeSequence(String.Empty);
            }
        }

        /// <summary>
        /// Loads the back button. The label asset depends on ButtonGuide: Exit loads the exit label
        /// and every other value loads the back label. For a Pause guide both pieces are hidden at
        /// once, as in LoadOkGuideButton.
        /// </summary>
        private void LoadBackGuideButton() {
            backButton = Game.Content.Load<SequenceEntity>(BACK_BUTTON_SEQUENCE_ASSET);
            backButton.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(backButton);
            if (ButtonGuide == ButtonGuideType.Exit) {
                backButtonLabel = Game.Content.Load<SequenceEntity>(
                    EXIT_BUTTON_LABEL_SEQUENCE_ASSET);
            } else {
                backButtonLabel = Game.Content.Load<SequenceEntity>(
                    BACK_BUTTON_LABEL_SEQUENCE_ASSET);
            }
            backButtonLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(backButtonLabel);
            if (ButtonGuide == ButtonGuideType.Pause) {
                backButton.ChangeSequence(String.Empty);
                backButtonLabel.ChangeSequence(String.Empty);
            }
        }

        #endregion

        #region Updating

        /// <summary>
        /// While paused, only the pause menu, the brackets, the guide buttons and the base class
        /// are updated, so particles, the transition and text bars freeze. While unpaused, the
        /// pause labels are hidden and the transition state decides whether entities are updated.
        /// </summary>
        public override void Update(GameTime gameTime) {
            if (paused) {
                pauseLabel.Update(gameTime);
                resumeLabel.Update(gameTime);
                exitLabel.Update(gameTime);
                for (int i = 0; i < SelectionBrackets.Length; ++i) {
                    SelectionBrackets[i].Update(gameTime);
                }
                okButton.Update(gameTime);
                okButtonLabel.Update(gameTime);
                backButton.Update(gameTime);
                backButtonLabel.Update(gameTime);
                base.Update(gameTime);
            } else {
                if (particles != ParticleType.None) {
                    UpdateExplosions((float)gameTime.ElapsedGameTime.TotalSeconds);
                }
                // Checking the active key first avoids calling ChangeSequence every frame once a
                // label is already hidden.
                if (!String.IsNullOrEmpty(pauseLabel.ActiveSequenceKey)) {
                    pauseLabel.ChangeSequence(String.Empty);
                }
                if (!String.IsNullOrEmpty(resumeLabel.ActiveSequenceKey)) {
                    resumeLabel.ChangeSequence(String.Empty);
                }
                if (!String.IsNullOrEmpty(exitLabel.ActiveSequenceKey)) {
                    exitLabel.ChangeSequence(String.Empty);
                }

                // In Off the entities get a single update before the cover starts moving;
                // fudgeFlag stops it from repeating in later Off frames until the On state clears
                // the flag.
                if (transitionState == TransitionStateType.Off) {
                    // This must be called once so the entity that indicated it wants
                    // to be ready can be updated and drawn.
                    if (!fudgeFlag) {
                        fudgeFlag = true;
                        UpdateEntities(gameTime);
                        base.Update(gameTime);
                    }
                    UpdateTransitionOff(gameTime);
                } else if (transitionState == TransitionStateType.Ready) {
                    UpdateEntities(gameTime);
                    base.Update(gameTime);
                } else if (transitionState == TransitionStateType.On) {
                    // Clearing fudgeFlag here means a later return to Off gives the entities one
                    // fresh update again.
                    fudgeFlag = false;
                    UpdateTransitionOn(gameTime);
                }
                // Text bars keep updating in every unpaused state, including during transitions.
                for (int i = 0; i < screenTextBars.Count; ++i) {
                    screenTextBars[i].Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Dispatches on the transition type chosen in the constructor; any type other than Rotate
        /// and Scale uses the tile sweep.
        /// </summary>
        private void UpdateTransitionOff(GameTime gameTime) {
            //  Call transition off first
            if (transitionType == TransitionType.Rotate) {
                UpdateTransitionRotateOff(gameTime);
            }
            else if (transitionType == TransitionType.Scale) {
                UpdateTransitionScaleOff(gameTime);
            } else {
                UpdateTransitionTileOff(gameTime);
            }
        }

        /// <summary>
        /// After the hold, the rotation grows linearly from 0 to 180 degrees over 1000 ms; at 500
        /// ms it is 500 / 1000 * 180 = 90 degrees. When 1000 ms is reached the rotation goes back
        /// to 0 and the state becomes Ready. transitionHold is left false, so the On step that
        /// follows starts with no hold.
        /// </summary>
        private void UpdateTransitionRotateOff(GameTime gameTime) {
            elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
            if (transitionHold) {
                if (elapsedGameTime >= TRANSITION_INTERVAL_HOLD) {
                    transitionHold = false;
                    elapsedGameTime = 0;
                }
            } else {
                transitionRotation = elapsedGameTime / TRANSITION_INTERVAL_ROTATE * 180;
                if (elapsedGameTime >= TRANSITION_INTERVAL_ROTATE) {
                    transitionRotation = 0;
                    TransitionState = TransitionStateType.Ready;
                    elapsedGameTime = 0;
                }
            }
        }

        /// <summary>
        /// After the hold, the scale shrinks linearly from 1 to 0 over 1000 ms; at 250 ms it is 1 -
        /// 0.25 = 0.75. When 1000 ms is reached the scale is pinned at 0 and the state becomes
        /// Ready.
        /// </summary>
        private void UpdateTransitionScaleOff(GameTime gameTime) {
            elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
            if (transitionHold) {
                if (elapsedGameTime >= TRANSITION_INTERVAL_HOLD) {
                    transitionHold = false;
                    elapsedGameTime = 0;
                }
            } else {
                transitionScale = 1 - elapsedGameTime / TRANSITION_INTERVAL_SCALE;
                if (elapsedGameTime >= TRANSITION_INTERVAL_SCALE) {
                    transitionScale = 0;
                    TransitionState = TransitionStateType.Ready;
                    elapsedGameTime = 0;
                }
            }
        }

        /// <summary>
        /// Hides one tile per step in a snake pattern: column 0 goes down rows 0 to 11, column 1
        /// goes up rows 11 to 0, and so on. When Y reaches 12 or -1 the cursor moves to the next
        /// column, flips direction and steps back inside the grid.
        /// </summary>
        private void UpdateTransitionTileOff(GameTime gameTime) {
            elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
            if (transitionHold) {
                if (elapsedGameTime >= TRANSITION_INTERVAL_HOLD) {
                    transitionHold = false;
                    elapsedGameTime = 0;
                }
            } else {
                if (elapsedGameTime > TRANSITION_INTERVAL_TILE) {
                    transitionTracker[(int)transitionTrackerIndex.Y, (int)transitionTrackerIndex.X] =
                        false;
                    transitionTrackerIndex.Y += rowDirection;
                    // Example: after row 11 of column 0, Y becomes 12, so X becomes 1,
                    // rowDirection becomes -1 and Y comes back to 11.
                    if (transitionTrackerIndex.Y == TILE_ROWS) {
                        transitionTrackerIndex.X += 1;
                        rowDirection *= -1;
                        transitionTrackerIndex.Y += rowDirection;
                    } else if (transitionTrackerIndex.Y < 0) {
                        transitionTrackerIndex.X += 1;
                        rowDirection *= -1;
                        transitionTrackerIndex.Y += rowDirection;
                    }
                    elapsedGameTime = 0;
                    // Column 11 is walked upward, so its last step sets Y to -1 and X to 12. That
                    // ends the sweep after all 144 tiles, and the cursor and direction are reset
                    // for the On sweep.
                    if (transitionTrackerIndex.X >= TILE_COLUMNS) {
                        rowDirection = 1;
                        transitionTrackerIndex = Vector2.Zero;
                        TransitionState = TransitionStateType.Ready;
                        elapsedGameTime = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches like UpdateTransitionOff, using the same transition type so that the cover
        /// comes back the same way it left.
        /// </summary>
        private void UpdateTransitionOn(GameTime gameTime) {
            if (transitionType == TransitionType.Rotate) {
                UpdateTransitionRotateOn(gameTime);
            } else if (transitionType == TransitionType.Scale) {
                UpdateTransitionScaleOn(gameTime);
            } else {
                UpdateTransitionTileOn(gameTime);
            }
        }

        /// <summary>
        /// After the hold, the rotation continues from 180 to 360 degrees over 1000 ms; at 500 ms
        /// it is 180 + 90 = 270. At 1000 ms the angle is reset to 0, which looks the same as 360.
        /// The state only becomes Done once 1000 + 10 ms have passed, and the hold is armed again
        /// for the next Off.
        /// </summary>
        private void UpdateTransitionRotateOn(GameTime gameTime) {
            elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds; 
            if (transitionHold) {
                transitionRotation = 0;
                if (elapsedGameTime >= TRANSITION_INTERVAL_HOLD) {
                    transitionHold = false;
                    elapsedGameTime = 0;
                }
            } else {
                transitionRotation = 180 + (elapsedGameTime / TRANSITION_INTERVAL_ROTATE * 180);
                if (elapsedGameTime >= TRANSITION_INTERVAL_ROTATE) {
                    transitionRotation = 0;
                    // Changed 10/3/2011 to increase delay time between
                    // disappearing and reappearing tiles.
                    if (elapsedGameTime >= TRANSITION_INTERVAL_ROTATE + TRANSITION_INTERVAL_HOLD) {
                        TransitionState = TransitionStateType.Done;
                        transitionHold = true;
                        elapsedGameTime = 0;
                    }
                }
            }
        }

        /// <summary>
        /// After the hold, the scale grows linearly from 0 to 1 over 1000 ms; at 400 ms it is 0.4.
        /// It ends pinned at 1 with the state set to Done and the hold armed again.
        /// </summary>
        private void UpdateTransitionScaleOn(GameTime gameTime) {
            elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
            if (transitionHold) {
                if (elapsedGameTime >= TRANSITION_INTERVAL_HOLD) {
                    transitionHold = false;
                    elapsedGameTime = 0;
                }
            } else {
                transitionScale = elapsedGameTime / TRANSITION_INTERVAL_SCALE;
                if (elapsedGameTime >= TRANSITION_INTERVAL_SCALE) {
                    transitionScale = 1;
                    TransitionState = TransitionStateType.Done;
                    transitionHold = true;
                    elapsedGameTime = 0;
                }
            }
        }

        /// <summary>
        /// Follows the same snake order as UpdateTransitionTileOff, but shows tiles instead of
        /// hiding them, and ends in Done instead of Ready. transitionHold is not set back here.
        /// </summary>
        private void UpdateTransitionTileOn(GameTime gameTime) {
            elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
            if (transitionHold) {
                if (elapsedGameTime >= TRANSITION_INTERVAL_HOLD) {
                    transitionHold = false;
                    elapsedGameTime = 0;
                }
            } else {
                // Only one tile changes per call, because elapsedGameTime is reset right after the
                // step; with frames of about 16 ms the 144 tiles take about 144 frames.
                if (elapsedGameTime > TRANSITION_INTERVAL_TILE) {
                    transitionTracker[(int)transitionTrackerIndex.Y, (int)transitionTrackerIndex.X] =
                        true;
                    transitionTrackerIndex.Y += rowDirection;
                    if (transitionTrackerIndex.Y == TILE_ROWS) {
                        transitionTrackerIndex.X += 1;
                        rowDirection *= -1;
                        transitionTrackerIndex.Y += rowDirection;
                    } else if (transitionTrackerIndex.Y < 0) {
                        transitionTrackerIndex.X += 1;
                        rowDirection *= -1;
                        transitionTrackerIndex.Y += rowDirection;
                    }
                    elapsedGameTime = 0;
                    if (transitionTrackerIndex.X >= TILE_COLUMNS) {
                        rowDirection = 1;
                        transitionTrackerIndex = Vector2.Zero;
                        TransitionState = TransitionStateType.Done;
                        elapsedGameTime = 0;
                    }
                }
            }
        }

        #endregion

        #region Update Screen Managed Components
        /// <summary>
        /// Moves the brackets to the area first and then adds all four to the entities list, which
        /// the unpaused Draw goes through.
        /// </summary>
        public void AddSelectionBrackets(Rectangle bracketArea) {
            UpdateSelectionBrackets(bracketArea);
            for (int i = 0; i < 4; ++i) { 
                entities.Add(selectionBrackets[i]);
            }
        }

        /// <summary>
        /// Only moves the four brackets to frame a new area; it does not add them to or remove them
        /// from any list.
        /// </summary>
        public void UpdateSelectionBrackets(Rectangle bracketArea) {
            for (int i = 0; i < 4; ++i)  {
                selectionBrackets[i].UpdateBracketArea(bracketArea);
            }
        }

        /// <summary>
        /// Takes the four brackets back out of the entities list that AddSelectionBrackets added
        /// them to.
        /// </summary>
        public void RemoveSelectionBrackets() {
            for (int i = 0; i < 4; ++i) {
                entities.Remove(selectionBrackets[i]);
            }
        }

        /// <summary>
        /// Takes the particle system out of the game's components, resets every sequence entity and
        /// text bar, unpauses so the pause pieces are hidden and the brackets removed, and resets
        /// the avatar when it is active. Subclasses can override it to reset more.
        /// </summary>
        public virtual void ResetComponents() {
            if (particles != ParticleType.None) {
                Game.Components.Remove(explosion);
            }
            for (int i = 0; i < SequenceEntities.Count; ++i){
                SequenceEntities[i].Reset();
            }
            for (int i = 0; i < ScreenTextBars.Count; ++i) {
                ScreenTextBars[i].Reset();
            }
            if (paused) {
                Unpause();
            }
            if (GameData.Avatar.Active) {
                GameData.Avatar.Reset();
            }
        }

        /// <summary>
        /// Shows the three pause labels and the guide buttons on their idle sequences and frames
        /// Resume, the default choice, with the brackets. Pause uses okButton and backButton, so it
        /// expects a ButtonGuide under which both were loaded.
        /// </summary>
        public void Pause() {
            paused = true;
            pauseLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            resumeLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            exitLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            AddSelectionBrackets(resumeSelectionRectangle);
            okButton.ChangeSequence(BUTTON_SEQUENCE_IDLE_KEY);
            okButtonLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            backButton.ChangeSequence(BUTTON_SEQUENCE_IDLE_KEY);
            backButtonLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
        }

        /// <summary>
        /// Reverses Pause: it clears the flag, removes the brackets and hides every pause label and
        /// guide button by switching them to an empty key.
        /// </summary>
        public void Unpause() {
            paused = false;
            RemoveSelectionBrackets();
            pauseLabel.ChangeSequence(String.Empty);
            resumeLabel.ChangeSequence(String.Empty);
            exitLabel.ChangeSequence(String.Empty);
            okButton.ChangeSequence(String.Empty);
            okButtonLabel.ChangeSequence(String.Empty);
            backButton.ChangeSequence(String.Empty);
            backButtonLabel.ChangeSequence(String.Empty);
        }

        /// <summary>
        /// Only moves the brackets; selection values other than Resume and Exit leave them where
        /// they are.
        /// </summary>
        public void UpdatePauseSelection(PauseSelectionType selection) {
            if (selection == PauseSelectionType.Resume) {
                UpdateSelectionBrackets(resumeSelectionRectangle);
            } else if (selection == PauseSelectionType.Exit) {
                UpdateSelectionBrackets(exitSelectionRectangle);
            }
        }

        #endregion

        #region Updating Screen Managed Components

        /// <summary>
        /// dt is in seconds. In Explosion mode timeTillExplosion starts at 0, so the first unpaused
        /// frame fires at once, and after that a burst comes every 2 seconds at a random viewport
        /// point. In Bonk mode a burst is fired at the viewport center only when the Bonk flag is
        /// set, and the flag is then cleared so it fires once per request.
        /// </summary>
        private void UpdateExplosions(float dt) {
            if (particles == ParticleType.Explosion) {
                timeTillExplosion -= dt;
                if (timeTillExplosion < 0.0f) {
                    Vector2 explosionPosition = Vector2.Zero;
                    //  The explosions appear anywhere within the viewport.
                    explosionPosition.X = RandomBetween(0, Game.GraphicsDevice.Viewport.Width);
                    explosionPosition.Y = RandomBetween(0, Game.GraphicsDevice.Viewport.Height);
                    explosion.AddParticles(explosionPosition);

                    timeTillExplosion = TimeBetweenExplosions;
                }
            } else if (particles == ParticleType.Bonk) {
                if (Bonk) {
                    // Integer division picks the center pixel; a viewport 1280 by 720 gives (640,
                    // 360), and an odd width of 1279 gives 639.
                    Vector2 bonkPosition = new Vector2(
                        Game.GraphicsDevice.Viewport.Width / 2,
                        Game.GraphicsDevice.Viewport.Height / 2);
                    explosion.AddParticles(bonkPosition);
                    Bonk = false;
                }
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// The screen is cleared to black first. While paused, only the background and the pause
        /// menu are drawn in one batch. While unpaused, drawing is split into separate Begin/End
        /// batches: background, particles, entities and text bars, then the avatar, and finally the
        /// transition tiles. Each later batch therefore lands on top of the earlier ones, whatever
        /// their layer depths.
        /// </summary>
        public override void Draw(GameTime gameTime) {
            base.GraphicsDevice.Clear(Color.Black);
            if (paused) {
                //  In the menu screen, only draw the menu screen and the pause
                //header and its context sensitive header buttons
                sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                DrawBackground(sb);
                pauseLabel.Draw(sb);
                resumeLabel.Draw(sb);
                exitLabel.Draw(sb);
                for (int i = 0; i < SelectionBrackets.Length; ++i) {
                    SelectionBrackets[i].Draw(sb);
                }
                okButton.Draw(sb);
                okButtonLabel.Draw(sb);
                backButton.Draw(sb);
                backButtonLabel.Draw(sb);
                sb.End();
            } else {
                sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                DrawBackground(sb);
                sb.End();
                // The particle system is drawn between batches, with its own Draw call rather than
                // this sprite batch.
                if (particles != ParticleType.None) {
                    explosion.Draw(gameTime);
                }
                sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                for (int i = 0; i < SequenceEntities.Count; ++i) {
                    SequenceEntities[i].Draw(sb);
                }
                for (int i = 0; i < ScreenTextBars.Count; ++i) {
                    ScreenTextBars[i].Draw(sb);
                }
                // Entities includes the selection brackets whenever AddSelectionBrackets has
                // placed them there.
                for (int i = 0; i < Entities.Count; ++i) {
                    Entities[i].Draw(sb);
                }

                sb.End();
                // The avatar draws itself between batches, so it sits above the entities but under
                // the transition tiles.
                if (GameData.Avatar.Active) {
                    GameData.Avatar.ManualDraw(gameTime);
                }
                sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
                //  Lastly, if a screen transition needs to happen, do that
                if (TransitionState != TransitionStateType.Ready) {
                    DrawTransition(sb);
                }
                sb.End();
            }
        }

        /// <summary>
        /// Draws at the origin at scale 1 with layer depth 1.0, which is the back layer under
        /// BackToFront sorting.
        /// </summary>
        public void DrawBackground(SpriteBatch batch) {
            if (backgroundTexture != null) {
                sb.Draw(backgroundTexture, Vector2.Zero, null, Color.White,
                    0, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
            }
        }

        /// <summary>
        /// Draws only the tiles whose tracker entry is true. The origin at the tile center (64, 36)
        /// makes rotation and scaling pivot around each tile's own center, and layer depth 0 puts
        /// the tiles in front within the batch.
        /// </summary>
        public void DrawTransition(SpriteBatch sb) {
            Rectangle r = new Rectangle(0, 0, (int)TRANSITION_WIDTH, (int)TRANSITION_HEIGHT);
            for (int i = 0; i < TILE_ROWS; ++i) {
                for (int j = 0; j < TILE_COLUMNS; ++j) {
                    if (transitionTracker[i, j] == true) {
                        Vector2 origin = new Vector2(TRANSITION_WIDTH / 2, TRANSITION_HEIGHT / 2);
                        sb.Draw(transitionTexture, transitionPositions[i, j], r, Color.White,
                            MathHelper.ToRadians(transitionRotation),
                            origin, transitionScale, SpriteEffects.None, 0.0f);
                    }
                }
            }
        }

        /// <summary>
        /// NextDouble returns a value in [0, 1), so the result lies in [min, max); for min 0 and
        /// max 1280, a draw of 0.5 gives 640.
        /// </summary>
        public float RandomBetween(float min, float max) {
            return min + (float)random.NextDouble() * (max - min);
        }
        #endregion
    }
}
