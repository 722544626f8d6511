namespace ERS.Components.Screens.Gameplay
{
    /// <summary>
    /// An enum holding the values of the cards.
    /// </summary>
    public enum CardValueType
    {
        /// <summary>
        /// The names form each card's asset path, so they must match the content folders.
        /// </summary>
        Ace,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Jack,
        Queen,
        King
    }
}
