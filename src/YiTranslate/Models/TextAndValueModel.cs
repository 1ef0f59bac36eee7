/*
 * Pairs the text a drop-down shows with the value it stands for; the parameterless constructor
 * allows creation by object initializers, XAML or serializers.
 */
namespace YiTranslate
{
    /// <summary>
    /// 下拉框的显示文字和实际值
    /// </summary>
    public class TextAndValueModel
    {
        public TextAndValueModel() { }

        public TextAndValueModel(string displayText, string realValue)
        {
            DisplayText = displayText;
            RealValue = realValue;
        }

        public string DisplayText { get; set; }
        public string RealValue { get; set; }
    }
}
