namespace ERS.Components.Structure
{
    /// <summary>
    /// An enum holding the stages.
    /// </summary>
    public enum StageType
    {
        /// <summary>
        /// Stages one to four are always open; five to eight are the extra stages.
        /// </summary>
        Stage1,
        Stage2,
        Stage3,
        Stage4,
        Stage5,
        Stage6,
        Stage7,
        Stage8
    }
}
