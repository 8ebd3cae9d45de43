/*
 * Code-behind for the destination page; it replaces the folder label and both button captions with
 * translated text once InitializeComponent has created the named elements.
 */
using Installer.Interfaces.Views;
using Installer.ViewModels;
using Installer.Localizer;
using System.Windows.Controls;
using System.Windows;

namespace LuminarAI_Setup.Views
{
    public partial class SelectView : ISelectView
    {
        public SelectView()
        {
            InitializeComponent();
            DestinationTextBlock.Text = "Destination folder".Translate();
            ChangeLocationButton.Content = "Change".Translate();
            InstallButton.Content = "Install".Translate();
        }
    }
}
