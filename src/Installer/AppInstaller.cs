/*
 * Starts the setup: OnAppStartup lets one copy run, switches the shared model to uninstall when
 * asked, then shows the main window. Views and model come from IoCContainer, which must be set
 * first.
 */
using Installer.Enums;
using Installer.Helpers;
using Installer.Interfaces.Views;
using Installer.Localizer;
using Installer.Models;
using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Installer
{
    public abstract class AppInstaller : Application
    {
        /// <summary>
        /// Held for the life of the process, so a second copy of the setup finds it taken.
        /// </summary>
        private Mutex _appMutex;

        protected abstract string GetAppMutexName();

        protected void OnAppStartup()
        {
            // The mutex is owned at creation; isFirstCopy is false when another process already
            // holds the name.
            _appMutex = new Mutex(true, GetAppMutexName(), out bool isFirstCopy);
            if (!isFirstCopy)
            {
                var messageBox = IoCContainer.Resolve<ICustomMessageBoxView>();
                messageBox.DataContext = "The setup is already running.".Translate();
                messageBox.ShowDialog();
                Shutdown();
                return;
            }

            // Skip(1) drops the exe path; "/uninstall" is the switch Install writes into
            // UninstallString, matched in any case.
            if (Environment.GetCommandLineArgs().Skip(1).Contains("/uninstall", StringComparer.OrdinalIgnoreCase))
            {
                IoCContainer.Resolve<InstallerModel>().CurrentInstallAction = InstallActionEnum.Uninstall;
            }
            IoCContainer.Resolve<IMainView>().Show();
        }
    }
}
