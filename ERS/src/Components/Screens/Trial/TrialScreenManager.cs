/*
 * Sets up the trial screen on top of ScreenComponentManager. The constructor passes the
 * background, no particles, the Ok button guide and a header sequence to the base. LoadContent
 * then adds two message labels and an Ok label, each in its Idle sequence, and asks the base for
 * selection brackets around the Ok label.
 */
#region Using Statements
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ERS.Components.Entity;
using ObneRa;
using ERS.Components.Screens.Title;
#endregion

namespace ERS.Components.Screens.Trial
{
    public class TrialScreenManager : ScreenComponentManager
    {
        #region Constants

        private const string MESSAGE_PART1_LABEL_SEQUENCE_ASSET = "Sequences/Trial/MessagePart1Label";
        private const string MESSAGE_PART2_LABEL_SEQUENCE_ASSET = "Sequences/Trial/MessagePart2Label";
        private const string OK_LABEL_SEQUENCE_ASSET = "Sequences/Trial/OkLabel";
        private const string STATIC_SEQUENCE_IDLE_KEY = "Idle";
        private const string HEADER_LABEL_SEQUENCE_ASSET = "Sequences/Trial/HeaderLabel";

        #endregion
        #region Fields

        private SequenceEntity messagePart1Label;
        private SequenceEntity messagePart2Label;
        private SequenceEntity okLabel;
        private Rectangle okSelectionRectangle;

        #endregion

        public TrialScreenManager(Game game, ContentManager content, SpriteBatch sb, string backgroundAsset) :
            base(game, content, sb, backgroundAsset, ParticleType.None)
        {
            // These base settings are assigned in the constructor, so they are already set when
            // base.LoadContent runs.
            this.HieroglyphicsFlag = true;
            this.ButtonGuide = ButtonGuideType.Ok;
            this.HeaderAsset = HEADER_LABEL_SEQUENCE_ASSET;
        }
        protected override void LoadContent()
        {
            base.LoadContent();

            // Each label is switched to Idle before it joins SequenceEntities, so it starts in
            // that sequence rather than whatever the asset leaves current.
            messagePart1Label = Game.Content.Load<SequenceEntity>(MESSAGE_PART1_LABEL_SEQUENCE_ASSET);
            messagePart1Label.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(messagePart1Label);

            messagePart2Label = Game.Content.Load<SequenceEntity>(MESSAGE_PART2_LABEL_SEQUENCE_ASSET);
            messagePart2Label.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(messagePart2Label);

            okLabel = Game.Content.Load<SequenceEntity>(OK_LABEL_SEQUENCE_ASSET);
            okLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(okLabel);

            //Initialize the select brackets for the ok label
            okSelectionRectangle = new Rectangle(
                (int)okLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                (int)okLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                okLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                okLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);
            // The rectangle built above takes its position from the first block of the Ok label's
            // first sequence chain and its size from that block's texture rectangle. For example,
            // a block targeted at (600, 500) with a 120 by 40 texture gives Rectangle(600, 500,
            // 120, 40). ElementAt(0) throws if the asset has no chain or the chain has no block.
            AddSelectionBrackets(okSelectionRectangle);
        }
    }
}
