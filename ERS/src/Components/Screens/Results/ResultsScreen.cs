/*
 * Shows the end-of-match results and lets the players pick one of two options. On leaving, it
 * either starts the same stage again or writes the winner's results into the saved high-score
 * tables and moves on. The constructor works out whether the winner set a time record or a
 * win-streak record. LoadContent passes those flags to a ResultsScreenManager, adds it to the
 * game's components and plays the matching sounds. Each Update reads the manager's
 * TransitionState: Ready means player input is taken and Done means the next screen is built. The
 * manager is created only in LoadContent, so Update depends on LoadContent having run first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using ERS.Components.Input;
using ERS.Components.Structure;
using ERS.Components.Screens.Gameplay;
using ERS.Components.Screens.Title;
using ERS.Components.Screens.Storage;
using ERS.Components.Entity;

using ObneRa;

namespace ERS.Components.Screens.Results {
    /// <summary>
    /// The screen that displays the players info based on who won the game and if they had
    /// a new time record or a new win streak record for the game.
    /// </summary>
    public class ResultsScreen : DrawableGameComponent {
        /// <summary>
        /// Asset path handed to the manager as its background; this class never loads it itself.
        /// </summary>
        private const string backgroundAsset = "Textures/Common/png/CommonScreenBackground1";
		/// <summary>
		/// Created in LoadContent and shared with the manager through Batch, so both draw with the
		/// same SpriteBatch.
		/// </summary>
		private SpriteBatch batch;
		public SpriteBatch Batch { get { return batch; } }

        /// <summary>
        /// This class drives the manager by setting TransitionState and calling UpdateSelection,
        /// and removes it from Game.Components on every exit path.
        /// </summary>
        private ResultsScreenManager resultsScreenManager;
        /// <summary>
        /// Kept only so that choosing Yes can start a new GameplayScreen on the same stage.
        /// </summary>
        private StageDTO stageDTO;
        /// <summary>
        /// Starts on Yes and is only ever set to Yes or No; it decides which branch
        /// UpdateToNextScreen takes.
        /// </summary>
        private SelectionType selection = SelectionType.Yes;

        /// <summary>
        /// Both flags are set once by CheckRecords and passed to the manager in LoadContent. They
        /// only affect what is shown and heard; the saved tables are changed separately by
        /// UpdateRecords.
        /// </summary>
        private bool recordTime = false;
        private bool recordWinStreak = false;

        /// <summary>
        /// Initializes a new ResultsScreen.
        /// </summary>
        /// <param name="game">The game's core tools</param>
        /// <param name="stageDTO">The level being played</param>
        public ResultsScreen(Game game, StageDTO stageDTO)
            : base(game) {
            this.stageDTO = stageDTO;
            // Runs before any record is written, so the flags compare against the tables as they
            // stood before this match.
            CheckRecords();
        }

        public override void Initialize() {
            base.Initialize();
        }

        protected override void LoadContent() {
            batch = new SpriteBatch(GraphicsDevice);

            // Reads the record flags, which is why CheckRecords has to run in the constructor
            // rather than later.
            resultsScreenManager = new ResultsScreenManager(Game, Game.Content, Batch, backgroundAsset, recordTime, recordWinStreak);
            Game.Components.Add(resultsScreenManager);

            // The cheer plays on every results screen; the two extra effects are added only when
            // either record flag is set.
            GameData.Sound.PlaySoundEffect(SoundComponent.SFX_CHEER);
            if (recordTime || recordWinStreak) {
                GameData.Sound.PlaySoundEffect(SoundComponent.SFX_DASH);
                GameData.Sound.PlaySoundEffect(SoundComponent.SFX_FACECARD);
            }
            
            base.LoadContent();
        }

        /// <summary>
        /// Handles updating the screen by checking if the player has pressed the
        /// A or Down buttons. If they press A, then go to the selected screen.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime) {

            //Rare Case
            if (GameData.Session.CloseSession) {
                // Leaves at once, whatever the manager's state or the selection, without counting
                // the game or writing records.
                UpdateToTitleScreen();
            }

            else {
                //Receive manager updates before checking button updates.
                //Change to next screen if manager is done.
                if (resultsScreenManager.TransitionState == TransitionStateType.Ready)
                    UpdateMain(gameTime);
                else if (resultsScreenManager.TransitionState == TransitionStateType.Done)
                    UpdateToNextScreen(gameTime);
            }
            //--------------------------------------------------

            base.Update(gameTime);
        }

        /// <summary>
        /// Handles every active player's pad in the same frame, so any of them can move the cursor
        /// or confirm. With no active indexes, nothing happens.
        /// </summary>
        private void UpdateMain(GameTime gameTime) {
            //Detect Input
            for (int i = 0; i < GameData.Session.ActiveIndexes.Count; i++) {
                UpdateInput(GameData.Session.ActiveIndexes[i]);

            }
            //--------------------------------------------------
        }

		private void UpdateInput(PlayerIndex playerIndex) {
            // Reads this player's pad state as already gathered by the shared input component.
            VirtualPadState virtualPadState = GameData.Input.VirtualPadStates[playerIndex];
            VirtualPadButtons buttons = virtualPadState.Buttons;
            VirtualPadDPad leftStick = virtualPadState.ThumbSticks.Left;
            VirtualPadDPad dpad = virtualPadState.DPad;

            // A wins over a direction pushed in the same frame. Setting TransitionState to On
            // starts the manager's transition, and this screen acts again only once that state
            // reads Done.
            if (InputState.IsPush(buttons.A)) {
                GameData.Sound.PlaySoundEffect(SoundComponent.SFX_POSITIVE_SELECTION);
                resultsScreenManager.TransitionState = TransitionStateType.On;
            }

            else if (InputState.IsPush(dpad.Down, leftStick.Down)) {
                // Down moves Yes to No; on No it keeps the selection and plays the other cursor
                // sound. Example: Yes, then Down, Down, leaves No with MOVE2 then MOVE1 played.
                if (selection == SelectionType.Yes) {
                    GameData.Sound.PlaySoundEffect(SoundComponent.SFX_CURSOR_MOVE2);
                    selection = SelectionType.No;
                    resultsScreenManager.UpdateSelection(selection);
                }

                else {
                    GameData.Sound.PlaySoundEffect(SoundComponent.SFX_CURSOR_MOVE1);
                }
            }

            else if (InputState.IsPush(dpad.Up, leftStick.Up)) {
                // Mirrors the Down case: only No moves to Yes, and Up on Yes just plays MOVE1.
                if (selection == SelectionType.No) {
                    GameData.Sound.PlaySoundEffect(SoundComponent.SFX_CURSOR_MOVE2);
                    selection = SelectionType.Yes;
                    resultsScreenManager.UpdateSelection(selection);
                }

                else {
                    GameData.Sound.PlaySoundEffect(SoundComponent.SFX_CURSOR_MOVE1);
                }
            }
        }

        /// <summary>
        /// A record means placing in any of the three saved slots, and ties count. Example: saved
        /// times 30, 45 and 60 with a winning time of 60 set recordTime. The saved values are
        /// strings and are parsed on every comparison. With no winner, both flags stay false.
        /// </summary>
        private void CheckRecords() {

            if (GameData.Session.GameWinner() != null) {
                if (GameData.Session.GameWinner().Time <= Single.Parse(GameData.SaveData.TimeScore1))
                    recordTime = true;
                else if (GameData.Session.GameWinner().Time <= Single.Parse(GameData.SaveData.TimeScore2))
                    recordTime = true;
                else if (GameData.Session.GameWinner().Time <= Single.Parse(GameData.SaveData.TimeScore3))
                    recordTime = true;

                // Win streaks are compared with >=, so a larger streak ranks higher.
                if (GameData.Session.GameWinner().WinStreak >= Int32.Parse(GameData.SaveData.WinStreakScore1))
                    recordWinStreak = true;
                else if (GameData.Session.GameWinner().WinStreak >= Int32.Parse(GameData.SaveData.WinStreakScore2))
                    recordWinStreak = true;
                else if (GameData.Session.GameWinner().WinStreak >= Int32.Parse(GameData.SaveData.WinStreakScore3))
                    recordWinStreak = true;
            }
        }

        /// <summary>
        /// Called only when leaving through No, after GamesPlayed has been increased, so the unlock
        /// checks count this game. Nothing changes when there is no winner.
        /// </summary>
        private void UpdateRecords() {

            if (GameData.Session.GameWinner() != null) {
            //Update Stage Statuses
                if (GameData.SaveData.GamesPlayed >= SaveData.EXTRA_STAGE_1_UNLOCK && GameData.SaveData.ExtraStage1Status == (int)StageStatusType.notUnlocked)
                    GameData.SaveData.ExtraStage1Status = (int)StageStatusType.unlocked;
                // Unlocks only move notUnlocked to unlocked, so a stage already seen stays in its current
                // state. With 12 games played, stages 1 to 3 unlock and stage 4 does not.
                if (GameData.SaveData.GamesPlayed >= SaveData.EXTRA_STAGE_2_UNLOCK && GameData.SaveData.ExtraStage2Status == (int)StageStatusType.notUnlocked)
                    GameData.SaveData.ExtraStage2Status = (int)StageStatusType.unlocked;
                if (GameData.SaveData.GamesPlayed >= SaveData.EXTRA_STAGE_3_UNLOCK && GameData.SaveData.ExtraStage3Status == (int)StageStatusType.notUnlocked)
                    GameData.SaveData.ExtraStage3Status = (int)StageStatusType.unlocked;
                if (GameData.SaveData.GamesPlayed >= SaveData.EXTRA_STAGE_4_UNLOCK && GameData.SaveData.ExtraStage4Status == (int)StageStatusType.notUnlocked)
                    GameData.SaveData.ExtraStage4Status = (int)StageStatusType.unlocked;
            //--------------------------------------------------

            //Update Time Records
                if (GameData.Session.GameWinner().Time <= Single.Parse(GameData.SaveData.TimeScore1)) {
                    // A new best moves slots 2 and 1 down one place and drops the old slot 3. The
                    // copies run from the bottom up, so no value is overwritten before it is
                    // moved. Example: 30, 45, 60 with a time of 25 becomes 25, 30, 45.
                    GameData.SaveData.TimeScore3 = GameData.SaveData.TimeScore2;
                    GameData.SaveData.TimeGamerTag3 = GameData.SaveData.TimeGamerTag2;
                    GameData.SaveData.TimeScore2 = GameData.SaveData.TimeScore1;
                    GameData.SaveData.TimeGamerTag2 = GameData.SaveData.TimeGamerTag1;
                    GameData.SaveData.TimeScore1 = GameData.Session.GameWinner().Time.ToString();
                    GameData.SaveData.TimeGamerTag1 = GameData.Session.GameWinner().Gamertag;
                }
                else if (GameData.Session.GameWinner().Time <= Single.Parse(GameData.SaveData.TimeScore2)) {
                    // Second place keeps slot 1 and pushes slot 2 down. Example: 30, 45, 60 with a
                    // time of 40 becomes 30, 40, 45.
                    GameData.SaveData.TimeScore3 = GameData.SaveData.TimeScore2;
                    GameData.SaveData.TimeGamerTag3 = GameData.SaveData.TimeGamerTag2;
                    GameData.SaveData.TimeScore2 = GameData.Session.GameWinner().Time.ToString();
                    GameData.SaveData.TimeGamerTag2 = GameData.Session.GameWinner().Gamertag;
                }
                else if (GameData.Session.GameWinner().Time <= Single.Parse(GameData.SaveData.TimeScore3)) {
                    // Only slot 3 is replaced, and the time is stored back as a string through
                    // ToString.
                    GameData.SaveData.TimeScore3 = GameData.Session.GameWinner().Time.ToString();
                    GameData.SaveData.TimeGamerTag3 = GameData.Session.GameWinner().Gamertag;
                }
            //--------------------------------------------------

            //Update Win Streak Records
                if (GameData.Session.GameWinner().WinStreak >= Int32.Parse(GameData.SaveData.WinStreakScore1)) {
                    // Uses the same bottom-up shift as the time table, with the larger streak
                    // ranked first.
                    GameData.SaveData.WinStreakScore3 = GameData.SaveData.WinStreakScore2;
                    GameData.SaveData.WinStreakGamerTag3 = GameData.SaveData.WinStreakGamerTag2;
                    GameData.SaveData.WinStreakScore2 = GameData.SaveData.WinStreakScore1;
                    GameData.SaveData.WinStreakGamerTag2 = GameData.SaveData.WinStreakGamerTag1;
                    GameData.SaveData.WinStreakScore1 = GameData.Session.GameWinner().WinStreak.ToString();
                    GameData.SaveData.WinStreakGamerTag1 = GameData.Session.GameWinner().Gamertag;
                }
                else if (GameData.Session.GameWinner().WinStreak >= Int32.Parse(GameData.SaveData.WinStreakScore2)) {
                    // Example: saved streaks 9, 5, 2 with a streak of 7 fail the first test, pass
                    // this one and become 9, 7, 5.
                    GameData.SaveData.WinStreakScore3 = GameData.SaveData.WinStreakScore2;
                    GameData.SaveData.WinStreakGamerTag3 = GameData.SaveData.WinStreakGamerTag2;
                    GameData.SaveData.WinStreakScore2 = GameData.Session.GameWinner().WinStreak.ToString();
                    GameData.SaveData.WinStreakGamerTag2 = GameData.Session.GameWinner().Gamertag;
                }
                else if (GameData.Session.GameWinner().WinStreak >= Int32.Parse(GameData.SaveData.WinStreakScore3)) {
                    GameData.SaveData.WinStreakScore3 = GameData.Session.GameWinner().WinStreak.ToString();
                    GameData.SaveData.WinStreakGamerTag3 = GameData.Session.GameWinner().Gamertag;
                }
            }
            //--------------------------------------------------
        }

        //Screen Transitions
        private void UpdateToNextScreen(GameTime gameTime) {
            // Counted only when there is a winner, on both the Yes and No paths, and before
            // UpdateRecords reads it.
            if (GameData.Session.GameWinner() != null)
                GameData.SaveData.GamesPlayed++;

            if (selection == SelectionType.Yes) {
                // Each exit resets the manager's components, adds the next screen, then removes
                // both this screen and the manager from Game.Components.
                resultsScreenManager.ResetComponents();

                // Yes replays the same stage, and no records are written on this path.
                GameplayScreen gameplay = new GameplayScreen(Game, stageDTO);
                Game.Components.Add(gameplay);

                Game.Components.Remove(this);
                Game.Components.Remove(resultsScreenManager);
            }

            else if (selection == SelectionType.No) {
                // Records are written before the next screen is added, so the StorageScreen in
                // Save mode is created after the tables are updated.
                UpdateRecords();
                resultsScreenManager.ResetComponents();

                // In trial mode the game goes straight to the title screen and skips the storage
                // screen.
                if (Guide.IsTrialMode)
                    Game.Components.Add(new TitleScreen(Game));
                else
                    Game.Components.Add(new StorageScreen(Game, StorageScreenType.Save));
                
                Game.Components.Remove(this);
                Game.Components.Remove(resultsScreenManager);
            }
        }

        /// <summary>
        /// Exit used when the session is closed. It shares the reset-and-swap steps of
        /// UpdateToNextScreen but skips counting the game and writing records.
        /// </summary>
        private void UpdateToTitleScreen() {
            resultsScreenManager.ResetComponents();
            Game.Components.Add(new TitleScreen(Game));
            Game.Components.Remove(this);
            Game.Components.Remove(resultsScreenManager);
        }
        //--------------------------------------------------
    }
}
