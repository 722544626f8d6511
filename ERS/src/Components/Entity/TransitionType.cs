namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum which holds the types of transitions.
    /// </summary>
    public enum TransitionType
    {
        /// <summary>
        /// The styles a screen transition can use.
        /// </summary>
        Rotate,
        Scale,
        Tile
    }
}
