namespace ERS.Components.Structure
{
    /// <summary>
    /// An enum holding the control types.
    /// </summary>
    public enum ControlType
    {
        /// <summary>
        /// Whether a seat is driven by a person or by the game.
        /// </summary>
        Player,
        Computer
    }
}
