using Installer.Models;
using System.ComponentModel;

namespace Installer.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        protected readonly InstallerModel _model;

        public event PropertyChangedEventHandler PropertyChanged;

        protected BaseViewModel(InstallerModel model)
        {
            _model = model;
        }

        protected void OnPropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Called each time MainViewModel shows this view model's page. The views are built at
        /// startup, before the container is set: their bindings are read again here.
        /// </summary>
        public virtual void OnNavigateTo() => OnPropertyChanged(null);
    }
}
