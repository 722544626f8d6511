/*
 * Animates one textured sprite from a set of base values to a set of target values over TargetTime
 * milliseconds. The values are position, origin, rotation, scale and colour. Init loads the
 * texture. Each Update turns the frame's time into a rate from 0 to 1, and InterpolateValues
 * writes the blended results into the Interpolated* fields. Draw renders those fields, once or as
 * a row of clones. Reset and Reverse rewind the block or swap its endpoints so that a chain can
 * replay it, and a chain calls Reverse before Reset so the new base values are the ones restored.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace ObneRa {
    public class SequenceBlock {
        #region Fields and Enums
        //Fields
        public const int LINEAR_INTERPOLATION = 0;
        public const int ARC_INTERPOLATION = 1;

        private string textureAsset = string.Empty;
        private Rectangle textureRectangle = new Rectangle();

        private Texture2D texture = null;

        private int interpolationType = LINEAR_INTERPOLATION;

        /// <summary>
        /// Both are in milliseconds; elapsedTime accumulates in CalculateRate and is held at
        /// targetTime once reached.
        /// </summary>
        private float targetTime = 0.0f;
        private float elapsedTime = 0.0f;

        private Vector2 basePosition = Vector2.Zero;
        private Vector2 targetPosition = Vector2.Zero;
        private Vector2 interpolatedPosition = Vector2.Zero;
        /// <summary>
        /// Extra offset added to targetPosition while the block plays; Update and Reset put it back
        /// to zero.
        /// </summary>
        private Vector2 shiftPosition = Vector2.Zero;

        private Vector2 baseOrigin = Vector2.Zero;
        private Vector2 targetOrigin = Vector2.Zero;
        private Vector2 interpolatedOrigin = Vector2.Zero;

        private float baseRotation = 0.0f;
        private float targetRotation = 0.0f;
        private float interpolatedRotation = 0.0f;

        private Vector2 baseScale = Vector2.One;
        private Vector2 targetScale = Vector2.One;
        private Vector2 interpolatedScale = Vector2.One;

        private Color baseColor;
        private Color targetColor;
        private Color interpolatedColor;

        private bool flipH = false;
        private bool flipV = false;

        private float depth = 1.0f;

        private bool done = false;

        /// <summary>
        /// -1 means draw a single sprite; any other value is the number of copies Draw lays out
        /// along cloneOffset.
        /// </summary>
        private int clones = -1;
        private Vector2 cloneOffset = Vector2.Zero;
        #endregion

        #region Properties
        public string TextureAsset {
            get { return textureAsset; }
            set { textureAsset = value; }
        }
        public Rectangle TextureRectangle {
            get { return textureRectangle; }
            set { textureRectangle = value; }
        }
        /// <summary>
        /// Runtime state is kept out of content serialization; the texture comes from Init, not
        /// from the serialized data.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D Texture {
            get { return texture; }
            set { texture = value; }
        }
        public float TargetTime {
            get { return targetTime; }
            set { targetTime = value; }
        }
        [ContentSerializerIgnore]
        public float ElapsedTime {
            get { return elapsedTime; }
            set { elapsedTime = value; }
        }
        public int InterpolationType {
            get { return interpolationType; }
            set { interpolationType = value; }
        }

        public Vector2 BasePosition {
            get { return basePosition; }
            set { basePosition = value; }
        }
        public Vector2 TargetPosition {
            get { return targetPosition; }
            set { targetPosition = value; }
        }
        [ContentSerializerIgnore]
        public Vector2 InterpolatedPosition {
            get { return interpolatedPosition; }
            set { interpolatedPosition = value; }
        }
        [ContentSerializerIgnore]
        public Vector2 ShiftPosition {
            get { return shiftPosition; }
            set { shiftPosition = value; }
        }

        public Vector2 BaseOrigin {
            get { return baseOrigin; }
            set { baseOrigin = value; }
        }
        public Vector2 TargetOrigin {
            get { return targetOrigin; }
            set { targetOrigin = value; }
        }
        [ContentSerializerIgnore]
        public Vector2 InterpolatedOrigin {
            get { return interpolatedOrigin; }
            set { interpolatedOrigin = value; }
        }

        public float BaseRotation {
            get { return baseRotation; }
            set { baseRotation = value; }
        }
        public float TargetRotation {
            get { return targetRotation; }
            set { targetRotation = value; }
        }
        [ContentSerializerIgnore]
        public float InterpolatedRotation {
            get { return interpolatedRotation; }
            set { interpolatedRotation = value; }
        }

        public Vector2 BaseScale {
            get { return baseScale; }
            set { baseScale = value; }
        }
        public Vector2 TargetScale {
            get { return targetScale; }
            set { targetScale = value; }
        }
        [ContentSerializerIgnore]
        public Vector2 InterpolatedScale {
            get { return interpolatedScale; }
            set { interpolatedScale = value; }
        }

        public Color BaseColor {
            get { return baseColor; }
            set { baseColor = value; }
        }
        public Color TargetColor {
            get { return targetColor; }
            set { targetColor = value; }
        }
        [ContentSerializerIgnore]
        public Color InterpolatedColor {
            get { return interpolatedColor; }
            set { interpolatedColor = value; }
        }

        public bool FlipH {
            get { return flipH; }
            set { flipH = value; }
        }
        public bool FlipV {
            get { return flipV; }
            set { flipV = value; }
        }
        public float Depth {
            get { return depth; }
            set { depth = value; }
        }
        [ContentSerializerIgnore]
        public bool Done {
            get { return done; }
            set { done = value; }
        }
        [ContentSerializerIgnore]
        public int Clones {
            get { return clones; }
            set { clones = value; }
        }
        [ContentSerializerIgnore]
        public Vector2 CloneOffset {
            get { return cloneOffset; }
            set { cloneOffset = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// With an empty asset name the texture stays as it was (null by default), and Draw then
        /// draws nothing.
        /// </summary>
        public void Init(ContentManager content) {
            #region Sanity Checks
            if (!string.IsNullOrEmpty(TextureAsset)) {
                //content loads texture
                texture = content.Load<Texture2D>(TextureAsset);
            }
            #endregion
        }
        /// <summary>
        /// Updates the current state of the sequence effect.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime) {
            float rate;
            if (!Done) {
                // ElapsedGameTime.Milliseconds is the millisecond component of the frame's
                // TimeSpan, so the whole-millisecond part under one second is what accumulates.
                rate = CalculateRate(gameTime.ElapsedGameTime.Milliseconds);
                InterpolateValues(rate);
                // Exact comparison works because CalculateRate clamps elapsedTime to targetTime,
                // so the division gives exactly 1 on the final frame.
                if (rate == 1.0f) {
                    Done = true;
                    shiftPosition = Vector2.Zero;
                }
            }
        }

        /// <summary>
        /// Returns elapsed/target. For example, with TargetTime 500 and frames of 16 ms, the third
        /// call has elapsedTime 48 and returns 0.096. A zero target returns 1 at once and leaves
        /// elapsedTime untouched. A negative target also returns 1 on the first call, because the
        /// clamp fires immediately.
        /// </summary>
        public float CalculateRate(int elapsedGameTime) {
            if (targetTime == 0) {
                return 1;
            }
            elapsedTime += elapsedGameTime;
            if (elapsedTime > targetTime) {
                elapsedTime = targetTime;
            }
            return elapsedTime / targetTime;
        }
        /// <summary>
        /// Weighted blend of the two ends. For example, with base 10, target 30 and rate 0.25 it
        /// returns 30*0.25 + 10*0.75 = 15.
        /// </summary>
        static float LinearInterpolation(float rate, float targetValue, float baseValue) {
            return (targetValue * rate) + (baseValue * (1 - rate));
        }

        /// <summary>
        /// Moves along a half circle whose diameter runs horizontally between the two X values at
        /// the target's Y. Base Y plays no part, so the path starts and ends on target.Y. Both
        /// coordinates are rounded to whole numbers.
        /// </summary>
        static Vector2 ArcInterpolation(float rate, Vector2 targetValue, Vector2 baseValue) {
            float length = 0;
            double angle = 0;
            Vector2 center = Vector2.Zero;
            Vector2 interpolation = Vector2.Zero;

            //right arc
            if (targetValue.X > baseValue.X) {
                // Right arc: the angle sweeps from pi to 2pi. For example, base (0,100) to target
                // (100,100) gives centre (50,100). Rate 0 yields (0,100), rate 0.5 yields (50,50)
                // above the line in screen coordinates, and rate 1 yields (100,100).
                length = targetValue.X - baseValue.X;
                angle = (float)(Math.PI) + ((float)(Math.PI) * rate);
                center = new Vector2((baseValue.X + length / 2), targetValue.Y);
                interpolation.X = (int)Math.Round(center.X + ((length / 2) * Math.Cos(angle)));
                interpolation.Y = (int)Math.Round(center.Y + ((length / 2) * Math.Sin(angle)));
                // Rounding can push X a pixel past either end, so it is clamped to the span
                // between base and target.
                if (interpolation.X < baseValue.X) { interpolation.X = baseValue.X; }
                if (interpolation.X > targetValue.X) { interpolation.X = targetValue.X; }
            }
            //left arc
            else {
                // Left arc, also taken when the X values are equal. In that case length is 0 and
                // every rate yields (base.X, target.Y).
                length = baseValue.X - targetValue.X;
                // The angle sweeps from 2pi down to pi. The cosine starts at +1, so X begins at
                // base.X and ends at target.X, and the sine still dips negative so the arc also
                // rises midway.
                angle = (float)(Math.PI * 2) - ((float)(Math.PI) * rate);
                center = new Vector2((baseValue.X - length / 2), targetValue.Y);
                interpolation.X = (int)Math.Round(center.X + ((length / 2) * Math.Cos(angle)));
                interpolation.Y = (int)Math.Round(center.Y + ((length / 2) * Math.Sin(angle)));
                // Same rounding clamp as the right arc, with the bounds swapped because target.X
                // is the smaller value.
                if (interpolation.X > baseValue.X) { interpolation.X = baseValue.X; }
                if (interpolation.X < targetValue.X) { interpolation.X = targetValue.X; }
            }
            return interpolation;
        }

        /// <summary>
        /// Interpolates the values.
        /// </summary>
        /// <param name="rate">The rate.</param>
        public void InterpolateValues(float rate) {

            Vector2 modTarget;
            if (interpolationType == LINEAR_INTERPOLATION) {
                // The shift is applied to the target only, so the sprite bends toward the shifted
                // point while still starting from basePosition.
                modTarget = (targetPosition + shiftPosition);
                // Casting to int truncates toward zero, so positions move in whole pixels.
                interpolatedPosition = new Vector2(
                        (int)LinearInterpolation(rate, modTarget.X, basePosition.X),
                        (int)LinearInterpolation(rate, modTarget.Y, basePosition.Y));
            }
            else {
                modTarget = (targetPosition + shiftPosition);
                interpolatedPosition = ArcInterpolation(rate, modTarget, basePosition);
            }

            // Origin is truncated to whole pixels like the position. Rotation and scale below keep
            // their fractional values.
            interpolatedOrigin = new Vector2(
                (int)LinearInterpolation(rate, targetOrigin.X, baseOrigin.X),
                (int)LinearInterpolation(rate, targetOrigin.Y, baseOrigin.Y));

            // Rotation is kept in degrees here; Draw converts it to radians.
            interpolatedRotation = LinearInterpolation(rate, targetRotation, baseRotation);

            interpolatedScale = new Vector2(
                LinearInterpolation(rate, targetScale.X, baseScale.X),
                LinearInterpolation(rate, targetScale.Y, baseScale.Y));

            // Each channel is blended separately and truncated. For rates between 0 and 1 the
            // result stays between the two channel values, so the byte cast keeps it in range.
            interpolatedColor = new Color(
                (byte)(LinearInterpolation(rate, targetColor.R, baseColor.R)),
                (byte)(LinearInterpolation(rate, targetColor.G, baseColor.G)),
                (byte)(LinearInterpolation(rate, targetColor.B, baseColor.B)),
                (byte)(LinearInterpolation(rate, targetColor.A, baseColor.A)));
        }
        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset() {
            // Puts every Interpolated* value back on its base value, so Draw shows the start pose
            // even before the next Update.
            elapsedTime = 0.0f;
            interpolatedPosition = basePosition;
            interpolatedOrigin = baseOrigin;
            interpolatedRotation = baseRotation;
            interpolatedScale = baseScale;
            interpolatedColor = baseColor;
            shiftPosition = Vector2.Zero;
            // Zero-time blocks stay Done, so they finish at once again on their target values
            // rather than waiting for an update.
            if (targetTime != 0) {
                done = false;
            }
            else {
                InterpolateValues(1);
            }
        }
        /// <summary>
        /// Reverses this instance.
        /// </summary>
        public void Reverse() {
            // Swaps base and target for position, origin, rotation and scale. Colour is left as it
            // is, and elapsed time is not touched, so Reset is needed afterwards to replay the
            // block backwards.
            Vector2 basePosTemp = basePosition;
            Vector2 baseOriginTemp = baseOrigin;
            float baseRotationTemp = baseRotation;
            Vector2 baseScaleTemp = baseScale;

            basePosition = targetPosition;
            targetPosition = basePosTemp;
            baseOrigin = targetOrigin;
            targetOrigin = baseOriginTemp;
            baseRotation = targetRotation;
            targetRotation = baseRotationTemp;
            baseScale = targetScale;
            targetScale = baseScaleTemp;

        }
        /// <summary>
        /// Draws the specified batch.
        /// </summary>
        /// <param name="batch">The batch.</param>
        public void Draw(SpriteBatch batch) {
            // Skips drawing when Init found no asset name or the texture has been disposed.
            if ((texture == null) || texture.IsDisposed) {
                return;
            }
            // SpriteBatch places the origin point at the given position. Adding the origin here
            // means that, at scale 1 with no rotation, the rectangle's top-left corner lands on
            // InterpolatedPosition.
            Vector2 objectPosition = new Vector2(InterpolatedPosition.X + InterpolatedOrigin.X,
                InterpolatedPosition.Y + InterpolatedOrigin.Y);

            SpriteEffects effects = SpriteEffects.None;
            if (FlipH) effects |= SpriteEffects.FlipHorizontally;
            if (FlipV) effects |= SpriteEffects.FlipVertically;


            // -1 is the single-sprite case. Other values fall to the loop, where 0 or any negative
            // number other than -1 draws nothing.
            if (Clones == -1) {
                batch.Draw(Texture,
                            objectPosition,
                            TextureRectangle,
                            InterpolatedColor,
                            MathHelper.ToRadians(InterpolatedRotation),//rotation
                            InterpolatedOrigin,
                            InterpolatedScale,
                            effects,
                            Depth);
            }
            else {
                // Copy i is offset by i times CloneOffset. For example, 3 clones with an offset of
                // (10,0) draw at +0, +10 and +20 on X, and copy 0 coincides with the single-sprite
                // draw.
                for (int i = 0; i < Clones; ++i) {
                    Vector2 clonePosition = new Vector2(
                        InterpolatedPosition.X + InterpolatedOrigin.X + (i * CloneOffset.X),
                        InterpolatedPosition.Y + InterpolatedOrigin.Y + (i * CloneOffset.Y));

                    // Each copy gets its own layer depth, stepping down by 0.0001 per index; with
                    // Depth 1 the depths are 1, 0.9999 and 0.9998.
                    float newDepth = Depth - (i * 0.0001f);

                    batch.Draw(Texture,
                            clonePosition,
                            TextureRectangle,
                            InterpolatedColor,
                            MathHelper.ToRadians(InterpolatedRotation),//rotation
                            InterpolatedOrigin,
                            InterpolatedScale,
                            effects,
                            newDepth);
                }
            }
        }
        #endregion
    }
}
