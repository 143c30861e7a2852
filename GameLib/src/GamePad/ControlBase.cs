/*
 * Base class for gamepad controls, giving two default wait constants and a protected
 * seconds-since-trigger field for subclasses.
 */
namespace GameLib.GamePad
{
    public abstract class ControlBase
    {

        public const float DEFAULT_MINIMUM_WAIT_SINCE_LAST_BUTTON_TRIGGER = 0.4f;
        public const float DEFAULT_MINIMUM_WAIT_SINCE_LAST_STICK_TRIGGER = 0.2f;

        protected float mSecondsSinceTrigger;

        protected ControlBase() { }
    }
}
