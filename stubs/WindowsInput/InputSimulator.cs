// Stand-in for InputSimulator of the WindowsInput library: keyboard input is a device that this
// machine cannot drive from Mono, so a key press is only written to standard output.
using System;
using WindowsInput.Native;

namespace WindowsInput
{
    public class InputSimulator
    {
        public KeyboardSimulator Keyboard { get; } = new KeyboardSimulator();
    }

    public class KeyboardSimulator
    {
        public void KeyPress(VirtualKeyCode keyCode)
        {
            Console.WriteLine("KeyPress " + keyCode);
        }
    }
}
