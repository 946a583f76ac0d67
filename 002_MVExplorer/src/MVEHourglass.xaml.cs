/*
 * Window whose content and behaviour come from its XAML; the code only loads it.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace MVExplorer
{
    /// <summary>
    /// MVEHourglass.xaml の相互作用ロジック
    /// </summary>
    public partial class MVEHourglass : Window
    {
        public MVEHourglass()
        {
            InitializeComponent();
        }
    }
}
