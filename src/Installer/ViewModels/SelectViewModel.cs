/*
 * Folder page: shows the model's install folder, lets the user pick another one, and moves on to
 * the progress page, which installs there.
 */
using Installer.Interfaces.Views;
using Installer.Models;
using System.Windows.Forms;
using System.Windows.Input;

namespace Installer.ViewModels
{
    public class SelectViewModel : BaseViewModel
    {
        public string InstallFolderPath => _model.InstallFolderPath;

        public ICommand ChangeLocationCommand { get; }
        public ICommand InstallCommand { get; }

        public SelectViewModel(InstallerModel model) : base(model)
        {
            ChangeLocationCommand = new RelayCommand(ChangeLocationCommandExecute);
            InstallCommand = new RelayCommand(() => _model.NavigateTo(typeof(IProgressView)));
        }

        private void ChangeLocationCommandExecute()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = InstallFolderPath })
            {
                // On cancel the model keeps its path; on OK the new path is stored in the model,
                // and a change is raised because the property only forwards the value.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    _model.InstallFolderPath = dialog.SelectedPath;
                    OnPropertyChanged(nameof(InstallFolderPath));
                }
            }
        }
    }
}
