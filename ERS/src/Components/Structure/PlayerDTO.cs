using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace ERS.Components.Structure
{
    /// <summary>
    /// Data Transfer Object of player info.
    /// </summary>
    public class PlayerDTO
    {
        /// <summary>
        /// Default seat names. The constructor, Reset and ResetGamerTag all pick one of these by
        /// the player index.
        /// </summary>
        private const string DEFAULT_NAME_1 = "Player 1";
        private const string DEFAULT_NAME_2 = "Player 2";
        private const string DEFAULT_NAME_3 = "Player 3";
        private const string DEFAULT_NAME_4 = "Player 4";
        /// <summary>
        /// Set only by the constructor and never exposed for writing, so a DTO stays tied to one
        /// seat for its lifetime.
        /// </summary>
        private PlayerIndex player;
        /// <summary>
        /// Every seat starts as computer-controlled. Reset puts this value back.
        /// </summary>
        private ControlType controller = ControlType.Computer;
        /// <summary>
        /// Whether a player or the computer controls this seat.
        /// </summary>
        public ControlType Controller
        {
            get { return this.controller; }
            set { this.controller = value; }
        }
        private string gamertag = string.Empty;
        /// <summary>
        /// Gamertag, or the default seat name.
        /// </summary>
        public string Gamertag
        {
            get { return this.gamertag; }
            set { this.gamertag = value; }
        }
        private AvatarDescription avatarDescription;
        /// <summary>
        /// Avatar description.
        /// </summary>
        public AvatarDescription AvatarDescription
        {
            get { return this.avatarDescription; }
            set { this.avatarDescription = value; }
        }
        private bool refreshAvatar = true;
        /// <summary>
        /// Indicates avatar status needs to be refreshed.
        /// </summary>
        public bool RefreshAvatar
        {
            get { return this.refreshAvatar; }
            set { this.refreshAvatar = value; }
        }
        private bool winner = false;
        /// <summary>
        /// Set to true when the player is a winner.
        /// </summary>
        public bool Winner
        {
            get { return this.winner; }
            set { this.winner = value; }
        }
        private int time = 0;
        /// <summary>
        /// The time value.
        /// </summary>
        public int Time
        {
            get { return this.time; }
            set { this.time = value; }
        }
        private int winStreak = 0;
        /// <summary>
        /// The win-streak count.
        /// </summary>
        public int WinStreak
        {
            get { return this.winStreak; }
            set { this.winStreak = value; }
        }
        private bool signedIn = false;
        /// <summary>
        /// True when signed-in otherwise false.
        /// </summary>
        public bool SignedIn
        {
            get { return this.signedIn; }
            set { signedIn = value; }
        }
        /// <summary>
        /// Player enumeration tied to this DTO.
        /// </summary>
        public PlayerIndex Player
        {
            get { return this.player; }
        }
        /// <summary>
        ///  STANDARD CONSTRUCTOR.
        /// </summary>
        /// <param name="player">The player.</param>
        public PlayerDTO(PlayerIndex player)
        {
            this.player = player;
            // Only indexes One to Four get a default name. Any other index leaves gamertag at its
            // initial value.
            if (player == PlayerIndex.One)
            {
                gamertag = DEFAULT_NAME_1;
            }
            else if (player == PlayerIndex.Two)
            {
                gamertag = DEFAULT_NAME_2;
            }
            else if (player == PlayerIndex.Three)
            {
                gamertag = DEFAULT_NAME_3;
            }
            else if (player == PlayerIndex.Four)
            {
                gamertag = DEFAULT_NAME_4;
            }
        }
        /// <summary>
        /// Resets the player info to its defaults.
        /// </summary>
        public void Reset()
        {
            // Puts every field back to its constructor default except player and
            // avatarDescription. The avatar description is kept, but refreshAvatar is set again so
            // it gets reloaded.
            controller = ControlType.Computer;
            if (player == PlayerIndex.One)
            {
                gamertag = DEFAULT_NAME_1;
            }
            else if (player == PlayerIndex.Two)
            {
                gamertag = DEFAULT_NAME_2;
            }
            else if (player == PlayerIndex.Three)
            {
                gamertag = DEFAULT_NAME_3;
            }
            else if (player == PlayerIndex.Four)
            {
                gamertag = DEFAULT_NAME_4;
            }
            winner = false;
            time = 0;
            winStreak = 0;
            // Back to true, matching the initial value, so the avatar is refreshed again after a
            // reset.
            refreshAvatar = true;
            signedIn = false;
        }
        /// <summary>
        /// Reset the gamertag to the default.
        /// </summary>
        public void ResetGamerTag()
        {
            // Changes only the name. The controller, win state, time, streak and sign-in flag are
            // left as they are.
            if (player == PlayerIndex.One)
            {
                gamertag = DEFAULT_NAME_1;
            }
            else if (player == PlayerIndex.Two)
            {
                gamertag = DEFAULT_NAME_2;
            }
            else if (player == PlayerIndex.Three)
            {
                gamertag = DEFAULT_NAME_3;
            }
            else if (player == PlayerIndex.Four)
            {
                gamertag = DEFAULT_NAME_4;
            }
        }
    }
}
