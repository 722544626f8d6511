using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using ObneRa;
using ERS.Components.Entity;
using ERS.Components.Input;
using ERS.Components.Text;
using ERS.Components.Screens.Gameplay;
using LogoScreenManager = ERS.Components.Screens.Logo.LogoScreenManager;
using ERS.Components.Screens.PlayerSelect;
using ERS.Components.Screens.StageSelect;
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
        /// the Guide answers trial, as the stand-in does for the program, unless the test asks
        /// for a bought copy.
        /// </summary>
        public GameHarness(bool trial = true)
        {
            Gamer.SignedInGamers.Clear();
            Guide.IsTrialMode = trial;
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

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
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

        /// <summary>
        /// From the title, pad One starts, joins and goes on to stage select.
        /// </summary>
        public void ToStageSelect()
        {
            ToTitle();
            Press(pad => pad.Buttons.A);
            PressWhenReady<PlayerSelectScreenManager>(pad => pad.Buttons.A);
            Press(pad => pad.Buttons.A);
            Until(() => Find<StageSelectScreenManager>() != null && Find<StageSelectScreenManager>().TransitionState == TransitionStateType.Ready);
        }

        /// <summary>
        /// From stage select, Egypt is chosen and the match waits for its first turn.
        /// </summary>
        public GameplayScreenManager ToFirstTurn()
        {
            Press(pad => pad.Buttons.A);
            Until(() => Find<GameplayScreenManager>() != null);
            GameplayScreenManager match = Find<GameplayScreenManager>();
            Until(() => match.ManagerState == ManagerStateType.Ready);
            return match;
        }

        /// <summary>
        /// A hand's size, as its meter shows it.
        /// </summary>
        public int Cards(PlayerIndex player)
        {
            return Meter("Sequences/Gameplay/Player" + ((int)player + 1) + "/MeterCard");
        }

        public int PileCards()
        {
            return Meter("Sequences/Gameplay/Cards/MeterCard");
        }

        private int Meter(string asset)
        {
            return Game.Content.Load<SequenceEntity>(asset).SequenceChainDictionary.First().Value.SequenceBlocks[0].Clones;
        }

        /// <summary>
        /// The button a player must press for the QTE button on show.
        /// </summary>
        public static Func<VirtualPadState, InputState> QTEButton(int button)
        {
            if (button == GameplayScreenManager.X_BUTTON) return pad => pad.Buttons.X;
            if (button == GameplayScreenManager.Y_BUTTON) return pad => pad.Buttons.Y;
            if (button == GameplayScreenManager.B_BUTTON) return pad => pad.Buttons.B;
            return pad => pad.Buttons.A;
        }

        /// <summary>
        /// The texts the current screen's text bars show.
        /// </summary>
        public string[] Texts()
        {
            FieldInfo text = typeof(AnimatingText).GetField("text", BindingFlags.NonPublic | BindingFlags.Instance);
            return Find<ScreenComponentManager>().ScreenTextBars.Select(bar => (string)text.GetValue(bar.TextAnimation)).ToArray();
        }

        /// <summary>
        /// The colour of one pixel after the drawing is done on a black target.
        /// </summary>
        public Color Pixel(Action draw, int x, int y)
        {
            GraphicsDevice device = Game.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, 1280, 720))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Black);
                draw();
                device.SetRenderTarget(null);
                Color[] pixel = new Color[1];
                target.GetData(0, new Rectangle(x, y, 1, 1), pixel, 0, 1);
                return pixel[0];
            }
        }

        /// <summary>
        /// Takes the current screen away so that a test can open another where a match or a
        /// screen would.
        /// </summary>
        public void ClearScreens()
        {
            foreach (GameComponent screen in Game.Components.OfType<DrawableGameComponent>()
                .Where(component => component.GetType().Namespace.StartsWith("ERS.Components.Screens")).ToList())
            {
                Game.Components.Remove(screen);
            }
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
