namespace ERS.Components.Input
{
    /// <summary>
    /// An enum which holds the states of VirtualKeys.
    /// </summary>
    public enum VirtualKeyState
    {
        /// <summary>
        /// Free is 0 and Push is 1; Press and Release are set by hand to 3 and 2, so inserting
        /// members can clash with them.
        /// </summary>
        Free,
        Push,
        Press = 3,
        Release = 2
    }
}
