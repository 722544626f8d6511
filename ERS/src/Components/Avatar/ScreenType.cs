namespace ERS.Components.Avatar
{
    /// <summary>
    /// An enum which holds the visibility states of an avatar.
    /// </summary>
    public enum AvatarStateType
    {
        /// <summary>
        /// Whether an avatar is drawn or kept off screen.
        /// </summary>
        Visible,
        Hidden
    }

    /// <summary>
    /// An enum which holds the types of screens.
    /// </summary>
    public enum ScreenType
    {
        /// <summary>
        /// The screens avatars are laid out for.
        /// </summary>
        PlayerSelect,
        Gameplay,
        Results
    }
}
