using System;
using System.Windows.Input;

namespace CydeRel
{
    public class ConfigCommand : ICommand
    {
        /// <summary>
        /// Action that Execute runs with the command parameter; if it is null, Execute does
        /// nothing.
        /// </summary>
        private readonly Action<object> _executeCommand;

        /// <summary>
        /// Optional predicate; the one-argument constructor leaves it null, so CanExecute returns
        /// true for every parameter.
        /// </summary>
        private readonly Func<object, bool> _canExecuteCommand;

        public event EventHandler CanExecuteChanged;

        public ConfigCommand(Action<object> execute)
        {
            this._executeCommand = execute;
        }

        public ConfigCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this._executeCommand = execute;
            this._canExecuteCommand = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            if (this._canExecuteCommand == null)
            {
                return true;
            }

            return this._canExecuteCommand(parameter);
        }

        public void Execute(object parameter)
        {
            if (this._executeCommand != null)
            {
                this._executeCommand(parameter);
            }
        }

        /// <summary>
        /// Call this after any state the predicate reads changes, because bound controls re-query
        /// CanExecute only when CanExecuteChanged is raised.
        /// </summary>
        public void RaiseCanExecuteChanged() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
