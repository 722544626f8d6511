/*
 * Plays a list of blocks one after another, handing Update and Draw to the block at
 * CurrentSequenceIndex. When the last block finishes, the chain restarts every block (Looping),
 * flips the whole list and plays it back (Reverse), or marks itself Done. Looping is checked
 * first, so it wins when both flags are set. Reset rewinds the blocks and returns the chain to its
 * not-started state.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace ObneRa {
    public class SequenceChain {
        #region Fields and Enum
        private bool looping = false;
        private bool reverse = false;

        private List<SequenceBlock> sequenceBlocks = new List<SequenceBlock>();

        /// <summary>
        /// -1 means no block has started yet. Update moves it to 0 on the first call, and Draw
        /// draws nothing until then.
        /// </summary>
        private int currentSequenceIndex = -1;
        private bool done = false;
        #endregion


        #region Properties

        public bool Looping {
            get { return looping; }
            set { looping = value; }
        }
        public bool Reverse {
            get { return reverse; }
            set { reverse = value; }
        }

        public List<SequenceBlock> SequenceBlocks {
            get { return sequenceBlocks; }
            set { sequenceBlocks = value; }
        }
        [ContentSerializerIgnore]
        public int CurrentSequenceIndex {
            get { return currentSequenceIndex; }
            set { currentSequenceIndex = value; }
        }

        [ContentSerializerIgnore]
        public bool Done {
            get { return done; }
            set { done = value; }
        }
        #endregion

        #region Methods
        public void Init(ContentManager content) {
            foreach (SequenceBlock block in SequenceBlocks) {
                block.Init(content);
            }
        }

        /// <summary>
        /// Updates the sequence chain.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime) {
            if (Done) {
                return;
            }
            // An empty chain has nothing to play, looping or not, so it is done at once.
            if (SequenceBlocks.Count == 0) {
                Done = true;
                return;
            }
            // A finished block is only replaced on the next Update. The next block then gets its
            // first Update in that same call, so no frame is spent idle.
            if ((CurrentSequenceIndex == -1) || SequenceBlocks[CurrentSequenceIndex].Done) {
                // With one or more blocks, index -1 never equals Count - 1, so the first call
                // always takes the increment branch to 0.
                if (CurrentSequenceIndex == SequenceBlocks.Count - 1) {
                    if (Looping) {
                        foreach (SequenceBlock block in SequenceBlocks) {
                            block.Reset();
                        }
                        CurrentSequenceIndex = 0;
                    }
                    else if (Reverse) {
                        // Each block swaps its endpoints and rewinds, then the list order is
                        // reversed so the last block plays first. Because the Reverse flag stays
                        // set, the chain keeps going back and forth and never becomes Done.
                        foreach (SequenceBlock block in SequenceBlocks) {
                            block.Reverse();
                            block.Reset();
                        }
                        //List.Reverse
                        SequenceBlocks.Reverse();
                        CurrentSequenceIndex = 0;
                    }
                    else {
                        Done = true;
                        return;
                    }
                }
                else {
                    CurrentSequenceIndex++;
                }
            }
            // Runs after any advance or restart, so the block chosen above is updated in the same
            // call.
            SequenceBlocks[CurrentSequenceIndex].Update(gameTime);
        }
        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset() {
            // Block endpoints and list order are not restored here, so a chain that has reversed
            // an odd number of times stays reversed after Reset.
            foreach (SequenceBlock block in SequenceBlocks) {
                block.Reset();
            }
            CurrentSequenceIndex = -1;
            Done = false;
        }
        /// <summary>
        /// Draws the Sequence Chain.
        /// </summary>
        /// <param name="batch">The batch.</param>
        public void Draw(SpriteBatch batch) {
            // After the chain is Done the index stays on the last block, which therefore keeps
            // being drawn in its final pose.
            if (CurrentSequenceIndex == -1) {
                return;
            }
            SequenceBlocks[CurrentSequenceIndex].Draw(batch);
        }
        #endregion
    }
}
