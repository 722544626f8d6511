/*
 * Runs one round of a four-player card-slapping game as a per-frame state machine. Update
 * dispatches on ManagerState through Start, Deal, Ready, Play, Active, Process, Reward, Challenge,
 * End and Done, and the per-state methods and UpdatePlayerInputReady set the next state
 * themselves. Two shared structures hold every card: playerHands, where the front element of each
 * list is the next card that player lays, and cardPile, whose last element is the top card. Each
 * move between them is paired with a named card animation. Outside code drives turns through
 * UpdatePlayerInputReady and UpdatePlayerInputActive, and reads SmashPlayers, TimerValue and
 * ActiveQTEButton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using ERS.Components.Avatar;
using ERS.Components.Entity;
using ObneRa;

namespace ERS.Components.Screens.Gameplay
{
    /// <summary>
    /// Uses elapsedGameTime as a single stopwatch for the Start, Deal, Active and End states, so
    /// each of those states resets it to 0 as it hands over. Most of the game's rules live in the
    /// helper region: slap validity in ValidClaim, face-card challenges in StartChallenge and
    /// UpdateChallenge, and the end condition in IsGameOver.
    /// </summary>
    public class GameplayScreenManager : ScreenComponentManager
    {
        #region Constants

        /// <summary>
        /// Cap in milliseconds on the displayed game clock; once timerValue reaches it, the clock
        /// stops advancing. 999000 ms is 999 s, which FormatTime shows as "16m 39s".
        /// </summary>
        private const float MAXIMUM_GAME_TIME = 999000;

        //Input Mapping
        public const int X_BUTTON = 0;
        public const int Y_BUTTON = 1;
        public const int B_BUTTON = 2;
        public const int A_BUTTON = 3;

        //Card Sequence Constants
        private const string PATH_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/";
        /// <summary>
        /// Sequence keys played on a card's Animation whenever that card moves between a player's
        /// hand and the shared pile. The card is moved in the lists in the same step.
        /// </summary>
        private const string CARD_SEQUENCE_PLAYER1_TO_CARDPILE = "Player1ToCardPile";
        private const string CARD_SEQUENCE_CARDPILE_TO_PLAYER1 = "CardPileToPlayer1";
        private const string CARD_SEQUENCE_PLAYER2_TO_CARDPILE = "Player2ToCardPile";
        private const string CARD_SEQUENCE_CARDPILE_TO_PLAYER2 = "CardPileToPlayer2";
        private const string CARD_SEQUENCE_PLAYER3_TO_CARDPILE = "Player3ToCardPile";
        private const string CARD_SEQUENCE_CARDPILE_TO_PLAYER3 = "CardPileToPlayer3";
        private const string CARD_SEQUENCE_PLAYER4_TO_CARDPILE = "Player4ToCardPile";
        private const string CARD_SEQUENCE_CARDPILE_TO_PLAYER4 = "CardPileToPlayer4";

        //Card Pile Platform Constants
        private const string CARD_PILE_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/CardPilePlatform";

        //Card Pile Score Bar Constants
        private const string CARD_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/ScoreBar";
        /// <summary>
        /// Its first sequence block is cloned once per card in the pile (see Update), so this
        /// entity works as a card-count meter.
        /// </summary>
        private const string CARD_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/MeterCard";

        //Player1 Name Bar Constants
        private const string PLAYER1_NAME_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player1/NameBar";

        //Player1 Platform Constants
        private const string PLAYER1_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Player1/Platform";

        //Player1 Score Bar Constants
        private const string PLAYER1_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player1/ScoreBar";
        private const string PLAYER1_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Player1/MeterCard";

        //Player2 Name Bar Constants
        private const string PLAYER2_NAME_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player2/NameBar";

        //Player2 Platform Constants
        private const string PLAYER2_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Player2/Platform";

        //Player2 Score Bar Constants
        private const string PLAYER2_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player2/ScoreBar";
        private const string PLAYER2_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Player2/MeterCard";

        //Player3 Name Bar Constants
        private const string PLAYER3_NAME_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player3/NameBar";

        //Player3 Platform Constants
        private const string PLAYER3_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Player3/Platform";

        //Player3 Score Bar Constants
        private const string PLAYER3_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player3/ScoreBar";
        private const string PLAYER3_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Player3/MeterCard";

        //Player4 Name Bar Constants
        private const string PLAYER4_NAME_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player4/NameBar";

        //Player4 Platform Constants
        private const string PLAYER4_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Player4/Platform";

        //Player4 Score Bar Constants
        private const string PLAYER4_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player4/ScoreBar";
        private const string PLAYER4_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Player4/MeterCard";

        /// <summary>
        /// Sequence entity that backs timerText, the only text bar whose text changes during play.
        /// </summary>
        private const string TIMER_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/TimerBar";
        /// <summary>
        /// Key started on every static bar and platform at load, and on the dummy card until
        /// dealing swaps it out.
        /// </summary>
        private const string STATIC_SEQUENCE_IDLE_KEY = "Idle";

        //QTE Button Constants
        private const string QTE_BUTTON_A_SEQUENCE_ASSET = "Sequences/Gameplay/QTEButtons/QTEButtonA";
        private const string QTE_BUTTON_B_SEQUENCE_ASSET = "Sequences/Gameplay/QTEButtons/QTEButtonB";
        private const string QTE_BUTTON_X_SEQUENCE_ASSET = "Sequences/Gameplay/QTEButtons/QTEButtonX";
        private const string QTE_BUTTON_Y_SEQUENCE_ASSET = "Sequences/Gameplay/QTEButtons/QTEButtonY";
        /// <summary>
        /// The QTE button at activeQTEButton is switched to Appear when a slap opens and to
        /// Disappear when it closes.
        /// </summary>
        private const string QTE_BUTTON_SEQUENCE_APPEAR_KEY = "Appear";
        private const string QTE_BUTTON_SEQUENCE_DISAPPEAR_KEY = "Disappear";

        //Turn Arrow Constants
        private const string TURN_ARROW_SEQUENCE_ASSET = "Sequences/Gameplay/Turn/Arrow";
        /// <summary>
        /// Turn arrow and turn button both use the per-player keys below to point at whoever must
        /// lay the next card.
        /// </summary>
        private const string TURN_BUTTON_SEQUENCE_ASSET = "Sequences/Gameplay/Turn/Button";
        private const string TURN_SEQUENCE_PLAYER1_KEY = "Player1";
        private const string TURN_SEQUENCE_PLAYER2_KEY = "Player2";
        private const string TURN_SEQUENCE_PLAYER3_KEY = "Player3";
        private const string TURN_SEQUENCE_PLAYER4_KEY = "Player4";
        /// <summary>
        /// Turn arrow key that points at the pile while a valid slap is open.
        /// </summary>
        private const string TURN_SEQUENCE_CARDPILE_KEY = "CardPile";

        //Card Pile Offset
        private const float CARD_PILE_SHIFT = 10;

        //Timer Text Constants
        private const string TIMER_START_LABEL_TEXT = "Game Starts In: ";
        /// <summary>
        /// Prefix for the running clock, which replaces TIMER_START_LABEL_TEXT once the countdown
        /// ends.
        /// </summary>
        private const string TIMER_LABEL_TEXT = "Time: ";

        //Interval Value Constants
        private const float START_COUNTDOWN_VALUE = 4000;
        /// <summary>
        /// All intervals are in milliseconds: the start countdown lasts 4 s, a slap window 3 s, the
        /// end screen 5 s, and the shuffle pause before dealing 1 s.
        /// </summary>
        private const float ACTIVE_INTERVAL_VALUE = 3000;
        private const float END_INTERVAL_VALUE = 5000;
        private const float SHUFFLE_INTERVAL = 1000;

        //ChallengeCounter Constants
        private const string CHALLENGE_COUNTER_SEQUENCE_ASSET = "Sequences/Gameplay/ChallengeCounter";
        /// <summary>
        /// Label keys for 1 to 4 remaining challenge tries; any other counter value clears the
        /// label.
        /// </summary>
        private const string CHALLENGE_COUNTER_SEQUENCE_ONE_KEY = "One";
        private const string CHALLENGE_COUNTER_SEQUENCE_TWO_KEY = "Two";
        private const string CHALLENGE_COUNTER_SEQUENCE_THREE_KEY = "Three";
        private const string CHALLENGE_COUNTER_SEQUENCE_FOUR_KEY = "Four";

        //DummyCard Constants
        private const string DUMMY_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/DummyCard";

        //ChampLabel Constants
        private const string CHAMP_LABEL_SEQUENCE_ASSET = "Sequences/Gameplay/ChampLabel";
        /// <summary>
        /// On keys show the champion marker beside a player; Off keys play its removal when another
        /// player takes the title.
        /// </summary>
        private const string CHAMP_PLAYER1_ON_KEY = "Player1On";
        private const string CHAMP_PLAYER2_ON_KEY = "Player2On";
        private const string CHAMP_PLAYER3_ON_KEY = "Player3On";
        private const string CHAMP_PLAYER4_ON_KEY = "Player4On";
        private const string CHAMP_PLAYER1_OFF_KEY = "Player1Off";
        private const string CHAMP_PLAYER2_OFF_KEY = "Player2Off";
        private const string CHAMP_PLAYER3_OFF_KEY = "Player3Off";
        private const string CHAMP_PLAYER4_OFF_KEY = "Player4Off";
        #endregion

        #region Fields

        /// <summary>
        /// Current state read by Update's dispatch; the public setter lets outside code force a
        /// state as well.
        /// </summary>
        private ManagerStateType managerState;
        /// <summary>
        /// State to return to on UnpauseGame; written only by PauseGame.
        /// </summary>
        private ManagerStateType pausedManagerState;

        //Gameplay Sequences
        private SequenceEntity cardPilePlatform;
        /// <summary>
        /// Static decoration, started on the idle key in LoadContent and not touched again.
        /// </summary>
        private SequenceEntity cardPileScoreBar;
        private SequenceEntity cardPileMeterCard;

        private SequenceEntity player1NameBar;

        private SequenceEntity player1Platform;

        /// <summary>
        /// Static score bar for player one; the meter card below holds the changing count.
        /// </summary>
        private SequenceEntity player1ScoreBar;
        /// <summary>
        /// Meter whose clone count Update sets to player one's hand size each unpaused frame.
        /// </summary>
        private SequenceEntity player1MeterCard;

        private SequenceEntity player2NameBar;

        private SequenceEntity player2Platform;

        private SequenceEntity player2ScoreBar;
        private SequenceEntity player2MeterCard;

        private SequenceEntity player3NameBar;

        private SequenceEntity player3Platform;

        private SequenceEntity player3ScoreBar;
        private SequenceEntity player3MeterCard;

        private SequenceEntity player4NameBar;

        private SequenceEntity player4Platform;

        private SequenceEntity player4ScoreBar;
        private SequenceEntity player4MeterCard;

        /// <summary>
        /// Sequence entity that timerText draws over.
        /// </summary>
        private SequenceEntity timerBar;

        //Text Bars
        private TextBarSequenceWrapper player1NameText;
        /// <summary>
        /// Text bars showing each player's gamertag, filled once in LoadContent from the session's
        /// player list.
        /// </summary>
        private TextBarSequenceWrapper player2NameText;
        private TextBarSequenceWrapper player3NameText;
        private TextBarSequenceWrapper player4NameText;
        private TextBarSequenceWrapper timerText;

        /// <summary>
        /// Marker for the champion. Its on and off sequences are chosen in LoadContent, IsGameOver
        /// and UpdateEnd.
        /// </summary>
        private SequenceEntity champLabel;

        /// <summary>
        /// Indexed by the X_BUTTON, Y_BUTTON, B_BUTTON and A_BUTTON constants (0 to 3), which
        /// ShowQTEButton picks at random.
        /// </summary>
        private SequenceEntity[] qteButtons = new SequenceEntity[4];
        /// <summary>
        /// -1 means no slap window is open; 0 to 3 is the index of the button currently shown.
        /// </summary>
        private int activeQTEButton = -1;
        /// <summary>
        /// Last card laid by a turn. Update clears it once its animation finishes, and Reward and
        /// Challenge clear it when the pile is handed over.
        /// </summary>
        private CardSequenceWrapper activeCard = null;

        /// <summary>
        /// Points at the player whose turn it is in Ready, at the pile during a slap, and is
        /// emptied in Play and by HideQTEButton.
        /// </summary>
        private SequenceEntity turnArrow;
        private SequenceEntity turnButton;

        //Player Hands
        private Dictionary<PlayerIndex, List<CardSequenceWrapper>> playerHands;

        //Card Pile
        private List<CardSequenceWrapper> cardPile;

        //Challenge Card Tracking
        private SequenceEntity challengeCounterLabel;
        /// <summary>
        /// -1 means no challenge is running. 1 to 4 is the number of cards the challenged player
        /// may still lay before the pile goes to challengePlayerIndex.
        /// </summary>
        private int challengeCounter = -1;
        /// <summary>
        /// Player who laid the face card or ace that opened the current challenge, and who takes
        /// the pile if it runs out.
        /// </summary>
        private PlayerIndex challengePlayerIndex = PlayerIndex.One;

        //Player Input Dictionary
        private Dictionary<PlayerIndex, PlayerInput> playerInput;

        //Dummy Card
        private SequenceEntity dummyCard;

        //Dealing Cards
        private bool dealingCards = false;

        //CurrentPlayerIndex Tracking
        private PlayerIndex currentPlayerIndex = PlayerIndex.One;
        /// <summary>
        /// Horizontal offset for the next card laid on the pile. Its sign flips before every play,
        /// so with CARD_PILE_SHIFT 10 the plays go -10, +10, -10, and so on.
        /// </summary>
        private float currentShift = CARD_PILE_SHIFT;

        //Timer Tracking
        private float timerValue = 0;
        /// <summary>
        /// Per-state stopwatch in milliseconds, shared by Start, Deal, Active and End. timerValue
        /// above is the separate game clock, and it runs only outside Start, End and Done.
        /// </summary>
        private float elapsedGameTime = 0;

        //Smash Tracking
        private Dictionary<PlayerIndex, bool> smashPlayers = new Dictionary<PlayerIndex, bool>();

        //CurrentPlayerIndex and Winning Players tracking
        private int countdownTimerTicker = 4;
        /// <summary>
        /// True once some player holds the champion label, either from a positive WinStreak at load
        /// or after UpdateEnd shows a new champion.
        /// </summary>
        private bool currentChamp = false;
        /// <summary>
        /// Player the label currently marks; compared with champIndex to decide whether the title
        /// changes hands.
        /// </summary>
        private PlayerIndex currentChampIndex = PlayerIndex.One;

        //ChampLabel Tracking
        private PlayerIndex champIndex = PlayerIndex.One;
        /// <summary>
        /// Off key for the current champion, played by IsGameOver when someone else wins.
        /// </summary>
        private string currentChampKeyOff = string.Empty;
        /// <summary>
        /// On key for the winner of this round, set by IsGameOver and shown by UpdateEnd.
        /// </summary>
        private string newChampKeyOn = string.Empty;
        #endregion

        #region Properties

        /// <summary>
        /// Public read and write access to the state machine; writing Pause here skips the saved
        /// state that PauseGame keeps.
        /// </summary>
        public ManagerStateType ManagerState
        {
            get { return managerState; }
            set { managerState = value; }
        }
        public PlayerIndex CurrentPlayerIndex
        {
            get { return currentPlayerIndex; }
            set { currentPlayerIndex = value; }
        }
        /// <summary>
        /// Outside input code can read this to learn which of the four buttons counts for the open
        /// slap.
        /// </summary>
        public int ActiveQTEButton
        {
            get { return activeQTEButton; }
            set { activeQTEButton = value; }
        }
        /// <summary>
        /// Returns the live dictionary, not a copy. UpdateSmash sets entries to true, while
        /// UpdateReadyRatAnimations and ActiveRatAnimationsDone set them back to false.
        /// </summary>
        public Dictionary<PlayerIndex, bool> SmashPlayers
        {
            get { return smashPlayers; }
        }
        /// <summary>
        /// Elapsed game clock in milliseconds, frozen at MAXIMUM_GAME_TIME.
        /// </summary>
        public float TimerValue
        {
            get { return timerValue; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Passes ParticleType.Bonk to the base screen manager, matching the Bonk flag that
        /// UpdateSmash raises. Every per-player dictionary gets an entry for players One to Four
        /// here, and the later code indexes them without checking.
        /// </summary>
        public GameplayScreenManager(Game game, ContentManager content, SpriteBatch sb, string backgroundAsset) : base(game, content, sb, backgroundAsset, ParticleType.Bonk)
        {
            // These base-class flags are set before any content loads, since LoadContent runs
            // later.
            HieroglyphicsFlag = false;
            ButtonGuide = ButtonGuideType.Pause;
            RatFlag = true;
            playerHands = new Dictionary<PlayerIndex, List<CardSequenceWrapper>>();
            smashPlayers = new Dictionary<PlayerIndex, bool>();
            playerInput = new Dictionary<PlayerIndex, PlayerInput>();

            // Loops over the PlayerIndex enum from One to Four. Each hand starts empty, nobody is
            // smashing, and every input is None.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                // In each hand list, index 0 is the card that player lays next. Cards won from the
                // pile are appended at the end.
                playerHands.Add(i, new List<CardSequenceWrapper>());
                smashPlayers.Add(i, false);
                playerInput.Add(i, PlayerInput.None);
            }

            // Pile order: index 0 is the bottom card, where penalty cards are inserted; the last
            // element is the top card and the one checked by slaps and challenges.
            cardPile = new List<CardSequenceWrapper>();

            // Starting in Start means Update first runs the countdown before any cards are dealt.
            managerState = ManagerStateType.Start;
        }
        #endregion

        #region Loading
        /// <summary>
        /// Builds every visual the screen needs and registers it with the base class. Sequence
        /// entities are added to SequenceEntities and name and timer bars to ScreenTextBars. It
        /// also fills cardPile with one wrapper per suit and value, in load order, which is later
        /// shuffled in UpdateDeal.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            //Set Avatar Render flag to true
            GameData.Session.UpdateAllPlayerInfo();
            // Turns on avatar drawing for the gameplay screen after the session's player info has
            // been refreshed, so the avatars reflect the current players.
            GameData.Avatar.Active = true;
            GameData.Avatar.UpdateScreenType(ScreenType.Gameplay);
            GameData.Avatar.UpdateAllAvatarInfo();
            GameData.Avatar.ShowAllAvatars();

            //Pile Platform
            cardPilePlatform = Game.Content.Load<SequenceEntity>(CARD_PILE_PLATFORM_SEQUENCE_ASSET);
            // Each static piece is switched to its idle sequence before being added, so it shows
            // from the first drawn frame.
            cardPilePlatform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(cardPilePlatform);

            cardPileScoreBar = Game.Content.Load<SequenceEntity>(CARD_SCORE_BAR_SEQUENCE_ASSET);
            cardPileScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(cardPileScoreBar);

            cardPileMeterCard = Game.Content.Load<SequenceEntity>(CARD_METER_CARD_SEQUENCE_ASSET);
            // Sets a (5, 0) offset between clones on the first block of the first chain. Update
            // then sets the clone count to the card count, so the meter lays out one copy per card
            // along x.
            cardPileMeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            cardPileMeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(cardPileMeterCard);

            //Player1 Card Pile Platform
            player1Platform = Game.Content.Load<SequenceEntity>(PLAYER1_PLATFORM_SEQUENCE_ASSET);
            player1Platform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player1Platform);

            player1ScoreBar = Game.Content.Load<SequenceEntity>(PLAYER1_SCORE_BAR_SEQUENCE_ASSET);
            player1ScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player1ScoreBar);

            player1MeterCard = Game.Content.Load<SequenceEntity>(PLAYER1_METER_CARD_SEQUENCE_ASSET);
            player1MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            player1MeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player1MeterCard);

            //Player2 Card Pile Platform
            player2Platform = Game.Content.Load<SequenceEntity>(PLAYER2_PLATFORM_SEQUENCE_ASSET);
            player2Platform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player2Platform);

            player2ScoreBar = Game.Content.Load<SequenceEntity>(PLAYER2_SCORE_BAR_SEQUENCE_ASSET);
            player2ScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player2ScoreBar);

            player2MeterCard = Game.Content.Load<SequenceEntity>(PLAYER2_METER_CARD_SEQUENCE_ASSET);
            player2MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            player2MeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player2MeterCard);

            //Player3 Card Pile Platform
            player3Platform = Game.Content.Load<SequenceEntity>(PLAYER3_PLATFORM_SEQUENCE_ASSET);
            player3Platform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player3Platform);

            player3ScoreBar = Game.Content.Load<SequenceEntity>(PLAYER3_SCORE_BAR_SEQUENCE_ASSET);
            player3ScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player3ScoreBar);

            player3MeterCard = Game.Content.Load<SequenceEntity>(PLAYER3_METER_CARD_SEQUENCE_ASSET);
            player3MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            player3MeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player3MeterCard);

            //Player4 Card Pile Platform
            player4Platform = Game.Content.Load<SequenceEntity>(PLAYER4_PLATFORM_SEQUENCE_ASSET);
            player4Platform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player4Platform);

            player4ScoreBar = Game.Content.Load<SequenceEntity>(PLAYER4_SCORE_BAR_SEQUENCE_ASSET);
            player4ScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player4ScoreBar);

            player4MeterCard = Game.Content.Load<SequenceEntity>(PLAYER4_METER_CARD_SEQUENCE_ASSET);
            player4MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            player4MeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(player4MeterCard);

            //ChallengeCounter Label
            challengeCounterLabel = Game.Content.Load<SequenceEntity>(CHALLENGE_COUNTER_SEQUENCE_ASSET);
            // No sequence is started here, so the challenge counter label begins in whatever state
            // it loads with until UpdateChallengeCounter runs.
            this.SequenceEntities.Add(challengeCounterLabel);

            // Every rat starts in the normal gameplay pose; UpdateReadyRatAnimations changes it
            // later by hand size.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                this.Rats[i].ChangeSequence(RAT_SEQUENCE_GP_NORMAL_KEY);
            }

            //Create Each Card
            foreach (CardSuitType cst in GetValues(CardSuitType.Clubs))
            {
                // Loads one card entity per suit and value pair, from the path PATH_SEQUENCE_ASSET
                // + suit + "/" + value, for example "Sequences/Gameplay/Cards/Clubs/Ace".
                foreach (CardValueType cvt in GetValues(CardValueType.Ace))
                {
                    // Builds the asset path from the enum names of the suit and value.
                    string sequenceAsset = PATH_SEQUENCE_ASSET + cst + "/" + cvt;
                    SequenceEntity temp = Game.Content.Load<SequenceEntity>(sequenceAsset);
                    this.SequenceEntities.Add(temp);
                    CardSequenceWrapper tempCard = new CardSequenceWrapper(cst, cvt, temp);
                    cardPile.Add(tempCard);
                }
            }

            // The dummy card stays on idle during the countdown and shuffle; UpdateDeal switches
            // it to the empty key once the real cards are dealt.
            dummyCard = Game.Content.Load<SequenceEntity>(DUMMY_CARD_SEQUENCE_ASSET);
            dummyCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            this.SequenceEntities.Add(dummyCard);

            player1NameBar = Game.Content.Load<SequenceEntity>(PLAYER1_NAME_BAR_SEQUENCE_ASSET);
            player1NameBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            // Each name bar takes the gamertag of its player slot, so the session must already
            // hold an entry for all four players.
            player1NameText = new TextBarSequenceWrapper(player1NameBar, Font, GameData.Session.Players[PlayerIndex.One].Gamertag);
            this.ScreenTextBars.Add(player1NameText);

            player2NameBar = Game.Content.Load<SequenceEntity>(PLAYER2_NAME_BAR_SEQUENCE_ASSET);
            player2NameBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            player2NameText = new TextBarSequenceWrapper(player2NameBar, Font, GameData.Session.Players[PlayerIndex.Two].Gamertag);
            this.ScreenTextBars.Add(player2NameText);

            player3NameBar = Game.Content.Load<SequenceEntity>(PLAYER3_NAME_BAR_SEQUENCE_ASSET);
            player3NameBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            player3NameText = new TextBarSequenceWrapper(player3NameBar, Font, GameData.Session.Players[PlayerIndex.Three].Gamertag);
            this.ScreenTextBars.Add(player3NameText);

            player4NameBar = Game.Content.Load<SequenceEntity>(PLAYER4_NAME_BAR_SEQUENCE_ASSET);
            player4NameBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            player4NameText = new TextBarSequenceWrapper(player4NameBar, Font, GameData.Session.Players[PlayerIndex.Four].Gamertag);
            this.ScreenTextBars.Add(player4NameText);

            timerBar = Game.Content.Load<SequenceEntity>(TIMER_BAR_SEQUENCE_ASSET);
            timerBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            // Shows the start label until UpdateStart appends the countdown digit.
            timerText = new TextBarSequenceWrapper(timerBar, Font, TIMER_START_LABEL_TEXT);
            this.ScreenTextBars.Add(timerText);

            //Champ Label
            champLabel = Game.Content.Load<SequenceEntity>(CHAMP_LABEL_SEQUENCE_ASSET);
            this.SequenceEntities.Add(champLabel);
            // Any player with a positive WinStreak is treated as the current champion. If more
            // than one qualifies, the later player in the loop overwrites currentChampIndex, the
            // off key and the label sequence.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (GameData.Session.Players[i].WinStreak > 0)
                {
                    currentChamp = true;
                    // Starts from player one's keys; the branches below replace them for players
                    // Two to Four.
                    string temp = CHAMP_PLAYER1_ON_KEY;
                    currentChampIndex = PlayerIndex.One;
                    currentChampKeyOff = CHAMP_PLAYER1_OFF_KEY;

                    if (i == PlayerIndex.Two)
                    {
                        temp = CHAMP_PLAYER2_ON_KEY;
                        currentChampIndex = i;
                        currentChampKeyOff = CHAMP_PLAYER2_OFF_KEY;
                    }
                    else if (i == PlayerIndex.Three)
                    {
                        temp = CHAMP_PLAYER3_ON_KEY;
                        currentChampIndex = i;
                        currentChampKeyOff = CHAMP_PLAYER3_OFF_KEY;
                    }
                    else if (i == PlayerIndex.Four)
                    {
                        temp = CHAMP_PLAYER4_ON_KEY;
                        currentChampIndex = i;
                        currentChampKeyOff = CHAMP_PLAYER4_OFF_KEY;
                    }
                    // Starts the on sequence for this champion and plays its sound, once per
                    // qualifying player.
                    champLabel.ChangeSequence(temp);
                    GameData.Sound.PlaySoundEffect("FaceCard");
                }
            }

            //Load all QTE buttons
            qteButtons[X_BUTTON] = Game.Content.Load<SequenceEntity>(QTE_BUTTON_X_SEQUENCE_ASSET);
            // Each button is stored at the index given by its constant, so
            // qteButtons[activeQTEButton] and the public button constants refer to the same
            // buttons.
            this.SequenceEntities.Add(qteButtons[X_BUTTON]);
            qteButtons[Y_BUTTON] = Game.Content.Load<SequenceEntity>(QTE_BUTTON_Y_SEQUENCE_ASSET);
            this.SequenceEntities.Add(qteButtons[Y_BUTTON]);
            qteButtons[B_BUTTON] = Game.Content.Load<SequenceEntity>(QTE_BUTTON_B_SEQUENCE_ASSET);
            this.SequenceEntities.Add(qteButtons[B_BUTTON]);
            qteButtons[A_BUTTON] = Game.Content.Load<SequenceEntity>(QTE_BUTTON_A_SEQUENCE_ASSET);
            this.SequenceEntities.Add(qteButtons[A_BUTTON]);

            // Turn arrow and turn button are added without a starting sequence; UpdateReady gives
            // them one on the first turn.
            turnArrow = Game.Content.Load<SequenceEntity>(TURN_ARROW_SEQUENCE_ASSET);
            this.SequenceEntities.Add(turnArrow);

            turnButton = Game.Content.Load<SequenceEntity>(TURN_BUTTON_SEQUENCE_ASSET);
            this.SequenceEntities.Add(turnButton);
        }
        #endregion

        #region Update

        /// <summary>
        /// Skips all game logic while paused or while the base transition is not Ready, but still
        /// calls base.Update. This keeps base-class work running, including the transition that
        /// leads back to Ready.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //If Gameplay screen is paused - Freeze everything
            if (this.ManagerState != ManagerStateType.Pause && this.TransitionState == TransitionStateType.Ready)
            {
                //Update Timer for Active Game State
                if (this.ManagerState != ManagerStateType.Start && this.ManagerState != ManagerStateType.End && this.ManagerState != ManagerStateType.Done)
                {
                    // The clock only counts in the playing states. Once timerValue reaches
                    // MAXIMUM_GAME_TIME it stays frozen, and so does the text.
                    if (this.timerValue < MAXIMUM_GAME_TIME)
                    {
                        // ElapsedGameTime.Milliseconds is the millisecond part of the frame's
                        // TimeSpan, so a frame of about 16.7 ms adds 16.
                        this.timerValue += (gameTime.ElapsedGameTime.Milliseconds);
                        // Converts to whole seconds before formatting; for example, 65400 ms
                        // becomes 65, which is shown as "Time: 1m 5s".
                        timerText.ChangeText(TIMER_LABEL_TEXT + FormatTime(((int)(this.timerValue / 1000f)).ToString()));
                    }
                }

                // Exactly one state handler runs per unpaused frame. Most handlers set the next
                // state, which then takes effect on the following frame.
                switch (this.ManagerState)
                {
                    case ManagerStateType.Start:
                        UpdateStart(gameTime);
                        break;
                    case ManagerStateType.Deal:
                        UpdateDeal(gameTime);
                        break;
                    case ManagerStateType.Ready:
                        UpdateReady(gameTime);
                        break;
                    case ManagerStateType.Play:
                        UpdatePlay(gameTime);
                        break;
                    case ManagerStateType.Active:
                        UpdateActive(gameTime);
                        break;
                    case ManagerStateType.Process:
                        UpdateProcess(gameTime);
                        break;
                    case ManagerStateType.Reward:
                        UpdateReward(gameTime);
                        break;
                    case ManagerStateType.Challenge:
                        UpdateChallenge(gameTime);
                        break;
                    case ManagerStateType.End:
                        UpdateEnd(gameTime);
                        break;
                    case ManagerStateType.Done:
                        UpdateDone(gameTime);
                        break;
                }

                //Update CardMeter Cards
                player1MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = playerHands[PlayerIndex.One].Count;
                // Mirrors each hand size and the pile size into the meter clone counts every
                // frame, after the state handler has moved cards.
                player2MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = playerHands[PlayerIndex.Two].Count;
                player3MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = playerHands[PlayerIndex.Three].Count;
                player4MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = playerHands[PlayerIndex.Four].Count;
                cardPileMeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = cardPile.Count;

                //If animation is finished - Remove it
                if (activeCard != null && activeCard.Animation.GetActiveSequence().Done == true)
                {
                    // Clears the reference once the laid card's animation has finished playing.
                    activeCard = null;
                }
            }
            base.Update(gameTime);
        }
        /// <summary>
        /// Remembers the live state before switching to Pause so that UnpauseGame can restore it.
        /// Calls are expected to alternate, because a second PauseGame would store Pause itself as
        /// the state to return to.
        /// </summary>
        public void PauseGame()
        {
            pausedManagerState = managerState;
            managerState = ManagerStateType.Pause;
            Pause();
        }

        /// <summary>
        /// Restores the saved state first, then removes selection brackets and calls the base
        /// Unpause.
        /// </summary>
        public void UnpauseGame()
        {
            managerState = pausedManagerState;
            RemoveSelectionBrackets();
            Unpause();
        }

        /// <summary>
        /// Counts down START_COUNTDOWN_VALUE, then moves to Deal with the stopwatch reset to 0,
        /// which UpdateDeal relies on to start its shuffle sound.
        /// </summary>
        private void UpdateStart(GameTime gameTime)
        {
            // The countdown time is accumulated in elapsedGameTime, which Deal expects to find
            // back at 0.
            elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
            // For example, elapsedGameTime 4010 gives 4000 - 4010 = -10, which is at most 0, so
            // the game moves to Deal.
            if (START_COUNTDOWN_VALUE - elapsedGameTime <= 0)
            {
                elapsedGameTime = 0;
                this.ManagerState = ManagerStateType.Deal;
            }
            else
            {
                // countdownTimerTicker starts at 4, so a sound plays each time the whole-second
                // remainder drops. Elapsed 16 ms gives (int)3.984 = 3 < 4, so the sound plays and
                // the ticker becomes 3. Later sounds come at 2, 1 and 0, four sounds in all.
                if ((int)((START_COUNTDOWN_VALUE - elapsedGameTime) / 1000f) < countdownTimerTicker)
                {
                    countdownTimerTicker = (int)((START_COUNTDOWN_VALUE - elapsedGameTime) / 1000f);
                    GameData.Sound.PlaySoundEffect("Countdown");
                }
                // The label shows the truncated remainder, so the last second before dealing reads
                // "Game Starts In: 0".
                timerText.ChangeText(TIMER_START_LABEL_TEXT + (int)((START_COUNTDOWN_VALUE - elapsedGameTime) / 1000f));
            }
        }

        /// <summary>
        /// Runs in two phases, selected by dealingCards. In the first phase it plays the shuffle
        /// sound, waits SHUFFLE_INTERVAL, then shuffles and deals the whole pile in one frame. In
        /// the second phase it waits until every card's deal animation has finished, then hands the
        /// first turn to player one in the Ready state.
        /// </summary>
        private void UpdateDeal(GameTime gameTime)
        {
            // The first phase uses elapsedGameTime == 0 as its marker for a fresh entry;
            // UpdateStart leaves it at 0.
            if (dealingCards == false)
            {
                // The first frame plays the shuffle sound and starts the stopwatch, so later
                // frames fall into the other branches.
                if (elapsedGameTime == 0)
                {
                    GameData.Sound.PlaySoundEffect("CardShuffle");
                    elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
                }
                else if (elapsedGameTime >= SHUFFLE_INTERVAL)
                {
                    // The shuffle happens before the loop, so the random order decides who
                    // receives which card.
                    ShuffleCards();

                    // Deals in blocks by position: indices 0 to 12 go to player one, 13 to 25 to
                    // player two, 26 to 38 to player three, and every index from 39 on goes to
                    // player four.
                    for (int i = 0; i < cardPile.Count; i++)
                    {
                        List<CardSequenceWrapper> temp = playerHands[PlayerIndex.Four];
                        CardSequenceWrapper tempCard = cardPile[i];
                        // Gives each dealt card its own depth, 0.52 + i/1000, for example 0.52 for
                        // index 0 and 0.571 for index 51, replacing the depths set in
                        // ShuffleCards.
                        tempCard.UpdateDepth(0.52f + i / 1000f);
                        // temp defaults to player four's hand, so only the three lower blocks need
                        // to reassign it.
                        if (i < 13)
                        {
                            temp = playerHands[PlayerIndex.One];
                            tempCard.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER1);
                        }
                        else if (i < 26)
                        {
                            temp = playerHands[PlayerIndex.Two];
                            tempCard.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER2);
                        }
                        else if (i < 39)
                        {
                            temp = playerHands[PlayerIndex.Three];
                            tempCard.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER3);
                        }
                        else
                        {
                            tempCard.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER4);
                        }
                        // Appends in pile order, so each hand's front card is the lowest-indexed
                        // card dealt to it.
                        temp.Add(cardPile[i]);
                        GameData.Sound.PlaySoundEffect("Dash");
                    }

                    // Every card is now in a hand; the pile must be empty before the first play,
                    // because UpdatePlayerInputReady computes depth from its count.
                    cardPile.Clear();
                    dealingCards = true;
                    elapsedGameTime = 0;
                    // Switches the dummy card to the empty key once the real cards take over.
                    dummyCard.ChangeSequence(string.Empty);
                }
                else
                    elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
            }
            else if (dealingCards == true)
            {
                // Stays true only when every card in every hand has finished animating.
                bool allCardsDealt = true;

                // Checks every card in every hand, not just the last one, because all deal
                // animations start in the same frame.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    for (int j = 0; j < playerHands[i].Count; j++)
                    {
                        if (!playerHands[i][j].Animation.GetActiveSequence().Done)
                        {
                            allCardsDealt = false;
                        }
                    }
                }
                // Until all the deal animations finish, the state stays in Deal and this check
                // repeats each frame.
                if (allCardsDealt == true)
                {
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        // Clears any input recorded during dealing so that no slap state carries
                        // into the first turn.
                        playerInput[i] = PlayerInput.None;
                    }

                    dealingCards = false;
                    // Player one always lays the first card after a deal.
                    this.currentPlayerIndex = PlayerIndex.One;
                    this.ManagerState = ManagerStateType.Ready;
                }
            }
        }
        /// <summary>
        /// Only points the turn arrow and button at the current player and refreshes rat poses.
        /// Leaving Ready happens outside this method, when input code calls UpdatePlayerInputReady.
        /// </summary>
        private void UpdateReady(GameTime gameTime)
        {
            if (currentPlayerIndex == PlayerIndex.One)
            {
                UpdateReadyRatAnimations();
                // Restarts a sequence only when the active key is empty or different, so the
                // animation is not restarted every frame.
                if (string.IsNullOrEmpty(turnArrow.ActiveSequenceKey) || !turnArrow.ActiveSequenceKey.Equals(TURN_SEQUENCE_PLAYER1_KEY))
                {
                    turnArrow.ChangeSequence(TURN_SEQUENCE_PLAYER1_KEY);
                }
                if (string.IsNullOrEmpty(turnButton.ActiveSequenceKey) || !turnButton.ActiveSequenceKey.Equals(TURN_SEQUENCE_PLAYER1_KEY))
                {
                    turnButton.ChangeSequence(TURN_SEQUENCE_PLAYER1_KEY);
                }
            }
            else if (currentPlayerIndex == PlayerIndex.Two)
            {
                UpdateReadyRatAnimations();
                if (string.IsNullOrEmpty(turnArrow.ActiveSequenceKey) || !turnArrow.ActiveSequenceKey.Equals(TURN_SEQUENCE_PLAYER2_KEY))
                {
                    turnArrow.ChangeSequence(TURN_SEQUENCE_PLAYER2_KEY);
                }
                if (string.IsNullOrEmpty(turnButton.ActiveSequenceKey) || !turnButton.ActiveSequenceKey.Equals(TURN_SEQUENCE_PLAYER2_KEY))
                {
                    turnButton.ChangeSequence(TURN_SEQUENCE_PLAYER2_KEY);
                }
            }
            else if (currentPlayerIndex == PlayerIndex.Three)
            {
                UpdateReadyRatAnimations();
                if (string.IsNullOrEmpty(turnArrow.ActiveSequenceKey) || !turnArrow.ActiveSequenceKey.Equals(TURN_SEQUENCE_PLAYER3_KEY))
                {
                    turnArrow.ChangeSequence(TURN_SEQUENCE_PLAYER3_KEY);
                }
                if (string.IsNullOrEmpty(turnButton.ActiveSequenceKey) || !turnButton.ActiveSequenceKey.Equals(TURN_SEQUENCE_PLAYER3_KEY))
                {
                    turnButton.ChangeSequence(TURN_SEQUENCE_PLAYER3_KEY);
                }
            }
            else if (currentPlayerIndex == PlayerIndex.Four)
            {
                UpdateReadyRatAnimations();
                if (string.IsNullOrEmpty(turnArrow.ActiveSequenceKey) || !turnArrow.ActiveSequenceKey.Equals(TURN_SEQUENCE_PLAYER4_KEY))
                {
                    turnArrow.ChangeSequence(TURN_SEQUENCE_PLAYER4_KEY);
                }
                if (string.IsNullOrEmpty(turnButton.ActiveSequenceKey) || !turnButton.ActiveSequenceKey.Equals(TURN_SEQUENCE_PLAYER4_KEY))
                {
                    turnButton.ChangeSequence(TURN_SEQUENCE_PLAYER4_KEY);
                }
            }
        }
        /// <summary>
        /// Picks each rat's pose from its player's hand size and starts the matching avatar
        /// animation, but only when the pose changes. More than 30 cards gives a flip and
        /// celebrate, 21 to 30 a jump and wave, 11 to 20 the normal pose and idle, 1 to 10 sick and
        /// crying, and 0 dizzy. For example, 13 cards right after a deal gives the normal pose.
        /// </summary>
        private void UpdateReadyRatAnimations()
        {
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                // Clears every smash flag each time this runs, so smash flags from the last slap
                // do not last into the next turn.
                this.smashPlayers[i] = false;
                // The thresholds are checked from the top down, so a hand of exactly 30 falls to
                // the jump branch.
                if (playerHands[i].Count > 30)
                {
                    if (!this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_FLIP_KEY))
                    {
                        GameData.Avatar.UseCelebrateAnimation(i);
                        this.Rats[i].ChangeSequence(RAT_SEQUENCE_GP_FLIP_KEY);
                    }
                }
                else if (playerHands[i].Count > 20)
                {
                    if (!this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_JUMP_KEY))
                    {
                        GameData.Avatar.UseWavingAnimation(i);
                        this.Rats[i].ChangeSequence(RAT_SEQUENCE_GP_JUMP_KEY);
                    }
                }
                else if (playerHands[i].Count > 10)
                {
                    if (!this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_NORMAL_KEY))
                    {
                        GameData.Avatar.UseIdleAnimation(i);
                        this.Rats[i].ChangeSequence(RAT_SEQUENCE_GP_NORMAL_KEY);
                    }
                }
                else if (playerHands[i].Count > 0)
                {
                    if (!this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_SICK_KEY))
                    {
                        GameData.Avatar.UseCryingAnimation(i);
                        this.Rats[i].ChangeSequence(RAT_SEQUENCE_GP_SICK_KEY);
                    }
                }
                else if (playerHands[i].Count <= 0)
                {
                    if (!this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_DIZZY_KEY))
                    {
                        this.Rats[i].ChangeSequence(RAT_SEQUENCE_GP_DIZZY_KEY);
                    }
                }
            }
        }
        /// <summary>
        /// Lays the current player's front card on top of the pile and moves to Play. The hand must
        /// not be empty, since ElementAt(0) has no fallback. The Challenge rotation only hands
        /// turns to players who hold cards.
        /// </summary>
        public void UpdatePlayerInputReady()
        {
            // Takes index 0, the front of the hand, then removes it so the hand shrinks by one.
            CardSequenceWrapper temp = playerHands[currentPlayerIndex].ElementAt(0);
            playerHands[currentPlayerIndex].RemoveAt(0);

            // Flips the sign before use, so the first card laid after load gets -10.
            currentShift = -1 * currentShift;

            // Depth falls as the pile grows: an empty pile gives (52 - 0)/100 = 0.52, and five
            // cards give 0.47.
            float depth = (52 - cardPile.Count) / 100f;
            if (currentPlayerIndex == PlayerIndex.One)
            {
                temp.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER1_TO_CARDPILE);
            }
            else if (currentPlayerIndex == PlayerIndex.Two)
            {
                temp.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER2_TO_CARDPILE);
            }
            else if (currentPlayerIndex == PlayerIndex.Three)
            {
                temp.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER3_TO_CARDPILE);
            }
            else if (currentPlayerIndex == PlayerIndex.Four)
            {
                temp.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER4_TO_CARDPILE);
            }

            temp.UpdateShift(new Vector2(currentShift, 0));
            temp.UpdateDepth(depth);
            GameData.Sound.PlaySoundEffect("Dash");
            // Appended at the end, so this card becomes the top card checked by ValidClaim and
            // IsTimeForChallenge.
            cardPile.Add(temp);

            // activeCard tracks this card until its animation ends, and Play waits on the same
            // animation through cardPile.Last().
            activeCard = temp;
            this.ManagerState = ManagerStateType.Play;
        }
        /// <summary>
        /// Hides the turn indicators, then waits for the laid card's flight to the pile to finish
        /// before judging it in Active.
        /// </summary>
        private void UpdatePlay(GameTime gameTime)
        {
            if (!string.IsNullOrEmpty(turnArrow.ActiveSequenceKey))
            {
                turnArrow.ChangeSequence(string.Empty);
            }

            if (!string.IsNullOrEmpty(turnButton.ActiveSequenceKey))
            {
                turnButton.ChangeSequence(string.Empty);
            }

            // cardPile.Last() is the card just laid by UpdatePlayerInputReady, so the pile holds
            // at least one card here.
            if (cardPile.Last().Animation.GetActiveSequence().Done == true)
            {
                this.ManagerState = ManagerStateType.Active;
            }
        }
        /// <summary>
        /// Opens a slap window only when the top two pile cards share a value. Otherwise it goes
        /// straight to Process. The window closes when ACTIVE_INTERVAL_VALUE runs out, or earlier
        /// once all four players have answered and their answer animations are done.
        /// </summary>
        private void UpdateActive(GameTime gameTime)
        {
            // With fewer than two cards, or two different values, there is nothing to slap, so no
            // button is shown and no time passes.
            if (!ValidClaim())
            {
                this.ManagerState = ManagerStateType.Process;
            }
            else
            {
                // -1 marks the first frame of a valid slap: a random button is shown, and timing
                // starts on the next frame.
                if (activeQTEButton == -1)
                {
                    GameData.Sound.PlaySoundEffect("FaceCard");
                    // Plays the sound and picks the button in the same frame, so activeQTEButton
                    // is no longer -1 on the next frame.
                    ShowQTEButton();
                }
                else
                {
                    elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
                    // For example, after 3000 ms or more of frames, ACTIVE_INTERVAL_VALUE -
                    // elapsedGameTime <= 0, so the window closes and the state moves to Process.
                    if (ACTIVE_INTERVAL_VALUE - elapsedGameTime <= 0)
                    {
                        HideQTEButton();
                        elapsedGameTime = 0;
                        this.ManagerState = ManagerStateType.Process;
                    }

                    // A player who has not answered still has None; any None keeps the window open
                    // until the timeout.
                    bool allInputReceived = true;

                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        if (playerInput[i] == PlayerInput.None)
                            allInputReceived = false;
                    }
                    // Runs every frame of the window, so smashes start as soon as each late rat
                    // finishes its jump.
                    UpdateSmash();
                    // Waits for the answer animations as well, so the smash and oops poses finish
                    // before Process burns any cards.
                    if (allInputReceived && ActiveRatAnimationsDone())
                    {
                        HideQTEButton();
                        elapsedGameTime = 0;
                        this.ManagerState = ManagerStateType.Process;
                    }
                }
            }
        }
        /// <summary>
        /// Records one player's answer to an open slap. valid is decided by the caller. The first
        /// valid answer is First; a valid answer when someone is already First is Late; an invalid
        /// one is Wrong, which costs a card in Process.
        /// </summary>
        public void UpdatePlayerInputActive(PlayerIndex playerIndex, bool valid)
        {
            if (valid)
            {
                // Scans for an existing First so that at most one player can hold it for this
                // slap.
                bool firstPlayerFound = false;

                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (playerInput[i] == PlayerInput.First)
                    {
                        firstPlayerFound = true;
                        break;
                    }
                }
                // A player who already recorded First and presses again becomes Late, since their
                // own First entry is found in the scan.
                if(firstPlayerFound)
                {
                    playerInput[playerIndex] = PlayerInput.Late;
                }
                else
                {
                    playerInput[playerIndex] = PlayerInput.First;
                }
                this.Rats[playerIndex].ChangeSequence(RAT_SEQUENCE_GP_TOCARDPILE_KEY);
                GameData.Sound.PlaySoundEffect("Bounce");
            }
            else
            {
                // Wrong plays the oops pose; UpdateProcess later burns a card once this pose
                // finishes.
                playerInput[playerIndex] = PlayerInput.Wrong;
                this.Rats[playerIndex].ChangeSequence(RAT_SEQUENCE_GP_OOPS_KEY);
                GameData.Sound.PlaySoundEffect("WhistleFall");
            }
        }
        /// <summary>
        /// Turns late slappers into smashes. Each Late player whose jump has finished starts the
        /// smash pose, is flagged in smashPlayers and sets the base Bonk flag. If any smash started
        /// in this call, the First player is flagged too.
        /// </summary>
        private void UpdateSmash()
        {
            bool smashUpdated = false;
            // Defaults to player one, so if no player is First when a smash starts, player one is
            // the one flagged.
            PlayerIndex firstUpIndex = PlayerIndex.One;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (playerInput[i] == PlayerInput.First)
                {
                    firstUpIndex = i;
                }
                else if (playerInput[i] == PlayerInput.Late)
                {
                    // Requires the earlier pose to be done and the pose not already smash, so each
                    // late player starts the smash once per slap.
                    if (this.Rats[i].GetActiveSequence().Done && !this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_SMASH_KEY))
                    {
                        this.Rats[i].ChangeSequence(RAT_SEQUENCE_GP_SMASH_KEY);
                        smashUpdated = true;
                        smashPlayers[i] = true;
                        GameData.Sound.PlaySoundEffect("Collision2");
                        GameData.Sound.PlaySoundEffect("WhistleSmash");
                        // Sets the base-class Bonk flag; the Bonk particle type was passed to the
                        // base constructor.
                        Bonk = true;
                    }
                }
            }
            // The flag is true if any player started a smash in this call.
            if (smashUpdated)
            {
                smashPlayers[firstUpIndex] = true;
            }
        }
        /// <summary>
        /// Settles penalties after a play or slap. Each Wrong player whose oops pose has finished
        /// burns their front card to the bottom of the pile and is reset to None. Once the bottom
        /// card, the answer poses and all hand cards have stopped animating, the state moves to
        /// Reward.
        /// </summary>
        private void UpdateProcess(GameTime gameTime)
        {
            // Still runs smashes here, because the window can close by timeout before a late rat's
            // jump has finished.
            UpdateSmash();

            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                // Waits for the oops pose to finish, so the burned card leaves only after the
                // mistake has shown.
                if (playerInput[i] == PlayerInput.Wrong && this.Rats[i].GetActiveSequence().Done)
                {
                    // A Wrong player with an empty hand just has their input cleared.
                    if (PlayerHasCards(i))
                    {
                        CardSequenceWrapper temp = playerHands[i].ElementAt(0);
                        playerHands[i].RemoveAt(0);

                        // Burned cards use a fixed depth of 0.85, separate from the (52 -
                        // count)/100 depths of cards laid on turns.
                        temp.UpdateDepth(0.85f);
                        if (i == PlayerIndex.One)
                        {
                            temp.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER1_TO_CARDPILE);
                        }
                        else if (i == PlayerIndex.Two)
                        {
                            temp.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER2_TO_CARDPILE);
                        }
                        else if (i == PlayerIndex.Three)
                        {
                            temp.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER3_TO_CARDPILE);
                        }
                        else if (i == PlayerIndex.Four)
                        {
                            temp.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER4_TO_CARDPILE);
                        }
                        GameData.Sound.PlaySoundEffect("Dash");
                        // Inserts at index 0, the bottom of the pile, so the top card and the slap
                        // check are unaffected.
                        cardPile.Insert(0, temp);
                    }
                    // Resetting to None here makes each Wrong answer burn one card, not one card
                    // per frame.
                    playerInput[i] = PlayerInput.None;
                }
            }
            // Tracks whether the bottom card, which is the most recently burned card if any, has
            // finished moving.
            bool isLastCardGone = true;

            if (cardPile.ElementAt(0) != null && cardPile.ElementAt(0).Animation.GetActiveSequence().Done != true)
            {
                isLastCardGone = false;
            }
            // All three waits must pass, so a burn animation or answer pose still playing keeps
            // the game in Process.
            if (ActiveRatAnimationsDone() && isLastCardGone != false && CardAnimationsDone())
            {
                this.ManagerState = ManagerStateType.Reward;
            }
        }
        /// <summary>
        /// Gives the whole pile to the player who slapped First, if any, and clears every player's
        /// input. Once the rat poses and hand card animations are done, it ends the game or moves
        /// on to Challenge. It runs every frame while waiting, but after the first frame no one is
        /// First, so the pile is handed over once.
        /// </summary>
        public void UpdateReward(GameTime gameTime)
        {
            bool firstUp = false;
            PlayerIndex firstUpIndex = PlayerIndex.One;
            // Records the First player and clears every input in the same pass, so the next frame
            // finds no winner.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (playerInput[i] == PlayerInput.First)
                {
                    firstUpIndex = i;
                    firstUp = true;
                }
                // Every input is cleared here, including Late and Wrong, so the next slap starts
                // from None for all players.
                playerInput[i] = PlayerInput.None;
            }

            // With no First answer, for example when there was no valid slap or nobody answered in
            // time, the pile stays and play continues.
            if (firstUp)
            {
                GameData.Sound.PlaySoundEffect("CardPileWin");
                this.Rats[firstUpIndex].ChangeSequence(RAT_SEQUENCE_GP_TOPLATFORM_KEY);
                string temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER1;
                if (firstUpIndex == PlayerIndex.One)
                {
                    temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER1;
                }
                else if (firstUpIndex == PlayerIndex.Two)
                {
                    temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER2;
                }
                else if (firstUpIndex == PlayerIndex.Three)
                {
                    temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER3;
                }
                else
                {
                    temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER4;
                }
                // Moves cards in pile order, bottom first, onto the end of the winner's hand and
                // clears each card's shift, so the won cards are laid after the cards already
                // held.
                for (int i = 0; i < cardPile.Count; i++)
                {
                    cardPile.ElementAt(i).Animation.ChangeSequence(temp);
                    cardPile.ElementAt(i).UpdateShift(Vector2.Zero);
                    playerHands[firstUpIndex].Add(cardPile.ElementAt(i));
                }
                cardPile.Clear();
                // A won slap cancels any running challenge and clears its label.
                challengePlayerIndex = PlayerIndex.One;
                challengeCounter = -1;
                UpdateChallengeCounter();

                // The slapped cards now belong to a hand, so activeCard no longer refers to a pile
                // card.
                activeCard = null;
            }
            // Waits for the pile-to-hand animations before deciding, so IsGameOver counts the
            // hands with the new cards.
            if (AllRatAnimationsDone() && CardAnimationsDone())
            {
                if (IsGameOver())
                {
                    GameData.Sound.PlaySoundEffect("GameOver");
                    this.ManagerState = ManagerStateType.End;
                }
                else
                {
                    this.ManagerState = ManagerStateType.Challenge;
                }
            }
        }
        /// <summary>
        /// Handles face cards and aces. If no challenge is running and the top card is one, the
        /// current player becomes the challenger. While a challenge runs, each visit uses one try
        /// of the next player: laying another face card or ace passes the challenge to them, and
        /// running out of tries or cards gives the pile to the challenger. When animations allow,
        /// it picks who plays next and returns to Ready.
        /// </summary>
        private void UpdateChallenge(GameTime gameTime)
        {
            // -1 means no challenge is running, so the top card decides whether one starts.
            if (challengeCounter == -1)
            {
                // The current player is the one who just laid the top card, so they become the
                // challenger.
                if (IsTimeForChallenge())
                {
                    StartChallenge(currentPlayerIndex);
                }
            }
            else
            {
                //Update Counter
                challengeCounter--;
                // Decrements before checking, so a Queen that opens with 2 shows "One" after the
                // first reply and reaches 0 on the second.
                UpdateChallengeCounter();

                //Check Challenger's Card
                CardSequenceWrapper currentCard = cardPile.ElementAt(cardPile.Count - 1);

                // A reply that is itself a face card or ace turns the challenge around: the
                // replier becomes challengePlayerIndex with a fresh count.
                if (IsChallengeCard(currentCard))
                {
                    StartChallenge(currentPlayerIndex);
                }
                else if (challengeCounter == 0 || playerHands[currentPlayerIndex].Count == 0)
                {
                    // For example, after a Queen the next player lays a 5 (counter 1), then a 7
                    // (counter 0), so the pile goes to the Queen's player.
                    string temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER1;
                    if (challengePlayerIndex == PlayerIndex.One)
                    {
                        temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER1;
                    }
                    else if (challengePlayerIndex == PlayerIndex.Two)
                    {
                        temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER2;
                    }
                    else if (challengePlayerIndex == PlayerIndex.Three)
                    {
                        temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER3;
                    }
                    else
                    {
                        temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER4;
                    }
                    GameData.Sound.PlaySoundEffect("CardPileWin");
                    // Gives the pile to the challenger, bottom card first, in the same way as a
                    // won slap in UpdateReward.
                    for (int i = 0; i < cardPile.Count; i++)
                    {
                        cardPile.ElementAt(i).Animation.ChangeSequence(temp);
                        cardPile.ElementAt(i).UpdateShift(Vector2.Zero);
                        playerHands[challengePlayerIndex].Add(cardPile.ElementAt(i));
                    }
                    cardPile.Clear();
                    challengePlayerIndex = PlayerIndex.One;
                    challengeCounter = -1;
                    UpdateChallengeCounter();

                    activeCard = null;
                }
            }
            // The turn only moves on once no card or answer animation is still playing.
            if (AllRatAnimationsDone() && CardAnimationsDone())
            {
                if (IsGameOver())
                {
                    GameData.Sound.PlaySoundEffect("GameOver");
                    this.ManagerState = ManagerStateType.End;
                }
                else
                {
                    // The turn advances when no challenge is running, or when one has just been
                    // started or passed on by the current player. While a challenge runs against
                    // someone else, the same player keeps laying.
                    if (challengeCounter == -1 || currentPlayerIndex == challengePlayerIndex)
                    {
                        bool nextPlayerFound = false;
                        // Steps One to Four and back to One, skipping players with empty hands.
                        // The loop ends as soon as it finds a player who holds cards.
                        while (!nextPlayerFound)
                        {
                            if (currentPlayerIndex == PlayerIndex.One)
                            {
                                currentPlayerIndex = PlayerIndex.Two;
                            }
                            else if (currentPlayerIndex == PlayerIndex.Two)
                            {
                                currentPlayerIndex = PlayerIndex.Three;
                            }
                            else if (currentPlayerIndex == PlayerIndex.Three)
                            {
                                currentPlayerIndex = PlayerIndex.Four;
                            }
                            else if (currentPlayerIndex == PlayerIndex.Four)
                            {
                                currentPlayerIndex = PlayerIndex.One;
                            }
                            // Players with no cards are skipped, so UpdatePlayerInputReady always
                            // takes from a non-empty hand.
                            if (PlayerHasCards(currentPlayerIndex))
                            {
                                nextPlayerFound = true;
                            }
                        }
                    }
                    // Ready then points the arrow at the chosen player and waits for their input.
                    this.ManagerState = ManagerStateType.Ready;
                }
            }
        }
        /// <summary>
        /// Returns false while any player who has answered still has a rat pose playing. Players
        /// whose input is None are not checked.
        /// </summary>
        private bool AllRatAnimationsDone()
        {
            bool done = true;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                // Answers are tracked by playerInput, so a player who never answered cannot hold
                // up the game here.
                if (playerInput[i] != PlayerInput.None && !Rats[i].GetActiveSequence().Done)
                {
                    done = false;
                }
            }
            return done;
        }
        /// <summary>
        /// Returns false while any rat is still in its to-pile, oops or smash pose. It also clears
        /// the smash flag of each rat still playing one of those poses.
        /// </summary>
        private bool ActiveRatAnimationsDone()
        {
            bool done = true;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if ((this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_TOCARDPILE_KEY)
                    || this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_OOPS_KEY)
                    || this.Rats[i].ActiveSequenceKey.Equals(RAT_SEQUENCE_GP_SMASH_KEY)) && !Rats[i].GetActiveSequence().Done)
                {
                    done = false;
                    // Clears the smash flag for every rat still animating, whatever its input.
                    smashPlayers[i] = false;
                }
            }
            return done;
        }
        /// <summary>
        /// Returns true only when every card in every hand has finished its active sequence. Pile
        /// cards are not checked here.
        /// </summary>
        private bool CardAnimationsDone()
        {
            bool done = true;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                for (int j = 0; j < playerHands[i].Count; j++)
                {
                    if (!playerHands[i][j].Animation.GetActiveSequence().Done)
                    {
                        done = false;
                    }
                }
            }
            return done;
        }
        /// <summary>
        /// Shows the new champion label, then holds the end screen for END_INTERVAL_VALUE before
        /// moving to Done. If another player held the title, it waits for the old label's off
        /// sequence, started in IsGameOver, to finish before switching. Otherwise it switches at
        /// once.
        /// </summary>
        public void UpdateEnd(GameTime gameTime)
        {
            // champIndex and newChampKeyOn were set by IsGameOver when the game ended.
            if (currentChamp && champIndex != currentChampIndex)
            {
                // Waits for the off sequence to finish so that the two label animations do not
                // overlap.
                if (currentChamp && champLabel.GetActiveSequence().Done)
                {
                    champLabel.ChangeSequence(newChampKeyOn);
                    currentChampIndex = champIndex;
                    GameData.Sound.PlaySoundEffect("FaceCard");
                }
            }
            else if (!champLabel.ActiveSequenceKey.Equals(newChampKeyOn))
            {
                // Covers a first-time champion, or the same champion winning again when the label
                // shows another key. The equality check stops it from restarting every frame.
                currentChamp = true;
                champLabel.ChangeSequence(newChampKeyOn);
                currentChampIndex = champIndex;
                GameData.Sound.PlaySoundEffect("FaceCard");
            }

            // End has its own 5 s timer, separate from the label handover, so Done can arrive
            // before or after the label has finished.
            elapsedGameTime += gameTime.ElapsedGameTime.Milliseconds;
            if (END_INTERVAL_VALUE - elapsedGameTime <= 0)
            {
                elapsedGameTime = 0;
                this.ManagerState = ManagerStateType.Done;
            }
        }
        /// <summary>
        /// Done is the final state: nothing in this class moves out of it, and the clock stops
        /// counting here.
        /// </summary>
        public void UpdateDone(GameTime gameTime)
        { }
        #endregion

        #region Helper
        /// <summary>
        /// Opens a slap window on a random button and points the turn arrow at the pile.
        /// </summary>
        private void ShowQTEButton()
        {
            Random r = new Random();
            // Next(0, 4) returns 0 to 3, one of the four button indices.
            activeQTEButton = r.Next(0, 4);
            qteButtons[activeQTEButton].ChangeSequence(QTE_BUTTON_SEQUENCE_APPEAR_KEY);

            // Points the arrow at the pile for the slap; HideQTEButton clears it again.
            turnArrow.ChangeSequence(TURN_SEQUENCE_CARDPILE_KEY);
        }
        /// <summary>
        /// Closes the open window, if any, and marks it closed with -1. The guard means a second
        /// call does nothing, which matters because UpdateActive can reach it twice in one frame.
        /// </summary>
        private void HideQTEButton()
        {
            // Calling it when no window is open leaves everything unchanged.
            if (activeQTEButton != -1)
            {
                qteButtons[activeQTEButton].ChangeSequence(QTE_BUTTON_SEQUENCE_DISAPPEAR_KEY);
                activeQTEButton = -1;
                turnArrow.ChangeSequence(string.Empty);
            }
        }
        /// <summary>
        /// Shuffles cardPile in place with a Fisher-Yates pass, then gives each card a depth from
        /// its new position.
        /// </summary>
        public void ShuffleCards()
        {
            Random r = new Random();
            // For each spot in the cardPile, pick a random item to swap into that spot.
            for (int i = cardPile.Count - 1; i > 0; i--)
            {
                // Picks from 0 to i inclusive, so a card can stay in place; this keeps the shuffle
                // unbiased.
                int swapIndex = r.Next(i + 1);
                CardSequenceWrapper temp = cardPile[i];
                cardPile[i] = cardPile[swapIndex];
                cardPile[swapIndex] = temp;
            }
            for (int i = 0; i < cardPile.Count; i++)
            {
                // Sets depth to i/100, for example 0.51 for index 51. UpdateDeal replaces these
                // depths when it deals.
                cardPile[i].UpdateDepth(i / 100f);
            }
        }
        /// <summary>
        /// Returns true when a single player holds every card or the pile holds 52 cards, but never
        /// while a challenge is running. On game over it gives the pile to champIndex, sets
        /// newChampKeyOn, and turns off the old champion's label when the title changes hands. It
        /// also ranks the old champion's streak in the saved top three and resets that streak to 0.
        /// </summary>
        private bool IsGameOver()
        {
            // A running challenge postpones the check until the challenge is settled.
            if (challengeCounter != -1)
            {
                return false;
            }

            bool gameOver = false;
            // Player one is the default champion, and stays champion when the pile holds 52 cards
            // and no single hand does.
            champIndex = PlayerIndex.One;

            if (playerHands[PlayerIndex.Two].Count == 0 && playerHands[PlayerIndex.Three].Count == 0 && playerHands[PlayerIndex.Four].Count == 0)
            {
                champIndex = PlayerIndex.One;
            }
            if (playerHands[PlayerIndex.One].Count == 0 && playerHands[PlayerIndex.Three].Count == 0 && playerHands[PlayerIndex.Four].Count == 0)
            {
                champIndex = PlayerIndex.Two;
            }
            if (playerHands[PlayerIndex.One].Count == 0 && playerHands[PlayerIndex.Two].Count == 0 && playerHands[PlayerIndex.Four].Count == 0)
            {
                champIndex = PlayerIndex.Three;
            }
            if (playerHands[PlayerIndex.One].Count == 0 && playerHands[PlayerIndex.Two].Count == 0 && playerHands[PlayerIndex.Three].Count == 0)
            {
                champIndex = PlayerIndex.Four;
            }

            // The same four "three other hands are empty" tests as above, plus a pile of 52 cards.
            if (playerHands[PlayerIndex.Two].Count == 0 && playerHands[PlayerIndex.Three].Count == 0 && playerHands[PlayerIndex.Four].Count == 0 ||
                playerHands[PlayerIndex.One].Count == 0 && playerHands[PlayerIndex.Three].Count == 0 && playerHands[PlayerIndex.Four].Count == 0 ||
                playerHands[PlayerIndex.One].Count == 0 && playerHands[PlayerIndex.Two].Count == 0 && playerHands[PlayerIndex.Four].Count == 0 ||
                playerHands[PlayerIndex.One].Count == 0 && playerHands[PlayerIndex.Two].Count == 0 && playerHands[PlayerIndex.Three].Count == 0 ||
                cardPile.Count == 52)
            {
                gameOver = true;
                // Refreshes rat poses from the final hand sizes before the pile is moved.
                UpdateReadyRatAnimations();
                challengeCounter = -1;
                UpdateChallengeCounter();

                // Chooses the pile-to-hand animation and the on key for the winner together, so
                // the cards and the label point at the same player.
                string temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER1;
                if (champIndex == PlayerIndex.One)
                {
                    temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER1;
                    newChampKeyOn = CHAMP_PLAYER1_ON_KEY;
                }
                else if (champIndex == PlayerIndex.Two)
                {
                    temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER2;
                    newChampKeyOn = CHAMP_PLAYER2_ON_KEY;
                }
                else if (champIndex == PlayerIndex.Three)
                {
                    temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER3;
                    newChampKeyOn = CHAMP_PLAYER3_ON_KEY;
                }
                else
                {
                    temp = CARD_SEQUENCE_CARDPILE_TO_PLAYER4;
                    newChampKeyOn = CHAMP_PLAYER4_ON_KEY;
                }

                // Moves any remaining pile cards into the winner's hand.
                for (int i = 0; i < cardPile.Count; i++)
                {
                    cardPile.ElementAt(i).Animation.ChangeSequence(temp);
                    cardPile.ElementAt(i).UpdateShift(Vector2.Zero);
                    playerHands[champIndex].Add(cardPile.ElementAt(i));
                }
                cardPile.Clear();

                // When there was no previous champion, the label is turned on later in UpdateEnd
                // without an off sequence.
                if (currentChamp)
                {
                    if (champIndex != currentChampIndex)
                    {
                        champLabel.ChangeSequence(currentChampKeyOff);
                        GameData.Sound.PlaySoundEffect("WhistleFall");

                        //Update Win Streak Data
                        if (GameData.Session.Players[currentChampIndex].WinStreak >= int.Parse(GameData.SaveData.WinStreakScore1))
                        {
                            // The saved scores are strings parsed with int.Parse. A streak at
                            // least as high as first place shifts first and second down one place.
                            // For example, a saved table of 7, 5, 2 and a streak of 6 fall to the
                            // next branch and become 7, 6, 5.
                            GameData.SaveData.WinStreakScore3 = GameData.SaveData.WinStreakScore2;
                            GameData.SaveData.WinStreakGamerTag3 = GameData.SaveData.WinStreakGamerTag2;
                            GameData.SaveData.WinStreakScore2 = GameData.SaveData.WinStreakScore1;
                            GameData.SaveData.WinStreakGamerTag2 = GameData.SaveData.WinStreakGamerTag1;
                            GameData.SaveData.WinStreakScore1 = GameData.Session.Players[currentChampIndex].WinStreak.ToString();
                            GameData.SaveData.WinStreakGamerTag1 = GameData.Session.Players[currentChampIndex].Gamertag;
                        }
                        else if (GameData.Session.Players[currentChampIndex].WinStreak >= int.Parse(GameData.SaveData.WinStreakScore2))
                        {
                            // A streak ranked second pushes the old second place to third and
                            // drops the old third.
                            GameData.SaveData.WinStreakScore3 = GameData.SaveData.WinStreakScore2;
                            GameData.SaveData.WinStreakGamerTag3 = GameData.SaveData.WinStreakGamerTag2;
                            GameData.SaveData.WinStreakScore2 = GameData.Session.Players[currentChampIndex].WinStreak.ToString();
                            GameData.SaveData.WinStreakGamerTag2 = GameData.Session.Players[currentChampIndex].Gamertag;
                        }
                        else if (GameData.Session.Players[currentChampIndex].WinStreak >= int.Parse(GameData.SaveData.WinStreakScore3))
                        {
                            // Third place is replaced when the streak ties or beats it.
                            GameData.SaveData.WinStreakScore3 = GameData.Session.Players[currentChampIndex].WinStreak.ToString();
                            GameData.SaveData.WinStreakGamerTag3 = GameData.Session.Players[currentChampIndex].Gamertag;
                        }

                        // The dethroned champion's streak is reset to 0 after it has been
                        // recorded.
                        GameData.Session.Players[currentChampIndex].WinStreak = 0;
                    }
                }

                // Every player except the winner plays the oops pose and a fall sound.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    if (i != champIndex)
                    {
                        GameData.Sound.PlaySoundEffect("WhistleFall");
                        this.Rats[i].ChangeSequence(RAT_SEQUENCE_GP_OOPS_KEY);
                    }
                }
            }
            return gameOver;
        }
        /// <summary>
        /// Returns the last player, in One-to-Four order, for whom hand plus pile make 52 cards, or
        /// player one if none do.
        /// </summary>
        public PlayerIndex GetWinnerIndex()
        {
            PlayerIndex winningPlayerIndex = PlayerIndex.One;
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                if (CheckPlayerWon(i))
                    winningPlayerIndex = i;
            }
            return winningPlayerIndex;
        }
        /// <summary>
        /// Counts the pile in the total, so a player holding 40 cards with 12 in the pile counts as
        /// the winner.
        /// </summary>
        private bool CheckPlayerWon(PlayerIndex playerIndex)
        {
            bool playerWon = false;
            if ((playerHands[playerIndex].Count + cardPile.Count) == 52)
                playerWon = true;
            return playerWon;
        }
        /// <summary>
        /// True for any non-empty hand. Used by the Challenge rotation and before burning a card.
        /// </summary>
        public bool PlayerHasCards(PlayerIndex playerIndex)
        {
            bool playerHasCards = false;
            if (playerHands[playerIndex].Count > 0)
                playerHasCards = true;
            return playerHasCards;
        }
        /// <summary>
        /// A slap is valid only when at least two cards are on the pile and the top two share a
        /// value, whatever their suits. For example, a 7 on a 7 is valid, and a 7 on an 8 is not.
        /// </summary>
        private bool ValidClaim()
        {
            bool claimValid = false;
            if (cardPile.Count >= 2)
            {
                CardSequenceWrapper topCard = cardPile.ElementAt(cardPile.Count - 1);
                CardSequenceWrapper secondTopCard = cardPile.ElementAt(cardPile.Count - 2);
                // Compares Value only, so suits play no part.
                if (topCard.Value == secondTopCard.Value)
                {
                    claimValid = true;
                }
            }
            return claimValid;
        }
        /// <summary>
        /// True when the top card is a face card or an ace. An empty pile, for example right after
        /// a won slap, gives false.
        /// </summary>
        private bool IsTimeForChallenge()
        {
            bool timeForChallenge = false;
            if (cardPile.Count > 0)
            {
                CardSequenceWrapper topCard = cardPile.ElementAt(cardPile.Count - 1);
                if (IsChallengeCard(topCard))
                {
                    timeForChallenge = true;
                }
            }
            return timeForChallenge;
        }
        /// <summary>
        /// Makes playerIndex the challenger and sets the number of tries from the top card's value.
        /// Callers check IsChallengeCard first, so one of the four branches always applies.
        /// </summary>
        private void StartChallenge(PlayerIndex playerIndex)
        {
            GameData.Sound.PlaySoundEffect("FaceCard");
            challengePlayerIndex = playerIndex;
            CardSequenceWrapper card = cardPile.ElementAt(cardPile.Count - 1);
            // An Ace gives 4 tries, a King 3, a Queen 2 and a Jack 1.
            if (card.Value == CardValueType.Ace)
            {
                challengeCounter = 4;
            }
            else if (card.Value == CardValueType.King)
            {
                challengeCounter = 3;
            }
            else if (card.Value == CardValueType.Queen)
            {
                challengeCounter = 2;
            }
            else if (card.Value == CardValueType.Jack)
            {
                challengeCounter = 1;
            }
            UpdateChallengeCounter();
        }
        /// <summary>
        /// Shows the label for 1 to 4 and clears it for any other value, including -1 and 0.
        /// </summary>
        private void UpdateChallengeCounter()
        {
            if (challengeCounter == 1)
            {
                challengeCounterLabel.ChangeSequence(CHALLENGE_COUNTER_SEQUENCE_ONE_KEY);
            }
            else if (challengeCounter == 2)
            {
                challengeCounterLabel.ChangeSequence(CHALLENGE_COUNTER_SEQUENCE_TWO_KEY);
            }
            else if (challengeCounter == 3)
            {
                challengeCounterLabel.ChangeSequence(CHALLENGE_COUNTER_SEQUENCE_THREE_KEY);
            }
            else if (challengeCounter == 4)
            {
                challengeCounterLabel.ChangeSequence(CHALLENGE_COUNTER_SEQUENCE_FOUR_KEY);
            }
            else
                challengeCounterLabel.ChangeSequence(string.Empty);
        }
        /// <summary>
        /// Jack, Queen, King and Ace count as challenge cards; every other value does not.
        /// </summary>
        private bool IsChallengeCard(CardSequenceWrapper card)
        {
            bool cardIsChallenge = false;
            if (card.Value == CardValueType.Ace || card.Value == CardValueType.King || card.Value == CardValueType.Queen || card.Value == CardValueType.Jack)
            {
                cardIsChallenge = true;
            }
            return cardIsChallenge;
        }
        /// <summary>
        /// True once the player has recorded any answer (First, Late or Wrong) since inputs were
        /// last cleared.
        /// </summary>
        public bool PlayerMadeClaim(PlayerIndex playerIndex)
        {
            return playerInput[playerIndex] != PlayerInput.None;
        }
        /// <summary>
        /// Formats a whole number of seconds as minutes and seconds without zero padding, for
        /// example "125" becomes "2m 5s".
        /// </summary>
        private string FormatTime(string time)
        {
            // Parses the string back to a number; Update passes in an integer string it built with
            // ToString.
            int timeNumber = int.Parse(time);
            int minutes = timeNumber / 60;
            int seconds = timeNumber % 60;
            return (minutes.ToString() + "m " + seconds.ToString() + "s");
        }
        #endregion
    }
}
