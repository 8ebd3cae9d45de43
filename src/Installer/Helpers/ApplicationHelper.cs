using System.IO;

namespace Installer.Helpers
{
    public static class ApplicationHelper
    {
        public static class Data
        {
            /// <summary>
            /// The setup's own folder under the user's temp folder; created when missing.
            /// </summary>
            public static string TempFolderPath =>
                Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), nameof(Installer))).FullName;
        }
    }
}
