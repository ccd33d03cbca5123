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
                // The first attempt uses the wrong password and the second the right one. Answer
                // picks by the number of errors seen so far.
                harness.OnDialog = dialog => Answer(dialog, errors, false, "wrong", "secret");
                string action = null, status = null;
                UserCredential credential = null;
                UpdateFixture.Run(harness, display =>
                {
                    action = LauncherHarness.Field<Button>(display, "btnAction").Text;
                    status = UpdateFixture.Click(display);
                    credential = UpdateFixture.Service<UserCredentialManager>(display).GetCredentials(42);
                });

                // Before logging in, the action button offers Login.
                Assert.Equal("Login", action);
                // Exactly one error means the login was refused once and then accepted.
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
                UpdateFixture.Run(harness, display => UpdateFixture.Click(display));

                string[] filled = null;
                bool main = false, other = true;
                harness.OnDialog = dialog =>
                {
                    filled = new[] { Text(dialog, "userNameTextBox"), Text(dialog, "passwordTextBox") };
                    // Cancel closes the dialog once the filled-in fields have been read.
                    dialog.DialogResult = DialogResult.Cancel;
                    return true;
                };
                UpdateFixture.Run(harness, display =>
                {
                    UpdateFixture.Click(display);
                    // "MAIN" must match the saved group "Main" ignoring case. "Other" has no saved
                    // login.
                    main = UpdateFixture.Controller(display).CheckSavedCredentials(display, 42, "MAIN");
                    other = UpdateFixture.Controller(display).CheckSavedCredentials(display, 42, "Other");
                });

                Assert.Equal(new[] { "anna", "secret" }, filled);
                Assert.True(main);
                Assert.False(other);
            }
        }

        /// <summary>
        /// Logs in as anna with the passwords in turn, noting the error shown after a refused one.
        /// </summary>
        private static bool Answer(Form dialog, List<string> errors, bool remember, params string[] passwords)
        {
            var login = dialog as CareSuiteLoginDialog;
            // A dialog that is not a login is not handled. A login already answered is handled
            // without answering again.
            if (login == null || login.DialogResult != DialogResult.None)
            {
                return login != null;
            }
            Control error = dialog.Controls.Find("errorLabel", true)[0];
            if (error.Visible)
            {
                errors.Add(error.Text);
            }
            // Once there are more refusals than passwords, the index runs past the array and
            // throws.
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
