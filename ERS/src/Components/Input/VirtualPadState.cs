/*
 * Groups one player's virtual pad into four parts: buttons, directional pad, thumb sticks and
 * triggers. The constructor creates each part once and the properties expose them read-only.
 * Update and SetPress pass the same call to every part in a fixed order, so callers drive the
 * whole pad through this one object.
 */
namespace ERS.Components.Input
{
    public class VirtualPadState
    {
        private VirtualPadButtons buttons;
        private VirtualPadDPad dPad;
        private VirtualPadThumbSticks thumbSticks;
        private VirtualPadTriggers triggers;


        public VirtualPadButtons Buttons
        {
            get { return buttons; }
        }
        public VirtualPadDPad DPad
        {
            get { return dPad; }
        }
        public VirtualPadThumbSticks ThumbSticks
        {
            get { return thumbSticks; }
        }
        public VirtualPadTriggers Triggers
        {
            get { return triggers; }
        }

        public VirtualPadState()
        {
            this.buttons = new VirtualPadButtons();
            this.dPad = new VirtualPadDPad();
            this.thumbSticks = new VirtualPadThumbSticks();
            this.triggers = new VirtualPadTriggers();
        }

        public void Update()
        {
            this.buttons.Update();
            this.dPad.Update();
            this.thumbSticks.Update();
            this.triggers.Update();
        }

        /// <summary>
        /// Hands the same flag to all four parts; what it does is decided inside each part's
        /// SetPress.
        /// </summary>
        public void SetPress(bool press)
        {
            this.buttons.SetPress(press);
            this.dPad.SetPress(press);
            this.thumbSticks.SetPress(press);
            this.triggers.SetPress(press);
        }
    }
}
