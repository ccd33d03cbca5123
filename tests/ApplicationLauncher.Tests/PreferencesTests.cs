using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using Nokia.CareSuite.ApplicationPreferences;
using Nokia.CareSuite.Framework.Model;
using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.Framework.Service.ServiceManagement;
using Nokia.CareSuite.Properties;
using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;
using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    public class PreferencesTests
    {
        /// <summary>
        /// Clicking each once must leave all three checked after a restart, so each starts
        /// unchecked.
        /// </summary>
        private static readonly string[] Toggles = { "displayToolStripMenuItem", "hideWhenMinimizedToolStripMenuItem", "minimizeWhenApplicationLaunchedToolStripMenuItem" };

        [Fact]
        public void FileMenuTogglesAreKeptAcrossARestart()
        {
            using (var harness = new LauncherHarness())
            {
                harness.Run(mainframe =>
                {
                    foreach (string toggle in Toggles)
                    {
                        Click(mainframe, toggle);
                    }
                });

                bool[] checks = null;
                bool topMost = false, hideWhenMinimized = false;
                // A fresh start that sees only the preferences saved by the first run.
                harness.Run(mainframe =>
                {
                    checks = Toggles.Select(t => LauncherHarness.Field<ToolStripMenuItem>(mainframe, t).Checked).ToArray();
                    topMost = mainframe.TopMost;
                    hideWhenMinimized = mainframe.MainframeController.Preferences.HideWhenMinimized;
                });

                Assert.Equal(new[] { true, true, true }, checks);
                Assert.True(topMost);
                Assert.True(hideWhenMinimized);
            }
        }

        [Fact]
        public void ManualProxySavedFromThePreferencesDialogIsShownAgainAfterARestartAndUsed()
        {
            using (var harness = new LauncherHarness())
            {
                harness.OnDialog = dialog =>
                {
                    // The as cast gives null if the controller holds another model type.
                    ProxyServerPreferencesEditModel model = Find<ProxyServerPreferencesEditView>(dialog).Controller.Model as ProxyServerPreferencesEditModel;
                    model.ProxyMode = ProxyMode.Manual;
                    model.Address = "http://proxy.example";
                    model.Port = "8080";
                    model.UserName = "user";
                    model.Password = "secret";
                    Find<Button>(dialog, "okButton").PerformClick();
                    return true;
                };
                harness.Run(mainframe => Click(mainframe, "preferencesToolStripMenuItem"));

                string shown = null;
                WebProxy proxy = null;
                harness.OnDialog = dialog =>
                {
                    var view = Find<ProxyServerPreferencesEditView>(dialog);
                    shown = LauncherHarness.Field<RadioButton>(view, "radioButtonManualProxy").Checked + " " + LauncherHarness.Field<TextBox>(view, "textBoxProxyServerAddress").Text;
                    dialog.DialogResult = DialogResult.Cancel;
                    return true;
                };
                harness.Run(mainframe =>
                {
                    Click(mainframe, "preferencesToolStripMenuItem");
                    proxy = (WebProxy)mainframe.MainframeController.ApplicationCore.ServiceManager.GetService<UserCredentialManager>().GetProxy();
                });

                Assert.Equal("True http://proxy.example", shown);
                Assert.Equal(new Uri("http://proxy.example:8080/"), proxy.Address);
                Assert.Equal("secret", ((NetworkCredential)proxy.Credentials).Password);
                // Both dialogs were handled by OnDialog returning true, and no error dialog was
                // shown.
                Assert.Empty(harness.Dialogs);
            }
        }

        /// <summary>
        /// Failing cases are an empty address, port 70000 above 65535, an address with a space, and
        /// a password without a user name. Other modes pass even with port "x".
        /// </summary>
        [Theory]
        [InlineData(ProxyMode.Manual, "", "8080", "", "", "PreferencesValidation_ProxyServerAddress")]
        [InlineData(ProxyMode.Manual, "proxy.example", "70000", "", "", "PreferencesValidation_ProxyServerPort")]
        [InlineData(ProxyMode.Manual, "bad proxy", "8080", "", "", "PreferencesValidation_ProxyUriNotValid")]
        [InlineData(ProxyMode.Manual, "proxy.example", "8080", "", "secret", "PreferencesValidation_UsernameMissing")]
        [InlineData(ProxyMode.Manual, "http://proxy.example", "8080", "user", "", null)]
        [InlineData(ProxyMode.None, "", "x", "", "secret", null)]
        [InlineData(ProxyMode.InternetSettings, "", "x", "", "secret", null)]
        public void ValidateChecksOnlyTheManualProxy(ProxyMode mode, string address, string port, string userName, string password, string error)
        {
            var defaults = new XmlDocument();
            defaults.LoadXml(Resources.DefaultUserPreferences);
            // Each case gets its own new temp folder, so saved preferences are not shared between
            // cases.
            var preferences = new ApplicationPreferencesManager(new[] { defaults }, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "UserPreferences.xml"));
            var services = new ServiceManager();
            services.AddService(preferences);
            services.AddService(new UserCredentialManager());
            var model = new ProxyServerPreferencesEditModel(preferences, services.GetService<UserCredentialManager>())
            {
                ProxyMode = mode, Address = address, Port = port, UserName = userName, Password = password
            };
            string message = null;
            model.ValidationFailed += (sender, e) => message = e.Message;

            // Validate returns true and raises nothing on success. On failure the message is the
            // named resource string.
            Assert.Equal(error == null, model.Validate());
            Assert.Equal(error == null ? null : Resources.ResourceManager.GetString(error), message);
        }

        private static void Click(ApplicationLauncherMainframe mainframe, string menuItem)
        {
            LauncherHarness.Field<ToolStripMenuItem>(mainframe, menuItem).PerformClick();
        }

        private static T Find<T>(Control root, string name = null) where T : Control
        {
            // The direct children are searched first, then each child's subtree in turn. A null
            // name matches any control of the type.
            return root.Controls.OfType<T>().FirstOrDefault(c => name == null || c.Name == name)
                ?? root.Controls.Cast<Control>().Select(c => Find<T>(c, name)).FirstOrDefault(c => c != null);
        }
    }
}
