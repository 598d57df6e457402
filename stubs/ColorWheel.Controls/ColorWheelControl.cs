// Stand-in for the colour wheel library's control (ColorWheel.Controls): draws a hue/saturation
// wheel and, on a click, sets the first colour of its Palette to the colour under the pointer and
// reports it through ColorSelected (index of the colour changed) and ColorsUpdated.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ColorWheel.Core;

namespace ColorWheel.Controls
{
    public class EventArg<T> : EventArgs
    {
        public EventArg(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    public enum WheelPaintMethod
    {
        /// <summary>
        /// The wheel at full brightness.
        /// </summary>
        Original
    }

    public class ColorWheelControl : FrameworkElement
    {
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette", typeof(Palette), typeof(ColorWheelControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public event EventHandler<EventArg<int>> ColorSelected;
        public event EventHandler ColorsUpdated;

        private WheelPaintMethod paintMethod = WheelPaintMethod.Original;

        public ColorWheelControl()
        {
            Palette = Palette.Create(new RGBColorWheel(), Colors.White, PaletteSchemaType.Square, 1, 0, 1, 0, 1);
            Width = 150;
            Height = 150;
        }

        public Palette Palette
        {
            get { return (Palette)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        public WheelPaintMethod PaintMethod
        {
            get { return paintMethod; }
            set { paintMethod = value; InvalidateVisual(); }
        }

        private double radius { get { return Math.Min(ActualWidth, ActualHeight) / 2; } }

        protected override void OnRender(DrawingContext dc)
        {
            double r = radius;
            if (r <= 0)
                return;
            Point centre = new Point(ActualWidth / 2, ActualHeight / 2);
            RGBColorWheel wheel = Palette != null ? Palette.Wheel : new RGBColorWheel();
            const int segments = 72;
            for (int i = 0; i < segments; i++)
            {
                double a0 = i * 2 * Math.PI / segments, a1 = (i + 1) * 2 * Math.PI / segments;
                double cr, cg, cb;
                wheel.getRgb(i * 360.0 / segments, 1, 1, out cr, out cg, out cb);
                Color hue = Color.FromRgb((byte)(cr * 255), (byte)(cg * 255), (byte)(cb * 255));
                StreamGeometry g = new StreamGeometry();
                using (StreamGeometryContext ctx = g.Open())
                {
                    ctx.BeginFigure(centre, true, true);
                    ctx.LineTo(new Point(centre.X + r * Math.Cos(a0), centre.Y - r * Math.Sin(a0)), false, false);
                    ctx.LineTo(new Point(centre.X + r * Math.Cos(a1), centre.Y - r * Math.Sin(a1)), false, false);
                }
                dc.PushClip(g);
                dc.DrawEllipse(new RadialGradientBrush(Colors.White, hue), null, centre, r, r);
                dc.Pop();
            }
            if (Palette != null && Palette.Colors.Count > 0)
            {
                PaletteColor c = Palette.Colors[0];
                double h = wheel.getHue(c.R, c.G, c.B);
                double max = Math.Max(c.R, Math.Max(c.G, c.B)), min = Math.Min(c.R, Math.Min(c.G, c.B));
                double s = max <= 0 ? 0 : (max - min) / max;
                Point p = new Point(centre.X + s * r * Math.Cos(h * Math.PI / 180), centre.Y - s * r * Math.Sin(h * Math.PI / 180));
                dc.DrawEllipse(new SolidColorBrush(c.toColor()), new Pen(Brushes.Black, 1), p, 5, 5);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(this);
            double dx = p.X - ActualWidth / 2, dy = ActualHeight / 2 - p.Y;
            double dist = Math.Sqrt(dx * dx + dy * dy);
            if (radius <= 0 || dist > radius || Palette == null || Palette.Colors.Count == 0)
                return;
            double hue = Math.Atan2(dy, dx) * 180 / Math.PI;
            double r, g, b;
            Palette.Wheel.getRgb(hue, dist / radius, 1, out r, out g, out b);
            PaletteColor c = Palette.Colors[0];
            c.R = r; c.G = g; c.B = b; c.A = 1.0;
            InvalidateVisual();
            if (ColorSelected != null)
                ColorSelected(this, new EventArg<int>(0));
            if (ColorsUpdated != null)
                ColorsUpdated(this, EventArgs.Empty);
        }
    }
}
