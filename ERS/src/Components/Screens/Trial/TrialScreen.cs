/*
 * Shows the trial screen through a TrialScreenManager that it creates and adds to the game's
 * components in LoadContent. Update then acts on the manager's TransitionState: in Ready it polls
 * input, and in Done it hands over to the title screen. Until a player is chosen, all four pads
 * are polled, and the first to press A becomes the session's active index; after that, only active
 * indexes are read. Pressing A also plays a sound and sets the manager's state to On.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ObneRa;
using ERS.Components;
using ERS.Components.Input;
using ERS.Components.Screens.Title;
using ERS.Components.Entity;

namespace ERS.Components.Screens.Trial
{
    public class TrialScreen : DrawableGameComponent
    {
        #region MemberVariable
        private const string backgroundAsset = "Textures/Common/png/CommonScreenBackground1";

        private SpriteBatch batch;
        private TrialScreenManager trialScreenManager;

        public SpriteBatch Batch
        {
            get { return batch; }
        }
        #endregion

        #region method
        public TrialScreen(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            trialScreenManager = new TrialScreenManager(Game, Game.Content, Batch, backgroundAsset);
            Game.Components.Add(trialScreenManager);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (trialScreenManager.TransitionState == TransitionStateType.Ready)
            {
                UpdateMain(gameTime);
            }
            else if (trialScreenManager.TransitionState == TransitionStateType.Done)
            {
                UpdateToNextScreen(gameTime);
            }
            base.Update(gameTime);
        }

    
        private void UpdateMain(GameTime gameTime)
        {
            if (!GameData.Session.ActiveIndexSet)
            {
                // Loop order decides who is added: if pads Two and Three both press A in one
                // frame, Two is added, while Three's press still plays the sound and sets On but
                // adds no index.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                   UpdateInput(i);
                }
            }
            else
            {
                for (int i = 0; i < GameData.Session.ActiveIndexes.Count; i++)
                {
                    UpdateInput(GameData.Session.ActiveIndexes[i]);
                }
            }
        }

        private void UpdateInput(PlayerIndex playerIndex)
        {
            VirtualPadState padState = GameData.Input.VirtualPadStates[playerIndex];
            VirtualPadButtons buttons = padState.Buttons;
            VirtualPadDPad leftThumbStick = padState.ThumbSticks.Left;
            VirtualPadDPad dPad = padState.DPad;
            if (InputState.IsPush(buttons.A))
            {
                if (!GameData.Session.ActiveIndexSet)
                {
                    GameData.Session.ActiveIndexSet = true;
                    GameData.Session.ActiveIndexes.Add(playerIndex);
                }

                GameData.Sound.PlaySoundEffect("PositiveSelection");
                // Only the transition starts here; the screen swap waits until the manager reports
                // Done.
                trialScreenManager.TransitionState = TransitionStateType.On;
            }
   
        }

        private void UpdateToNextScreen(GameTime gameTime)
        {
            // The title screen is given default save data when none has been loaded yet.
            if (GameData.SaveData == null)
            {
                GameData.SaveData = new SaveData();
            }

            // The manager is reset before it and this screen leave the collection, and the title
            // screen is added in the same call, so the swap happens within one Update.
            trialScreenManager.ResetComponents();

            Game.Components.Add(new TitleScreen(Game));
            Game.Components.Remove(this);
            Game.Components.Remove(trialScreenManager);
        }
        #endregion
    }
}
