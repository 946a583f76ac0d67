/*
 * Supplies the Line drawing mode and its preview shape: a Line drawn with the system window-text
 * brush, one unit thick, with zero size when it is created.
 */
using System.Windows;
using System.Windows.Shapes;

namespace MVExplorer.Shapes
{
    /// <summary>
    /// 直线图形实现类
    /// </summary>
    class ShapeLine : ShapeBase
    {
        public override DrawingMode ShapeMode
        {
            get { return DrawingMode.Line; }
        }

        public override Shape CreatePreElement()
        {
            Line preLine = new Line();
            preLine.Stroke = SystemColors.WindowTextBrush;
            preLine.StrokeThickness = 1;

            preLine.Width = preLine.Height = 0;

            return preLine;
        }
    }
}
