namespace ERS.Components.Screens.Title
{
    /// <summary>
    /// An enum holding the types of selections for the title screen.
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// Title menu entries, in the order they are listed.
        /// </summary>
        Start,
        Options,
        Records,
        Tutorial,
        Credits,
        Exit
    }
}
