namespace ERS.Components.Screens.Storage
{
    /// <summary>
    /// An enum which holds the types of storage screens.
    /// </summary>
    public enum StorageScreenType
    {
        /// <summary>
        /// Whether the storage screen is loading or saving.
        /// </summary>
        Load,
        Save
    }
}
