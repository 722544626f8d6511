/*
 * Describes one stage: its StageType, the content asset names of its background texture and music,
 * and whether it is locked. The constructor fills in the two asset names from a fixed mapping of
 * eight stage values. Everything else, including Locked, is left for callers to set through the
 * properties.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ERS.Components.Entity;
using ObneRa;
#endregion

namespace ERS.Components.Structure
{
    public class StageDTO
    {
        #region Fields

        StageType stage;
        /// <summary>
        /// Both asset names stay null for any StageType that the constructor does not list.
        /// </summary>
        string backgroundTextureAsset;
        string backgroundMusicAsset;
        bool locked;
        
        #endregion
        #region Property Region

        public StageType Stage
        {
            get { return stage; }
            set { stage = value; }
        }
        /// <summary>
        /// The setters let a caller replace the asset names picked in the constructor.
        /// </summary>
        public string BackgroundTextureAsset
        {
            get { return backgroundTextureAsset; }
            set { backgroundTextureAsset = value; }
        }
        public string BackgroundMusicAsset
        {
            get { return backgroundMusicAsset; }
            set { backgroundMusicAsset = value; }
        }
        /// <summary>
        /// The constructor never touches this, so every new StageDTO starts unlocked until a caller
        /// sets it.
        /// </summary>
        public bool Locked
        {
            get { return locked; }
            set { locked = value; }
        }

        #endregion
        public StageDTO(StageType stage)
        {
            this.stage = stage;
            // The paths are content asset names: relative to the content root, backslash-separated
            // and without a file extension, which is the form ContentManager.Load takes. Stage1
            // through Stage8 each map to one background and one music track with the same prefix;
            // for example, Stage3 gives SpaceStageBackground and SpaceST.
            if (stage == StageType.Stage1)
            {
                backgroundTextureAsset = "Textures\\Gameplay\\png\\Stages\\EgyptStageBackground";
                backgroundMusicAsset = "Audio\\BGM\\MP3\\EgyptST";
            }
            else if (stage == StageType.Stage2)
            {
                backgroundTextureAsset = "Textures\\Gameplay\\png\\Stages\\ForestStageBackground";
                backgroundMusicAsset = "Audio\\BGM\\MP3\\ForestST";
            }
            else if (stage == StageType.Stage3)
            {
                backgroundTextureAsset = "Textures\\Gameplay\\png\\Stages\\SpaceStageBackground";
                backgroundMusicAsset = "Audio\\BGM\\MP3\\SpaceST";
            }
            else if (stage == StageType.Stage4)
            {
                backgroundTextureAsset = "Textures\\Gameplay\\png\\Stages\\BeachStageBackground";
                backgroundMusicAsset = "Audio\\BGM\\MP3\\BeachST";
            }
            else if (stage == StageType.Stage5)
            {
                backgroundTextureAsset = "Textures\\Gameplay\\png\\Stages\\WinterStageBackground";
                backgroundMusicAsset = "Audio\\BGM\\MP3\\WinterST";
            }
            else if (stage == StageType.Stage6)
            {
                backgroundTextureAsset = "Textures\\Gameplay\\png\\Stages\\DojoStageBackground";
                backgroundMusicAsset = "Audio\\BGM\\MP3\\DojoST";
            }
            else if (stage == StageType.Stage7)
            {
                backgroundTextureAsset = "Textures\\Gameplay\\png\\Stages\\CastleStageBackground";
                backgroundMusicAsset = "Audio\\BGM\\MP3\\CastleST";
            }
            else if (stage == StageType.Stage8)
            {
                backgroundTextureAsset = "Textures\\Gameplay\\png\\Stages\\CircusStageBackground";
                backgroundMusicAsset = "Audio\\BGM\\MP3\\CircusST";
            }
        }
    }
}
