/*
 * Tests the game rules beneath the screens. Match tests seat all four pads so that play moves only
 * on pad presses. They then rearrange the dealt hands by reflection, so each claim and challenge
 * can be traced card by card. Other tests drive the computer players' response timing directly,
 * leave a match through the pause menu, and check how leaving the results ranks records and
 * unlocks extra stages. Others take the storage screen down its No, full-device and corrupt-file
 * branches, and draw an entity and a particle system to read single pixels and the pool's free
 * count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ERS.Components.Entity;
using ERS.Components.Screens.Gameplay;
using ERS.Components.Screens.PlayerSelect;
using ERS.Components.Screens.Results;
using ERS.Components.Screens.StageSelect;
using ERS.Components.Screens.Storage;
using ERS.Components.Screens.Title;
using ERS.Components.Structure;
using ERS.Particle;
using ObneRa;
using Xunit;

namespace ERS.Tests
{
    /// <summary>
    /// The rules the jobs rest on: claims and challenges, the computer players, pausing out of a
    /// match, records and unlocks, the storage branches and the particle pool.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// All four pads join, so that no computer player acts, and the match waits for its
        /// first turn.
        /// </summary>
        static GameplayScreenManager FourPlayerMatch(GameHarness game)
        {
            game.ToTitle();
            game.Press(pad => pad.Buttons.A);
            // Pad One joins with A on the player select, then pads Two to Four join with their own
            // A, and One's next A goes on to stage select.
            game.PressWhenReady<PlayerSelectScreenManager>(pad => pad.Buttons.A);
            for (PlayerIndex player = PlayerIndex.Two; player <= PlayerIndex.Four; player++)
            {
                game.Press(pad => pad.Buttons.A, player);
            }
            game.Press(pad => pad.Buttons.A);
            game.Until(() => game.Find<StageSelectScreenManager>() != null
                && game.Find<StageSelectScreenManager>().TransitionState == TransitionStateType.Ready);
            return game.ToFirstTurn();
        }

        /// <summary>
        /// Stacks the dealt hands: each card of the given value is swapped, from wherever the
        /// deal put it, to the given place in the player's hand.
        /// </summary>
        static void Stack(GameplayScreenManager match, params (PlayerIndex player, CardValueType value)[] cards)
        {
            // The hands are private to the manager, so reflection reads the playerHands field. The
            // lists are changed in place, and the match then plays from them.
            Dictionary<PlayerIndex, List<CardSequenceWrapper>> hands = (Dictionary<PlayerIndex, List<CardSequenceWrapper>>)
                typeof(GameplayScreenManager).GetField("playerHands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(match);
            List<CardSequenceWrapper> placed = new List<CardSequenceWrapper>();
            // next holds each player's next slot to fill, starting at 0, so several cards for one
            // player fill slots 0, 1 and 2 in the order given. The tests rely on slot 0 being the
            // card that player's first turn plays.
            Dictionary<PlayerIndex, int> next = hands.Keys.ToDictionary(player => player, player => 0);
            foreach ((PlayerIndex player, CardValueType value) in cards)
            {
                // Every hand is searched for a card of the value not yet placed. placed keeps an
                // earlier card from being picked again, so asking for two Fives gives two
                // different Fives.
                List<CardSequenceWrapper> from = hands.Values.First(hand => hand.Any(card => card.Value == value && !placed.Contains(card)));
                int index = from.FindIndex(card => card.Value == value && !placed.Contains(card));
                CardSequenceWrapper card = from[index];
                // A swap, not a move: the card that held the target slot goes where the found card
                // was, so every hand keeps its size.
                from[index] = hands[player][next[player]];
                hands[player][next[player]++] = card;
                placed.Add(card);
            }
        }

        static void PlayTurn(GameHarness game, GameplayScreenManager match, PlayerIndex player)
        {
            // Waits for Ready and checks the expected player is up before pressing, so a turn
            // given to the wrong player fails here.
            game.Until(() => match.ManagerState == ManagerStateType.Ready);
            Assert.Equal(player, match.CurrentPlayerIndex);
            game.Press(pad => pad.Buttons.A, player);
        }

        [Fact]
        public void FirstRightPressTakesThePileAndAWrongPressPaysACard()
        {
            using (GameHarness game = new GameHarness())
            {
                GameplayScreenManager match = FourPlayerMatch(game);
                Stack(match, (PlayerIndex.One, CardValueType.Five), (PlayerIndex.Two, CardValueType.Five));
                PlayTurn(game, match, PlayerIndex.One);
                PlayTurn(game, match, PlayerIndex.Two);
                game.Until(() => match.ActiveQTEButton != -1);
                int right = match.ActiveQTEButton;
                // Three presses a wrong button, wrapping past the last one: if the right button is
                // 3, Three presses 0. Four then answers first and One answers late.
                game.Press(GameHarness.QTEButton((right + 1) % 4), PlayerIndex.Three);
                game.Press(GameHarness.QTEButton(right), PlayerIndex.Four);
                game.Press(GameHarness.QTEButton(right), PlayerIndex.One);

                game.Until(() => match.ManagerState == ManagerStateType.Ready);
                // Trace: One and Two each played a card, 13 to 12. Three paid a card for its wrong
                // press, 13 to 12. Four took the pile with that card, 13 plus 3 to 16. One's late
                // right press cost nothing.
                Assert.Equal(new[] { 12, 12, 12, 16 }, new[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four }
                    .Select(player => game.Cards(player)));
                Assert.Equal(0, game.PileCards());
                Assert.Equal(PlayerIndex.Three, match.CurrentPlayerIndex);
            }
        }

        [Fact]
        public void AFaceCardGivesTheNextPlayerItsChancesThenThePileGoesToTheChallenger()
        {
            using (GameHarness game = new GameHarness())
            {
                GameplayScreenManager match = FourPlayerMatch(game);
                Stack(match, (PlayerIndex.One, CardValueType.King), (PlayerIndex.Two, CardValueType.Two),
                    (PlayerIndex.Two, CardValueType.Three), (PlayerIndex.Two, CardValueType.Four));
                // The content manager hands back the same loaded entity the screen draws, so its
                // active key shows the challenge count.
                SequenceEntity counter = game.Game.Content.Load<SequenceEntity>("Sequences/Gameplay/ChallengeCounter");
                PlayTurn(game, match, PlayerIndex.One);
                PlayTurn(game, match, PlayerIndex.Two);
                // Read just after Two's first press; after Two's third press the key reads One.
                Assert.Equal("Three", counter.ActiveSequenceKey);
                PlayTurn(game, match, PlayerIndex.Two);
                PlayTurn(game, match, PlayerIndex.Two);
                Assert.Equal("One", counter.ActiveSequenceKey);

                game.Until(() => match.ManagerState == ManagerStateType.Ready);
                // Trace: One played its King and then took the pile of four, 13 − 1 + 4 = 16. Two
                // played three cards, 13 − 3 = 10. The counter is then cleared, and Three plays
                // next.
                Assert.Equal(16, game.Cards(PlayerIndex.One));
                Assert.Equal(10, game.Cards(PlayerIndex.Two));
                Assert.Equal(0, game.PileCards());
                Assert.Equal(string.Empty, counter.ActiveSequenceKey);
                Assert.Equal(PlayerIndex.Three, match.CurrentPlayerIndex);
            }
        }

        [Theory]
        [InlineData(0, 1250, 1500)]
        [InlineData(1, 1000, 1250)]
        [InlineData(2, 750, 1000)]
        public void ComputerPlayersAnswerWithinTheirDifficultysTimes(int difficulty, float fastest, float slowest)
        {
            VIManager computer = new VIManager(difficulty);
            List<float> times = new List<float>();
            // Over 200 rounds, a zero time is a round with no answer and is left out. Every other
            // time must lie between fastest and slowest less one; for difficulty 1 that is 1000 to
            // 1249.
            for (int i = 0; i < 200; i++)
            {
                computer.UpdateResponses();
                times.AddRange(computer.VIResponseTimes.Values.Where(time => time != 0));
                computer.ResetResponses();
            }
            Assert.NotEmpty(times);
            Assert.All(times, time => Assert.InRange(time, fastest, slowest - 1));
        }

        [Fact]
        public void ComputerPlayersOfAnUnknownDifficultyNeverAnswer()
        {
            // Difficulty 3 lies past the three rows above: every time stays 0 and no response is
            // marked correct.
            VIManager computer = new VIManager(3);
            computer.UpdateResponses();
            Assert.All(computer.VIResponseTimes.Values, time => Assert.Equal(0, time));
            Assert.All(computer.VICorrectResponse.Values, Assert.False);
        }

        [Fact]
        public void ExitFromThePauseMenuLeavesForTitleWithNoWinner()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToStageSelect();
                GameplayScreenManager match = game.ToFirstTurn();
                // Start opens the pause menu, Down moves to Exit, and A takes it.
                game.Press(pad => pad.Buttons.Start);
                game.Press(pad => pad.DPad.Down);
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<TitleScreen>() != null);
                Assert.Null(game.Find<GameplayScreen>());
                // No slot is a winner, so GameWinner gives its placeholder with an empty tag.
                Assert.Equal(string.Empty, GameData.Session.GameWinner().Gamertag);
            }
        }

        [Fact]
        public void LeavingTheResultsRanksTheRecordsAndUnlocksStagesByGamesPlayed()
        {
            using (GameHarness game = new GameHarness())
            {
                game.ToTitle();
                game.ClearScreens();
                // Four games were already played, and leaving these results makes five. That
                // unlocks the second extra stage but not the third, while the first keeps its
                // complete status.
                GameData.SaveData.GamesPlayed = 4;
                GameData.SaveData.ExtraStage1Status = (int)StageStatusType.complete;
                PlayerDTO winner = GameData.Session.Players[PlayerIndex.Two];
                winner.Gamertag = "Sam";
                winner.Winner = true;
                // A time of 450 and a streak of 3 for slot Two are ranked into the records when
                // the results are left.
                winner.Time = 450;
                winner.WinStreak = 3;
                game.Game.Components.Add(new ResultsScreen(game.Game, new StageDTO(StageType.Stage1)));
                game.PressWhenReady<ResultsScreenManager>(pad => pad.DPad.Down);
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<TitleScreen>() != null);

                SaveData saved = GameData.SaveData;
                Assert.Equal(5, saved.GamesPlayed);
                Assert.Equal((int)StageStatusType.complete, saved.ExtraStage1Status);
                Assert.Equal((int)StageStatusType.unlocked, saved.ExtraStage2Status);
                Assert.Equal((int)StageStatusType.notUnlocked, saved.ExtraStage3Status);
                // The expected tables rest on the records a fresh run starts with. Lower times
                // rank higher, so 450 enters second and pushes the rest down. The new streak of 3
                // is placed first, ahead of an earlier 3.
                Assert.Equal(new[] { "300", "450", "600" }, new[] { saved.TimeScore1, saved.TimeScore2, saved.TimeScore3 });
                Assert.Equal(new[] { "Sam Rivers", "Sam", "Alex Rivers" }, new[] { saved.TimeGamerTag1, saved.TimeGamerTag2, saved.TimeGamerTag3 });
                Assert.Equal(new[] { "3", "3", "2" }, new[] { saved.WinStreakScore1, saved.WinStreakScore2, saved.WinStreakScore3 });
                Assert.Equal("Sam", saved.WinStreakGamerTag1);
            }
        }

        [Fact]
        public void NoGoesOnWithDefaultsAndAFullDeviceShowsItsLabel()
        {
            using (GameHarness game = new GameHarness(trial: false))
            {
                // Down then A chooses No on the storage screen, and the game goes on with default
                // settings: BGM 9 and difficulty 1.
                game.PressWhenReady<StorageScreenManager>(pad => pad.DPad.Down);
                game.Press(pad => pad.Buttons.A);
                game.Until(() => game.Find<TitleScreen>() != null);
                Assert.Equal(9, GameData.SaveData.BgmVolume);
                Assert.Equal(1, GameData.SaveData.Difficulty);

                // A folder on a drive with no free space stands for a full device.
                Environment.SetEnvironmentVariable("ERS_SAVED_GAMES", "/proc");
                try
                {
                    game.ClearScreens();
                    // A save screen is added directly, so A tries to save into the full folder.
                    game.Game.Components.Add(new StorageScreen(game.Game, StorageScreenType.Save));
                    game.PressWhenReady<StorageScreenManager>(pad => pad.Buttons.A);
                    game.Frames(10);
                    // The full-device label has a non-empty active key and the title has not come
                    // back. Down then A goes on without saving.
                    Assert.NotEqual(string.Empty, game.Game.Content.Load<SequenceEntity>("Sequences/Storage/DeviceFullLabel").ActiveSequenceKey);
                    Assert.Null(game.Find<TitleScreen>());
                    game.Press(pad => pad.DPad.Down);
                    game.Press(pad => pad.Buttons.A);
                    game.Until(() => game.Find<TitleScreen>() != null);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("ERS_SAVED_GAMES", null);
                }
            }
        }

        [Fact]
        public void ACorruptSaveFileReturnsToTheChoiceAndALoadsFromTheSameDevice()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ers-saves-" + Guid.NewGuid());
            // The file is placed at the path the game reads under ERS_SAVED_GAMES, holding text
            // that cannot be read as save data.
            string file = Path.Combine(folder, "Egyptian Rat Smash Save Data", "ERS System File");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "not save data");
            Environment.SetEnvironmentVariable("ERS_SAVED_GAMES", folder);
            try
            {
                using (GameHarness game = new GameHarness(trial: false))
                {
                    // A tries to load the unreadable file; ten frames later the storage choice is
                    // still showing.
                    game.PressWhenReady<StorageScreenManager>(pad => pad.Buttons.A);
                    game.Frames(10);
                    Assert.Null(game.Find<TitleScreen>());

                    // With the file gone, A on the same choice goes on to the title, and a new
                    // save file is written at the same path.
                    File.Delete(file);
                    game.Press(pad => pad.Buttons.A);
                    game.Until(() => game.Find<TitleScreen>() != null);
                    Assert.True(File.Exists(file));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("ERS_SAVED_GAMES", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnEntityThatHasNotMovedIsDrawnInItsColour()
        {
            using (GameHarness game = new GameHarness())
            {
                // A 1 by 1 white texture drawn at the bracket's starting point, with zero
                // velocity, must leave the pixel at 10, 10 white.
                Texture2D white = new Texture2D(game.Game.GraphicsDevice, 1, 1);
                white.SetData(new[] { Color.White });
                SelectionBracketEntity bracket = new SelectionBracketEntity(white, new Rectangle(0, 0, 1, 1),
                    new Vector2(10, 10), Vector2.Zero, Color.White, 0, 0, 0, 0, BracketType.UpperLeft, 1, 1);
                Assert.Equal(Color.White, game.Pixel(() =>
                {
                    game.Game.Batch.Begin();
                    bracket.Draw(game.Game.Batch);
                    game.Game.Batch.End();
                }, 10, 10));
            }
        }

        /// <summary>
        /// The explosion drawn with alpha blending, as the smoke systems are.
        /// </summary>
        class AlphaBlendedExplosion : ExplosionParticleSystem
        {
            public AlphaBlendedExplosion(Game game, SpriteBatch batch) : base(game, batch, 1)
            {
            }

            /// <summary>
            /// The base constants are set first, so the blend mode set after them replaces the base
            /// value rather than being overwritten by it.
            /// </summary>
            protected override void InitializeConstants()
            {
                base.InitializeConstants();
                spriteBlendMode = BlendState.AlphaBlend;
            }
        }

        [Fact]
        public void AParticleAtItsBirthIsNotYetSeen()
        {
            using (GameHarness game = new GameHarness())
            {
                AlphaBlendedExplosion explosion = new AlphaBlendedExplosion(game.Game, game.Game.Batch);
                game.Game.Components.Add(explosion);
                explosion.AddParticles(new Vector2(640, 360));
                // A particle drawn with alpha blending on the frame it is added leaves the pixel
                // black, so it is not yet visible.
                Assert.Equal(Color.Black, game.Pixel(() => explosion.Draw(new GameTime()), 640, 360));
            }
        }

        [Fact]
        public void ParticlePoolTakesBackParticlesWhenTheyDie()
        {
            using (GameHarness game = new GameHarness())
            {
                ExplosionParticleSystem explosion = new ExplosionParticleSystem(game.Game, game.Game.Batch, 1);
                game.Game.Components.Add(explosion);
                // FreeParticleCount drops when a burst is added and is back to its starting value
                // 25 frames later, once the particles have died. A second burst can then draw on
                // them again.
                int free = explosion.FreeParticleCount;
                explosion.AddParticles(Vector2.Zero);
                Assert.True(explosion.FreeParticleCount < free);
                game.Frames(25);
                Assert.Equal(free, explosion.FreeParticleCount);
                explosion.AddParticles(Vector2.Zero);
                Assert.True(explosion.FreeParticleCount < free);
            }
        }
    }
}
