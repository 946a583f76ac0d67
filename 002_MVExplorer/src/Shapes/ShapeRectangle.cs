/*
 * Supplies the Rectangle drawing mode and its preview shape: a Rectangle outlined with the system
 * window-text brush, one unit thick, starting at zero width and height.
 */
using System.Windows;
using System.Windows.Shapes;

namespace MVExplorer.Shapes
{
    /// <summary>
    /// 矩形图形实现类
    /// </summary>
    class ShapeRectangle : ShapeBase
    {
        public override DrawingMode ShapeMode
        {
            get { return DrawingMode.Rectangle; }
        }

        public override Shape CreatePreElement()
        {
            Rectangle preRectangle = new Rectangle();
            preRectangle.Stroke = SystemColors.WindowTextBrush;
            preRectangle.StrokeThickness = 1;

            preRectangle.Width = preRectangle.Height = 0;

            return preRectangle;
        }
    }
}
