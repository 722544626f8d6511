#region Using Statements
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Media;
    using Microsoft.Xna.Framework.Storage;

    using ERS.Components.Entity;
    using ERS.Components.Input;
    using ERS.Components.Screens.Credits;
    using ERS.Components.Screens.Gameplay;
    using ERS.Components.Screens.Title;
#endregion

namespace ERS.Components.Screens.Storage
{
    /// <summary>
    /// This screen queries the player if he or she would like to use the
    /// storage device.
    /// </summary>
    public class StorageScreen : DrawableGameComponent
    {
        #region Constant Assets
        /// <summary>
        /// Background image asset.
        /// </summary>
        private const string backgroundAsset =
            "Textures/Common/png/CommonScreenBackground1";

        /// <summary>
        /// Save data container key.
        /// </summary>
        private const string saveContainerName = "Egyptian Rat Smash Save Data";
        #endregion
        #region Fields
        /// <summary>
        /// This is the sprite batch used by this screen for rendering images,
        /// such as the normal background image.
        /// </summary>
        private SpriteBatch batch;

        /// <summary>
        /// This is the component that has a control over this screen.  All screen
        /// manipulations are channeled through this component.
        /// </summary>
        private StorageScreenManager storageScreenManager;

        /// <summary>
        /// This is the type of screen used, load or save.
        /// </summary>
        private StorageScreenType screenType;

        /// <summary>
        /// This is the player index, who pressed A.
        /// </summary>
        private PlayerIndex playerIndex;

        /// <summary>
        /// This is the result of the storage request. Primarily, it is used to 
        /// make sure the storage device is available.
        /// </summary>
        private IAsyncResult result;
        #endregion

