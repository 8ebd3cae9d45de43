using Installer.Enums;
using Installer.Interfaces.Views;
using Installer.Models;
using System;
using System.Threading.Tasks;

namespace Installer.ViewModels
{
    public class ProgressViewModel : BaseViewModel
    {
        public ProgressViewModel(InstallerModel model) : base(model) { }

        /// <summary>
        /// Installs, or uninstalls, off the UI thread, then shows the complete page; a failure is
        /// recorded in the model's Error.
        /// </summary>
        public override async void OnNavigateTo()
        {
            base.OnNavigateTo();
            try
            {
                await Task.Run(_model.CurrentInstallAction == InstallActionEnum.Uninstall ? (Action)_model.Uninstall : _model.Install);
            }
            catch (Exception ex)
            {
                _model.Error = ex.Message;
            }
            _model.NavigateTo(typeof(ICompleteView));
        }
    }
}
