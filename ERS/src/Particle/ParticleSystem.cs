using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using ERS.Components.Entity;

namespace ERS.Particle
{
    /// <summary>
    /// General framework that simplifies adding a particle system
    /// to your game. This class should be subclassed rather than
    /// used directly; subclasses should call this class's constructor,
    /// and should override InitializeConstants and InitializeParticle.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        /// <summary>
        /// We use this to order the draw calls so that particle systems
        /// with additive effects are drawn on top of ones with alpha blending.
        /// </summary>
        public const int AlphaBlendDrawOrder = 100;

        /// <summary>
        /// We use this to order the draw calls so that particle systems
        /// with additive effects are drawn on top of ones with alpha blending.
        /// </summary>
        public const int AdditiveDrawOrder = 200;

        /// <summary>
        /// A reference to the Game object that's creating the particle system.
        /// </summary>
        protected Game game;

        /// <summary>
        /// Reference to SpriteBatch class.
        /// </summary>
        protected SpriteBatch batch;

        /// <summary>
        /// This texture is what will ultimately be drawn to the screen.
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// Origin is the sprite's center, which we calculate based on the
        /// texture dimensions.
        /// </summary>
        private Vector2 origin;

        /// <summary>
        /// How many effects are used in this particle system.
        /// </summary>
        private int howManyEffects;

        /// <summary>
        /// This array holds all of our particles. This array, along with the
        /// queue below, is allocated at initialization time. We want to avoid
        /// allocating memory during gameplay as much as possible, so we use as
        /// much memory as we think we'll ever need right from the start.
        /// </summary>
        private Particle[] particles;

        /// <summary>
        /// Holds all the particles that are currently available to use.
        /// </summary>
        private Queue<Particle> freeParticles;

        /// <summary>
        /// Random number generator.
        /// </summary>
        private Random random = new Random();

        /// <summary>
        /// Minimum number of particles that are emitted every emit.
        /// </summary>
        protected int minNumParticles;

        /// <summary>
        /// Maximum number of particles that are emitted every emit.
        /// </summary>
        protected int maxNumParticles;

        /// <summary>
        /// The name of the texture to be used for this particle system.
        /// </summary>
        protected string textureFilename;

        /// <summary>
        /// The minimum value of the initial speed particle.
        /// </summary>
        protected float minInitialSpeed;

        /// <summary>
        /// The maximum value of the initial speed particle.
        /// </summary>
        protected float maxInitialSpeed;

        /// <summary>
        /// The minimum value of the acceleration particle.
        /// </summary>
        protected float minAcceleration;

        /// <summary>
        /// The maximum value of the acceleration particle.
        /// </summary>
        protected float maxAcceleration;

        /// <summary>
        /// The minimum value of the rotation speed particle.
        /// </summary>
        protected float minRotationSpeed;

        /// <summary>
        /// The maximum value of the rotation speed particle.
        /// </summary>
        protected float maxRotationSpeed;

        /// <summary>
        /// The minimum value of the life time particle.
        /// </summary>
        protected float minLifetime;

        /// <summary>
        /// The maximum value of the life time particle.
        /// </summary>
        protected float maxLifetime;

        /// <summary>
        /// The minimum value of the scale particle.
        /// </summary>
        protected float minScale;

        /// <summary>
        /// The maximum value of the scale particle.
        /// </summary>
        protected float maxScale;

        /// <summary>
        /// The blend mode of SpriteBatch.
        /// </summary>
        protected BlendState spriteBlendMode;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="batch">The SpriteBatch.</param>
        /// <param name="howManyEffects">How many effects will be in this system. This value
        /// allocates the particle array.</param>
        protected ParticleSystem(Game game, SpriteBatch batch, int howManyEffects) : base(game)
        {
            // Only stores its arguments. The pool is sized in Initialize because maxNumParticles
            // is not known until the subclass's InitializeConstants has run.
            this.game = game;
            this.batch = batch;
            this.howManyEffects = howManyEffects;
        }

        /// <summary>
        /// Abstract method for overridden classes.
        /// </summary>
        protected abstract void InitializeConstants();

        /// <summary>
        /// Initialize data.
        /// </summary>
        public override void Initialize()
        {
            // Set particle constants.
            InitializeConstants();

            // Sized once for the whole game, e.g. 4 effects with maxNumParticles 20 give 80
            // particles. Random.Next never returns its upper bound, so one emit takes at most
            // maxNumParticles - 1 particles. The pool can therefore hold howManyEffects emits at
            // the same time.
            particles = new Particle[howManyEffects * maxNumParticles];
            freeParticles = new Queue<Particle>(howManyEffects * maxNumParticles);

            // Initialize the particles.
            for (int i = 0; i < particles.Length; i++)
            {
                // Preallocate the particles.
                particles[i] = new Particle();

                // Put all of the particles in the freeParticles queue, 
                // since they haven't been assigned to an effect yet.
                freeParticles.Enqueue(particles[i]);
            }

            // Must come after InitializeConstants. DrawableGameComponent.Initialize calls
            // LoadContent, which reads textureFilename.
            base.Initialize();
        }

