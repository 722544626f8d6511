/*
 * Holds a set of named chains and forwards Update and Draw to the one chosen by ActiveSequenceKey.
 * An empty key means nothing is active. ChangeSequence rewinds the chain being left before
 * switching, so any chain that was left starts from its beginning the next time it is chosen.
 */
#region Using Statements
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace ObneRa {
    public class SequenceEntity {
        #region Fields
        private Dictionary<string, SequenceChain> sequenceChainDictionary = new Dictionary<string, SequenceChain>();

        /// <summary>
        /// Empty means no active chain. A non-empty key that is not in the dictionary makes Update,
        /// Draw and GetActiveSequence throw KeyNotFoundException from the indexer.
        /// </summary>
        private string activeSequenceKey = string.Empty;
        #endregion

        #region Properties
        public Dictionary<string, SequenceChain> SequenceChainDictionary {
            get { return sequenceChainDictionary; }
            set { sequenceChainDictionary = value; }
        }
        [ContentSerializerIgnore]
        public string ActiveSequenceKey {
            get { return activeSequenceKey; }
            set { activeSequenceKey = value; }
        }
        #endregion

        #region Methods
        public void Init(ContentManager content) {
            #region Sanity Checks
            if (SequenceChainDictionary.Count > 0) {
                foreach (KeyValuePair<string, SequenceChain> pair in SequenceChainDictionary) {
                    pair.Value.Init(content);
                }
            }
            #endregion
        }
        /// <summary>
        /// Updates the sequence effect.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime) {
            if (!string.IsNullOrEmpty(ActiveSequenceKey)) {
                SequenceChainDictionary[ActiveSequenceKey].Update(gameTime);
            }
        }
        /// <summary>
        /// Sets the sequence to active.
        /// </summary>
        /// <param name="sequenceKey">The sequence key.</param>
        public void ChangeSequence(string sequenceKey) {
            // Only the outgoing chain is reset; the incoming one plays from whatever state it is
            // in. Passing the current key therefore restarts that chain.
            if (!string.IsNullOrEmpty(ActiveSequenceKey)) {
                SequenceChainDictionary[ActiveSequenceKey].Reset();
            }
            ActiveSequenceKey = sequenceKey;
        }
        /// <summary>
        /// Gets the active sequence.
        /// </summary>
        /// <returns></returns>
        public SequenceChain GetActiveSequence() {
            // Returns null when no chain is active rather than looking up the empty key.
            if (!string.IsNullOrEmpty(ActiveSequenceKey)) {
                return SequenceChainDictionary[ActiveSequenceKey];
            }
            return null;
        }
        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset() {
            // Clears the key first, so nothing is active until ChangeSequence is called again, and
            // then rewinds every chain.
            ActiveSequenceKey = string.Empty;
            foreach (KeyValuePair<string, SequenceChain> pair in SequenceChainDictionary) {
                pair.Value.Reset();
            }
        }
        /// <summary>
        /// Draws the specified batch.
        /// </summary>
        /// <param name="batch">The batch.</param>
        public void Draw(SpriteBatch batch) {
            if (!string.IsNullOrEmpty(ActiveSequenceKey)) {
                SequenceChainDictionary[ActiveSequenceKey].Draw(batch);
            }
        }
        #endregion
    }
}
