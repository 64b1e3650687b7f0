using System;
using System.Linq;
using System.Web;
using WindowsInput;
using WindowsInput.Native;

namespace VMRHub.PCControls
{
    class SystemControlsHelper
    {
        private readonly InputSimulator inputSimulator = new InputSimulator();

        /// <summary>
        /// Presses the key named by the "key" query value, a VirtualKeyCode member with case ignored,
        /// as in /keypress?key=volume_up.
        /// </summary>
        public string Execute(Uri url)
        {
            if (url == null)
            {
                return "Error";
            }

            var key = HttpUtility.ParseQueryString(url.Query).Get("key");
            var keyName = Enum.GetNames(typeof(VirtualKeyCode)).FirstOrDefault(name => name.Equals(key, StringComparison.OrdinalIgnoreCase));
            if (keyName == null)
            {
                return "Error";
            }

            inputSimulator.Keyboard.KeyPress((VirtualKeyCode)Enum.Parse(typeof(VirtualKeyCode), keyName));
            return "Success";
        }
    }
}
