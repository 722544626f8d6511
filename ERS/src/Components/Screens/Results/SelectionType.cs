namespace ERS.Components.Screens.Results
{
    /// <summary>
    /// An enum of selections which a user can select.
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// Answers offered on the results screen.
        /// </summary>
        Yes,
        No
    }
}
