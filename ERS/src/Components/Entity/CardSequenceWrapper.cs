/*
 * Pairs a card's suit and value with the SequenceEntity that animates it, and pushes draw depth
 * and position shift down into that entity's sequence blocks. Depth goes to the blocks of every
 * chain. Shift goes only to the blocks of the sequence active at call time, so blocks of any other
 * chain keep whatever shift they last had.
 */
#region Using Statements
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using ObneRa;

using ERS.Components.Screens.Gameplay;
#endregion

namespace ERS.Components.Entity
{
    public class CardSequenceWrapper
    {
        #region Fields
        // Card
        private CardSuitType suitType;
        private CardValueType valueType;
        private SequenceEntity animation;
        #endregion

        #region Properties
        // Card
        public CardSuitType Suit
        {
            get { return suitType; }
            set { suitType = value; }
        }
        public CardValueType Value
        {
            get { return valueType; }
            set { valueType = value; }
        }
        public SequenceEntity Animation
        {
            get { return animation; }
            set { animation = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The animation is stored as given; UpdateDepth and UpdateShift both dereference it, so it
        /// must be non-null before either is called.
        /// </summary>
        public CardSequenceWrapper(CardSuitType suit,
                                    CardValueType value,
                                    SequenceEntity animation)
        {
            suitType = suit;
            valueType = value;
            this.animation = animation;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Updates all sprite depth related to card.
        /// </summary>
        /// <param name="depth"> Depth to be applied. </param>
        public void UpdateDepth(float depth)
        {
            // Every chain in the dictionary is covered, not only the active one, so the card keeps
            // the same depth whichever sequence becomes active later.
            foreach (KeyValuePair<string, SequenceChain> kvp in 
                            animation.SequenceChainDictionary)
            {
                for (int i = 0; i < kvp.Value.SequenceBlocks.Count; i++)
                {
                    kvp.Value.SequenceBlocks[i].Depth = depth;
                }
            }
        }


        /// <summary>
        /// Updates all sprite shift related to card.
        /// </summary>
        /// <param name="shift"> Shift to be applied. </param>
        public void UpdateShift(Vector2 shift)
        {
            // GetActiveSequence is called again on each pass, for the bound and for the
            // assignment, and only that chain's blocks receive the shift.
            for (int j = 0; j < animation.GetActiveSequence().SequenceBlocks.Count;
                                    j++)
            {
                animation.GetActiveSequence().SequenceBlocks[j].ShiftPosition =
                                        shift;
            }
        }
        #endregion
    }
}
