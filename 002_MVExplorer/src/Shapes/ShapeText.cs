/*
 * Text drawing tool for the map. A rectangle preview is dragged out and then replaced by a
 * borderless, transparent TextBox sized from it. Each box produced here resizes itself to fit its
 * text on every change through UpdateTextBoxRect. CreateNewElement builds an empty multi-line box,
 * and SetElementToTextBox attaches the same handlers to an existing box. tbShape remembers only
 * the box from the latest GenerateResultElement, and the parameterless UpdateTextBoxRect works on
 * that box.
 */
using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;

namespace MVExplorer.Shapes
{
    class ShapeText : ShapeBase
    {
        private TextBox tbShape;

        private const int N_TEXTMARGIN = 4;

        public override DrawingMode ShapeMode
        {
            get { return DrawingMode.Text; }
        }

        /// <summary>
        /// 図形作成時
        /// </summary>
        /// <returns></returns>
        public override Shape CreatePreElement()
        {
            // The preview starts at zero size; the caller is expected to grow it while dragging.
            Rectangle res = new Rectangle();
            res.Stroke = SystemColors.WindowTextBrush;
            res.StrokeThickness = 1;
            res.Width = 0;
            res.Height = 0;

            return res;
        }

        /// <summary>
        /// 図形作成完了時
        /// </summary>
        /// <param name="preElenment"></param>
        /// <returns></returns>
        public override UIElement GenerateResultElement(Shape preElenment)
        {
            TextBox tb = new TextBox();
            tb.Width = preElenment.Width;
            // Very small drags are enlarged: width is at least 16, and a height below 4 becomes
            // 10, so a drag 2 px high gives a box 10 px high.
            if (tb.Width < 16)
            {
                tb.Width = 16;
            }
            tb.Height = preElenment.Height;
            if (tb.Height < 4)
            {
                tb.Height = 10;
            }

            tb.FontSize = 20;
            tb.BorderThickness = new Thickness();
            tb.Background = null;
            // The handlers are attached before Text is assigned, so that assignment raises
            // TextChanged and tries a resize right away.
            tb.LostFocus += new RoutedEventHandler(tb_LostFocus);
            tb.TextChanged += new TextChangedEventHandler(tb_TextChanged);

            tb.Text = "Text";
            tbShape = tb;

            return tb;
        }

        /// <summary>
        /// テキストボックスを新規で作成する
        /// </summary>
        /// <returns>テキストボックス</returns>
        public UIElement CreateNewElement()
        {
            TextBox tb = new TextBox();

            tb.Width = 16;
            tb.Height = 20;

            tb.FontSize = 20;
            tb.BorderThickness = new Thickness();
            tb.Background = null;
            tb.LostFocus += new RoutedEventHandler(tb_LostFocus);
            tb.TextChanged += new TextChangedEventHandler(tb_TextChanged);
            // Unlike GenerateResultElement, this box accepts Return as a new line and starts
            // empty.
            tb.AcceptsReturn = true;
            tb.Text = string.Empty;

            return tb;
        }

        /// <summary>
        /// テキストボックスをSetする
        /// </summary>
        /// <param name="tb">テキストボックス</param>
        public void SetElementToTextBox(TextBox tb)
        {
            tb.LostFocus += new RoutedEventHandler(tb_LostFocus);
            tb.TextChanged += new TextChangedEventHandler(tb_TextChanged);
        }

        /// <summary>
        /// テキストボックスの内容に変化があった時の処理
        /// </summary>
        /// <param name="sender">送り主</param>
        /// <param name="e">引数</param>
        private void tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            UpdateTextBoxRect(tb);
        }

        /// <summary>
        /// テキストボックスの矩形状情報を更新する
        /// </summary>
        public void UpdateTextBoxRect()
        {
            // This needs GenerateResultElement to have run first, otherwise tbShape is null.
            UpdateTextBoxRect(tbShape);
        }

        /// <summary>
        /// テキストボックスの矩形情報を更新する
        /// </summary>
        /// <param name="tb">テキストボックス</param>
        public static void UpdateTextBoxRect(TextBox tb)
        {
            // GetRectFromCharacterIndex returns Rect.Empty while the box has no layout yet; in
            // that case the size is left unchanged.
            Rect rect1 = tb.GetRectFromCharacterIndex(0);
            if (rect1 == Rect.Empty)
            {
                return;
            }

            double left1 = 0;
            double top1 = 0;

            // The loop runs up to Text.Length inclusive so the caret position after the last
            // character is measured, keeping the largest left edge and the largest bottom.
            for (int i = 0; i <= tb.Text.Length; i++)
            {
                Rect rect2 = tb.GetRectFromCharacterIndex(i);
                if (rect2 == Rect.Empty)
                {
                    return;
                }
                left1 = Math.Max(left1, rect2.Left);
                top1 = Math.Max(top1, rect2.Bottom);
            }
            // Example: the first character's left edge is at 2, the rightmost caret is at 50 and
            // the largest bottom is 26, giving a width of 56 and a height of 34; the height is
            // measured from 0, not from the first character's top.
            tb.Width = left1 - rect1.Left + 8;
            tb.Height = top1 + 8;
        }

        /// <summary>
        /// テキストボックスがフォーカスを失った時の処理
        /// </summary>
        /// <param name="sender">送り主</param>
        /// <param name="e">引数</param>
        private void tb_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
