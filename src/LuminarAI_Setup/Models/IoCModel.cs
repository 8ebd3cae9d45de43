/*
 * Builds the Unity container that configures the shared installer for this product: settings and
 * product identity, service URLs, and one view per page with its view model. Every registration is
 * an instance, so each resolve returns the same object. All view models share one InstallerModel,
 * which is itself registered. The translator is initialized before any view is constructed.
 */
using System.Collections.Generic;
using System.Windows;
using Installer;
using Installer.DataModels;
using Installer.Enums;
using Installer.Interfaces.Views;
using Installer.Localizer;
using Installer.Models;
using Installer.Plugins;
using Installer.ViewModels;
using LuminarAI_Setup.ViewModels;
using LuminarAI_Setup.Views;
using Unity;

namespace LuminarAI_Setup.Models
{
    internal static class IoCModel
    {
        internal static IUnityContainer GetIoCContainer()
        {
            var container = new UnityContainer();
            RegisterInstallerData(container);
            RegisterUrls(container);
            RegisterViews(container);

            return container;
        }

        private static void RegisterInstallerData(IUnityContainer container)
        {
            // Email collection is turned off and plugin installation turned on for this product.
            var settingsData = new InstallerSettingsDataModel
            {
                IsEmail = false,
                IsPlugin = true
            };
            container.RegisterInstance(settingsData);

            // Product identity read by the installer; Plugins is a flag combination selecting both
            // Photoshop and Lightroom.
            var installerCustomDataConfig = new InstallerCustomDataModel
            {
                ApplicationName = "Luminar AI",
                SystemApplicationName = "LuminarAI",
                ManufacturerName = "Evderia",
                BundleId = BundleIdEnum.LuminarAI,
                Extensions = new[] { ".ltc" },
                Plugins = PluginEnum.Photoshop | PluginEnum.Lightroom,
                CustomFileAssotiations = new List<CustomFileAssotiationInfo>()
                {
                    new CustomFileAssotiationInfo()
                    {
                        // A named association separate from Extensions, with its own extension
                        // list and an icon taken from the project resources.
                        CustomAssotiationName = "Catalog",
                        Extentions = new []{ ".luminarai"},
                        Icon = Resources.CatalogIcon
                    }
                }
            };
            container.RegisterInstance(installerCustomDataConfig);
        }

        private static void RegisterUrls(IUnityContainer container)
        {
            // Host shared by the three registry links built below.
            var urlEvderiaLink = "evderia.example";
            // Groups the endpoints for install info, analytics events, and the help, support and
            // update links.
            var urlPack = new UrlPack
            {
                Installer = new UrlPack.UrlInstaller
                {
                    AppInstallInfo = "https://luminaraiwin.evderia.example/",
                    AppInstallInfoLocal = "https://192.168.2.222:81/Win_Luminar_AI/LuminarAI/AppInstallInfo.xml"
                },

                Analytics = new UrlPack.UrlAnalytics
                {
                    EmailEvent = "https://stats-api.evderia.example/app/trial/save-email",
                    InstallerEvents = "https://stats-api.evderia.example/app/installer/cid-update",
                    StatisticsEvents = "https://stats-api.evderia.example/app/events",
                    HardwareEvents = "https://stats-api.evderia.example/app/hardware"
                },

                Registry = new UrlPack.UrlRegistry
                {
                    HelpLink = $"https://{urlEvderiaLink}/",
                    InfoAbout = $"https://{urlEvderiaLink}/support",
                    UpdateInfo = $"https://{urlEvderiaLink}/"
                }
            };
            container.RegisterInstance(urlPack);
        }

        private static void RegisterViews(IUnityContainer container)
        {
            // Must run before any view is created, because LicenseView and SelectView call
            // Translate in their constructors.
            Translator.Instance.InitTranslateConverter();

            // One model instance backs every view model below, so state set on one page is visible
            // on the others.
            var model = new InstallerModel();
            container.RegisterInstance(model);

            var mainView = new MainView();
            var mainViewModel = new MainViewModel(model);
            mainView.DataContext = mainViewModel;
            // The main view model's OnLoaded runs once the window has loaded, not when it is
            // constructed.
            mainView.Loaded += mainViewModel.OnLoaded;
            // Views are registered under their interface types so they can be resolved by
            // interface rather than by concrete class.
            container.RegisterInstance<IMainView>(mainView);

            container.RegisterInstance<ICustomMessageBoxView>(
                new CustomMessageBoxView());

            container.RegisterInstance<ILicenseView>(
                new LicenseView { DataContext = new LicenseViewModel(model) });

            container.RegisterInstance<ISelectView>(
                new SelectView { DataContext = new SelectViewModel(model) });

            // The progress and completion pages use the product-specific L5 view models instead of
            // the base ones.
            container.RegisterInstance<IProgressView>(
                new ProgressView { DataContext = new L5ProgressViewModel(model) });

            container.RegisterInstance<ICompleteView>(
                new CompleteView { DataContext = new L5CompleteViewModel(model) });
        }
    }
}
