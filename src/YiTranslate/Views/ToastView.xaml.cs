using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace YiTranslate.Views
{
    public partial class ToastView : Window
    {
        public ToastView(string message)
        {
            InitializeComponent();
            Message = message;
            // The binding in the XAML reads Message from this window. Message raises no change
            // notification, so it must be set before this line to show.
            DataContext = this;
            Loaded += ToastWindow_Loaded;
        }

        public string Message { get; set; }

        private void ToastWindow_Loaded(object sender, RoutedEventArgs e)
        {
            BeginAnimation(OpacityProperty, new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5)
            });

            // The fade-out starts two seconds in, and HoldEnd keeps the opacity at zero once it
            // ends. It is composed with the fade-in, so it does not replace it at once.
            BeginAnimation(OpacityProperty, new DoubleAnimation
            {
                From = 1,
                To = 0,
                BeginTime = TimeSpan.FromSeconds(2),
                Duration = TimeSpan.FromSeconds(0.5),
                FillBehavior = FillBehavior.HoldEnd
            }, HandoffBehavior.Compose);
        }
    }
}
