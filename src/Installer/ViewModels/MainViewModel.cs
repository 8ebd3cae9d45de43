/*
 * Hosts the current page: the main window's content follows CurrentView, which changes whenever
 * the model raises NavigateRequested.
 */
using Installer.Enums;
using Installer.Helpers;
using Installer.Interfaces.Views;
using Installer.Models;
using System;
using System.Windows;

namespace Installer.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private object _currentView;

        public object CurrentView
        {
            get => _currentView;
            set
            {
                _currentView = value;
                OnPropertyChanged(nameof(CurrentView));
            }
        }

        public MainViewModel(InstallerModel model) : base(model)
        {
            // Every NavigateTo call from a view model sharing this model lands in
            // OnNavigateRequested.
            _model.NavigateRequested += OnNavigateRequested;
        }

        /// <summary>
        /// The first page: the license, or the progress page when the setup uninstalls.
        /// </summary>
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            // An uninstall skips the license and folder pages and starts removing at once.
            _model.NavigateTo(_model.CurrentInstallAction == InstallActionEnum.Uninstall ? typeof(IProgressView) : typeof(ILicenseView));
        }

        private void OnNavigateRequested(Type viewType)
        {
            // The view type is resolved to a FrameworkElement; its view model's OnNavigateTo runs
            // after CurrentView is set, so a page is on screen before its work starts.
            var view = (FrameworkElement)IoCContainer.Resolve(viewType);
            CurrentView = view;
            (view.DataContext as BaseViewModel)?.OnNavigateTo();
        }
    }
}
