/*
 * Routes drawing operations to the tool that matches the current Mode. The constructor registers
 * four tools and starts in circle mode. Each call looks up the first tool whose ShapeMode equals
 * Mode and delegates to it, and the lookup yields null when no tool matches. CreateTextBoxElement
 * leaves Mode at Text afterwards, while SetElementToTextBox restores the previous mode.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace MVExplorer.Shapes
{
    public class ShapeManager
    {
        DrawingMode mode;
        List<ShapeBase> lstShapes = new List<ShapeBase>();
        public ShapeManager()
        {
            lstShapes.Add(new ShapeCircle());
            lstShapes.Add(new ShapeRectangle());
            lstShapes.Add(new ShapeArrow());
            lstShapes.Add(new ShapeText());
            mode = DrawingMode.Circle;
        }

        public Shape NewShape()
        {
            ShapeBase sb = GetShape();
            return sb.CreatePreElement();
        }
        public void MoveShape(Shape element, Point from, Point to)
        {
            ShapeBase sb = GetShape();
            sb.MoveElement(element, from, to);
        }
        public UIElement GenerateResult(Shape preElement)
        {
            ShapeBase sb = GetShape();
            return sb.GenerateResultElement(preElement);
        }
        public UIElement CreateTextBoxElement()
        {
            mode = DrawingMode.Text;
            ShapeText st = GetShape() as ShapeText;
            return st.CreateNewElement();
        }
        public void SetElementToTextBox(TextBox tb)
        {
            DrawingMode dm = mode;
            mode = DrawingMode.Text;
            ShapeText st = GetShape() as ShapeText;
            st.SetElementToTextBox(tb);
            // Restored so that applying text does not change the tool the user had chosen.
            mode = dm;
        }
        /// <summary>
        /// Linear search over the registered tools, so if two tools shared a mode the one added
        /// first would win.
        /// </summary>
        ShapeBase GetShape()
        {
            foreach (ShapeBase sb in lstShapes)
            {
                if (sb.ShapeMode == mode)
                {
                    return sb;
                }
            }
            return null;
        }
        public DrawingMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }
    }
}
