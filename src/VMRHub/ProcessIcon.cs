using System;
using System.Windows.Forms;

namespace VMRHub
{
    /// <summary>
    /// The tray icon that lives while the program runs, with the menu of ContextMenus.
    /// </summary>
    class ProcessIcon : IDisposable
    {
        NotifyIcon ni;

        public ProcessIcon()
        {
            ni = new NotifyIcon();
        }

        public void Display()
        {
            ni.Icon = Properties.Resources.icon;
            ni.Text = Application.ProductName;
            ni.ContextMenuStrip = new ContextMenus().Create();
            ni.Visible = true;
        }

        public void Dispose()
        {
            // Disposing takes the icon out of the tray.
            ni.Dispose();
        }
    }
}
