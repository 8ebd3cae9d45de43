namespace Installer.Models
{
    public class UrlPack
    {
        public UrlInstaller Installer { get; set; }
        public UrlAnalytics Analytics { get; set; }
        public UrlRegistry Registry { get; set; }

        public class UrlInstaller
        {
            /// <summary>
            /// Answers an XML document whose Version and Url elements name the package.
            /// </summary>
            public string AppInstallInfo { get; set; }
            public string AppInstallInfoLocal { get; set; }
        }

        public class UrlAnalytics
        {
            public string EmailEvent { get; set; }
            public string InstallerEvents { get; set; }
            public string StatisticsEvents { get; set; }
            public string HardwareEvents { get; set; }
        }

        /// <summary>
        /// Links written to the application's Uninstall key.
        /// </summary>
        public class UrlRegistry
        {
            public string HelpLink { get; set; }
            public string InfoAbout { get; set; }
            public string UpdateInfo { get; set; }
        }
    }
}
