/*
 * Carries the state the setup's pages share and does the work behind them. Install fetches an info
 * document and the package it names, unpacks it, copies the running setup aside, then writes the
 * Uninstall key, file types and plug-ins; Uninstall reads the folder back from that key and
 * removes those items. Both block on network and disk and are run by ProgressViewModel off the UI
 * thread. Page changes go through NavigateTo to NavigateRequested listeners.
 */
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using Installer.Plugins;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Installer.Models
{
    /// <summary>
    /// The state that every page shares, and the work behind the pages: install, uninstall and
    /// the posts to the statistics server. Registered data is resolved when used, since the
    /// model is built before the container is set.
    /// </summary>
    public class InstallerModel
    {
        /// <summary>
        /// One client for every download and post, kept for the process rather than made per
        /// request.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// Relative to HKEY_CURRENT_USER, so file types are registered for the current user only.
        /// </summary>
        private const string ClassesKeyPath = @"Software\Classes\";

        /// <summary>
        /// Null until first read or set; setting null again makes the getter rebuild the default.
        /// </summary>
        private string _installFolderPath;

        /// <summary>
        /// Raised with the view interface type of the page to show.
        /// </summary>
        public event Action<Type> NavigateRequested;

        public InstallActionEnum CurrentInstallAction { get; set; }

        /// <summary>
        /// The message of the failure that ended the install or uninstall, else null.
        /// </summary>
        public string Error { get; set; }

        public string InstallFolderPath
        {
            // Example: manufacturer M and application A give <Program Files>\M\A; the result is
            // cached, so later changes to the custom data do not move it.
            get => _installFolderPath ?? (_installFolderPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), CustomData.ManufacturerName, CustomData.ApplicationName));
            set => _installFolderPath = value;
        }

        /// <summary>
        /// Used as the default file type's icon, in the open command, and by the complete page to
        /// start the application.
        /// </summary>
        public string InstalledApplicationPath => Path.Combine(InstallFolderPath, CustomData.SystemApplicationName + ".exe");

        private static InstallerCustomDataModel CustomData => IoCContainer.Resolve<InstallerCustomDataModel>();

        private static UrlPack Urls => IoCContainer.Resolve<UrlPack>();

        /// <summary>
        /// Install creates this key, Uninstall reads InstallLocation from it and deletes it last.
        /// </summary>
        private static string UninstallKeyPath => @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + CustomData.SystemApplicationName;

        /// <summary>
        /// The copy of the setup that the Uninstall key runs, kept outside the install folder.
        /// </summary>
        private static string SetupCopyFolderPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), CustomData.ManufacturerName, CustomData.SystemApplicationName);

        public void NavigateTo(Type viewType) => NavigateRequested?.Invoke(viewType);

        public void Install()
        {
            // Waits synchronously on the download, which is acceptable because ProgressViewModel
            // runs Install inside Task.Run; an unreachable server throws here, before anything is
            // written.
            var info = XDocument.Parse(Http.GetStringAsync(Urls.Installer.AppInstallInfo).GetAwaiter().GetResult()).Root;
            var packagePath = Path.Combine(ApplicationHelper.Data.TempFolderPath, CustomData.SystemApplicationName + ".zip");
            // The Url element names the package; it is staged in the setup's temp folder as
            // <SystemApplicationName>.zip and deleted once unpacked.
            File.WriteAllBytes(packagePath, Http.GetByteArrayAsync((string)info.Element("Url")).GetAwaiter().GetResult());
            ZipFile.ExtractToDirectory(packagePath, InstallFolderPath);
            File.Delete(packagePath);

            // The running setup is copied under local application data, so the uninstall entry
            // still has a program to run once the install folder is gone.
            var setupPath = Assembly.GetEntryAssembly().Location;
            var setupCopyPath = Path.Combine(Directory.CreateDirectory(SetupCopyFolderPath).FullName, Path.GetFileName(setupPath));
            File.Copy(setupPath, setupCopyPath, true);

            // Written only after the package is unpacked, so a failed download leaves no entry in
            // the list of installed programs.
            using (var key = Registry.CurrentUser.CreateSubKey(UninstallKeyPath))
            {
                key.SetValue("DisplayName", CustomData.ApplicationName);
                key.SetValue("DisplayVersion", (string)info.Element("Version"));
                key.SetValue("Publisher", CustomData.ManufacturerName);
                key.SetValue("InstallLocation", InstallFolderPath);
                key.SetValue("DisplayIcon", InstalledApplicationPath);
                // Quoted for paths with spaces; AppInstaller.OnAppStartup sees /uninstall and
                // switches the model to uninstall.
                key.SetValue("UninstallString", $"\"{setupCopyPath}\" /uninstall");
                key.SetValue("HelpLink", Urls.Registry.HelpLink);
                key.SetValue("URLInfoAbout", Urls.Registry.InfoAbout);
                key.SetValue("URLUpdateInfo", Urls.Registry.UpdateInfo);
            }

            // The default file type takes the application's own icon; each custom one gets an .ico
            // saved next to the application and registered under its own prog id.
            RegisterFileType(CustomData.SystemApplicationName, InstalledApplicationPath, CustomData.Extensions);
            foreach (var association in CustomData.CustomFileAssotiations)
            {
                var iconPath = Path.Combine(InstallFolderPath, association.CustomAssotiationName + ".ico");
                using (var stream = File.Create(iconPath))
                {
                    association.Icon.Save(stream);
                }
                RegisterFileType(GetProgId(association), iconPath, association.Extentions);
            }

            // The source is Plugins\<flag name> inside the unpacked package; CopyFolder throws
            // when that folder is absent, which fails the install.
            foreach (var plugin in GetInstalledPlugins())
            {
                CopyFolder(Path.Combine(InstallFolderPath, "Plugins", plugin.ToString()), GetPluginFolderPath(plugin));
            }
        }

        /// <summary>
        /// Removes what <see cref="Install"/> wrote, finding the install folder through the key.
        /// The setup copy stays when it is the running setup, which cannot delete itself.
        /// </summary>
        public void Uninstall()
        {
            // Reads the folder actually used, since the user may have picked another one on the
            // folder page.
            using (var key = Registry.CurrentUser.OpenSubKey(UninstallKeyPath))
            {
                InstallFolderPath = (string)key.GetValue("InstallLocation");
            }

            foreach (var pluginFolderPath in GetInstalledPlugins().Select(GetPluginFolderPath).Where(Directory.Exists))
            {
                Directory.Delete(pluginFolderPath, true);
            }
            // Mirrors what Install registered: the default prog id, one prog id per custom
            // association, then the custom extensions and the default ones.
            var progIds = CustomData.CustomFileAssotiations.Select(GetProgId).Prepend(CustomData.SystemApplicationName);
            var extensions = CustomData.CustomFileAssotiations.SelectMany(association => association.Extentions).Concat(CustomData.Extensions);
            foreach (var name in progIds.Concat(extensions))
            {
                // false: a key that is already gone is skipped instead of throwing.
                Registry.CurrentUser.DeleteSubKeyTree(ClassesKeyPath + name, false);
            }
            Directory.Delete(InstallFolderPath, true);
            // When the uninstall was started from the Uninstall key, the running exe lives in the
            // setup copy folder, so that folder is kept.
            if (Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) != Path.GetFullPath(SetupCopyFolderPath))
            {
                Directory.Delete(SetupCopyFolderPath, true);
            }
            // Deleted last: if an earlier step throws, the entry stays and the uninstall can be
            // run again.
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKeyPath, false);
        }

        /// <summary>
        /// Blocks until the post ends; bool.ToString gives True, which is sent as true.
        /// </summary>
        public void SendAnalyticsAllowed(bool isAllowed) =>
            PostAsync(Urls.Analytics.InstallerEvents, ("analytics_allowed", isAllowed.ToString().ToLowerInvariant())).Wait();

        /// <summary>
        /// Fields follow bundle_id in this order; a null field is sent empty, e.g.
        /// reason=&amp;comments=.
        /// </summary>
        public Task SendUninstallFeedbackAsync(UninstallFeedbackDataModel feedback) =>
            PostAsync(Urls.Analytics.StatisticsEvents, ("event", "uninstall"), ("reason", feedback.Reason), ("comments", feedback.Comments), ("email", feedback.Email));

        public Task SaveEmailAsync(string name, string email) =>
            PostAsync(Urls.Analytics.EmailEvent, ("name", name), ("email", email));

        /// <summary>
        /// Posts the values and the bundle id as a form. A failed post is not the user's concern:
        /// it is dropped and never throws.
        /// </summary>
        private static async Task PostAsync(string url, params (string Name, string Value)[] values)
        {
            var form = values.Select(value => new KeyValuePair<string, string>(value.Name, value.Value))
                .Prepend(new KeyValuePair<string, string>("bundle_id", CustomData.BundleId.ToString()));
            try
            {
                (await Http.PostAsync(url, new FormUrlEncodedContent(form)).ConfigureAwait(false)).Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example: system name Sys and association Catalog give Sys.Catalog, which keeps custom
        /// types apart from the default prog id Sys.
        /// </summary>
        private static string GetProgId(CustomFileAssotiationInfo association) =>
            $"{CustomData.SystemApplicationName}.{association.CustomAssotiationName}";

        private void RegisterFileType(string progId, string iconPath, IEnumerable<string> extensions)
        {
            // Registry.SetValue takes a full name that includes the hive and creates missing keys;
            // the empty value name writes each key's default value.
            var classesKeyName = $@"{Registry.CurrentUser.Name}\{ClassesKeyPath}";
            Registry.SetValue(classesKeyName + progId + @"\DefaultIcon", "", iconPath);
            // %1 is replaced by the opened file's path; both paths are quoted for spaces.
            Registry.SetValue(classesKeyName + progId + @"\shell\open\command", "", $"\"{InstalledApplicationPath}\" \"%1\"");
            foreach (var extension in extensions)
            {
                // Points each extension at the prog id, replacing any per-user default value
                // already stored there.
                Registry.SetValue(classesKeyName + extension, "", progId);
            }
        }

        /// <summary>
        /// Empty when the settings turn plug-ins off; otherwise each enum value whose flag is set,
        /// e.g. Plugins = 3 yields both values and 2 only the second.
        /// </summary>
        private static IEnumerable<PluginEnum> GetInstalledPlugins() =>
            IoCContainer.Resolve<InstallerSettingsDataModel>().IsPlugin
                ? Enum.GetValues(typeof(PluginEnum)).Cast<PluginEnum>().Where(plugin => CustomData.Plugins.HasFlag(plugin))
                : Enumerable.Empty<PluginEnum>();

        /// <summary>
        /// Value 1 maps under common program files and every other value maps under roaming
        /// application data; both paths end in SystemApplicationName.
        /// </summary>
        private static string GetPluginFolderPath(PluginEnum plugin) => plugin == PluginEnum.Photoshop
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Adobe", "Plug-Ins", "CC", CustomData.SystemApplicationName)
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Adobe", "Lightroom", "Modules", CustomData.SystemApplicationName + ".lrplugin");

        /// <summary>
        /// Recursive copy that merges into an existing target and overwrites files already there.
        /// </summary>
        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (var folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
