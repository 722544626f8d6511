using System.Linq;
using Microsoft.Xna.Framework;
using ERS.Components.Entity;
using ERS.Components.Screens.Credits;
using ERS.Components.Screens.Gameplay;
using ERS.Components.Screens.Logo;
using ERS.Components.Screens.Options;
using ERS.Components.Screens.PlayerSelect;
using ERS.Components.Screens.Records;
using ERS.Components.Screens.StageSelect;
using ERS.Components.Screens.Title;
using ERS.Components.Screens.Trial;
using ERS.Components.Screens.Tutorial;
using ERS.Components.Structure;
using Xunit;
using LogoState = ERS.Components.Screens.Logo.ManagerStateType;

namespace ERS.Tests
{
    /// <summary>
    /// One test a job, each from the start of the game, as a player would go.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void LogoPlaysAndEndsByItselfIntoTheTrialNotice()
        {
            using (GameHarness game = new GameHarness())
            {
                LogoScreenManager logo = game.Find<LogoScreenManager>();
                game.Until(() => game.Find<TrialScreen>() != null);
                Assert.Equal(LogoState.Done, logo.ManagerState);
                Assert.Null(game.Find<LogoScreen>());
                Assert.Empty(GameData.Session.ActiveIndexes);
            }
        }

        [Fact]
        public void ASkipsTheLogoAndTheTrialNoticeLeadsToTitle()
        {
            using (GameHarness game = new GameHarness())
            {
                LogoScreenManager logo = game.Find<LogoScreenManager>();
                game.PressWhenReady<LogoScreenManager>(pad => pad.Buttons.A);
                game.Until(() => game.Find<TrialScreen>() != null);
                Assert.Equal(LogoState.Animating, logo.ManagerState);
                Assert.Equal(new[] { PlayerIndex.One }, GameData.Session.ActiveIndexes);

                game.PressWhenReady<TrialScreenManager>(pad => pad.Buttons.A);
                game.Until(() => game.Find<TitleScreen>() != null);
                Assert.Null(game.Find<TrialScreen>());
                Assert.NotNull(GameData.SaveData);
            }
        }

        [Theory]
        [InlineData(0, typeof(PlayerSelectScreen))]
        [InlineData(1, typeof(OptionsScreen))]
        [InlineData(2, typeof(RecordsScreen))]
        [InlineData(3, typeof(TutorialScreen))]
        [InlineData(4, typeof(CreditsScreen))]
        public void TitleStepsWithTheBracketsAndAOpensTheChosenScreen(int steps, System.Type screen)
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                TitleScreenManager title = game.Find<TitleScreenManager>();
                float x = title.SelectionBrackets[0].CurrentPosition.X;
                game.Press(pad => pad.DPad.Left);
                for (int i = 0; i < steps; i++)
                {
                    game.Press(pad => pad.DPad.Right);
                }
                // The brackets bounce a few pixels where they stand.
                Assert.Equal(steps > 0, title.SelectionBrackets[0].CurrentPosition.X > x + 20);
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Game.Components.Any(component => component.GetType() == screen));
                Assert.Null(game.Find<TitleScreen>());
            }
        }

        [Fact]
        public void TitleBExitsTheGame()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                game.Press(pad => pad.Buttons.B);
                game.Until(() => game.Find<TitleScreen>() == null);
                Assert.Null(game.Find<ScreenComponentManager>());
            }
        }

        [Fact]
        public void PlayerSelectJoinsPadsAndGoesOnOrBack()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                game.Press(pad => pad.Buttons.A);
                game.PressWhenReady<PlayerSelectScreenManager>(pad => pad.Buttons.A, PlayerIndex.Three);
                Assert.Equal(ControlType.Player, GameData.Session.Players[PlayerIndex.Three].Controller);
                Assert.Equal(ControlType.Computer, GameData.Session.Players[PlayerIndex.One].Controller);
                Assert.Contains(PlayerIndex.Three, GameData.Session.ActiveIndexes);
                Assert.False(GameData.Avatar.IsAvatarHidden(PlayerIndex.Three));
                Assert.True(GameData.Avatar.IsAvatarHidden(PlayerIndex.Two));

                game.Press(pad => pad.Buttons.A, PlayerIndex.Three);
                game.Until(() => game.Find<StageSelectScreen>() != null);
                Assert.Null(game.Find<PlayerSelectScreen>());

                game.PressWhenReady<StageSelectScreenManager>(pad => pad.Buttons.B, PlayerIndex.Three);
                game.PressWhenReady<PlayerSelectScreenManager>(pad => pad.Buttons.B);
                game.Until(() => game.Find<TitleScreen>() != null);
            }
        }
    }
}
