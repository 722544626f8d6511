using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ObneRa {
    /// <summary>
    /// This class will be instantiated by the XNA Framework Content 
    /// Pipeline to read the specified data type from binary .xnb format.
    /// 
    /// Unlike the other Content Pipeline support classes, this should
    /// be a part of your main game project, and not the Content Pipeline Extension Library project.
    /// </summary>
    public class SequenceReader : ContentTypeReader<SequenceEntity> {

        /// <summary>
        /// Reads the new SequenceEntity String from the reader.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="existingInstance">The existing instance.</param>
        /// <returns></returns>
        protected override SequenceEntity Read(ContentReader input, SequenceEntity existingInstance) {
            // Layout: an int chain count, then for each chain a string key and its data. A
            // repeated key makes Add throw.
            SequenceEntity entity = new SequenceEntity();

            int count = input.ReadInt32();

            Dictionary<string, SequenceChain> dictionary = entity.SequenceChainDictionary;

            for (int i = 0; i < count; i++) {
                string key = input.ReadString();
                dictionary.Add(key, ReadSequenceChain(input));
            }

            return entity;
        }
        /// <summary>
        /// Reads the sequence block.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        static SequenceBlock ReadSequenceBlock(ContentReader input) {
            SequenceBlock block = new SequenceBlock();

            block.TextureAsset = input.ReadString();

            // Rectangle as four ints: x, y, width, height.
            int xRect = input.ReadInt32();
            int yRect = input.ReadInt32();
            int wRect = input.ReadInt32();
            int hRect = input.ReadInt32();

            block.TextureRectangle = new Rectangle(xRect, yRect, wRect, hRect);

            block.TargetTime = input.ReadSingle();
            block.InterpolationType = input.ReadInt32();

            block.BasePosition = input.ReadVector2();
            block.TargetPosition = input.ReadVector2();

            block.BaseOrigin = input.ReadVector2();
            block.TargetOrigin = input.ReadVector2();

            block.BaseRotation = input.ReadSingle();
            block.TargetRotation = input.ReadSingle();

            block.BaseScale = input.ReadVector2();
            block.TargetScale = input.ReadVector2();

            //Base color read
            byte r = input.ReadByte();
            byte g = input.ReadByte();
            byte b = input.ReadByte();
            byte a = input.ReadByte();
            block.BaseColor = new Color(r, g, b, a);

            //Target color read
            r = input.ReadByte();
            g = input.ReadByte();
            b = input.ReadByte();
            a = input.ReadByte();
            block.TargetColor = new Color(r, g, b, a);

            block.FlipH = input.ReadBoolean();
            block.FlipV = input.ReadBoolean();

            block.Depth = input.ReadSingle();

            // The texture loads while reading, so every block is ready to draw when the entity is
            // returned.
            block.Init(input.ContentManager);

            return block;
        }
        /// <summary>
        /// Reads the sequence chain.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        static SequenceChain ReadSequenceChain(ContentReader input) {
            SequenceChain chain = new SequenceChain();

            // The order of reads must match the writer exactly: flags, block count, then the
            // blocks.
            chain.Looping = input.ReadBoolean();
            chain.Reverse = input.ReadBoolean();

            int count = input.ReadInt32();
            List<SequenceBlock> list = chain.SequenceBlocks;
            for (int i = 0; i < count; i++)
                list.Add(ReadSequenceBlock(input));

            return chain;
        }
    }
}
