using System;
using System.Linq;
using System.Windows.Forms;
using Nokia.CareSuite.ApplicationLauncher;
using Nokia.CareSuite.Framework.Preferences.Editing;
using Nokia.CareSuite.WinForms;
using Nokia.CareSuite.WinForms.Controls;
using Nokia.CareSuite.Framework.Model;

namespace Nokia.CareSuite.ApplicationPreferences
{
    /// <summary>
    /// This class implements a user control used for viewing and editing the proxy server  preferences.
    /// </summary>
    public partial class ProxyServerPreferencesEditView : Framework.Preferences.PreferenceEditView
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the ProxyServerPreferencesEditView class.
        /// </summary>
        public ProxyServerPreferencesEditView()
        {
            // The parameterless constructor leaves m_Model null. Initialize, Register, Unregister
            // and every input handler dereference it, so this form only supports layout, not
            // editing.
            InitializeComponent();

            InitializeTheme();
        }

        /// <summary>
        /// Initializes a new instance of the ProxyServerPreferencesEditView class.
        /// </summary>
        /// <param name="controller">The controller.</param>
        public ProxyServerPreferencesEditView( ProxyServerPreferencesEditController controller )
            : base( controller )
        {
            // This constructor needs a controller whose Model is a
            // ProxyServerPreferencesEditModel. Another model type leaves m_Model null, and the
            // next line then throws.
            m_Model = Controller.Model as ProxyServerPreferencesEditModel;
            // The handlers are attached before InitializeComponent. Designer-raised TextChanged or
            // CheckedChanged events therefore reach a model that is already subscribed.
            m_Model.DataChanged += new EventHandler<EventArgs>( OnDataChanged );
            m_Model.ValidationFailed += new EventHandler<PreferenceDataValidationErrorEventArgs>( OnValidationFailed );

            InitializeComponent();

            InitializeTheme();
        }

        #endregion Constructors and Destructors

        #region Public Methods

        /// <summary>
        /// Performs the one-time initialization of the view. This method is called once after construction for the lifetime of the view.
        /// <para>Called by the hosting framework after the preference edit view has been created.</para>
        /// </summary>
        public override void Initialize()
        {
            // Setting Checked raises the matching CheckedChanged handler. That handler writes
            // ProxyMode back to the model and enables or disables the four text boxes. An unknown
            // mode checks no button and leaves the boxes in their designer state.
            switch ( m_Model.ProxyMode )
            {
                case ProxyMode.None:
                    radioButtonNoProxy.Checked = true;
                    break;
                case ProxyMode.InternetSettings:
                    radioButtonInternetSettings.Checked = true;
                    break;
                case ProxyMode.Manual:
                    radioButtonManualProxy.Checked = true;
                    break;
                default:
                    break;
            }
            // Each Text assignment raises its TextChanged handler, which writes the same value
            // back into the model.
            textBoxProxyServerAddress.Text = m_Model.Address;
            textBoxProxyServerPassword.Text = m_Model.Password;
            // OnPortTextChanged stores this only if it parses as an Int32 or is empty. Any other
            // stored text is shown but not written back.
            textBoxProxyServerPort.Text = m_Model.Port;
            textBoxProxyServerUserName.Text = m_Model.UserName;
        }

        /// <summary>
        /// Registers this instance.
        /// <para>Performs any necessary event handler registrations with the preference edit view's model.</para>
        /// </summary>
        public override void Register()
        {
            m_Model.DataChanged += new EventHandler<EventArgs>( OnDataChanged );
            m_Model.ValidationFailed += new EventHandler<PreferenceDataValidationErrorEventArgs>( OnValidationFailed );
        }

