/*
 * Builds the credits screen on the shared ScreenComponentManager base with no particles. The
 * constructor sets HieroglyphicsFlag and RatFlag, a back-only button guide and the header sequence
 * path. LoadContent runs the base load first, then loads ten label sequences, switches each to its
 * Idle sequence and adds it to the inherited SequenceEntities collection. Finally it puts every
 * player's rat into the credits celebration sequence.
 */
#region Using Statements
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;

    using ObneRa;

    using ERS.Components.Entity;
#endregion

namespace ERS.Components.Screens.Credits
{
    public class CreditsScreenManager : ScreenComponentManager
    {
        #region Sequence Assets
        /// <summary>
        /// Content paths for the ten label sequences, each loaded once in LoadContent through
        /// Game.Content and held in the matching field below.
        /// </summary>
        private const String STUDIO_NAME_LABEL_SEQUENCE_ASSET = 
            "Sequences/Credits/StudioNameLabel";
        private const String JALRANO_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/JalranoLabel";
        private const String DORTATEC_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/DortatecLabel";
        private const String STUDIO_INFO_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/StudioInfoLabel";
        private const String THANKS_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/ThanksLabel";
        private const String FEATURING_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/FeaturingLabel";
        private const String ART_CREDITS_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/ArtCreditsLabel";
        private const String ART_INFO_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/ArtInfoLabel";
        private const String MUSIC_CREDITS_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/MusicCreditsLabel";
        private const String MUSIC_INFO_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/MusicInfoLabel";
        #endregion
        #region Sequence Keys
        /// <summary>
        /// The one sequence key used for every label, so each label asset is switched to a sequence
        /// under this same name right after loading.
        /// </summary>
        private const String STATIC_SEQUENCE_IDLE_KEY = "Idle";
        #endregion
        #region Image Assets
        /// <summary>
        /// Assigned to HeaderAsset in the constructor rather than loaded in this class; despite the
        /// region name it holds a sequence path.
        /// </summary>
        private const string HEADER_LABEL_SEQUENCE_ASSET =
            "Sequences/Credits/HeaderLabel";
        #endregion
        #region Fields
        // Labels
        private SequenceEntity studioNameLabel;
        private SequenceEntity jalranoLabel;
        private SequenceEntity dortatecLabel;
        private SequenceEntity studioInfoLabel;
        private SequenceEntity thanksLabel;
        private SequenceEntity featuringLabel;
        private SequenceEntity artCreditsLabel;
        private SequenceEntity artInfoLabel;
        private SequenceEntity musicCreditsLabel;
        private SequenceEntity musicInfoLabel;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public CreditsScreenManager(Game game,
                                    ContentManager content,
                                    SpriteBatch sb,
                                    String backgroundAsset) :
            base(game, content, sb, backgroundAsset, ParticleType.None)
        {
            // Set in the constructor, so these values are already in place before LoadContent and
            // its base call run.
            HieroglyphicsFlag = true;
            ButtonGuide = ButtonGuideType.Back;
            RatFlag = true;
            HeaderAsset = HEADER_LABEL_SEQUENCE_ASSET;
        }
        #endregion

        #region XNA Methods
        /// <summary>
        /// The base load runs before any label is added, so the labels land in SequenceEntities
        /// after anything the base call put there.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            // Labels
            studioNameLabel = base.Game.Content.Load<SequenceEntity>(
                                  STUDIO_NAME_LABEL_SEQUENCE_ASSET);
            // ContentManager.Load returns the same cached instance for a repeated asset name, so
            // ChangeSequence here acts on the shared entity. Each label follows the same load,
            // Idle, Add steps, and the Add order is the order the labels take in SequenceEntities.
            studioNameLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(studioNameLabel);
            jalranoLabel = base.Game.Content.Load<SequenceEntity>(
                                  JALRANO_LABEL_SEQUENCE_ASSET);
            jalranoLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(jalranoLabel);
            dortatecLabel = base.Game.Content.Load<SequenceEntity>(
                                  DORTATEC_LABEL_SEQUENCE_ASSET);
            dortatecLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(dortatecLabel);
            studioInfoLabel = base.Game.Content.Load<SequenceEntity>(
                                  STUDIO_INFO_LABEL_SEQUENCE_ASSET);
            studioInfoLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(studioInfoLabel);
            thanksLabel = base.Game.Content.Load<SequenceEntity>(
                                  THANKS_LABEL_SEQUENCE_ASSET);
            thanksLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(thanksLabel);
            featuringLabel = base.Game.Content.Load<SequenceEntity>(
                                  FEATURING_LABEL_SEQUENCE_ASSET);
            featuringLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(featuringLabel);
            artCreditsLabel = base.Game.Content.Load<SequenceEntity>(
                                  ART_CREDITS_LABEL_SEQUENCE_ASSET);
            artCreditsLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(artCreditsLabel);
            artInfoLabel = base.Game.Content.Load<SequenceEntity>(
                                  ART_INFO_LABEL_SEQUENCE_ASSET);
            artInfoLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(artInfoLabel);
            musicCreditsLabel = base.Game.Content.Load<SequenceEntity>(
                                  MUSIC_CREDITS_LABEL_SEQUENCE_ASSET);
            musicCreditsLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(musicCreditsLabel);
            musicInfoLabel = base.Game.Content.Load<SequenceEntity>(
                                  MUSIC_INFO_LABEL_SEQUENCE_ASSET);
            musicInfoLabel.ChangeSequence(STATIC_SEQUENCE_IDLE_KEY);
            SequenceEntities.Add(musicInfoLabel);


            // Enum.GetValues yields all four PlayerIndex values, so Rats must hold an entry for
            // each of them, not only for players who are active.
            foreach (PlayerIndex index in Enum.GetValues(typeof(PlayerIndex)))
            {
                Rats[index].ChangeSequence(RAT_SEQUENCE_CREDITS_CELEBRATE_KEY);
            }
        }
        #endregion
    }
}
