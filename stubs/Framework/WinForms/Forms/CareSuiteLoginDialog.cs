// Replacement for the launcher framework's login dialog.
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Nokia.CareSuite.WinForms.Model;
using Nokia.Enterprise.Repository;

namespace Nokia.CareSuite.WinForms.Forms
{
    /// <summary>
    /// Asks for the server configuration, user name and password.
    /// </summary>
    public class CareSuiteLoginDialog : Form
    {
        private readonly ComboBox m_Servers = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Name = "serverComboBox", Width = 220 };
        private readonly TextBox m_UserName = new TextBox { Name = "userNameTextBox", Width = 220 };
        private readonly TextBox m_Password = new TextBox { Name = "passwordTextBox", Width = 220, UseSystemPasswordChar = true };
        private readonly CheckBox m_Remember = new CheckBox { Name = "rememberCheckBox", Text = "Remember", AutoSize = true };
        private readonly Label m_Error = new Label { Name = "errorLabel", ForeColor = Color.Firebrick, AutoSize = true, Visible = false };

        public CareSuiteLoginDialog(ServerConfiguration[] servers, string userName, string userGroup, string applicationName, Icon icon)
        {
            Text = applicationName;
            Icon = icon;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10), Dock = DockStyle.Fill };
            layout.Controls.Add(new Label { Text = "User group:", AutoSize = true }, 0, 0);
            layout.Controls.Add(m_Servers, 1, 0);
            layout.Controls.Add(new Label { Text = "User name:", AutoSize = true }, 0, 1);
            layout.Controls.Add(m_UserName, 1, 1);
            layout.Controls.Add(new Label { Text = "Password:", AutoSize = true }, 0, 2);
            layout.Controls.Add(m_Password, 1, 2);
            layout.Controls.Add(m_Remember, 1, 3);
            layout.Controls.Add(m_Error, 0, 4);
            layout.SetColumnSpan(m_Error, 2);
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            var cancel = new Button { Text = "Cancel", Name = "cancelButton", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", Name = "okButton", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            layout.Controls.Add(buttons, 0, 5);
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;

            m_Servers.Items.AddRange(servers);
            m_Servers.SelectedIndexChanged += OnSelectedServerChanged;
            if (servers.Length > 0)
            {
                int index = Array.FindIndex(servers, s => s.Name == userGroup);
                m_Servers.SelectedIndex = index < 0 ? 0 : index;
            }
            m_UserName.Text = userName;
        }

        /// <summary>
        /// Raised when another server configuration is chosen.
        /// </summary>
        public event EventHandler SelectedServerConfigurationChanged;

        public ServerConfiguration SelectedServerConfiguration
        {
            get { return m_Servers.SelectedItem as ServerConfiguration; }
        }

        public bool RememberCredentiials
        {
            get { return m_Remember.Checked; }
        }

        public bool ErrorFieldVisible
        {
            set { m_Error.Visible = value; }
        }

        public string ErrorFieldText
        {
            set { m_Error.Text = value; }
        }

        /// <summary>
        /// Fills the user name and password.
        /// </summary>
        public void SetCredentials(string login, string password)
        {
            m_UserName.Text = login;
            m_Password.Text = password;
        }

        /// <summary>
        /// Gets what the user entered.
        /// </summary>
        public LoginInfo GetLoginInfo()
        {
            return new LoginInfo(m_UserName.Text, m_Password.Text, SelectedServerConfiguration);
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <returns>What the user entered, or null when cancelled.</returns>
        public new LoginInfo ShowDialog(IWin32Window owner)
        {
            return base.ShowDialog(owner) == DialogResult.OK ? GetLoginInfo() : null;
        }

        /// <summary>
        /// Gives the title and text that tell the user why a login failed.
        /// </summary>
        public static string[] TranslateLoginException(Exception exception)
        {
            if (exception is UnauthorizedAccessException)
            {
                return new[] { "Login failed", exception.Message };
            }
            if (exception is WebException)
            {
                return new[] { "Server not reachable", "The sign-in server cannot be reached: " + exception.Message };
            }
            return new[] { "Login error", exception.Message };
        }

        private void OnSelectedServerChanged(object sender, EventArgs e)
        {
            EventHandler handler = SelectedServerConfigurationChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
