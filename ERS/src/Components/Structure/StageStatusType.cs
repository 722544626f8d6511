namespace ERS.Components.Structure
{
    /// <summary>
    /// An enum holding the states of an extra stage, with the values SaveData keeps them as
    /// (STAGE_LOCKED, STAGE_UNLOCK and STAGE_UNLOCKED).
    /// </summary>
    public enum StageStatusType
    {
        /// <summary>
        /// unlocked is a new stage not yet seen on the stage select screen; complete is one seen.
        /// </summary>
        notUnlocked = SaveData.STAGE_LOCKED,
        unlocked = SaveData.STAGE_UNLOCK,
        complete = SaveData.STAGE_UNLOCKED
    }
}
