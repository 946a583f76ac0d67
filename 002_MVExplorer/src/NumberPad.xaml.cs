/*
 * Turns clicks on the pad's buttons into three events. Digit buttons raise NumClicked with the
 * button's content as text, while backspace and OK raise their own events with empty arguments.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MVExplorer
{
    /// <summary>
    /// NumberPad.xaml 的交互逻辑
    /// </summary>
    public partial class NumberPad : UserControl
    {
        public event NumClickEventHandler NumClicked;
        public event EventHandler BackspaceClicked;
        public event EventHandler OkClicked;

        public NumberPad()
        {
            InitializeComponent();
        }

        private void number_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Clicks from a non-Button sender, or from a button with no content, are dropped, so
            // NumClicked never gets a null string.
            if (button == null || button.Content == null)
                return;

            // With no subscribers the click does nothing.
            if (NumClicked != null)
                NumClicked(this, button.Content.ToString());
        }

        private void backspace_Click(object sender, RoutedEventArgs e)
        {
            if (BackspaceClicked != null)
                BackspaceClicked(this, new EventArgs());
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            if (OkClicked != null)
                OkClicked(this, new EventArgs());
        }
    }

}
