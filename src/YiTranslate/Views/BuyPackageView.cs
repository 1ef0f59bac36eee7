// A stand-in for the purchase screens: billing is not rebuilt, so these windows only say that
// buying is not available here and close; nothing in them marks anything paid.
using System.Windows;
using System.Windows.Controls;

namespace YiTranslate
{
    public class BuyPackageView : Window
    {
        public BuyPackageView()
        {
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Button closeBtn = new Button { Content = TryFindResource("SURE"), Width = 80, Margin = new Thickness(16) };
            closeBtn.Click += (s, e) => Close();
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = "此处无法购买 / Buying is not available here.", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(16, 16, 16, 0) });
            panel.Children.Add(closeBtn);
            Content = panel;
        }
    }

    public class BigBuyPackageView : BuyPackageView
    {
    }
}
