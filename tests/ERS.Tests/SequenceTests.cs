/*
 * Builds blocks, chains and entities by hand and steps them with GameTime values whose elapsed
 * part is the frame length. Blocks interpolate between base and target over TargetTime, clamp at
 * the target, and can be reset or reversed. Chains start at index -1, step through their blocks,
 * loop or play backwards, and report Done. Entities update only the chain named by their active
 * key and reset the chain they leave.
 */
using System;
using Microsoft.Xna.Framework;
using ObneRa;
using Xunit;

namespace ERS.Tests
{
    /// <summary>
    /// The timing rules of ObneRa's blocks, chains and entities that every screen waits on.
    /// </summary>
    public class SequenceTests
    {
        /// <summary>
        /// Total time stays at zero, and only the elapsed time carries the frame length.
        /// </summary>
        static GameTime Frame(int milliseconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }

        static SequenceBlock Block(float targetTime, float baseX, float targetX)
        {
            SequenceBlock block = new SequenceBlock();
            block.TargetTime = targetTime;
            block.BasePosition = new Vector2(baseX, 0);
            block.TargetPosition = new Vector2(targetX, 0);
            return block;
        }

        static SequenceChain Chain(params SequenceBlock[] blocks)
        {
            SequenceChain chain = new SequenceChain();
            chain.SequenceBlocks.AddRange(blocks);
            return chain;
        }

        [Fact]
        public void ZeroTimeBlockIsDoneOnFirstUpdateAndStaysDoneOnItsTargetAfterReset()
        {
            // A TargetTime of zero must finish on the first update at the target rather than part
            // way between the ends, and it must do so again after Reset.
            SequenceBlock block = Block(0, 10, 50);
            block.Update(Frame(1));
            Assert.True(block.Done);
            Assert.Equal(new Vector2(50, 0), block.InterpolatedPosition);

            block.Reset();
            block.Update(Frame(1));
            Assert.True(block.Done);
            Assert.Equal(new Vector2(50, 0), block.InterpolatedPosition);
        }

        [Fact]
        public void TimedBlockClampsAtTargetAndResetRestartsIt()
        {
            SequenceBlock block = Block(500, 100, 200);
            // 200 of 500 ms is 40 percent of the way from 100 to 200, giving x = 140.
            block.Update(Frame(200));
            Assert.False(block.Done);
            Assert.Equal(new Vector2(140, 0), block.InterpolatedPosition);
            // The three frames total 600 ms, but ElapsedTime clamps at the 500 ms target and the
            // position clamps at the target end.
            block.Update(Frame(200));
            block.Update(Frame(200));
            Assert.True(block.Done);
            Assert.Equal(500, block.ElapsedTime);
            Assert.Equal(new Vector2(200, 0), block.InterpolatedPosition);

            block.Reset();
            Assert.False(block.Done);
            Assert.Equal(0, block.ElapsedTime);
        }

        [Fact]
        public void ArcInterpolationRisesAboveBothEndsInEitherDirection()
        {
            SequenceBlock right = Block(100, 0, 100);
            right.InterpolationType = SequenceBlock.ARC_INTERPOLATION;
            // Halfway through, x is at the midpoint 50 and y is -50, which lies above both ends at
            // y 0 in screen coordinates; the left-going block below must reach the same point.
            right.Update(Frame(50));
            Assert.Equal(new Vector2(50, -50), right.InterpolatedPosition);

            SequenceBlock left = Block(100, 100, 0);
            left.InterpolationType = SequenceBlock.ARC_INTERPOLATION;
            left.Update(Frame(50));
            Assert.Equal(new Vector2(50, -50), left.InterpolatedPosition);
        }

        [Fact]
        public void ReverseSwapsBaseAndTarget()
        {
            SequenceBlock block = Block(100, 10, 90);
            block.BaseScale = new Vector2(1, 1);
            block.TargetScale = new Vector2(2, 2);
            block.BaseRotation = 0;
            block.TargetRotation = 90;
            // Position, scale and rotation all swap their base and target values.
            block.Reverse();
            Assert.Equal(new Vector2(90, 0), block.BasePosition);
            Assert.Equal(new Vector2(10, 0), block.TargetPosition);
            Assert.Equal(new Vector2(2, 2), block.BaseScale);
            Assert.Equal(90, block.BaseRotation);
            Assert.Equal(0, block.TargetRotation);
        }

