using System;
using System.Windows.Input;

namespace TORBEDOR.Wpf.Common.UI.Commands
{
    /// <summary>
    /// A command that runs a delegate, optionally guarded by another.
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand" /> class.
        /// </summary>
        /// <param name="execute">Runs when the command executes.</param>
        /// <param name="canExecute">Tells whether the command can execute; null means always.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }

    /// <summary>
    /// A command that runs a delegate with a typed parameter, optionally guarded by another.
    /// </summary>
    /// <typeparam name="T">The parameter type.</typeparam>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand{T}" /> class.
        /// </summary>
        /// <param name="execute">Runs when the command executes.</param>
        /// <param name="canExecute">Tells whether the command can execute; null means always.</param>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <inheritdoc />
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((T)parameter);
        }

        /// <inheritdoc />
        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
