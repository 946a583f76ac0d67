/*
 * Logon window that fades in on activation, collects a user name and password, and reports the
 * outcome through events instead of checking credentials itself. Return in either text box, the
 * logon button and the numpad OK all go through Ok, which raises LogonExecuted, while Cancel
 * raises LogonCancelled. The caller reads UserName and Password, can show an error through Message
 * and lock input with EnableUI, then calls FadeOut. The window closes when that fade finishes, and
 * FadeOuted is raised after the close. A numeric pad in spanelLogonTools fades in while the
 * password box has focus and edits the password directly.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MVExplorer
{
    /// <summary>
    /// ログオン処理画面を表示するウィンドウ
    /// </summary>
    public partial class MVELogon : Window
    {
        /// <summary>
        /// ログオン時に使用する数字パッド
        /// </summary>
        NumberPad numpad = new NumberPad();

        /// <summary>
        /// ウィンドウのフェードインアニメーション
        /// </summary>
        DoubleAnimation fadeInAnimation;

        /// <summary>
        /// ウィンドウのフェードアウトアニメーション
        /// </summary>
        DoubleAnimation fadeOutAnimation;

        /// <summary>
        /// テンキーのフェードインアニメーション
        /// </summary>
        DoubleAnimation fadeInNumpadAnimation;

        /// <summary>
        /// テンキーのフェードアウトアニメーション
        /// </summary>
        DoubleAnimation fadeOutNumpadAnimation;

        /// <summary>
        /// ログオン時に実行される処理
        /// </summary>
        public event EventHandler LogonExecuted;

        /// <summary>
        /// ログオン時にキャンセルされた場合に実行される処理
        /// </summary>
        public event EventHandler LogonCancelled;

        /// <summary>
        /// 終了時に実行される処理
        /// </summary>
        public event EventHandler FadeOuted;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MVELogon()
        {

            // This must run first, because it creates the named controls and the Resources used
            // below.
            InitializeComponent();

            //リソースからアニメーションを取得
            fadeInAnimation = (DoubleAnimation)Resources["FadeInAnimation"];
            // The four animations are looked up by resource key, so each key must exist in the
            // window resources as a DoubleAnimation.
            fadeOutAnimation = (DoubleAnimation)Resources["FadeOutAnimation"];
            // The window closes only when this fade-out completes, not when FadeOut is called.
            fadeOutAnimation.Completed += new EventHandler(fadeOutAnimation_Completed);
            fadeInNumpadAnimation = (DoubleAnimation)Resources["FadeInNumpadAnimation"];
            fadeOutNumpadAnimation = (DoubleAnimation)Resources["FadeOutNumpadAnimation"];
            // When the numpad fade-out completes, the panel is hidden so it no longer takes
            // clicks.
            fadeOutNumpadAnimation.Completed += new EventHandler(fadeOutNumpadAnimation_Completed);


            // Pressing the left button anywhere on LogonGrid starts a window drag.
            LogonGrid.MouseLeftButtonDown += new MouseButtonEventHandler(MVELogon_MouseLeftButtonDown);
            // Loaded chooses the initial focus; Activated starts the fade-in.
            Loaded += new RoutedEventHandler(MVELogon_Loaded);
            Activated += new EventHandler(MVELogon_Activated);

            // The window starts fully transparent so that FadeIn's Opacity == 0 check passes on
            // the first activation. AllowsTransparency can only be set before the window is shown,
            // which is why it is set in the constructor.
            this.Opacity = 0;
            this.AllowsTransparency = true;

            cmdLogon.Click += new RoutedEventHandler(cmdLogon_Click);
            cmdCancel.Click += new RoutedEventHandler(cmdCancel_Click);

            // The message label stays invisible until the Message setter makes it visible.
            labelMessage.Opacity = 0;
            // The StylusUp handler does nothing.
            textUserName.StylusUp += new StylusEventHandler(textUserName_StylusUp);
            textUserName.GotFocus += new RoutedEventHandler(textUserName_GotFocus);
            textPassword.GotFocus += new RoutedEventHandler(textPassword_GotFocus);
            textPassword.LostFocus += new RoutedEventHandler(textPassword_LostFocus);

            // Pressing Return in either box triggers the same path as the logon button.
            textUserName.KeyUp += new KeyEventHandler(textUserName_KeyUp);
            textPassword.KeyUp += new KeyEventHandler(textPassword_KeyUp);

            // The numpad is added to the panel once, and its key, backspace and OK events are
            // routed to the password box and to Ok.
            spanelLogonTools.Children.Add(numpad);
            numpad.NumClicked += new NumClickEventHandler(numpad_NumClicked);
            numpad.BackspaceClicked += new EventHandler(numpad_BackspaceClicked);
            numpad.OkClicked += new EventHandler(numpad_OkClicked);
        }

        /// <summary>
        /// 読み込み終了時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MVELogon_Loaded(object sender, RoutedEventArgs e)
        {
            // If a user name was set through UserName before loading, focus goes to the password
            // box, and its GotFocus handler also shows the numpad.
            if (textUserName.Text == "")
            {
                textUserName.Focus();
            }
            else
            {
                textPassword.Focus();
            }
        }

        /// <summary>
        /// パスワードテキストでのキーアップ処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // Ok only raises LogonExecuted; any validation is left to the handlers of that event.
            if (e.Key == Key.Return)
            {
                Ok();
            }
        }

        /// <summary>
        /// ユーザ名テキストでのキーアップ処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textUserName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Ok();
            }
        }

        /// <summary>
        /// テキストを選択した時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textUserName_GotFocus(object sender, RoutedEventArgs e)
        {
            //IMEを常にオフにする
            // This is reapplied on every focus, so the user name is typed with the IME off each
            // time.
            InputMethod.Current.ImeState = InputMethodState.Off;
        }

        /// <summary>
        /// テキストをタップした時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textUserName_StylusUp(object sender, StylusEventArgs e)
        {
        }

        /// <summary>
        /// フェードイン処理
        /// </summary>
        void FadeIn()
        {
            // Activated fires each time the window regains focus, so this check keeps the window
            // from restarting the fade once it is already visible.
            if (this.Opacity == 0)
            {
                // SnapshotAndReplace stops any running opacity animation and starts this one from
                // the current value.
                this.BeginAnimation(UIElement.OpacityProperty, fadeInAnimation, HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// フェードアウト処理
        /// </summary>
        public void FadeOut()
        {
            // If the window is already at opacity 0, no animation runs, so the window does not
            // close and FadeOuted is not raised.
            if (this.Opacity > 0)
            {
                this.BeginAnimation(UIElement.OpacityProperty, fadeOutAnimation, HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// フェードアウト完了時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void fadeOutAnimation_Completed(object sender, EventArgs e)
        {
            // The window is closed before FadeOuted is raised, so handlers see a window that is
            // already closed.
            Close();
            if (FadeOuted != null)
            {
                FadeOuted(this, new EventArgs());
            }
        }

        /// <summary>
        /// アクティベートイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MVELogon_Activated(object sender, EventArgs e)
        {
            FadeIn();
        }

        /// <summary>
        /// ウィンドウをドラッグする処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MVELogon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window while the left button stays down.
            this.DragMove();
        }

        /// <summary>
        /// OK処理
        /// </summary>
        void Ok()
        {
            // With no subscribers, the logon request is silently dropped.
            if (LogonExecuted != null)
            {
                LogonExecuted(this, new EventArgs());
            }
        }

        /// <summary>
        /// ログオンボタンを押した時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cmdLogon_Click(object sender, RoutedEventArgs e)
        {
            Ok();
        }

        /// <summary>
        /// キャンセルボタンを押した時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only raises the event; the window does not close or fade itself here.
            if (LogonCancelled != null)
            {
                LogonCancelled(this, new EventArgs());
            }
        }

        /// <summary>
        /// ユーザ名
        /// </summary>
        internal string UserName
        {
            get { return textUserName.Text; }
            set { textUserName.Text = value; }
        }

        /// <summary>
        /// パスワード
        /// </summary>
        internal string Password
        {
            // The password is read from and written to the PasswordBox's Password property.
            get { return textPassword.Password; }
            set { textPassword.Password = value; }
        }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string Message
        {
            // The getter turns the label's Content into text, so it relies on Content being
            // non-null.
            get { return labelMessage.Content.ToString(); }
            set
            {
                // Every set shows the label in dark red at opacity 0.8; setting an empty string
                // leaves the label visible with no text.
                labelMessage.Content = value;
                labelMessage.Foreground = Brushes.DarkRed;
                labelMessage.Opacity = 0.8;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Starts as true, which matches the controls being enabled when the window is created.
        /// </summary>
        private bool fEnableUI = true;

        /// <summary>
        /// UI有効か？
        /// </summary>
        public bool EnableUI
        {
            get { return fEnableUI; }
            set
            {
                fEnableUI = value;

                // Only these four controls are toggled; the numpad is not touched by this setter.
                textUserName.IsEnabled = fEnableUI;
                textPassword.IsEnabled = fEnableUI;
                cmdLogon.IsEnabled = fEnableUI;
                cmdCancel.IsEnabled = fEnableUI;
            }
        }

        /// <summary>
        /// テンキー入力OK時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void numpad_OkClicked(object sender, EventArgs e)
        {
            Ok();
        }

        /// <summary>
        /// テンキー入力バックスペース時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void numpad_BackspaceClicked(object sender, EventArgs e)
        {
            // The guard keeps Substring from being called on an empty password.
            if (textPassword.Password.Length > 0)
            {
                // Example: "1234" becomes "123".
                textPassword.Password = textPassword.Password.Substring(0, textPassword.Password.Length - 1);
            }
        }

        /// <summary>
        /// テンキー入力時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="number"></param>
        void numpad_NumClicked(object sender, string number)
        {
            // The pressed digit is always appended at the end of the password, wherever the caret
            // is.
            textPassword.Password += number;
        }

        /// <summary>
        /// パスワードをロストした時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the password box fades the numpad out.
            HideNumpad();
        }

        /// <summary>
        /// パスワードを選択した時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void textPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            // Entering the password box fades the numpad in.
            ShowNumpad();
        }

        /// <summary>
        /// テンキー入力を表示する
        /// </summary>
        void ShowNumpad()
        {
            // The panel is made visible before the fade so the fade can be seen, and the opacity
            // check keeps a fade already in progress or finished from restarting.
            spanelLogonTools.Visibility = Visibility.Visible;
            if (spanelLogonTools.Opacity == 0)
            {
                spanelLogonTools.BeginAnimation(UIElement.OpacityProperty, fadeInNumpadAnimation, HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// テンキー入力を隠す
        /// </summary>
        void HideNumpad()
        {
            // The fade-out runs only while the pad is at least partly visible.
            if (spanelLogonTools.Opacity > 0)
            {
                spanelLogonTools.BeginAnimation(UIElement.OpacityProperty, fadeOutNumpadAnimation, HandoffBehavior.SnapshotAndReplace);
            }
        }

        /// <summary>
        /// フェードアウトアニメーション完了時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void fadeOutNumpadAnimation_Completed(object sender, EventArgs e)
        {
            // Hidden still keeps the panel's layout space but stops it from being drawn or
            // clicked.
            spanelLogonTools.Visibility = Visibility.Hidden;
        }
    }
}
