/*
 * Turns gamepad thumbstick and D-pad readings into discrete direction codes for menu navigation,
 * in 8-way, 6-way, 4-way, up/down and left/right variants. Static methods classify a single stick
 * vector or D-pad state. Instance methods read a GamePadState and try the left stick, then the
 * right stick, then the D-pad, as allowed by the control's St source. The first non-NONE result
 * passes through getDirection, which keeps the last reported direction and the time accumulated
 * since then, so a held input repeats only after a minimum wait and reports UNCHANGED in between.
 * Instances come only from getControl, which caches one per St value, so all callers using the
 * same source share that timer; each call adds its elapsed time, so it should be called once per
 * frame.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib.GamePad
{
	/// <summary>
	/// Represents a single thumbstick/dpad and perform actions on it.
	/// Can be used for smooth analog input or a 2D joystick for menu navigation.
	/// </summary>
	public class StickControl : ControlBase
	{
		/// <summary>
		/// Bit values, so a diagonal is the OR of two cardinals, and isUp, isDown, isLeft and
		/// isRight test single bits.
		/// </summary>
		public enum Dir
		{
			NONE = 0,
			UP = 0x01,
			DOWN = 0x02,
			LEFT = 0x04,
			RIGHT = 0x08,
			/// <summary>
			/// Returned only by getDirection while the repeat wait has not elapsed; it shares no
			/// bit with the four cardinals, so every isXxx test on it is false.
			/// </summary>
			UNCHANGED = 0x10,
			
			/// <summary>
			/// Composite values; for example UP_RIGHT is 0x01 | 0x08 = 0x09, so both isUp and
			/// isRight are true for it.
			/// </summary>
			UP_RIGHT = UP | RIGHT,
			DOWN_RIGHT = DOWN | RIGHT,
			UP_LEFT = UP | LEFT,
			DOWN_LEFT = DOWN | LEFT
		}


		/// <summary>
		/// Chooses which physical inputs a control reads; the instance methods compare mStick by
		/// equality, so each control uses exactly one of these modes and the values are not
		/// combined.
		/// </summary>
		public enum St
		{
			LEFT = 0x01,
			RIGHT = 0x02,
			DPAD = 0x04,
			LEFT_OR_DPAD = 0x08,
			RIGHT_OR_DPAD = 0x10,
			ANY = 0x20
		}

		/// <summary>
		/// Dead-zone thresholds: the 8-way and 6-way classifiers compare them with the stick's
		/// length, while the 4-way and 2-way classifiers compare them with each axis separately.
		/// </summary>
		public const float DEFAULT_STICK_SENSIBILITY_FOR_8_DIR = 0.9f;
		public const float DEFAULT_STICK_SENSIBILITY_FOR_4_DIR = 0.7f;
		public const float DEFAULT_STICK_SENSIBILITY_FOR_2_DIR = 0.5f;
		

		public StickControl.Dir getStickDirection8(GamePadState pad, float elapsedSeconds)
		{
			return getStickDirection8(pad, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR, elapsedSeconds, DEFAULT_MINIMUM_WAIT_SINCE_LAST_STICK_TRIGGER);
		}

		public StickControl.Dir getStickDirection8(GamePadState pad, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			return getStickDirection8(pad, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR, elapsedSeconds, minimumWaitSinceLastTrigger);
		}

		/// <summary>
		/// Source priority is left stick, then right stick, then D-pad, and a later source is read
		/// only while the earlier ones gave NONE; with St.ANY, a deflected left stick hides any
		/// D-pad press.
		/// </summary>
		public StickControl.Dir getStickDirection8(GamePadState pad, float sensibility, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			StickControl.Dir dir = StickControl.Dir.NONE;
			if (mStick == StickControl.St.LEFT || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.ANY)
			{
				GamePadThumbSticks ts = pad.ThumbSticks;
				dir = getStickDirection8(ts.Left, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.RIGHT || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getStickDirection8(pad.ThumbSticks.Right, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.DPAD || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getDPadDirection8(pad.DPad);
			}

			return getDirection(dir, elapsedSeconds, minimumWaitSinceLastTrigger);
		}


		public StickControl.Dir getStickDirection6(GamePadState pad, float elapsedSeconds)
		{
			return getStickDirection6(pad, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR, elapsedSeconds, DEFAULT_MINIMUM_WAIT_SINCE_LAST_STICK_TRIGGER);
		}

		public StickControl.Dir getStickDirection6(GamePadState pad, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			return getStickDirection6(pad, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR, elapsedSeconds, minimumWaitSinceLastTrigger);
		}

		/// <summary>
		/// Uses the 8-way sensibility by default, since the 6-way classifier also thresholds on
		/// stick length.
		/// </summary>
		public StickControl.Dir getStickDirection6(GamePadState pad, float sensibility, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			StickControl.Dir dir = StickControl.Dir.NONE;
			if (mStick == StickControl.St.LEFT || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.ANY)
			{
				GamePadThumbSticks ts = pad.ThumbSticks;
				dir = getStickDirection6(ts.Left, sensibility);				
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.RIGHT || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getStickDirection6(pad.ThumbSticks.Right, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.DPAD || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getDPadDirection6(pad.DPad);
			}

			return getDirection(dir, elapsedSeconds, minimumWaitSinceLastTrigger);
		}
		
		
		public StickControl.Dir getStickDirection4(GamePadState pad, float elapsedSeconds)
		{
			return getStickDirection4(pad, DEFAULT_STICK_SENSIBILITY_FOR_4_DIR, elapsedSeconds, DEFAULT_MINIMUM_WAIT_SINCE_LAST_STICK_TRIGGER);
		}

		public StickControl.Dir getStickDirection4(GamePadState pad, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			return getStickDirection4(pad, DEFAULT_STICK_SENSIBILITY_FOR_4_DIR, elapsedSeconds, minimumWaitSinceLastTrigger);
		}

		/// <summary>
		/// Same priority chain as the 8-way version, but with per-axis thresholds, so a diagonal
		/// must pass the sensibility on at least one axis to count.
		/// </summary>
		public StickControl.Dir getStickDirection4(GamePadState pad, float sensibility, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			StickControl.Dir dir = StickControl.Dir.NONE;
			if (mStick == StickControl.St.LEFT || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.ANY)
			{
				GamePadThumbSticks ts = pad.ThumbSticks;
				dir = getStickDirection4(ts.Left, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.RIGHT || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getStickDirection4(pad.ThumbSticks.Right, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.DPAD || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getDPadDirection4(pad.DPad);
			}

			return getDirection(dir, elapsedSeconds, minimumWaitSinceLastTrigger);
		}

		public StickControl.Dir getStickDirection2UpDown(GamePadState pad, float elapsedSeconds)
		{
			return getStickDirection2UpDown(pad, DEFAULT_STICK_SENSIBILITY_FOR_2_DIR, elapsedSeconds, DEFAULT_MINIMUM_WAIT_SINCE_LAST_STICK_TRIGGER);
		}

		public StickControl.Dir getStickDirection2UpDown(GamePadState pad, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			return getStickDirection2UpDown(pad, DEFAULT_STICK_SENSIBILITY_FOR_2_DIR, elapsedSeconds, minimumWaitSinceLastTrigger);
		}

		/// <summary>
		/// The two-direction instance overloads default to the 2-way sensibility of 0.5, while the
		/// static vector overloads without a sensibility use 0.9.
		/// </summary>
		public StickControl.Dir getStickDirection2UpDown(GamePadState pad, float sensibility, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			StickControl.Dir dir = StickControl.Dir.NONE;
			if (mStick == StickControl.St.LEFT || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.ANY)
			{
				GamePadThumbSticks ts = pad.ThumbSticks;
				dir = getStickDirection2UpDown(ts.Left, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.RIGHT || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getStickDirection2UpDown(pad.ThumbSticks.Right, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.DPAD || mStick ==StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getDPadDirection2UpDown(pad.DPad);
			}

			return getDirection(dir, elapsedSeconds, minimumWaitSinceLastTrigger);
		}

		public StickControl.Dir getStickDirection2LeftRight(GamePadState pad, float elapsedSeconds)
		{
			return getStickDirection2LeftRight(pad, DEFAULT_STICK_SENSIBILITY_FOR_2_DIR, elapsedSeconds, DEFAULT_MINIMUM_WAIT_SINCE_LAST_STICK_TRIGGER);
		}

		public StickControl.Dir getStickDirection2LeftRight(GamePadState pad, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			return getStickDirection2LeftRight(pad, DEFAULT_STICK_SENSIBILITY_FOR_2_DIR, elapsedSeconds, minimumWaitSinceLastTrigger);
		}

		public StickControl.Dir getStickDirection2LeftRight(GamePadState pad, float sensibility, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			StickControl.Dir dir = StickControl.Dir.NONE;
			if (mStick == StickControl.St.LEFT || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.ANY)
			{
				GamePadThumbSticks ts = pad.ThumbSticks;
				dir = getStickDirection2LeftRight(ts.Left, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.RIGHT || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getStickDirection2LeftRight(pad.ThumbSticks.Right, sensibility);
			}

			if (dir == StickControl.Dir.NONE)
			{
				if (mStick == StickControl.St.DPAD || mStick == StickControl.St.LEFT_OR_DPAD || mStick == StickControl.St.RIGHT_OR_DPAD || mStick == StickControl.St.ANY)
					dir = getDPadDirection2LeftRight(pad.DPad);
			}

			return getDirection(dir, elapsedSeconds, minimumWaitSinceLastTrigger);
		}

		/// <summary>
		/// Repeat gate shared by all the instance readers, driven by mDirection and
		/// mSecondsSinceTrigger.
		/// </summary>
		private Dir getDirection(StickControl.Dir direction, float elapsedSeconds, float minimumWaitSinceLastTrigger)
		{
			// While nothing is held, any new direction is reported at once and restarts the timer;
			// a NONE input here just returns NONE.
			if (mDirection == StickControl.Dir.NONE) // Initial trigger
			{
				mSecondsSinceTrigger = 0.0f;
				mDirection = direction;
				return mDirection;
			}
			else
			{
				// Once a direction is stored, even a released stick (NONE) is reported only after
				// the wait, so UNCHANGED continues until then. For example, with a 0.2 s wait at
				// 0.05 s per frame, a held direction repeats every fourth call.
				mSecondsSinceTrigger += elapsedSeconds;
				if (mSecondsSinceTrigger >= minimumWaitSinceLastTrigger)
				{
					mSecondsSinceTrigger = 0.0f;
					mDirection = direction;
					return mDirection;
				}
				else
					return StickControl.Dir.UNCHANGED;
			}
		}


		/// <summary>
		/// One control per St value is created lazily and reused, so the repeat state persists
		/// across frames and is shared by every caller of that value.
		/// </summary>
		public static StickControl getControl(StickControl.St stick)
		{
			StickControl control;
			if (!sControls.ContainsKey(stick))
			{
				control = new StickControl(stick);
				sControls.Add(stick, control);
			}
			else
				control = sControls[stick];
			return control;
		}

		public static StickControl.Dir getStickDirection8(Vector2 stick)
		{
			return getStickDirection8(stick, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR);
		}

		/// <summary>
		/// Splits each quadrant by the lines |Y| = 2|X| and |X| = 2|Y|, about 63.4° and 26.6° from
		/// the X axis. This gives the cardinals roughly 53° wedges and the diagonals roughly 37°
		/// wedges, instead of using trigonometry.
		/// </summary>
		public static StickControl.Dir getStickDirection8(Vector2 stick, float sensibility)
		{
			double length = System.Math.Sqrt((stick.X * stick.X) + (stick.Y * stick.Y));
		
			if(length <= sensibility)
			return StickControl.Dir.NONE;

			// here the 8 directions are divided by 6 very imprecises.
			// but they are precise enought.
			// the accurate calculation would be to divide by 8 angles
			// and they would have determinated the angle with the arcsinus

			// if you want to understand, dessin the unit circle and see the angle for each direction
			
			if ( stick.X >=0 && stick.Y >= 0 ) // 1 quadrant
			{
				// Example: (0.3, 0.9) has length 0.949 > 0.9, and 0.9 >= 0.6, so UP; (0.7, 0.7)
				// fails both doubled tests, so UP_RIGHT.
				if ( stick.Y >= stick.X * 2 )
					return StickControl.Dir.UP;
				else if ( stick.X >= stick.Y * 2 )
					return StickControl.Dir.RIGHT;
				else
					return StickControl.Dir.UP_RIGHT;
			}
			else if ( stick.X < 0 && stick.Y < 0 ) // 3 quadrant
			{
				// Both components are negative here, so Y <= 2X means |Y| >= 2|X|, which is the
				// mirrored form of the first-quadrant test.
				if ( stick.Y <= stick.X * 2 )
					return StickControl.Dir.DOWN;
				else if ( stick.X <= stick.Y * 2 )
					return StickControl.Dir.LEFT;
				else
					return StickControl.Dir.DOWN_LEFT;
			}
			else if ( stick.X >= 0 ) // 4 quadrant
			{
				// X >= 0 and Y < 0 here, so multiplying by -2 compares magnitudes with the correct
				// signs.
				if ( stick.Y <= stick.X * -2 )
					return StickControl.Dir.DOWN;
				else if ( stick.X >= stick.Y * -2 )
					return StickControl.Dir.RIGHT;
				else
					return StickControl.Dir.DOWN_RIGHT;
			}
			else // 2 quadrant
			{
				// X < 0 and Y >= 0 here; stick.X == 0 with Y >= 0 is handled by the first branch,
				// so the zero axes never reach this one.
				if ( stick.Y >= stick.X * -2 )
					return StickControl.Dir.UP;
				else if ( stick.X <= stick.Y * -2 )
					return StickControl.Dir.LEFT;
				else
					return StickControl.Dir.UP_LEFT;
			}
		}

		public static StickControl.Dir getStickDirection6(Vector2 stick)
		{
			return getStickDirection6(stick, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR);
		}

		/// <summary>
		/// Returns only UP, DOWN and the four diagonals: a stick more than 60° from horizontal is
		/// vertical, and anything flatter becomes the diagonal on that side, so (1, 0) gives
		/// UP_RIGHT.
		/// </summary>
		public static StickControl.Dir getStickDirection6(Vector2 stick, float sensibility)
		{
			double length = System.Math.Sqrt((stick.X * stick.X) + (stick.Y * stick.Y));

			// The length <= 0 test keeps the later division by length from running on a zero
			// vector even when sensibility is negative.
			if(length <= sensibility || length <= 0)
				return StickControl.Dir.NONE;
			
			if ( stick.X >=0 && stick.Y >= 0 ) // 1 quadrant
			{
				// Asin of |Y|/length is the angle above the horizontal; for example (0.5, 0.9) has
				// length 1.03 and asin(0.874) ≈ 1.06 rad > π/3 ≈ 1.047, so UP.
				if ( System.Math.Asin(stick.Y / length) > System.Math.PI / 3)
					return StickControl.Dir.UP;
				else
					return StickControl.Dir.UP_RIGHT;
			}
			else if ( stick.X < 0 && stick.Y < 0 ) // 3 quadrant
			{
				if ( System.Math.Asin(-stick.Y / length) > System.Math.PI / 3)
					return StickControl.Dir.DOWN;
				else
					return StickControl.Dir.DOWN_LEFT;
			}
			else if ( stick.X >= 0 ) // 4 quadrant
			{
				if ( System.Math.Asin(-stick.Y / length) > System.Math.PI / 3)
					return StickControl.Dir.DOWN;
				else
					return StickControl.Dir.DOWN_RIGHT;
			}
			else // 2 quadrant
			{
				if ( System.Math.Asin(stick.Y / length) > System.Math.PI / 3)
					return StickControl.Dir.UP;
				else
					return StickControl.Dir.UP_LEFT;
			}
		}

		public static StickControl.Dir getStickDirection4(Vector2 stick)
		{
			return getStickDirection4(stick, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR);
		}

		/// <summary>
		/// Returns only cardinals: each axis is thresholded on its own, and when both pass, the
		/// larger magnitude wins.
		/// </summary>
		public static StickControl.Dir getStickDirection4(Vector2 stick, float sensibility)
		{
			// Because the threshold is per axis, (0.6, 0.6) with sensibility 0.7 gives NONE even
			// though its length is about 0.85.
			StickControl.Dir yDir = (stick.Y > sensibility ? StickControl.Dir.UP : (stick.Y < -sensibility ? StickControl.Dir.DOWN : StickControl.Dir.NONE));
			StickControl.Dir xDir = (stick.X > sensibility ? StickControl.Dir.RIGHT : (stick.X < -sensibility ? StickControl.Dir.LEFT : StickControl.Dir.NONE));

			if (yDir != StickControl.Dir.NONE && xDir != StickControl.Dir.NONE)
			{
				// Example with 0.7: (0.8, -0.75) gives xDir RIGHT and yDir DOWN, and since 0.8 >
				// 0.75 the result is RIGHT; equal magnitudes favor the vertical axis.
				if (System.Math.Abs(stick.X) > System.Math.Abs(stick.Y))
					return xDir;
				else
					return yDir;
			}
			else if (yDir != StickControl.Dir.NONE)
				return yDir;
			else
				return xDir;
		}

		public static StickControl.Dir getStickDirection2UpDown(Vector2 stick)
		{
			return getStickDirection2UpDown(stick, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR);
		}

		/// <summary>
		/// Reports UP or DOWN only while X stays inside the dead zone; for example, with 0.5, (0.3,
		/// 0.8) gives UP but (0.6, 0.8) gives NONE.
		/// </summary>
		public static StickControl.Dir getStickDirection2UpDown(Vector2 stick, float sensibility)
		{
			StickControl.Dir yDir = (stick.Y > sensibility ? StickControl.Dir.UP : (stick.Y < -sensibility ? StickControl.Dir.DOWN : StickControl.Dir.NONE));
			StickControl.Dir xDir = (stick.X > sensibility ? StickControl.Dir.RIGHT : (stick.X < -sensibility ? StickControl.Dir.LEFT : StickControl.Dir.NONE));

			if (yDir != StickControl.Dir.NONE && xDir == StickControl.Dir.NONE)
			{
				return yDir;
			}
			else
				return StickControl.Dir.NONE;
		}

		public static StickControl.Dir getStickDirection2LeftRight(Vector2 stick)
		{
			return getStickDirection2LeftRight(stick, DEFAULT_STICK_SENSIBILITY_FOR_8_DIR);
		}

		/// <summary>
		/// Mirror of the up/down rule: a horizontal direction counts only while Y stays inside the
		/// dead zone.
		/// </summary>
		public static StickControl.Dir getStickDirection2LeftRight(Vector2 stick, float sensibility)
		{
			StickControl.Dir yDir = (stick.Y > sensibility ? StickControl.Dir.UP : (stick.Y < -sensibility ? StickControl.Dir.DOWN : StickControl.Dir.NONE));
			StickControl.Dir xDir = (stick.X > sensibility ? StickControl.Dir.RIGHT : (stick.X < -sensibility ? StickControl.Dir.LEFT : StickControl.Dir.NONE));

			if (xDir != StickControl.Dir.NONE && yDir == StickControl.Dir.NONE)
				return xDir;
			else
				return StickControl.Dir.NONE;
		}

		/// <summary>
		/// Diagonal button pairs are checked first; any other state falls back to the 4-way rules.
		/// </summary>
		public static StickControl.Dir getDPadDirection8(GamePadDPad dPad)
		{
			if (dPad.Up == ButtonState.Pressed && dPad.Right == ButtonState.Pressed)
				return StickControl.Dir.UP_RIGHT;
			else if (dPad.Down == ButtonState.Pressed && dPad.Right == ButtonState.Pressed)
				return StickControl.Dir.DOWN_RIGHT;
			else if (dPad.Up == ButtonState.Pressed && dPad.Left == ButtonState.Pressed)
				return StickControl.Dir.UP_LEFT;
			else if (dPad.Down == ButtonState.Pressed && dPad.Left == ButtonState.Pressed)
				return StickControl.Dir.DOWN_LEFT;
			else
				return getDPadDirection4(dPad);
		}

		/// <summary>
		/// Falls back to the up/down rules, so a lone left or right press yields NONE, matching the
		/// stick 6-way set that has no pure horizontals.
		/// </summary>
		public static StickControl.Dir getDPadDirection6(GamePadDPad dPad)
		{
			if (dPad.Up == ButtonState.Pressed && dPad.Right == ButtonState.Pressed)
				return StickControl.Dir.UP_RIGHT;
			else if (dPad.Down == ButtonState.Pressed && dPad.Right == ButtonState.Pressed)
				return StickControl.Dir.DOWN_RIGHT;
			else if (dPad.Up == ButtonState.Pressed && dPad.Left == ButtonState.Pressed)
				return StickControl.Dir.UP_LEFT;
			else if (dPad.Down == ButtonState.Pressed && dPad.Left == ButtonState.Pressed)
				return StickControl.Dir.DOWN_LEFT;
			else
				return getDPadDirection2UpDown(dPad);
		}
		
		/// <summary>
		/// A cardinal counts only when both perpendicular buttons are released; an opposite button
		/// does not block it, so up plus down with no horizontal press yields UP.
		/// </summary>
		public static StickControl.Dir getDPadDirection4(GamePadDPad dPad)
		{
			if (dPad.Up == ButtonState.Pressed && dPad.Right == ButtonState.Released && dPad.Left == ButtonState.Released)
				return StickControl.Dir.UP;
			else if (dPad.Down == ButtonState.Pressed && dPad.Right == ButtonState.Released && dPad.Left == ButtonState.Released)
				return StickControl.Dir.DOWN;
			else if (dPad.Left == ButtonState.Pressed && dPad.Up == ButtonState.Released && dPad.Down == ButtonState.Released)
				return StickControl.Dir.LEFT;
			else if (dPad.Right == ButtonState.Pressed && dPad.Up == ButtonState.Released && dPad.Down == ButtonState.Released)
				return StickControl.Dir.RIGHT;
			else
				return StickControl.Dir.NONE;
		}

		/// <summary>
		/// Left or right being pressed cancels a vertical press here instead of forming a diagonal.
		/// </summary>
		public static StickControl.Dir getDPadDirection2UpDown(GamePadDPad dPad)
		{
			if (dPad.Up == ButtonState.Pressed && dPad.Right == ButtonState.Released && dPad.Left == ButtonState.Released)
				return StickControl.Dir.UP;
			else if (dPad.Down == ButtonState.Pressed && dPad.Right == ButtonState.Released && dPad.Left == ButtonState.Released)
				return StickControl.Dir.DOWN;
			else
				return StickControl.Dir.NONE;
		}

		public static StickControl.Dir getDPadDirection2LeftRight(GamePadDPad dPad)
		{
			if (dPad.Left == ButtonState.Pressed && dPad.Up == ButtonState.Released && dPad.Down == ButtonState.Released)
				return StickControl.Dir.LEFT;
			else if (dPad.Right == ButtonState.Pressed && dPad.Up == ButtonState.Released && dPad.Down == ButtonState.Released)
				return StickControl.Dir.RIGHT;
			else
				return StickControl.Dir.NONE;
		}

		/// <summary>
		/// Converts the 8-way D-pad reading into a vector with the stick's axis orientation, with
		/// positive Y as up, so D-pad input can feed code written for analog sticks.
		/// </summary>
		public static Vector2 getDPadDirection8AsStick(GamePadDPad dPad)
		{
			switch (getDPadDirection8(dPad))
			{
				case Dir.UP:
					return Vector2.UnitY;
				case Dir.UP_RIGHT:
					// Diagonals are normalized to about (0.7071, 0.7071) so that every direction
					// has length 1, like the cardinal unit vectors.
					Vector2 vect = new Vector2(1, 1);
					vect.Normalize();
					return vect;
				case Dir.RIGHT:
					return Vector2.UnitX;
				case Dir.DOWN_RIGHT:
					vect = new Vector2(1, -1);
					vect.Normalize();
					return vect;
				case Dir.DOWN:
					return -Vector2.UnitY;
				case Dir.DOWN_LEFT:
					vect = new Vector2(-1, -1);
					vect.Normalize();
					return vect;
				case Dir.LEFT:
					return -Vector2.UnitX;
				case Dir.UP_LEFT:
					vect = new Vector2(-1, 1);
					vect.Normalize();
					return vect;
				default:
					return Vector2.Zero;
			}
		}

		/// <summary>
		/// Bit test, so both UP and UP_LEFT or UP_RIGHT count as up.
		/// </summary>
		public static bool isUp(StickControl.Dir dir)
		{
			return (dir & StickControl.Dir.UP) > 0;
		}

		public static bool isDown(StickControl.Dir dir)
		{
			return (dir & StickControl.Dir.DOWN) > 0;
		}

		public static bool isLeft(StickControl.Dir dir)
		{
			return (dir & StickControl.Dir.LEFT) > 0;
		}

		public static bool isRight(StickControl.Dir dir)
		{
			return (dir & StickControl.Dir.RIGHT) > 0;
		}

		private StickControl(StickControl.St stick)
		{
			mStick = stick;
		}

		/// <summary>
		/// Cache that backs getControl, keyed by input source.
		/// </summary>
		private static Dictionary<StickControl.St, StickControl> sControls = new Dictionary<StickControl.St, StickControl>();

		private StickControl.St mStick;
		/// <summary>
		/// Starts as NONE through default initialization, so the first non-NONE reading is reported
		/// immediately by getDirection.
		/// </summary>
		private StickControl.Dir mDirection;
	}
}
