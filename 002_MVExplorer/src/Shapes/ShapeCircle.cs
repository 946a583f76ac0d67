/*
 * Circle tool: its preview is a zero-size ellipse with a one-pixel stroke in the system
 * window-text colour, and it keeps ShapeBase's defaults for moving and for results.
 */
using System.Windows;
using System.Windows.Shapes;

namespace MVExplorer.Shapes
{
    internal class ShapeCircle : ShapeBase
    {
        public override DrawingMode ShapeMode
        {
            get
            {
                return DrawingMode.Circle;
            }
        }

        public override Shape CreatePreElement()
        {
            Ellipse newShape = new Ellipse();
            newShape.Stroke = SystemColors.WindowTextBrush;
            newShape.StrokeThickness = 1;
            newShape.Width = 0;
            newShape.Height = 0;
            return newShape;
        }
    }
}
