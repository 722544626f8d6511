using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ERS.Components;
using ERS.Components.Screens.Title;
using ERS.Components.Screens.Logo;

namespace ERS
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public class ERSGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch             batch;

        public SpriteBatch Batch
        {
            get { return batch; }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public ERSGame()
        {
            // With a variable time step, Update runs once per drawn frame and gameTime carries the
            // real elapsed time, so timing code must scale by it.
            this.IsFixedTimeStep    = false;
            graphics                = new GraphicsDeviceManager(this);
            graphics.PreparingDeviceSettings += graphics_PreparingDeviceSettings;

            graphics.PreferredBackBufferWidth   = 1280;
            graphics.PreferredBackBufferHeight  = 720;
            Content.RootDirectory               = "Content";
        }

        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // PreserveContents keeps a render target's contents after it is unbound, so something
            // drawn earlier can still be read back later.
            e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
        }
    

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Components must be added before base.Initialize, because that call is what
            // initializes the registered components.
            InitializeComponents();
            base.Initialize();
        }


        /// <summary>
        /// The shared GameData services are created here and registered in order, so each one's
        /// Update runs in that order every frame. The logo screen goes last so that every service
        /// already exists when it starts.
        /// </summary>
        private void InitializeComponents()
        {
            // GamerService
            Components.Add(new GamerServicesComponent(this));

            // Input
            GameData.Input = new ERS.Components.Input.InputComponent(this);
            Components.Add(GameData.Input);

            // Sound
            GameData.Sound    = new SoundComponent(this);
            Components.Add(GameData.Sound);

            // Storage
            GameData.Storage  = new StorageComponent(this);
            Components.Add(GameData.Storage);

            // Session
            GameData.Session  = new SessionComponent(this);
            Components.Add(GameData.Session);

            // Avatar
            GameData.Avatar = new ERS.Components.Avatar.AvatarComponent(this);
            Components.Add(GameData.Avatar);

            // Create the 1st screen section.
            Components.Add(new LogoScreen(this));
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            batch = new SpriteBatch(GraphicsDevice);

            // Shared content is loaded after the SpriteBatch exists and before base.LoadContent
            // loads the content of the registered components.
            GameData.LoadContent(Content);

            base.LoadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        // Main
        static void Main()
        {
            using (ERSGame game = new ERSGame())
            {
                game.Run();
            }
        }


    }
}
