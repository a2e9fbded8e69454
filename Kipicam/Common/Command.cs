/*
 * Adapts a parameterless action and an optional condition to WPF's ICommand; the command parameter
 * is ignored in both calls.
 */
using System;
using System.Windows.Input;

namespace Home.Common
{
    /// <summary>
    /// Commande liée à une action et à sa condition d'exécution
    /// </summary>
    public class Command : ICommand
    {
        #region Fields

        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        #endregion

        #region Constructor

        public Command(Action execute, Func<bool> canExecute)
        {
            this._execute = execute;
            this._canExecute = canExecute;
        }

        #endregion

        #region ICommand

        /// <summary>
        /// Subscribers are handed to CommandManager.RequerySuggested, so WPF re-evaluates
        /// CanExecute on its own requery events and nothing here raises the event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null condition means the command is always enabled.
            return this._canExecute == null || this._canExecute();
        }

        public void Execute(object parameter)
        {
            this._execute();
        }

        #endregion
    }
}
