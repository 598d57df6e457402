// GradientBar (Pridevex.Framework.UI.Controls), missing from 002: the thin bar above the node view's
// info tree. It paints a two-colour gradient that scrolls by Speed pixels a tick, in the ScrollWAY direction.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Pridevex.Framework.UI.Controls
{
    public class GradientBar : Control
    {
        public enum SCROLLGRADIENTALIGN
        {
            MIDLEFT,
            MIDRIGHT
        }

        private readonly Timer timer = new Timer();
        private int offset;

        public GradientBar()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                // TileFlipX repeats the pattern every 2 × Width pixels, so wrapping there keeps it
                // seamless, and Max guards the modulo when Width is 0. With Width 100 and Speed 3
                // moving right, 198 becomes 201 % 200 = 1.
                offset = (offset + (ScrollWAY == SCROLLGRADIENTALIGN.MIDLEFT ? -Speed : Speed)) % Math.Max(1, Width * 2);
                Invalidate();
            };
        }

        public Color GradientColor1 { get; set; } = SystemColors.Control;

        public Color GradientColor2 { get; set; } = SystemColors.ActiveCaption;

        public SCROLLGRADIENTALIGN ScrollWAY { get; set; }

        private int speed;

        public int Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                // A zero or negative Speed stops the timer, so with the default of 0 the bar never
                // scrolls.
                timer.Enabled = value > 0;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // LinearGradientBrush rejects an empty rectangle, so a zero-size control skips
            // painting.
            if (Width <= 0 || Height <= 0)
                return;
            using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(offset, 0, Width, Height), GradientColor1, GradientColor2, LinearGradientMode.Horizontal))
            {
                brush.WrapMode = WrapMode.TileFlipX;
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
