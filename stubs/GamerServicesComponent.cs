// Stand-in for the console's GamerServicesComponent and its Xbox 360 controller. The component
// pumps the Guide stand-in once a frame and attaches an SDL virtual game controller (through the
// SDL library MonoGame loads), which it feeds from the keyboard each frame, so MonoGame's own
// GamePad sees a connected pad on PlayerIndex.One:
// arrows = left stick, Enter = A, Escape = B, X = X, Y = Y, Space = Start, Backspace = Back,
// Q = LB, E = RB. Tests press its buttons and move its stick through VirtualController.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game)
        {
            VirtualController.attach();
            // XNA 3.1's PreferMultiSampling fell back to what the adapter offers; MonoGame asks for
            // 32 samples before any device exists, which fails where the display has no such visual.
            GraphicsDeviceManager graphics = game.Services.GetService(typeof(IGraphicsDeviceManager)) as GraphicsDeviceManager;
            if (graphics != null)
                graphics.PreparingDeviceSettings += delegate(object sender, PreparingDeviceSettingsEventArgs e)
                {
                    e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 0;
                };
        }

        public override void Update(GameTime gameTime)
        {
            Guide.update();
            VirtualController.feed(Game.IsActive ? Keyboard.GetState() : default(KeyboardState));
            base.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            VirtualController.detach();
            base.Dispose(disposing);
        }
    }

    /// <summary>The SDL virtual game controller that stands in for the Xbox 360 pad.</summary>
    public static unsafe class VirtualController
    {
        // SDL_GameControllerButton and SDL_GameControllerAxis order.
        private static readonly Buttons[] ButtonOrder =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };
        private const int AxisCount = 6, LeftX = 0, LeftY = 1;
        private const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;

        private static IntPtr sJoystick;
        private static Buttons sTestButtons;
        private static Vector2 sTestStick;

        /// <summary>Buttons a test holds down, besides the keyboard's.</summary>
        public static void press(Buttons buttons) { sTestButtons |= buttons; }
        public static void release(Buttons buttons) { sTestButtons &= ~buttons; }
        public static void releaseAll() { sTestButtons = 0; sTestStick = Vector2.Zero; }

        /// <summary>The left stick a test holds, X right and Y up, each -1..1.</summary>
        public static Vector2 LeftStick { get { return sTestStick; } set { sTestStick = value; } }

        private static readonly System.Collections.Generic.Dictionary<string, IntPtr> sFunctions = new System.Collections.Generic.Dictionary<string, IntPtr>();

        private static IntPtr function(string name)
        {
            if (sFunctions.TryGetValue(name, out IntPtr found))
                return found;
            Type sdl = typeof(Game).Assembly.GetType("Sdl");
            IntPtr library = (IntPtr)sdl.GetField("NativeLibrary", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            return sFunctions[name] = NativeLibrary.GetExport(library, name);
        }

        /// <summary>Plugs the pad in (done when the game starts); a test may unplug it with detach.</summary>
        public static void attach()
        {
            if (sJoystick != IntPtr.Zero)
                return;
            var attachVirtual = (delegate* unmanaged[Cdecl]<int, int, int, int, int>)function("SDL_JoystickAttachVirtual");
            var open = (delegate* unmanaged[Cdecl]<int, IntPtr>)function("SDL_JoystickOpen");
            int index = attachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, AxisCount, ButtonOrder.Length, 0);
            if (index >= 0)
                sJoystick = open(index);
        }

        public static void detach()
        {
            if (sJoystick == IntPtr.Zero)
                return;
            var instanceId = (delegate* unmanaged[Cdecl]<IntPtr, int>)function("SDL_JoystickInstanceID");
            var numJoysticks = (delegate* unmanaged[Cdecl]<int>)function("SDL_NumJoysticks");
            var deviceInstanceId = (delegate* unmanaged[Cdecl]<int, int>)function("SDL_JoystickGetDeviceInstanceID");
            var detachVirtual = (delegate* unmanaged[Cdecl]<int, int>)function("SDL_JoystickDetachVirtual");
            var close = (delegate* unmanaged[Cdecl]<IntPtr, void>)function("SDL_JoystickClose");
            int id = instanceId(sJoystick);
            close(sJoystick);
            sJoystick = IntPtr.Zero;
            for (int i = numJoysticks() - 1; i >= 0; i--)
                if (deviceInstanceId(i) == id)
                    detachVirtual(i);
        }

        /// <summary>Sets the pad from the keyboard and what a test holds, and lets SDL take the new state at once.</summary>
        internal static void feed(KeyboardState keys)
        {
            if (sJoystick == IntPtr.Zero)
                return;
            Buttons held = sTestButtons;
            if (keys.IsKeyDown(Keys.Enter)) held |= Buttons.A;
            if (keys.IsKeyDown(Keys.Escape)) held |= Buttons.B;
            if (keys.IsKeyDown(Keys.X)) held |= Buttons.X;
            if (keys.IsKeyDown(Keys.Y)) held |= Buttons.Y;
            if (keys.IsKeyDown(Keys.Space)) held |= Buttons.Start;
            if (keys.IsKeyDown(Keys.Back)) held |= Buttons.Back;
            if (keys.IsKeyDown(Keys.Q)) held |= Buttons.LeftShoulder;
            if (keys.IsKeyDown(Keys.E)) held |= Buttons.RightShoulder;
            Vector2 stick = sTestStick;
            if (keys.IsKeyDown(Keys.Left)) stick.X = -1;
            if (keys.IsKeyDown(Keys.Right)) stick.X = 1;
            if (keys.IsKeyDown(Keys.Up)) stick.Y = 1;
            if (keys.IsKeyDown(Keys.Down)) stick.Y = -1;

            var setButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)function("SDL_JoystickSetVirtualButton");
            var setAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)function("SDL_JoystickSetVirtualAxis");
            var update = (delegate* unmanaged[Cdecl]<void>)function("SDL_JoystickUpdate");
            for (int i = 0; i < ButtonOrder.Length; i++)
                setButton(sJoystick, i, (byte)((held & ButtonOrder[i]) != 0 ? 1 : 0));
            // SDL's Y axis points down; MonoGame turns it back up.
            setAxis(sJoystick, LeftX, (short)MathHelper.Clamp(stick.X * 32767f, -32768f, 32767f));
            setAxis(sJoystick, LeftY, (short)MathHelper.Clamp(-stick.Y * 32767f, -32768f, 32767f));
            update();
        }
    }
}
