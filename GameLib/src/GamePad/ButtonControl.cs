/*
 * Turns game pad button state into trigger events. One shared instance exists per button; it is
 * kept in a static dictionary and handed out by getControl. isTriggered fires on the frame a
 * button goes down. While the button stays held, it fires again each time the held time reaches
 * the given wait. Every holder of the same button shares its held flag and timer.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace GameLib.GamePad {
    public class ButtonControl : ControlBase {

        /// <summary>
        /// The values are single bits, but isDown matches them one at a time, so a combined value
        /// falls to the default case and reads as up.
        /// </summary>
        public enum Bt {
            A = 1,
            B = 1 << 1,
            X = 1 << 2,
            Y = 1 << 3,
            START = 1 << 4,
            BACK = 1 << 5,
            LEFT_SHOULDER = 1 << 6,
            RIGHT_SHOULDER = 1 << 7,
            LEFT_STICK = 1 << 8,
            RIGHT_STICK = 1 << 9,
            DPAD_UP = 1 << 10,
            DPAD_DOWN = 1 << 11,
            DPAD_LEFT = 1 << 12,
            DPAD_RIGHT = 1 << 13,
            LEFT_TRIGGER = 1 << 14,
            RIGHT_TRIGGER = 1 << 15
        }

        static private Dictionary<Bt, ButtonControl> sControls = new Dictionary<Bt, ButtonControl>();

        private Bt mButton;
        /// <summary>
        /// True while the button was down at the last isTriggered call; getControl also sets it
        /// when a button is requested again.
        /// </summary>
        private bool mDown;

        private ButtonControl( Bt button ) {
            mButton = button;
        }

        public bool isTriggered( GamePadState pad, float elapsedSeconds ) {
            // With float.MaxValue as the wait, the held time never reaches it in practice, so a
            // held button fires only on its press.
            return isTriggered( pad, elapsedSeconds, float.MaxValue );
        }

        /// <summary>
        /// Example with a wait of 0.25 and frames of 0.1 seconds: the press returns true and zeroes
        /// the timer. The next two held frames reach 0.1 and 0.2 and return false. The third
        /// reaches 0.3 and returns true with the timer reset. A release returns false and clears
        /// mDown.
        /// </summary>
        public bool isTriggered( GamePadState pad, float elapsedSeconds, float minimumWaitSinceLastTrigger ) {
            if ( mDown ) {
                mDown = isDown( pad );
                if ( mDown ) {
                    mSecondsSinceTrigger += elapsedSeconds;
                    if ( mSecondsSinceTrigger >= minimumWaitSinceLastTrigger ) {
                        mSecondsSinceTrigger = 0;
                        return true;
                    }
                    return false;
                }
            } else {
                mDown = isDown( pad );
                if ( mDown ) {
                    mSecondsSinceTrigger = 0;
                    return true;
                }
            }
            return false;
        }

        private bool isDown( GamePadState pad ) {
            switch ( mButton ) {
                case Bt.A:
                    return pad.Buttons.A == ButtonState.Pressed;
                case Bt.B:
                    return pad.Buttons.B == ButtonState.Pressed;
                case Bt.X:
                    return pad.Buttons.X == ButtonState.Pressed;
                case Bt.Y:
                    return pad.Buttons.Y == ButtonState.Pressed;
                case Bt.START:
                    return pad.Buttons.Start == ButtonState.Pressed;
                case Bt.BACK:
                    return pad.Buttons.Back == ButtonState.Pressed;
                case Bt.LEFT_SHOULDER:
                    return pad.Buttons.LeftShoulder == ButtonState.Pressed;
                case Bt.RIGHT_SHOULDER:
                    return pad.Buttons.RightShoulder == ButtonState.Pressed;
                case Bt.LEFT_STICK:
                    return pad.Buttons.LeftStick == ButtonState.Pressed;
                case Bt.RIGHT_STICK:
                    return pad.Buttons.RightStick == ButtonState.Pressed;
                case Bt.DPAD_UP:
                    return pad.DPad.Up == ButtonState.Pressed;
                case Bt.DPAD_DOWN:
                    return pad.DPad.Down == ButtonState.Pressed;
                case Bt.DPAD_LEFT:
                    return pad.DPad.Left == ButtonState.Pressed;
                case Bt.DPAD_RIGHT:
                    return pad.DPad.Right == ButtonState.Pressed;
                case Bt.LEFT_TRIGGER:
                    // An analog trigger counts as pressed only above 0.9.
                    return pad.Triggers.Left > 0.9f;
                case Bt.RIGHT_TRIGGER:
                    return pad.Triggers.Right > 0.9f;
                default:
                    return false;
            }
        }

        public static ButtonControl getControl( Bt button ) {
            ButtonControl retValue;
            if ( !sControls.ContainsKey( button ) ) {
                retValue = new ButtonControl( button );
                sControls.Add( button, retValue );
            } else {
                retValue = sControls[ button ];
                // A repeat request marks the shared instance as held with a fresh timer. A button
                // that is still down at that moment does not fire until it is released and pressed
                // again.
                retValue.mDown = true;
                retValue.mSecondsSinceTrigger = 0;
            }
            return retValue;
        }

    }

}
