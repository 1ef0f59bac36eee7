/*
 * Shows a modal message window whose confirm and cancel labels come from the app's resources.
 * Callers such as ConnView relabel or hide the buttons after construction and then call
 * ShowDialog. Confirm sets the result to true; cancel and the close button set it to false. The
 * window can be dragged from anywhere except where the pointer handlers have set Move to 1.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace YiTranslate.Views
{
    /// <summary>
    /// DialogView.xaml 的交互逻辑
    /// </summary>
    public partial class DialogView : Window
    {
        /// <summary>
        /// Move is 1 while the pointer is over an element wired to the MouseMove handlers below and
        /// 0 after it leaves. Only 0 allows a drag.
        /// </summary>
        int Move = 0;
        Point _pressedPosition;
        bool _isDragMoved = false;
        public DialogView(string dialogText )
        {
            InitializeComponent();
         
            this.DialogText.Text = dialogText;
            this.verifyBtn.Content = Application.Current.TryFindResource("YES") as string;//"是(Y)
            this.cancelBtn.Content = Application.Current.TryFindResource("NO") as string;//"否(N)";
            
        }
        // 用于存储用户输入的值
        public string InputValue { get; set; }
        //确定并隐藏窗体
        private void verifyBtn_Click(object sender, RoutedEventArgs e)
        {
     
            // A fixed text, not read from any control, is stored before the dialog closes.
            InputValue = "用户输入";

            // 设置对话框的结果
            DialogResult = true;

            // 关闭对话框
            base.Close();
        }

        //取消关闭
        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // 设置对话框的结果
            DialogResult = false;

           

            // 关闭对话框
            base.Close();

        }

        //关闭窗体
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // 设置对话框的结果
            DialogResult = false;
            // 关闭对话框
            base.Close();
        }

        //窗体拖拽
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records where the press happened, so a move starts dragging only once the pointer
            // has left that point.
            _pressedPosition = e.GetPosition(this);
        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove blocks until the button is released, so _isDragMoved is still true when the
            // up event arrives.
            if (Mouse.LeftButton == MouseButtonState.Pressed && _pressedPosition != e.GetPosition(this) && Move == 0)
            {
                _isDragMoved = true;
                this.DragMove();
            }
        }

        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // After a drag, the release is marked handled so the control under the pointer does
            // not treat it as a click.
            if (_isDragMoved)
            {
                _isDragMoved = false;
                // Prevent further handling of the MouseLeftButtonUp event
                e.Handled = true;
            }
        }

        private void voiceInput_MouseMove(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void voiceInput_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            Move = 1;
        }
        private void Border_MouseMove_1(object sender, MouseEventArgs e)
        {
            Move = 1;
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            Move = 0;
        }
        private void Border_MouseLeave_1(object sender, MouseEventArgs e)
        {
            Move = 0;
        }
    }
}
