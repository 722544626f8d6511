/*
 * Runs player selection: each of the four pads can join by pressing A, then a joined pad's A moves
 * on to stage select, and any pad's B goes back to the title. The screen owns a
 * PlayerSelectScreenManager, which is created in LoadContent and added as a game component of its
 * own. The screen drives it through its TransitionState: input is read only while that state is
 * Ready, a confirm or back press sets it to On and records which way to go, and once the manager
 * reports Done the matching screen switch runs. A session close request overrides all of this and
 * returns to the title screen.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ERS.Components.Entity;
using ERS.Components.Input;
using ERS.Components.Screens.Title;
using ERS.Components.Screens.StageSelect;
#endregion

namespace ERS.Components.Screens.PlayerSelect
{
    public class PlayerSelectScreen : DrawableGameComponent
    {        
        #region Constants

        private const string backgroundAsset = "Textures/Common/png/CommonScreenBackground1";

        #endregion

        #region Fields

        SpriteBatch batch;

        PlayerSelectScreenManager playerSelectScreenManager;
        /// <summary>
        /// Indexed by (int)PlayerIndex, which runs from 0 to 3 for One to Four, matching the array
        /// length of 4.
        /// </summary>
        bool[] joined = new bool[4];

        /// <summary>
        /// These record which button started the transition. They are acted on only once the
        /// manager's state reaches Done.
        /// </summary>
        bool nextScreen = false;
        bool previousScreen = false;

#endregion
        #region Property Region

        public SpriteBatch Batch
        {
            get { return batch; }
        }
        #endregion

        public PlayerSelectScreen(Game game)
            : base(game)
        {
            for (int i = 0; i < joined.Length; i++)
            {
                joined[i] = false;
            }
            // Marks the shared session open as soon as the screen is built.
            GameData.Session.SessionOpen = true;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            // Update reads this manager's TransitionState, so it relies on LoadContent having run
            // first.
            playerSelectScreenManager = new PlayerSelectScreenManager(Game, Game.Content, Batch, backgroundAsset);
            // Added as a separate component, so every screen change below must remove it along
            // with this screen.
            Game.Components.Add(playerSelectScreenManager);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Checked before the transition state, so a close request wins even in the middle of a
            // transition.
            if (GameData.Session.CloseSession)
            {
                UpdateToTitleScreen();
            }
            else
            {
                // While the state is On nothing below runs, so input is not read again after a
                // choice has been made.
                if (playerSelectScreenManager.TransitionState == TransitionStateType.Ready)
                {
                    UpdateMain(gameTime);
                }
                else if (playerSelectScreenManager.TransitionState == TransitionStateType.Done &&
                    nextScreen)
                {
                    UpdateToNextScreen(gameTime);
                }
                else if (playerSelectScreenManager.TransitionState == TransitionStateType.Done &&
                    previousScreen)
                {
                    UpdateToPreviousScreen(gameTime);
                }
            }
            base.Update(gameTime);
        }
                
        void UpdateMain(GameTime gameTime)
        {
            // Every pad is polled each frame. If one pad presses A to confirm and a later pad
            // presses B in the same frame, both flags end up true, and the next-screen branch,
            // checked first in Update, wins.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                UpdateInput(i);
            }
        }

        void UpdateInput(PlayerIndex playerIndex)
        {
            VirtualPadState state = GameData.Input.VirtualPadStates[playerIndex];
            VirtualPadButtons buttons = state.Buttons;

            // A on a pad that has already joined confirms the line-up, while A on a new pad joins
            // that pad instead. So a pad's first press only joins, and a second press is needed to
            // continue.
            if (InputState.IsPush(buttons.A))
            {
                if (joined[(int)playerIndex])
                {
                    GameData.Sound.PlaySoundEffect("PositiveSelection");
                    playerSelectScreenManager.TransitionState = TransitionStateType.On;
                    nextScreen = true;
                }
                else
                {
                    GameData.Sound.PlaySoundEffect("PositiveSelection");
                    GameData.Session.UpdatePlayerInfo(playerIndex, true);
                    playerSelectScreenManager.PlayerJoined(playerIndex);
                    // Each branch sets the same element that joined[(int)playerIndex] would.
                    if (playerIndex == PlayerIndex.One)
                    {
                        joined[(int)PlayerIndex.One] = true;
                    }
                    else if (playerIndex == PlayerIndex.Two)
                    {
                        joined[(int)PlayerIndex.Two] = true;
                    }
                    else if (playerIndex == PlayerIndex.Three)
                    {
                        joined[(int)PlayerIndex.Three] = true;
                    }
                    else if (playerIndex == PlayerIndex.Four)
                    {
                        joined[(int)PlayerIndex.Four] = true;
                    }
                }
            }

            else if (InputState.IsPush(buttons.B))
            {
                // B needs no joined pad, so any of the four pads can back out to the title.
                GameData.Sound.PlaySoundEffect("PositiveSelection");
                playerSelectScreenManager.TransitionState = TransitionStateType.On;
                previousScreen = true;
            }
        }

        void UpdateToNextScreen(GameTime gameTime)
        {
            // The manager is reset first. Then the new StageSelectScreen is added, and both this
            // screen and its manager are removed from Game.Components so the game stops updating
            // them.
            playerSelectScreenManager.ResetComponents();
            Game.Components.Add(new StageSelectScreen(Game));
            Game.Components.Remove(this);
            Game.Components.Remove(playerSelectScreenManager);
        }

        void UpdateToPreviousScreen(GameTime gameTime)
        {
            playerSelectScreenManager.ResetComponents();
            Game.Components.Add(new TitleScreen(Game));
            Game.Components.Remove(this);
            Game.Components.Remove(playerSelectScreenManager);
        }

        void UpdateToTitleScreen()
        {
            // Same swap as UpdateToPreviousScreen, but taken straight away without waiting for a
            // transition to finish.
            playerSelectScreenManager.ResetComponents();
            Game.Components.Add(new TitleScreen(Game));
            Game.Components.Remove(this);
            Game.Components.Remove(playerSelectScreenManager);
        }
        #region Nested Type(s)

        enum ScreenStateType
        {
            PlayerSelectOn,
            PlayerSelectOff,
        }

        #endregion


    }
}
