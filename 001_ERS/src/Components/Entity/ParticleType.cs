namespace ERS.Components.Entity
{
    /// <summary>
    /// An enum which holds the types of particles.
    /// </summary>
    public enum ParticleType
    {
        /// <summary>
        /// None means no particle effect is played.
        /// </summary>
        None,
        Explosion,
        Bonk
    }
}
