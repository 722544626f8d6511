/*
 * Shows the records screen: the three best completion times and the three best win streaks, each
 * row built from a label entity plus gamer-tag and score bars whose text comes from
 * GameData.SaveData. The constructor copies the twelve saved strings into fields. LoadContent then
 * loads one SequenceEntity per asset and puts it in its idle sequence. Each entity is either
 * registered as a plain label in SequenceEntities or wrapped with its text in a
 * TextBarSequenceWrapper added to ScreenTextBars. Update runs a small idle animation: after a
 * random delay one of four rats plays a fall sequence, and the delay restarts only once that
 * sequence reports Done.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using ObneRa;

using ERS.Components.Entity;
using ERS.Components.Input;

namespace ERS.Components.Screens.Records {
	/// <summary>
	/// Screen manager for the records screen; this class only fills the base-class collections and
	/// drives the rat animation timer.
	/// </summary>
	public class RecordsScreenManager : ScreenComponentManager {
		
		/// <summary>
		/// Content paths for the label and bar sequences; every asset is loaded in LoadContent and
		/// switched to the sequence named by STATIC_SEQUENCE_IDLE_KEY.
		/// </summary>
		private const string BEST_TIMES_LABEL_SEQUENCE_ASSET = "Sequences/Records/BestTimesLabel";
		private const string TIME_FIRST_LABEL_SEQUENCE_ASSET = "Sequences/Records/TimeFirstLabel";
		private const string TIME_SECOND_LABEL_SEQUENCE_ASSET = "Sequences/Records/TimeSecondLabel";
		private const string TIME_THIRD_LABEL_SEQUENCE_ASSET = "Sequences/Records/TimeThirdLabel";
		private const string TIME_GAMER_TAG1_BAR_SEQUENCE_ASSET = "Sequences/Records/TimeGamerTag1Bar";
		private const string TIME_GAMER_TAG2_BAR_SEQUENCE_ASSET = "Sequences/Records/TimeGamerTag2Bar";
		private const string TIME_GAMER_TAG3_BAR_SEQUENCE_ASSET = "Sequences/Records/TimeGamerTag3Bar";
		private const string TIME_SCORE1_BAR_SEQUENCE_ASSET = "Sequences/Records/TimeScore1Bar";
		private const string TIME_SCORE2_BAR_SEQUENCE_ASSET = "Sequences/Records/TimeScore2Bar";
		private const string TIME_SCORE3_BAR_SEQUENCE_ASSET = "Sequences/Records/TimeScore3Bar";
		private const string BEST_WIN_STREAKS_LABEL_SEQUENCE_ASSET = "Sequences/Records/BestWinStreaksLabel";
		private const string WIN_STREAK_FIRST_LABEL_SEQUENCE_ASSET = "Sequences/Records/WinStreakFirstLabel";
		private const string WIN_STREAK_SECOND_LABEL_SEQUENCE_ASSET = "Sequences/Records/WinStreakSecondLabel";
		private const string WIN_STREAK_THIRD_LABEL_SEQUENCE_ASSET = "Sequences/Records/WinStreakThirdLabel";
		private const string WIN_STREAK_GAMER_TAG1_BAR_SEQUENCE_ASSET = "Sequences/Records/WinStreakGamerTag1Bar";
		private const string WIN_STREAK_GAMER_TAG2_BAR_SEQUENCE_ASSET = "Sequences/Records/WinStreakGamerTag2Bar";
		private const string WIN_STREAK_GAMER_TAG3_BAR_SEQUENCE_ASSET = "Sequences/Records/WinStreakGamerTag3Bar";
		private const string WIN_STREAK_SCORE1_BAR_SEQUENCE_ASSET = "Sequences/Records/WinStreakScore1Bar";
		private const string WIN_STREAK_SCORE2_BAR_SEQUENCE_ASSET = "Sequences/Records/WinStreakScore2Bar";
		private const string WIN_STREAK_SCORE3_BAR_SEQUENCE_ASSET = "Sequences/Records/WinStreakScore3Bar";
		
		/// <summary>
		/// Sequence key applied to every loaded entity right after loading, so each one starts in
		/// its idle sequence.
		/// </summary>
		private const string STATIC_SEQUENCE_IDLE_KEY = "Idle";
		private const string HEADER_LABEL_SEQUENCE_ASSET = "Sequences/Records/HeaderLabel";

		/// <summary>
		/// Bounds in milliseconds for the random wait between rat animations; Random.Next excludes
		/// the upper bound, so waits range from 2000 to 9999 ms.
		/// </summary>
		private const int ANIMATION_MIN_INTERVAL = 2000;
		private const int ANIMATION_MAX_INTERVAL = 10000;

		/// <summary>
		/// Label entities go into SequenceEntities directly; bar entities are kept here only so
		/// they can be wrapped in the matching TextBarSequenceWrapper fields below.
		/// </summary>
		private SequenceEntity bestTimesLabel;
		private SequenceEntity timeFirstLabel;
		private SequenceEntity timeSecondLabel;
		private SequenceEntity timeThirdLabel;
		private SequenceEntity timeGamerTag1Bar;
		private SequenceEntity timeGamerTag2Bar;
		private SequenceEntity timeGamerTag3Bar;
		private SequenceEntity timeScore1Bar;
		private SequenceEntity timeScore2Bar;
		private SequenceEntity timeScore3Bar;
		private SequenceEntity bestWinStreaksLabel;
		private SequenceEntity winStreakFirstLabel;
		private SequenceEntity winStreakSecondLabel;
		private SequenceEntity winStreakThirdLabel;
		private SequenceEntity winStreakGamerTag1Bar;
		private SequenceEntity winStreakGamerTag2Bar;
		private SequenceEntity winStreakGamerTag3Bar;
		private SequenceEntity winStreakScore1Bar;
		private SequenceEntity winStreakScore2Bar;
		private SequenceEntity winStreakScore3Bar;

		/// <summary>
		/// Each wrapper pairs a bar entity with its text and the base Font; these wrappers, not the
		/// bare bars, are what get registered in ScreenTextBars.
		/// </summary>
		private TextBarSequenceWrapper timeGamerTag1BarText;
		private TextBarSequenceWrapper timeGamerTag2BarText;
		private TextBarSequenceWrapper timeGamerTag3BarText;
		private TextBarSequenceWrapper timeScore1BarText;
		private TextBarSequenceWrapper timeScore2BarText;
		private TextBarSequenceWrapper timeScore3BarText;
		private TextBarSequenceWrapper winStreakGamerTag1BarText;
		private TextBarSequenceWrapper winStreakGamerTag2BarText;
		private TextBarSequenceWrapper winStreakGamerTag3BarText;
		private TextBarSequenceWrapper winStreakScore1BarText;
		private TextBarSequenceWrapper winStreakScore2BarText;
		private TextBarSequenceWrapper winStreakScore3BarText;

		/// <summary>
		/// Saved record strings copied in the constructor; time scores hold whole seconds as text
		/// and pass through FormatTime, while win-streak scores are shown exactly as stored.
		/// </summary>
		private string timeGamerTag1 = String.Empty;
		private string timeGamerTag2 = String.Empty;
		private string timeGamerTag3 = String.Empty;
		private string timeScore1 = String.Empty;
		private string timeScore2 = String.Empty;
		private string timeScore3 = String.Empty;
		private string winStreakGamerTag1 = String.Empty;
		private string winStreakGamerTag2 = String.Empty;
		private string winStreakGamerTag3 = String.Empty;
		private string winStreakScore1 = String.Empty;
		private string winStreakScore2 = String.Empty;
		private string winStreakScore3 = String.Empty;

		/// <summary>
		/// Which rat the current animation uses and whether it is still playing; Update reads both
		/// together so the Done check targets the rat that was started.
		/// </summary>
		private PlayerIndex ratIndex = PlayerIndex.One;
		private bool ratActive = false;
		
		/// <summary>
		/// Milliseconds left until the next rat animation; it counts down only while no rat is
		/// active and is first set at the end of LoadContent.
		/// </summary>
		private float animationTimer;

		public RecordsScreenManager(
			Game game,
			ContentManager content,
			SpriteBatch sb,
			string backgroundAsset
		) : base(game, content, sb, backgroundAsset, ParticleType.None) {
			// Presentation settings for the base screen: hieroglyphics and rats enabled, a Back
			// button guide, and the records header sequence.
			this.HieroglyphicsFlag = true;
			this.ButtonGuide = ButtonGuideType.Back;
			this.RatFlag = true;
			this.HeaderAsset = HEADER_LABEL_SEQUENCE_ASSET;

			// Snapshot of the saved records at construction time; records saved after this point
			// are not picked up by this instance.
			this.timeGamerTag1 = GameData.SaveData.TimeGamerTag1;
			this.timeGamerTag2 = GameData.SaveData.TimeGamerTag2;
			this.timeGamerTag3 = GameData.SaveData.TimeGamerTag3;
			this.timeScore1 = GameData.SaveData.TimeScore1;
			this.timeScore2 = GameData.SaveData.TimeScore2;
			this.timeScore3 = GameData.SaveData.TimeScore3;
			this.winStreakGamerTag1 = GameData.SaveData.WinStreakGamerTag1;
			this.winStreakGamerTag2 = GameData.SaveData.WinStreakGamerTag2;
			this.winStreakGamerTag3 = GameData.SaveData.WinStreakGamerTag3;
			this.winStreakScore1 = GameData.SaveData.WinStreakScore1;
			this.winStreakScore2 = GameData.SaveData.WinStreakScore2;
			this.winStreakScore3 = GameData.SaveData.WinStreakScore3;
		}

		protected override void LoadContent() {
			// Runs before any entity is added; Font, SequenceEntities and ScreenTextBars used
			// below are base-class members.
			base.LoadContent();

			// Each block loads one asset through Game.Content, switches it to its idle sequence
			// and registers it; labels are registered as entities, bars only through their text
			// wrappers.
			this.bestTimesLabel = Game.Content.Load<SequenceEntity>(BEST_TIMES_LABEL_SEQUENCE_ASSET);
			this.bestTimesLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			SequenceEntities.Add(bestTimesLabel);

			this.timeFirstLabel = Game.Content.Load<SequenceEntity>(TIME_FIRST_LABEL_SEQUENCE_ASSET);
			this.timeFirstLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			SequenceEntities.Add(timeFirstLabel);

			this.timeSecondLabel = Game.Content.Load<SequenceEntity>(TIME_SECOND_LABEL_SEQUENCE_ASSET);
			this.timeSecondLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			SequenceEntities.Add(timeSecondLabel);

			this.timeThirdLabel = Game.Content.Load<SequenceEntity>(TIME_THIRD_LABEL_SEQUENCE_ASSET);
			this.timeThirdLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			SequenceEntities.Add(timeThirdLabel);

			this.timeGamerTag1Bar = Game.Content.Load<SequenceEntity>(TIME_GAMER_TAG1_BAR_SEQUENCE_ASSET);
			this.timeGamerTag1Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.timeGamerTag1BarText = new TextBarSequenceWrapper(timeGamerTag1Bar, Font, timeGamerTag1);
			ScreenTextBars.Add(timeGamerTag1BarText);

			this.timeGamerTag2Bar = Game.Content.Load<SequenceEntity>(TIME_GAMER_TAG2_BAR_SEQUENCE_ASSET);
			this.timeGamerTag2Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.timeGamerTag2BarText = new TextBarSequenceWrapper(timeGamerTag2Bar, Font, timeGamerTag2);
			ScreenTextBars.Add(timeGamerTag2BarText);

			this.timeGamerTag3Bar = Game.Content.Load<SequenceEntity>(TIME_GAMER_TAG3_BAR_SEQUENCE_ASSET);
			this.timeGamerTag3Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.timeGamerTag3BarText = new TextBarSequenceWrapper(timeGamerTag3Bar, Font, timeGamerTag3);
			ScreenTextBars.Add(timeGamerTag3BarText);

			this.timeScore1Bar = Game.Content.Load<SequenceEntity>(TIME_SCORE1_BAR_SEQUENCE_ASSET);
			this.timeScore1Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			// Time scores are converted here, e.g. a saved "125" becomes "2m 5s"; a saved value
			// that is not an integer makes int.Parse throw and content loading stops.
			this.timeScore1BarText = new TextBarSequenceWrapper(timeScore1Bar, Font, FormatTime(timeScore1));
			ScreenTextBars.Add(timeScore1BarText);

			this.timeScore2Bar = Game.Content.Load<SequenceEntity>(TIME_SCORE2_BAR_SEQUENCE_ASSET);
			this.timeScore2Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.timeScore2BarText = new TextBarSequenceWrapper(timeScore2Bar, Font, FormatTime(timeScore2));
			ScreenTextBars.Add(timeScore2BarText);

			this.timeScore3Bar = Game.Content.Load<SequenceEntity>(TIME_SCORE3_BAR_SEQUENCE_ASSET);
			this.timeScore3Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.timeScore3BarText = new TextBarSequenceWrapper(timeScore3Bar, Font, FormatTime(timeScore3));
			ScreenTextBars.Add(timeScore3BarText);

			this.bestWinStreaksLabel = Game.Content.Load<SequenceEntity>(BEST_WIN_STREAKS_LABEL_SEQUENCE_ASSET);
			this.bestWinStreaksLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			SequenceEntities.Add(bestWinStreaksLabel);

			this.winStreakFirstLabel = Game.Content.Load<SequenceEntity>(WIN_STREAK_FIRST_LABEL_SEQUENCE_ASSET);
			this.winStreakFirstLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			SequenceEntities.Add(winStreakFirstLabel);

			this.winStreakSecondLabel = Game.Content.Load<SequenceEntity>(WIN_STREAK_SECOND_LABEL_SEQUENCE_ASSET);
			this.winStreakSecondLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			SequenceEntities.Add(winStreakSecondLabel);

			this.winStreakThirdLabel = Game.Content.Load<SequenceEntity>(WIN_STREAK_THIRD_LABEL_SEQUENCE_ASSET);
			this.winStreakThirdLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			SequenceEntities.Add(winStreakThirdLabel);

			this.winStreakGamerTag1Bar = Game.Content.Load<SequenceEntity>(WIN_STREAK_GAMER_TAG1_BAR_SEQUENCE_ASSET);
			this.winStreakGamerTag1Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.winStreakGamerTag1BarText = new TextBarSequenceWrapper(winStreakGamerTag1Bar, Font, winStreakGamerTag1);
			ScreenTextBars.Add(winStreakGamerTag1BarText);

			this.winStreakGamerTag2Bar = Game.Content.Load<SequenceEntity>(WIN_STREAK_GAMER_TAG2_BAR_SEQUENCE_ASSET);
			this.winStreakGamerTag2Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.winStreakGamerTag2BarText = new TextBarSequenceWrapper(winStreakGamerTag2Bar, Font, winStreakGamerTag2);
			ScreenTextBars.Add(winStreakGamerTag2BarText);

			this.winStreakGamerTag3Bar = Game.Content.Load<SequenceEntity>(WIN_STREAK_GAMER_TAG3_BAR_SEQUENCE_ASSET);
			this.winStreakGamerTag3Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.winStreakGamerTag3BarText = new TextBarSequenceWrapper(winStreakGamerTag3Bar, Font, winStreakGamerTag3);
			ScreenTextBars.Add(winStreakGamerTag3BarText);

			this.winStreakScore1Bar = Game.Content.Load<SequenceEntity>(WIN_STREAK_SCORE1_BAR_SEQUENCE_ASSET);
			this.winStreakScore1Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			// Win-streak counts are passed through unformatted, unlike the time scores above.
			this.winStreakScore1BarText = new TextBarSequenceWrapper(winStreakScore1Bar, Font, winStreakScore1);
			ScreenTextBars.Add(winStreakScore1BarText);

			this.winStreakScore2Bar = Game.Content.Load<SequenceEntity>(WIN_STREAK_SCORE2_BAR_SEQUENCE_ASSET);
			this.winStreakScore2Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.winStreakScore2BarText = new TextBarSequenceWrapper(winStreakScore2Bar, Font, winStreakScore2);
			ScreenTextBars.Add(winStreakScore2BarText);

			this.winStreakScore3Bar = Game.Content.Load<SequenceEntity>(WIN_STREAK_SCORE3_BAR_SEQUENCE_ASSET);
			this.winStreakScore3Bar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
			this.winStreakScore3BarText = new TextBarSequenceWrapper(winStreakScore3Bar, Font, winStreakScore3);
			ScreenTextBars.Add(winStreakScore3BarText);

			// First delay before any rat appears, between 2000 and 9999 ms.
			Random random = new Random();
			animationTimer = random.Next(
				ANIMATION_MIN_INTERVAL,
				ANIMATION_MAX_INTERVAL
			);
		}

		public override void Update(GameTime gameTime) {
			// Three states per frame: timer still running (count down), timer expired with no rat
			// active (start one), or rat active (wait for its sequence to finish).
			if(this.animationTimer <= 0) {
				if(!ratActive) {
					ratActive = true;

					// Seeded from the clock ticks cast to int; Next(0, 500) yields 0 to 499, so
					// 0–99 picks rat One, 100–199 Two, 200–299 Three and 300–499 Four.
					Random random = new Random((int)DateTime.Now.Ticks);
					int randValue = random.Next(0, 500);
					if(randValue < 100) {
						this.ratIndex = PlayerIndex.One;
					}
					else if(randValue < 200) {
						this.ratIndex = PlayerIndex.Two;
					}
					else if(randValue < 300) {
						this.ratIndex = PlayerIndex.Three;
					}
					else {
						this.ratIndex = PlayerIndex.Four;
					}

					// Rats is indexed by PlayerIndex; the fall key is a constant from the base
					// class.
					this.Rats[ratIndex].ChangeSequence(
						RAT_SEQUENCE_RECORDS_FALL_KEY
					);
				}
				else {
					// Polled every frame while the rat is active; the timer stays at or below zero
					// meanwhile, so this branch is re-entered until the sequence reports Done.
					if(this.Rats[ratIndex].GetActiveSequence().Done) {
						// Switches the rat to the empty sequence key, then clears ratActive and
						// restarts the delay so another rat, possibly the same one, can be chosen
						// later.
						this.Rats[ratIndex].ChangeSequence(String.Empty);
						ratActive = false;

						Random random = new Random();
						this.animationTimer = random.Next(
							ANIMATION_MIN_INTERVAL,
							ANIMATION_MAX_INTERVAL
						);
					}
				}
			}
			else {
				// Subtracts the frame's elapsed milliseconds component; the timer may go negative,
				// which the <= 0 test above still treats as expired.
				animationTimer -= gameTime.ElapsedGameTime.Milliseconds;
			}
			// Called on every path, so base updating continues during all three animation states.
			base.Update(gameTime);
		}
		
		/// <summary>
		/// Converts whole seconds stored as text into minutes and seconds: 59 gives "0m 59s", 3600
		/// gives "60m 0s"; seconds are not zero-padded and minutes are never split into hours.
		/// </summary>
		private string FormatTime(string time) {
			int totalSeconds = int.Parse(time);
			int minutes = totalSeconds / 60;
			int seconds = totalSeconds % 60;
			

			return minutes.ToString() + "m " + seconds.ToString() + "s";
		}
	}
}
