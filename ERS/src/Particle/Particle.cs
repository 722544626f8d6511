using Microsoft.Xna.Framework;

namespace ERS.Particle
{
    /// <summary>
    /// One particle of a ParticleSystem's pool. The fields are public so that a system can
    /// change a vector's component in place.
    /// </summary>
    public class Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Vector2 Acceleration;

        /// <summary>
        /// How long, in seconds, the particle lives, and how long it has lived.
        /// </summary>
        public float Lifetime;
        public float TimeSinceStart;

        public float Scale;
        public float Rotation;
        public float RotationSpeed;

        /// <summary>
        /// A particle is active until it has lived its lifetime.
        /// </summary>
        public bool Active
        {
            get { return TimeSinceStart < Lifetime; }
        }

        /// <summary>
        /// Starts a new life at the given place.
        /// </summary>
        public void Initialize(Vector2 position, Vector2 velocity, Vector2 acceleration,
                               float lifetime, float scale, float rotationSpeed)
        {
            this.Position = position;
            this.Velocity = velocity;
            this.Acceleration = acceleration;
            this.Lifetime = lifetime;
            this.Scale = scale;
            this.RotationSpeed = rotationSpeed;
            this.TimeSinceStart = 0.0f;
            this.Rotation = 0.0f;
        }

        /// <summary>
        /// Moves the particle on by the elapsed seconds.
        /// </summary>
        public void Update(float dt)
        {
            Velocity += Acceleration * dt;
            Position += Velocity * dt;
            Rotation += RotationSpeed * dt;
            TimeSinceStart += dt;
        }
    }
}
