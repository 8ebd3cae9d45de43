/*
 * Code-behind for the progress page, which only loads its XAML.
 */
using Installer.Interfaces.Views;
using System.Windows.Controls;

namespace LuminarAI_Setup.Views
{
    public partial class ProgressView : IProgressView
    {
        public ProgressView()
        {
            InitializeComponent();
        }
    }
}
