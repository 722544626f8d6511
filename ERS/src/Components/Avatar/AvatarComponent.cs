using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
////////////////////////////////////////////////////////////////////////
/////////////////             Custom Namespaces       //////////////////
////////////////////////////////////////////////////////////////////////
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

////////////////////////////////////////////////////////////////////////
namespace ERS.Components.Avatar
{
    public class AvatarComponent : DrawableGameComponent
    {
        #region Variables
        /// <summary>
        /// All per-player dictionaries get exactly one entry for each of PlayerIndex.One..Four in
        /// LoadContent. Before LoadContent runs, every indexer here throws KeyNotFoundException.
        /// Running LoadContent a second time throws on the duplicate Add calls.
        /// </summary>
        private Dictionary<PlayerIndex, AvatarDescription> avatarDescriptions = new Dictionary<PlayerIndex, AvatarDescription>();
        private Dictionary<PlayerIndex, AvatarRenderer> avatarRenderers = new Dictionary<PlayerIndex, AvatarRenderer>();
        private Dictionary<PlayerIndex, AvatarAnimation> avatarAnimations = new Dictionary<PlayerIndex, AvatarAnimation>();
        private Dictionary<PlayerIndex, bool> waving = new Dictionary<PlayerIndex, bool>();
        private Dictionary<PlayerIndex, int> elapsedTimes = new Dictionary<PlayerIndex, int>();
        private Dictionary<PlayerIndex, AvatarStateType> avatarStates = new Dictionary<PlayerIndex, AvatarStateType>();

        // translate the vectors to draw the avatars at proper respective positions
        private Dictionary<PlayerIndex, Vector3> translationVectors = new Dictionary<PlayerIndex, Vector3>();
        // the camera position vector for drawing the avatars at proper respective positions
        private Dictionary<PlayerIndex, Vector3> cameraPositionVectors = new Dictionary<PlayerIndex, Vector3>();

        // avatar animations
        private Dictionary<PlayerIndex, AvatarAnimation> idleAnimations = new Dictionary<PlayerIndex,AvatarAnimation>();
        private Dictionary<PlayerIndex, AvatarAnimation> waveAnimations = new Dictionary<PlayerIndex, AvatarAnimation>();
        private Dictionary<PlayerIndex, AvatarAnimation> celebrateAnimations = new Dictionary<PlayerIndex, AvatarAnimation>();
        private Dictionary<PlayerIndex, AvatarAnimation> cryAnimations = new Dictionary<PlayerIndex, AvatarAnimation>();

        private ScreenType screenType = ScreenType.PlayerSelect;
        private bool active = false;

        /// <summary>
        /// The value is in milliseconds and is compared against the per-player elapsedTimes.
        /// </summary>
        const float WAVE_INTERVAL = 5000.0f; // 5 seconds
        #endregion
         
        #region Properties
        public bool Active
        {
            get { return active; }
            // Update checks this, but Draw and ManualDraw do not.
            set { active = value; }
        }
        #endregion
            
        #region Methods

        public AvatarComponent(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Load the avatar descriptions for player 1, 2, 3, and 4
        /// </summary>
        protected override void LoadContent()
        {
            // This loop, like the others, relies on PlayerIndex.One through Four being consecutive
            // enum values, so ++ visits all four players.
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
                 playerIndex++)
            {
                // Give each player a different idle animation
                if (playerIndex == PlayerIndex.One)
                {
                    // Each player gets a different stand preset, so side-by-side avatars do not
                    // idle in sync.
                    idleAnimations.Add(playerIndex,
                                       new AvatarAnimation(
                                           AvatarAnimationPreset.Stand0));
                }
                else if (playerIndex == PlayerIndex.Two)
                {
                    idleAnimations.Add(playerIndex,
                                       new AvatarAnimation(
                                           AvatarAnimationPreset.Stand2));
                }
                else if (playerIndex == PlayerIndex.Three)
                {
                    idleAnimations.Add(playerIndex,
                                       new AvatarAnimation(
                                           AvatarAnimationPreset.Stand5));
                }
                else if (playerIndex == PlayerIndex.Four)
                {
                    idleAnimations.Add(playerIndex,
                                       new AvatarAnimation(
                                           AvatarAnimationPreset.Stand7));
                }
                
                // Add the rest of the avatar animations
                waveAnimations.Add(playerIndex, new AvatarAnimation(
                                                    AvatarAnimationPreset.Wave));
                // Every player uses the MaleCry preset whatever their avatar looks like.
                cryAnimations.Add(playerIndex, new AvatarAnimation(
                                                    AvatarAnimationPreset.MaleCry));
                celebrateAnimations.Add(playerIndex, new AvatarAnimation(
                                                    AvatarAnimationPreset.Celebrate));

                // Null object reference exceptions will occur if not handled properly
                avatarDescriptions.Add(playerIndex, null);
                // The renderer stays null until UpdatePlayerAvatarInfo runs for that player.
                // Update skips null renderers, but ManualDraw does not.
                avatarRenderers.Add(playerIndex, null);
                avatarAnimations.Add(playerIndex, idleAnimations[playerIndex]);
                waving.Add(playerIndex, false);
                elapsedTimes.Add(playerIndex, 0);
                avatarStates.Add(playerIndex, AvatarStateType.Hidden);
                translationVectors.Add(playerIndex, Vector3.Zero);
                cameraPositionVectors.Add(playerIndex, Vector3.Zero);
            }
        }

