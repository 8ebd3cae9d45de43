/*
 * Code-behind for the completion page; its DataContext is assigned where it is registered.
 */
using Installer.Enums;
using Installer.Interfaces.Views;
using System.Windows;

namespace LuminarAI_Setup.Views
{
    public partial class CompleteView : ICompleteView
    {
        public CompleteView()
        {
            InitializeComponent();
        }
    }
}
