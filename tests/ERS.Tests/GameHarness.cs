using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using ERS.Components.Entity;
using ERS.Components.Input;
using ERS.Components.Screens.Logo;
using ERS.Components.Screens.Title;
using ERS.Components.Screens.Trial;
using Xunit;

namespace ERS.Tests
{
    /// <summary>
    /// The real game, stepped frame by frame with RunOneFrame. Each frame counts as a fixed 50 ms
    /// of game time, so waits do not depend on how fast this machine draws, and one frame in
    /// eight is drawn, since drawing takes nearly all of a frame's time here. The pads are
    /// pressed through the program's own InputState path in place of the hardware reader.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        public const int FRAME_MILLISECONDS = 50;

        private sealed class SteppedGame : ERSGame
        {
            private int frames = 0;

            protected override void Update(GameTime gameTime)
            {
                base.Update(new GameTime(gameTime.TotalGameTime, TimeSpan.FromMilliseconds(FRAME_MILLISECONDS)));
            }

            protected override bool BeginDraw()
            {
                return (frames++ % 8 == 0) && base.BeginDraw();
            }
        }

        public ERSGame Game { get; private set; }

        /// <summary>
        /// Starts the game on its first screen. Nothing is signed in and no save data is loaded;
        /// the Guide answers trial, as the stand-in does for the program.
        /// </summary>
        public GameHarness()
        {
            Gamer.SignedInGamers.Clear();
            Guide.IsTrialMode = true;
            GameData.SaveData = null;
            // MonoGame 3.8.3 shuts its OpenAL controller down when a game is disposed but still
            // marks the sound system initialized, so a later game in the same process could play
            // nothing. Marking it uninitialized lets the next game start it again.
            FieldInfo soundState = typeof(SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            soundState.SetValue(null, Enum.ToObject(soundState.FieldType, 0));
            Game = new SteppedGame();
            Game.RunOneFrame();
            GameData.Input.Enabled = false;
        }

        public T Find<T>() where T : class
        {
            return Game.Components.OfType<T>().FirstOrDefault();
        }

        public void Frame()
        {
            foreach (VirtualPadState pad in GameData.Input.VirtualPadStates.Values)
            {
                pad.Update();
            }
            Game.RunOneFrame();
        }

        /// <summary>
        /// Steps frames until the condition holds, failing after the given seconds of game time.
        /// </summary>
        public void Until(Func<bool> condition, int seconds = 30)
        {
            for (int frames = seconds * 1000 / FRAME_MILLISECONDS; !condition(); frames--)
            {
                Assert.True(frames > 0, "timed out");
                Frame();
            }
        }

        /// <summary>
        /// Holds a key for one frame and lets it go the next.
        /// </summary>
        public void Press(Func<VirtualPadState, InputState> key, PlayerIndex pad = PlayerIndex.One)
        {
            InputState state = key(GameData.Input.VirtualPadStates[pad]);
            state.SetPress(true);
            Frame();
            state.SetPress(false);
            Frame();
        }

        /// <summary>
        /// Waits until the screen's manager takes input, then presses the key.
        /// </summary>
        public void PressWhenReady<TManager>(Func<VirtualPadState, InputState> key, PlayerIndex pad = PlayerIndex.One)
            where TManager : ScreenComponentManager
        {
            Until(() => Find<TManager>() != null && Find<TManager>().TransitionState == TransitionStateType.Ready);
            Press(key, pad);
        }

        /// <summary>
        /// Skips the logo with A on pad One and leaves the trial notice, as a player does.
        /// </summary>
        public void ToTitle()
        {
            PressWhenReady<LogoScreenManager>(pad => pad.Buttons.A);
            PressWhenReady<TrialScreenManager>(pad => pad.Buttons.A);
            Until(() => Find<TitleScreenManager>() != null && Find<TitleScreenManager>().TransitionState == TransitionStateType.Ready);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
