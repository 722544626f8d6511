/*
 * Tracks the four local player slots, each a PlayerDTO created in Initialize, together with a list
 * of active indexes. While SessionOpen is true, Update checks that every signed-in slot's gamertag
 * is still among the signed-in gamers and raises CloseSession if one has gone. It also picks up
 * new sign-ins for Player-controlled slots and fetches their avatars, blocking until each one
 * arrives. UpdateAllPlayerInfo and UpdatePlayerInfo refresh each slot's controller, gamertag and
 * avatar on demand. Reset clears the close flag and every player, and GameWinner returns the
 * flagged winner or a placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

using ERS.Components.Structure;

namespace ERS.Components
{
    public class SessionComponent : GameComponent
    {
        #region Components
        /// <summary>
        /// Filled with four entries in Initialize; indexing it before then throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<PlayerIndex, PlayerDTO> players = new Dictionary<PlayerIndex, PlayerDTO>();

        public Dictionary<PlayerIndex, PlayerDTO> Players { get { return players; } }
        #endregion

        #region Session-Specific
        private bool sessionOpen = false;
        /// <summary>
        /// Set to true only in Update and cleared only in Reset; it has no public setter.
        /// </summary>
        private bool closeSession = false;

        public bool SessionOpen { get { return sessionOpen; } set { sessionOpen = value; } }
        public bool CloseSession { get { return closeSession; } }
        #endregion

        #region Active Indexes
        private bool activeIndexSet = false;
        /// <summary>
        /// Null until Initialize runs; UpdatePlayerInfo adds to it, and the setter can replace it.
        /// </summary>
        private List<PlayerIndex> activeIndexes;

        public bool ActiveIndexSet { get { return activeIndexSet; } set { activeIndexSet = value; } }
        public List<PlayerIndex> ActiveIndexes { get { return activeIndexes; } set { activeIndexes = value; } }
        #endregion

        #region Initialization
        public SessionComponent(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            // Relies on PlayerIndex One through Four being consecutive enum values. A second call
            // to Initialize would throw from Dictionary.Add on a duplicate key.
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                this.Players.Add(playerIndex, new PlayerDTO(playerIndex));
            }

            this.activeIndexes = new List<PlayerIndex>();

            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            #region Session-Open Player Confirmation
            if (sessionOpen)
            {
                for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                {
                    if (Players[playerIndex].SignedIn)
                    {
                        // Assumed signed out until a signed-in gamer with the same gamertag turns
                        // up. The match is by gamertag, not by index, so with no gamers signed in,
                        // every signed-in slot counts as signed out.
                        bool signedOut = true;
                        for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                        {
                            if (Gamer.SignedInGamers[i].Gamertag.Equals(Players[playerIndex].Gamertag))
                                signedOut = false;
                        }

                        if (signedOut) // Player has signed out, so we need to close out the session
                        {
                            // The flag stays set even if the gamer signs back in, until Reset
                            // clears it.
                            this.closeSession = true;
                        }

                    }
                    else
                    {
                        for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                        {
                            // Only Player-controlled slots pick up new sign-ins; Computer slots
                            // are skipped.
                            if (this.Players[playerIndex].Controller == ControlType.Player)
                            {
                                
                                if (Gamer.SignedInGamers[i].PlayerIndex == playerIndex)
                                {
                                    // Reads the gamer through the collection's PlayerIndex
                                    // indexer, which gives the same gamer that the check above
                                    // matched.
                                    this.Players[playerIndex].Gamertag = Gamer.SignedInGamers[playerIndex].Gamertag;

                                    // Get Avatar
                                    IAsyncResult result = AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[playerIndex], null, null); 

                                    // Blocks the update until the avatar description arrives, so
                                    // the frame stalls for the length of the fetch.
                                    result.AsyncWaitHandle.WaitOne();
                                    this.Players[playerIndex].AvatarDescription = AvatarDescription.EndGetFromGamer(result);
                                    result.AsyncWaitHandle.Close();

                                    // An invalid description is replaced with a random avatar, so
                                    // the slot always ends up with one.
                                    if (!this.Players[playerIndex].AvatarDescription.IsValid)
                                    {
                                        this.Players[playerIndex].AvatarDescription = AvatarDescription.CreateRandom();
                                    }

                                    this.Players[playerIndex].SignedIn = true;
                                    // Cleared so that UpdatePlayerInfo does not later swap this
                                    // avatar for a random one.
                                    this.Players[playerIndex].RefreshAvatar = false;

                                    // Update the avatar information in the avatar component
                                    GameData.Avatar.UpdatePlayerAvatarInfo(playerIndex);

                                }
                            }
                        }
                    }
                }
            }
            #endregion

            base.Update(gameTime);
        }

        public void UpdateAllPlayerInfo()
        {
            // Computer slots are refreshed as non-players, and every other controller type as a
            // player, so all four slots are visited.
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                if (this.Players[playerIndex].Controller == ControlType.Computer)
                {
                    UpdatePlayerInfo(playerIndex, false);
                }
                else
                {
                    UpdatePlayerInfo(playerIndex, true);
                }
            }
        }

        /// <summary>
        /// With player true, the index is added to ActiveIndexes once (Contains prevents
        /// duplicates), the slot is marked as Player, and the gamertag and avatar are loaded if a
        /// gamer is signed in at that index. With player false, only a flagged avatar refresh
        /// happens; the index is not removed from ActiveIndexes and Controller is left as it is.
        /// </summary>
        public void UpdatePlayerInfo(PlayerIndex playerIndex, bool player)
        {
            if (player)
            {
                if (!ActiveIndexes.Contains(playerIndex))
                {
                    ActiveIndexes.Add(playerIndex);
                }

                Players[playerIndex].Controller = ControlType.Player;

                for (int i = 0; i < Gamer.SignedInGamers.Count; i++ )
                {
                    if (Gamer.SignedInGamers[i].PlayerIndex == playerIndex)
                    {
                        Players[playerIndex].Gamertag = Gamer.SignedInGamers[playerIndex].Gamertag;

                        // Get Avatar
                        IAsyncResult result = AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[playerIndex], null, null);

                        result.AsyncWaitHandle.WaitOne();
                        Players[playerIndex].AvatarDescription = AvatarDescription.EndGetFromGamer(result);
                        result.AsyncWaitHandle.Close();

                        if (!Players[playerIndex].AvatarDescription.IsValid)
                        {
                            Players[playerIndex].AvatarDescription = AvatarDescription.CreateRandom();
                        }

                        Players[playerIndex].SignedIn = true;
                    }
                }
                // When no gamer matched and SignedIn was not already set, the gamertag is reset. A
                // random avatar is assigned only if RefreshAvatar is set, and the flag is then
                // cleared so the avatar stays until it is flagged again.
                if (!Players[playerIndex].SignedIn)
                {
                    Players[playerIndex].ResetGamerTag();
                    if (Players[playerIndex].RefreshAvatar)
                    {
                        Players[playerIndex].AvatarDescription = AvatarDescription.CreateRandom();
                        Players[playerIndex].RefreshAvatar = false;
                    }
                }
            }
            else
            {
                if (Players[playerIndex].RefreshAvatar)
                {
                    Players[playerIndex].AvatarDescription = AvatarDescription.CreateRandom();
                    Players[playerIndex].RefreshAvatar = false;
                }
            }
        }
        #endregion

        #region Reset
        /// <summary>
        /// Leaves sessionOpen and activeIndexes untouched.
        /// </summary>
        public void Reset()
        {
            this.closeSession = false;

            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                this.Players[playerIndex].Reset();
            }
        }
        #endregion

        #region Winner Info
        public PlayerDTO GameWinner()
        {
            PlayerDTO winner = null;
            // The last flagged slot wins: if Two and Four are both marked Winner, Four is
            // returned.
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                if (this.Players[playerIndex].Winner)
                {
                    winner = this.Players[playerIndex];
                }
            }

            // With no winner found, a placeholder on index Two with an empty gamertag and zero
            // streak and time is returned, so callers never get null.
            if (winner == null) // Could not find a winner.
            {
                winner = new PlayerDTO(PlayerIndex.Two);
                winner.Gamertag = string.Empty;
                winner.WinStreak = 0;
                winner.Time = 0;
            }


            return winner;
        }
        #endregion
    }
}