        /// <summary>
        /// Update the avatar
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Nothing animates while Active is false, including base.Update, so the avatars freeze
            // in their current pose until a screen turns the component on again.
            if (Active)
            {
                // For each of the 4 possible avatars
                for(PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; 
                    playerIndex++)
                {
                    // If an avatar exists and is visible, play the animation
                    // count how many milliseconds it has been
                    if (avatarRenderers[playerIndex] != null && 
                        avatarStates[playerIndex] == AvatarStateType.Visible)
                    {
                        // Update the animation
                        if (waving[playerIndex] == true &&
                            elapsedTimes[playerIndex] > WAVE_INTERVAL)
                        {
                            UseIdleAnimation(playerIndex);
                            elapsedTimes[playerIndex] = 0;
                            waving[playerIndex] = false;
                        }
                        else
                        {
                            // ElapsedGameTime.Milliseconds is only the millisecond part of the
                            // frame time (0–999), which covers a normal frame delta. Time also
                            // adds up while the avatar is not waving, but UseWavingAnimation
                            // zeroes it before a wave starts, so each wave lasts from that reset.
                            elapsedTimes[playerIndex] =
                                elapsedTimes[playerIndex] + gameTime.ElapsedGameTime.Milliseconds;
                        }

                        // The animation objects are shared and kept per player. Switching back to
                        // an animation resumes it from wherever it stopped rather than from the
                        // start. The true argument makes it loop.
                        avatarAnimations[playerIndex].Update(gameTime.ElapsedGameTime, true);
                    }
                }
            
                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Update the vectors to fit the PlayerSelectScreen
        /// </summary>
        private void UpdateToPlayerSelectScreen()
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
                 playerIndex++)
            {
                if (playerIndex == PlayerIndex.One)
                {
                    // On player select the four avatars sit left to right across the screen.
                    // Players one and four are placed wider at ±2.75, and two and three are inside
                    // at ±0.95.
                    translationVectors[playerIndex] = new Vector3(2.75f, -0.95f, 0.0f);
                    cameraPositionVectors[playerIndex] = new Vector3(-2.75f, -0.95f, 6.0f);
                }
                else if (playerIndex == PlayerIndex.Two)
                {
                    translationVectors[playerIndex] = new Vector3(0.95f, -0.9f, 0.0f);
                    cameraPositionVectors[playerIndex] = new Vector3(-0.95f, -0.9f, 6.0f);
                }
                else if (playerIndex == PlayerIndex.Three)
                {
                    translationVectors[playerIndex] = new Vector3(-0.95f, -0.9f, 0.0f);
                    cameraPositionVectors[playerIndex] = new Vector3(0.95f, -0.9f, 6.0f);
                }
                else if (playerIndex == PlayerIndex.Four)
                {
                    translationVectors[playerIndex] = new Vector3(-2.75f, -0.95f, 0.0f);
                    cameraPositionVectors[playerIndex] = new Vector3(2.75f, -0.95f, 6.0f);
                }
            }
        }

