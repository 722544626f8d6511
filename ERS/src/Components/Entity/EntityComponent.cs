using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ERS.Components.Entity
{
    /// <summary>
    /// Base class for all entity components.
    /// </summary>
    public class EntityComponent
    {
        #region Fields

        /// <summary>
        /// Every entity starts at rest. Update advances at most one of these three animations per
        /// call.
        /// </summary>
        protected PositionStateType positionState = PositionStateType.Static;
        protected RotationStateType rotationState = RotationStateType.Static;
        protected ScalingStateType scalingState = ScalingStateType.Static;

        /// <summary>
        /// Indicates the entity's PositionStateType.
        /// </summary>
        public PositionStateType PositionState
        {
            get { return this.positionState; }
        }

        /// <summary>
        /// Indicates the entity's RotationStateType.
        /// </summary>
        public RotationStateType RotationState
        {
            get { return this.rotationState; }
        }

        /// <summary>
        /// Indicates the entity's ScalingStateType.
        /// </summary>
        public ScalingStateType ScalingState
        {
            get { return this.scalingState; }
        }

        /// <summary>
        /// Draw skips the entity when this is null or disposed.
        /// </summary>
        private Texture2D texture = null;
        protected Rectangle textureRectangle = Rectangle.Empty;
        protected float targetTime = 0.0f;
        protected float elapsedTime = 0.0f;

        // Position
        protected Vector2 basePosition = Vector2.Zero;
        protected Vector2 targetPosition = Vector2.Zero;
        protected Vector2 interpolatedPosition = Vector2.Zero;

        // Center Origin
        protected Vector2 baseOrigin = Vector2.Zero;
        protected Vector2 targetOrigin = Vector2.Zero;
        protected Vector2 interpolatedOrigin = Vector2.Zero;

        // Rotation
        protected float baseRotation = 0.0f;
        protected float targetRotation = 0.0f;
        protected float interpolatedRotation = 0.0f;

        // Scale
        protected Vector2 baseScale = Vector2.One;
        protected Vector2 targetScale = Vector2.One;
        protected Vector2 interpolatedScale = Vector2.One;

        // Color
        protected Color baseColor;
        protected Color targetColor;
        protected Color interpolatedColor;

        // Depth
        private float depth = 1.0f;
        /// <summary>
        /// Value that sets the layer depth.
        /// </summary>
        public float Depth
        {
            get { return this.depth; }
            set { this.depth = value; }
        }

        // Sprite effects
        protected bool flipH = false;
        /// <summary>
        /// Value that flips the entity horizontally (left to right).
        /// </summary>
        public bool FlipH
        {
            get { return this.flipH; }
            set { this.flipH = value; }
        }

        protected bool flipV = false;
        /// <summary>
        /// Value that flips the entity vertically (top to bottom).
        /// </summary>
        public bool FlipV
        {
            get { return this.flipV; }
            set { this.flipV = value; }
        }

        // Interpolation param
        private int interpolationType = 0;
        private int splineParamT = 0;
        private int splineParamC = 0;
        private int splineParamB = 0;
        /// <summary>
        /// Four TCB weights, filled once in the constructor from whole-number tension, continuity
        /// and bias. With all three at 0 every weight is 1.
        /// </summary>
        private float[] tcbParam = new float[4];
        
        #endregion

        #region Operation
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="texture">Entity texture.</param>
        /// <param name="textureRectangle">The source rectangle for the entity.</param>
        /// <param name="position">The starting position.</param>
        /// <param name="origin">The center.</param>
        /// <param name="color">The color.</param>
        /// <param name="interpolationType">The type of interpolation (0 : Linear, 1 : Spline).</param>
        /// <param name="splineParamT">T value for spline interpolation.</param>
        /// <param name="splineParamC">C value for spline interpolation.</param>
        /// <param name="splineParamB">B value for spline interpolation.</param>
        public EntityComponent(Texture2D texture, Rectangle textureRectangle, Vector2 position,
            Vector2 origin, Color color, int interpolationType,
            int splineParamT, int splineParamC, int splineParamB)
        {
            this.texture = texture;
            this.textureRectangle = textureRectangle;

            basePosition = position;
            targetPosition = position;
            interpolatedPosition = position;

            baseOrigin = origin;
            targetOrigin = origin;
            interpolatedOrigin = origin;

            baseColor = color;
            targetColor = color;
            interpolatedColor = color;

            // Interpolation parameters.
			this.interpolationType = interpolationType;
			this.splineParamT      = splineParamT;
			this.splineParamC      = splineParamC;
			this.splineParamB      = splineParamB;
			     
			// Example: T = 0, C = 0, B = 0 gives 1 * 1 * 1 = 1 for all four. T = 1 makes all four
			// 0, which flattens both tangents.
			tcbParam[0] = (1.0f - splineParamT) * (1.0f + splineParamC) * (1.0f + splineParamB);
			tcbParam[1] = (1.0f - splineParamT) * (1.0f - splineParamC) * (1.0f - splineParamB);
			tcbParam[2] = (1.0f - splineParamT) * (1.0f - splineParamC) * (1.0f + splineParamB);
			tcbParam[3] = (1.0f - splineParamT) * (1.0f + splineParamC) * (1.0f - splineParamB);
        }

        /// <summary>
        /// Update the entity state.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public virtual void Update(GameTime gameTime)
        {
            // Position has priority. While a move runs, a rotation or scaling waits. All three
            // share one elapsedTime/targetTime, so starting any of them restarts the clock for
            // whichever is running.
            var rate = 0.0f;

            if (positionState == PositionStateType.Moving)
            {
                rate = CalculateRate(gameTime);
                InterpolateValues(rate);
                // An exact comparison is enough because CalculateRate clamps elapsedTime to
                // targetTime, which makes the last rate exactly 1.
                if (rate == 1.0f)
                    positionState = PositionStateType.Static;
            }
            else if (rotationState == RotationStateType.Rotating)
            {
                rate = CalculateRate(gameTime);
                InterpolateValues(rate);
                if (rate == 1.0f)
                    rotationState = RotationStateType.Static;
            }
            else if (scalingState == ScalingStateType.Scaling)
            {
                rate = CalculateRate(gameTime);
                InterpolateValues(rate);
                if (rate == 1.0f)
                    scalingState = ScalingStateType.Static;
            }
        }

        /// <summary>
        /// Calculate linear interpolation ratio.
        /// </summary>
        private float CalculateRate(GameTime gameTime)
        {
            // targetTime is in milliseconds and must be above zero. At zero the rate is 0/0 (NaN),
            // never equals 1, and the animation never returns to Static.
            // Milliseconds is only the millisecond part of the elapsed time (0-999), so a frame
            // longer than a second loses whole seconds. At 16 ms per frame a 250 ms target takes
            // about 16 frames.
            elapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            if (elapsedTime > targetTime)
                elapsedTime = targetTime;
            return elapsedTime / targetTime;
        }

        /// <summary>
        /// Returns a value in-between (or extended past) two endpoints given the ratio(rate) of other two specified endpoints. 
        /// If rate lies between zero and 1, the interpolated value will also lie between the two first values. Unlike a 
        /// Lerp, Rate can be negative or greater than one. In these cases, the value will be extrapolated out past one of the input 
        /// values. 
        /// </summary>
        /// <param name="rate">The variable which manages how close the end result will be the baseValue or the targetValue</param>
        /// <param name="targetValue">The target value to reach</param>
        /// <param name="baseValue">The starting value to reach</param>
        private static float LinearInterpolation(float rate, float targetValue, float baseValue)
        {
            // Rate 0 gives baseValue and 1 gives targetValue, e.g. rate 0.25 from 0 to 100 gives
            // 25.
            return targetValue * rate + baseValue * (1.0f - rate);
        }

        /// <summary>
        /// Return a spline-interpolated value for the given ratio.
        /// </summary>
        /// <param name="rate">The ratio.</param>
        /// <param name="prevValue">The previous value.</param>
        /// <param name="baseValue">The base value.</param>
        /// <param name="targetValue">The target value.</param>
        /// <param name="nextValue">The next value.</param>
        private float SplineInterpolation(float rate, float prevValue, float baseValue, float targetValue, float nextValue)
        {
            // Cubic Hermite form in which A and B are the tangents at base and target. At rate 0
            // it returns baseValue. At rate 1 the terms sum to exactly targetValue.
            float rateSquared, rateCubed, TCBParamA, TCBParamB, TCBParamC, TCBParamD;
			
			rateSquared = rate * rate;
			rateCubed = rate * rateSquared;
			
			TCBParamA = (tcbParam[0] * (baseValue - prevValue)) + (tcbParam[1] * (targetValue - baseValue));
			TCBParamB = (tcbParam[2] * (targetValue - baseValue)) + (tcbParam[3] * (nextValue - targetValue));
			
			TCBParamC = 2.0f * baseValue   - 2.0f * targetValue + TCBParamA + TCBParamB;
			TCBParamD = -3.0f * baseValue  + 3.0f * targetValue - 2.0f * TCBParamA - TCBParamB;
			return TCBParamC * rateCubed + TCBParamD * rateSquared + TCBParamA* rate + baseValue;
        }

        /// <summary>
        /// Return a point on an arc between the base and target values.
        /// </summary>
        /// <param name="rate">The ratio.</param>
        /// <param name="targetValue">The target value.</param>
        /// <param name="baseValue">The base value.</param>
        private static Vector2 ArcInterpolation(float rate, Vector2 targetValue, Vector2 baseValue)
        {
            var distance = targetValue.X - baseValue.X;
            var center = new Vector2(baseValue.X + distance / 2, targetValue.Y);
            var result = new Vector2(0, 0);
            // The angle sweeps from pi to 2pi around a centre at the X midpoint and the target's
            // Y, with a radius of half the X distance. The base's Y is never used, so the arc
            // starts at (base.X, target.Y). From X 0 to 100 at rate 0.5 the point is X 50, 50
            // pixels above target.Y, since screen Y grows downward.
            var angle = MathHelper.Pi + MathHelper.Pi * rate;

            result.X = (int)Math.Round((center.X + distance / 2 * Math.Cos(angle)));
            result.Y = (int)Math.Round((center.Y + distance / 2 * Math.Sin(angle)));

            // For a left-to-right move these keep X inside base..target after rounding to whole
            // pixels.
            if (result.X < baseValue.X)
                result.X = baseValue.X;
            if (result.X > targetValue.X)
                result.X = targetValue.X;

            return result;
        }

        /// <summary>
        /// Update the position, origin, rotation, scale and color.
        /// </summary>
        private void InterpolateValues(float rate)
        {
            // 0 selects linear. Any other value selects the arc for position and the spline for
            // everything else. The int casts snap position and origin to whole pixels.
            if (interpolationType == 0)
            {
                interpolatedPosition = new Vector2(
                    (int)LinearInterpolation(rate, targetPosition.X, basePosition.X),
                    (int)LinearInterpolation(rate, targetPosition.Y, basePosition.Y));

                interpolatedOrigin = new Vector2(
                    (int)LinearInterpolation(rate, targetOrigin.X, baseOrigin.X),
                    (int)LinearInterpolation(rate, targetOrigin.Y, baseOrigin.Y));

                interpolatedRotation = LinearInterpolation(rate, targetRotation, baseRotation);

                interpolatedScale = new Vector2(
                    LinearInterpolation(rate, targetScale.X, baseScale.X),
                    LinearInterpolation(rate, targetScale.Y, baseScale.Y));

                // Channels are blended as floats and cast back through byte. With rate in 0..1 the
                // linear result stays within 0..255.
                interpolatedColor = new Color(
                    (byte)LinearInterpolation(rate, targetColor.R, baseColor.R),
                    (byte)LinearInterpolation(rate, targetColor.G, baseColor.G),
                    (byte)LinearInterpolation(rate, targetColor.B, baseColor.B),
                    (byte)LinearInterpolation(rate, targetColor.A, baseColor.A));
            }
            else
            {
                interpolatedPosition = ArcInterpolation(rate, targetPosition, basePosition);

                // The endpoints are repeated as previous and next values. With T = C = B = 0 this
                // gives A = B = target - base and C = D = 0, so the spline is exactly linear.
                // Other parameters give easing or overshoot.
                interpolatedOrigin = new Vector2(
                    (int)SplineInterpolation(rate, baseOrigin.X, baseOrigin.X, targetOrigin.X, targetOrigin.X),
                    (int)SplineInterpolation(rate, baseOrigin.Y, baseOrigin.Y, targetOrigin.Y, targetOrigin.Y));

                interpolatedRotation = SplineInterpolation(rate, baseRotation, baseRotation, targetRotation, targetRotation);

                interpolatedScale = new Vector2(
                    SplineInterpolation(rate, baseScale.X, baseScale.X, targetScale.X, targetScale.X),
                    SplineInterpolation(rate, baseScale.Y, baseScale.Y, targetScale.Y, targetScale.Y));

                interpolatedColor = new Color(
                    (byte)SplineInterpolation(rate, baseColor.R, baseColor.R, targetColor.R, targetColor.R),
                    (byte)SplineInterpolation(rate, baseColor.G, baseColor.G, targetColor.G, targetColor.G),
                    (byte)SplineInterpolation(rate, baseColor.B, baseColor.B, targetColor.B, targetColor.B),
                    (byte)SplineInterpolation(rate, baseColor.A, baseColor.A, targetColor.A, targetColor.A));
            }
        }

        /// <summary>
        /// Update position moving.
        /// </summary>
        /// <param name="targetPosition">The target position.</param>
        /// <param name="targetTime">The target time.</param>
        public void UpdatePosition(Vector2 targetPosition, float targetTime)
        {
            // A new move starts from the previous target, not from the current interpolated point.
            // Calling this mid-move makes the entity jump to the old target first.
            elapsedTime = 0.0f;
            this.targetTime = targetTime;
            basePosition = this.targetPosition;
            this.targetPosition = targetPosition;
            positionState = PositionStateType.Moving;
        }

        /// <summary>
        /// Update rotation state.
        /// </summary>
        /// <param name="targetRotation">The target rotation.</param>
        /// <param name="targetOrigin">The target center point.</param>
        /// <param name="targetTime">The target time.</param>
        public void UpdateRotation(float targetRotation, Vector2 targetOrigin, float targetTime)
        {
            elapsedTime = 0.0f;
            this.targetTime = targetTime;
            // Origin and rotation also start from their previous targets, so a rotation begun
            // mid-way jumps the same way.
            baseOrigin = this.targetOrigin;
            this.targetOrigin = targetOrigin;
            baseRotation = this.targetRotation;
            this.targetRotation = targetRotation;
            rotationState = RotationStateType.Rotating;
        }

        /// <summary>
        /// Update scale state.
        /// </summary>
        /// <param name="targetScale">The target scale.</param>
        /// <param name="targetTime">The target time.</param>
        public void UpdateScaling(Vector2 targetScale, float targetTime)
        {
            elapsedTime = 0.0f;
            this.targetTime = targetTime;
            baseScale = this.targetScale;
            this.targetScale = targetScale;
            scalingState = ScalingStateType.Scaling;
        }

        /// <summary>
        /// Reset the position.
        /// </summary>
        /// <param name="position">The position.</param>
        public void Reset(Vector2 position)
        {
            // Snaps all three positions but leaves positionState and the timer alone. A running
            // move then continues between equal points and stays put.
            basePosition = position;
            interpolatedPosition = position;
            targetPosition = position;
        }

        /// <summary>
        /// Returns the current position.
        /// </summary>
        public Vector2 CurrentPosition
        {
            get { return interpolatedPosition; }
        }

        /// <summary>
        /// Draw the entity.
        /// </summary>
        /// <param name="sb">The SpriteBatch for drawing.</param>
        public void Draw(SpriteBatch sb)
        {
            // Check texture is null/disposed and return if it is.
            if ((texture == null) || (texture.IsDisposed))
                return;

            // The origin is added here and SpriteBatch.Draw subtracts it again, so rotation and
            // scale pivot on the origin while interpolatedPosition stays the unrotated top-left.
            // Rotation is kept in degrees and converted only here.
            var position = new Vector2(interpolatedPosition.X + interpolatedOrigin.X,
                              interpolatedPosition.Y + interpolatedOrigin.Y);

            // Determine flip sprite effect.
            SpriteEffects spriteEffects = SpriteEffects.None;
            if (flipH) spriteEffects |= SpriteEffects.FlipHorizontally;
            if (flipV) spriteEffects |= SpriteEffects.FlipVertically;

            // Execute the sprite batch draw method.
            sb.Draw(texture,
                    position,
                    textureRectangle,
                    interpolatedColor,
                    MathHelper.ToRadians(interpolatedRotation),
                    interpolatedOrigin,
                    interpolatedScale,
                    spriteEffects,
                    depth);
        }
        #endregion
    }

    /// <summary>
    /// Implementation of Selection Bracket.
    /// </summary>
    public class SelectionBracketEntity : EntityComponent
    {
        private const float SELECTION_BRACKET_DEPTH = 0.4f;
        /// <summary>
        /// Milliseconds per leg of the bounce, since CalculateRate counts milliseconds.
        /// </summary>
        private const float SELECTION_BRACKET_INTERVAL = 250;
        /// <summary>
        /// SHIFT pushes the bracket 5 pixels outside the box and PADDING is the 5-pixel bounce on
        /// each axis. UPPER_FUDGE lifts the upper corners 2 more pixels.
        /// </summary>
        private const int SELECTION_BRACKET_SHIFT = 5;
        private const int SELECTION_BRACKET_PADDING = 5;
        private const int SELECTION_UPPER_FUDGE = 2;
        private Vector2 startPosition = Vector2.Zero;
        private Vector2 endPosition = Vector2.Zero;
        private BracketType bracketType = BracketType.UpperLeft;
        private int width = 0;
        private int height = 0;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="texture">Entity texture.</param>
        /// <param name="textureRectangle">The source rectangle for the entity.</param>
        /// <param name="position">The starting position.</param>
        /// <param name="origin">The center.</param>
        /// <param name="color">The color.</param>
        /// <param name="interpolationType">The type of interpolation (0 : Linear, 1 : Spline).</param>
        /// <param name="splineParamT">T value for spline interpolation.</param>
        /// <param name="splineParamC">C value for spline interpolation.</param>
        /// <param name="splineParamB">B value for spline interpolation.</param>
        /// <param name="bracketType">The corner placement type, upper left, upper right, lower right or lower left.</param>
        /// <param name="width">Calculated width.</param>
        /// <param name="height">Calculated height.</param>
        public SelectionBracketEntity(Texture2D texture, Rectangle textureRectangle, Vector2 position,
            Vector2 origin, Color color, int interpolationType,
            int splineParamT, int splineParamC, int splineParamB,
            BracketType bracketType, int width, int height)
            : base(texture, textureRectangle, position, origin, color, interpolationType, splineParamT, splineParamC, splineParamB)
        {
            this.bracketType = bracketType;
            this.width = width;
            this.height = height;

            // Places bracket behind bounding box.
            Depth = SELECTION_BRACKET_DEPTH;
        }

        /// <summary>
        /// Update bracket close and away from bounding box manually.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public override void Update(GameTime gameTime)
        {
            // Create "bounce" effect for selection cursor.
            if (PositionState == PositionStateType.Static)
            {
                // Swap here...
                endPosition = startPosition;
                // basePosition holds the start of the last finished move. Starting from
                // UpdateBracketArea, the swap yields a 750 ms cycle: outer to inner, inner to
                // outer, then a 250 ms hold at the outer point.
                startPosition = basePosition;

                UpdatePosition(endPosition, SELECTION_BRACKET_INTERVAL);
            }

            // Update entity.
            base.Update(gameTime);
        }



        /// <summary>
        /// Update the position of the bracket in relation to the bounding box.
        /// </summary>
        /// <param name="bracketArea">The bounding box position.</param>
        public void UpdateBracketArea(Rectangle bracketArea)
        {
            // Corners on the right or bottom subtract the sprite's width or height so its far edge
            // lines up with the box. Example: box X 100, Width 200, width 20 gives UpperRight
            // start X 285 and end X 290. An unmatched type changes nothing.
            if (bracketType == BracketType.UpperLeft)
            {
                startPosition.X = bracketArea.X - SELECTION_BRACKET_SHIFT;
                startPosition.Y = bracketArea.Y - SELECTION_BRACKET_SHIFT - SELECTION_UPPER_FUDGE;

                endPosition.X = startPosition.X - SELECTION_BRACKET_PADDING;
                endPosition.Y = startPosition.Y - SELECTION_BRACKET_PADDING;

                // The bracket starts at the outer point, so the first bounce moves inward.
                Reset(endPosition);
            }
            else if (bracketType == BracketType.UpperRight)
            {
                startPosition.X = bracketArea.X + bracketArea.Width + SELECTION_BRACKET_SHIFT - width;
                startPosition.Y = bracketArea.Y - SELECTION_BRACKET_SHIFT - SELECTION_UPPER_FUDGE;

                endPosition.X = startPosition.X + SELECTION_BRACKET_PADDING;
                endPosition.Y = startPosition.Y - SELECTION_BRACKET_PADDING;

                Reset(endPosition);

                // Flip flags are only ever set, never cleared. A bracket's type is fixed at
                // construction, so the same flags apply on every call.
                FlipH = true;
            }
            else if (bracketType == BracketType.LowerRight)
            {
                startPosition.X = bracketArea.X + bracketArea.Width + SELECTION_BRACKET_SHIFT - width;
                startPosition.Y = bracketArea.Y + bracketArea.Height + SELECTION_BRACKET_SHIFT - height;

                endPosition.X = startPosition.X + SELECTION_BRACKET_PADDING;
                endPosition.Y = startPosition.Y + SELECTION_BRACKET_PADDING;

                Reset(endPosition);

                FlipH = true;
                FlipV = true;
            }
            else if (bracketType == BracketType.LowerLeft)
            {
                startPosition.X = bracketArea.X - SELECTION_BRACKET_SHIFT;
                startPosition.Y = bracketArea.Y + bracketArea.Height + SELECTION_BRACKET_SHIFT - height;

                endPosition.X = startPosition.X - SELECTION_BRACKET_PADDING;
                endPosition.Y = startPosition.Y + SELECTION_BRACKET_PADDING;

                Reset(endPosition);

                FlipV = true;
            }
        }
    }
}
