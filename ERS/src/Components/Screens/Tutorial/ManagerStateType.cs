namespace ERS.Components.Screens.Tutorial
{
    /// <summary>
    /// An enum which holds the types of states for the manager.
    /// </summary>
    public enum ManagerStateType
    {
        /// <summary>
        /// The tutorial's steps in the order they play, then Done.
        /// </summary>
        Step1,
        Step2,
        Step3,
        Step4,
        Step5,
        Step6,
        Step7,
        Step8,
        Step9,
        Step10,
        Step11,
        Step12,
        Step13,
        Step14,
        Step15,
        Step16,
        Step17,
        Step18,
        Step19,
        Done
    }
}
