/*
 * Sets up the base particle system as a smoke plume. InitializeConstants sets the texture, blend
 * mode and the speed, lifetime, scale, count and spin ranges the base draws from.
 * PickRandomDirection aims each particle upward within ten degrees of vertical, and
 * InitializeParticle adds a random rightward acceleration after the base setup.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ERS.Particle
{
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        public SmokePlumeParticleSystem(Game game, SpriteBatch batch,
                                        int howManyEffects)
            : base(game, batch, howManyEffects)
        {
        }

        protected override void InitializeConstants()
        {

            textureFilename = "smoke";

            minInitialSpeed = 20;
            maxInitialSpeed = 100;

            minAcceleration = 0.0f;
            maxAcceleration = 0.0f;

            minLifetime = 5.0f;
            maxLifetime = 7.0f;

            minScale = 0.5f;
            maxScale = 1.0f;

            minNumParticles = 7;
            maxNumParticles = 15;

            // Spin ranges from -π/8 to π/8, that is, plus or minus 22.5 degrees.
            minRotationSpeed = -MathHelper.PiOver4 / 2.0f;
            maxRotationSpeed = MathHelper.PiOver4 / 2.0f;

            spriteBlendMode = BlendState.AlphaBlend;

            DrawOrder = AlphaBlendDrawOrder;
        }

        protected override Vector2 PickRandomDirection()
        {

            // The angle lies between 80° and 100°. Y is negated because screen Y grows downward,
            // so 90° gives (0, -1), straight up.
            float angle = RandomBetween(MathHelper.ToRadians(80),
                                        MathHelper.ToRadians(100));

            Vector2 direction = Vector2.Zero;
            direction.X = (float)Math.Cos(angle);
            direction.Y = -(float)Math.Sin(angle);
            return direction;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);

            // Adds 10 to 50 to the X acceleration after the base setup; with both acceleration
            // bounds at zero, this pushes the plume to the right as it rises.
            p.Acceleration.X += RandomBetween(10.0f, 50.0f);
        }
    }
}
