namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum which holds the selection types for the pause box.
    /// </summary>
    public enum PauseSelectionType
    {
        /// <summary>
        /// The two choices offered in the pause box.
        /// </summary>
        Resume,
        Exit
    }
}
