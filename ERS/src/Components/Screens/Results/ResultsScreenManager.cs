/*
 * Builds the end-of-game results screen on top of ScreenComponentManager. LoadContent loads each
 * sequence asset and sets its starting sequence. It registers most of them in SequenceEntities,
 * but wraps the three value fields in text bars filled from the session's game winner. The
 * constructor's record flags decide whether the time and win-streak labels play their Record or
 * Normal sequence. The Yes and No labels also yield rectangles that UpdateSelection moves the
 * selection brackets between, and loading ends by switching the shared avatar to the winner's
 * celebration.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ObneRa;
using ERS.Components.Entity;


namespace ERS.Components.Screens.Results
{
    public class ResultsScreenManager : ScreenComponentManager
    {
        private const string WINNER_NAME_SEQUENCE_ASSET = "Sequences/Results/WinnerName";
        private const string WINNER_BOX_SEQUENCE_ASSET = "Sequences/Results/WinnerBox";
        private const string TIME_LABEL_SEQUENCE_ASSET = "Sequences/Results/TimeLabel";
        private const string TIME_SCORE_SEQUENCE_ASSET = "Sequences/Results/TimeScore";
        private const string WIN_STREAK_LABEL_SEQUENCE_ASSET = "Sequences/Results/WinStreakLabel";
        private const string WIN_STREAK_SCORE_SEQUENCE_ASSET = "Sequences/Results/WinStreakScore";
        private const string REMATCH_LABEL_SEQUENCE_ASSET = "Sequences/Results/RematchLabel";
        private const string YES_LABEL_SEQUENCE_ASSET = "Sequences/Results/YesLabel";
        private const string NO_LABEL_SEQUENCE_ASSET = "Sequences/Results/NoLabel";

        /// <summary>
        /// Keys passed to ChangeSequence: static pieces use Idle, and only the two score labels
        /// switch between Record and Normal.
        /// </summary>
        private const string STATIC_SEQUENCE_IDLE_KEY = "Idle";
        private const string SCORE_SEQUENCE_NORMAL_KEY = "Normal";
        private const string SCORE_SEQUENCE_RECORD_KEY = "Record";

        private const string HEADER_LABEL_SEQUENCE_ASSET = "Sequences/Results/HeaderLabel";
        private const string NOBODY_TEXT = "Nobody";

        private SequenceEntity winnerName;
        private SequenceEntity winnerBox;
        private SequenceEntity timeLabel;
        private SequenceEntity timeScore;
        private SequenceEntity winStreakLabel;
        private SequenceEntity winStreakScore;
        private SequenceEntity rematchLabel;
        private SequenceEntity yesLabel;
        private SequenceEntity noLabel;

        private TextBarSequenceWrapper winnerNameText;
        private TextBarSequenceWrapper timeScoreText;
        private TextBarSequenceWrapper winStreakScoreText;

        /// <summary>
        /// Set once by the constructor and read only in LoadContent, so changing them after loading
        /// leaves the labels as they are.
        /// </summary>
        private bool recordTime = false;
        private bool recordWinStreak = false;

        /// <summary>
        /// Bracket areas for the Yes and No choices; they are empty rectangles until LoadContent
        /// fills them.
        /// </summary>
        private Rectangle yesSelectionRectangle;
        private Rectangle noSelectionRectangle;

        /// <summary>
        /// A true recordTime or recordWinStreak makes that label play its Record sequence instead
        /// of Normal; the particle type given to the base is always Explosion.
        /// </summary>
        public ResultsScreenManager(Game game, ContentManager content, SpriteBatch sb, String backgroundAsset,
                                    bool recordTime, bool recordWinStreak)
            : base(game, content, sb, backgroundAsset, ParticleType.Explosion)
        {
            HieroglyphicsFlag                   = true;
            this.ButtonGuide               = ButtonGuideType.Ok;
            this.HeaderAsset               = HEADER_LABEL_SEQUENCE_ASSET;
            this.recordTime                = recordTime;
            this.recordWinStreak           = recordWinStreak;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            // Player/Nobody Name
            winnerName      = Game.Content.Load<SequenceEntity>(WINNER_NAME_SEQUENCE_ASSET);
            winnerName.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            
            // The name entity is registered only through this wrapper, in ScreenTextBars rather
            // than SequenceEntities.
            winnerNameText  = new TextBarSequenceWrapper(winnerName, this.Font, GameData.Session.GameWinner().Gamertag);
            this.ScreenTextBars.Add(winnerNameText);
            

            winnerBox = Game.Content.Load<SequenceEntity>(WINNER_BOX_SEQUENCE_ASSET);
            winnerBox.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(winnerBox);

            // Time
            timeLabel       = Game.Content.Load<SequenceEntity>(TIME_LABEL_SEQUENCE_ASSET);
            // Only the label varies with the flag; the score value below always uses Idle.
            if (recordTime)
            {
                timeLabel.ChangeSequence(SCORE_SEQUENCE_RECORD_KEY);
            }
            else
            {
                timeLabel.ChangeSequence(SCORE_SEQUENCE_NORMAL_KEY);
            }
            this.SequenceEntities.Add(timeLabel);

       
            timeScore       = Game.Content.Load<SequenceEntity>(TIME_SCORE_SEQUENCE_ASSET);
            timeScore.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);

            // FormatTime turns the winner's Time into minutes and seconds, e.g. 125 becomes 2m 5s.
            timeScoreText   = new TextBarSequenceWrapper(timeScore, this.Font, FormatTime(GameData.Session.GameWinner().Time.ToString()));
            this.ScreenTextBars.Add(timeScoreText);

            
            // Win Streak
            winStreakLabel  = Game.Content.Load<SequenceEntity>(WIN_STREAK_LABEL_SEQUENCE_ASSET);
            if (recordWinStreak)
            {
                winStreakLabel.ChangeSequence(SCORE_SEQUENCE_RECORD_KEY);
            }
            else
            {
                winStreakLabel.ChangeSequence(SCORE_SEQUENCE_NORMAL_KEY);
            }
            this.SequenceEntities.Add(winStreakLabel);

            winStreakScore  = Game.Content.Load<SequenceEntity>(WIN_STREAK_SCORE_SEQUENCE_ASSET);
            winStreakScore.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);

            winStreakScoreText = new TextBarSequenceWrapper(winStreakScore, this.Font, GameData.Session.GameWinner().WinStreak.ToString());
            this.ScreenTextBars.Add(winStreakScoreText);

            // Rematch
            rematchLabel    = Game.Content.Load<SequenceEntity>(REMATCH_LABEL_SEQUENCE_ASSET);
            rematchLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(rematchLabel);

            // Yes or No
            yesLabel        = Game.Content.Load<SequenceEntity>(YES_LABEL_SEQUENCE_ASSET);
            yesLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(yesLabel);

            noLabel         = Game.Content.Load<SequenceEntity>(NO_LABEL_SEQUENCE_ASSET);
            noLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(noLabel);


            // Position comes from the first block of the first chain enumerated from the label's
            // SequenceChainDictionary, and size from that block's texture rectangle. Without a
            // chain holding a block, ElementAt throws ArgumentOutOfRangeException, and the
            // position is truncated to int, so 412.7 becomes 412.
            yesSelectionRectangle = new Rectangle((int)yesLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                                                  (int)yesLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                                                  yesLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                                                  yesLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);

            noSelectionRectangle  = new Rectangle((int)noLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.X,
                                                  (int)noLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TargetPosition.Y,
                                                  noLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Width,
                                                  noLabel.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).TextureRectangle.Height);

            // The brackets start around Yes, which stays the marked choice until UpdateSelection
            // moves them.
            this.AddSelectionBrackets(yesSelectionRectangle);

            // The avatar's info is refreshed for the winner's player before that player is shown,
            // and only then is the celebrate animation applied.
            GameData.Avatar.Active = true;
            GameData.Avatar.UpdateScreenType(Avatar.ScreenType.Results);
            GameData.Avatar.UpdatePlayerAvatarInfo(GameData.Session.GameWinner().Player);
            GameData.Avatar.ShowAvatar(GameData.Session.GameWinner().Player);
            GameData.Avatar.UseCelebrateAnimation(GameData.Session.GameWinner().Player);
        }

        /// <summary>
        /// Any SelectionType other than Yes or No leaves the brackets where they are; this needs
        /// LoadContent to have built the rectangles first.
        /// </summary>
        public void UpdateSelection(SelectionType selection)
        {
            if (selection == SelectionType.Yes)
            {
                this.UpdateSelectionBrackets(yesSelectionRectangle);
            }
            else if (selection == SelectionType.No)
            {
                this.UpdateSelectionBrackets(noSelectionRectangle);
            }
        }

        private string FormatTime(string time)
        {
            // Integer division and remainder split whole seconds, so 3725 gives 62m 5s, because
            // minutes are never folded into hours; the text must parse as an Int32.
            int upTime          = Int32.Parse(time);
            int min             = upTime / 60;
            int sec             = upTime % 60;

            return min.ToString() + "m " + sec.ToString() + "s";
        }
    }
}
