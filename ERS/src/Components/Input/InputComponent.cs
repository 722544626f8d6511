using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ERS.Components.Input
{
    /// <summary>
    /// Reads the four pads every frame into one VirtualPadState each. The keyboard also feeds
    /// pad One: the arrow keys are the DPad, keys A, B, X and Y the buttons, and Enter is Start.
    /// </summary>
    public class InputComponent : GameComponent
    {
        /// <summary>
        /// How far a stick or trigger must move before it counts as pressed.
        /// </summary>
        private const float THRESHOLD = 0.5f;

        private Dictionary<PlayerIndex, VirtualPadState> virtualPadStates = new Dictionary<PlayerIndex, VirtualPadState>();

        public Dictionary<PlayerIndex, VirtualPadState> VirtualPadStates
        {
            get { return virtualPadStates; }
        }

        public InputComponent(Game game)
            : base(game)
        {
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                virtualPadStates.Add(playerIndex, new VirtualPadState());
            }
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keyboard = Keyboard.GetState();
            for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
            {
                GamePadState pad = GamePad.GetState(playerIndex);
                VirtualPadState state = virtualPadStates[playerIndex];
                // Only pad One reads the keyboard; the other pads see no key held.
                KeyboardState keys = (playerIndex == PlayerIndex.One) ? keyboard : new KeyboardState();

                state.Buttons.A.SetPress(pad.Buttons.A == ButtonState.Pressed || keys.IsKeyDown(Keys.A));
                state.Buttons.B.SetPress(pad.Buttons.B == ButtonState.Pressed || keys.IsKeyDown(Keys.B));
                state.Buttons.X.SetPress(pad.Buttons.X == ButtonState.Pressed || keys.IsKeyDown(Keys.X));
                state.Buttons.Y.SetPress(pad.Buttons.Y == ButtonState.Pressed || keys.IsKeyDown(Keys.Y));
                state.Buttons.Start.SetPress(pad.Buttons.Start == ButtonState.Pressed || keys.IsKeyDown(Keys.Enter));

                state.DPad.Up.SetPress(pad.DPad.Up == ButtonState.Pressed || keys.IsKeyDown(Keys.Up));
                state.DPad.Down.SetPress(pad.DPad.Down == ButtonState.Pressed || keys.IsKeyDown(Keys.Down));
                state.DPad.Left.SetPress(pad.DPad.Left == ButtonState.Pressed || keys.IsKeyDown(Keys.Left));
                state.DPad.Right.SetPress(pad.DPad.Right == ButtonState.Pressed || keys.IsKeyDown(Keys.Right));

                SetStick(state.ThumbSticks.Left, pad.ThumbSticks.Left);
                SetStick(state.ThumbSticks.Right, pad.ThumbSticks.Right);

                state.Triggers.Left.SetPress(pad.Triggers.Left > THRESHOLD);
                state.Triggers.Right.SetPress(pad.Triggers.Right > THRESHOLD);

                state.Update();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// A stick reads as four directions; its Y axis points up.
        /// </summary>
        private static void SetStick(VirtualPadDPad stick, Vector2 position)
        {
            stick.Up.SetPress(position.Y > THRESHOLD);
            stick.Down.SetPress(position.Y < -THRESHOLD);
            stick.Left.SetPress(position.X < -THRESHOLD);
            stick.Right.SetPress(position.X > THRESHOLD);
        }
    }
}
