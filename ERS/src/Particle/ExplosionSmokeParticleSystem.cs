using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ERS.Particle {
    /// <summary>
    /// Custom particle system for the explosion smoke particles.
    /// </summary>
    public class ExplosionSmokeParticleSystem : ParticleSystem {

        public ExplosionSmokeParticleSystem(Game game, SpriteBatch batch, int howManyEffects)
            : base(game, batch, howManyEffects) {
        }

        protected override void InitializeConstants() {
            // Texture is loaded by the base particle system from this path.
            textureFilename = "Textures/Particle/bmp/smoke";

            minInitialSpeed = 20;
            maxInitialSpeed = 200;

            minAcceleration = -10;
            // Both acceleration bounds are negative, so smoke slows as it drifts out.
            maxAcceleration = -50;

            minLifetime = 1f;
            maxLifetime = 2.5f;

            minScale = 1f;
            maxScale = 2f;

            minNumParticles = 10;
            maxNumParticles = 20;

            // Each particle spins up to an eighth of a turn per second either way.
            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            spriteBlendMode = BlendState.AlphaBlend;

            // High draw order puts the smoke above lower-order screen components.
            DrawOrder = AlphaBlendDrawOrder;
        }
    }
}
