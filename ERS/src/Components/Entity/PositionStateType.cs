namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum which holds the types of positions.
    /// </summary>
    public enum PositionStateType
    {
        /// <summary>
        /// Whether a position is fixed or being animated.
        /// </summary>
        Static,
        Moving
    }
}