        [Fact]
        public void ChainMovesOnOnlyWhenTheBlockIsDoneThenEnds()
        {
            // Each block lasts 100 ms. The first two 60 ms frames finish the first block but leave
            // the index at 0, and the third frame moves it to 1. The 100 ms frame then finishes
            // the second block, yet Done turns true only on the next update, with the index left
            // on the last block.
            SequenceChain chain = Chain(Block(100, 0, 10), Block(100, 10, 20));
            chain.Update(Frame(60));
            Assert.Equal(0, chain.CurrentSequenceIndex);
            chain.Update(Frame(60));
            Assert.Equal(0, chain.CurrentSequenceIndex);
            chain.Update(Frame(60));
            Assert.Equal(1, chain.CurrentSequenceIndex);
            chain.Update(Frame(100));
            Assert.False(chain.Done);
            chain.Update(Frame(1));
            Assert.True(chain.Done);
            Assert.Equal(1, chain.CurrentSequenceIndex);
        }

        [Fact]
        public void LoopingChainRestartsFromItsFirstBlock()
        {
            // The first two frames finish both blocks. The 30 ms frame then wraps to index 0 and
            // replays the first block from its start: 30 percent of 0 to 10 gives x = 3.
            SequenceChain chain = Chain(Block(100, 0, 10), Block(100, 10, 20));
            chain.Looping = true;
            chain.Update(Frame(100));
            chain.Update(Frame(100));
            chain.Update(Frame(30));
            Assert.Equal(0, chain.CurrentSequenceIndex);
            Assert.False(chain.Done);
            Assert.Equal(new Vector2(3, 0), chain.SequenceBlocks[0].InterpolatedPosition);
        }

        [Fact]
        public void ReverseChainPlaysBackwards()
        {
            SequenceBlock first = Block(100, 0, 10);
            SequenceBlock second = Block(100, 10, 20);
            SequenceChain chain = Chain(first, second);
            // Reverse reorders the list itself, so SequenceBlocks[0] holds the block added second.
            // x = 15 is the midpoint of 10 and 20 whichever way that block's ends run.
            chain.Reverse = true;
            chain.Update(Frame(100));
            chain.Update(Frame(100));
            chain.Update(Frame(50));
            Assert.False(chain.Done);
            Assert.Same(second, chain.SequenceBlocks[0]);
            Assert.Equal(new Vector2(15, 0), second.InterpolatedPosition);
        }

        [Fact]
        public void EmptyChainIsDoneOnItsFirstUpdateEvenWhenLooping()
        {
            // A chain with no blocks is done at once, and Looping does not clear Done on later
            // updates.
            SequenceChain chain = new SequenceChain();
            chain.Update(Frame(16));
            Assert.True(chain.Done);

            SequenceChain looping = new SequenceChain();
            looping.Looping = true;
            looping.Update(Frame(16));
            looping.Update(Frame(16));
            Assert.True(looping.Done);
        }

        [Fact]
        public void EntityUpdatesOnlyItsActiveChainAndResetsTheChainItLeaves()
        {
            SequenceEntity entity = new SequenceEntity();
            SequenceChain idle = Chain(Block(100, 0, 10));
            SequenceChain move = Chain(Block(100, 0, 10));
            entity.SequenceChainDictionary.Add("Idle", idle);
            entity.SequenceChainDictionary.Add("Move", move);

            // With no active key an update touches no chain, and a chain not yet updated stays at
            // index -1.
            entity.Update(Frame(50));
            Assert.Null(entity.GetActiveSequence());
            Assert.Equal(-1, idle.CurrentSequenceIndex);

            entity.ChangeSequence("Idle");
            entity.Update(Frame(50));
            Assert.Equal(0, idle.CurrentSequenceIndex);
            Assert.Equal(-1, move.CurrentSequenceIndex);

            // Switching keys resets the chain being left, putting its index back to -1 and its
            // block's time back to 0.
            entity.ChangeSequence("Move");
            Assert.Equal(-1, idle.CurrentSequenceIndex);
            Assert.Equal(0, idle.SequenceBlocks[0].ElapsedTime);
            Assert.Same(move, entity.GetActiveSequence());

            entity.Update(Frame(50));
            // Reset clears the active key to an empty string and also resets the chain that was
            // active.
            entity.Reset();
            Assert.Equal(string.Empty, entity.ActiveSequenceKey);
            Assert.Equal(-1, move.CurrentSequenceIndex);
        }
    }
}
