/*
 * Code-behind for the main window; a left mouse press on the grid calls DragMove so the window can
 * be dragged.
 */
using Installer.Interfaces.Views;
using System.Windows;
using System.Windows.Input;

namespace LuminarAI_Setup.Views
{
    public partial class MainView : IMainView
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
