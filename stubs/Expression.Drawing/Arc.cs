// Stand-in for Blend's Arc shape (Microsoft.Expression.Shapes.Arc): a part of the ellipse that fills the shape's
// box, from StartAngle to EndAngle (degrees, 0 at the top, clockwise), as a band ArcThickness pixels wide that
// Fill paints and Stroke outlines; with ArcThickness 0 it is the bare arc line, drawn by Stroke.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// An arc or ring sector.
    /// </summary>
    public class Arc : Shape
    {
        /// <summary>
        /// Angle where the arc starts.
        /// </summary>
        private static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register(nameof(StartAngle), typeof(double), typeof(Arc),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Angle where the arc ends.
        /// </summary>
        private static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register(nameof(EndAngle), typeof(double), typeof(Arc),
                new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Width of the band, in pixels, measured inwards from the ellipse.
        /// </summary>
        private static readonly DependencyProperty ArcThicknessProperty =
            DependencyProperty.Register(nameof(ArcThickness), typeof(double), typeof(Arc),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Angle where the arc starts, in degrees; 0 is the top, angles grow clockwise.
        /// </summary>
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Angle where the arc ends, in degrees; 0 is the top, angles grow clockwise.
        /// </summary>
        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        /// <summary>
        /// Width of the band in pixels; 0 draws only the arc line.
        /// </summary>
        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        /// <summary>
        /// The arc for the current size.
        /// </summary>
        protected override Geometry DefiningGeometry => BuildGeometry(RenderSize);

        /// <summary>
        /// Asks for no room of its own, like an Ellipse: the arc takes the box its parent gives it.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            double stroke = StrokeOrZero();
            return new Size(stroke, stroke);
        }

        /// <summary>
        /// Takes the whole box given.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        /// <summary>
        /// Draws the arc for the current size with Fill and Stroke.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Geometry geometry = BuildGeometry(RenderSize);
            if (geometry.IsEmpty())
            {
                return;
            }

            Pen pen = null;
            double stroke = StrokeOrZero();
            if (Stroke != null && stroke > 0)
            {
                pen = new Pen(Stroke, stroke)
                {
                    StartLineCap = StrokeStartLineCap,
                    EndLineCap = StrokeEndLineCap,
                    LineJoin = StrokeLineJoin,
                };
            }

            drawingContext.DrawGeometry(Fill, pen, geometry);
        }

        /// <summary>
        /// Builds the arc inside a box of the given size, inset by half the stroke so the outline stays inside.
        /// </summary>
        private Geometry BuildGeometry(Size size)
        {
            double inset = StrokeOrZero() / 2;
            double radiusX = size.Width / 2 - inset;
            double radiusY = size.Height / 2 - inset;
            if (!(radiusX > 0) || !(radiusY > 0))
            {
                return Geometry.Empty;
            }

            var center = new Point(size.Width / 2, size.Height / 2);
            double thickness = Math.Min(Math.Max(ArcThickness, 0), Math.Min(radiusX, radiusY));
            double sweep = EndAngle - StartAngle;
            if (double.IsNaN(sweep) || sweep == 0)
            {
                return Geometry.Empty;
            }

            if (Math.Abs(sweep) >= 360)
            {
                // A full turn: the whole ellipse, or a ring when the band is narrower than the ellipse.
                var full = new GeometryGroup { FillRule = FillRule.EvenOdd };
                full.Children.Add(new EllipseGeometry(center, radiusX, radiusY));
                if (thickness > 0 && thickness < Math.Min(radiusX, radiusY))
                {
                    full.Children.Add(new EllipseGeometry(center, radiusX - thickness, radiusY - thickness));
                }

                full.Freeze();
                return full;
            }

            bool clockwise = sweep > 0;
            bool isLarge = Math.Abs(sweep) > 180;
            var figure = new PathFigure
            {
                StartPoint = PointAt(center, radiusX, radiusY, StartAngle),
                IsClosed = thickness > 0,
                IsFilled = thickness > 0,
            };
            figure.Segments.Add(new ArcSegment(PointAt(center, radiusX, radiusY, EndAngle), new Size(radiusX, radiusY), 0, isLarge,
                clockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));

            if (thickness > 0)
            {
                double innerX = radiusX - thickness;
                double innerY = radiusY - thickness;
                if (innerX > 0 && innerY > 0)
                {
                    figure.Segments.Add(new LineSegment(PointAt(center, innerX, innerY, EndAngle), true));
                    figure.Segments.Add(new ArcSegment(PointAt(center, innerX, innerY, StartAngle), new Size(innerX, innerY), 0, isLarge,
                        clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true));
                }
                else
                {
                    // The band reaches the centre: a pie slice.
                    figure.Segments.Add(new LineSegment(center, true));
                }
            }

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);
            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// The point of the ellipse at angle degrees, 0 at the top, clockwise.
        /// </summary>
        private static Point PointAt(Point center, double radiusX, double radiusY, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + radiusX * Math.Sin(radians), center.Y - radiusY * Math.Cos(radians));
        }

        private double StrokeOrZero()
        {
            double stroke = StrokeThickness;
            return Stroke == null || double.IsNaN(stroke) || stroke < 0 ? 0 : stroke;
        }
    }
}
