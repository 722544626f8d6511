using System.Linq;

namespace ERS.Components.Screens.Gameplay
{
    /// <summary>
    /// An enum which holds the types of inputs from the player.
    /// </summary>
    public enum PlayerInput
    {
        /// <summary>
        /// None is the default; First, Late and Wrong grade a slap.
        /// </summary>
        None,
        First,
        Late,
        Wrong
    }
}
