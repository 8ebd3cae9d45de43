using System.Drawing;

namespace Installer.DataModels
{
    /// <summary>
    /// Extensions registered under a file type of their own, with their own icon.
    /// </summary>
    public class CustomFileAssotiationInfo
    {
        public string CustomAssotiationName { get; set; }
        public string[] Extentions { get; set; }
        public Icon Icon { get; set; }
    }
}
