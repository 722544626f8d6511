/*
 * Holds the values kept between sessions: music and effect volumes, difficulty, games played, a
 * status for each of four extra stages, and two three-entry leaderboards for time and win streak.
 * It is a plain holder with get and set properties and no logic of its own, and the constructor
 * supplies the default values. Leaderboard scores are kept as strings, so any numeric use needs
 * them parsed.
 */
namespace ERS
{
    public class SaveData
    {
        public const string SAVE_FILE_NAME = "ERS System File";

        /// <summary>
        /// Each extra stage status field holds one of these three values and starts at
        /// STAGE_LOCKED.
        /// </summary>
        public const int STAGE_LOCKED = 0;
        public const int STAGE_UNLOCK = 1;
        public const int STAGE_UNLOCKED = 2;

        /// <summary>
        /// Each value is the number of games played needed before the matching extra stage
        /// becomes available.
        /// </summary>
        public const int EXTRA_STAGE_1_UNLOCK = 1;  //  1 Game
        public const int EXTRA_STAGE_2_UNLOCK = 5;  //  5 Games
        public const int EXTRA_STAGE_3_UNLOCK = 10;  // 10 Games
        public const int EXTRA_STAGE_4_UNLOCK = 25;  // 25 Games

        /// <summary>
        /// Both volumes default to 9 in the constructor; no range is enforced here.
        /// </summary>
        private int bgmVolume;
        private int sfxVolume;

        /// <summary>
        /// GameplayScreen passes GameData.SaveData.Difficulty to its VIManager; the default is 1.
        /// </summary>
        private int difficulty;

        /// <summary>
        /// Against the thresholds above, a count of 5 meets those for extra stages 1 and 2 but not
        /// 3 or 4.
        /// </summary>
        private int gamesPlayed;
        private int extraStage1Status = STAGE_LOCKED;
        private int extraStage2Status = STAGE_LOCKED;
        private int extraStage3Status = STAGE_LOCKED;
        private int extraStage4Status = STAGE_LOCKED;

        /// <summary>
        /// Tags 1 to 3 pair by number with TimeScore1 to 3; tag and score are separate fields, so
        /// changing a slot means setting both.
        /// </summary>
        private string timeGamerTag1 = string.Empty;
        private string timeGamerTag2 = string.Empty;
        private string timeGamerTag3 = string.Empty;

        /// <summary>
        /// Stored as strings, so ordering these by value needs them parsed to numbers first.
        /// </summary>
        private string timeScore1 = string.Empty;
        private string timeScore2 = string.Empty;
        private string timeScore3 = string.Empty;

        private string winStreakGamerTag1 = string.Empty;
        private string winStreakGamerTag2 = string.Empty;
        private string winStreakGamerTag3 = string.Empty;

        private string winStreakScore1 = string.Empty;
        private string winStreakScore2 = string.Empty;
        private string winStreakScore3 = string.Empty;

        #region Properties

        public int BgmVolume { get { return bgmVolume; } set { bgmVolume = value; } }
        public int SfxVolume { get { return sfxVolume; } set { sfxVolume = value; } }

        public int Difficulty { get { return difficulty; } set { difficulty = value; } }

        public int GamesPlayed { get { return gamesPlayed; } set { gamesPlayed = value; } }
        public int ExtraStage1Status { get { return extraStage1Status; } set { extraStage1Status = value; } }
        public int ExtraStage2Status { get { return extraStage2Status; } set { extraStage2Status = value; } }
        public int ExtraStage3Status { get { return extraStage3Status; } set { extraStage3Status = value; } }
        public int ExtraStage4Status { get { return extraStage4Status; } set { extraStage4Status = value; } }

        public string TimeGamerTag1 { get { return timeGamerTag1; } set { timeGamerTag1 = value; } }
        public string TimeGamerTag2 { get { return timeGamerTag2; } set { timeGamerTag2 = value; } }
        public string TimeGamerTag3 { get { return timeGamerTag3; } set { timeGamerTag3 = value; } }
        public string TimeScore1 { get { return timeScore1; } set { timeScore1 = value; } }
        public string TimeScore2 { get { return timeScore2; } set { timeScore2 = value; } }
        public string TimeScore3 { get { return timeScore3; } set { timeScore3 = value; } }
        public string WinStreakGamerTag1 { get { return winStreakGamerTag1; } set { winStreakGamerTag1 = value; } }
        public string WinStreakGamerTag2 { get { return winStreakGamerTag2; } set { winStreakGamerTag2 = value; } }
        public string WinStreakGamerTag3 { get { return winStreakGamerTag3; } set { winStreakGamerTag3 = value; } }
        public string WinStreakScore1 { get { return winStreakScore1; } set { winStreakScore1 = value; } }
        public string WinStreakScore2 { get { return winStreakScore2; } set { winStreakScore2 = value; } }
        public string WinStreakScore3 { get { return winStreakScore3; } set { winStreakScore3 = value; } }

        #endregion

        #region Constructor

        /// <summary>
        /// Defaults: volumes 9, difficulty 1, no games played, every extra stage locked, and both
        /// tables filled with three entries.
        /// </summary>
        public SaveData()
        {
            bgmVolume = 9;
            sfxVolume = 9;

            difficulty = 1;

            gamesPlayed = 0;
            extraStage1Status = SaveData.STAGE_LOCKED;
            extraStage2Status = SaveData.STAGE_LOCKED;
            extraStage3Status = SaveData.STAGE_LOCKED;
            extraStage4Status = SaveData.STAGE_LOCKED;

            timeGamerTag1 = "Sam Rivers";
            timeGamerTag2 = "Alex Rivers";
            timeGamerTag3 = "Morgan Lee";

            // Time defaults rise from slot 1 to 3 while streak defaults fall, so slot 1 holds the
            // smallest time and the largest streak.
            timeScore1 = "300";
            timeScore2 = "600";
            timeScore3 = "999";

            winStreakGamerTag1 = "Sam Rivers";
            winStreakGamerTag2 = "Alex Rivers";
            winStreakGamerTag3 = "Morgan Lee";

            winStreakScore1 = "3";
            winStreakScore2 = "2";
            winStreakScore3 = "1";
        }

        #endregion
    }
}
