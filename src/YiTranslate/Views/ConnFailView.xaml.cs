/*
 * WPF user control code-behind whose constructor builds the visual content declared in its paired
 * XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace YiTranslate.Views
{
    /// <summary>
    /// ConnFailView.xaml 的交互逻辑
    /// </summary>
    public partial class ConnFailView : UserControl
    {
        public ConnFailView()
        {
            // Named elements from the XAML stay unset until this call creates them.
            InitializeComponent();
        }

        private void affirm_OnClick(object sender,RoutedEventArgs e)
        {
           
        }
    }
}
