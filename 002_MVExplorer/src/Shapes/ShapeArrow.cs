/*
 * Builds an arrow preview as one Polyline. On each move the points are rebuilt along the x axis,
 * as long as the from-to distance, and then rotated to face from the start point to the end point.
 * The shaft and both head strokes return to the tip, which the path visits three times.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MVExplorer.Shapes
{
    /// <summary>
    /// 箭头图形实现类
    /// </summary>
    class ShapeArrow : ShapeBase
    {
        private const int ARROWHEAD_WIDTH = 10;  // 箭头底部宽度
        private const int ARROWHEAD_LENGTH = 10; // 箭头图形底边长度

        public override DrawingMode ShapeMode
        {
            get { return DrawingMode.Arrow; }
        }

        public override Shape CreatePreElement()
        {
            Polyline preLine = new Polyline();
            preLine.Stroke = SystemColors.WindowTextBrush;
            preLine.StrokeThickness = 1;

            preLine.Width = preLine.Height = 0;

            return preLine;
        }


        public override void MoveElement(Shape element, Point from, Point to)
        {
            base.MoveElement(element, from, to);

            Polyline preArrow = element as Polyline;
            if (preArrow == null)
                return;

            // Atan2 gives the direction from `from` to `to`. For example, (0,0) to (10,10) gives
            // π/4 radians, which is 45 degrees.
            double rotationAngleInRadians =
                Math.Atan2(to.Y - from.Y, to.X - from.X);
            double rotationAngleInDegrees =
                rotationAngleInRadians * (180 / Math.PI);
            preArrow.StrokeEndLineCap = PenLineCap.Triangle;
            preArrow.StrokeLineJoin = PenLineJoin.Bevel;
            // The pivot is at x 0 on the shaft's y. With thickness 1 it is (0, 6), because 10 / 2
            // is integer division giving 5.
            Point rotatePoint = new Point(0, (ARROWHEAD_LENGTH / 2) +
                    preArrow.StrokeThickness);
            preArrow.RenderTransform =
                    new RotateTransform(rotationAngleInDegrees, rotatePoint.X, rotatePoint.Y);
            // Clearing first stops repeated moves from stacking old points.
            preArrow.Points.Clear();

            preArrow.Points.Add(rotatePoint);

            double length =
                Math.Sqrt(Math.Pow(Math.Abs(to.X - from.X), 2.0) +
                Math.Pow(Math.Abs(to.Y - from.Y), 2.0));

            preArrow.Points.Add(new Point(length, rotatePoint.Y));

            // The upper barb ends ARROWHEAD_WIDTH behind the tip at y 1 and the lower one at y 11,
            // which is 5 either side of the shaft at y 6.
            preArrow.Points.Add(
                new Point(length - ARROWHEAD_WIDTH,
                preArrow.StrokeThickness));

            preArrow.Points.Add(new Point(length, rotatePoint.Y));

            preArrow.Points.Add(
                new Point(length - ARROWHEAD_WIDTH,
                preArrow.StrokeThickness + ARROWHEAD_LENGTH));

            preArrow.Points.Add(new Point(length, rotatePoint.Y));

            // The size matches the drawn extent, for example a height of 10 + 2 = 12.
            preArrow.Width = length;
            preArrow.Height = ARROWHEAD_LENGTH +
                    (preArrow.StrokeThickness * 2);
        }
    }
}
