// Stand-in for a real Xbox controller, for machines without one: attaches a virtual game controller
// through SDL2 (the libSDL2 bundled with MonoGame), which MonoGame's GamePad then reports like a real pad.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace VirtualControllers
{
    /// <summary>
    /// One virtual Xbox-style controller. Create it after the Game is constructed (SDL is initialised by then).
    /// Pads attached before the game's first frame (Run or RunOneFrame) become PlayerIndex.One, Two, ... in the
    /// order they were created. Changes take effect at once: the next GamePad.GetState sees them.
    /// </summary>
    public sealed class VirtualGamePad : IDisposable
    {
        const string SDL_LIBRARY = "libSDL2-2.0.so.0";
        [DllImport(SDL_LIBRARY)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL_LIBRARY)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(SDL_LIBRARY)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL_LIBRARY)] static extern void SDL_JoystickClose(IntPtr joystick);
        [DllImport(SDL_LIBRARY)] static extern int SDL_JoystickInstanceID(IntPtr joystick);
        [DllImport(SDL_LIBRARY)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(SDL_LIBRARY)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL_LIBRARY)] static extern void SDL_JoystickUpdate();
        [DllImport(SDL_LIBRARY)] static extern int SDL_NumJoysticks();
        [DllImport(SDL_LIBRARY)] static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);
        [DllImport(SDL_LIBRARY)] static extern IntPtr SDL_JoystickFromInstanceID(int instanceId);
        [DllImport(SDL_LIBRARY)] static extern IntPtr SDL_GetError();

        // Buttons in SDL_GameControllerButton order (A=0 ... DPAD_RIGHT=14).
        static readonly Buttons[] SdlButtons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight,
        };
        const int LEFT_X = 0, LEFT_Y = 1, RIGHT_X = 2, RIGHT_Y = 3, TRIGGER_LEFT = 4, TRIGGER_RIGHT = 5;

        IntPtr joystick;
        int instanceId;
        Buttons held;
        Vector2 leftStick, rightStick;
        float leftTrigger, rightTrigger;

        /// <summary>Attaches a new virtual controller (all buttons up, sticks centred, triggers released).</summary>
        public VirtualGamePad()
        {
            int index = SDL_JoystickAttachVirtual(1 /* SDL_JOYSTICK_TYPE_GAMECONTROLLER */, 6, 15, 0);
            if (index < 0 || (joystick = SDL_JoystickOpen(index)) == IntPtr.Zero)
                throw new InvalidOperationException("SDL could not attach a virtual controller (construct the Game first): "
                                                    + Marshal.PtrToStringUTF8(SDL_GetError()));
            instanceId = SDL_JoystickInstanceID(joystick);
            Push();
        }

        /// <summary>False once disposed, or once SDL has shut down (disposing the Game detaches every virtual pad).</summary>
        public bool IsAttached => joystick != IntPtr.Zero && SDL_JoystickFromInstanceID(instanceId) == joystick;

        /// <summary>Buttons currently held down (including triggers and thumbstick directions pressed as buttons).</summary>
        public Buttons Held => held;

        /// <summary>Presses the given buttons (flags may be combined). Triggers go to full, thumbstick directions
        /// push that stick fully that way.</summary>
        public void Press(Buttons buttons) => SetButtons(held | buttons);

        /// <summary>Releases the given buttons (flags may be combined).</summary>
        public void Release(Buttons buttons) => SetButtons(held & ~buttons);

        /// <summary>Releases every button, centres both sticks and releases both triggers.</summary>
        public void ReleaseAll() { held = 0; leftStick = rightStick = Vector2.Zero; leftTrigger = rightTrigger = 0; Push(); }

        /// <summary>Makes exactly <paramref name="buttons"/> held; stick and trigger components that a changed
        /// direction or trigger flag touches follow the flags, the rest keep their analog values.</summary>
        public void SetButtons(Buttons buttons)
        {
            Buttons changed = held ^ buttons;
            held = buttons;
            if ((changed & (Buttons.LeftThumbstickLeft | Buttons.LeftThumbstickRight)) != 0)
                leftStick.X = Dir(Buttons.LeftThumbstickRight) - Dir(Buttons.LeftThumbstickLeft);
            if ((changed & (Buttons.LeftThumbstickUp | Buttons.LeftThumbstickDown)) != 0)
                leftStick.Y = Dir(Buttons.LeftThumbstickUp) - Dir(Buttons.LeftThumbstickDown);
            if ((changed & (Buttons.RightThumbstickLeft | Buttons.RightThumbstickRight)) != 0)
                rightStick.X = Dir(Buttons.RightThumbstickRight) - Dir(Buttons.RightThumbstickLeft);
            if ((changed & (Buttons.RightThumbstickUp | Buttons.RightThumbstickDown)) != 0)
                rightStick.Y = Dir(Buttons.RightThumbstickUp) - Dir(Buttons.RightThumbstickDown);
            if ((changed & Buttons.LeftTrigger) != 0) leftTrigger = Dir(Buttons.LeftTrigger);
            if ((changed & Buttons.RightTrigger) != 0) rightTrigger = Dir(Buttons.RightTrigger);
            Push();
        }

        /// <summary>Left stick position, XNA convention: X right-positive, Y up-positive, each -1..1.</summary>
        public Vector2 LeftStick { get => leftStick; set { leftStick = value; Push(); } }

        /// <summary>Right stick position, XNA convention: X right-positive, Y up-positive, each -1..1.</summary>
        public Vector2 RightStick { get => rightStick; set { rightStick = value; Push(); } }

        /// <summary>Left trigger, 0 (released) .. 1 (fully pulled).</summary>
        public float LeftTrigger { get => leftTrigger; set { leftTrigger = value; Push(); } }

        /// <summary>Right trigger, 0 (released) .. 1 (fully pulled).</summary>
        public float RightTrigger { get => rightTrigger; set { rightTrigger = value; Push(); } }

        float Dir(Buttons b) => (held & b) != 0 ? 1f : 0f;

        static short Axis(float v) => (short)Math.Clamp(MathF.Round(v * (v < 0 ? 32768f : 32767f)), -32768f, 32767f);

        // The virtual joystick's trigger axes are full-range: SDL's controller mapping turns -32768..32767 into 0..1.
        static short Trigger(float v) => (short)Math.Round(-32768f + Math.Clamp(v, 0f, 1f) * 65535f);

        // Writes the whole state to SDL and lets SDL take it in now (SDL_JoystickUpdate), so it does not wait
        // for the game loop's event pump (Game.RunOneFrame does not pump SDL events).
        void Push()
        {
            if (!IsAttached) throw new ObjectDisposedException(nameof(VirtualGamePad), "The virtual pad was disposed, or its Game was.");
            for (int i = 0; i < SdlButtons.Length; i++)
                SDL_JoystickSetVirtualButton(joystick, i, (byte)((held & SdlButtons[i]) != 0 ? 1 : 0));
            SDL_JoystickSetVirtualAxis(joystick, LEFT_X, Axis(leftStick.X));
            SDL_JoystickSetVirtualAxis(joystick, LEFT_Y, Axis(-leftStick.Y)); // SDL's Y is down-positive
            SDL_JoystickSetVirtualAxis(joystick, RIGHT_X, Axis(rightStick.X));
            SDL_JoystickSetVirtualAxis(joystick, RIGHT_Y, Axis(-rightStick.Y));
            SDL_JoystickSetVirtualAxis(joystick, TRIGGER_LEFT, Trigger(leftTrigger));
            SDL_JoystickSetVirtualAxis(joystick, TRIGGER_RIGHT, Trigger(rightTrigger));
            SDL_JoystickUpdate();
        }

        /// <summary>Detaches the virtual controller (MonoGame reports it disconnected once it pumps SDL events).</summary>
        public void Dispose()
        {
            if (IsAttached) SDL_JoystickClose(joystick); else instanceId = -1;
            joystick = IntPtr.Zero;
            for (int i = 0; i < SDL_NumJoysticks(); i++)
                if (SDL_JoystickGetDeviceInstanceID(i) == instanceId) { SDL_JoystickDetachVirtual(i); break; }
        }
    }
}