        /// <summary>
        /// Unregisters this instance.
        /// <para>Performs any necessary event handler un-registrations with the preference edit view's model.</para>
        /// </summary>
        public override void Unregister()
        {
            // Removal with a new delegate works because delegates compare equal by target and
            // method. Each removal drops one matching subscription.
            m_Model.DataChanged -= new EventHandler<EventArgs>( OnDataChanged );
            m_Model.ValidationFailed -= new EventHandler<PreferenceDataValidationErrorEventArgs>( OnValidationFailed );
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// All three radio buttons share the one CareSuiteRadioButtonAdapter instance.
        /// </summary>
        private void InitializeTheme()
        {
            radioButtonInternetSettings.Adapter = CareSuiteRadioButtonAdapter.Instance;
            radioButtonManualProxy.Adapter = CareSuiteRadioButtonAdapter.Instance;
            radioButtonNoProxy.Adapter = CareSuiteRadioButtonAdapter.Instance;
        }

        /// <summary>
        /// Handles the DataChanged event fired from the edit model associated with this view.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A EventArgs that contains the event data.</param>
        private void OnDataChanged( object sender, EventArgs e )
        {
            FireDataChangedEvent();
        }

        /// <summary>
        /// Handles the ValidationFailed event fired from the edit model associated with this view.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">A PreferenceDataValidationErrorEventArgs that contains the event data.</param>
        private void OnValidationFailed( object sender, PreferenceDataValidationErrorEventArgs e )
        {
        }

        /// <summary>
        /// Handles the TextChanged event of the textBoxProxyServerAddress control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnAddressTextChanged( object sender, EventArgs e )
        {
            // update the model
            m_Model.Address = textBoxProxyServerAddress.Text;
        }

        /// <summary>
        /// Handles the TextChanged event of the textBoxProxyServerPort control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnPortTextChanged( object sender, EventArgs e )
        {
            int lParsedPort;
            // Int32.TryParse with default styles accepts a sign and surrounding whitespace. "8080"
            // and " -1 " are stored, "80a" is not, and the empty string is also stored. A rejected
            // change leaves the model holding the last accepted text.
            Boolean lParseSuccessfull = Int32.TryParse( textBoxProxyServerPort.Text, out lParsedPort );
            //Ensure the supplied text is valid.
            if ( lParseSuccessfull || String.IsNullOrEmpty( textBoxProxyServerPort.Text ) )
            {
                //update the model
                m_Model.Port = textBoxProxyServerPort.Text;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the textBoxProxyServerUserName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnUserNameTextChanged( object sender, EventArgs e )
        {
            // update the model
            m_Model.UserName = textBoxProxyServerUserName.Text;
        }

        /// <summary>
        /// Handles the TextChanged event of the textBoxProxyServerPassword control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnPasswordTextChanged( object sender, EventArgs e )
        {
            // update the model
            m_Model.Password = textBoxProxyServerPassword.Text;
        }

        /// <summary>
        /// Handles the event of pressing a key in the port text box
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnPortKeyPressed( object sender, KeyPressEventArgs e )
        {
            // update the model, with the same check as a text change
            OnPortTextChanged( sender, e );
        }

        /// <summary>
        /// Handles the CheckedChanged event of the radioButtonManualProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnManualProxyCheckedChanged( object sender, EventArgs e )
        {
            // CheckedChanged also fires on the button being unchecked. Only the newly checked
            // button acts, so each switch updates the model once.
            if ( radioButtonManualProxy.Checked )
            {
                //update the model
                m_Model.ProxyMode = ProxyMode.Manual;
                // Only manual mode enables the address, port, user name and password boxes. Their
                // values stay in the model while they are disabled.
                textBoxProxyServerAddress.Enabled = true;
                textBoxProxyServerPassword.Enabled = true;
                textBoxProxyServerPort.Enabled = true;
                textBoxProxyServerUserName.Enabled = true;
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the radioButtonNoProxy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnNoProxyCheckedChanged( object sender, EventArgs e )
        {
            if ( radioButtonNoProxy.Checked )
            {
                //update the model
                m_Model.ProxyMode = ProxyMode.None;
                // With no proxy the entry boxes are disabled but not cleared.
                textBoxProxyServerAddress.Enabled = false;
                textBoxProxyServerPassword.Enabled = false;
                textBoxProxyServerPort.Enabled = false;
                textBoxProxyServerUserName.Enabled = false;
            }
        }

        /// <summary>
        /// Handles the CheckedChanged event of the radioButtonInternetSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnInternetSettingsCheckedChanged( object sender, EventArgs e )
        {
            if ( radioButtonInternetSettings.Checked )
            {
                //update the model
                m_Model.ProxyMode = ProxyMode.InternetSettings;
                // Internet-settings mode disables the manual entry boxes in the same way as
                // no-proxy mode.
                textBoxProxyServerAddress.Enabled = false;
                textBoxProxyServerPassword.Enabled = false;
                textBoxProxyServerPort.Enabled = false;
                textBoxProxyServerUserName.Enabled = false;
            }
        }

        #endregion Private Methods

        #region Private Fields

        private ProxyServerPreferencesEditModel m_Model = null;

        #endregion Private Fields
    }
}
