namespace ERS.Components.Screens.Gameplay
{
    /// <summary>
    ///  An enum which holds the types of suits.
    /// </summary>
    public enum CardSuitType
    {
        /// <summary>
        /// The four suits, in alphabetical order.
        /// </summary>
        Clubs,
        Diamonds,
        Hearts,
        Spades
    }
}
