/*
 * A user control around a text box whose Clone builds a new instance that copies the text, font
 * size and foreground, but takes the shared static border brush in place of the original's border.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace YiTranslate.Views
{
    public partial class TextBlockBoxView : UserControl
    {
        /// <summary>
        /// Static, so every clone shares this one brush.
        /// </summary>
        public static Brush borderBrush = new SolidColorBrush(Colors.Transparent);
        public TextBlockBoxView()
        {
            InitializeComponent();
        }

        public TextBlockBoxView Clone()
        {
            TextBlockBoxView newTextBlockBox = new TextBlockBoxView();
            newTextBlockBox.txtBox.Text = this.txtBox.Text;
            newTextBlockBox.txtBox.BorderBrush = borderBrush;
            newTextBlockBox.txtBox.FontSize = this.txtBox.FontSize;
            newTextBlockBox.txtBox.Foreground = this.txtBox.Foreground;
            // This is set on the control itself, not on txtBox, whose font size was copied above.
            newTextBlockBox.FontSize = 18;
            return newTextBlockBox;
        }
    }
}
