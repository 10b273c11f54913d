// Stand-in for C1.Framework's background brushes (IBrushProvider, BackgroundBrushProvider): solid,
// linear, radial and interpolated fills built with System.Drawing, written from the parts' callers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.Framework
{
    /// <summary>Something that paints a background: gives a brush for a rectangle.</summary>
    public interface IBrushProvider
    {
        /// <summary>True when the brush from GetBrush is a new one the painter must dispose.</summary>
        bool DisposeBrushAfterUse { get; }
        Brush GetBrush(Rectangle bounds);
        /// <summary>The main colour of the brush (for text contrast, borders ...).</summary>
        Color GetBrushColor();
    }

    /// <summary>A background made of a colour, or a gradient between BackColor and GradientColor
    /// (or through InterpolationColors), in the direction of GradientMode.</summary>
    public class BackgroundBrushProvider : IBrushProvider
    {
        public Color BackColor { get; set; } = Color.Empty;
        public Color GradientColor { get; set; } = Color.Empty;
        public GradientMode GradientMode { get; set; }
        public Blend Blend { get; set; }
        public ColorBlend InterpolationColors { get; set; }
        /// <summary>Centre of a radial gradient, in per cent of the box.</summary>
        public Point Center { get; set; } = new Point(50, 50);
        public bool GammaCorrection { get; set; }

        /// <summary>A brush for the whole of a 100x100 box (the gradient's look).</summary>
        public Brush Brush => GetBrush(new Rectangle(0, 0, 100, 100));

        public BackgroundBrushProvider Clone()
        {
            var c = (BackgroundBrushProvider)MemberwiseClone();
            return c;
        }

        /// <summary>Takes all settings of another provider.</summary>
        public void Copy(BackgroundBrushProvider other)
        {
            if (other == null) return;
            BackColor = other.BackColor;
            GradientColor = other.GradientColor;
            GradientMode = other.GradientMode;
            Blend = other.Blend;
            InterpolationColors = other.InterpolationColors;
            Center = other.Center;
            GammaCorrection = other.GammaCorrection;
        }

        public bool DisposeBrushAfterUse => true;

        public Color GetBrushColor() => BackColor;

        bool HasGradient => GradientMode != GradientMode.None && GradientMode != GradientMode.NoGradient
            && (InterpolationColors != null || (!GradientColor.IsEmpty && GradientColor != BackColor));

        public Brush GetBrush(Rectangle bounds)
        {
            if (bounds.Width <= 0 || bounds.Height <= 0 || !HasGradient)
                return new SolidBrush(BackColor.IsEmpty ? Color.Transparent : BackColor);
            if (GradientMode == GradientMode.Radial)
            {
                var path = new GraphicsPath();
                path.AddEllipse(bounds);
                var pb = new PathGradientBrush(path)
                {
                    CenterPoint = new PointF(bounds.X + bounds.Width * Center.X / 100f, bounds.Y + bounds.Height * Center.Y / 100f),
                    CenterColor = BackColor,
                    SurroundColors = new[] { GradientColor },
                };
                if (InterpolationColors != null) pb.InterpolationColors = InterpolationColors;
                else if (Blend != null) pb.Blend = Blend;
                return pb;
            }
            LinearGradientMode mode;
            switch (GradientMode)
            {
                case GradientMode.Vertical: mode = LinearGradientMode.Vertical; break;
                case GradientMode.ForwardDiagonal: mode = LinearGradientMode.ForwardDiagonal; break;
                case GradientMode.BackwardDiagonal: mode = LinearGradientMode.BackwardDiagonal; break;
                default: mode = LinearGradientMode.Horizontal; break;
            }
            var r = new Rectangle(bounds.X - 1, bounds.Y - 1, bounds.Width + 2, bounds.Height + 2);
            var lb = new LinearGradientBrush(r, BackColor, GradientColor, mode) { GammaCorrection = GammaCorrection };
            if (InterpolationColors != null) lb.InterpolationColors = InterpolationColors;
            else if (Blend != null) lb.Blend = Blend;
            return lb;
        }

        /// <summary>A provider for a style's own gradient settings (BackColor to BackColor2).</summary>
        internal static BackgroundBrushProvider FromStyle(Style s)
        {
            if (s.GradientMode == GradientMode.None || s.GradientMode == GradientMode.NoGradient) return null;
            return new BackgroundBrushProvider
            {
                BackColor = s.BackColor, GradientColor = s.BackColor2, GradientMode = s.GradientMode,
                Blend = s.GradientBlend, InterpolationColors = s.GradientInterpolationColors,
                Center = s.GradientCenter.IsEmpty ? new Point(50, 50) : s.GradientCenter, GammaCorrection = s.GammaCorrection,
            };
        }
    }
}
