/*
 * Adapts two caller-supplied delegates to ICommand, so a view can bind a control to an action and
 * an optional enablement check; both delegates receive the binding's command parameter unchanged.
 */
using System;
using System.Windows.Input;


namespace YiTranslate
{
    //定义委托，传递委托
    internal class DelegateCommand : ICommand
    {
        /// <summary>
        /// 执行的操作
        /// </summary>
        public Action<object> ExecuteAction { get; set; }
        /// <summary>
        /// 是否可执行
        /// </summary>
        public Func<object, bool> CanExecuteFunc { get; set; }
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// 是否可以点击按钮
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // Without a predicate the command can always execute.
            if (CanExecuteFunc != null)
            {
                return CanExecuteFunc(parameter);
            }
            return true;
        }
        public void Execute(object parameter)
        {
            // If no action is set, Execute does nothing instead of throwing.
            if (ExecuteAction != null)
            {
                ExecuteAction(parameter);
            }
        }
    }
}
