/*
 * Holds one InputState for each of the A, B, X, Y and Start buttons and passes Update and SetPress
 * on to all five. InputComponent sets each button's press from the pad or the keyboard; SetPress
 * here holds or lets go all five at once. Each key is created once and has no setter, so a caller
 * may keep an InputState reference across frames.
 */
namespace ERS.Components.Input
{
    /// <summary>
    /// Holds the button states.
    /// </summary>
    public class VirtualPadButtons
    {
        private InputState a = new InputState();
        private InputState b = new InputState();
        private InputState x = new InputState();
        private InputState y = new InputState();
        private InputState start = new InputState();

        public InputState A
        {
            get { return this.a; }
        }
        public InputState B
        {
            get { return this.b; }
        }
        public InputState X
        {
            get { return this.x; }
        }
        public InputState Y
        {
            get { return this.y; }
        }
        public InputState Start
        {
            get { return this.start; }
        }

        /// <summary>
        /// Update all the button states.
        /// </summary>
        public void Update()
        {
            this.a.Update();
            this.b.Update();
            this.x.Update();
            this.y.Update();
            this.start.Update();
        }

        /// <summary>
        /// Sets all Press on or off.
        /// </summary>
        public void SetPress(bool press)
        {
            // After SetPress(false), any held button still passes through Release on its next
            // Update before it reaches Free.
            this.a.SetPress(press);
            this.b.SetPress(press);
            this.x.SetPress(press);
            this.y.SetPress(press);
            this.start.SetPress(press);
        }
    }
}
