namespace Installer.DataModels
{
    public class InstallerSettingsDataModel
    {
        /// <summary>
        /// The license page asks for name and email.
        /// </summary>
        public bool IsEmail { get; set; }

        /// <summary>
        /// The install also copies the plug-ins named by InstallerCustomDataModel.Plugins.
        /// </summary>
        public bool IsPlugin { get; set; }
    }
}
