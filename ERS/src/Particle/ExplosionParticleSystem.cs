using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ERS.Particle
{
    /// <summary>
    /// This class defines a type of particle system, ExplosionParticleSystem.  This particle
    /// system is used to simulate an explosion.  It inherits from the base particle system
    /// class that implements the generic particle system functionality.
    /// </summary>
    public class ExplosionParticleSystem : ParticleSystem
    {
        public ExplosionParticleSystem(Game game, SpriteBatch batch, int howManyEffects)
            : base(game, batch, howManyEffects)
        {
        }

        /// <summary>
        /// Set custom properties for this particle system.
        /// </summary>
        protected override void InitializeConstants()
        {
            textureFilename = "Textures/Particle/png/confetti";

            // Speeds are random in 40–500, so the burst has a wide spread rather than a ring.
            minInitialSpeed = 40;
            maxInitialSpeed = 500;

            // Zero here because InitializeParticle replaces the acceleration with one derived from
            // each particle's speed and lifetime.
            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            minLifetime = 0.5f;
            maxLifetime = 1.0f;
            
            minScale = 0.3f;
            maxScale = 1.0f;

            minNumParticles = 20;
            maxNumParticles = 25;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            // Additive blending brightens overlapping confetti instead of covering it.
            spriteBlendMode = BlendState.Additive;

            // A high draw order puts the burst above components with a lower order.
            DrawOrder = AdditiveDrawOrder;
        }

        /// <summary>
        /// Custom particle initialization for this particle system.
        /// </summary>
        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);

            // Deceleration equal to speed divided by lifetime brings the particle to rest just as
            // it dies; e.g. 400 pixels per second over 0.8 seconds gives −500 per second squared,
            // so it travels about 160 pixels.
            p.Acceleration = -p.Velocity / p.Lifetime;
        }
    }
}
