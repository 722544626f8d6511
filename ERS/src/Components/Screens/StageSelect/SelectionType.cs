namespace ERS.Components.Screens.StageSelect
{
    /// <summary>
    /// An enum holding the types of selections for the stage select screen.
    /// </summary>
    public enum SelectionType
    {
        /// <summary>
        /// One entry per stage, then Random.
        /// </summary>
        Stage1,
        Stage2,
        Stage3,
        Stage4,
        Stage5,
        Stage6,
        Stage7,
        Stage8,
        Random
    }
}
