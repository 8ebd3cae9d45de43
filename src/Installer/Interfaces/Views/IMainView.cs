/*
 * The main window; AppInstaller shows it after its startup checks.
 */
namespace Installer.Interfaces.Views
{
    public interface IMainView
    {
        void Show();
    }
}
