// Replacement for the launcher framework's preferences dialog: shows every registered preference
// editor; OK validates and saves each, Cancel drops the changes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Nokia.CareSuite.Framework.Preferences;
using Nokia.CareSuite.Framework.Preferences.Editing;
using Nokia.CareSuite.WinForms.Forms;

namespace Nokia.CareSuite.ApplicationUI
{
    /// <summary>
    /// The preferences dialog.
    /// </summary>
    public class PreferencesDialog : Form
    {
        private readonly List<PreferenceEditView> m_Views;

        public PreferencesDialog(ApplicationPreferencesManager preferencesManager)
        {
            Text = "Preferences";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var layout = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Dock = DockStyle.Fill,
                Padding = new Padding(8)
            };
            m_Views = PreferenceEditViewInstantiator.CreateViews(preferencesManager);
            foreach (PreferenceEditView view in m_Views)
            {
                view.Initialize();
                view.Register();
                view.Controller.Model.ValidationFailed += OnValidationFailed;
                layout.Controls.Add(view);
            }

            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right };
            var cancelButton = new Button { Text = "Cancel", Name = "cancelButton", DialogResult = DialogResult.Cancel };
            var okButton = new Button { Text = "OK", Name = "okButton" };
            okButton.Click += OnOkClick;
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            layout.Controls.Add(buttons);
            Controls.Add(layout);
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (PreferenceEditView view in m_Views)
            {
                if (DialogResult != DialogResult.OK)
                {
                    view.Controller.Model.CancelChanges();
                }
                view.Controller.Model.ValidationFailed -= OnValidationFailed;
                view.Unregister();
            }
            base.OnFormClosed(e);
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            foreach (PreferenceEditView view in m_Views)
            {
                if (!view.Controller.Model.Validate())
                {
                    return;
                }
            }
            foreach (PreferenceEditView view in m_Views)
            {
                view.Controller.Model.SavePreferences();
            }
            DialogResult = DialogResult.OK;
        }

        private void OnValidationFailed(object sender, PreferenceDataValidationErrorEventArgs e)
        {
            using (var errorDialog = new ErrorDialog(Text, e.Message))
            {
                errorDialog.ShowDialog(this);
            }
        }
    }
}
