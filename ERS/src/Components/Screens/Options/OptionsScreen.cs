/*
 * Runs the options menu. It creates an OptionsScreenManager that shares this screen's SpriteBatch,
 * seeds it from save data with current and original values for music volume, effects volume and
 * difficulty, and registers it as its own game component. Each update, while the manager's
 * transition is Ready, every active player's virtual pad is read: up and down move among the three
 * settings, left and right step the selected one within its range, and volume changes are applied
 * at once. A keeps the changes and B restores the originals; both start the transition. When the
 * transition reaches Done, the values are written to save data and control passes to a new title
 * screen.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using ERS.Components.Entity;
using ERS.Components.Input;

namespace ERS.Components.Screens.Options
{
    public class OptionsScreen : DrawableGameComponent
    {
        #region Asset
        // Background
        private const string backgroundAsset = "Textures/Common/png/CommonScreenBackground1";
        #endregion

        #region Component
        private SpriteBatch batch;

        private OptionsScreenManager optionsScreenManager;

        /// <summary>
        /// Music volume as a fraction, the integer step divided by 10; for example, step 7 gives
        /// 0.7f for MediaPlayer.Volume.
        /// </summary>
        private float bgmVolume;
        /// <summary>
        /// Looked up once in the constructor; effects volume is applied to this category as step /
        /// 10.
        /// </summary>
        private AudioCategory sfxCategory;

        public SpriteBatch Batch { get { return batch; } }
        #endregion

        #region SelectionType
        /// <summary>
        /// The cursor starts on music volume; up and down move it in the order BGMVolume,
        /// SFXVolume, Difficulty.
        /// </summary>
        private SelectionType selection = SelectionType.BGMVolume;
        #endregion

        #region Initialization
        public OptionsScreen(Game game)
            : base(game)
        {
            this.sfxCategory = GameData.Sound.AudioEngine.GetCategory(SoundComponent.SFX_AUDIO_CATEGORY);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Created here and handed to the manager, which draws with this same batch.
            this.batch = new SpriteBatch(GraphicsDevice);

            // Screen Manager
            this.optionsScreenManager = new OptionsScreenManager(Game, Game.Content, Batch, backgroundAsset);

            // Assign the volumes from savedata to OptionsScreenManager
            optionsScreenManager.BgmVolume = GameData.SaveData.BgmVolume;
            // Dividing by 10.0f keeps the result a float; integer division would make every step
            // below 10 come out as 0. This line only stores the value and does not set
            // MediaPlayer.Volume.
            bgmVolume = GameData.SaveData.BgmVolume / 10.0f;
            optionsScreenManager.SfxVolume = GameData.SaveData.SfxVolume;
            optionsScreenManager.Difficulty = GameData.SaveData.Difficulty;
            // These copies let B put back the values that were in force when the screen opened.
            optionsScreenManager.OriginalBgmVolume = GameData.SaveData.BgmVolume;
            optionsScreenManager.OriginalSfxVolume = GameData.SaveData.SfxVolume;
            optionsScreenManager.OriginalDifficulty = GameData.SaveData.Difficulty;

            // Registered separately, so the manager updates and draws as its own component.
            Game.Components.Add(this.optionsScreenManager);

            base.LoadContent();
        }
        #endregion

        #region Update
        public override void Update(GameTime gameTime)
        {
            // Input is read only while Ready. Done triggers the handoff, and any other transition
            // state only runs the base update.
            if (this.optionsScreenManager.TransitionState == TransitionStateType.Ready)
            {
                UpdateMain(gameTime);
            }
            else if (this.optionsScreenManager.TransitionState == TransitionStateType.Done)
            {
                UpdateToNextScreen(gameTime);
            }

            base.Update(gameTime);
        }

        private void UpdateMain(GameTime gameTime)
        {
            // Every active player is polled in turn, so any of them can drive the same menu within
            // one frame.
            for (int i = 0; i < GameData.Session.ActiveIndexes.Count; i++)
            {
                UpdateInput(GameData.Session.ActiveIndexes[i]);
            }
        }

        private void UpdateInput(PlayerIndex playerIndex)
        {
            VirtualPadState state = GameData.Input.VirtualPadStates[playerIndex];

            VirtualPadButtons buttons = state.Buttons;
            VirtualPadDPad leftThumbStick = state.ThumbSticks.Left;
            VirtualPadDPad dPad = state.DPad;

            // The else-if chain allows one action per player per update, with priority A, B, left,
            // right, down, up.
            if (InputState.IsPush(new InputState[] { buttons.A }))
            {
                GameData.Sound.PlaySoundEffect("PositiveSelection");

                // Moving to On stops input handling, since UpdateMain runs only while the state is
                // Ready.
                this.optionsScreenManager.TransitionState = TransitionStateType.On;
            }
            else if (InputState.IsPush(new InputState[] { buttons.B }))
            {
                // Restores the originals and reapplies both volumes, undoing any preview. The
                // later save therefore writes back the values that were there at the start.
                this.optionsScreenManager.BgmVolume = this.optionsScreenManager.OriginalBgmVolume;
                this.optionsScreenManager.SfxVolume = this.optionsScreenManager.OriginalSfxVolume;
                this.optionsScreenManager.Difficulty = this.optionsScreenManager.OriginalDifficulty;

                bgmVolume = this.optionsScreenManager.BgmVolume / 10.0f;
                MediaPlayer.Volume = bgmVolume;

                this.sfxCategory.SetVolume(this.optionsScreenManager.SfxVolume / 10.0f);

                GameData.Sound.PlaySoundEffect("PositiveSelection");

                this.optionsScreenManager.TransitionState = TransitionStateType.On;
            }
            else if (InputState.IsPush(new InputState[] { dPad.Left, leftThumbStick.Left }))
            {
                if (selection == SelectionType.BGMVolume)
                {
                    // Music volume stays within 0 to 9. At 0, the boundary sound plays and nothing
                    // changes; from 1, it drops to 0 and the volume becomes 0.0f.
                    if (this.optionsScreenManager.BgmVolume > 0)
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove2");

                        this.optionsScreenManager.BgmVolume -= 1;

                        bgmVolume = this.optionsScreenManager.BgmVolume / 10.0f;
                        MediaPlayer.Volume = bgmVolume;
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove1");
                    }
                }
                else if (selection == SelectionType.SFXVolume)
                {
                    // Same lower bound of 0 as music, applied through the effects category.
                    if (this.optionsScreenManager.SfxVolume > 0)
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove2");

                        this.optionsScreenManager.SfxVolume -= 1;

                        this.sfxCategory.SetVolume(this.optionsScreenManager.SfxVolume / 10.0f);
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove1");
                    }
                }
                else if (selection == SelectionType.Difficulty)
                {
                    // Difficulty cannot go below 0.
                    if (this.optionsScreenManager.Difficulty > 0)
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove2");

                        this.optionsScreenManager.Difficulty -= 1;
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove1");
                    }
                }
            }
            else if (InputState.IsPush(new InputState[] { dPad.Right, leftThumbStick.Right }))
            {
                if (selection == SelectionType.BGMVolume)
                {
                    // The upper bound is 9, so the loudest music setting is 0.9f.
                    if (this.optionsScreenManager.BgmVolume < 9)
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove2");

                        this.optionsScreenManager.BgmVolume += 1;

                        bgmVolume = this.optionsScreenManager.BgmVolume / 10.0f;
                        MediaPlayer.Volume = bgmVolume;
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove1");
                    }
                }
                else if (selection == SelectionType.SFXVolume)
                {
                    // Effects volume also tops out at step 9, which is 0.9f on the category.
                    if (this.optionsScreenManager.SfxVolume < 9)
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove2");

                        this.optionsScreenManager.SfxVolume += 1;

                        this.sfxCategory.SetVolume(this.optionsScreenManager.SfxVolume / 10.0f);
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove1");
                    }
                }
                else if (selection == SelectionType.Difficulty)
                {
                    // Difficulty runs from 0 to 2.
                    if (this.optionsScreenManager.Difficulty < 2)
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove2");

                        this.optionsScreenManager.Difficulty += 1;
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove1");
                    }
                }
            }
            else if (InputState.IsPush(new InputState[] { dPad.Down, leftThumbStick.Down }))
            {
                // Moves the cursor down, BGM to SFX to Difficulty. At Difficulty the boundary
                // sound plays and the cursor stays put. UpdateSelection keeps the manager's
                // highlight in step with the cursor.
                if (selection == SelectionType.BGMVolume)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");

                    selection = SelectionType.SFXVolume;
                    this.optionsScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.SFXVolume)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");

                    selection = SelectionType.Difficulty;
                    this.optionsScreenManager.UpdateSelection(selection);
                }
                else
                {
                    GameData.Sound.PlaySoundEffect("CursorMove1");
                }
            }
            else if (InputState.IsPush(new InputState[] { dPad.Up, leftThumbStick.Up }))
            {
                // Mirror of the down case: Difficulty to SFX to BGM, stopping at BGM.
                if (selection == SelectionType.Difficulty)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");

                    selection = SelectionType.SFXVolume;
                    this.optionsScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.SFXVolume)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");

                    selection = SelectionType.BGMVolume;
                    this.optionsScreenManager.UpdateSelection(selection);
                }
                else
                {
                    GameData.Sound.PlaySoundEffect("CursorMove1");
                }
            }
        }

        private void UpdateToNextScreen(GameTime gameTime)
        {
            // Reached after either A or B; after B these are the restored originals.
            GameData.SaveData.BgmVolume = this.optionsScreenManager.BgmVolume;
            GameData.SaveData.SfxVolume = this.optionsScreenManager.SfxVolume;
            GameData.SaveData.Difficulty = this.optionsScreenManager.Difficulty;

            // Reset while the manager is still registered, before it is removed below.
            this.optionsScreenManager.ResetComponents();

            // The title screen is added before this screen and its manager are removed. Both are
            // removed so that neither keeps updating.
            Game.Components.Add(new Title.TitleScreen(Game));

            Game.Components.Remove(this);
            Game.Components.Remove(this.optionsScreenManager);
        }
        #endregion

    }
}