        /// <summary>
        /// Load content texture for rendering.
        /// </summary>
        protected override void LoadContent()
        {
            // Make sure that a texture name has been set.
            if (string.IsNullOrEmpty(textureFilename))
            {
                // Fails at load time rather than silently drawing nothing when a subclass forgets
                // to set the texture name.
                string message = "textureFilename wasn't set properly, so the " +
                                 "particle system doesn't know what texture to load. " +
                                 "Make sure your particle system's InitializeConstants function " +
                                 "properly sets textureFilename.";
                throw new InvalidOperationException(message);
            }

            // Load the texture.
            texture = game.Content.Load<Texture2D>(textureFilename);

            // Calculate the origin, this is texture width and height
            // dimensions.
            origin.X = texture.Width / 2;
            // Integer division, so odd sizes round down, e.g. a 33-pixel-wide texture gets origin
            // X 16.
            origin.Y = texture.Height / 2;

            // Call base implementation.
            base.LoadContent();
        }

        /// <summary>
        /// Gets how many particles are free to use.
        /// </summary>
        public int FreeParticleCount
        {
            get { return freeParticles.Count; }
        }

        /// <summary>
        /// Returns the random number generator.
        /// </summary>
        public Random Random
        {
            get { return random; }
        }

        /// <summary>
        /// Adds a new particle(s).
        /// </summary>
        public void AddParticles(Vector2 where)
        {
            // The number of particles to add.
            var howMany = Random.Next(minNumParticles, maxNumParticles);

            // Create the particles.
            for (var i = 0; i < howMany && freeParticles.Count > 0; i++)
            {
                // Grab a particle from the freeParticles queue.
                var p = freeParticles.Dequeue();

                // The count lies between minNumParticles and maxNumParticles - 1. When the queue
                // runs dry the loop stops and the rest of the emit is dropped without error. A
                // dequeued particle returns to the queue only when Update sees it go from active
                // to inactive.
                InitializeParticle(p, where);
            }
        }

        /// <summary>
        /// Set up the constants that will control the particle trajectories.
        /// </summary>
        protected virtual void InitializeParticle(Particle p, Vector2 where)
        {
            // Velocity and acceleration share this unit vector, so each particle moves along one
            // straight line. A negative acceleration range slows it down instead.
            var direction = PickRandomDirection();

            // Pick some random values for our particle.
            var velocity = RandomBetween(minInitialSpeed, maxInitialSpeed);
            var acceleration = RandomBetween(minAcceleration, maxAcceleration);
            var lifetime = RandomBetween(minLifetime, maxLifetime);
            var scale = RandomBetween(minScale, maxScale);
            var rotationSpeed = RandomBetween(minRotationSpeed, maxRotationSpeed);

            // Then initialize it.
            p.Initialize(where, velocity * direction, acceleration * direction,
                         lifetime, scale, rotationSpeed);
        }

        /// <summary>
        /// Get a random direction.
        /// </summary>
        protected virtual Vector2 PickRandomDirection()
        {
            // The angle is uniform over a full circle, so the spray is even in all directions.
            var angle = RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        /// <summary>
        /// Update the effect.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Particle updates take seconds, not milliseconds.
            var elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Update the status of every particle.
            for (var i = 0; i < particles.Length; i++)
            {
                // Update the particle.
                if (particles[i].Active)
                {
                    // Update its state.
                    particles[i].Update(elapsed);

                    // If the particle has finished its life, add it
                    // to the queue.
                    if (!particles[i].Active)
                    {
                        // Only particles that were active before this update are checked. Each one
                        // is therefore queued once per life, in the same frame it expires.
                        freeParticles.Enqueue(particles[i]);
                    }
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Draw the particle system.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // spriteBlendMode comes from the subclass. It sets whether this system draws with
            // alpha or additive blending, together with the draw-order constants above.
            batch.Begin(SpriteSortMode.BackToFront, spriteBlendMode);

            for (var i = 0; i < particles.Length; i++)
            {
                // Skip particles that are done.
                if (!particles[i].Active)
                {
                    continue;
                }

                // Determine the transparency of the particle.
                var linear = particles[i].TimeSinceStart / particles[i].Lifetime;
                // Alpha follows 4t(1 - t) over the life fraction t. It is 0 at birth and at death
                // and 1 at the midpoint, e.g. t = 0.25 gives 0.75. Size grows from 75% to 100% of
                // Scale over the same span. RGB is scaled by alpha too, since alpha blending takes
                // premultiplied colours.
                var factor = 4 * linear * (1 - linear);
                var color = new Color(new Vector4(factor, factor, factor, factor));

                // Determine the size of the particle.
                var scale = particles[i].Scale * (0.75f + 0.25f * linear);

                // Draw the particle using the SpriteBatch.
                batch.Draw(texture,
                           particles[i].Position,
                           null,
                           color,
                           particles[i].Rotation,
                           origin,
                           scale,
                           SpriteEffects.None,
                           0);
            }

            // One Begin/End pair per system per frame, so all of its particles share a single
            // batch and blend state.
            batch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Generates a value between two values.
        /// </summary>
        public float RandomBetween(float min, float max)
        {
            // NextDouble is in [0, 1), so the result runs from min up to but not including max,
            // e.g. (2, 6) with 0.5 gives 4. If min > max the range is simply reversed.
            return min + (float)random.NextDouble() * (max - min);
        }
    }
}
