/*
 * Plays a two-part logo intro: the logo sequence entity is loaded and added to the manager's
 * sequence entities, and player one's rat is switched to its logo sequence. Update reports the
 * manager as Done only once both of those active sequences have finished. Base updating stops once
 * the transition state reaches Done.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using ERS.Components.Entity;

using ObneRa;

namespace ERS.Components.Screens.Logo
{
    public class LogoScreenManager : ScreenComponentManager
    {
        #region Logo Asset
        private const string LOGO_SEQUENCE_ASSET = "Sequences/Logo/Logo";
        private const string LOGO_SEQUENCE_LOGO_KEY = "Logo";

        #endregion

        #region Logo Components
        private SequenceEntity logo;
        #endregion

        #region Manager State
        private ManagerStateType managerState;

        public ManagerStateType ManagerState { get { return managerState; } set { managerState = value; } }
        #endregion

        #region Initialization
        public LogoScreenManager(Game game, ContentManager content, SpriteBatch sb, string backgroundAsset)
            : base(game, content, sb, backgroundAsset, ParticleType.None)
        {
            // Set in the constructor, so the flag is already in place before LoadContent runs.
            RatFlag = true;
        }

        protected override void LoadContent()
        {
            // Runs first because the lines below use the base class's SequenceEntities and Rats.
            base.LoadContent();

            this.logo = Game.Content.Load<SequenceEntity>(LOGO_SEQUENCE_ASSET);
            this.logo.ChangeSequence(LOGO_SEQUENCE_LOGO_KEY);

            this.SequenceEntities.Add(logo);

            Rats[PlayerIndex.One].ChangeSequence(RAT_SEQUENCE_LOGO_KEY);

            // Starts as Animating; Update is the only place here that moves it on to Done.
            this.managerState = ManagerStateType.Animating;
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // GetActiveSequence can give null, so each sequence is checked for null before Done is
            // read. Both sequences must be finished; if either is still playing, the state stays
            // Animating.
            if(this.Rats[ PlayerIndex.One ].GetActiveSequence() != null 
                && Rats[ PlayerIndex.One ].GetActiveSequence().Done 
                && logo.GetActiveSequence() != null
                && logo.GetActiveSequence().Done)
            {
                this.managerState = ManagerStateType.Done;
            }
            
            // Once the transition is Done, the base update is skipped, so the screen stops
            // advancing.
            if(this.TransitionState != TransitionStateType.Done)
                base.Update(gameTime);
        }
        #endregion
    }
}
