/*
 * Runs the setup's model and view models end to end against a local HTTP server and the real
 * per-user registry and folders. The constructor builds a package folder, starts the server, calls
 * the exe's private registration methods by reflection, points the URLs at the server and sets
 * IoCContainer. Every navigation is queued in _pages, which NextPage reads. Dispose stops the
 * server and deletes the temp folder.
 */
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using Installer.Interfaces.Views;
using Installer.Localizer;
using Installer.Models;
using Installer.ViewModels;
using LuminarAI_Setup.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Unity;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The tests share the container, the registry and the plug-in folders: they are kept in
    /// one class, so that they run one at a time.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The same path InstallerModel builds from SystemApplicationName; the tests inspect this
        /// key.
        /// </summary>
        private const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\LuminarAI";
        /// <summary>
        /// Full name including the hive, as Registry.GetValue needs.
        /// </summary>
        private const string ClassesKeyName = @"HKEY_CURRENT_USER\Software\Classes\";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, container
        /// and model.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        private readonly IUnityContainer _container = new UnityContainer();
        private readonly InstallerModel _model = new InstallerModel();
        /// <summary>
        /// A thread-safe queue, because navigation after install or uninstall arrives from a
        /// pool-thread continuation.
        /// </summary>
        private readonly BlockingCollection<Type> _pages = new BlockingCollection<Type>();
        private readonly EvderiaServer _server;

        public InstallerTests()
        {
            // The layout Install expects: the exe at the root and one folder per plug-in flag
            // under Plugins, each with a marker file.
            var package = Path.Combine(_folder, "package");
            Directory.CreateDirectory(Path.Combine(package, "Plugins", "Photoshop"));
            Directory.CreateDirectory(Path.Combine(package, "Plugins", "Lightroom"));
            File.WriteAllText(Path.Combine(package, "LuminarAI.exe"), "app");
            File.WriteAllText(Path.Combine(package, "Plugins", "Photoshop", "LuminarAI.8bf"), "photoshop");
            File.WriteAllText(Path.Combine(package, "Plugins", "Lightroom", "Info.lua"), "lightroom");
            _server = new EvderiaServer(package, "1.2.3");

            // The registration methods are private static, so they are invoked by reflection on
            // the test's container.
            var ioCModel = typeof(L5ProgressViewModel).Assembly.GetType("LuminarAI_Setup.Models.IoCModel");
            foreach (var register in new[] { "RegisterInstallerData", "RegisterUrls" })
            {
                ioCModel.GetMethod(register, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { _container });
            }
            var urls = _container.Resolve<UrlPack>();
            // Checks that real URLs were registered before they are redirected.
            Assert.StartsWith("https://", urls.Installer.AppInstallInfo);
            // Keeps each URL's path but sends it to the test server, so the recorded paths show
            // which endpoint was called.
            urls.Installer.AppInstallInfo = Local(urls.Installer.AppInstallInfo);
            urls.Analytics.EmailEvent = Local(urls.Analytics.EmailEvent);
            urls.Analytics.InstallerEvents = Local(urls.Analytics.InstallerEvents);
            urls.Analytics.StatisticsEvents = Local(urls.Analytics.StatisticsEvents);
            // The model is created before Init, as in the setup, and registered so the container
            // hands out this same instance.
            _container.RegisterInstance(_model);
            IoCContainer.Init(_container);
            // Keeps the install inside the temp folder instead of program files.
            _model.InstallFolderPath = Path.Combine(_folder, "Luminar AI");
            _model.NavigateRequested += _pages.Add;
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Example: an https URL with path /app/events becomes &lt;server url&gt;app/events.
        /// </summary>
        private string Local(string url) => _server.Url + new Uri(url).AbsolutePath.TrimStart('/');

        private Type NextPage()
        {
            // Waits up to a minute, since install and uninstall finish on a worker thread.
            Assert.True(_pages.TryTake(out var page, TimeSpan.FromMinutes(1)));
            return page;
        }

        /// <summary>
        /// The targets GetPluginFolderPath computes for flags 1 and 2 with this product's system
        /// name.
        /// </summary>
        private static string[] PluginFolders => new[]
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Adobe", "Plug-Ins", "CC", "LuminarAI"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Adobe", "Lightroom", "Modules", "LuminarAI.lrplugin")
        };

        [Fact]
        public void ProgressPageInstallsThenUninstalls()
        {
            // Saved first because the uninstall below clears the path, and this folder must be
            // gone afterward.
            var installFolder = _model.InstallFolderPath;
            var progress = new L5ProgressViewModel(_model);
            // async void: the test learns that the work is done only through the page queue.
            progress.OnNavigateTo();

            Assert.Equal(typeof(ICompleteView), NextPage());
            Assert.Null(_model.Error);
            Assert.True(new FileInfo(progress.OnboardingVideo.LocalPath).Length > 0);
            Assert.Equal("app", File.ReadAllText(Path.Combine(installFolder, "LuminarAI.exe")));
            string setupCopy;
            using (var key = Registry.CurrentUser.OpenSubKey(UninstallKeyPath))
            {
                Assert.Equal("Luminar AI", key.GetValue("DisplayName"));
                Assert.Equal("1.2.3", key.GetValue("DisplayVersion"));
                Assert.Equal(installFolder, key.GetValue("InstallLocation"));
                Assert.Equal("https://evderia.example/support", key.GetValue("URLInfoAbout"));
                // The setup copy's path is the first quoted part of UninstallString.
                setupCopy = ((string)key.GetValue("UninstallString")).Split('"')[1];
                Assert.EndsWith("\" /uninstall", (string)key.GetValue("UninstallString"));
            }
            Assert.True(File.Exists(setupCopy));
            Assert.Equal("LuminarAI", Registry.GetValue(ClassesKeyName + ".ltc", "", null));
            Assert.Equal($"\"{Path.Combine(installFolder, "LuminarAI.exe")}\" \"%1\"", Registry.GetValue(ClassesKeyName + @"LuminarAI\shell\open\command", "", null));
            Assert.Equal("LuminarAI.Catalog", Registry.GetValue(ClassesKeyName + ".luminarai", "", null));
            var icon = (string)Registry.GetValue(ClassesKeyName + @"LuminarAI.Catalog\DefaultIcon", "", null);
            Assert.Equal(Path.Combine(installFolder, "Catalog.ico"), icon);
            Assert.True(new FileInfo(icon).Length > 0);
            Assert.Equal("photoshop", File.ReadAllText(Path.Combine(PluginFolders[0], "LuminarAI.8bf")));
            Assert.Equal("lightroom", File.ReadAllText(Path.Combine(PluginFolders[1], "Info.lua")));

            // Mimics a process started with /uninstall: the action is set and no folder is known
            // until Uninstall reads the key.
            _model.CurrentInstallAction = InstallActionEnum.Uninstall;
            _model.InstallFolderPath = null;
            progress.OnNavigateTo();

            Assert.Equal(typeof(ICompleteView), NextPage());
            Assert.Null(_model.Error);
            Assert.False(Directory.Exists(installFolder));
            // The copy is removed because the running entry assembly is not in the copy folder.
            Assert.False(File.Exists(setupCopy));
            Assert.All(PluginFolders, folder => Assert.False(Directory.Exists(folder)));
            Assert.Null(Registry.CurrentUser.OpenSubKey(UninstallKeyPath));
            Assert.All(new[] { ".ltc", ".luminarai", "LuminarAI", "LuminarAI.Catalog" },
                name => Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Classes\" + name)));
        }

        [Fact]
        public void InstallWithoutServerEndsOnCompletePageWithError()
        {
            // Closing the listener makes the first download throw.
            _server.Dispose();
            var progress = new L5ProgressViewModel(_model);
            progress.OnNavigateTo();

            Assert.Equal(typeof(ICompleteView), NextPage());
            Assert.NotNull(_model.Error);
            // Nothing is written before the info download, so no folder, key or file type exists.
            Assert.False(Directory.Exists(_model.InstallFolderPath));
            Assert.Null(Registry.CurrentUser.OpenSubKey(UninstallKeyPath));
            Assert.Null(Registry.GetValue(ClassesKeyName + ".ltc", "", null));

            var complete = new L5CompleteViewModel(_model);
            Assert.True(complete.IsInstallFailed);
            Assert.False(complete.IsInstallCompleted || complete.IsUninstallCompleted);
            // A post to the closed server must not throw, because PostAsync drops the failure.
            _model.SendAnalyticsAllowed(false);
        }

        [Fact]
        public void AcceptGoesToSelectPageAndSavesEmailWhenAsked()
        {
            // With IsEmail off, the first Accept navigates without posting.
            var license = new LicenseViewModel(_model) { Name = "Ann", Email = "ann@example.org" };
            license.AcceptCommand.Execute(null);
            Assert.Equal(typeof(ISelectView), NextPage());
            Assert.Empty(_server.Posts);

            // Settings are resolved on each use, so changing the registered instance turns the
            // post on.
            _container.Resolve<InstallerSettingsDataModel>().IsEmail = true;
            license.AcceptCommand.Execute(null);
            Assert.Equal(typeof(ISelectView), NextPage());
            Assert.Equal(new[] { ("/app/trial/save-email", "bundle_id=LuminarAI&name=Ann&email=ann%40example.org") }, _server.Posts);
        }

        [Fact]
        public void InstallGoesToProgressPage()
        {
            // The command only navigates; the install starts when the progress page is shown.
            new SelectViewModel(_model).InstallCommand.Execute(null);
            Assert.Equal(typeof(IProgressView), NextPage());
        }

        [Fact]
        public async Task AnalyticsConsentAndUninstallFeedbackArePosted()
        {
            // Consent is posted synchronously and the feedback posts are awaited, so all three are
            // recorded in order.
            _model.SendAnalyticsAllowed(true);
            await _model.SendUninstallFeedbackAsync(new UninstallFeedbackDataModel("Not in use", "Too slow", "ann@example.org"));
            // Null fields are posted as empty values, as the last expected body shows.
            await _model.SendUninstallFeedbackAsync(new UninstallFeedbackDataModel(null, null, null));

            Assert.Equal(new[]
            {
                ("/app/installer/cid-update", "bundle_id=LuminarAI&analytics_allowed=true"),
                ("/app/events", "bundle_id=LuminarAI&event=uninstall&reason=Not+in+use&comments=Too+slow&email=ann%40example.org"),
                ("/app/events", "bundle_id=LuminarAI&event=uninstall&reason=&comments=&email=")
            }, _server.Posts);
        }

        [Fact]
        public void ReasonsFollowTheUserInterfaceLanguage()
        {
            var complete = new L5CompleteViewModel(_model);
            var culture = CultureInfo.CurrentUICulture;
            // Reloads the table for the given culture, then reads Reasons again.
            List<string> ReasonsIn(string language)
            {
                CultureInfo.CurrentUICulture = new CultureInfo(language);
                Translator.Instance.InitTranslateConverter();
                return complete.Reasons.ToList();
            }
            try
            {
                var english = ReasonsIn("en-US");
                var german = ReasonsIn("de-DE");
                Assert.Equal("Technical issues", english[1]);
                Assert.Equal("Technische Probleme", german[1]);
                // Every reason needs a German entry, because an untranslated one would equal its
                // English text.
                Assert.All(english.Zip(german, (text, translated) => text != translated), Assert.True);
            }
            finally
            {
                // Restores the culture and table so later tests see the original texts.
                CultureInfo.CurrentUICulture = culture;
                Translator.Instance.InitTranslateConverter();
            }
        }

        [Fact]
        public void LoaderResolvesEveryEmbeddedLibrary()
        {
            var exe = typeof(L5ProgressViewModel).Assembly;
            // Reads the embedded-assembly loader's private maps and reader method by reflection.
            var loader = exe.GetType("Costura.AssemblyLoader");
            var assemblyNames = (Dictionary<string, string>)loader.GetField("assemblyNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var symbolNames = loader.GetField("symbolNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var read = loader.GetMethod("ReadFromEmbeddedResources", BindingFlags.NonPublic | BindingFlags.Static);
            var embedded = exe.GetManifestResourceNames().Where(name => name.StartsWith("costura.")).ToList();

            // The Unity container library must be embedded in compressed form.
            Assert.Contains("costura.unity.container.dll.compressed", embedded);
            // Every costura resource must be named in one of the two maps; otherwise the loader
            // could never find it.
            Assert.All(embedded, resource => Assert.Contains(resource, assemblyNames.Values.Concat(((Dictionary<string, string>)symbolNames).Values)));
            Assert.All(embedded.Where(resource => resource.EndsWith(".dll.compressed")), resource =>
            {
                // Each compressed library is read back through the loader and must carry the name
                // it is listed under.
                var name = assemblyNames.Single(entry => entry.Value == resource).Key;
                var assembly = (Assembly)read.Invoke(null, new[] { assemblyNames, symbolNames, new AssemblyName(name) });
                Assert.Equal(name, assembly.GetName().Name.ToLowerInvariant());
            });
        }
    }
}
