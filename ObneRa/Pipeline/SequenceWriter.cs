#region Using Statements
using System.Collections.Generic;

using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
#endregion

namespace ObneRa {
    /// <summary>
    /// Writes a SequenceEntity to .xnb in exactly the layout SequenceReader reads.
    /// </summary>
    [ContentTypeWriter]
    public class SequenceWriter : ContentTypeWriter<SequenceEntity> {
        #region Methods
        /// <summary>
        /// Writes the chain count, then each key and its chain.
        /// </summary>
        /// <param name="output">The output.</param>
        /// <param name="value">The value.</param>
        protected override void Write(ContentWriter output, SequenceEntity value) {
            output.Write(value.SequenceChainDictionary.Count);
            foreach (KeyValuePair<string, SequenceChain> pair in value.SequenceChainDictionary) {
                output.Write(pair.Key);
                output.Write(pair.Value.Looping);
                output.Write(pair.Value.Reverse);
                output.Write(pair.Value.SequenceBlocks.Count);
                foreach (SequenceBlock block in pair.Value.SequenceBlocks) {
                    WriteSequenceBlock(output, block);
                }
            }
        }
        /// <summary>
        /// Writes one block, field by field in the reader's order.
        /// </summary>
        /// <param name="output">The output.</param>
        /// <param name="block">The block.</param>
        static void WriteSequenceBlock(ContentWriter output, SequenceBlock block) {
            output.Write(block.TextureAsset ?? string.Empty);
            output.Write(block.TextureRectangle.X);
            output.Write(block.TextureRectangle.Y);
            output.Write(block.TextureRectangle.Width);
            output.Write(block.TextureRectangle.Height);
            output.Write(block.TargetTime);
            output.Write(block.InterpolationType);
            output.Write(block.BasePosition);
            output.Write(block.TargetPosition);
            output.Write(block.BaseOrigin);
            output.Write(block.TargetOrigin);
            output.Write(block.BaseRotation);
            output.Write(block.TargetRotation);
            output.Write(block.BaseScale);
            output.Write(block.TargetScale);
            // Color is written as four bytes: r, g, b, a.
            output.Write(block.BaseColor);
            output.Write(block.TargetColor);
            output.Write(block.FlipH);
            output.Write(block.FlipV);
            output.Write(block.Depth);
        }
        /// <summary>
        /// Gets the assembly qualified name of the runtime reader.
        /// </summary>
        /// <param name="targetPlatform">The target platform.</param>
        /// <returns></returns>
        public override string GetRuntimeReader(TargetPlatform targetPlatform) {
            return "ObneRa.SequenceReader, ObneRa";
        }
        #endregion
    }
}
