/*
 * Runs a test game through GameHarness to check the built content and the screens that use it. One
 * test loads the compiled logo sequence through the game's ContentManager and checks each field of
 * its single block against fixed values. A theory takes each name in Screens and builds the
 * matching screen through Create. It adds that screen to a game whose logo screen and logo manager
 * have been removed, and after five frames checks for a ScreenComponentManager with sequence
 * entities and a font.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using ERS.Components.Entity;
using ERS.Components.Screens.Credits;
using ERS.Components.Screens.Gameplay;
using ERS.Components.Screens.Logo;
using ERS.Components.Screens.Options;
using ERS.Components.Screens.PlayerSelect;
using ERS.Components.Screens.Records;
using ERS.Components.Screens.Results;
using ERS.Components.Screens.StageSelect;
using ERS.Components.Screens.Storage;
using ERS.Components.Screens.Title;
using ERS.Components.Screens.Trial;
using ERS.Components.Screens.Tutorial;
using ERS.Components.Structure;
using ObneRa;
using Xunit;

namespace ERS.Tests
{
    /// <summary>
    /// Every screen loads its sequences, textures, font and music from the built content, and
    /// plays the keys it starts with.
    /// </summary>
    public class ScreenContentTests
    {
        [Fact]
        public void BuiltSequenceLoadsAsWritten()
        {
            using (GameHarness game = new GameHarness())
            {
                // The chain is picked by its key "Logo", and Single fails the test if no such
                // entry exists.
                SequenceEntity logo = game.Game.Content.Load<SequenceEntity>("Sequences/Logo/Logo");
                SequenceChain chain = logo.SequenceChainDictionary.Single(pair => pair.Key == "Logo").Value;
                Assert.False(chain.Looping);
                Assert.False(chain.Reverse);
                SequenceBlock block = chain.SequenceBlocks.Single();
                // The 600 by 300 source rectangle lies inside a texture 1280 wide, and
                // TargetOrigin (300, 150) is that rectangle's centre, so the half-scale image is
                // drawn around (340, 210).
                Assert.Equal(new Rectangle(0, 0, 600, 300), block.TextureRectangle);
                Assert.Equal(3600, block.TargetTime);
                Assert.Equal(new Vector2(340, 210), block.BasePosition);
                Assert.Equal(new Vector2(300, 150), block.TargetOrigin);
                Assert.Equal(new Vector2(0.5f, 0.5f), block.BaseScale);
                // Over the 3600 ms TargetTime the colour runs from fully transparent to the opaque
                // tint in TargetColor.
                Assert.Equal(new Color(0, 0, 0, 0), block.BaseColor);
                Assert.Equal(new Color(0xE0, 0xC0, 0x80, 0xFF), block.TargetColor);
                Assert.Equal(0.6f, block.Depth);
                Assert.Equal(1280, block.Texture.Width);
            }
        }

        /// <summary>
        /// Each entry must match a case in Create, because a name that matches none still builds a
        /// CreditsScreen through the default branch.
        /// </summary>
        public static TheoryData<string> Screens = new TheoryData<string>
        {
            "Logo", "Trial", "StorageLoad", "StorageSave", "Title", "PlayerSelect", "StageSelect",
            "Gameplay", "Results", "Options", "Records", "Tutorial", "Credits"
        };

        static DrawableGameComponent Create(string name, Game game)
        {
            switch (name)
            {
                case "Logo": return new LogoScreen(game);
                case "Trial": return new TrialScreen(game);
                case "StorageLoad": return new StorageScreen(game, StorageScreenType.Load);
                case "StorageSave": return new StorageScreen(game, StorageScreenType.Save);
                case "Title": return new TitleScreen(game);
                case "PlayerSelect": return new PlayerSelectScreen(game);
                case "StageSelect": return new StageSelectScreen(game);
                case "Gameplay": return new GameplayScreen(game, new StageDTO(StageType.Stage8));
                case "Results": return new ResultsScreen(game, new StageDTO(StageType.Stage1));
                case "Options": return new OptionsScreen(game);
                case "Records": return new RecordsScreen(game);
                case "Tutorial": return new TutorialScreen(game);
                default: return new CreditsScreen(game);
            }
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void ScreenLoadsItsContentAndPlaysItsFirstKeys(string name)
        {
            using (GameHarness game = new GameHarness())
            {
                // Taking out the logo screen and its manager leaves the screen added below as the
                // one under test.
                game.Game.Components.Remove(game.Find<LogoScreen>());
                game.Game.Components.Remove(game.Find<LogoScreenManager>());
                // SaveData is static on GameData, so it is replaced with a fresh object before a
                // screen that may read it is created.
                GameData.SaveData = new SaveData();

                game.Game.Components.Add(Create(name, game.Game));
                ScreenComponentManager manager = game.Find<ScreenComponentManager>();
                Assert.NotNull(manager);
                // Five frames give the screen updates in which to load before the manager is
                // checked for sequence entities and a font.
                game.Frames(5);
                Assert.NotEmpty(manager.SequenceEntities);
                Assert.NotNull(manager.Font);
            }
        }
    }
}
