/*
 * Code-behind for the license page; it sets the header and both button captions to translated text
 * after InitializeComponent creates the named elements.
 */
using System.Windows.Controls;
using Installer.Interfaces.Views;
using Installer.Localizer;
using Installer.ViewModels;
using System.Windows;

namespace LuminarAI_Setup.Views
{
    public partial class LicenseView : ILicenseView
    {

        public LicenseView()
        {
            InitializeComponent();
            HeaderTextBlock.Text = "License agreement".Translate();
            DeclineButton.Content = "Decline".Translate();
            AcceptButton.Content = "Accept".Translate();
        }

    }
}
