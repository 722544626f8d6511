/*
 * Models the pad's two thumb sticks as two directional-pad objects, left and right, and forwards
 * Update and SetPress to both, left first.
 */
namespace ERS.Components.Input
{
    public class VirtualPadThumbSticks
    {
        /// <summary>
        /// Each stick is created with its owner, so Left and Right are never null.
        /// </summary>
        VirtualPadDPad left = new VirtualPadDPad();
        VirtualPadDPad right = new VirtualPadDPad();

        public VirtualPadDPad Left
        {
            get { return left; }
        }
        public VirtualPadDPad Right
        {
            get { return right; }
        }

        public void Update()
        {
            left.Update();
            right.Update();
        }

        public void SetPress(bool press)
        {
            left.SetPress(press);
            right.SetPress(press);
        }
    }
}
