/*
 * Lets the user type a numeric device code and connect to it through the shared App.touchSocket
 * service. Conn_OnClick runs from the button or from Enter. It connects the socket if needed,
 * rejects overlapping attempts with ConnIngBool, and strips the code to letters and digits. It
 * then joins the code's room, sends a request, and waits 2.5 seconds for TouchSocket.CanConn to
 * turn true. The key and selection handlers keep connBtn's enabled state in step with the typed
 * code.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using YiTranslate.Views;

namespace YiTranslate.Views
{
    /// <summary>
    /// ConnView.xaml 的交互逻辑
    /// </summary>
    public partial class ConnView : UserControl
    {
        /// <summary>
        /// Set while a connect attempt runs; a second click while true shows the "connect
        /// frequently" notice instead of connecting and leaves the flag to the running attempt,
        /// whose finally block clears it, so an empty code or exception never leaves it stuck.
        /// </summary>
        public bool ConnIngBool = false;//当连接时，阻止频繁连接
        public DialogView dialogView;
        public ConnView()
        {
            InitializeComponent();
        }

        private void connBorder_Loaded(object sender, RoutedEventArgs e)
        {
            devCode.IsEnabled = true;
        }
        /// <summary>
        /// Because this is an async void handler, any exception from the socket calls lands in the
        /// catch below. The catch logs it, restores the button's text and enabled state, and shows
        /// the message in a modal ErrorView.
        /// </summary>
        private async void Conn_OnClick(object sender, RoutedEventArgs e)
        {
            bool connStarted = false;
            try
            {
                if (!App.touchSocketConnStatus)//若未连接翻译服务，则连接服务。
                {
                    // This runs before the busy check, so even a rejected second click can start a
                    // socket connect. The returned bool becomes the app-wide connection status.
                    App.touchSocketConnStatus = await App.touchSocket.ConnWebScoketAsync();
                }


                if (ConnIngBool)
                {
                    //提示！  您的电脑已连接成功，请勿频繁连接！
                    dialogView = new DialogView(System.Windows.Application.Current.TryFindResource("conn_frequently") as string);
                    dialogView.Owner = Window.GetWindow(this);
                    dialogView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    // Only one button is shown, widened to 239 and relabelled, so the notice reads
                    // as a plain acknowledgement.
                    dialogView.cancelBtn.Visibility = Visibility.Collapsed;
                    dialogView.verifyBtn.Width = 239;
                    dialogView.verifyBtn.Content = Application.Current.TryFindResource("SURE") as string;
                    dialogView.ShowDialog();
                    connBtn.Content = Application.Current.TryFindResource("conn") as string;
                    connBtn.IsEnabled = true;
                    return;
                }

                connBtn.IsEnabled = false;
                ConnIngBool = true;
                connStarted = true;
                // CanConn is cleared before the request is sent, so the check after the wait
                // passes only if it becomes true during those 2.5 seconds.
                TouchSocket.CanConn = false;

                //去除特殊符号
                string devCodeText = RemoveSpacesAndSymbols(devCode.Text).Trim();
                // The code is empty when it held no letters or digits. The method returns here,
                // and finally releases ConnIngBool.
                if (devCodeText == "")
                {
                    return;
                }

                connBtn.Content = Application.Current.TryFindResource("connecting") as string;
                // Writes the cleaned code back to the box, so "12 34-56" becomes "123456". The
                // room joined and the request sent then use the text the user now sees.
                devCode.Text = devCodeText;
                //加入译站的分组
                string joinGroupStatus = await App.touchSocket.JoinWebScoketRoom(devCode.Text);
                // Only the status "1" goes on to the request step. Any other value disables
                // connBtn and collapses connBorder.
                if (joinGroupStatus == "1")
                {
                    int requestCount = 1;
                    for (int i = 0; i < requestCount; i++)//发送请求，判断是否响应
                    {
                        await App.touchSocket.SendMessageAsync("request_add", devCode.Text);
                        TouchSocket.CurrentDevCode = devCode.Text;
                        Console.WriteLine(1 + "、是否收到设备连接响应" + TouchSocket.CanConn);
                        // This is the only response window: 2500 ms, after which CanConn is read
                        // once.
                        await Task.Delay(2500);
                        if (!TouchSocket.CanConn)
                        {
                            //连接超时
                            //提示！ 连接失败，该设备码不在线.
                            dialogView = new DialogView(System.Windows.Application.Current.TryFindResource("not_online") as string);
                            // Owned by App.mainWindow rather than this control's window, so the
                            // notice centers on the main window.
                            dialogView.Owner = App.mainWindow;
                            dialogView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                            dialogView.cancelBtn.Visibility = Visibility.Collapsed;
                            dialogView.verifyBtn.Width = 239;
                            dialogView.verifyBtn.Content = Application.Current.TryFindResource("SURE") as string;
                            ConnIngBool = false;//解除频繁连接限制
                            dialogView.ShowDialog();
                            connBtn.Content = Application.Current.TryFindResource("conn") as string;
                            connBtn.IsEnabled = true;
                            return;
                        }
                    }
                }
                else
                {
                    connBtn.IsEnabled = false;
                    connBorder.Visibility = Visibility.Collapsed;
                }
                Console.WriteLine("3、连接方法执行完毕");
                return;
            }
            catch (Exception except)// 异常处理块  
            {
                MyConsole.WriteLine(except+"\r\n"+except.Message);
                connBtn.Content = Application.Current.TryFindResource("conn") as string;
                connBtn.IsEnabled = true;
                ErrorView errorView = new ErrorView(except.Message);
                errorView.ShowDialog();
            }
            finally
            {
                if (connStarted)
                {
                    ConnIngBool = false;
                }
            }
        }
        /// <summary>
        /// 去除特殊符号
        /// </summary>
        /// <param name="input">输入的字符串</param>
        private string RemoveSpacesAndSymbols(string input)
        {
            // Keeps only characters for which char.IsLetterOrDigit is true, so "ab-12 3" gives
            // "ab123". Letters of any script stay.
            return  new string(input.Where(char.IsLetterOrDigit).ToArray());
        }


        //获取和重设文本框
        private void InputComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Reaches the ComboBox's inner editable TextBox through its template part name. The ?.
            // calls skip the caret reset when the template has no such part.
            var textBox = ((ComboBox)sender).Template.FindName("PART_EditableTextBox", (ComboBox)sender) as TextBox;

            //select函数让文本框都显示出第一个
            textBox?.Select(0, 0);   
            textBox?.Focus(); //获取光标
        }

        /// <summary>
        /// 用户输入时下拉框过滤
        /// </summary>           
        private void InputComboBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!string.IsNullOrEmpty(devCode.Text) && devCode.Text.Trim().Length > 1)
            {
                this.FilterComboBoxItems();
            }

            // 如果按下的是回车键
            if (e.Key == Key.Return)
            {
                // Enter leaves connBtn's state as it is; Window_KeyDown acts on Enter.
                return;
            }
            
            //判断设备码输入是否正确
            if (devCode.Text.Trim().Length > 5)
            {
                // Six or more characters after trimming enable connecting: "12345" keeps the
                // button disabled, "123456" enables it.
                connBtn.IsEnabled = true;
            }
            else
            {
                connBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// 下拉框输入过滤
        /// </summary>
        private void FilterComboBoxItems()
        {
            //显示下拉框中的项
            for (var i = 0; i < devCode.Items.Count; i++)
            {
                // Every item must be a ComboBoxItem or this cast throws. Every item is made
                // visible again; none is hidden by the typed text.
                ComboBoxItem item = (ComboBoxItem)devCode.Items[i];
                item.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Enables connBtn and copies devCodeCbItem's content into the text, whatever item the
        /// event reports. The cast needs that content to be a string.
        /// </summary>
        private void devCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //前往设置弹出设备码时
            //更新当前连接按钮，为有效可用
            connBtn.IsEnabled = true;

            ////获取选中设备码，并填入
            devCode.Text = (string)devCodeCbItem.Content;
        }



        ////数字输入验证
        ////仅允许用户输入数字
        private void devCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Input that contains any non-digit is marked handled and dropped: "7" passes, while
            // "a" or "7a" is rejected. Text that arrives other than by typing is not checked here.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void inputLab_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            inputLab.Visibility = Visibility.Hidden;
            devCode.Focus(); //获取光标
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                if (connBtn.IsEnabled)
                {
                    // Reuses the click handler with null arguments, which it never reads. It runs
                    // only when the length rule has enabled the button.
                    this.Conn_OnClick(null, null);
                }
            }
        }
    }
}
