/*
 * Shows a captured bitmap in its own window sized to the image. The window can be dragged by its
 * picture area and closed with Escape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using WinForms = System.Windows.Forms; 

namespace YiTranslate.Views
{
    /// <summary>
    /// DingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DingWindow : Window
    {
        System.Windows.Media.Imaging.BitmapSource bitmap;
        public DingWindow()
        {
           
            InitializeComponent();
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The window is its own DataContext, so XAML bindings to Bmp read this bitmap. Setting it
        /// raises PropertyChanged for "Bmp".
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource Bmp
        {
            get { return bitmap; }
            set
            {
                bitmap = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Bmp"));
            }
        }
        public DingWindow(System.Windows.Media.Imaging.BitmapSource bitmapSource)
        {

            InitializeComponent();
            pictureGrid.MouseLeftButtonDown += (s, e) => DragMove();
            this.DataContext = this;
            Bmp = bitmapSource;
            // Bmp must be non-null here. The 20 added units leave a margin, so a 400 × 300 image
            // gives a 420 × 320 window.
            this.Width = Bmp.Width + 20;//截图图片本来的宽度
            this.Height = Bmp.Height + 20;//截图图片本来的高度

        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }

        }
    }

    
}
