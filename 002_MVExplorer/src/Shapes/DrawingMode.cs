/*
 * Lists the drawing modes a map view offers, including None and Eraser.
 */
using System.Windows;
namespace MVExplorer.Shapes
{
    /// <summary>
    /// MapeView上で描画できるモード一覧
    /// </summary>
    public enum DrawingMode
    {
        None, Rectangle, Circle, Arrow, Text, Line,Eraser
    }
}