        #region Properties
        /// <summary>
        /// The main sprite batch.
        /// </summary>
        public SpriteBatch Batch
        {
            get { return batch; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Flag for device full state.
        /// </summary>
        private bool deviceFull = false;

        /// <summary>
        /// Current selection.
        /// </summary>
        private SelectionType selection = SelectionType.Yes;

        /// <summary>
        /// Flag for operation complete keeping.
        /// </summary>
        bool operationComplete = false;

        /// <summary>
        /// Flag for selection state keeping.
        /// </summary>
        bool selecting = false;

        /// <summary>
        /// Flag for storage being requested for loading.
        /// </summary>
        bool gameLoadRequested = false;

        /// <summary>
        /// Flag for storage being requested for saving.
        /// </summary>
        bool gameSaveRequested = false;

        /// <summary>
        /// Flag for checking whether or not the active index has been already set.
        /// </summary>
        bool activeIndexAlreadySet = false;

        /// <summary>
        /// Flag for checking the result of the device selector.
        /// </summary>
        bool checkResult = false;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor - initialize the screen.
        /// </summary>
        /// <param name="game">Game object.</param>
        public StorageScreen(Game game, StorageScreenType screenType)
            : base(game)
        {
            this.screenType = screenType;

            // Records whether an active player was already chosen before this screen opened.
            // Failure paths clear the active index only when it was this screen that set it.
            activeIndexAlreadySet = GameData.Session.ActiveIndexSet;
        }
        #endregion

        #region XNA Code
        /// <summary>
        /// Initializes the screen.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// Loads the graphics content of this game screen.
        /// </summary>
        protected override void LoadContent()
        {
            // Load sprite batch
            batch = new SpriteBatch(GraphicsDevice);
            storageScreenManager
                = new StorageScreenManager(Game, Game.Content, 
                                           Batch, backgroundAsset, screenType);
            #region Adding Components
            Game.Components.Add(storageScreenManager);
            #endregion

            base.LoadContent();
        }


        /// <summary>
        /// Updates the screen.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing state.</param>
        public override void Update(GameTime gameTime)
        {
            // Closing the session takes precedence over the storage flow and returns straight to
            // the title screen.
            if (GameData.Session.CloseSession)
            {
                UpdateToTitleScreen();
            }
            else
            {
                // Screen states: before a choice, input is read only while the transition is
                // Ready. After A is pressed (selecting), storage is driven every frame. Once the
                // operation is complete, the screen waits for the transition to reach Done.
                if (operationComplete)
                {
                    if (storageScreenManager.TransitionState ==
                        TransitionStateType.Done)
                    {
                        UpdateToNextScreen(gameTime);
                    }
                }
                else if (!operationComplete && !selecting)
                {
                    if (storageScreenManager.TransitionState ==
                        TransitionStateType.Ready)
                    {
                        UpdateMain(gameTime);
                    }
                }
                else if (!operationComplete && selecting)
                {
                    UpdateStorage();
                }
            }

            base.Update(gameTime);
        }


        /// <summary>
        /// Update for storage system.
        /// </summary>
        private void UpdateStorage()
        {
            try
            {
                if (selection == SelectionType.No)
                {
                    // Choosing No skips the device entirely. A default SaveData is created so
                    // later screens always have settings to read.
                    operationComplete = true;

                    // Turn transition on
                    storageScreenManager.TransitionState = TransitionStateType.On;

                    // If save data does not exist
                    if (GameData.SaveData == null)
                    {
                        GameData.SaveData = new SaveData();
                    }
                }
                else if (selection == SelectionType.Yes)
                {
                    // The device selector is used when there is no device, the device is
                    // disconnected, or the last write found too little free space.
                    if ((GameData.Storage.StorageDevice == null)
                        || !GameData.Storage.StorageDevice.IsConnected
                        || deviceFull)
                    {
                        checkResult = true;

                        // The selector is opened only while the Guide is closed. Otherwise it is
                        // retried on a later frame, because this method runs every frame while
                        // selecting.
                        if (!Guide.IsVisible)
                        {
                            if (screenType == 
                                StorageScreenType.Load)
                            {
                                // The requested flag limits each request to one selector, even
                                // though this branch is reached on every frame.
                                if (!gameLoadRequested)
                                {
                                    gameLoadRequested = true;

                                    // GetDevice finishes the request asynchronously when the
                                    // player closes the selector. result is cleared again when
                                    // A starts a new attempt.
                                    result =
                                            StorageDevice.BeginShowSelector(
                                            new AsyncCallback(GetDevice),
                                            null);
                                }
                            }
                            else if (screenType == 
                                     StorageScreenType.Save)
                            {
                                if (!gameSaveRequested)
                                {
                                    gameSaveRequested = true;

                                    result =
                                            StorageDevice.BeginShowSelector(
                                            new AsyncCallback(GetDevice),
                                            null);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A device is already connected and has room, so the selector is not
                        // needed.
                        if (screenType == 
                            StorageScreenType.Load)
                        {
                            if (!gameLoadRequested)
                            {
                                gameLoadRequested = true;
                            }
                        }
                        else if (screenType == 
                                 StorageScreenType.Save)
                        {
                            if (!gameSaveRequested)
                            {
                                gameSaveRequested = true;
                            }
                        }

                        if (screenType == StorageScreenType.Load)
                        {
                            // The direct path runs only when this attempt used no selector, that is
                            // while checkResult is false and result is still null.
                            if (gameLoadRequested && 
                                (!checkResult && result == null))
                            {
                                StorageDevice gameLoadStorageDevice = 
                                    GameData.Storage.StorageDevice;

                                // Flags are cleared before the read, so any failure leaves the
                                // screen back at the Yes/No choice.
                                gameLoadRequested = false;
                                selecting = false;
                                checkResult = false;

                                if ((gameLoadStorageDevice != null) && 
                                    gameLoadStorageDevice.IsConnected)
                                {
                                    GameData.Storage.StorageDevice =
                                        gameLoadStorageDevice;

                                    // Blocks until the container opens. On success,
                                    // operationComplete is set and the transition starts.
                                    ReadSaveData();
                                }
                                else
                                {
                                    // Releases the active player only if this screen claimed it,
                                    // so a later press of A can pick a player again.
                                    if (!activeIndexAlreadySet)
                                    {
                                        GameData.Session.ActiveIndexSet = false;
                                        GameData.Session.ActiveIndexes.Clear();
                                    }
                                }
                            }
                        }
                        else if (screenType == StorageScreenType.Save)
                        {
                            if (gameSaveRequested && 
                                (!checkResult && result == null))
                            {
                                StorageDevice gameSaveStorageDevice = 
                                    GameData.Storage.StorageDevice;

                                gameSaveRequested = false;
                                selecting = false;
                                checkResult = false;

                                if ((gameSaveStorageDevice != null) && 
                                    gameSaveStorageDevice.IsConnected)
                                {
                                    GameData.Storage.StorageDevice =
                                        gameSaveStorageDevice;

                                    WriteSaveData();
                                }
                                else
                                {
                                    if (!activeIndexAlreadySet)
                                    {
                                        GameData.Session.ActiveIndexSet = false;
                                        GameData.Session.ActiveIndexes.Clear();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any storage exception returns the screen to the Yes/No choice with every request
                // flag cleared, so the player can try again.
                if (e != null)
                {
                    gameLoadRequested = false;
                    gameSaveRequested = false;
                    operationComplete = false;
                    selecting = false;
                    checkResult = false;

                    if (!activeIndexAlreadySet)
                    {
                        GameData.Session.ActiveIndexSet = false;
                        GameData.Session.ActiveIndexes.Clear();
                    }
                }
            }
        }


        /// <summary>
        /// This method is called after the storage device selector completes.
        /// </summary>
        /// <param name="result">Resultant object.</param>
        private void GetDevice(IAsyncResult result)
        {
            try
            {
                // A cancelled selector yields no device, which is handled like a disconnected
                // device below.
                StorageDevice storageDevice = 
                    StorageDevice.EndShowSelector(result);

                if ((storageDevice != null) && storageDevice.IsConnected)
                {
                    GameData.Storage.StorageDevice = storageDevice;

                    if (screenType == StorageScreenType.Load)
                    {
                        ReadSaveData();
                    }
                    else if (screenType == StorageScreenType.Save)
                    {
                        WriteSaveData();
                    }
                }
                else
                {
                    // Cancelling or losing the device returns to the choice instead of completing
                    // the operation.
                    gameSaveRequested = false;
                    gameLoadRequested = false;
                    selecting = false;
                    checkResult = false;

                    if (!activeIndexAlreadySet)
                    {
                        GameData.Session.ActiveIndexSet = false;
                        GameData.Session.ActiveIndexes.Clear();
                    }
                }
            }
            catch (Exception e)
            {
                if (e != null)
                {
                    gameLoadRequested = false;
                    gameSaveRequested = false;
                    operationComplete = false;
                    selecting = false;
                    checkResult = false;

                    if (!activeIndexAlreadySet)
                    {
                        GameData.Session.ActiveIndexSet = false;
                        GameData.Session.ActiveIndexes.Clear();
                    }
                }
            }
        }

        
        /// <summary>
        /// Reads save data. If it does not exist, it writes one instead.
        /// </summary>
        private void ReadSaveData()
        {
            // A default object is needed here because, when no file exists, WriteSaveData
            // serializes GameData.SaveData as it stands.
            if(GameData.SaveData == null)
            {
                GameData.SaveData = new SaveData();
            }

            // Retrieve a save file container by its title
            IAsyncResult asyncResult = 
                GameData.Storage.StorageDevice.BeginOpenContainer(
                saveContainerName, null, null);

            // Wait for the WaitHandle to become signaled.
            asyncResult.AsyncWaitHandle.WaitOne();

            // Returns an open container.
            StorageContainer container =
                GameData.Storage.StorageDevice.EndOpenContainer(asyncResult);
                
            // Close the wait handle.
            asyncResult.AsyncWaitHandle.Close();

            // If the file does not exist, write it to the
            // container instead of reading it.
            if (!container.FileExists(SaveData.SAVE_FILE_NAME))
            {   
                // Released before WriteSaveData, which opens the same container again itself.
                container.Dispose();

                // When no file exists yet, one is created from the current settings and the load
                // counts as complete.
                WriteSaveData();
            }
            else
            {   
                // Read file
                Stream stream = container.OpenFile(SaveData.SAVE_FILE_NAME, FileMode.Open);
                try
                {
                    // Replaces the default SaveData created above with the stored one.
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                    GameData.SaveData = (SaveData)serializer.Deserialize(stream);
                }
                finally
                {
                    // Close the file, also when it cannot be read
                    stream.Close();
                    container.Dispose();
                }

                // Make sound adjustments
                AudioCategory audioCategory = 
                    GameData.Sound.AudioEngine.GetCategory("Global");
                // Stored volumes are divided by 10 into the 0 to 1 range. For example, a BgmVolume
                // of 7 gives 0.7, and 10 gives full volume.
                MediaPlayer.Volume = GameData.SaveData.BgmVolume / 10f;
                audioCategory.SetVolume(GameData.SaveData.SfxVolume / 10f);

                // The screen completes only after a successful read. Failures are handled in the
                // callers' catch blocks.
                operationComplete = true;

                // Turn transition on
                storageScreenManager.TransitionState = TransitionStateType.On;
            }
        }


        /// <summary>
        /// This method writes the save data into a file after verifying the
        /// existence of the file and deleting it beforehand.
        /// </summary>
        private void WriteSaveData()
        {
            // If there is inadequate space, inform the user of it.
            if (GameData.Storage.StorageDevice.FreeSpace < 64000f)
            {
                // FreeSpace is in bytes. Below 64000 nothing is written and the operation stays
                // incomplete: the screen goes back to the choice, and deviceFull sends the next
                // attempt back through the selector.
                storageScreenManager.ShowDeviceFull(true);

                deviceFull = true;
                selecting = false;
                gameLoadRequested = false;
                gameSaveRequested = false;
            }
            else
            { 
                // Cleared so that a device with enough room is used directly on the next attempt.
                deviceFull = false;

                // Retrieve a save file container by its title
                IAsyncResult asyncResult =
                    GameData.Storage.StorageDevice.BeginOpenContainer(
                    saveContainerName, null, null);
               
                // Wait for the WaitHandle to become signaled.
                asyncResult.AsyncWaitHandle.WaitOne();                

                // Returns an open container
                StorageContainer container =
                    GameData.Storage.StorageDevice.EndOpenContainer(asyncResult);

                // Close the wait handle.
                asyncResult.AsyncWaitHandle.Close();

                // The old file is deleted so CreateFile always starts from an empty file.
                if (container.FileExists(SaveData.SAVE_FILE_NAME))
                {
                    container.DeleteFile(SaveData.SAVE_FILE_NAME);
                }

                // Write file
                Stream stream = 
                    container.CreateFile(SaveData.SAVE_FILE_NAME);
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SaveData));
                    serializer.Serialize(stream, GameData.SaveData);
                }
                finally
                {
                    // Close the file, also when it cannot be written
                    stream.Close();
                    container.Dispose();
                }

                // Reached only after the file is written and closed.
                operationComplete = true;

                // Turn transition on
                storageScreenManager.TransitionState = TransitionStateType.On;
            }
        }


        /// <summary>
        /// Updates the main part of the screen.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing state.</param>
        private void UpdateMain(GameTime gameTime)
        {
            // Until a player is chosen, any of the four pads can answer. After that, only the
            // active players' pads are read.
            if (!GameData.Session.ActiveIndexSet)
            {
                foreach (PlayerIndex index in 
                         Enum.GetValues(typeof(PlayerIndex)))
                {
                    UpdateInput(index);
                }
            }
            else
            {
                for (int i = 0; i < GameData.Session.ActiveIndexes.Count; i++)
                {
                    UpdateInput(GameData.Session.ActiveIndexes[i]);
                }
            }
        }


        /// <summary>
        /// Update player input.
        /// </summary>
        /// <param name="index">Corresponding player index.</param>
        private void UpdateInput(PlayerIndex index)
        {
            VirtualPadState virtualPad = GameData.Input.VirtualPadStates[index];
            VirtualPadButtons buttons = virtualPad.Buttons;
            VirtualPadDPad leftStick = virtualPad.ThumbSticks.Left;
            VirtualPadDPad dpad = virtualPad.DPad;

            if (InputState.IsPush(buttons.A))
            {
                // The first A press claims the active index for that pad. Later presses reuse the
                // existing one.
                if (!GameData.Session.ActiveIndexSet)
                {
                    GameData.Session.ActiveIndexSet = true;
                    GameData.Session.ActiveIndexes.Add(index);
                }

                GameData.Sound.PlaySoundEffect("PositiveSelection");

                playerIndex = index;
                // A new attempt starts with no selector result, so a device that is still
                // connected from an earlier failed attempt is used directly.
                result = null;
                // From the next frame, Update calls UpdateStorage instead of reading input.
                selecting = true;
            }
            else if (InputState.IsPush(dpad.Down, leftStick.Down))
            {
                // Down only moves from Yes to No. At No it just plays the other cursor cue.
                if (selection == SelectionType.Yes)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");

                    selection = SelectionType.No;

                    storageScreenManager.UpdateSelection(selection);
                }
                else
                {
                    GameData.Sound.PlaySoundEffect("CursorMove1");
                }
            }
            else if (InputState.IsPush(dpad.Up, leftStick.Up))
            {
                // Up only moves from No to Yes. At Yes it just plays the other cursor cue.
                if (selection == SelectionType.No)
                {
                    GameData.Sound.PlaySoundEffect("CursorMove2");

                    selection = SelectionType.Yes;

                    storageScreenManager.UpdateSelection(selection);
                }
                else
                {
                    GameData.Sound.PlaySoundEffect("CursorMove1");
                }
            }
        }


        /// <summary>
        /// Update corresponding to transition to next screen.
        /// </summary>
        /// <param name="gameTime">Snapshot of the game timing state.</param>
        private void UpdateToNextScreen(GameTime gameTime)
        {
            // Reset all components of this screen
            storageScreenManager.ResetComponents();

            #region Adding New Components
            // Add title screen component
            Game.Components.Add(new TitleScreen(Game));
            #endregion
            #region Removing Old Components
            // Remove old components
            Game.Components.Remove(this.storageScreenManager);
            Game.Components.Remove(this);
            #endregion
        }

        /// <summary>
        /// Update corresponding to transition to title screen.
        /// </summary>
        private void UpdateToTitleScreen()
        {
            storageScreenManager.ResetComponents();

            Game.Components.Add(new TitleScreen(Game));

            Game.Components.Remove(this);
            Game.Components.Remove(this.storageScreenManager);
        }
        #endregion
    }
}
