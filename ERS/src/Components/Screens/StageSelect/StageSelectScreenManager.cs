using ERS.Components.Entity;
using ObneRa;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace ERS.Components.Screens.StageSelect
{
    /// <summary>
    /// Manager class that gets built on the <ScreenComponentManager> class. StageSelect screens need to make use 
    /// of these methods to provide additional functionalities to the <ScreenComponentManager> class.
    /// </summary>
    public class StageSelectScreenManager : ScreenComponentManager
    {
        /// <summary>
        /// Local screen constant representing the asset name of the stage icon for a random selection.
        /// </summary>
        private const string RANDOM_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/RandomStageIcon";
        /// <summary>
        /// Local screen constant representing the asset name of the Egypt stage selection sequence.
        /// </summary>
        private const string STAGE1_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/EgyptStageIcon";
        /// <summary>
        /// Local screen constant representing the asset name of the Forest stage selection sequence.
        /// </summary>
        private const string STAGE2_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/ForestStageIcon";
        /// <summary>
        /// Local screen constant representing the asset name of the Space stage selection sequence.
        /// </summary>
        private const string STAGE3_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/SpaceStageIcon";
        /// <summary>
        /// Local screen constant representing the asset name of the Beach stage selection sequence.
        /// </summary>
        private const string STAGE4_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/BeachStageIcon";
        /// <summary>
        /// Local screen constant representing the asset name of the Winter stage selection sequence.
        /// </summary>
        private const string STAGE5_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/WinterStageIcon";
        /// <summary>
        /// Local screen constant representing the asset name of the Dojo stage selection sequence.
        /// </summary>
        private const string STAGE6_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/DojoStageIcon";
        /// <summary>
        /// Local screen constant representing the asset name of the Castle stage selection sequence.
        /// </summary>
        private const string STAGE7_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/CastleStageIcon";
        /// <summary>
        /// Local screen constant representing the asset name of the Circus stage selection sequence.
        /// </summary>
        private const string STAGE8_ICON_SEQUENCE_ASSET = "Sequences/StageSelect/CircusStageIcon";

        #region Shared Entity Names

        /// <summary>
        /// Local screen constant representing the key of the idle sequence chain for all of the stage icons.
        /// </summary>
        private const string STAGE_ICON_SEQUENCE_IDLE_KEY = "Idle";
        /// <summary>
        /// Local screen constant representing the key of the locked sequence chain for the locked stage icons.
        /// </summary>
        private const string STAGE_ICON_SEQUENCE_LOCKED_KEY = "Locked";
        /// <summary>
        /// Local screen constant representing the key of the unlock sequence chain for the locked stage icons.
        /// </summary>
        private const string STAGE_ICON_SEQUENCE_UNLOCK_KEY = "Unlock";
        /// <summary>
        /// Local screen constant representing the asset name of the shared stage name bar sequence.
        /// </summary>
        private const string STAGE_NAME_BAR_SEQUENCE_ASSET = "Sequences/StageSelect/StageNameBar";

        /// <summary>
        /// Local screen constant representing the key of the idle sequence chain for the stage name bar.
        /// </summary>
        private const string STAGE_NAME_BAR_SEQUENCE_IDLE_KEY = "Idle";
        /// <summary>
        /// This is the asset name of the header label sequence for the Stage select screen.
        /// </summary>
        private const string HEADER_LABEL_SEQUENCE_ASSET = "Sequences/StageSelect/HeaderLabel";
        /// <summary>
        /// The remaining game count is placed between this text and UNLOCK_END_TEXT, so the spacing
        /// in both strings sets the spacing around the number.
        /// </summary>
        private const string UNLOCK_BEGIN_TEXT = "Complete ";
        private const string UNLOCK_END_TEXT = " More Game(s) To Unlock!";

        #endregion

        #region SequenceEntity Wrappers

        /// <summary>
        /// <SequenceEntity> representation of the random stage icon for the Stage select screen.
        /// </summary>
        private SequenceEntity randomStageIcon;
        /// <summary>
        /// <SequenceEntity> representation of the Egypt stage selection icon for the Stage select screen.
        /// </summary>
        private SequenceEntity stage1Icon;
        /// <summary>
        /// <SequenceEntity> representation of the Forest stage selection icon for the Stage select screen.
        /// </summary>
        private SequenceEntity stage2Icon;
        /// <summary>
        /// <SequenceEntity> representation of the Space stage selection icon for the Stage select screen.
        /// </summary>
        private SequenceEntity stage3Icon;
        /// <summary>
        /// <SequenceEntity> representation of the Beach stage selection icon for the Stage select screen.
        /// </summary>
        private SequenceEntity stage4Icon;
        /// <summary>
        /// <SequenceEntity> representation of the Winter stage selection icon for the Stage select screen.
        /// </summary>
        private SequenceEntity stage5Icon;
        /// <summary>
        /// <SequenceEntity> representation of the Dojo stage selection icon for the Stage select screen.
        /// </summary>
        private SequenceEntity stage6Icon;
        /// <summary>
        /// <SequenceEntity> representation of the Castle stage selection icon for the Stage select screen.
        /// </summary>
        private SequenceEntity stage7Icon;
        /// <summary>
        /// <SequenceEntity> representation of the Circus stage selection icon for the Stage select screen.
        /// </summary>
        private SequenceEntity stage8Icon;

        /// <summary>
        /// <SequenceEntity> representation of the stage name bar for the Stage select screen.
        /// </summary>
        private SequenceEntity stageNameBar;

        /// <summary>
        /// <TextBarSequenceWrapper> wrapper for the stage name label of the Stage select screen.
        /// </summary>
        private TextBarSequenceWrapper stageNameLabelText;

        #endregion

        #region Unlock Stage Flag
        /// <summary>
        /// Fetches and sets whether there are any stages that can be unlocked by the user.
        /// </summary>
        public bool UnlockFlag
        {
            // Other code reads this after LoadContent has run. Before that it is always false.
            get { return unlockFlag; }
            set { unlockFlag = value; }
        }
        /// <summary>
        /// Backing field for whether there are any stages that can be unlocked by the user.
        /// </summary>
        private bool unlockFlag = false;
        #endregion

        /// <summary>
        /// Populates a <StageSelectScreenManager> object for the Stage select screen.
        /// </summary>
        /// <param name="game">The <Game> representation of Egyptian Rat Smash</param>
        /// <param name="content">The <ContentManager> belonging to the <Game> representation</param>
        /// <param name="sb">The <SpriteBatch> used for the <StageSelectScreenManager> object for the Stage select screen.</param>
        /// <param name="backgroundAsset">The <String> value representing the asset name of the background for the <StageSelectScreenManager> object for the Stage select screen.</param>
        public StageSelectScreenManager(Game game, ContentManager content, SpriteBatch sb, string backgroundAsset)
            : base(game, content, sb, backgroundAsset, ParticleType.None)
        {
            //Set the generic screen type to represent a Hieroglyphics screen for the screen controller
            HieroglyphicsFlag = true;
            //Set the generic footer asset to represent both buttons
            ButtonGuide = ButtonGuideType.Both;
            // The header sequence asset is passed to the base class through HeaderAsset instead of
            // being loaded in this class.
            HeaderAsset = HEADER_LABEL_SEQUENCE_ASSET;
        }

        /// <summary>
        /// Responsible for loading all of these individual content resources to use when rendering and updating
        /// the <StageSelectScreenManager> object for the Stage select screen.
        /// </summary>
        protected override void LoadContent()
        {
            // The base content must load first. Font, which the name label below uses, and the
            // collections the entities are added to are taken from the base class.
            base.LoadContent();

            #region Random Stage Icon Setup

            //Load the random stage icon for the Stage select screen.
            randomStageIcon = Game.Content.Load<SequenceEntity>(RANDOM_ICON_SEQUENCE_ASSET);
            // Every icon starts a sequence chain before it is registered, so it begins in a known
            // state when the screen first draws.
            randomStageIcon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            // Adding the icon to SequenceEntities hands it to the base manager for drawing and
            // updating. Icons are added in on-screen order, from Random through Stage 8.
            SequenceEntities.Add(randomStageIcon);

            #endregion

            #region Egypt Stage Icon Setup

            //Load the Egypt stage icon for the Stage select screen.
            stage1Icon = Game.Content.Load<SequenceEntity>(STAGE1_ICON_SEQUENCE_ASSET);
            stage1Icon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(stage1Icon);

            #endregion

            #region Forest Stage Icon Setup

            //Load the Forest stage icon for the Stage select screen.
            stage2Icon = Game.Content.Load<SequenceEntity>(STAGE2_ICON_SEQUENCE_ASSET);
            stage2Icon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(stage2Icon);

            #endregion

            #region Space Stage Icon Setup

            //Load the Space stage icon for the Stage select screen.
            stage3Icon = Game.Content.Load<SequenceEntity>(STAGE3_ICON_SEQUENCE_ASSET);
            stage3Icon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(stage3Icon);

            #endregion

            #region Beach Stage Icon Setup

            //Load the Beach stage icon for the Stage select screen.
            stage4Icon = Game.Content.Load<SequenceEntity>(STAGE4_ICON_SEQUENCE_ASSET);
            stage4Icon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(stage4Icon);

            #endregion

            #region Winter Stage Icon Setup

            //Load the Winter stage icon for the Stage select screen.
            stage5Icon = Game.Content.Load<SequenceEntity>(STAGE5_ICON_SEQUENCE_ASSET);
            // The extra stage status decides which sequence chain plays: 0 plays the locked chain,
            // 1 plays the unlock chain and marks that a stage can be unlocked, and any other value
            // plays the normal idle chain. The Dojo, Castle and Circus blocks below repeat this
            // rule with their own status fields.
            if (GameData.SaveData.ExtraStage1Status == SaveData.STAGE_LOCKED)
                stage5Icon.ChangeSequence(STAGE_ICON_SEQUENCE_LOCKED_KEY);
            else if (GameData.SaveData.ExtraStage1Status == SaveData.STAGE_UNLOCK)
            {
                stage5Icon.ChangeSequence(STAGE_ICON_SEQUENCE_UNLOCK_KEY);
                // Nothing here clears the flag; it starts false and this method only ever sets it
                // to true. If any of the four extra stages is at status 1, the flag stays true.
                unlockFlag = true;
            }
            else
                stage5Icon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            // The icon is registered whatever its lock state, so locked stages stay visible and
            // can still be selected by the cursor.
            SequenceEntities.Add(stage5Icon);

            #endregion

            #region Dojo Stage Icon Setup

            //Load the Dojo stage icon for the Stage select screen.
            stage6Icon = Game.Content.Load<SequenceEntity>(STAGE6_ICON_SEQUENCE_ASSET);
            if (GameData.SaveData.ExtraStage2Status == SaveData.STAGE_LOCKED)
                stage6Icon.ChangeSequence(STAGE_ICON_SEQUENCE_LOCKED_KEY);
            else if (GameData.SaveData.ExtraStage2Status == SaveData.STAGE_UNLOCK)
            {
                stage6Icon.ChangeSequence(STAGE_ICON_SEQUENCE_UNLOCK_KEY);
                unlockFlag = true;
            }
            else
                stage6Icon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(stage6Icon);

            #endregion

            #region Castle Stage Icon Setup

            //Load the Castle stage icon for the Stage select screen.
            stage7Icon = Game.Content.Load<SequenceEntity>(STAGE7_ICON_SEQUENCE_ASSET);
            if (GameData.SaveData.ExtraStage3Status == SaveData.STAGE_LOCKED)
                stage7Icon.ChangeSequence(STAGE_ICON_SEQUENCE_LOCKED_KEY);
            else if (GameData.SaveData.ExtraStage3Status == SaveData.STAGE_UNLOCK)
            {
                stage7Icon.ChangeSequence(STAGE_ICON_SEQUENCE_UNLOCK_KEY);
                unlockFlag = true;
            }
            else
                stage7Icon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(stage7Icon);

            #endregion

            #region Circus Stage Icon Setup

            //Load the Circus stage icon for the Stage select screen.
            stage8Icon = Game.Content.Load<SequenceEntity>(STAGE8_ICON_SEQUENCE_ASSET);
            if (GameData.SaveData.ExtraStage4Status == SaveData.STAGE_LOCKED)
                stage8Icon.ChangeSequence(STAGE_ICON_SEQUENCE_LOCKED_KEY);
            else if (GameData.SaveData.ExtraStage4Status == SaveData.STAGE_UNLOCK)
            {
                stage8Icon.ChangeSequence(STAGE_ICON_SEQUENCE_UNLOCK_KEY);
                unlockFlag = true;
            }
            else
                stage8Icon.ChangeSequence(STAGE_ICON_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(stage8Icon);

            #endregion

            #region Stage Name Bar Setup

            //Load the Stage name bar for the Stage select screen.
            stageNameBar = Game.Content.Load<SequenceEntity>(STAGE_NAME_BAR_SEQUENCE_ASSET);
            stageNameBar.ChangeSequence(STAGE_NAME_BAR_SEQUENCE_IDLE_KEY);

            //Load the Stage name label text field wrapper.
            stageNameLabelText = new TextBarSequenceWrapper(stageNameBar, Font, "Egypt");
            // Adding the wrapper to ScreenTextBars lets the base manager draw and update it. Only
            // the wrapper is registered, not stageNameBar itself, unlike the icons.
            ScreenTextBars.Add(stageNameLabelText);

            #endregion

            #region Selection bracket setup

            Rectangle selectionBounds = new Rectangle();
            // The selection brackets start on the Egypt icon. Their bounds come from the target
            // position and texture size of the first block in the first sequence chain, so that
            // block must describe where the icon rests on screen. The icon asset also needs at
            // least one chain with at least one block, or ElementAt throws.
            selectionBounds.X = (int)stage1Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
            selectionBounds.Y = (int)stage1Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
            selectionBounds.Width = stage1Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
            selectionBounds.Height = stage1Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

            // AddSelectionBrackets creates the brackets once here. Later moves use
            // UpdateSelectionBrackets to reposition them.
            AddSelectionBrackets(selectionBounds);

            #endregion
        }

        /// <summary>
        /// Updates the status of the <StageSelectScreenManager> object with the incoming stage selection.
        /// </summary>
        /// <param name="selection">The <SelectionType> representation of the currently selected stage icon for the Stage select screen.</param>
        public void UpdateSelection(SelectionType selection)
        {
            // A SelectionType with no matching branch changes neither the brackets nor the label.
            if (selection == SelectionType.Random)
            {
                Rectangle selectionBounds = new Rectangle();
                // Each branch frames the chosen icon in the same way, using the first block of its
                // first sequence chain. Which chain counts as first follows the dictionary's
                // enumeration order, not the Idle, Locked or Unlock key that is playing at the
                // time.
                selectionBounds.X = (int)randomStageIcon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)randomStageIcon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = randomStageIcon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = randomStageIcon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

                // The brackets move before the label text changes. The two steps do not depend on
                // each other.
                UpdateSelectionBrackets(selectionBounds);
                // The random pick has no lock state and always shows a fixed name.
                stageNameLabelText.ChangeText("Random");
            }
            else if (selection == SelectionType.Stage1)
            {
                Rectangle selectionBounds = new Rectangle();
                selectionBounds.X = (int)stage1Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)stage1Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = stage1Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = stage1Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

                UpdateSelectionBrackets(selectionBounds);
                stageNameLabelText.ChangeText("Egypt");
            }
            else if (selection == SelectionType.Stage2)
            {
                Rectangle selectionBounds = new Rectangle();
                selectionBounds.X = (int)stage2Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)stage2Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = stage2Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = stage2Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

                UpdateSelectionBrackets(selectionBounds);
                stageNameLabelText.ChangeText("Forest");
            }
            else if (selection == SelectionType.Stage3)
            {
                Rectangle selectionBounds = new Rectangle();
                selectionBounds.X = (int)stage3Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)stage3Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = stage3Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = stage3Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

                UpdateSelectionBrackets(selectionBounds);
                stageNameLabelText.ChangeText("Space");
            }
            else if (selection == SelectionType.Stage4)
            {
                Rectangle selectionBounds = new Rectangle();
                selectionBounds.X = (int)stage4Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)stage4Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = stage4Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = stage4Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

                UpdateSelectionBrackets(selectionBounds);
                stageNameLabelText.ChangeText("Beach");
            }
            else if (selection == SelectionType.Stage5)
            {
                Rectangle selectionBounds = new Rectangle();
                selectionBounds.X = (int)stage5Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)stage5Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = stage5Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = stage5Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;                

                // The brackets move to a locked icon as well. Locking changes only the label text,
                // not whether the icon can be framed.
                UpdateSelectionBrackets(selectionBounds);

                // Only status 0 counts as locked here, so a status of 1, shown with the unlock
                // animation in LoadContent, already displays the stage name.
                if (GameData.SaveData.ExtraStage1Status == SaveData.STAGE_LOCKED)
                {
                    // While ExtraStage1Status is 0, this shows 1 minus GamesPlayed; with 0 games
                    // played the label reads "Complete 1 More Game(s) To Unlock!". The value is
                    // not clamped, so if GamesPlayed already passed 1 while the status is still 0,
                    // the label shows zero or a negative count.
                    int gameCount = SaveData.EXTRA_STAGE_1_UNLOCK - GameData.SaveData.GamesPlayed;
                    stageNameLabelText.ChangeText(UNLOCK_BEGIN_TEXT + gameCount + UNLOCK_END_TEXT);
                }
                else
                {
                    stageNameLabelText.ChangeText("Winter");
                }
            }
            else if (selection == SelectionType.Stage6)
            {
                Rectangle selectionBounds = new Rectangle();
                selectionBounds.X = (int)stage6Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)stage6Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = stage6Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = stage6Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

                UpdateSelectionBrackets(selectionBounds);

                if (GameData.SaveData.ExtraStage2Status == SaveData.STAGE_LOCKED)
                {
                    // The Dojo threshold is 5 games; with 2 games played the label reads "Complete
                    // 3 More Game(s) To Unlock!". The count comes only from GamesPlayed, while the
                    // choice between this text and the stage name depends only on
                    // ExtraStage2Status, so the two values must be kept in step for the text to
                    // make sense.
                    int gameCount = SaveData.EXTRA_STAGE_2_UNLOCK - GameData.SaveData.GamesPlayed;
                    stageNameLabelText.ChangeText(UNLOCK_BEGIN_TEXT + gameCount + UNLOCK_END_TEXT);
                }
                else
                {
                    stageNameLabelText.ChangeText("Dojo");
                }
            }
            else if (selection == SelectionType.Stage7)
            {
                Rectangle selectionBounds = new Rectangle();
                selectionBounds.X = (int)stage7Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)stage7Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = stage7Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = stage7Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

                UpdateSelectionBrackets(selectionBounds);

                if (GameData.SaveData.ExtraStage3Status == SaveData.STAGE_LOCKED)
                {
                    // The Castle threshold is 10 games; with 4 games played this gives 6. The
                    // number is not clamped at zero.
                    int gameCount = SaveData.EXTRA_STAGE_3_UNLOCK - GameData.SaveData.GamesPlayed;
                    stageNameLabelText.ChangeText(UNLOCK_BEGIN_TEXT + gameCount + UNLOCK_END_TEXT);
                }
                else
                {
                    stageNameLabelText.ChangeText("Castle");
                }
            }
            else if (selection == SelectionType.Stage8)
            {
                Rectangle selectionBounds = new Rectangle();
                selectionBounds.X = (int)stage8Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X;
                selectionBounds.Y = (int)stage8Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y;
                selectionBounds.Width = stage8Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width;
                selectionBounds.Height = stage8Icon.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height;

                UpdateSelectionBrackets(selectionBounds);

                if (GameData.SaveData.ExtraStage4Status == SaveData.STAGE_LOCKED)
                {
                    // The Circus threshold is 25 games; with 24 games played the label reads
                    // "Complete 1 More Game(s) To Unlock!".
                    int gameCount = SaveData.EXTRA_STAGE_4_UNLOCK - GameData.SaveData.GamesPlayed;
                    stageNameLabelText.ChangeText(UNLOCK_BEGIN_TEXT + gameCount + UNLOCK_END_TEXT);
                }
                else
                {
                    stageNameLabelText.ChangeText("Circus");
                }
            }
        }
    }
}
