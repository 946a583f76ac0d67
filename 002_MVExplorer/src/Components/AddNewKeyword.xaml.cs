/*
 * A small input form for a new keyword, which the host reads after the user confirms. On load the
 * text box is focused with its text selected, so typing replaces any preset keyword, and focusing
 * it turns on the input method for IME entry. OK and Cancel each mark the click handled and raise
 * Ok or Canceled. The host then reads NewKeyword and the TargetSegment it set earlier.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MVExplorer.Components
{
    public partial class AddNewKeyword : UserControl
    {
        public event EventHandler Canceled;
        public event EventHandler Ok;

        /// <summary>
        /// Holds -1 until the host assigns a segment id; the control only stores it and never reads
        /// it.
        /// </summary>
        private int idTargetSegment = -1;
        public AddNewKeyword()
        {
            InitializeComponent();
            cmdOk.Click += new RoutedEventHandler(cmdOk_Click);
            cmdCancel.Click += new RoutedEventHandler(cmdCancel_Click);
            this.Loaded += new RoutedEventHandler(AddNewKeyword_Loaded);
            this.LostFocus += new RoutedEventHandler(AddNewKeyword_LostFocus);
            textKeyword.GotFocus += new RoutedEventHandler(textKeyword_GotFocus);
        }

        void textKeyword_GotFocus(object sender, RoutedEventArgs e)
        {
            InputMethod.SetIsInputMethodEnabled(textKeyword, true);
            InputMethod.Current.HandwritingState = InputMethodState.On;
        }

        void AddNewKeyword_Loaded(object sender, RoutedEventArgs e)
        {
            textKeyword.SelectAll();
            textKeyword.Focus();
        }

        void AddNewKeyword_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        void cmdOk_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (Ok != null)
            {
                Ok(this, new EventArgs());
            }
        }

        void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (Canceled != null)
            {
                Canceled(this, new EventArgs());
            }
        }

        public int TargetSegment
        {
            get
            {
                return idTargetSegment;
            }
            set
            {
                idTargetSegment = value;
            }
        }
        public string NewKeyword
        {
            get
            {
                return textKeyword.Text;
            }
            set
            {
                // The text box receives a separate copy of the given string.
                textKeyword.Text = String.Copy(value);
            }
        }
    }
}
