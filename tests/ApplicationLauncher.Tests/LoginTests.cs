using System.Collections.Generic;
using System.Windows.Forms;
using Nokia.CareSuite.ServiceToolFramework.UserCredentialManagement;
using Nokia.CareSuite.WinForms.Forms;
using Xunit;

namespace Nokia.CareSuite.ApplicationLauncher.Tests
{
    public class LoginTests
    {
        [Fact]
        public void RefusedLoginKeepsTheDialogOpenAndAnAcceptedOneLetsTheCheckRunWithIt()
        {
            using (var harness = new LauncherHarness())
            {
                UpdateFixture.Create(harness, UpdateFixture.Packet("2014.1.0.0"), "anna:secret");
                var errors = new List<string>();
                harness.OnDialog = dialog => Answer(dialog, errors, false, "wrong", "secret");
                string firstAction = null, status = null;
                UserCredential credential = null;
                harness.Run(mainframe =>
                {
                    ApplicationUpdateInfoDisplay display = UpdateFixture.ShowDisplay(mainframe);
                    firstAction = LauncherHarness.Field<Button>(display, "btnAction").Text;
                    UpdateFixture.Click(display);
                    LauncherHarness.WaitFor(() => !display.UpdateLock);
                    status = UpdateFixture.Status(display);
                    credential = mainframe.MainframeController.ApplicationCore.ServiceManager.GetService<UserCredentialManager>().GetCredentials(42);
                });

                Assert.Equal("Login", firstAction);
                Assert.Equal(new[] { "The user name or the password is not correct." }, errors);
                Assert.Equal("Demo Tool new version available: 2014.1.0.0", status);
                Assert.Equal("anna", credential.Login);
            }
        }

        [Fact]
        public void RememberedLoginFillsTheDialogNextTimeAndIsSavedForItsGroupIgnoringCase()
        {
            using (var harness = new LauncherHarness())
            {
                UpdateFixture.Create(harness, UpdateFixture.Packet("2014.1.0.0"), "anna:secret", "Main", "Other");
                harness.OnDialog = dialog => Answer(dialog, new List<string>(), true, "secret");
                harness.Run(mainframe => UpdateFixture.Click(UpdateFixture.ShowDisplay(mainframe)));

                string[] filled = null;
                bool main = false, other = true;
                harness.OnDialog = dialog =>
                {
                    filled = new[] { Text(dialog, "userNameTextBox"), Text(dialog, "passwordTextBox") };
                    dialog.DialogResult = DialogResult.Cancel;
                    return true;
                };
                harness.Run(mainframe =>
                {
                    ApplicationUpdateInfoDisplay display = UpdateFixture.ShowDisplay(mainframe);
                    UpdateFixture.Click(display);
                    var updates = LauncherHarness.Field<ApplicationUpdatePlugInUI>(mainframe, "applicationUpdatePlugInUI");
                    var controller = LauncherHarness.Field<ApplicationUpdatePlugInController>(updates, "controller");
                    main = controller.CheckSavedCredentials(display, 42, "MAIN");
                    other = controller.CheckSavedCredentials(display, 42, "Other");
                });

                Assert.Equal(new[] { "anna", "secret" }, filled);
                Assert.True(main);
                Assert.False(other);
            }
        }

        /// <summary>
        /// Logs in as anna with the passwords in turn, noting the error the dialog shows after
        /// each refused one.
        /// </summary>
        private static bool Answer(Form dialog, List<string> errors, bool remember, params string[] passwords)
        {
            var login = dialog as CareSuiteLoginDialog;
            if (login == null)
            {
                return false;
            }
            if (login.DialogResult != DialogResult.None)
            {
                return true;
            }
            Control error = dialog.Controls.Find("errorLabel", true)[0];
            if (error.Visible)
            {
                errors.Add(error.Text);
            }
            login.SetCredentials("anna", passwords[errors.Count]);
            ((CheckBox)dialog.Controls.Find("rememberCheckBox", true)[0]).Checked = remember;
            ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
            return true;
        }

        private static string Text(Form dialog, string name)
        {
            return dialog.Controls.Find(name, true)[0].Text;
        }
    }
}
