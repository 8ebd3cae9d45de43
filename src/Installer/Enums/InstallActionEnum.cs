/*
 * Selects whether the progress page installs or uninstalls.
 */
namespace Installer.Enums
{
    public enum InstallActionEnum
    {
        Install,
        Uninstall
    }
}
