using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace ERS
{
    /// <summary>
    /// An enum which holds the types of fonts.
    /// </summary>
    public enum FontList
    {
        /// <summary>
        /// Fonts are picked by name from this list, so renaming or removing a member touches every
        /// user.
        /// </summary>
        Medium,
        Large
    }
}
