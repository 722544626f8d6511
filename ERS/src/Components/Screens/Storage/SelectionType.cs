namespace ERS.Components.Screens.Storage
{
    /// <summary>
    /// An enum which holds the types of selections for storage screen.
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// Answers offered on the storage screen.
        /// </summary>
        Yes,
        No
    }
}
