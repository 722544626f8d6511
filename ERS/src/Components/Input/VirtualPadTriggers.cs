namespace ERS.Components.Input
{
    /// <summary>
    /// This object is a container of virtual triggers that resemble those
    /// of Xbox pads. It represents the expanded version of Microsoft's 
    /// GamePadTriggers.
    /// </summary>
    public class VirtualPadTriggers
    {
        #region Fields
        /// <summary>
        /// Left trigger.
        /// </summary>
        private InputState left = new InputState();

        /// <summary>
        /// Right trigger.
        /// </summary>
        private InputState right = new InputState();
        #endregion

        #region Properties
        /// <summary>
        /// Left trigger.
        /// </summary>
        public InputState Left
        {
            get { return left; }
        }

        /// <summary>
        /// Right trigger.
        /// </summary>
        public InputState Right
        {
            get { return right; }
        }
        #endregion


        #region User Methods
        /// <summary>
        /// Update method.
        /// </summary>
        public void Update()
        {
            // Both triggers advance together and must be updated once per frame to keep their push
            // state in step.
            left.Update();
            right.Update();
        }

        /// <summary>
        /// Sets press.
        /// </summary>
        /// <param name="press">Press state.</param>
        public void SetPress(bool press)
        {
            // Sets the same press state on both triggers. This method cannot press one trigger
            // alone.
            left.SetPress(press);
            right.SetPress(press);
        }
        #endregion
    }
}
