// Stand-in for Microsoft.Xna.Framework.GamerServices, which exists only on the Xbox 360: sign-in
// and the marketplace Guide. Nobody is signed in and the game answers as a trial (unpaid) copy;
// only a test's own call signs a gamer in or changes the trial answer.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The component that ran the gamer services each frame; here there is nothing to run.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    /// <summary>
    /// A gamer known by a gamertag.
    /// </summary>
    public class Gamer
    {
        private static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        /// <summary>
        /// The gamers signed in on this machine; empty unless a test signs one in.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; private set; }

        public Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }
    }

    /// <summary>
    /// A gamer signed in on one pad.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; private set; }

        public SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
        }
    }

    /// <summary>
    /// The signed-in gamers, by position or by the pad they are signed in on.
    /// </summary>
    public class SignedInGamerCollection : List<SignedInGamer>
    {
        /// <summary>
        /// The gamer signed in on the pad, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return Find(gamer => gamer.PlayerIndex == index); }
        }
    }

    /// <summary>
    /// The system's overlay and marketplace state.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// No system overlay is ever shown.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// The game is a trial until bought, and there is no marketplace to buy it from.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;
    }
}
