/*
 * Starts the real game and checks that every cue SoundComponent names in a public static SFX_
 * field, apart from the category name, exists in the shipped banks under that name. It then sets
 * the category volume, plays one cue and steps a frame.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Audio;
using ERS.Components;
using Xunit;

namespace ERS.Tests
{
    /// <summary>
    /// The shipped sound banks and the built content, as the game loads them.
    /// </summary>
    public class ContentTests
    {
        [Fact]
        public void SoundBanksHoldEveryCueTheGamePlaysAndTheGlobalCategory()
        {
            using (GameHarness game = new GameHarness())
            {
                SoundComponent sound = GameData.Sound;
                // Each matched field is cast to string, so an SFX_ field of any other type would
                // throw here.
                string[] cues = typeof(SoundComponent).GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Where(field => field.Name.StartsWith("SFX_") && field.Name != "SFX_AUDIO_CATEGORY")
                    .Select(field => (string)field.GetValue(null)).ToArray();
                // Adding or removing an SFX_ field means changing this count.
                Assert.Equal(17, cues.Length);
                foreach (string cue in cues)
                {
                    Assert.Equal(cue, sound.GetSFXCue(cue).Name);
                }
                sound.AudioEngine.GetCategory(SoundComponent.SFX_AUDIO_CATEGORY).SetVolume(0.5f);
                sound.PlaySoundEffect(SoundComponent.SFX_CHEER);
                game.Frame();
            }
        }
    }
}
