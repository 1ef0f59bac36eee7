/*
 * Supplies the property-change notification that bound views listen to, plus two WPF binding
 * converters. One hands all the values of a multi-binding to its target as a single array; the
 * other maps a bound value to a radio button's checked state and back.
 */
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System;

namespace YiTranslate
{
    //中介人
    internal class NotificationObject : INotifyPropertyChanged
    {
        //声明事件
        public event PropertyChangedEventHandler PropertyChanged;
        //提供一个方法去触发事件
        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so raising it is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    internal class ObjectConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Returns a shallow copy of the values array, so the target gets every bound value as
            // one object[].
            return values.Clone();

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// ListBoxItem绑定RadioButton
    /// </summary>
    internal class RadioButtonConvert : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter,
                           System.Globalization.CultureInfo
        culture)
        {
            // Compares string forms, so a bound 2 matches ConverterParameter "2"; a null value
            // shows as unchecked.
            if (value == null || !value.ToString().Equals(parameter.ToString()))
            {
                return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            // Unchecking yields Binding.DoNothing, so the source keeps its value; only the button
            // being checked writes its parameter back.
            if (value == null || !value.Equals(true))
            {
                return Binding.DoNothing;
            }

            return parameter;
        }
    }
}
