/*
 * License page: Accept optionally posts the name and email, then moves on to the folder page;
 * Decline ends the application.
 */
using Installer.DataModels;
using Installer.Helpers;
using Installer.Interfaces.Views;
using Installer.Models;
using System.Windows;
using System.Windows.Input;

namespace Installer.ViewModels
{
    public class LicenseViewModel : BaseViewModel
    {
        public string Name { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// The name and email boxes show, and Accept saves them.
        /// </summary>
        public bool IsEmail => IoCContainer.Resolve<InstallerSettingsDataModel>().IsEmail;

        public ICommand AcceptCommand { get; }
        public ICommand DeclineCommand { get; }

        public LicenseViewModel(InstallerModel model) : base(model)
        {
            AcceptCommand = new RelayCommand(AcceptCommandExecute);
            DeclineCommand = new RelayCommand(DeclineCommandExecute);
        }

        /// <summary>
        /// async void: navigation waits for the post to finish, and a failed post does not block it
        /// because PostAsync catches the failure.
        /// </summary>
        private async void AcceptCommandExecute()
        {
            if (IsEmail)
            {
                await _model.SaveEmailAsync(Name, Email);
            }
            _model.NavigateTo(typeof(ISelectView));
        }

        /// <summary>
        /// Shuts the whole application down; nothing is installed or posted.
        /// </summary>
        private void DeclineCommandExecute() => Application.Current.Shutdown();
    }
}
