// Stand-in for the Xbox 360 avatar system of Microsoft.Xna.Framework.GamerServices: avatar
// descriptions, animations and the avatar renderer. There is no avatar service or renderer on
// this platform, so descriptions are random tokens and the renderer draws nothing.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The animations the game plays.
    /// </summary>
    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand2,
        Stand5,
        Stand7,
        Wave,
        Celebrate,
        MaleCry
    }

    /// <summary>
    /// A facial expression; the stand-in has only the neutral one.
    /// </summary>
    public struct AvatarExpression
    {
    }

    /// <summary>
    /// What an avatar looks like. Two descriptions are equal when they describe the same avatar.
    /// </summary>
    public class AvatarDescription
    {
        private static Random random = new Random();
        private readonly int look;

        private AvatarDescription(int look)
        {
            this.look = look;
        }

        public bool IsValid
        {
            get { return true; }
        }

        public static AvatarDescription CreateRandom()
        {
            lock (random)
            {
                return new AvatarDescription(random.Next());
            }
        }

        /// <summary>
        /// Fetches a gamer's avatar; the stand-in gives each gamertag its own avatar at once.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            return StandInResult.Complete(new AvatarDescription(gamer.Gamertag.GetHashCode()), callback, state);
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return (AvatarDescription)((StandInResult)result).Value;
        }

        public override bool Equals(object obj)
        {
            AvatarDescription other = obj as AvatarDescription;
            return other != null && other.look == look;
        }

        public override int GetHashCode()
        {
            return look;
        }
    }

    /// <summary>
    /// Poses an avatar over time.
    /// </summary>
    public class AvatarAnimation
    {
        private static readonly Matrix[] bones = new Matrix[0];

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        public IList<Matrix> BoneTransforms
        {
            get { return bones; }
        }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        /// <summary>
        /// There are no bones to pose, so time moves nothing.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }
    }

    /// <summary>
    /// Draws an avatar; there is no avatar renderer on this platform, so it draws nothing.
    /// </summary>
    public class AvatarRenderer
    {
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public AvatarRenderer(AvatarDescription description)
        {
        }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    /// <summary>
    /// A finished asynchronous call that carries its value.
    /// </summary>
    internal class StandInResult : IAsyncResult
    {
        private readonly ManualResetEvent waitHandle = new ManualResetEvent(true);

        private StandInResult(object state, object value)
        {
            AsyncState = state;
            Value = value;
        }

        /// <summary>
        /// The call finishes at once with its value, and the callback, if any, runs before it
        /// returns.
        /// </summary>
        public static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            StandInResult result = new StandInResult(state, value);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public object Value { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle
        {
            get { return waitHandle; }
        }
        public bool CompletedSynchronously
        {
            get { return true; }
        }
        public bool IsCompleted
        {
            get { return true; }
        }
    }
}
