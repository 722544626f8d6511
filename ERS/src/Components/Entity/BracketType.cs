namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum of bracket types for a <see cref="SelectionBracketEntity"/>.
    /// </summary>
    public enum BracketType
    {
        /// <summary>
        /// One entry per corner, in clockwise order starting at the top left.
        /// </summary>
        UpperLeft,
        UpperRight,
        LowerRight,
        LowerLeft
    }
}
