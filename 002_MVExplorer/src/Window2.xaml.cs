/*
 * Window that sizes itself to its content when it first appears and then becomes freely resizable.
 * On the first ContentRendered it switches SizeToContent to Manual and sets the content's Width
 * and Height to NaN, meaning auto. From then on the content follows the window's size.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MVExplorer
{
	/// <summary>
	/// Window2.xaml の相互作用ロジック
	/// </summary>
	public partial class Window2 : Window
	{
        private bool neverRendered = true;
		public Window2()
		{
			this.InitializeComponent();
		}

        #region WindowResize用
        protected override void OnContentRendered(EventArgs e)
        {
            if (neverRendered)
            {
                SizeToContent = SizeToContent.Manual;
                if (Content is FrameworkElement)
                {
                    FrameworkElement element = (FrameworkElement)Content;
                    element.Width = double.NaN;
                    element.Height = double.NaN;
                }
                neverRendered = false;
            }
            base.OnContentRendered(e);
        }
        #endregion WindowResize用
    }
}
