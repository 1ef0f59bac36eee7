using System.Windows;

namespace YTranslateAI.Views
{
    /// <summary>
    /// The plain window TransferView opens for its translate button.
    /// </summary>
    public class BrowserView : Window
    {
    }
}
