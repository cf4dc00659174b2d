// Stand-in for real Xbox controllers, for machines without them: starts AlphaMorph with two virtual
// controllers (player one and player two) and drives them from the keyboard, one key per button.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AlphaMorph;

namespace VirtualControllers
{
    public static class Program
    {
        // The game itself reads Up, Down, Left, Right, Space, Enter, Escape (menus) and Enter, RightAlt, D1-D4
        // (keyboard ship controls); none of those appear here.
        public static readonly (Buttons Button, Keys One, Keys Two)[] KeyMap =
        {
            (Buttons.Start,                Keys.Tab,       Keys.Multiply),
            (Buttons.Back,                 Keys.LeftShift, Keys.Divide),
            (Buttons.A,                    Keys.Z,         Keys.NumPad1),
            (Buttons.B,                    Keys.X,         Keys.NumPad3),
            (Buttons.X,                    Keys.C,         Keys.NumPad7),
            (Buttons.Y,                    Keys.V,         Keys.NumPad9),
            (Buttons.DPadUp,               Keys.T,         Keys.P),
            (Buttons.DPadDown,             Keys.G,         Keys.OemQuestion),
            (Buttons.DPadLeft,             Keys.F,         Keys.OemSemicolon),
            (Buttons.DPadRight,            Keys.H,         Keys.OemQuotes),
            (Buttons.LeftThumbstickUp,     Keys.W,         Keys.NumPad8),
            (Buttons.LeftThumbstickDown,   Keys.S,         Keys.NumPad5),
            (Buttons.LeftThumbstickLeft,   Keys.A,         Keys.NumPad4),
            (Buttons.LeftThumbstickRight,  Keys.D,         Keys.NumPad6),
            (Buttons.RightThumbstickUp,    Keys.I,         Keys.Home),
            (Buttons.RightThumbstickDown,  Keys.K,         Keys.End),
            (Buttons.RightThumbstickLeft,  Keys.J,         Keys.Delete),
            (Buttons.RightThumbstickRight, Keys.L,         Keys.PageDown),
            (Buttons.LeftStick,            Keys.N,         Keys.NumPad0),
            (Buttons.RightStick,           Keys.M,         Keys.Decimal),
            (Buttons.LeftTrigger,          Keys.R,         Keys.Subtract),
            (Buttons.RightTrigger,         Keys.U,         Keys.Add),
            (Buttons.LeftShoulder,         Keys.Q,         Keys.Insert),
            (Buttons.RightShoulder,        Keys.E,         Keys.PageUp),
        };

        public static void Main(string[] args)
        {
            // The game opens xml/... relative to the working directory and Content/ under the base directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (AlphaMorphGame game = new AlphaMorphGame())
            {
                // Attached in this order before the first frame, they become PlayerIndex.One and PlayerIndex.Two.
                VirtualGamePad one = new VirtualGamePad(), two = new VirtualGamePad();
                game.Components.Add(new KeyboardPads(game, one, two));
                Console.WriteLine("Virtual controllers (keyboard -> pad button):");
                Console.WriteLine($"  {"button",-22}{"player one",-14}player two");
                foreach (var m in KeyMap) Console.WriteLine($"  {m.Button,-22}{m.One,-14}{m.Two}");
                game.Run();
                one.Dispose();
                two.Dispose();
            }
        }
    }

    /// <summary>Each frame, before every other component, sets each virtual pad's buttons from the keys held.</summary>
    public sealed class KeyboardPads : GameComponent
    {
        readonly VirtualGamePad one, two;

        public KeyboardPads(Game game, VirtualGamePad one, VirtualGamePad two) : base(game)
        {
            this.one = one;
            this.two = two;
            UpdateOrder = int.MinValue;
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            Buttons forOne = 0, forTwo = 0;
            foreach (var m in Program.KeyMap)
            {
                if (keys.IsKeyDown(m.One)) forOne |= m.Button;
                if (keys.IsKeyDown(m.Two)) forTwo |= m.Button;
            }
            if (forOne != one.Held) one.SetButtons(forOne);
            if (forTwo != two.Held) two.SetButtons(forTwo);
        }
    }
}
