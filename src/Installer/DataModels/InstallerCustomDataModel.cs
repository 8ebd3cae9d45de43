/*
 * Per-product settings that install and uninstall read: names for folders, registry keys and file
 * types, the bundle id sent with each post, and the plug-ins and file associations to register.
 */
using Installer.Enums;
using Installer.Plugins;
using System.Collections.Generic;

namespace Installer.DataModels
{
    public class InstallerCustomDataModel
    {
        public string ApplicationName { get; set; }
        public string SystemApplicationName { get; set; }
        public string ManufacturerName { get; set; }
        public BundleIdEnum BundleId { get; set; }

        /// <summary>
        /// Extensions opened by the application, with the application's own icon.
        /// </summary>
        public string[] Extensions { get; set; }
        public PluginEnum Plugins { get; set; }
        public List<CustomFileAssotiationInfo> CustomFileAssotiations { get; set; }
    }
}
