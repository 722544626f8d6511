namespace ERS.Components.Screens.Logo
{
    /// <summary>
    /// An enum which holds the states of the manager.
    /// </summary>
    public enum ManagerStateType
    {
        /// <summary>
        /// The logo screen animates, then reports Done.
        /// </summary>
        Animating,
        Done
    }
}
