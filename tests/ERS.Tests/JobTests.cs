/*
 * Runs the whole game in a harness once per test and steers it only by pad presses, as a player
 * would, then checks the shared GameData state the screens leave behind. Tests wait on screen
 * components appearing in or leaving the game's component list. They read each screen manager's
 * state or transition value to know when it takes input. The paths lead from the logo through the
 * trial notice or, for a bought copy, the storage screen, to the title and on from its five
 * choices. Some tests clear the screens and add one directly with prepared player data, to reach
 * results or storage without playing a match.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using ERS.Components.Entity;
using ERS.Components.Screens.Credits;
using ERS.Components.Screens.Gameplay;
using ERS.Components.Screens.Options;
using ERS.Components.Screens.PlayerSelect;
using ERS.Components.Screens.Records;
using ERS.Components.Screens.Results;
using ERS.Components.Screens.Storage;
using ERS.Components.Screens.StageSelect;
using ERS.Components.Screens.Title;
using ERS.Components.Screens.Trial;
using TutorialScreen = ERS.Components.Screens.Tutorial.TutorialScreen;
using TutorialScreenManager = ERS.Components.Screens.Tutorial.TutorialScreenManager;
using ERS.Components.Structure;
using Xunit;
using LogoScreen = ERS.Components.Screens.Logo.LogoScreen;
using LogoScreenManager = ERS.Components.Screens.Logo.LogoScreenManager;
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
                // Found before waiting, because the test reads its state after the logo screen has
                // gone.
                LogoScreenManager logo = game.Find<LogoScreenManager>();
                game.Until(() => game.Find<TrialScreen>() != null);
                Assert.Equal(LogoState.Done, logo.ManagerState);
                Assert.Null(game.Find<LogoScreen>());
                // No pad was pressed, so no slot became active.
                Assert.Empty(GameData.Session.ActiveIndexes);
            }
        }

        [Fact]
        public void ASkipsTheLogoAndTheTrialNoticeLeadsToTitle()
        {
            using (GameHarness game = new GameHarness())
            {
                LogoScreenManager logo = game.Find<LogoScreenManager>();
                // Pad One's A both skips the logo and makes slot One active. The manager is left
                // in Animating, not the Done of a logo left to play out.
                game.PressWhenReady<LogoScreenManager>(pad => pad.Buttons.A);
                game.Until(() => game.Find<TrialScreen>() != null);
                Assert.Equal(LogoState.Animating, logo.ManagerState);
                Assert.Equal(new[] { PlayerIndex.One }, GameData.Session.ActiveIndexes);

                game.PressWhenReady<TrialScreenManager>(pad => pad.Buttons.A);
                game.Until(() => game.Find<TitleScreen>() != null);
                Assert.Null(game.Find<TrialScreen>());
                // Save data exists by the time the title shows, even in this trial run, where no
                // storage screen appears.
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
                // The first bracket's X is read before any press. Left keeps the choice on the
                // first item, so zero steps leaves the brackets in place, and each row's steps
                // counts Right presses from there.
                float x = title.SelectionBrackets[0].CurrentPosition.X;
                game.Press(pad => pad.DPad.Left);
                for (int i = 0; i < steps; i++)
                {
                    game.Press(pad => pad.DPad.Right);
                }
                // The brackets bounce a few pixels where they stand.
                Assert.Equal(steps > 0, title.SelectionBrackets[0].CurrentPosition.X > x + 20);
                game.Press(pad => pad.Buttons.A);
                // Matched by exact type, since the theory passes the expected screen as a Type.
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
                // B on the title leaves no screen component manager behind.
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
                // Pad One's A on the title only opened this screen, so slot One stays a computer
                // player. Pad Three joins with its own A, which shows its avatar, while unjoined
                // slots such as Two stay hidden.
                game.PressWhenReady<PlayerSelectScreenManager>(pad => pad.Buttons.A, PlayerIndex.Three);
                Assert.Equal(ControlType.Player, GameData.Session.Players[PlayerIndex.Three].Controller);
                Assert.Equal(ControlType.Computer, GameData.Session.Players[PlayerIndex.One].Controller);
                Assert.Contains(PlayerIndex.Three, GameData.Session.ActiveIndexes);
                Assert.False(GameData.Avatar.IsAvatarHidden(PlayerIndex.Three));
                Assert.True(GameData.Avatar.IsAvatarHidden(PlayerIndex.Two));

                // A from a joined pad moves on to stage select.
                game.Press(pad => pad.Buttons.A, PlayerIndex.Three);
                game.Until(() => game.Find<StageSelectScreen>() != null);
                Assert.Null(game.Find<PlayerSelectScreen>());

                // B on stage select goes back to player select, and B there goes back to the
                // title.
                game.PressWhenReady<StageSelectScreenManager>(pad => pad.Buttons.B, PlayerIndex.Three);
                game.PressWhenReady<PlayerSelectScreenManager>(pad => pad.Buttons.B);
                game.Until(() => game.Find<TitleScreen>() != null);
            }
        }
    
        [Fact]
        public void StageSelectKeepsAnExtraStageLockedUntilSaveDataUnlocksIt()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToStageSelect();
                StageSelectScreenManager stages = game.Find<StageSelectScreenManager>();
                // Down moves to the extra stage. While it is locked, A starts nothing, and ten
                // frames later the screen is still Ready.
                game.Press(pad => pad.DPad.Down);
                game.Press(pad => pad.Buttons.A);
                game.Frames(10);
                Assert.Equal(TransitionStateType.Ready, stages.TransitionState);

                game.Press(pad => pad.Buttons.B);
                game.Until(() => game.Find<PlayerSelectScreen>() != null);
                // Unlocked straight in save data while the player select is showing, so the next
                // stage select reads the new status.
                GameData.SaveData.ExtraStage1Status = (int)StageStatusType.unlocked;
                game.PressWhenReady<PlayerSelectScreenManager>(pad => pad.Buttons.A);
                game.Press(pad => pad.Buttons.A);
                game.PressWhenReady<StageSelectScreenManager>(pad => pad.DPad.Down);
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<GameplayScreen>() != null);
                // By the time gameplay has started, the extra stage is marked complete.
                Assert.Equal((int)StageStatusType.complete, GameData.SaveData.ExtraStage1Status);
            }
        }
    
        [Fact]
        public void MatchCountsDownDealsPausesAndEndsWithAWinner()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToStageSelect();
                game.Press(pad => pad.DPad.Left);
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<GameplayScreenManager>() != null);
                GameplayScreenManager match = game.Find<GameplayScreenManager>();
                game.Until(() => match.ManagerState == ManagerStateType.Deal);
                // The match timer has not started by the time of the deal.
                Assert.Equal(0, match.TimerValue);
                game.Until(() => match.ManagerState == ManagerStateType.Ready);
                for (PlayerIndex player = PlayerIndex.One; player <= PlayerIndex.Four; player++)
                {
                    // All 52 cards go out, 13 to each of the four slots, leaving an empty pile
                    // with slot One to play first.
                    Assert.Equal(13, game.Cards(player));
                }
                Assert.Equal(0, game.PileCards());
                Assert.Equal(PlayerIndex.One, match.CurrentPlayerIndex);

                // B leaves the menu with Exit chosen; the next pause starts again on Resume.
                game.Press(pad => pad.Buttons.Start);
                Assert.Equal(ManagerStateType.Pause, match.ManagerState);
                game.Press(pad => pad.DPad.Down);
                game.Press(pad => pad.Buttons.B);
                Assert.Equal(ManagerStateType.Ready, match.ManagerState);
                game.Press(pad => pad.Buttons.Start);
                // A on the reopened menu takes Resume, so the match is Ready again.
                game.Press(pad => pad.Buttons.A);
                Assert.Equal(ManagerStateType.Ready, match.ManagerState);

                // Pad One plays its turns and answers every QTE button; the computer plays the rest.
                game.Until(() =>
                {
                    if (match.ManagerState == ManagerStateType.Ready && match.CurrentPlayerIndex == PlayerIndex.One)
                    {
                        game.Press(pad => pad.Buttons.A);
                    }
                    else if (match.ManagerState == ManagerStateType.Active && match.ActiveQTEButton != -1
                        && !match.PlayerMadeClaim(PlayerIndex.One))
                    {
                        // ActiveQTEButton is -1 while no prompt shows. The PlayerMadeClaim check
                        // keeps pad One from answering the same prompt twice.
                        game.Press(GameHarness.QTEButton(match.ActiveQTEButton));
                    }
                    return match.ManagerState == ManagerStateType.End;
                }, 3600);
                // At End the winner holds all 52 cards.
                Assert.Equal(52, game.Cards(match.GetWinnerIndex()));
                game.Until(() => game.Find<ResultsScreen>() != null);
                PlayerDTO winner = GameData.Session.GameWinner();
                // The session's winner slot is the match winner, with a streak of one after a
                // single win. Its time is whole seconds of the timer, so a timer of 95500 gives
                // 95500 / 1000 = 95.
                Assert.Equal(match.GetWinnerIndex(), winner.Player);
                Assert.Equal(1, winner.WinStreak);
                Assert.Equal((int)(match.TimerValue / 1000), winner.Time);
            }
        }

        [Fact]
        public void ResultsShowTheWinnerAndRematchPlaysTheSameStage()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                // The title's screens are cleared so a results screen can be added directly for
                // slot Two's prepared win.
                game.ClearScreens();
                PlayerDTO winner = GameData.Session.Players[PlayerIndex.Two];
                winner.Gamertag = "Sam";
                winner.Winner = true;
                winner.Time = 100;
                winner.WinStreak = 3;
                game.Game.Components.Add(new ResultsScreen(game.Game, new StageDTO(StageType.Stage3)));
                game.Until(() => game.Find<ResultsScreenManager>().TransitionState == TransitionStateType.Ready);
                Assert.Contains("Sam", game.Texts());
                // A Time of 100 shows as 1m 40s: 60 seconds make the minute and 40 are left over.
                // The streak of 3 shows as plain text.
                Assert.Contains("1m 40s", game.Texts());
                Assert.Contains("3", game.Texts());

                // A on the results chooses the rematch, which opens gameplay again.
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<GameplayScreen>() != null);
                // The queued song is checked by the end of its name, tying it to the Stage3 given
                // to the results screen.
                Assert.EndsWith("SpaceST", Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong.Name);
                // Leaving the results by rematch counts the game as played.
                Assert.Equal(1, GameData.SaveData.GamesPlayed);
            }
        }

        [Fact]
        public void StorageWritesTheSaveFileAndReadsItBackOnTheNextStart()
        {
            // A fresh folder, named by a new GUID, is handed to the game through ERS_SAVED_GAMES,
            // so saves in this test start from an empty folder.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ers-saves-" + System.Guid.NewGuid());
            System.Environment.SetEnvironmentVariable("ERS_SAVED_GAMES", folder);
            try
            {
                // A bought copy opens on the storage screen. A there writes the save file, so
                // exactly one file exists once the title shows.
                using (GameHarness game = new GameHarness(trial: false))
                {
                    game.PressWhenReady<StorageScreenManager>(pad => pad.Buttons.A);
                    game.Until(() => game.Find<TitleScreen>() != null);
                    Assert.Single(System.IO.Directory.GetFiles(folder, "*", System.IO.SearchOption.AllDirectories));

                    // A match ends: No on the results leads a bought copy to the save screen.
                    game.ClearScreens();
                    // Difficulty 2 is set here, and the second run must find it in the file.
                    GameData.SaveData.Difficulty = 2;
                    GameData.Session.Players[PlayerIndex.One].Winner = true;
                    game.Game.Components.Add(new ResultsScreen(game.Game, new StageDTO(StageType.Stage1)));
                    // Down then A chooses No on the results, which sends this bought copy to the
                    // save screen, where A saves.
                    game.PressWhenReady<ResultsScreenManager>(pad => pad.DPad.Down);
                    game.Press(pad => pad.Buttons.A);
                    game.PressWhenReady<StorageScreenManager>(pad => pad.Buttons.A);
                    game.Until(() => game.Find<TitleScreen>() != null);
                }
                // A second harness reads the same folder, so the values it shows can only come
                // from the file.
                using (GameHarness game = new GameHarness(trial: false))
                {
                    game.PressWhenReady<StorageScreenManager>(pad => pad.Buttons.A);
                    game.Until(() => game.Find<TitleScreen>() != null);
                    Assert.Equal(2, GameData.SaveData.Difficulty);
                    Assert.Equal(1, GameData.SaveData.GamesPlayed);
                }
            }
            finally
            {
                // The variable is cleared and the folder deleted even when an assertion fails, so
                // later tests do not save into it.
                System.Environment.SetEnvironmentVariable("ERS_SAVED_GAMES", null);
                System.IO.Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void OptionsKeepTheirChangesOnAAndBRestoresTheOriginals()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                // Right picks Options, the second title choice. On the options rows, one Left on
                // the first, two Lefts on the second and one Right on the third give BGM 8, SFX 7
                // and difficulty 2.
                game.Press(pad => pad.DPad.Right);
                game.Press(pad => pad.Buttons.A);
                game.PressWhenReady<OptionsScreenManager>(pad => pad.DPad.Left);
                game.Press(pad => pad.DPad.Down);
                game.Press(pad => pad.DPad.Left);
                game.Press(pad => pad.DPad.Left);
                game.Press(pad => pad.DPad.Down);
                game.Press(pad => pad.DPad.Right);
                // The music volume follows the BGM row at once, before A is pressed: level 8 plays
                // at 0.8, a tenth per step.
                Assert.Equal(0.8f, Microsoft.Xna.Framework.Media.MediaPlayer.Volume, 3);
                // A keeps the changes and writes them to save data.
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<TitleScreen>() != null);
                Assert.Equal(8, GameData.SaveData.BgmVolume);
                Assert.Equal(7, GameData.SaveData.SfxVolume);
                Assert.Equal(2, GameData.SaveData.Difficulty);

                game.PressWhenReady<TitleScreenManager>(pad => pad.DPad.Right);
                game.Press(pad => pad.Buttons.A);
                // A second visit raises BGM one step, then B goes back. The saved level and the
                // playing volume both return to 8 and 0.8.
                game.PressWhenReady<OptionsScreenManager>(pad => pad.DPad.Right);
                game.Press(pad => pad.Buttons.B);
                game.Until(() => game.Find<TitleScreen>() != null);
                Assert.Equal(8, GameData.SaveData.BgmVolume);
                Assert.Equal(0.8f, Microsoft.Xna.Framework.Media.MediaPlayer.Volume, 3);
            }
        }

        [Fact]
        public void RecordsShowTheSavedTablesAndBReturns()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                // Record fields are written straight into save data before the records screen
                // opens, so the screen must read them as it loads. The time 125 should show as 2m
                // 5s: 120 seconds make two minutes, plus 5.
                GameData.SaveData.TimeGamerTag2 = "Sam";
                GameData.SaveData.TimeScore2 = "125";
                GameData.SaveData.WinStreakGamerTag3 = "Kim";
                GameData.SaveData.WinStreakScore3 = "7";
                // Two Right presses pick Records, the third title choice.
                game.Press(pad => pad.DPad.Right);
                game.Press(pad => pad.DPad.Right);
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<RecordsScreenManager>() != null);
                string[] texts = game.Texts();
                Assert.Contains("Sam", texts);
                Assert.Contains("2m 5s", texts);
                Assert.Contains("Kim", texts);
                Assert.Contains("7", texts);
                game.PressWhenReady<RecordsScreenManager>(pad => pad.Buttons.B);
                game.Until(() => game.Find<TitleScreen>() != null);
            }
        }

        [Fact]
        public void TutorialStepsThroughToItsEndAndReturnsToTitle()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                // Three Right presses pick the tutorial, the fourth title choice.
                for (int i = 0; i < 3; i++)
                {
                    game.Press(pad => pad.DPad.Right);
                }
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<TutorialScreenManager>() != null);
                TutorialScreenManager tutorial = game.Find<TutorialScreenManager>();
                int steps = 0;
                // Pad One presses A on each pass where the tutorial manager is Ready, counting the
                // steps until the title comes back. The 120 passed below bounds the wait.
                game.Until(() =>
                {
                    if (tutorial.TransitionState == TransitionStateType.Ready)
                    {
                        game.Press(pad => pad.Buttons.A);
                        steps++;
                    }
                    return game.Find<TitleScreen>() != null;
                }, 120);
                // At least 19 steps were taken before the tutorial handed back to the title.
                Assert.True(steps >= 19);
            }
        }

        [Fact]
        public void CreditsPlayUntilBReturnsToTitle()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                for (int i = 0; i < 4; i++)
                {
                    game.Press(pad => pad.DPad.Right);
                }
                game.Press(pad => pad.Buttons.A);
                // A on the credits does not leave them: a hundred frames later the screen is still
                // present, and only B returns to the title.
                game.PressWhenReady<CreditsScreenManager>(pad => pad.Buttons.A);
                game.Frames(100);
                Assert.NotNull(game.Find<CreditsScreen>());
                game.Press(pad => pad.Buttons.B);
                game.Until(() => game.Find<TitleScreen>() != null);
            }
        }

        [Fact]
        public void SigningOutDuringAnOpenSessionReturnsToTitle()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                // Slot One's gamer signs in before the player select, so pad One's A there takes
                // that tag and opens the session.
                Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Add(
                    new Microsoft.Xna.Framework.GamerServices.SignedInGamer("Sam", PlayerIndex.One));
                game.Press(pad => pad.Buttons.A);
                game.PressWhenReady<PlayerSelectScreenManager>(pad => pad.Buttons.A);
                Assert.Equal("Sam", GameData.Session.Players[PlayerIndex.One].Gamertag);
                Assert.True(GameData.Session.SessionOpen);

                // Signing out, with no press at all, is enough to bring the title back.
                Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers.Clear();
                game.Until(() => game.Find<TitleScreen>() != null);
                Assert.Null(game.Find<PlayerSelectScreen>());
            }
        }
    }
}
