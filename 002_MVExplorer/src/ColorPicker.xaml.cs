/*
 * Lets the user pick a colour from a panel of buttons and reports the choice through events. At
 * construction, each button in wrapColorPicker may take its background from the app config, keyed
 * by the button's name. A click copies the clicked button's background into PickedBrush and raises
 * Picked, and the cancel button raises Canceled.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MVExplorer
{
    /// <summary>
    /// ColorPicker.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        public event EventHandler Canceled;
        public event EventHandler Picked;

        /// <summary>
        /// Stays Black until a colour is clicked or the setter is used.
        /// </summary>
        Brush brush = Brushes.Black;

        public ColorPicker()
        {
            InitializeComponent();
            cmdCancel.Click += new RoutedEventHandler(cmdCancel_Click);
            foreach (object child in wrapColorPicker.Children)
            {
                Button bchild = child as Button;
                string colorstring = ConfigurationManager.AppSettings[bchild.Name];
                // Buttons with no config entry keep their current background.
                if (!String.IsNullOrEmpty(colorstring))
                {
                    bchild.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorstring));
                }
            }
        }

        void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Canceled != null)
            {
                Canceled(this, new EventArgs());
            }
            // Marked handled so the click goes no further up the element tree.
            e.Handled = true;
        }

        void colors_Click(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b == null)
            {
                return;
            }
            // Listeners of Picked read this value back through PickedBrush.
            brush = b.Background;
            if (Picked != null)
            {
                Picked(this, new EventArgs());
            }
            e.Handled = true;
        }
        public Brush PickedBrush
        {
            get
            {
                return brush;
            }
            set
            {
                brush = value;
            }
        }
    }
}
