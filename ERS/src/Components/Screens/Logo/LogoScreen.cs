#region Using Statements
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;

    using ERS.Components.Entity;
    using ERS.Components.Input;
    using ERS.Components.Screens.Storage;
    using ERS.Components.Screens.Trial;
#endregion

namespace ERS.Components.Screens.Logo
{
    /// <summary>
    /// Opening logo screen. It plays timed sound cues, then moves to the trial screen or the
    /// storage screen. Pressing A skips ahead.
    /// </summary>
    public class LogoScreen : DrawableGameComponent
    {
        #region Fields
        /// <summary>
        /// This is the sprite batch used by this screen for rendering images,
        /// such as the normal background image.
        /// </summary>
        private SpriteBatch batch;


        /// <summary>
        /// This is the component that has a control over this screen.  All screen
        /// manipulations are channeled through this component.
        /// </summary>
        private LogoScreenManager logoScreenManager;
        #endregion

        #region SFX Fields
        /// <summary>
        /// The whistle and collision cues play once, 3600 ms after the logo becomes Ready.
        /// </summary>
        private float SFX_WHISTLE_TIME_INTERVAL = 3600; // Milliseconds.


        /// <summary>
        /// A bounce plays every 350 ms, 7 at most. The counter starts at 0, so bounces play at 0,
        /// 350, 700, up to 2100 ms, and no more than one per frame.
        /// </summary>
        private float SFX_BOING_TIME_INTERVAL = 350;
        private int SFX_MAX_BOING_COUNT = 7;
        #endregion

        #region Other Fields
        private float elapsedGameTime = 0f;
        private int sfxBoingCounter = 0;
        private bool sfxWhistleFired = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor - initialize the screen.
        /// </summary>
        /// <param name="game">Game object.</param>
        public LogoScreen(Game game)
            : base(game)
        {
        }
        #endregion

        #region XNA Code
        /// <summary>
        /// Initializes the screen.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// Loads the graphics content of this game screen.
        /// </summary>
        protected override void LoadContent()
        {
            // Load sprite batch
            batch = new SpriteBatch(GraphicsDevice);
            logoScreenManager =
                new LogoScreenManager(Game, Game.Content, batch, null);
            #region Adding Components
            Game.Components.Add(logoScreenManager);
            #endregion

            base.LoadContent();
        }


        /// <summary>
        /// Updates the screen.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing state.</param>
        public override void Update(GameTime gameTime)
        {
            if (logoScreenManager.TransitionState ==
                TransitionStateType.Ready)
            {
                UpdateMain(gameTime);

                // Time counts only while the manager is Ready, so the cues are timed from the end
                // of the transition in. Milliseconds is only the millisecond part of the frame
                // time, so a frame of one second or more adds just its remainder.
                elapsedGameTime = elapsedGameTime + gameTime.ElapsedGameTime.Milliseconds;

                if ((elapsedGameTime >= SFX_WHISTLE_TIME_INTERVAL)
                    && !sfxWhistleFired)
                {
                    GameData.Sound.PlaySoundEffect("Collision2");
                    GameData.Sound.PlaySoundEffect("WhistleSmash");

                    sfxWhistleFired = true;
                }

                if ((elapsedGameTime / SFX_BOING_TIME_INTERVAL >= sfxBoingCounter)
                    && (sfxBoingCounter < SFX_MAX_BOING_COUNT))
                {
                    sfxBoingCounter++;

                    GameData.Sound.PlaySoundEffect("Bounce");
                }
            }
            else if (logoScreenManager.TransitionState ==
                     TransitionStateType.Done)
            {
                // Trial mode skips the storage prompt.
                if(Guide.IsTrialMode)
                {
                    Game.Components.Add(new TrialScreen(Game));
                }
                else
                {
                    Game.Components.Add(
                        new StorageScreen(Game, StorageScreenType.Load));
                }

                Game.Components.Remove(this);
                Game.Components.Remove(logoScreenManager);

                logoScreenManager.ResetComponents();
            }

            base.Update(gameTime);
        }


        /// <summary>
        /// Updates the main part of the screen.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing state.</param>
        private void UpdateMain(GameTime gameTime)
        {
            // When the logo finishes on its own, the transition out starts with no input.
            if (logoScreenManager.ManagerState == ManagerStateType.Done)
            {
                logoScreenManager.TransitionState = TransitionStateType.On;
            }

            foreach (PlayerIndex index in
                     Enum.GetValues(typeof(PlayerIndex)))
            {
                UpdateInput(index);
            }
        }


        /// <summary>
        /// Update player input.
        /// </summary>
        /// <param name="playerIndex">Corresponding player index.</param>
        private void UpdateInput(PlayerIndex playerIndex)
        {
            VirtualPadState padState =
                GameData.Input.VirtualPadStates[playerIndex];
            VirtualPadButtons buttons = padState.Buttons;

            // A press on any pad skips the logo and makes that pad an active player. Pads pressed
            // in the same frame are each added. StorageScreen then reads input only from these
            // pads.
            if (InputState.IsPush(buttons.A))
            {
                GameData.Session.ActiveIndexSet = true;
                GameData.Session.ActiveIndexes.Add(playerIndex);

                logoScreenManager.TransitionState = TransitionStateType.On;
            }
        }
        #endregion
    }
}