        /// <summary>
        /// Update the vectors to fit the GameplayScreen
        /// </summary>
        private void UpdateToGameplayScreen()
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
                 playerIndex++)
            {
                if (playerIndex == PlayerIndex.One)
                {
                    // In gameplay the avatars take the four corners with a deeper camera at z = 8.
                    // The top pair is at y = 0.45 and the bottom pair at y = -2.65.
                    translationVectors[playerIndex] = new Vector3(4.25f, 0.45f, 0.0f);
                    cameraPositionVectors[playerIndex] = new Vector3(-4.25f, 0.45f, 8.0f);
                }
                else if (playerIndex == PlayerIndex.Two)
                {
                    translationVectors[playerIndex] = new Vector3(-4.25f, 0.45f, 0.0f);
                    cameraPositionVectors[playerIndex] = new Vector3(4.25f, 0.45f, 8.0f);
                }
                else if (playerIndex == PlayerIndex.Three)
                {
                    translationVectors[playerIndex] = new Vector3(-4.25f, -2.65f, 0.0f);
                    cameraPositionVectors[playerIndex] = new Vector3(4.25f, -2.65f, 8.0f);
                }
                else if (playerIndex == PlayerIndex.Four)
                {
                    translationVectors[playerIndex] = new Vector3(4.25f, -2.65f, 0.0f);
                    cameraPositionVectors[playerIndex] = new Vector3(-4.25f, -2.65f, 8.0f);
                }
            }
        }

        /// <summary>
        /// Update the vectors to fit the ResultsScreen
        /// </summary>
        private void UpdateToResultsScreen()
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
                 playerIndex++)
            {
                // On results every player gets the same placement. The screen is expected to show
                // one avatar at a time, or to overlay them.
                translationVectors[playerIndex] = new Vector3(1.35f, -1.0f, 0.0f);
                cameraPositionVectors[playerIndex] = new Vector3(-1.35f, -1.0f, 5.0f);
            }
        }

        /// <summary>
        /// Set the screen type
        /// </summary>
        public void UpdateScreenType(ScreenType screenType)
        {
            // The vectors set here are read only by UpdatePlayerAvatarInfo. Call this first, then
            // refresh the avatar info, or the renderers keep the previous screen's matrices.
            this.screenType = screenType;

            if (this.screenType == ScreenType.PlayerSelect)
            {
                UpdateToPlayerSelectScreen();
            }
            else if (this.screenType == ScreenType.Gameplay)
            {
                UpdateToGameplayScreen();
            }
            else if (this.screenType == ScreenType.Results)
            {
                UpdateToResultsScreen();
            }
        }

        /// <summary>
        /// Update the avatar information from the game session.
        /// if it is null because it is setup wrongly, we will just use a random avatar
        /// </summary>
        public void UpdateAllAvatarInfo()
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
                 playerIndex++)
            {
                UpdatePlayerAvatarInfo(playerIndex);
            }
        }

        /// <summary>
        /// Update the avatar information for a specific index
        /// </summary>
        public void UpdatePlayerAvatarInfo(PlayerIndex index)
        {
            // A new renderer is built only when the description changes. When the session has no
            // description, the stored random one is kept, so the avatar looks the same on every
            // screen.
            if ((avatarDescriptions[index] == null) ||
                ((GameData.Session.Players[index].AvatarDescription != null) &&
                 !avatarDescriptions[index].Equals(GameData.Session.Players[index].AvatarDescription)))
            {
                if (GameData.Session.Players[index].AvatarDescription == null)
                {
                    avatarDescriptions[index] = AvatarDescription.CreateRandom();
                }
                else
                {
                    avatarDescriptions[index] = GameData.Session.Players[index].AvatarDescription;
                }

                avatarRenderers[index] = new AvatarRenderer(avatarDescriptions[index]);
            }

            // Don't forget to make sure to NOT make the avatar appear as wave again.
            UseIdleAnimation(index);

            // Resetting here keeps an earlier wave's timer from cutting the next wave short.
            elapsedTimes[index] = 0;
            waving[index] = false;

            // The target to set the camera to
            Vector3 cameraTarget = Vector3.Zero;

            // Update the matrices to accommodate where to place the avatars in respective
            // places in positions. Yaw them around 180 to make them face forward.
            avatarRenderers[index].World = Matrix.CreateTranslation(translationVectors[index]) *
                Matrix.CreateRotationY(MathHelper.ToRadians(180));
            // The camera sits at minus the translation's x and y, plus a depth along z. With the
            // 180° yaw applied after the translation, a translation of (2.75, -0.95, 0) lands the
            // avatar at (-2.75, -0.95, 0). It then sits straight ahead of a camera at (-2.75,
            // -0.95, 6), which is looking toward the origin.
            avatarRenderers[index].View = Matrix.CreateLookAt(
                cameraPositionVectors[index], cameraTarget, Vector3.Up);
            // The aspect ratio is read from the viewport at call time, so this must be called
            // again after the viewport changes.
            avatarRenderers[index].Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(45.0f), GraphicsDevice.Viewport.AspectRatio,
                0.01f, 200.0f);
        }

        /// <summary>
        /// Reset all the avatars
        /// </summary>
        public void Reset()
        {
            // Only visibility and Active are reset. Descriptions, renderers and the current
            // animations are kept for the next show.
            HideAllAvatars();
            Active = false;
        }

        /// <summary>
        /// Use the original Draw so that it only draws when the screens want it to
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Call this when we want to draw the argument animation
        /// </summary>
        public void ManualDraw(GameTime gameTime)
        {
            // Draw the avatar if the avatar is visible
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
                playerIndex++)
            {
                // Only the state is checked here, so an avatar shown with ShowAvatar before
                // UpdatePlayerAvatarInfo has given it a renderer throws a NullReferenceException.
                if ( avatarStates[playerIndex] == AvatarStateType.Visible)
                {
                    // Draw the avatar
                    // has no special automated drawing props, so we can customize drawing it
                    avatarRenderers[playerIndex].Draw(avatarAnimations[playerIndex].BoneTransforms,
                                                      avatarAnimations[playerIndex].Expression);
                }
            }

            // The empty Draw override stops the game loop from drawing the avatars. A screen calls
            // ManualDraw inside its own draw pass, so the avatars appear in the right layer and
            // only on screens that want them.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Make a specific avatar appear, if they want to be present
        /// </summary>
        public void ShowAvatar(PlayerIndex playerIndex)
        {
            avatarStates[playerIndex] = AvatarStateType.Visible;
        }

        /// <summary>
        /// Make a specific avatar disappear, if they will leave for a specific screen
        /// </summary>
        public void HideAvatar(PlayerIndex playerIndex)
        {
            avatarStates[playerIndex] = AvatarStateType.Hidden;
        }

        /// <summary>
        /// Make all the avatars appear
        /// </summary>
        public void ShowAllAvatars()
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
                playerIndex++)
            {
                avatarStates[playerIndex] = AvatarStateType.Visible;
            }
        }

        /// <summary>
        /// Make all the avatars disappear
        /// </summary>
        public void HideAllAvatars()
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four;
                playerIndex++)
            {
                avatarStates[playerIndex] = AvatarStateType.Hidden;
            }
        }

        /// <summary>
        /// Check if the argument avatar is hidden
        /// </summary>
        public bool IsAvatarHidden(PlayerIndex playerIndex)
        {
            // Any state other than Hidden counts as not hidden.
            bool hidden = false;

            if (avatarStates[playerIndex] == AvatarStateType.Hidden)
            {
                hidden = true;
            }

            return hidden;
        }

        /// <summary>
        /// Make the argument avatar wave
        /// </summary>
        public void UseWavingAnimation(PlayerIndex playerIndex)
        {
            // Zeroing the timer together with the flag gives each wave a full WAVE_INTERVAL before
            // Update returns it to idle.
            avatarAnimations[playerIndex] = waveAnimations[playerIndex];
            waving[playerIndex] = true; // Record that the animation is playing
            elapsedTimes[playerIndex] = 0; // Reset the time
        }

        /// <summary>
        /// Make the argument avatar celebrate
        /// </summary>
        public void UseCelebrateAnimation(PlayerIndex playerIndex)
        {
            // The waving flag is left unchanged here, so a pending wave timeout still switches
            // this back to idle.
            avatarAnimations[playerIndex] = celebrateAnimations[playerIndex];
        }

        /// <summary>
        /// Make the argument avatar cry
        /// </summary>
        public void UseCryingAnimation(PlayerIndex playerIndex)
        {
            avatarAnimations[playerIndex] = cryAnimations[playerIndex];
        }

        /// <summary>
        /// Make the argument avatar stand still
        /// </summary>
        public void UseIdleAnimation(PlayerIndex playerIndex)
        {
            avatarAnimations[playerIndex] = idleAnimations[playerIndex];
        }
        #endregion
    }
}
