namespace ERS.Components.Input
{
    /// <summary>
    /// One virtual key. SetPress records whether the key is held this frame, and Update steps
    /// the state: Free -> Push -> Press while held, Press -> Release -> Free once let go.
    /// </summary>
    public class InputState
    {
        private bool press = false;
        private VirtualKeyState state = VirtualKeyState.Free;

        /// <summary>
        /// Gets the current state.
        /// </summary>
        public VirtualKeyState State
        {
            get { return this.state; }
        }

        /// <summary>
        /// Sets whether the key is held this frame.
        /// </summary>
        public void SetPress(bool press)
        {
            this.press = press;
        }

        /// <summary>
        /// Steps the state once per frame.
        /// </summary>
        public void Update()
        {
            if (this.press)
            {
                this.state = (this.state == VirtualKeyState.Free || this.state == VirtualKeyState.Release)
                    ? VirtualKeyState.Push : VirtualKeyState.Press;
            }
            else
            {
                this.state = (this.state == VirtualKeyState.Push || this.state == VirtualKeyState.Press)
                    ? VirtualKeyState.Release : VirtualKeyState.Free;
            }
        }

        /// <summary>
        /// True when any of the given keys was pushed this frame.
        /// </summary>
        public static bool IsPush(params InputState[] states)
        {
            foreach (InputState inputState in states)
            {
                if (inputState.state == VirtualKeyState.Push)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
