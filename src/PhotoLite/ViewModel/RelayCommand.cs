using System;
using System.Windows.Input;

namespace PhotoLite.ViewModel
{
    /// <summary>
    /// A command that relays its work to delegates. WPF asks CanExecute again whenever the
    /// CommandManager suggests it, so menu items and buttons follow the view model's state.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute(parameter);
        }

        /// <summary>
        /// Runs the command without asking CanExecute, as the view model's direct calls expect.
        /// </summary>
        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }
}
