/*
 * Default drawing tool that does nothing: it has no mode, no preview shape and no result element,
 * and ActivateElement returns false. ShapeManager picks a subclass by ShapeMode, and each subclass
 * overrides only the steps it supports.
 */
using System.Windows;
using System.Windows.Shapes;

namespace MVExplorer.Shapes
{
    internal class ShapeBase
    {
        public ShapeBase()
        {
        }

        public virtual DrawingMode ShapeMode
        {
            get
            {
                return DrawingMode.None;
            }
        }

        public virtual Shape CreatePreElement()
        {
            return null;
        }
        public virtual void MoveElement(Shape element, Point from, Point to)
        {
        }
        public virtual UIElement GenerateResultElement(Shape preElenment)
        {
            return null;
        }
        public virtual bool ActivateElement(UIElement element)
        {
            return false;
        }
    }
}
