/*
 * Base for the complete page: it holds the consent and email fields the page binds, reads the
 * outcome from the shared model, and leaves Finish to subclasses. ProgressViewModel sets Error
 * before it navigates here, so the outcome properties read the final state.
 */
using Installer.Enums;
using Installer.Models;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Installer.ViewModels
{
    public abstract class CompleteViewModel : BaseViewModel
    {
        private bool _isAnalyticsAllowed;
        private string _email;

        public bool IsAnalyticsAllowed
        {
            get => _isAnalyticsAllowed;
            set
            {
                _isAnalyticsAllowed = value;
                OnPropertyChanged(nameof(IsAnalyticsAllowed));
            }
        }
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Read through the model on each get; OnNavigateTo raises a change for every property, so
        /// the page picks up values set while it was hidden.
        /// </summary>
        public InstallActionEnum CurrentInstallAction => _model.CurrentInstallAction;
        public string Error => _model.Error;

        /// <summary>
        /// Exactly one of the three is true: it picks the grid that the complete page shows.
        /// </summary>
        public bool IsInstallCompleted => CurrentInstallAction == InstallActionEnum.Install && Error == null;
        public bool IsInstallFailed => CurrentInstallAction == InstallActionEnum.Install && Error != null;
        public bool IsUninstallCompleted => CurrentInstallAction == InstallActionEnum.Uninstall;

        public ICommand FinishCommand { get; }

        protected CompleteViewModel(InstallerModel model) : base(model)
        {
            FinishCommand = new RelayCommand(FinishCommandExecute);
        }

        protected abstract void FinishCommandExecute();

        /// <summary>
        /// Starts the installed application when it is there; a start that fails is left alone.
        /// </summary>
        protected Task TryRunInstalledApplicationAsync() => Task.Run(() =>
        {
            // Runs on a pool thread so the UI is not held while the process starts.
            try
            {
                // The existence check skips the start after an install that left no executable.
                if (File.Exists(_model.InstalledApplicationPath))
                {
                    Process.Start(_model.InstalledApplicationPath);
                }
            }
            catch (Win32Exception)
            {
            }
        });
    }
}
