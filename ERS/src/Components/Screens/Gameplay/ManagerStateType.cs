namespace ERS.Components.Screens.Gameplay
{
    /// <summary>
    /// An enum which holds the types of states for the manager.
    /// </summary>
    public enum ManagerStateType
    {
        /// <summary>
        /// Stages the gameplay manager moves through; Pause sits last, apart from the round order.
        /// </summary>
        Start,
        Deal,
        Ready,
        Play,
        Active,
        Process,
        Reward,
        Challenge,
        End,
        Done,
        Pause
    }
}
