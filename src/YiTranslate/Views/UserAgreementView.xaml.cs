/*
 * Opens a window that shows the given address in a web view under the given title; new Uri throws
 * if url is not a valid absolute URI.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace YiTranslate.Views
{
    /// <summary>
    /// UserAgreementView.xaml 的交互逻辑
    /// </summary>
    public partial class UserAgreementView : Window
    {
        public UserAgreementView(string url,string title)
        {
            InitializeComponent();
            this.Title = title;
            webView.Source = new Uri(url);
        }
    }
}
