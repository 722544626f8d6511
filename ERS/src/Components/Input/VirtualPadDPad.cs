namespace ERS.Components.Input
{
    /// <summary>
    /// Holds the DPad states.
    /// </summary>
    public class VirtualPadDPad
    {
        private InputState up;
        private InputState down;
        private InputState left;
        private InputState right;

        /// <summary>
        /// Gets the dpad Up.
        /// </summary>
        public InputState Up
        {
            get { return this.up; }
        }

        /// <summary>
        /// Gets the dpad Down.
        /// </summary>
        public InputState Down
        {
            get { return this.down; }
        }

        /// <summary>
        /// Gets the dpad Left.
        /// </summary>
        public InputState Left
        {
            get { return this.left; }
        }

        /// <summary>
        /// Gets the dpad Right.
        /// </summary>
        public InputState Right
        {
            get { return this.right; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public VirtualPadDPad()
        {
            // All four directions are created here, so the getters never return null.
            this.up = new InputState();
            this.down = new InputState();
            this.left = new InputState();
            this.right = new InputState();
        }

        /// <summary>
        /// Update all the virtual pad states.
        /// </summary>
        public void Update()
        {
            // All four directions advance together, so they always reflect the same frame.
            this.up.Update();
            this.down.Update();
            this.left.Update();
            this.right.Update();
        }

        /// <summary>
        /// Sets all Press on or off.
        /// </summary>
        public void SetPress(bool press)
        {
            // Applies the same pressed value to every direction at once. Individual directions
            // cannot be set through this method.
            this.up.SetPress(press);
            this.down.SetPress(press);
            this.left.SetPress(press);
            this.right.SetPress(press);
        }
    }
}
