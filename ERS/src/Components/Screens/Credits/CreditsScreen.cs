/*
 * Runs the credits screen as a game component that builds a screen manager in LoadContent and
 * registers it with the game. Each frame it checks the manager's transition state. While the state
 * is Ready, it polls every active player's pad; a B push plays a sound, sets the state to On and
 * marks the screen for leaving. Once the manager reports Done with that mark set, it resets the
 * manager, adds a new title screen, and removes both itself and the manager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ERS.Components.Entity;
using ERS.Components.Screens.Title;
using ERS.Components.Input;

namespace ERS.Components.Screens.Credits
{
    public class CreditsScreen : DrawableGameComponent
    {
        private const string backgroundAsset = "Textures/Common/png/CommonScreenBackground1";

        private SpriteBatch batch;
        public SpriteBatch Batch
        {
            get { return batch; }
        }

        private CreditsScreenManager creditsScreenManager;
        
        /// <summary>
        /// Set only by a B push, so a Done state alone does not swap screens.
        /// </summary>
        private bool nextScreen = false;

        public CreditsScreen(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // The batch is created first because the manager takes it as a constructor argument.
            batch = new SpriteBatch(GraphicsDevice);

            creditsScreenManager = new CreditsScreenManager(Game, Game.Content, Batch, backgroundAsset);
            Game.Components.Add(creditsScreenManager);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Input is read only in Ready, so presses made during a transition are ignored.
            if (creditsScreenManager.TransitionState == TransitionStateType.Ready)
            {
                UpdateMain(gameTime);
            }
            else if (creditsScreenManager.TransitionState == TransitionStateType.Done && nextScreen)
            {
                UpdateToNextScreen(gameTime);
            }

            base.Update(gameTime);
        }

        private void UpdateMain(GameTime gameTime)
        {
            // Every active player is checked, so any one of them can leave the screen.
            for (int i = 0; i < GameData.Session.ActiveIndexes.Count; i++)
            {
                UpdateInput(GameData.Session.ActiveIndexes[i]);
            }
        }

        private void UpdateInput(PlayerIndex playerIndex)
        {
            VirtualPadState virtualPadState = GameData.Input.VirtualPadStates[playerIndex];
            VirtualPadButtons buttons = virtualPadState.Buttons;

            if (InputState.IsPush(buttons.B))
            {
                GameData.Sound.PlaySoundEffect("PositiveSelection");
                creditsScreenManager.TransitionState = TransitionStateType.On;
                nextScreen = true;
            }
        }

        private void UpdateToNextScreen(GameTime gameTime)
        {
            // The title screen is added before this screen and its manager remove themselves, so
            // the game is never left without a screen component.
            creditsScreenManager.ResetComponents();
            Game.Components.Add(new TitleScreen(Game));
            Game.Components.Remove(this);
            Game.Components.Remove(creditsScreenManager);
        }
    }
}
