/*
 * Generic base for WPF attached properties. Each closed generic type registers one attached
 * property named Value and keeps one shared TParent instance. Changes are routed from the static
 * callback to that instance's virtual OnValueChanged and then to its ValueChanged event, so a
 * derived class reacts by overriding or by subscribing.
 */
using System;
using System.Windows;

namespace ViewModel.Base
{
    /// <summary>
    /// 附加属性基类：派生类 TParent 得到一个名为 Value 的附加属性
    /// </summary>
    public abstract class BaseAttachedProperty<TParent, TProperty> where TParent : new()
    {
        /// <summary>
        /// Value 改变时触发
        /// </summary>
        public event Action<DependencyObject, DependencyPropertyChangedEventArgs> ValueChanged;

        public static TParent Instance { get; private set; } = new TParent();

        public static readonly DependencyProperty ValueProperty = DependencyProperty.RegisterAttached(
            "Value", typeof(TProperty), typeof(BaseAttachedProperty<TParent, TProperty>), new PropertyMetadata(OnValuePropertyChanged));

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast yields null when TParent does not derive from this class, and both
            // null-conditional calls then do nothing.
            BaseAttachedProperty<TParent, TProperty> instance = Instance as BaseAttachedProperty<TParent, TProperty>;
            instance?.OnValueChanged(d, e);
            instance?.ValueChanged?.Invoke(d, e);
        }

        public static TProperty GetValue(DependencyObject d)
        {
            return (TProperty)d.GetValue(ValueProperty);
        }

        public static void SetValue(DependencyObject d, TProperty value)
        {
            d.SetValue(ValueProperty, value);
        }

        public virtual void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
