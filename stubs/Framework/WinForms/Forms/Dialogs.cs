// Replacement for the launcher framework's message dialogs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Nokia.CareSuite.WinForms.Forms
{
    /// <summary>
    /// A dialog with a message and buttons along the bottom.
    /// </summary>
    public class MessageDialogBase : Form
    {
        private readonly FlowLayoutPanel m_Buttons;

        protected MessageDialogBase(string title, string message)
        {
            Text = title;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 200);
            MessageLabel = new Label { Text = message, Dock = DockStyle.Top, AutoSize = false, Height = 80, Padding = new Padding(10), Name = "messageLabel" };
            m_Buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Height = 36 };
            Controls.Add(m_Buttons);
            Controls.Add(MessageLabel);
        }

        /// <summary>
        /// Gets the label showing the message.
        /// </summary>
        public Label MessageLabel { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            // The label grows to show the whole message at the dialog's width.
            MessageLabel.Height = Math.Max(MessageLabel.Height, MessageLabel.GetPreferredSize(new Size(MessageLabel.Width, 0)).Height);
            base.OnLoad(e);
        }

        protected Button AddButton(string text, DialogResult result)
        {
            var button = new Button { Text = text, DialogResult = result, Name = text.Replace("&", string.Empty) + "Button" };
            m_Buttons.Controls.Add(button);
            if (AcceptButton == null)
            {
                AcceptButton = button;
            }
            CancelButton = button;
            return button;
        }
    }

    /// <summary>
    /// Shows an error message.
    /// </summary>
    public class ErrorDialog : MessageDialogBase
    {
        public ErrorDialog(string title, string message)
            : base(title, message)
        {
            AddButton("OK", DialogResult.OK);
        }
    }

    /// <summary>
    /// Shows an error message with the details of its exception.
    /// </summary>
    public class ExceptionDialog : MessageDialogBase
    {
        public ExceptionDialog(string title, string message, Exception exception)
            : base(title, message)
        {
            ClientSize = new Size(520, 320);
            AddButton("OK", DialogResult.OK);
            if (exception != null)
            {
                var details = new TextBox
                {
                    Multiline = true,
                    ReadOnly = true,
                    ScrollBars = ScrollBars.Both,
                    Dock = DockStyle.Fill,
                    Name = "detailsTextBox",
                    Text = exception.ToString().Replace("\n", Environment.NewLine)
                };
                Controls.Add(details);
                details.BringToFront();
            }
        }
    }

    /// <summary>
    /// Asks the user, showing a message and an optional list of details.
    /// </summary>
    public class UserInteractionDialog : MessageDialogBase
    {
        public enum DialogCode
        {
            OK,
            OkConfirmationNeeded,
            OperationNotPossible
        }

        public enum DialogType
        {
            OK,
            Error,
            Information
        }

        public enum ChoiceSet
        {
            None,
            YesNo
        }

        public enum ChoiceCode
        {
            OK,
            Yes,
            No
        }

        public UserInteractionDialog(DialogCode code, DialogType type, string title, string message, List<string> details, ChoiceSet choices)
            : base(title, message)
        {
            if (choices == ChoiceSet.YesNo)
            {
                Button no = AddButton("&No", DialogResult.No);
                AddButton("&Yes", DialogResult.Yes);
                AcceptButton = null;
                // Escape declines.
                CancelButton = no;
            }
            else
            {
                AddButton("OK", DialogResult.OK);
            }
            if (details != null && details.Count > 0)
            {
                var list = new ListBox { Dock = DockStyle.Fill, Name = "detailsListBox" };
                list.Items.AddRange(details.ToArray());
                Controls.Add(list);
                list.BringToFront();
            }
        }

        /// <summary>
        /// Shows the dialog and tells the user's choice.
        /// </summary>
        public new ChoiceCode ShowDialog(IWin32Window owner)
        {
            switch (base.ShowDialog(owner))
            {
                case DialogResult.Yes:
                    return ChoiceCode.Yes;
                case DialogResult.OK:
                    return ChoiceCode.OK;
                default:
                    return ChoiceCode.No;
            }
        }
    }

    /// <summary>
    /// Shows the application's name, version and copyright over a background picture.
    /// </summary>
    public class AboutDialog : Form
    {
        public AboutDialog()
        {
            Text = "About " + ApplicationName;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = BackgroundBitmap != null ? BackgroundBitmap.Size : new Size(400, 250);
            BackgroundImage = BackgroundBitmap;
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Bottom, AutoSize = true, BackColor = Color.Transparent, Padding = new Padding(10) };
            panel.Controls.Add(new Label { Name = "applicationNameLabel", Text = ApplicationName, ForeColor = Color.White, AutoSize = true, Font = new Font(Font.FontFamily, 12f, FontStyle.Bold), BackColor = Color.Transparent });
            panel.Controls.Add(new Label { Name = "versionLabel", Text = VersionInfo, ForeColor = Color.White, AutoSize = true, BackColor = Color.Transparent });
            panel.Controls.Add(new Label { Name = "copyrightLabel", Text = ShortCopyrightText, ForeColor = Color.White, AutoSize = true, BackColor = Color.Transparent });
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "okButton" };
            panel.Controls.Add(ok);
            Controls.Add(panel);
            AcceptButton = ok;
            CancelButton = ok;
        }

        public static string ApplicationName { get; set; }

        public static string VersionInfo { get; set; }

        public static string ShortCopyrightText { get; set; }

        public static Bitmap BackgroundBitmap { get; set; }

        /// <summary>
        /// Gives the first three parts of a version, "1.2.3.4" gives "1.2.3".
        /// </summary>
        public static string ParseVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return string.Empty;
            }
            string[] parts = version.Split('.');
            return parts.Length > 3 ? string.Join(".", parts, 0, 3) : version;
        }
    }
}
