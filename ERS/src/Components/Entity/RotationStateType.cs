namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum holding the types of rotational state for pause box.
    /// </summary>
    public enum RotationStateType
    {
        /// <summary>
        /// Whether the pause box is held still or turning.
        /// </summary>
        Static,
        Rotating
    }
}
