/*
 * Completion-page view model that, when Finish is pressed, reports analytics consent or uninstall
 * feedback, tries to start the installed application, then shuts the WPF application down.
 */
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using Installer.Localizer;
using Installer.Models;
using System;
using System.Collections.ObjectModel;

namespace Installer.ViewModels
{
    public class L5CompleteViewModel : CompleteViewModel
    {
        public string _selectedUninstallReason;
        public string _comments;

        public string SelectedUninstallReason
        {
            get => _selectedUninstallReason;
            set
            {
                _selectedUninstallReason = value;
                OnPropertyChanged("SelectedUninstallReason");
            }
        }
        public string Comments
        {
            get => _comments;
            set
            {
                _comments = value;
                OnPropertyChanged("Comments");
            }
        }

        /// <summary>
        /// Each read builds a new collection of seven translated entries, so the text follows the
        /// language Translate uses at that moment.
        /// </summary>
        public ObservableCollection<string> Reasons
        {
            get
            {
                return new ObservableCollection<string>
                {
                    "Practical reason (reinstalling my OS, selling my device, etc.)".Translate(),
                    "Technical issues".Translate(),
                    "Not in use".Translate(),
                    "Unsatisfied with the results".Translate(),
                    "Confusing user interface".Translate(),
                    "Missing a feature (please specify)".Translate(),
                    "Other (please specify)".Translate()
                };
            }
        }

        public L5CompleteViewModel(InstallerModel model) : base(model) { }

        /// <summary>
        /// Only the Install and Uninstall actions send data; any other action goes straight to
        /// launching the application. The feedback send is awaited before Shutdown, so it completes
        /// or fails before the application exits.
        /// </summary>
        protected override async void FinishCommandExecute()
        {
            if (CurrentInstallAction == InstallActionEnum.Install)
            {
                _model.SendAnalyticsAllowed(IsAnalyticsAllowed);
            }
            else if (CurrentInstallAction == InstallActionEnum.Uninstall)
            {
                // Email comes from the base view model; reason and comments stay null if the user
                // never set them.
                var uninstallData = new UninstallFeedbackDataModel(SelectedUninstallReason, Comments, Email);
                await _model.SendUninstallFeedbackAsync(uninstallData);
            }
            await TryRunInstalledApplicationAsync();
            System.Windows.Application.Current.Shutdown();
        }
    }
}
