/*
 * Shows one box per controller on the player select screen and lights the box of each player who
 * joins. The constructor seeds playerBoxes with a null entry for all four PlayerIndex values.
 * LoadContent replaces each entry with its loaded box set to Inactive, then enables the avatar
 * component and switches it to this screen type. PlayerJoined marks a box Active and shows that
 * player's waving avatar, and ResetComponents returns every box to Inactive. Both of these index
 * the loaded boxes, so they rely on LoadContent having run.
 */
#region Using Statements
    using System;
    using System.Collections.Generic;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;

    using ERS.Components.Avatar;
    using ERS.Components.Entity;

    using ObneRa;
#endregion

namespace ERS.Components.Screens.PlayerSelect
{
    public class PlayerSelectScreenManager : ScreenComponentManager
    {
        #region Sequence Assets
        private const String PLAYER1_BOX_SEQUENCE_ASSET =
            "Sequences/PlayerSelect/Player1Box";
        private const string PLAYER2_BOX_SEQUENCE_ASSET =
            "Sequences/PlayerSelect/Player2Box";
        private const string PLAYER3_BOX_SEQUENCE_ASSET =
            "Sequences/PlayerSelect/Player3Box";
        private const string PLAYER4_BOX_SEQUENCE_ASSET =
            "Sequences/PlayerSelect/Player4Box";
        #endregion
        #region Labels
        /// <summary>
        /// Passed to the base class through HeaderAsset in the constructor, not loaded here.
        /// </summary>
        private const string HEADER_LABEL_SEQUENCE_ASSET =
            "Sequences/PlayerSelect/HeaderLabel";
        #endregion
        #region Sequence Keys
        /// <summary>
        /// The two box states: Inactive after loading and on reset, Active once PlayerJoined runs
        /// for that player.
        /// </summary>
        private const string BOX_SEQUENCE_INACTIVE_KEY = "Inactive";
        private const string BOX_SEQUENCE_ACTIVE_KEY = "Active";
        #endregion

        #region Fields
        // Sequences
        private Dictionary<PlayerIndex, SequenceEntity> playerBoxes;
        #endregion

        #region Constructors
        public PlayerSelectScreenManager(Game game,
                                         ContentManager content,
                                         SpriteBatch sb,
                                         String backgroundAsset) :
            base(game, content, sb, backgroundAsset, ParticleType.None)
        {
            HieroglyphicsFlag = true;
            ButtonGuide = ButtonGuideType.Both;
            HeaderAsset = HEADER_LABEL_SEQUENCE_ASSET;

            // Every key is seeded with null so LoadContent can assign through the indexer; until
            // LoadContent runs, PlayerJoined or ResetComponents would read null and throw
            // NullReferenceException.
            playerBoxes = new Dictionary<PlayerIndex, SequenceEntity>();

            foreach (PlayerIndex index in Enum.GetValues(typeof(PlayerIndex)))
            {
                playerBoxes.Add(index, null);
            }
        }
        #endregion

        #region XNA Methods
        protected override void LoadContent()
        {
            base.LoadContent();

            foreach (PlayerIndex index in Enum.GetValues(typeof(PlayerIndex)))
            {
                // Player One keeps this default path; for example PlayerIndex.Three fails the
                // first test, matches the second else-if and loads Player3Box.
                String asset = PLAYER1_BOX_SEQUENCE_ASSET;

                if (index == PlayerIndex.Two)
                {
                    asset = PLAYER2_BOX_SEQUENCE_ASSET;
                }
                else if (index == PlayerIndex.Three)
                {
                    asset = PLAYER3_BOX_SEQUENCE_ASSET;
                }
                else if (index == PlayerIndex.Four)
                {
                    asset = PLAYER4_BOX_SEQUENCE_ASSET;
                }

                // ContentManager.Load hands back a cached instance for a repeated asset name, so
                // the sequence change below applies to that shared entity.
                playerBoxes[index] = base.Game.Content.Load<SequenceEntity>(asset);
                playerBoxes[index].ChangeSequence(BOX_SEQUENCE_INACTIVE_KEY);
                SequenceEntities.Add(playerBoxes[index]);
            }

            // Set up the avatar component.
            GameData.Avatar.Active = true;
            // Switches the avatar layout to this screen before any player joins.
            GameData.Avatar.UpdateScreenType(ScreenType.PlayerSelect);
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }


        /// <summary>
        /// Corresponding method to player join.
        /// </summary>
        /// <param name="playerIndex">Player index.</param>
        public void PlayerJoined(PlayerIndex playerIndex)
        {
            // Only the given player's box and avatar change; a repeated join for the same index
            // just repeats the same calls. The avatar info is updated before the animation is
            // chosen and the avatar is shown.
            playerBoxes[playerIndex].ChangeSequence(BOX_SEQUENCE_ACTIVE_KEY);

            GameData.Avatar.UpdatePlayerAvatarInfo(playerIndex);
            GameData.Avatar.UseWavingAnimation(playerIndex);
            GameData.Avatar.ShowAvatar(playerIndex);
        }


        public override void ResetComponents()
        {
            foreach (PlayerIndex index in Enum.GetValues(typeof(PlayerIndex)))
            {
                // Boxes return to Inactive before the base reset runs; avatars shown by
                // PlayerJoined are not hidden here.
                playerBoxes[index].ChangeSequence(BOX_SEQUENCE_INACTIVE_KEY);
            }

            base.ResetComponents();
        }
        #endregion
    }
}
