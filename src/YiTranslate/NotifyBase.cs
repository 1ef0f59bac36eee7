/*
 * Base class for bindable objects: DoNotify raises PropertyChanged and defaults the property name
 * to the calling member's name. It does nothing when there are no subscribers.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace YiTranslate
{
    public class NotifyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void DoNotify([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
