namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum which holds the types of buttons which can be rendered.
    /// </summary>
    public enum ButtonGuideType
    {
        /// <summary>
        /// None draws no button guide; Both covers Ok and Back together.
        /// </summary>
        None,
        Ok,
        Back,
        Both,
        Pause,
        Exit
    }
}
