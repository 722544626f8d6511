using Microsoft.Xna.Framework.Content;

using ERS.Components;
using ERS.Components.Avatar;
using ERS.Components.Input;

namespace ERS
{
    /// <summary>
    /// The services and save data that every screen shares. ERSGame creates the components, and
    /// the save data is set by the first screen that needs it (Trial, Title or Storage).
    /// </summary>
    public static class GameData
    {
        public static InputComponent Input;
        public static SoundComponent Sound;
        public static StorageComponent Storage;
        public static SessionComponent Session;
        public static AvatarComponent Avatar;

        /// <summary>
        /// Null until a screen loads it from storage or creates the defaults.
        /// </summary>
        public static SaveData SaveData;

        /// <summary>
        /// Loads the content shared by every screen. Each screen manager loads its own font,
        /// sequences and textures, so nothing is shared yet.
        /// </summary>
        public static void LoadContent(ContentManager content)
        {
        }
    }
}
