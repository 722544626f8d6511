/*
 * Builds the labels and Yes/No selection brackets for the storage screen, in a load or a save
 * variant chosen at construction. The constructor sets base-class flags and the header asset.
 * LoadContent loads the label sequences into SequenceEntities, works out one rectangle per option
 * from its label and places the brackets on Yes. The owning screen then calls UpdateSelection as
 * the cursor moves and ShowDeviceFull to toggle the device-full message. Both use fields set in
 * LoadContent, so they must come after it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using ObneRa;

using ERS.Particle;

using ERS.Components;
using ERS.Components.Entity;
using Microsoft.Xna.Framework.Storage;

namespace ERS.Components.Screens.Storage {
    /// <summary>
    /// Relies on ScreenComponentManager for SequenceEntities, AddSelectionBrackets and
    /// UpdateSelectionBrackets.
    /// </summary>
    public class StorageScreenManager : ScreenComponentManager {

        private const string CREATE_LOAD_LABEL_SEQUENCE_ASSET = "Sequences/Storage/CreateLoadLabel";
        private const string SAVE_LABEL_SEQUENCE_ASSET = "Sequences/Storage/SaveLabel";
        private const string YES_LABEL_SEQUENCE_ASSET = "Sequences/Storage/YesLabel";
        private const string NO_LABEL_SEQUENCE_ASSET = "Sequences/Storage/NoLabel";
        private const string DEVICE_FULL_LABEL_SEQUENCE_ASSET = "Sequences/Storage/DeviceFullLabel";

        /// <summary>
        /// Sequence key started on the action, Yes and No labels; ShowDeviceFull also switches to
        /// it to show the device-full label.
        /// </summary>
        private const string STATIC_SEQUENCE_IDLE_KEY = "Idle";

        private const string HEADER_LABEL_SEQUENCE_ASSET = "Sequences/Storage/HeaderLabel";

        /// <summary>
        /// Any value other than Save gets the create/load label.
        /// </summary>
        private StorageScreenType storageType = StorageScreenType.Load;

        private SequenceEntity actionLabel;
        private SequenceEntity yesLabel;
        private SequenceEntity noLabel;
        private SequenceEntity deviceFullLabel;
        
        private Rectangle yesSelectionRectangle;
        private Rectangle noSelectionRectangle;

        /// <summary>
        /// Initializes a new StorageScreenManager.
        /// </summary>
        /// <param name="game">The game's core tools.</param>
        /// <param name="content">The game's asset loader.</param>
        /// <param name="sb">The game's SpriteBatch for drawing.</param>
        /// <param name="backgroundAsset">The screen's background.</param>
        /// <param name="storageType">Whether this is a loading or saving screen</param>
        public StorageScreenManager(Game game, ContentManager content, SpriteBatch sb, string backgroundAsset, StorageScreenType storageType)
            : base(game, content, sb, backgroundAsset, ParticleType.None) {

            HieroglyphicsFlag = true;
            ButtonGuide = ButtonGuideType.Ok;

            HeaderAsset = HEADER_LABEL_SEQUENCE_ASSET;
            this.storageType = storageType;
        }

        protected override void LoadContent() {
            base.LoadContent();

            // Only the action label depends on storageType; the other three labels load the same
            // way in both variants.
            if (storageType == StorageScreenType.Save) {
                actionLabel = Game.Content.Load<SequenceEntity>(SAVE_LABEL_SEQUENCE_ASSET);
                actionLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
                SequenceEntities.Add(actionLabel);
            }

            else {
                actionLabel = Game.Content.Load<SequenceEntity>(CREATE_LOAD_LABEL_SEQUENCE_ASSET);
                actionLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
                SequenceEntities.Add(actionLabel);
            }

            // Added without calling ChangeSequence, unlike the other labels; it is switched later
            // through ShowDeviceFull.
            deviceFullLabel = Game.Content.Load<SequenceEntity>(DEVICE_FULL_LABEL_SEQUENCE_ASSET);
            SequenceEntities.Add(deviceFullLabel);

            yesLabel = Game.Content.Load<SequenceEntity>(YES_LABEL_SEQUENCE_ASSET);
            yesLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(yesLabel);

            noLabel = Game.Content.Load<SequenceEntity>(NO_LABEL_SEQUENCE_ASSET);
            noLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(noLabel);

            //Selection rectangles width and height are based on the width of the textures making up the labels.
            yesSelectionRectangle = new Rectangle((int)yesLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                                                  (int)yesLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                                                      yesLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                                                      yesLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);
            // Built like yesSelectionRectangle from the first block of the first chain in the
            // label's sequence dictionary, with the position cast to int. Example: a block at
            // (412.7, 300.2) with a 96 by 40 texture gives Rectangle(412, 300, 96, 40).
            noSelectionRectangle = new Rectangle((int)noLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                                                        (int)noLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                                                            noLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                                                            noLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);

            // The brackets start around Yes, so the owning screen's selection must also start on
            // Yes for the two to match.
            AddSelectionBrackets(yesSelectionRectangle);
        }

        /// <summary>
        /// Updates the selection brackets based on input from the user.
        /// </summary>
        /// <param name="selection">Yes or No</param>
        public void UpdateSelection(SelectionType selection) {
            // Any value other than Yes or No leaves the brackets where they are.
            if (selection == SelectionType.Yes) {
                UpdateSelectionBrackets(yesSelectionRectangle);
            }
            else if (selection == SelectionType.No) {
                UpdateSelectionBrackets(noSelectionRectangle);
            }
        }

        /// <summary>
        /// True restarts the Idle sequence so the label shows; false switches the label to a
        /// different sequence key.
        /// </summary>
        public void ShowDeviceFull(bool full) {
            if (full) {
                deviceFullLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            }
            else {
                deviceFullLabel.ChangeSequence(String.Empty);
            }
        }
    }
}
