using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ERS.Components.Entity;
using ERS.Components.Input;
using ERS.Components.Screens.Title;

namespace ERS.Components.Screens.Tutorial
{
    /// <summary>
    /// In-game tutorial screen for the game.
    /// </summary>
    public class TutorialScreen : DrawableGameComponent
    {
        private const string backgroundAsset = "Textures/Common/png/CommonScreenBackground1";

        // Screen manager for the tutorial screen.
        private SpriteBatch batch;
        private TutorialScreenManager tutorialScreenManager;

		/// <summary>
		/// The sprite batch.
		/// </summary>
		public SpriteBatch Batch
		{
			get { return this.batch; }
		}

        #region Operation

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="game">The game object.</param>
        public TutorialScreen(Game game) : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

		/// <summary>
		/// Load game content.
		/// </summary>
		protected override void LoadContent()
		{
			// Created here, so Batch is null until LoadContent has run.
			batch = new SpriteBatch(this.GraphicsDevice);
			
            // Add new TutorialScreenManager object to the game components.
            tutorialScreenManager = new TutorialScreenManager(Game, Game.Content, Batch, backgroundAsset);
            // The manager is a separate game component that updates and draws itself.
            // UpdateToNextScreen must remove it along with this screen.
            Game.Components.Add(tutorialScreenManager);

			base.LoadContent();
		}

		/// <summary>
		/// Update the game screen.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public override void Update(GameTime gameTime)
		{
			// In any state other than Ready or Done, input is ignored while the manager runs its
			// transition.
			if(tutorialScreenManager.TransitionState == TransitionStateType.Ready)
			{
				// Update logic when game screen is loaded.
				UpdateMain(gameTime);
			}
			else if(tutorialScreenManager.TransitionState == TransitionStateType.Done)
			{
				// Transition to the next screen.
				UpdateToNextScreen(gameTime);
			}

			base.Update(gameTime);
		}

        /// <summary>
        /// When the screen has transitioned into view, update method reads input and interacts accordingly.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        private void UpdateMain(GameTime gameTime)
        {
            // Read player input.
            for (int i = 0; i < GameData.Session.ActiveIndexes.Count; i++)
            {
                // Every active player is polled. Two players pressing A in the same frame advance
                // two steps.
                UpdateInput(GameData.Session.ActiveIndexes[i]);
            }
        }

        /// <summary>
        /// Acquire the input and perform action.
        /// </summary>
        /// <param name="playerIndex">The player index from the active player list.</param>
        private void UpdateInput(PlayerIndex playerIndex)
        {
            VirtualPadState virtualPadState = GameData.Input.VirtualPadStates[playerIndex];
            VirtualPadButtons virtualButtons = virtualPadState.Buttons;
            VirtualPadDPad virtualLeftThumbStick = virtualPadState.ThumbSticks.Left;
            VirtualPadDPad virtualDPad = virtualPadState.DPad;

            // Inspect A or B virtual pad button presses.
            if (InputState.IsPush(virtualButtons.A))
            {
                GameData.Sound.PlaySoundEffect("PositiveSelection");
                // Checked right after advancing, so the A press that finishes the last step also
                // starts the closing transition.
                tutorialScreenManager.UpdateNextStep();
                if (tutorialScreenManager.ManagerState == ManagerStateType.Done)
                {
                    tutorialScreenManager.TransitionState = TransitionStateType.On;
                }
            }
            else if (InputState.IsPush(virtualButtons.B))
            {
                GameData.Sound.PlaySoundEffect("PositiveSelection");
                // B skips the remaining steps and leaves at once.
                tutorialScreenManager.TransitionState = TransitionStateType.On;
            }
        }

        /// <summary>
        /// Action when the player wishes to transition to the title screen.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        private void UpdateToNextScreen(GameTime gameTime)
        {
            // Runs only once, because this screen removes itself from the components in the same
            // call. The manager's components are reset before the manager itself is removed.
            tutorialScreenManager.ResetComponents();
            Game.Components.Add(new TitleScreen(Game));
            Game.Components.Remove(this);
            Game.Components.Remove(tutorialScreenManager);
        }
        #endregion
    }
}
