/*
 * Runs one round of play as a game component. It starts the stage music and creates a
 * GameplayScreenManager, which it adds to the game's components. Each frame it feeds pad input or
 * timed VI responses into that manager, according to the manager's transition state and manager
 * state. UpdateMain picks the ready, active or pause update, and the VIManager with its two timers
 * is shared across those phases. When the transition reports Done, the winner's time and win
 * streak are written into the session players, and the screen replaces itself and the manager with
 * a results or title screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using ERS.Components.Input;
using ERS.Components.Screens.Results;
using ERS.Components.Screens.Title;
using ERS.Components.Structure;
using ERS.Components.Entity;

namespace ERS.Components.Screens.Gameplay
{
    /// <summary>
    /// Manages the logic flow of the gameplay screen.
    /// </summary>
    public class GameplayScreen : DrawableGameComponent
    {
        #region Fields

        private SpriteBatch batch;
        private GameplayScreenManager gameplayScreenManager;
        
        /// <summary>
        /// Supplies the music and background texture assets, and is handed on unchanged to the
        /// results screen.
        /// </summary>
        private StageDTO stageData;

        /// <summary>
        /// Built once per screen from the saved difficulty; its response times and correctness
        /// flags drive every non-human player.
        /// </summary>
        private VIManager viManager;
        /// <summary>
        /// Milliseconds a non-human current player has waited in the ready state, compared against
        /// VIReadyResponseTime.
        /// </summary>
        private float viElapsedReadyResponseTime = 0f;
        /// <summary>
        /// Milliseconds since responses were armed in the active state, compared against each
        /// player's VIResponseTimes entry.
        /// </summary>
        private float viElapsedActiveResponseTime = 0f;

        /// <summary>
        /// Pause menu cursor; only Resume and Exit are reachable, and every active player moves the
        /// same cursor.
        /// </summary>
        private PauseSelectionType selection = PauseSelectionType.Resume;

        #endregion

        #region Properties

        public SpriteBatch Batch { get { return batch; } }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="game"></param>
        public GameplayScreen(Game game, StageDTO stageData)
            : base(game)
        {
            this.stageData = stageData;

            // Difficulty is an int read at construction, so a later change to the saved value only
            // affects screens built afterwards.
            viManager = new VIManager(GameData.SaveData.Difficulty);
        }

        /// <summary>
        /// Initializes the gameplay screen.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // music
            Song backgroundMusic = Game.Content.Load<Song>(stageData.BackgroundMusicAsset);
            GameData.Sound.ChangeBackgroundMusic(backgroundMusic);

            // The batch must exist before the manager is built, because the manager receives it
            // through Batch.
            batch = new SpriteBatch(GraphicsDevice);

            gameplayScreenManager = new GameplayScreenManager(Game, Game.Content, Batch, stageData.BackgroundTextureAsset);
            // Registering the manager with Game.Components lets the game run it alongside this
            // screen, which only reads its states and feeds it input.
            Game.Components.Add(gameplayScreenManager);

            base.LoadContent();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates game logic
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime )
        {
            // A closed session takes priority over every other state and sends play back to the
            // title screen.
            if (GameData.Session.CloseSession)
            {
                UpdateToTitleScreen();
            }
            else
            {
                // execute game logic when ready
                if (gameplayScreenManager.TransitionState == TransitionStateType.Ready)
                {
                    UpdateMain(gameTime);
                }
                // move on when the transition is done
                else if (gameplayScreenManager.TransitionState == TransitionStateType.Done)
                {
                    // update session
                    PlayerIndex winner = gameplayScreenManager.GetWinnerIndex();

                    // All four PlayerIndex values are visited, not just active ones, so every slot
                    // other than the winner is cleared: time 0, not a winner, streak broken.
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        if (i != winner)
                        {
                            GameData.Session.Players[i].Time = 0;
                            GameData.Session.Players[i].Winner = false;
                            GameData.Session.Players[i].WinStreak = 0;
                        }
                        else
                        {
                            // TimerValue is divided by 1000 and truncated, so a TimerValue of
                            // 12345 stores a Time of 12.
                            GameData.Session.Players[i].Time = (int)(gameplayScreenManager.TimerValue / 1000.0f);
                            GameData.Session.Players[i].Winner = true;

                            // The streak stops at 99: a winner on 98 moves to 99, and one already
                            // on 99 stays there.
                            if (GameData.Session.Players[i].WinStreak < 99) { GameData.Session.Players[i].WinStreak++; }
                        }
                    }

                    UpdateToNextScreen(gameTime);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Updates each state of the gameplay screen.
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateMain(GameTime gameTime)
        {
            // when active
            if (gameplayScreenManager.ManagerState != ManagerStateType.Pause)
            {
                // Vibration and the Start check run for all four indices every unpaused frame, so
                // any pad not meeting the vibration condition is set back to zero.
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                {
                    VirtualPadState state = GameData.Input.VirtualPadStates[index];

                    VirtualPadButtons buttons = state.Buttons;
                    VirtualPadDPad thumbStickLeft = state.ThumbSticks.Left;
                    VirtualPadDPad dPad = state.DPad;

                    // Full vibration on both motors only while the manager flags this index in
                    // SmashPlayers and the slot is human-controlled.
                    if (gameplayScreenManager.SmashPlayers[index] && GameData.Session.Players[index].Controller == ControlType.Player)
                    {
                        GamePad.SetVibration(index, 1.0f, 1.0f);
                    }
                    else
                    {
                        GamePad.SetVibration(index, 0f, 0f);
                    }

                    // Start pauses the game from any of the four pads.
                    if (InputState.IsPush(buttons.Start))
                    {
                        GameData.Sound.PlaySoundEffect("DeepBass");
                        gameplayScreenManager.PauseGame();
                        // The menu opens with its brackets on Resume, so the choice starts there.
                        selection = PauseSelectionType.Resume;
                    }
                }

                // ManagerState is read again after the input loop. Done starts the transition by
                // setting TransitionState to On, and Update then skips UpdateMain until that state
                // is Ready or Done again.
                if (gameplayScreenManager.ManagerState == ManagerStateType.Done)
                {
                    gameplayScreenManager.TransitionState = TransitionStateType.On;
                }
                // ready state loop
                else if (gameplayScreenManager.ManagerState == ManagerStateType.Ready)
                {
                    UpdateReadyState(gameTime);
                }
                // active state loop
                else if (gameplayScreenManager.ManagerState == ManagerStateType.Active)
                {
                    UpdateActiveState(gameTime);
                }
            }
            // when paused
            else if (gameplayScreenManager.ManagerState == ManagerStateType.Pause)
            {
                UpdatePauseState(gameTime);
            }
        }

        /// <summary>
        /// Contains logic for updating while the game is paused.
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdatePauseState(GameTime gameTime)
        {
            // Unlike the unpaused loop, only session ActiveIndexes are polled here, and each of
            // them can move the cursor or confirm.
            for (int i = 0; i < GameData.Session.ActiveIndexes.Count; i++)
            {
                PlayerIndex index = GameData.Session.ActiveIndexes[i];

                VirtualPadState state = GameData.Input.VirtualPadStates[index];

                VirtualPadButtons buttons = state.Buttons;
                VirtualPadDPad thumbStickLeft = state.ThumbSticks.Left;
                VirtualPadDPad dPad = state.DPad;

                // update selection
                if (InputState.IsPush(dPad.Up, thumbStickLeft.Up))
                {
                    // With two options, pushing up on Resume or down on Exit only plays
                    // CursorMove1 and leaves the selection where it is.
                    if (selection == PauseSelectionType.Exit)
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove2");
                        selection = PauseSelectionType.Resume;
                        // The manager is told of every change so its copy of the selection stays
                        // in step with this one.
                        gameplayScreenManager.UpdatePauseSelection(selection);
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove1");
                    }
                }
                else if (InputState.IsPush(dPad.Down, thumbStickLeft.Down))
                {
                    if (selection == PauseSelectionType.Resume)
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove2");
                        selection = PauseSelectionType.Exit;
                        gameplayScreenManager.UpdatePauseSelection(selection);
                    }
                    else
                    {
                        GameData.Sound.PlaySoundEffect("CursorMove1");
                    }
                }
                else if (InputState.IsPush(buttons.B))
                {
                    // B resumes wherever the cursor is.
                    GameData.Sound.PlaySoundEffect("PositiveSelection");
                    gameplayScreenManager.UnpauseGame();
                }
                else if (InputState.IsPush(buttons.A))
                {
                    GameData.Sound.PlaySoundEffect("PositiveSelection");

                    if (selection == PauseSelectionType.Resume)
                    {
                        gameplayScreenManager.UnpauseGame();
                    }
                    else
                    {
                        // Choosing Exit leaves the same way UpdateToTitleScreen does: reset, add
                        // the title screen, then remove this screen and the manager.
                        gameplayScreenManager.ResetComponents();
                        Game.Components.Add(new TitleScreen(Game));
                        Game.Components.Remove(this);
                        Game.Components.Remove(gameplayScreenManager);
                    }
                }
            }
        }

        /// <summary>
        /// Contains logic for updating during the ready state.
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateReadyState(GameTime gameTime)
        {
            // clear VI if active
            if (viManager.VIActive) 
            { 
                // This clearing pairs with UpdateActiveState, which arms responses when VIActive
                // is off; the ready timer is zeroed only on this path.
                viElapsedReadyResponseTime = 0; 
                viManager.ResetResponses(); 
            }

            // Only the player at CurrentPlayerIndex is checked in this state.
            PlayerDTO player = GameData.Session.Players[gameplayScreenManager.CurrentPlayerIndex];

            // human
            if (player.Controller == ControlType.Player)
            {
                VirtualPadState state = GameData.Input.VirtualPadStates[gameplayScreenManager.CurrentPlayerIndex];

                VirtualPadButtons buttons = state.Buttons;

                // A is the only button that confirms ready for a human.
                if (InputState.IsPush(buttons.A))
                {
                    GameData.Sound.PlaySoundEffect("PositiveSelection");
                    gameplayScreenManager.UpdatePlayerInputReady();
                }
            }
            // VI
            else
            {
                // ElapsedGameTime.Milliseconds is only the millisecond part of the frame time, so
                // a frame longer than a second adds less than its full length.
                viElapsedReadyResponseTime += gameTime.ElapsedGameTime.Milliseconds;

                // The test is strictly greater. With a 500 ms ready time and 16 ms frames, frame
                // 31 reaches 496 and frame 32 reaches 512 and confirms. The timer is not reset
                // here, so the confirm repeats each frame while the manager stays in this state.
                if (viElapsedReadyResponseTime > viManager.VIReadyResponseTime)
                {
                    GameData.Sound.PlaySoundEffect("PositiveSelection");
                    gameplayScreenManager.UpdatePlayerInputReady();
                }
            }
        }

        /// <summary>
        /// Contains logic for updating during the active state.
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateActiveState(GameTime gameTime)
        {
            // set VI
            if (!viManager.VIActive) 
            { 
                // Arming happens on the first active frame, which adds no time; later frames
                // accumulate while VIActive stays set.
                viElapsedActiveResponseTime = 0; 
                viManager.UpdateResponses();
            }
            else { viElapsedActiveResponseTime += gameTime.ElapsedGameTime.Milliseconds; }

            // check for button pressing for all players not in claim
            if (gameplayScreenManager.ActiveQTEButton != -1)
            {
                // An ActiveQTEButton of -1 skips all input; otherwise each of the four indices
                // that has not made a claim is polled once per frame.
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                {
                    if (!gameplayScreenManager.PlayerMadeClaim(index))
                    {
                        PlayerDTO player = GameData.Session.Players[index];

                        // human
                        if (player.Controller == ControlType.Player)
                        {
                            VirtualPadState state = GameData.Input.VirtualPadStates[index];

                            VirtualPadButtons buttons = state.Buttons;

                            // The correct check runs first, so a frame where the right button and
                            // another one are both pushed counts as correct; pushing nothing
                            // submits nothing.
                            if (IsQTEButtonPressed(buttons))
                            {
                                gameplayScreenManager.UpdatePlayerInputActive(index, true);
                            }
                            else if (IsWrongQTEButtonPressed(buttons))
                            {
                                gameplayScreenManager.UpdatePlayerInputActive(index, false);
                            }
                        }
                        // VI
                        else
                        {
                            // A response time of 0 means this player submits nothing. Otherwise
                            // the stored correctness is submitted on the first frame the active
                            // timer exceeds that time, e.g. 720 against 700.
                            if (viManager.VIResponseTimes[index] != 0 && viElapsedActiveResponseTime > viManager.VIResponseTimes[index])
                            {
                                if (viManager.VICorrectResponse[index]) { gameplayScreenManager.UpdatePlayerInputActive(index, true); }
                                else { gameplayScreenManager.UpdatePlayerInputActive(index, false); }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the pushed button among X, Y, B and A is the one ActiveQTEButton
        /// names, matched against the manager's button constants.
        /// </summary>
        private bool IsQTEButtonPressed(VirtualPadButtons buttons)
        {
            bool pressed = false;

            if (gameplayScreenManager.ActiveQTEButton == GameplayScreenManager.X_BUTTON && InputState.IsPush(buttons.X)) { pressed = true; }
            else if (gameplayScreenManager.ActiveQTEButton == GameplayScreenManager.Y_BUTTON && InputState.IsPush(buttons.Y)) { pressed = true; }
            else if (gameplayScreenManager.ActiveQTEButton == GameplayScreenManager.B_BUTTON && InputState.IsPush(buttons.B)) { pressed = true; }
            else if (gameplayScreenManager.ActiveQTEButton == GameplayScreenManager.A_BUTTON && InputState.IsPush(buttons.A)) { pressed = true; }

            return pressed;
        }

        /// <summary>
        /// Returns true as soon as any of X, Y, B or A is pushed while it is not the active button,
        /// so a correct push alone returns false.
        /// </summary>
        private bool IsWrongQTEButtonPressed(VirtualPadButtons buttons)
        {
            bool pressed = false;

            if (gameplayScreenManager.ActiveQTEButton != GameplayScreenManager.X_BUTTON && InputState.IsPush(buttons.X)) { pressed = true; }
            else if (gameplayScreenManager.ActiveQTEButton != GameplayScreenManager.Y_BUTTON && InputState.IsPush(buttons.Y)) { pressed = true; }
            else if (gameplayScreenManager.ActiveQTEButton != GameplayScreenManager.B_BUTTON && InputState.IsPush(buttons.B)) { pressed = true; }
            else if (gameplayScreenManager.ActiveQTEButton != GameplayScreenManager.A_BUTTON && InputState.IsPush(buttons.A)) { pressed = true; }

            return pressed;
        }

        /// <summary>
        /// Handles the updating to the next screen component.
        /// </summary>
        /// <param name="gameTime"></param>
        private void UpdateToNextScreen(GameTime gameTime)
        {
            // The next screen is added before this screen and the manager are removed from the
            // components.
            gameplayScreenManager.ResetComponents();

            // A Done manager state leads to results for the same stage; any other manager state
            // goes to the title screen.
            if (gameplayScreenManager.ManagerState == ManagerStateType.Done)
            {
                Game.Components.Add(new ResultsScreen(Game, stageData));
            }
            else
            {
                Game.Components.Add(new TitleScreen(Game));
            }

            Game.Components.Remove(this);
            Game.Components.Remove(gameplayScreenManager);
        }

        /// <summary>
        /// Handles the updating to the title screen component.
        /// </summary>
        private void UpdateToTitleScreen()
        {
            // Used when the session closes; unlike UpdateToNextScreen it always goes to the title
            // screen.
            gameplayScreenManager.ResetComponents();

            Game.Components.Add(new TitleScreen(Game));

            Game.Components.Remove(this);
            Game.Components.Remove(gameplayScreenManager);
        }

        #endregion
    }
}
