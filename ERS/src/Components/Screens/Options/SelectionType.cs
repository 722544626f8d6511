namespace ERS.Components.Screens.Options
{
    /// <summary>
    /// An enum which holds the types of selections for the options screen.
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// One entry per adjustable row on the options screen.
        /// </summary>
        BGMVolume,
        SFXVolume,
        Difficulty
    }
}
