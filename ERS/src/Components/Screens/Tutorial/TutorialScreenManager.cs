/*
 * Runs a scripted tutorial over the gameplay board layout. LoadContent loads the four player
 * areas, the central card pile, two tutorial text bars, the arrows, a challenge counter, a button
 * prompt and a full deck of card entities, then deals six chosen cards into the four hands. Each
 * call to UpdateNextStep moves managerState on by one step, swaps the two text lines and moves
 * arrows, counters and cards. Within this file, PlayCard is the only path that takes a card from a
 * hand onto the shared cardPile. Update turns the sizes of playerHands and cardPile into meter
 * clone counts each frame while the transition is ready, so the meters follow whatever the steps
 * moved. LoadContent must run before Update or the first step, because both use the entities it
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using ObneRa;

using ERS.Components.Entity;
using ERS.Components.Screens.Gameplay;

namespace ERS.Components.Screens.Tutorial
{
    /// <summary>
    /// This screen drives the tutorial: it lays out the gameplay board and steps through a scripted
    /// demo, one step per call to UpdateNextStep.
    /// </summary>
    public class TutorialScreenManager : ScreenComponentManager
    {
        /// <summary>
        /// Each A and B pair fills the two tutorial bars for one step. Step 1 text is set in
        /// LoadContent, and each later pair is set by the UpdateNextStep branch that moves into
        /// that step; for example, the Step1 branch sets STEP_2A and STEP_2B.
        /// </summary>
        private const string STEP_1A_TEXT = "Welcome to the tutorial!";
        private const string STEP_1B_TEXT = "Getting all the cards wins a game";
        private const string STEP_2A_TEXT = "This is the card pile and the";
        private const string STEP_2B_TEXT = "card meter for player 1";
        private const string STEP_3A_TEXT = "This is the card pile and the";
        private const string STEP_3B_TEXT = "card meter for player 2";
        private const string STEP_4A_TEXT = "This is the card pile and the";
        private const string STEP_4B_TEXT = "card meter for player 3";
        private const string STEP_5A_TEXT = "This is the card pile and the";
        private const string STEP_5B_TEXT = "card meter for player 4";
        private const string STEP_6A_TEXT = "This is the active card pile";
        private const string STEP_6B_TEXT = "Cards in play go here";
        private const string STEP_7A_TEXT = "When it is your turn";
        private const string STEP_7B_TEXT = "This icon will appear on your pile";
        private const string STEP_8A_TEXT = "Press the A button to play a card";
        private const string STEP_8B_TEXT = "Go ahead and try it!";
        private const string STEP_9A_TEXT = "Win the card pile with the Pairs Rule";
        private const string STEP_9B_TEXT = "or with a Challenge";
        private const string STEP_10A_TEXT = "If a pair is on the active card pile";
        private const string STEP_10B_TEXT = "Press the button first to win";
        private const string STEP_11A_TEXT = "Be careful!  Press the wrong button";
        private const string STEP_11B_TEXT = "and you lose a card";
        private const string STEP_12A_TEXT = "A face card starts a Challenge";
        private const string STEP_12B_TEXT = "Beat a Challenge with a face card";
        private const string STEP_13A_TEXT = "An Ace gives the next player";
        private const string STEP_13B_TEXT = "4 turns to beat the Challenge";
        private const string STEP_14A_TEXT = "A King gives the next player";
        private const string STEP_14B_TEXT = "3 turns to beat the Challenge";
        private const string STEP_15A_TEXT = "A Queen gives the next player";
        private const string STEP_15B_TEXT = "2 turns to beat the Challenge";
        private const string STEP_16A_TEXT = "A Jack gives the next player ";
        private const string STEP_16B_TEXT = "1 turn to beat the Challenge";
        private const string STEP_17A_TEXT = "If the Challenge is lost then the";
        private const string STEP_17B_TEXT = "pile goes to the last challenger";
        private const string STEP_18A_TEXT = "The Pairs Rule is still active during ";
        private const string STEP_18B_TEXT = "a Challenge so pay attention!";
        private const string STEP_19A_TEXT = "Even if you are out of cards you ";
        private const string STEP_19B_TEXT = "can still win the pile with Pairs";

        /// <summary>
        /// The two bars that carry the STEP texts. Their wrappers are kept in tutorialText1 and
        /// tutorialText2, and UpdateNextStep changes only the text, never the bar.
        /// </summary>
        const string TUTORIAL_LABEL_1_SEQUENCE_ASSET = "Sequences/Tutorial/TutorialLabel1";
        const string TUTORIAL_LABEL_2_SEQUENCE_ASSET = "Sequences/Tutorial/TutorialLabel2";

        const string CARD_PILE_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/CardPilePlatform";
        const string CARD_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/ScoreBar";
        const string CARD_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/MeterCard";

        const string PLAYER1_NAME_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player1/NameBar";
        const string PLAYER1_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Player1/Platform";
        const string PLAYER1_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player1/ScoreBar";
        const string PLAYER1_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Player1/MeterCard";

        const string PLAYER2_NAME_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player2/NameBar";
        const string PLAYER2_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Player2/Platform";
        const string PLAYER2_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player2/ScoreBar";
        const string PLAYER2_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Player2/MeterCard";

        const string PLAYER3_NAME_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player3/NameBar";
        const string PLAYER3_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Player3/Platform";
        const string PLAYER3_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player3/ScoreBar";
        const string PLAYER3_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Player3/MeterCard";

        const string PLAYER4_NAME_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player4/NameBar";
        const string PLAYER4_PLATFORM_SEQUENCE_ASSET = "Sequences/Gameplay/Player4/Platform";
        const string PLAYER4_SCORE_BAR_SEQUENCE_ASSET = "Sequences/Gameplay/Player4/ScoreBar";
        const string PLAYER4_METER_CARD_SEQUENCE_ASSET = "Sequences/Gameplay/Player4/MeterCard";

        /// <summary>
        /// Sequence key passed to every static board piece (platforms, score bars, meter cards,
        /// name bars and tutorial bars) right after it is loaded.
        /// </summary>
        const string STATIC_SEQUENCE_IDLE_KEY = "Idle";

        const string PILE_ARROW_SEQUENCE_ASSET = "Sequences/Tutorial/PileArrow";
        const string METER_ARROW_SEQUENCE_ASSET = "Sequences/Tutorial/MeterArrow";
        const string TURN_ARROW_SEQUENCE_ASSET = "Sequences/Gameplay/Turn/Arrow";
        const string TURN_BUTTON_SEQUENCE_ASSET = "Sequences/Gameplay/Turn/Button";

        /// <summary>
        /// These keys do two jobs. They are sequence keys that point the pile, meter and turn
        /// arrows and the turn button at a player or at the card pile, and the player keys are also
        /// the text shown on each name bar.
        /// </summary>
        const string TURN_SEQUENCE_PLAYER1_KEY = "Player1";
        const string TURN_SEQUENCE_PLAYER2_KEY = "Player2";
        const string TURN_SEQUENCE_PLAYER3_KEY = "Player3";
        const string TURN_SEQUENCE_PLAYER4_KEY = "Player4";
        const string TURN_SEQUENCE_CARDPILE_KEY = "CardPile";

        const string CHALLENGE_COUNTER_SEQUENCE_ASSET = "Sequences/Gameplay/ChallengeCounter";

        /// <summary>
        /// Counter keys used from Step 13 to Step 16, counting down Four, Three, Two, One as the
        /// Ace, King, Queen and Jack are played.
        /// </summary>
        const string CHALLENGE_COUNTER_SEQUENCE_ONE_KEY = "One";
        const string CHALLENGE_COUNTER_SEQUENCE_TWO_KEY = "Two";
        const string CHALLENGE_COUNTER_SEQUENCE_THREE_KEY = "Three";
        const string CHALLENGE_COUNTER_SEQUENCE_FOUR_KEY = "Four";

        const string QTE_BUTTON_Y_SEQUENCE_ASSET = "Sequences/Gameplay/QTEButtons/QTEButtonY";

        const string QTE_BUTTON_SEQUENCE_APPEAR_KEY = "Appear";
        const string QTE_BUTTON_SEQUENCE_DISAPPEAR_KEY = "Disappear";


        /// <summary>
        /// Folder prefix for card assets. LoadContent appends the suit and value names, as in
        /// PATH_SEQUENCE_ASSET + "Spades" + "/" + "Five".
        /// </summary>
        const string PATH_SEQUENCE_ASSET = "Sequences/Gameplay/Cards/";

        /// <summary>
        /// Sequence keys on each card entity. A PlayerNToCardPile key is used when PlayCard moves a
        /// card onto the pile, and a CardPileToPlayerN key is used when a card is dealt or when a
        /// pile is won.
        /// </summary>
        const string CARD_SEQUENCE_PLAYER1_TO_CARDPILE = "Player1ToCardPile";
        const string CARD_SEQUENCE_CARDPILE_TO_PLAYER1 = "CardPileToPlayer1";

        const string CARD_SEQUENCE_PLAYER2_TO_CARDPILE = "Player2ToCardPile";
        const string CARD_SEQUENCE_CARDPILE_TO_PLAYER2 = "CardPileToPlayer2";
        
        const string CARD_SEQUENCE_PLAYER3_TO_CARDPILE = "Player3ToCardPile";
        const string CARD_SEQUENCE_CARDPILE_TO_PLAYER3 = "CardPileToPlayer3";

        const string CARD_SEQUENCE_PLAYER4_TO_CARDPILE = "Player4ToCardPile";
        const string CARD_SEQUENCE_CARDPILE_TO_PLAYER4 = "CardPileToPlayer4";

        /// <summary>
        /// Meter card for the central pile. Update sets its clone count to cardPile.Count.
        /// </summary>
        SequenceEntity cardPilePlatform;
        SequenceEntity cardPileScoreBar;
        SequenceEntity cardPileMeterCard;

        SequenceEntity player1NameBar;
        SequenceEntity player1Platform;
        SequenceEntity player1ScoreBar;
        SequenceEntity player1MeterCard;

        SequenceEntity player2NameBar;
        SequenceEntity player2Platform;
        SequenceEntity player2ScoreBar;
        SequenceEntity player2MeterCard;

        SequenceEntity player3NameBar;
        SequenceEntity player3Platform;
        SequenceEntity player3ScoreBar;
        SequenceEntity player3MeterCard;

        SequenceEntity player4NameBar;
        SequenceEntity player4Platform;
        SequenceEntity player4ScoreBar;
        SequenceEntity player4MeterCard;

        TextBarSequenceWrapper player1NameText;
        TextBarSequenceWrapper player2NameText;
        TextBarSequenceWrapper player3NameText;
        TextBarSequenceWrapper player4NameText;

        SequenceEntity challengeCounterLabel;

        SequenceEntity pileArrow;
        SequenceEntity meterArrow;
        SequenceEntity turnArrow;
        SequenceEntity turnButton;

        SequenceEntity qteButton;

        /// <summary>
        /// Hands by player, with index 0 as the next card PlayCard takes. The constructor fills all
        /// four keys, so the lookups here never miss a key.
        /// </summary>
        Dictionary<PlayerIndex, List<CardSequenceWrapper>> playerHands;
        /// <summary>
        /// Cards currently on the central pile, in the order played. The pile is emptied only by
        /// the Step10 and Step17 branches, which hand it to a player.
        /// </summary>
        List<CardSequenceWrapper> cardPile;
        /// <summary>
        /// Every card entity loaded, one per suit and value. Dealt cards stay in this list as well,
        /// since it is only searched, never drawn from.
        /// </summary>
        List<CardSequenceWrapper> deck;

        SequenceEntity tutorialBar1;
        SequenceEntity tutorialBar2;

        TextBarSequenceWrapper tutorialText1;
        TextBarSequenceWrapper tutorialText2;

        /// <summary>
        /// Setting this property changes which branch UpdateNextStep runs next but does not replay
        /// the card moves of the skipped steps. For example, jumping straight to Step10 would hand
        /// an empty pile to player 1.
        /// </summary>
        public ManagerStateType ManagerState
        {
            set { managerState = value; }
            get { return managerState; }
        }
        /// <summary>
        /// Starts at Step1, which matches the STEP_1 text that LoadContent puts on the bars.
        /// </summary>
        ManagerStateType managerState = ManagerStateType.Step1;

        public TutorialScreenManager(Game game, ContentManager content, SpriteBatch sb, string backgroundAsset)
            : base(game, content, sb, backgroundAsset, ParticleType.None)
        {
            // Update defaults
            HieroglyphicsFlag = false;
            ButtonGuide = ButtonGuideType.Both;

            playerHands = new Dictionary<PlayerIndex, List<CardSequenceWrapper>>();

            // Every player gets an empty hand before the demo cards are dealt. This way the meter
            // lookups in Update always find a key.
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                playerHands.Add(playerIndex, new List<CardSequenceWrapper>());
            }

            // Both lists start empty. The deck is filled and the hands are dealt only in
            // LoadContent.
            cardPile = new List<CardSequenceWrapper>();
            deck = new List<CardSequenceWrapper>();
        }

        protected override void LoadContent()
        {
            // Base content loads first. Font is passed to every text bar created below.
            base.LoadContent();

            // Each static piece follows the same three calls: load, switch to the Idle sequence,
            // and register with SequenceEntities, which the base class owns.
            cardPilePlatform = Game.Content.Load<SequenceEntity>(CARD_PILE_PLATFORM_SEQUENCE_ASSET);
            cardPilePlatform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(cardPilePlatform);

            cardPileScoreBar = Game.Content.Load<SequenceEntity>(CARD_SCORE_BAR_SEQUENCE_ASSET);
            cardPileScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(cardPileScoreBar);

            cardPileMeterCard = Game.Content.Load<SequenceEntity>(CARD_METER_CARD_SEQUENCE_ASSET);
            // Sets the clone offset on the first block of the first chain that the dictionary
            // enumerates, to (5, 0). Update later sets Clones on this same block, so the two lines
            // must keep pointing at the same chain and block.
            cardPileMeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            cardPileMeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(cardPileMeterCard);

            player1Platform = Game.Content.Load<SequenceEntity>(PLAYER1_PLATFORM_SEQUENCE_ASSET);
            player1Platform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player1Platform);

            player1ScoreBar = Game.Content.Load<SequenceEntity>(PLAYER1_SCORE_BAR_SEQUENCE_ASSET);
            player1ScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player1ScoreBar);

            player1MeterCard = Game.Content.Load<SequenceEntity>(PLAYER1_METER_CARD_SEQUENCE_ASSET);
            player1MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            player1MeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player1MeterCard);

            player2Platform = Game.Content.Load<SequenceEntity>(PLAYER2_PLATFORM_SEQUENCE_ASSET);
            player2Platform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player2Platform);

            player2ScoreBar = Game.Content.Load<SequenceEntity>(PLAYER2_SCORE_BAR_SEQUENCE_ASSET);
            player2ScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player2ScoreBar);

            player2MeterCard = Game.Content.Load<SequenceEntity>(PLAYER2_METER_CARD_SEQUENCE_ASSET);
            player2MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            player2MeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player2MeterCard);

            player3Platform = Game.Content.Load<SequenceEntity>(PLAYER3_PLATFORM_SEQUENCE_ASSET);
            player3Platform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player3Platform);

            player3ScoreBar = Game.Content.Load<SequenceEntity>(PLAYER3_SCORE_BAR_SEQUENCE_ASSET);
            player3ScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player3ScoreBar);

            player3MeterCard = Game.Content.Load<SequenceEntity>(PLAYER3_METER_CARD_SEQUENCE_ASSET);
            player3MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            player3MeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player3MeterCard);

            player4Platform = Game.Content.Load<SequenceEntity>(PLAYER4_PLATFORM_SEQUENCE_ASSET);
            player4Platform.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player4Platform);

            player4ScoreBar = Game.Content.Load<SequenceEntity>(PLAYER4_SCORE_BAR_SEQUENCE_ASSET);
            player4ScoreBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player4ScoreBar);

            player4MeterCard = Game.Content.Load<SequenceEntity>(PLAYER4_METER_CARD_SEQUENCE_ASSET);
            player4MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).CloneOffset = new Vector2(5, 0);
            player4MeterCard.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(player4MeterCard);

            // The challenge counter gets no Idle sequence here. Its first sequence is set only
            // when Step 13 starts the challenge.
            challengeCounterLabel = Game.Content.Load<SequenceEntity>(CHALLENGE_COUNTER_SEQUENCE_ASSET);
            SequenceEntities.Add(challengeCounterLabel);

            // Name bars are wrapped as text bars and added to ScreenTextBars instead of
            // SequenceEntities. Each shows its player key, for example "Player1".
            player1NameBar = Game.Content.Load<SequenceEntity>(PLAYER1_NAME_BAR_SEQUENCE_ASSET);
            player1NameBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            player1NameText = new TextBarSequenceWrapper(player1NameBar, Font, TURN_SEQUENCE_PLAYER1_KEY);
            ScreenTextBars.Add(player1NameText);

            player2NameBar = Game.Content.Load<SequenceEntity>(PLAYER2_NAME_BAR_SEQUENCE_ASSET);
            player2NameBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            player2NameText = new TextBarSequenceWrapper(player2NameBar, Font, TURN_SEQUENCE_PLAYER2_KEY);
            ScreenTextBars.Add(player2NameText);

            player3NameBar = Game.Content.Load<SequenceEntity>(PLAYER3_NAME_BAR_SEQUENCE_ASSET);
            player3NameBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            player3NameText = new TextBarSequenceWrapper(player3NameBar, Font, TURN_SEQUENCE_PLAYER3_KEY);
            ScreenTextBars.Add(player3NameText);

            player4NameBar = Game.Content.Load<SequenceEntity>(PLAYER4_NAME_BAR_SEQUENCE_ASSET);
            player4NameBar.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            player4NameText = new TextBarSequenceWrapper(player4NameBar, Font, TURN_SEQUENCE_PLAYER4_KEY);
            ScreenTextBars.Add(player4NameText);

            // The wrapper starts with the step 1 text. From here on, UpdateNextStep changes only
            // the text through tutorialText1 and tutorialText2.
            tutorialBar1 = Game.Content.Load<SequenceEntity>(TUTORIAL_LABEL_1_SEQUENCE_ASSET);
            tutorialBar1.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            tutorialText1 = new TextBarSequenceWrapper(tutorialBar1, Font, STEP_1A_TEXT);
            ScreenTextBars.Add(tutorialText1);

            tutorialBar2 = Game.Content.Load<SequenceEntity>(TUTORIAL_LABEL_2_SEQUENCE_ASSET);
            tutorialBar2.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            tutorialText2 = new TextBarSequenceWrapper(tutorialBar2, Font, STEP_1B_TEXT);
            ScreenTextBars.Add(tutorialText2);

            // The button prompt, turn arrow and turn button are registered without a starting
            // sequence. The steps later give them a key such as Appear or Player1.
            qteButton = Game.Content.Load<SequenceEntity>(QTE_BUTTON_Y_SEQUENCE_ASSET);
            SequenceEntities.Add(qteButton);

            turnArrow = Game.Content.Load<SequenceEntity>(TURN_ARROW_SEQUENCE_ASSET);
            SequenceEntities.Add(turnArrow);

            turnButton = Game.Content.Load<SequenceEntity>(TURN_BUTTON_SEQUENCE_ASSET);
            SequenceEntities.Add(turnButton);

            // Builds the deck from every suit and every value that GetValues returns, loading one
            // entity per card. Every card is registered for drawing, even the 46 that are never
            // dealt.
            foreach (CardSuitType suit in GetValues(CardSuitType.Clubs))
            {
                foreach (CardValueType value in GetValues(CardValueType.Ace))
                {
                    // Uses the enum names as folder and file names, so renaming an enum member
                    // changes the asset path it loads.
                    string cardAssetName = PATH_SEQUENCE_ASSET + suit + "/" + value;
                    SequenceEntity cardEntity = Game.Content.Load<SequenceEntity>(cardAssetName);
                    SequenceEntities.Add(cardEntity);
                    CardSequenceWrapper card = new CardSequenceWrapper(suit, value, cardEntity);
                    deck.Add(card);
                }
            }

            // Demo Cards

            CardSequenceWrapper pairCard1 = deck.First(card => (card.Suit == CardSuitType.Spades && card.Value == CardValueType.Five));
            CardSequenceWrapper pairCard2 = deck.First(card => (card.Suit == CardSuitType.Clubs && card.Value == CardValueType.Five));

            CardSequenceWrapper challengeCard1 = deck.First(card => (card.Suit == CardSuitType.Spades && card.Value == CardValueType.Ace));
            CardSequenceWrapper challengeCard2 = deck.First(card => (card.Suit == CardSuitType.Hearts && card.Value == CardValueType.King));
            CardSequenceWrapper challengeCard3 = deck.First(card => (card.Suit == CardSuitType.Diamonds && card.Value == CardValueType.Queen));
            CardSequenceWrapper challengeCard4 = deck.First(card => (card.Suit == CardSuitType.Clubs && card.Value == CardValueType.Jack));

            // Deal: player 1 gets the Five of Clubs and then the Ace of Spades, and player 2 gets
            // the Five of Spades and then the King of Hearts. Players 3 and 4 get the Queen of
            // Diamonds and the Jack of Clubs. This order is what the steps rely on: the two Fives
            // are played first, and PlayCard always takes index 0.
            List<CardSequenceWrapper> player1Hand = playerHands[PlayerIndex.One];
            player1Hand.Add(pairCard2);
            player1Hand.Add(challengeCard1);
            // Each dealt card starts on its pile-to-player sequence, the same key used later when
            // a player wins the pile.
            pairCard2.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER1);
            challengeCard1.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER1);

            List<CardSequenceWrapper> player2Hand = playerHands[PlayerIndex.Two];
            player2Hand.Add(pairCard1);
            player2Hand.Add(challengeCard2);
            pairCard1.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER2);
            challengeCard2.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER2);

            List<CardSequenceWrapper> player3Hand = playerHands[PlayerIndex.Three];
            player3Hand.Add(challengeCard3);
            challengeCard3.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER3);

            List<CardSequenceWrapper> player4Hand = playerHands[PlayerIndex.Four];
            player4Hand.Add(challengeCard4);
            challengeCard4.Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER4);

            // The arrows are loaded after the cards, so they come later in SequenceEntities than
            // every card.
            pileArrow = Game.Content.Load<SequenceEntity>(PILE_ARROW_SEQUENCE_ASSET);
            SequenceEntities.Add(pileArrow);

            meterArrow = Game.Content.Load<SequenceEntity>(METER_ARROW_SEQUENCE_ASSET);
            SequenceEntities.Add(meterArrow);
        }

        /// <summary>
        /// Copies hand and pile sizes into the meter clone counts before the base update runs. For
        /// example, after Step 18 the counts read 1, 0, 0, 5 for the players and 0 for the pile.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Meters are left as they are while the screen is not in the Ready transition state.
            if (TransitionState == TransitionStateType.Ready)
            {
                // update meters
                player1MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = playerHands[PlayerIndex.One].Count;
                player2MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = playerHands[PlayerIndex.Two].Count;
                player3MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = playerHands[PlayerIndex.Three].Count;
                player4MeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = playerHands[PlayerIndex.Four].Count;
                cardPileMeterCard.SequenceChainDictionary.ElementAt(0).Value.SequenceBlocks.ElementAt(0).Clones = cardPile.Count;
            }

            base.Update(gameTime);
        }

        #region Utility methods

        /// <summary>
        /// Advances the script by exactly one step per call, with one branch for each state from
        /// Step1 to Step19. Once managerState is Done, no branch matches and further calls change
        /// nothing. The card branches depend on the deal made in LoadContent and on the order of
        /// earlier calls.
        /// </summary>
        public void UpdateNextStep()
        {
            // setup for the next step
            if (managerState == ManagerStateType.Step1)
            {
                managerState = ManagerStateType.Step2;
                tutorialText1.ChangeText(STEP_2A_TEXT);
                tutorialText2.ChangeText(STEP_2B_TEXT);
                // Steps 2 to 6 move the pile and meter arrows to player 1, 2, 3, 4 and then to the
                // card pile, using the shared TURN keys.
                pileArrow.ChangeSequence(TURN_SEQUENCE_PLAYER1_KEY);
                meterArrow.ChangeSequence(TURN_SEQUENCE_PLAYER1_KEY);

            }
            else if (managerState == ManagerStateType.Step2)
            {
                managerState = ManagerStateType.Step3;
                tutorialText1.ChangeText(STEP_3A_TEXT);
                tutorialText2.ChangeText(STEP_3B_TEXT);
                pileArrow.ChangeSequence(TURN_SEQUENCE_PLAYER2_KEY);
                meterArrow.ChangeSequence(TURN_SEQUENCE_PLAYER2_KEY);

            }
            else if (managerState == ManagerStateType.Step3)
            {
                managerState = ManagerStateType.Step4;
                tutorialText1.ChangeText(STEP_4A_TEXT);
                tutorialText2.ChangeText(STEP_4B_TEXT);
                pileArrow.ChangeSequence(TURN_SEQUENCE_PLAYER3_KEY);
                meterArrow.ChangeSequence(TURN_SEQUENCE_PLAYER3_KEY);

            }
            else if (managerState == ManagerStateType.Step4)
            {
                managerState = ManagerStateType.Step5;
                tutorialText1.ChangeText(STEP_5A_TEXT);
                tutorialText2.ChangeText(STEP_5B_TEXT);
                pileArrow.ChangeSequence(TURN_SEQUENCE_PLAYER4_KEY);
                meterArrow.ChangeSequence(TURN_SEQUENCE_PLAYER4_KEY);

            }
            else if (managerState == ManagerStateType.Step5)
            {
                managerState = ManagerStateType.Step6;
                tutorialText1.ChangeText(STEP_6A_TEXT);
                tutorialText2.ChangeText(STEP_6B_TEXT);
                pileArrow.ChangeSequence(TURN_SEQUENCE_CARDPILE_KEY);
                meterArrow.ChangeSequence(TURN_SEQUENCE_CARDPILE_KEY);
            }
            else if (managerState == ManagerStateType.Step6)
            {
                managerState = ManagerStateType.Step7;

                tutorialText1.ChangeText(STEP_7A_TEXT);
                tutorialText2.ChangeText(STEP_7B_TEXT);

                // The pile and meter arrows are given the empty key as the turn arrow and button
                // move to player 1.
                pileArrow.ChangeSequence(string.Empty);
                meterArrow.ChangeSequence(string.Empty);

                turnArrow.ChangeSequence(TURN_SEQUENCE_PLAYER1_KEY);
                turnButton.ChangeSequence(TURN_SEQUENCE_PLAYER1_KEY);

            }
            else if (managerState == ManagerStateType.Step7)
            {
                managerState = ManagerStateType.Step8;

                tutorialText1.ChangeText(STEP_8A_TEXT);
                tutorialText2.ChangeText(STEP_8B_TEXT);
            }
            else if (managerState == ManagerStateType.Step8)
            {
                managerState = ManagerStateType.Step9;

                tutorialText1.ChangeText(STEP_9A_TEXT);
                tutorialText2.ChangeText(STEP_9B_TEXT);

                turnArrow.ChangeSequence(string.Empty);
                turnButton.ChangeSequence(string.Empty);

                // Player 1 plays the Five of Clubs, offset by -10 on x.
                PlayCard(PlayerIndex.One, -10f);
            }
            else if (managerState == ManagerStateType.Step9)
            {
                managerState = ManagerStateType.Step10;

                tutorialText1.ChangeText(STEP_10A_TEXT);
                tutorialText2.ChangeText(STEP_10B_TEXT);

                // Player 2 plays the Five of Spades, offset by +10 on x. This makes a pair on the
                // pile, and the turn arrow and the button prompt point at it.
                PlayCard(PlayerIndex.Two, 10f);

                GameData.Sound.PlaySoundEffect("FaceCard");

                turnArrow.ChangeSequence(TURN_SEQUENCE_CARDPILE_KEY);

                qteButton.ChangeSequence(QTE_BUTTON_SEQUENCE_APPEAR_KEY);
            }
            else if (managerState == ManagerStateType.Step10)
            {
                managerState = ManagerStateType.Step11;

                tutorialText1.ChangeText(STEP_11A_TEXT);
                tutorialText2.ChangeText(STEP_11B_TEXT);

                // Player 1 wins the pile. The loop copies every pile card into the hand without
                // removing anything, so the indexes stay valid, and the pile is cleared only
                // afterwards.
                GameData.Sound.PlaySoundEffect("CardPileWin");

                int i = 0;
                while (i < cardPile.Count)
                {
                    cardPile[i].Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER1);
                    // Resets the offset that PlayCard gave each card, so cards in a hand carry no
                    // shift.
                    cardPile[i].UpdateShift(Vector2.Zero);
                    // Player 1's hand becomes Ace of Spades, Five of Clubs, Five of Spades,
                    // because the Ace was left at index 0 after the earlier play.
                    playerHands[PlayerIndex.One].Add(cardPile[i]);
                    i++;
                }

                cardPile.Clear();

                turnArrow.ChangeSequence(string.Empty);

                qteButton.ChangeSequence(QTE_BUTTON_SEQUENCE_DISAPPEAR_KEY);

            }
            else if (managerState == ManagerStateType.Step11)
            {
                managerState = ManagerStateType.Step12;

                tutorialText1.ChangeText(STEP_12A_TEXT);
                tutorialText2.ChangeText(STEP_12B_TEXT);
            }
            else if (managerState == ManagerStateType.Step12)
            {
                managerState = ManagerStateType.Step13;

                tutorialText1.ChangeText(STEP_13A_TEXT);
                tutorialText2.ChangeText(STEP_13B_TEXT);

                
                // Player 1 plays the Ace of Spades, which is index 0 after the pile win. The
                // counter shows Four.
                PlayCard(PlayerIndex.One, -10f);

                GameData.Sound.PlaySoundEffect("FaceCard");

                challengeCounterLabel.ChangeSequence(CHALLENGE_COUNTER_SEQUENCE_FOUR_KEY);
            }
            else if (managerState == ManagerStateType.Step13)
            {
                managerState = ManagerStateType.Step14;

                tutorialText1.ChangeText(STEP_14A_TEXT);
                tutorialText2.ChangeText(STEP_14B_TEXT);


                // Player 2 plays the King of Hearts, now its only card, and the counter drops to
                // Three.
                PlayCard(PlayerIndex.Two, 10f);

                GameData.Sound.PlaySoundEffect("FaceCard");

                challengeCounterLabel.ChangeSequence(CHALLENGE_COUNTER_SEQUENCE_THREE_KEY);
            }
            else if (managerState == ManagerStateType.Step14)
            {
                managerState = ManagerStateType.Step15;

                tutorialText1.ChangeText(STEP_15A_TEXT);
                tutorialText2.ChangeText(STEP_15B_TEXT);


                // Player 3 plays the Queen of Diamonds, and the counter drops to Two.
                PlayCard(PlayerIndex.Three, -10f);

                GameData.Sound.PlaySoundEffect("FaceCard");

                challengeCounterLabel.ChangeSequence(CHALLENGE_COUNTER_SEQUENCE_TWO_KEY);

            }
            else if (managerState == ManagerStateType.Step15)
            {
                managerState = ManagerStateType.Step16;

                tutorialText1.ChangeText(STEP_16A_TEXT);
                tutorialText2.ChangeText(STEP_16B_TEXT);


                // Player 4 plays the Jack of Clubs, and the counter drops to One.
                PlayCard(PlayerIndex.Four, 10f);

                GameData.Sound.PlaySoundEffect("FaceCard");

                challengeCounterLabel.ChangeSequence(CHALLENGE_COUNTER_SEQUENCE_ONE_KEY);
            }
            else if (managerState == ManagerStateType.Step16)
            {
                managerState = ManagerStateType.Step17;

                tutorialText1.ChangeText(STEP_17A_TEXT);
                tutorialText2.ChangeText(STEP_17B_TEXT);


                // Player 1 plays the Five of Clubs, the next card at index 0, which is not a face
                // card. No FaceCard sound plays, and the counter gets the empty key.
                PlayCard(PlayerIndex.One, -10f);


                challengeCounterLabel.ChangeSequence(string.Empty);

            }
            else if (managerState == ManagerStateType.Step17)
            {
                managerState = ManagerStateType.Step18;

                tutorialText1.ChangeText(STEP_18A_TEXT);
                tutorialText2.ChangeText(STEP_18B_TEXT);

                // The five pile cards (Ace, King, Queen, Jack and Five of Clubs) go to player 4,
                // following the same copy-then-clear order as the Step10 branch.
                GameData.Sound.PlaySoundEffect("CardPileWin");

                int i = 0;
                while (i < cardPile.Count)
                {
                    cardPile[i].Animation.ChangeSequence(CARD_SEQUENCE_CARDPILE_TO_PLAYER4);
                    cardPile[i].UpdateShift(Vector2.Zero);
                    playerHands[PlayerIndex.Four].Add(cardPile[i]);
                    i++;
                }

                cardPile.Clear();

            }
            else if (managerState == ManagerStateType.Step18)
            {
                managerState = ManagerStateType.Step19;

                tutorialText1.ChangeText(STEP_19A_TEXT);
                tutorialText2.ChangeText(STEP_19B_TEXT);

            }
            else if (managerState == ManagerStateType.Step19)
            {
                // Done is the only state that no branch handles, so it ends the script.
                managerState = ManagerStateType.Done;
            }

        }

        /// <summary>
        /// Moves the first card of a hand onto the pile. The hand must not be empty, because
        /// ElementAt(0) on an empty list throws; the deal and step order keep it filled. The shift
        /// is a horizontal offset, and the steps alternate -10 and +10 between players.
        /// </summary>
        private void PlayCard(PlayerIndex playerIndex, float shift)
        {
            CardSequenceWrapper card = playerHands[playerIndex].ElementAt(0);

            playerHands[playerIndex].RemoveAt(0);

            // Depth falls by 0.01 for each card already on the pile, computed as an integer
            // subtraction before the float division. For example, an empty pile gives 52/100 =
            // 0.52 and a pile of four gives 0.48. Clearing the pile restarts the depth at 0.52.
            float cardDepth = (52 - cardPile.Count) / 100f;

            // Picks the player-to-pile sequence for the given index. Any index other than the four
            // players would keep the card's current sequence.
            if (playerIndex == PlayerIndex.One)
            {
                card.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER1_TO_CARDPILE);

            }
            else if (playerIndex == PlayerIndex.Two)
            {
                card.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER2_TO_CARDPILE);

            }
            else if (playerIndex == PlayerIndex.Three)
            {
                card.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER3_TO_CARDPILE);

            }
            else if (playerIndex == PlayerIndex.Four)
            {
                card.Animation.ChangeSequence(CARD_SEQUENCE_PLAYER4_TO_CARDPILE);
            }

            card.UpdateShift(new Vector2(shift, 0));
            card.UpdateDepth(cardDepth);

            GameData.Sound.PlaySoundEffect("Dash");

            // The card is added last, so the pile count used for depth above excludes this card.
            cardPile.Add(card);

        }

        #endregion
    }
}
