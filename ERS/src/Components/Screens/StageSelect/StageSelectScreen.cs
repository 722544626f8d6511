/*
 * Runs the stage select screen: it creates a companion StageSelectScreenManager, feeds it cursor
 * moves from every active player's virtual pad, and replaces itself with the next screen once a
 * transition finishes. Update acts as a small state machine keyed on the manager's
 * TransitionState. Input is read only while it is Ready, and confirm or back sets it to On and
 * raises nextScreen or previousScreen. When it later reads Done, the raised flag picks the
 * gameplay or player select screen. A closed session skips all of this and returns to the title
 * screen, and every exit resets the manager and removes both components from Game.Components.
 */
using System;
using System.Collections.Generic;

using ERS.Components.Entity;
using ERS.Components.Screens.Gameplay;
using ERS.Components.Screens.PlayerSelect;
using ERS.Components.Screens.Title;
using ERS.Components.Structure;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ERS.Components.Screens.StageSelect
{
    public class StageSelectScreen : DrawableGameComponent
    {
        #region Fields
        /// <summary>
        /// Background texture path; this screen never loads it itself but passes it to the manager
        /// in LoadContent.
        /// </summary>
        private const string backgroundAsset = "Textures/Common/png/CommonScreenBackground1";

        /// <summary>
        /// Created in LoadContent and passed to the manager through Batch, so both work with the
        /// same SpriteBatch instance.
        /// </summary>
        private SpriteBatch batch;
        public SpriteBatch Batch { get { return batch; } }

        /// <summary>
        /// Null until LoadContent runs; Update reads its TransitionState every frame, so it must
        /// exist before the first Update.
        /// </summary>
        private StageSelectScreenManager stageSelectScreenManager;

        /// <summary>
        /// Set when confirm or back starts the transition. They stop the input loop in UpdateMain
        /// and choose which Done branch in Update runs. Neither is cleared, and every exit that
        /// follows removes this instance from Game.Components.
        /// </summary>
        private bool nextScreen = false;
        private bool previousScreen = false;

        /// <summary>
        /// Current cursor position. It starts on Stage1 and changes only in UpdateInput, which
        /// passes each new value to the manager through UpdateSelection.
        /// </summary>
        private SelectionType selection = SelectionType.Stage1;
        #endregion

        #region Constructor
        /// <summary>
        /// Does no setup; the batch and the manager are built later in LoadContent.
        /// </summary>
        public StageSelectScreen(Game game) : base(game) {}
        #endregion

        #region Methods
        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            // DrawableGameComponent.Initialize calls LoadContent, which builds the batch and the
            // manager that Update depends on.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(base.GraphicsDevice);

            // The manager gets the game's shared ContentManager plus this screen's batch and
            // background path.
            stageSelectScreenManager = new StageSelectScreenManager(base.Game, base.Game.Content, Batch, backgroundAsset);
            // Registered as its own component so the game updates and draws it separately. This
            // screen keeps only a reference to steer it and removes it again on every exit.
            Game.Components.Add(stageSelectScreenManager);

            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Checked before any transition state, so a closed session leaves for the title screen
            // at once, even in the middle of a transition. It also bypasses the UpdateStorage
            // step.
            if (GameData.Session.CloseSession)
            {
                this.UpdateToTitleScreen();
            }
            else
            {
                // Input is read only in Ready. In any other state, such as On while the manager
                // runs its transition, this method does nothing but wait for Done.
                if (stageSelectScreenManager.TransitionState == TransitionStateType.Ready)
                {
                    // The flag lives on the manager; clearing it right after the sound keeps the
                    // effect from replaying on every following frame.
                    if (stageSelectScreenManager.UnlockFlag)
                    {
                        GameData.Sound.PlaySoundEffect("FaceCard");
                        stageSelectScreenManager.UnlockFlag = false;
                    }
                    this.UpdateMain(gameTime);
                }
                else if (stageSelectScreenManager.TransitionState == TransitionStateType.Done &&
                         nextScreen)
                {
                    // Both Done branches also need a flag, so a Done state without a confirm or
                    // back having been pressed changes nothing here.
                    this.UpdateToNextScreen(gameTime);
                }
                else if (stageSelectScreenManager.TransitionState == TransitionStateType.Done &&
                         previousScreen)
                {
                    this.UpdateToPreviousScreen(gameTime);
                }
            }

            base.Update(gameTime);
        }

        private void UpdateMain(GameTime gameTime)
        {
            // Every active player can drive the same cursor. The loop handles each player in index
            // order and stops once a confirm or back has started the transition, so no later
            // press in the same frame changes the choice.
            for (int i = 0; (i < GameData.Session.ActiveIndexes.Count) && !nextScreen && !previousScreen; i++)
            {
                this.UpdateInput(GameData.Session.ActiveIndexes[i]);
            }
        }

        /// <summary>
        /// Handles one player's pad for this frame. The else-if chain allows a single action per
        /// call, checked as A, then B, then Up, Down, Right and Left. Pressing A together with a
        /// direction therefore only confirms.
        /// </summary>
        private void UpdateInput(PlayerIndex playerIndex)
        {
            Input.VirtualPadState virtualPadState = GameData.Input.VirtualPadStates[playerIndex];

            Input.VirtualPadButtons virtualPadButtons = virtualPadState.Buttons;
            Input.VirtualPadDPad virtualPadDPad = virtualPadState.DPad;
            // The left stick is read as a second d-pad; each direction check below passes both, so
            // either one moves the cursor.
            Input.VirtualPadDPad virtualPadLeftStick = virtualPadState.ThumbSticks.Left;
            
            // Input State
            if (Input.InputState.IsPush(virtualPadButtons.A))
            {
                // Stages 5 to 8 are gated on the matching ExtraStage1 to ExtraStage4 status. Any
                // value other than notUnlocked, such as unlocked or complete, lets the confirm
                // through, while a locked stage only plays the negative sound and leaves the
                // transition idle. The cursor can still rest on a locked stage; only confirm
                // checks it.
                if (selection == SelectionType.Stage5)
                {
                    if (GameData.SaveData.ExtraStage1Status != (int)StageStatusType.notUnlocked)
                    {
                        GameData.Sound.PlaySoundEffect("PositiveSelection");
                        // Setting On hands control to the manager's transition; this screen then
                        // ignores input until the state reads Done.
                        stageSelectScreenManager.TransitionState = TransitionStateType.On;
                        nextScreen = true;
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("NegativeSelection");
                    }
                }
                else if (selection == SelectionType.Stage6)
                {
                    if (GameData.SaveData.ExtraStage2Status != (int)StageStatusType.notUnlocked)
                    {
                        GameData.Sound.PlaySoundEffect("PositiveSelection");
                        stageSelectScreenManager.TransitionState = TransitionStateType.On;
                        nextScreen = true;
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("NegativeSelection");
                    }
                }
                else if (selection == SelectionType.Stage7)
                {
                    if (GameData.SaveData.ExtraStage3Status != (int)StageStatusType.notUnlocked)
                    {
                        GameData.Sound.PlaySoundEffect("PositiveSelection");
                        stageSelectScreenManager.TransitionState = TransitionStateType.On;
                        nextScreen = true;
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("NegativeSelection");
                    }
                }
                else if (selection == SelectionType.Stage8)
                {
                    if (GameData.SaveData.ExtraStage4Status != (int)StageStatusType.notUnlocked)
                    {
                        GameData.Sound.PlaySoundEffect("PositiveSelection");
                        stageSelectScreenManager.TransitionState = TransitionStateType.On;
                        nextScreen = true;
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("NegativeSelection");
                    }
                }
                else
                {
                    // Random and Stages 1 to 4 have no lock check and always start the transition.
                    GameData.Sound.PlaySoundEffect("PositiveSelection");
                    stageSelectScreenManager.TransitionState = TransitionStateType.On;
                    nextScreen = true;
                }
            }
            else if (Input.InputState.IsPush(virtualPadButtons.B))
            {
                // Back needs no check and starts the same transition; previousScreen routes the
                // later Done branch to the player select screen.
                GameData.Sound.PlaySoundEffect("PositiveSelection");
                stageSelectScreenManager.TransitionState = TransitionStateType.On;
                previousScreen = true;
            }
            else if (Input.InputState.IsPush(virtualPadDPad.Up, virtualPadLeftStick.Up))
            {
                // The cursor moves over a grid: Random alone on the left, Stage1 to Stage4 on the
                // top row and Stage5 to Stage8 directly below them. Up lifts a bottom-row stage to
                // the one above it and sends Random to Stage1.
                if (selection == SelectionType.Random)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage1;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage5)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage1;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage6)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage2;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage7)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage3;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage8)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage4;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else
                {
                    // The cursor is already on the top row and stays put. CursorMove1 marks a
                    // blocked move here and in the other fallback branches, while CursorMove2
                    // plays for every real move.
                    GameData.Sound.PlaySoundEffect("CursorMove1");
                }
            }
            else if (Input.InputState.IsPush(virtualPadDPad.Down, virtualPadLeftStick.Down))
            {
                // Down mirrors Up: a top-row stage drops to the one below, Random goes to Stage5,
                // and the bottom row is blocked.
                if (selection == SelectionType.Random)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage5;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage1)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage5;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage2)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage6;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage3)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage7;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage4)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage8;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else
                {
                    GameData.Sound.PlaySoundEffect("CursorMove1");
                }
            }
            else if (Input.InputState.IsPush(virtualPadDPad.Right, virtualPadLeftStick.Right))
            {
                // Right steps along a row, with Random leading to Stage1. It stops at Stage4 and
                // Stage8, since there is no wrap to the other row or back to Random.
                if (selection == SelectionType.Random)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage1;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage1)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage2;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage2)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage3;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage3)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage4;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage5)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage6;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage6)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage7;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage7)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage8;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else
                {
                    GameData.Sound.PlaySoundEffect("CursorMove1");
                }
            }
            else if (Input.InputState.IsPush(virtualPadDPad.Left, virtualPadLeftStick.Left))
            {
                // Left steps back along a row; Stage1 and Stage5 both lead to Random, and Left
                // from Random is blocked.
                if (selection == SelectionType.Stage1)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Random;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage5)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Random;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage2)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage1;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage3)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage2;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage4)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage3;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage6)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage5;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage7)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage6;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else if (selection == SelectionType.Stage8)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");
                    selection = SelectionType.Stage7;
                    stageSelectScreenManager.UpdateSelection(selection);
                }
                else
                {
                    GameData.Sound.PlaySoundEffect("CursorMove1");
                }
            }
        }
      #endregion

        #region Update Actions
        /// <summary>
        /// Runs once the transition reads Done after a confirm. UpdateStorage goes first, then the
        /// branch for the current selection builds a GameplayScreen for the matching StageType.
        /// </summary>
        private void UpdateToNextScreen(GameTime gameTime)
        {
            this.UpdateStorage();
            if (selection == SelectionType.Stage1)
            {
                // Every branch keeps the same order: reset the manager, add the new screen, then
                // remove this screen and the manager.
                stageSelectScreenManager.ResetComponents();

                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, new StageDTO(StageType.Stage1));
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
            else if (selection == SelectionType.Stage2)
            {
                stageSelectScreenManager.ResetComponents();

                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, new StageDTO(StageType.Stage2));
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
            else if (selection == SelectionType.Stage3)
            {
                stageSelectScreenManager.ResetComponents();

                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, new StageDTO(StageType.Stage3));
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
            else if (selection == SelectionType.Stage4)
            {
                stageSelectScreenManager.ResetComponents();

                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, new StageDTO(StageType.Stage4));
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
            else if (selection == SelectionType.Stage5)
            {
                stageSelectScreenManager.ResetComponents();

                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, new StageDTO(StageType.Stage5));
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
            else if (selection == SelectionType.Stage6)
            {
                stageSelectScreenManager.ResetComponents();

                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, new StageDTO(StageType.Stage6));
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
            else if (selection == SelectionType.Stage7)
            {
                stageSelectScreenManager.ResetComponents();

                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, new StageDTO(StageType.Stage7));
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
            else if (selection == SelectionType.Stage8)
            {
                stageSelectScreenManager.ResetComponents();

                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, new StageDTO(StageType.Stage8));
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
            else if (selection == SelectionType.Random)
            {
                // The Random pool starts with all eight stages and drops one for each extra-stage
                // unlock threshold that GamesPlayed has not reached, always trimming from the top.
                // For example, if GamesPlayed meets the first two thresholds but not the third and
                // fourth, maxStages is 6 and the pick comes from Stage1 to Stage6. The count comes
                // from GamesPlayed against the SaveData constants, not from the ExtraStage status
                // fields that gate a manual confirm.
                int maxStages = 8;
                if (GameData.SaveData.GamesPlayed < SaveData.EXTRA_STAGE_4_UNLOCK)
                {
                    maxStages--;
                }
                if (GameData.SaveData.GamesPlayed < SaveData.EXTRA_STAGE_3_UNLOCK)
                {
                    maxStages--;
                }
                if (GameData.SaveData.GamesPlayed < SaveData.EXTRA_STAGE_2_UNLOCK)
                {
                    maxStages--;
                }
                if (GameData.SaveData.GamesPlayed < SaveData.EXTRA_STAGE_1_UNLOCK)
                {
                    maxStages--;
                }

                //Randomize.
                Random random = new Random();
                // Random.Next excludes its upper bound, so the +1 makes the result run from 1 to
                // maxStages inclusive; with maxStages 4 the possible values are 1, 2, 3 and 4.
                int stageNumber = random.Next(1, maxStages + 1);

                //Walk the list to select randomly.
                StageDTO stageDTO = new StageDTO(StageType.Stage1);
                // A stageNumber of 1 matches no branch and keeps the Stage1 default set just
                // above.
                if (stageNumber == 2)
                {
                    stageDTO = new StageDTO(StageType.Stage2);
                }
                else if (stageNumber == 3)
                {
                    stageDTO = new StageDTO(StageType.Stage3);
                }
                else if (stageNumber == 4)
                {
                    stageDTO = new StageDTO(StageType.Stage4);
                }
                else if (stageNumber == 5)
                {
                    stageDTO = new StageDTO(StageType.Stage5);
                }
                else if (stageNumber == 6)
                {
                    stageDTO = new StageDTO(StageType.Stage6);
                }
                else if (stageNumber == 7)
                {
                    stageDTO = new StageDTO(StageType.Stage7);
                }
                else if (stageNumber == 8)
                {
                    stageDTO = new StageDTO(StageType.Stage8);
                }

                //Started the random gameplay.
                stageSelectScreenManager.ResetComponents();

                // The random stage then goes through the same reset, add and remove steps as a
                // direct pick.
                GameplayScreen gameplayScreen = new GameplayScreen(base.Game, stageDTO);
                Game.Components.Add(gameplayScreen);

                Game.Components.Remove(this);
                Game.Components.Remove(stageSelectScreenManager);
            }
        }
        /// <summary>
        /// Leaving backwards also runs UpdateStorage, so the extra-stage statuses are updated
        /// whichever way the player leaves before the player select screen takes over.
        /// </summary>
        private void UpdateToPreviousScreen(GameTime gameTime)
        {
            this.UpdateStorage();

            stageSelectScreenManager.ResetComponents();

            PlayerSelectScreen playerSelectScreen = new PlayerSelectScreen(base.Game);
            Game.Components.Add(playerSelectScreen);

            Game.Components.Remove(this);
            Game.Components.Remove(stageSelectScreenManager);
        }
        /// <summary>
        /// Used when the session closes. Unlike the other two exits, it skips UpdateStorage and
        /// goes straight to a new TitleScreen.
        /// </summary>
        private void UpdateToTitleScreen()
        {
            stageSelectScreenManager.ResetComponents();

            TitleScreen titleScreen = new TitleScreen(base.Game);
            Game.Components.Add(titleScreen);

            Game.Components.Remove(this);
            Game.Components.Remove(stageSelectScreenManager);
        }
        /// <summary>
        /// Promotes each extra stage whose status is exactly unlocked to complete, while
        /// notUnlocked and complete stay as they are. It runs on both the forward and the back
        /// exit, so after either one no extra stage is left in the unlocked state.
        /// </summary>
        private void UpdateStorage()
        {
            if (GameData.SaveData.ExtraStage1Status == (int)StageStatusType.unlocked)
            {
                GameData.SaveData.ExtraStage1Status = (int)StageStatusType.complete;
            }
            if (GameData.SaveData.ExtraStage2Status == (int)StageStatusType.unlocked)
            {
                GameData.SaveData.ExtraStage2Status = (int)StageStatusType.complete;
            }
            if (GameData.SaveData.ExtraStage3Status == (int)StageStatusType.unlocked)
            {
                GameData.SaveData.ExtraStage3Status = (int)StageStatusType.complete;
            }
            if (GameData.SaveData.ExtraStage4Status == (int)StageStatusType.unlocked)
            {
                GameData.SaveData.ExtraStage4Status = (int)StageStatusType.complete;
            }
        }
        #endregion
    }
}
