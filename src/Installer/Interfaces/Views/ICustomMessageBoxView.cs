/*
 * Modal dialog; AppInstaller sets a translated message as its DataContext.
 */
namespace Installer.Interfaces.Views
{
    public interface ICustomMessageBoxView
    {
        object DataContext { get; set; }

        bool? ShowDialog();
    }
}
