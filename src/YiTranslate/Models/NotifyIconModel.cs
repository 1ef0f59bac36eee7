/*
 * Supplies the notification icon path for data binding, and its setter raises a change
 * notification.
 */
namespace YiTranslate
{
    // 表示用于在通知图标上显示文本的模型
    internal class NotifyIconModel : NotifyBase
    {
        private string? _iconSource;

        public string? IconSource
        {
            get
            {
                // The path is recomputed from App.AppNameType on every read: 0 gives /icon.ico and
                // any other value gives /logo.ico, so a value set earlier is overwritten.
                if (App.AppNameType == 0)
                {
                    _iconSource = "/icon.ico";
                }
                else
                {
                    _iconSource = "/logo.ico";
                }
                return _iconSource;
            }
            set
            {
                _iconSource = value;
                DoNotify("IconSource"); // 通知UI更新
            }
        }
    }
}
