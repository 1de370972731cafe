/*
 * Provides WPF view-model plumbing. SetProperty assigns a backing field and, when the value
 * changed, calls RaisePropertyChanged, which wraps the name in event args for OnPropertyChanged.
 * That method raises PropertyChanged and then calls the PropertyChangedCompleted hook, in that
 * order. RelayCommandV2 adapts two delegates to ICommand and leaves re-querying of CanExecute to
 * WPF's CommandManager.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Brireria.Base.Uitls.Models
{
    /// <summary>
    ///     VM
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        ///     验证IDE属性声明修正
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            var myPropertyDescriptor = TypeDescriptor.GetProperties(this)[propertyName];
        }


        /// <summary>
        /// Override point that runs after PropertyChanged has been raised for a non-blank name, so
        /// subscribers have already been notified when it runs.
        /// </summary>
        protected virtual void PropertyChangedCompleted(string propertyName)
        {
        }

        /// <summary>
        ///     属性算改变事件
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;


        /// <summary>
        ///     系统标准的属性算更新方法
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="field">变量</param>
        /// <param name="value">值</param>
        /// <param name="isCheckEquals">是否检查新旧值相等</param>
        /// <param name="propertyName">自动参数</param>
        protected bool SetProperty<T>(ref T field, T value, bool isCheckEquals = true,
            [CallerMemberName] string? propertyName = null)
        {
            // With isCheckEquals true, an equal value returns false and raises nothing.
            // object.Equals boxes value types, so setting 5 over 5 on an int field is skipped,
            // while passing false always assigns and raises.
            if (isCheckEquals && Equals(field, value)) return false;

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        ///     引发属性更新事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            var propertyChangedEventArgs = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(propertyChangedEventArgs);
        }

        /// <summary>
        ///     属性更新时Invoke
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Null, empty or whitespace names stop here, so neither the event nor the completion
            // hook fires, including for the null-name form that would mean all properties changed.
            if (string.IsNullOrWhiteSpace(e.PropertyName)) return;

            PropertyChanged?.Invoke(this, e);
            PropertyChangedCompleted(e.PropertyName);
        }
    }

    /// <summary>
    ///     V2 RelayCommand
    /// </summary>
    public class RelayCommandV2 : ICommand
    {
        #region Constructors

        public RelayCommandV2(Action<object> execute, Func<object, bool>? canExecute = null)
        {
            // A null execute delegate fails at construction rather than on first use.
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute;
        }

        #endregion

        #region ICommand Members

        /// <summary>
        ///     绑定的当前命令
        /// </summary>
        public event EventHandler? CanExecuteChanged
        {
            // Subscribers are forwarded to CommandManager.RequerySuggested, so CanExecute is
            // re-queried whenever WPF raises that event, for example after
            // CommandManager.InvalidateRequerySuggested.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        ///     绑定的触发是否启用的方法
        /// </summary>
        /// <param name="parameter">传入Command命令的参数，如果UI未设置则为空</param>
        /// <returns>true是启用 否者为false</returns>
        public bool CanExecute(object? parameter)
        {
            // Without a canExecute delegate, the command is always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        ///     执行完毕后的方法
        /// </summary>
        /// <param name="parameter">传入Command命令的参数，如果UI未设置则为空</param>
        public void Execute(object? parameter)
        {
            _execute(parameter);
        }

        #endregion

        #region Fields

        private readonly Action<object> _execute;
        private readonly Func<object, bool>? _canExecute;

        #endregion
    }
}
