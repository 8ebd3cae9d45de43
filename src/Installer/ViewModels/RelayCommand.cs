using System;
using System.Windows.Input;

namespace Installer.ViewModels
{
    /// <summary>
    /// A command that runs an action and can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}
