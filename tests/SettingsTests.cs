/*
 * Exercises settings through a Controller over ExtensionWord, with each test writing user settings
 * to its own temporary folder, made in the constructor and deleted in Dispose. The administrator
 * test redirects the application data folder through XDG_CONFIG_HOME. The settings window test
 * drives a modal window from a Windows Forms timer, and the recommendations test seeds the
 * settings file before opening the document. DataObjectIQ.DefaultReports is static, so saving
 * settings changes it for the whole process, not for one extension alone.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Stubs.Word;
using Symenex.IQ.Build;
using Symenex.IQ.Build.SettingsAssistant;
using Symenex.IQ.Extensions.APICommunication;
using Symenex.IQ.Extensions.WordAddIn;
using Xunit;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// Settings and recommended settings, reached the way the panels reach them: through
    /// an EagleEyeController over ExtensionWord's unit-test constructor and a stand-in document.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance, and xUnit makes one instance per test, so tests never share a
        /// settings file.
        /// </summary>
        private readonly string _stringFolder = Path.Combine(Path.GetTempPath(), "SettingsTests." + Guid.NewGuid().ToString("N"));

        public SettingsTests()
        {
            Directory.CreateDirectory(_stringFolder);
        }

        public void Dispose()
        {
            // Recursive, so the files the tests write are removed along with the folder.
            Directory.Delete(_stringFolder, true);
        }

        private class Controller : EagleEyeController
        {
            public Controller(ExtensionWord extension) : base(extension)
            {
            }
        }

        private string UserSettingsFile { get { return Path.Combine(_stringFolder, "Symenex.UserData.xml"); } }

        /// <summary>
        /// Unlike TestSupport.Open, this deletes no file, so settings written beforehand, as in the
        /// recommendations test, are in place when the extension opens.
        /// </summary>
        private ExtensionWord OpenExtension(string stringText)
        {
            AddIn.RegisterServices();
            WordApplication word = new WordApplication();
            return new ExtensionWord(UserSettingsFile) { Word = word, Document = word.OpenText(stringText) };
        }

        [Theory]
        [InlineData("true", true)]
        [InlineData(null, false)]
        public void SettingsAvailable_OnlyWhenTheConfigSaysAdministrator(string stringAdministrator, bool boolExpected)
        {
            string stringConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // On systems where ApplicationData follows XDG_CONFIG_HOME, this moves the config file
            // into the test folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_stringFolder, "config"));
            try
            {
                string stringConfig = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Symenex", "Symenex.Config");
                // Fails before anything is written if the redirect did not take effect, so a real
                // config file is never touched.
                Assert.StartsWith(_stringFolder, stringConfig);
                // With null, no config file exists at all, and settings must then be unavailable.
                if (stringAdministrator != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(stringConfig));
                    File.WriteAllText(stringConfig, "<configuration><appSettings><add key=\"Administrator\" value=\"" + stringAdministrator + "\"/></appSettings></configuration>");
                }
                Assert.Equal(boolExpected, new Controller(new ExtensionWord(UserSettingsFile)).GetAreSettingsEnabled());
            }
            finally
            {
                // Restored even when an assertion fails, since the variable is shared by the whole
                // process.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", stringConfigHome);
            }
        }

        [Fact]
        public void ShowSettings_OpensTheRegisteredWindow_WhoseSaveIsReadBackAndRefreshes()
        {
            ExtensionWord extension = OpenExtension("the price is [insert amount].");
            int intScans = 0;
            // Counts scans so the test can check that saving triggers exactly one.
            extension.ScanCompleted += (s, e) => intScans++;
            string stringReport = DataObjectIQ.DefaultReports.First();
            Symenex.SettingsWindow.SettingsWindow windowShown = null;
            // ShowSettings blocks in a modal loop, so the Windows Forms timer is what lets code
            // run on the same thread while the window is open.
            using (Timer timer = new Timer { Interval = 100 })
            {
                // Runs inside the window's modal loop: untick the report and save.
                timer.Tick += (s, e) =>
                {
                    windowShown = Application.OpenForms.OfType<Symenex.SettingsWindow.SettingsWindow>().FirstOrDefault();
                    if (windowShown != null)
                    {
                        // Stopped first so that a later tick cannot click Save a second time.
                        timer.Stop();
                        ((CheckBox)windowShown.Controls.Find(stringReport, true).Single()).Checked = false;
                        ((Button)windowShown.Controls.Find("buttonSave", true).Single()).PerformClick();
                    }
                };
                timer.Start();
                new Controller(extension).ShowSettings("Reports");
            }

            Assert.Same(extension.Document, windowShown.Document);
            Assert.DoesNotContain(stringReport, DataObjectIQ.DefaultReports);
            // Building a DataObjectIQ from the file reloads the static list, which shows the
            // change was saved to disk and not only held in memory.
            new DataObjectIQ(UserSettingsFile);
            Assert.DoesNotContain(stringReport, DataObjectIQ.DefaultReports);
            Assert.NotEmpty(DataObjectIQ.DefaultReports);
            // The save caused exactly one rescan.
            Assert.Equal(1, intScans);
        }

        [Fact]
        public void RecommendedSettings_RecommendTheReportsThatFindSomething_AndNothingInAutorunWhenOff()
        {
            using (TermDefinitionStorage storage = new TermDefinitionStorage())
            {
                // Turns the settings assistant off in the user settings file before the extension
                // reads it.
                storage.SideFilter.AddSideFilterRow(Guid.NewGuid(), "Application_Settings", DataObjectIQ.TAG_USER_SETTINGS, "IQGuiAction",
                    DataObjectIQ.SETTING_SETTINGS_ASSISTANT_ENABLED, "false", "", "", "", "", "");
                storage.WriteXml(UserSettingsFile);
            }
            ExtensionWord extension = OpenExtension("the price is [insert amount].");

            // With the assistant off, the call with true recommends nothing, while the call with
            // false still returns recommendations.
            Assert.Empty(extension.GetRecommendedSettings(true));
            var listRecommended = extension.GetRecommendedSettings(false);
            Assert.NotEmpty(listRecommended);
            // Only IncompletedItems finds something in "[insert amount]", so every recommendation
            // names just that report.
            Assert.All(listRecommended, r => Assert.Equal(new[] { "IncompletedItems" }, ((RecommendedReports)r).Reports));
        }
    }
}
