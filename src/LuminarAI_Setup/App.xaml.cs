/*
 * WPF startup that fills the IoC container with this product's registrations before the common
 * installer startup runs, and supplies a fixed mutex name.
 */
using Installer;
using Installer.Helpers;
using System.Windows;

namespace LuminarAI_Setup
{
    public partial class App : AppInstaller
    {
        private const string MutexName = "{ECD9939F-4038-4789-9D4A-4F4D2B26D6CE}";

        private void OnStartup(object sender, StartupEventArgs e)
        {
            IoCContainer.Init(Models.IoCModel.GetIoCContainer());
            OnAppStartup();
        }

        protected override string GetAppMutexName() => MutexName;
    }
}
