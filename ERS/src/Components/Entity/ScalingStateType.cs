namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum which holds the types of scaling for pause box.
    /// </summary>
    public enum ScalingStateType
    {
        /// <summary>
        /// Whether the pause box keeps its size or is scaling.
        /// </summary>
        Static,
        Scaling
    }
}
