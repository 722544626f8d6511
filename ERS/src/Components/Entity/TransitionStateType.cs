namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum which holds the types of transitions for transition box.
    /// </summary>
    public enum TransitionStateType
    {
        /// <summary>
        /// Off states come before Ready and On states after it, so reordering changes any
        /// comparison made by value.
        /// </summary>
        Off,
        OffRotate,
        OffHold,
        Ready,
        On,
        OnRotate,
        OnHold,
        Done
    }
}
