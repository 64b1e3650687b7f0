/*
 * Draws a ring-shaped progress indicator as a Windows Forms control. A background arc spans
 * SweepAngle degrees from StartAngle, and a second arc on top covers the fraction Value/Maximum of
 * that span. The StartAngle, Value and Maximum setters normalize their input and then call
 * Invalidate so the control repaints.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VMRHub
{
    class CircularProgressBar : Control
    {
        int _value = 0;
        int _maximum = 100;
        int _startAngle = -90; // 0 degrees = 3 o'clock, -90 = standard circular start
        public int StartAngle
        {
            get => _startAngle;
            set
            {
                // The C# remainder keeps the sign of its input, so -450 becomes -90 and 450
                // becomes 90.
                _startAngle = value % 360; // wrap to a single turn
                Invalidate();
            }
        }

        /// <summary>
        /// SweepAngle, Thickness and the colors do not call Invalidate, so a change to them appears
        /// only at the next repaint.
        /// </summary>
        public int SweepAngle { get; set; } = 270; // 270 = 3/4 circle

        public Color ProgressColor { get; set; } = Color.DodgerBlue;
        public Color BackgroundCircleColor { get; set; } = Color.LightGray;
        public int Thickness { get; set; } = 10;

        public int Value
        {
            get => _value;
            set
            {
                // Clamped to the range from 0 to the Maximum in effect at the moment of
                // assignment.
                _value = Math.Min(Math.Max(0, value), Maximum);
                Invalidate();
            }
        }

        public int Maximum
        {
            get => _maximum;
            set
            {
                // Kept at 1 or more, so the division by Maximum in OnPaint can never divide by
                // zero.
                _maximum = Math.Max(1, value);
                Invalidate();
            }
        }

        public CircularProgressBar()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
            Size = new Size(100, 100);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The rectangle is inset by half the pen width so the stroke, which is centred on the
            // arc, stays inside the control. Example: a 100x100 control with thickness 10 gives
            // the rectangle (5,5,90,90).
            int diameter = Math.Min(ClientSize.Width, ClientSize.Height) - Thickness;
            Rectangle rect = new Rectangle(Thickness / 2, Thickness / 2, diameter, diameter);

            // Background circle
            using (Pen backgroundPen = new Pen(BackgroundCircleColor, Thickness))
            {
                g.DrawArc(backgroundPen, rect, StartAngle, SweepAngle);
            }

            // Progress arc
            float sweepAngle = (float)SweepAngle * Value / Maximum;
            // The float cast comes before the division, so no integer truncation happens. Example:
            // SweepAngle 270, Value 50 and Maximum 100 give a 135-degree arc.
            using (Pen progressPen = new Pen(ProgressColor, Thickness))
            {
                g.DrawArc(progressPen, rect, StartAngle, sweepAngle);
            }
        }
    }
}
