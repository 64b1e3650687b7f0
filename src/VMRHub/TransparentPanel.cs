/*
 * Panel that paints no background of its own, so whatever lies beneath it shows through.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VMRHub
{
    internal class TransparentPanel : Panel
    {
        public TransparentPanel()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.ExStyle |= 0x20; // WS_EX_TRANSPARENT
                return cp;
            }
        }

        /// <summary>
        /// Left empty so that no background fill runs and covers the controls behind the panel.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

    }
}
