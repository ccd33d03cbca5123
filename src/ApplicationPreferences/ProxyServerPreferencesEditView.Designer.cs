namespace Nokia.CareSuite.ApplicationPreferences
{
    partial class ProxyServerPreferencesEditView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ProxyServerPreferencesEditView ) );
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblProxyServerAddress = new System.Windows.Forms.Label();
            this.textBoxProxyServerAddress = new System.Windows.Forms.TextBox();
            this.lblProxyServerPort = new System.Windows.Forms.Label();
            this.textBoxProxyServerPort = new Nokia.CareSuite.WinForms.Controls.NumericTextBox();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lblProxyServerUserName = new System.Windows.Forms.Label();
            this.textBoxProxyServerUserName = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.lblProxyServerPassword = new System.Windows.Forms.Label();
            this.textBoxProxyServerPassword = new System.Windows.Forms.TextBox();
            this.radioButtonManualProxy = new Nokia.CareSuite.WinForms.Controls.CareSuiteRadioButton();
            this.radioButtonInternetSettings = new Nokia.CareSuite.WinForms.Controls.CareSuiteRadioButton();
            this.radioButtonNoProxy = new Nokia.CareSuite.WinForms.Controls.CareSuiteRadioButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources( this.tableLayoutPanel1, "tableLayoutPanel1" );
            this.tableLayoutPanel1.Controls.Add( this.tableLayoutPanel2, 0, 3 );
            this.tableLayoutPanel1.Controls.Add( this.tableLayoutPanel3, 0, 4 );
            this.tableLayoutPanel1.Controls.Add( this.tableLayoutPanel4, 0, 5 );
            this.tableLayoutPanel1.Controls.Add( this.radioButtonManualProxy, 0, 2 );
            this.tableLayoutPanel1.Controls.Add( this.radioButtonInternetSettings, 0, 1 );
            this.tableLayoutPanel1.Controls.Add( this.radioButtonNoProxy, 0, 0 );
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources( this.tableLayoutPanel2, "tableLayoutPanel2" );
            this.tableLayoutPanel2.Controls.Add( this.lblProxyServerAddress, 0, 0 );
            this.tableLayoutPanel2.Controls.Add( this.textBoxProxyServerAddress, 1, 0 );
            this.tableLayoutPanel2.Controls.Add( this.lblProxyServerPort, 2, 0 );
            this.tableLayoutPanel2.Controls.Add( this.textBoxProxyServerPort, 3, 0 );
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lblProxyServerAddress
            // 
            resources.ApplyResources( this.lblProxyServerAddress, "lblProxyServerAddress" );
            this.lblProxyServerAddress.Name = "lblProxyServerAddress";
            // 
            // textBoxProxyServerAddress
            // 
            this.textBoxProxyServerAddress.BackColor = System.Drawing.Color.White;
            resources.ApplyResources( this.textBoxProxyServerAddress, "textBoxProxyServerAddress" );
            this.textBoxProxyServerAddress.Name = "textBoxProxyServerAddress";
            this.textBoxProxyServerAddress.TextChanged += new System.EventHandler( this.OnAddressTextChanged );
            // 
            // lblProxyServerPort
            // 
            resources.ApplyResources( this.lblProxyServerPort, "lblProxyServerPort" );
            this.lblProxyServerPort.Name = "lblProxyServerPort";
            // 
            // textBoxProxyServerPort
            // 
            this.textBoxProxyServerPort.BackColor = System.Drawing.Color.White;
            resources.ApplyResources( this.textBoxProxyServerPort, "textBoxProxyServerPort" );
            this.textBoxProxyServerPort.Name = "textBoxProxyServerPort";
            this.textBoxProxyServerPort.TextChanged += new System.EventHandler( this.OnPortTextChanged );
            this.textBoxProxyServerPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.OnPortKeyPressed );
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources( this.tableLayoutPanel3, "tableLayoutPanel3" );
            this.tableLayoutPanel3.Controls.Add( this.lblProxyServerUserName, 0, 0 );
            this.tableLayoutPanel3.Controls.Add( this.textBoxProxyServerUserName, 1, 0 );
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // lblProxyServerUserName
            // 
            resources.ApplyResources( this.lblProxyServerUserName, "lblProxyServerUserName" );
            this.lblProxyServerUserName.Name = "lblProxyServerUserName";
            // 
            // textBoxProxyServerUserName
            // 
            this.textBoxProxyServerUserName.BackColor = System.Drawing.Color.White;
            resources.ApplyResources( this.textBoxProxyServerUserName, "textBoxProxyServerUserName" );
            this.textBoxProxyServerUserName.Name = "textBoxProxyServerUserName";
            this.textBoxProxyServerUserName.TextChanged += new System.EventHandler( this.OnUserNameTextChanged );
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources( this.tableLayoutPanel4, "tableLayoutPanel4" );
            this.tableLayoutPanel4.Controls.Add( this.lblProxyServerPassword, 0, 0 );
            this.tableLayoutPanel4.Controls.Add( this.textBoxProxyServerPassword, 1, 0 );
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // lblProxyServerPassword
            // 
            resources.ApplyResources( this.lblProxyServerPassword, "lblProxyServerPassword" );
            this.lblProxyServerPassword.Name = "lblProxyServerPassword";
            // 
            // textBoxProxyServerPassword
            // 
            this.textBoxProxyServerPassword.BackColor = System.Drawing.Color.White;
            resources.ApplyResources( this.textBoxProxyServerPassword, "textBoxProxyServerPassword" );
            this.textBoxProxyServerPassword.Name = "textBoxProxyServerPassword";
            this.textBoxProxyServerPassword.TextChanged += new System.EventHandler( this.OnPasswordTextChanged );
            // 
            // radioButtonManualProxy
            // 
            resources.ApplyResources( this.radioButtonManualProxy, "radioButtonManualProxy" );
            this.radioButtonManualProxy.Name = "radioButtonManualProxy";
            this.radioButtonManualProxy.TabStop = true;
            this.radioButtonManualProxy.UseVisualStyleBackColor = true;
            this.radioButtonManualProxy.CheckedChanged += new System.EventHandler( this.OnManualProxyCheckedChanged );
            // 
            // radioButtonInternetSettings
            // 
            this.radioButtonInternetSettings.AllowDrop = true;
            resources.ApplyResources( this.radioButtonInternetSettings, "radioButtonInternetSettings" );
            this.radioButtonInternetSettings.Name = "radioButtonInternetSettings";
            this.radioButtonInternetSettings.TabStop = true;
            this.radioButtonInternetSettings.UseVisualStyleBackColor = true;
            this.radioButtonInternetSettings.CheckedChanged += new System.EventHandler( this.OnInternetSettingsCheckedChanged );
            // 
            // radioButtonNoProxy
            // 
            resources.ApplyResources( this.radioButtonNoProxy, "radioButtonNoProxy" );
            this.radioButtonNoProxy.Name = "radioButtonNoProxy";
            this.radioButtonNoProxy.TabStop = true;
            this.radioButtonNoProxy.UseVisualStyleBackColor = true;
            this.radioButtonNoProxy.CheckedChanged += new System.EventHandler( this.OnNoProxyCheckedChanged );
            // 
            // ProxyServerPreferencesEditView
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add( this.tableLayoutPanel1 );
            this.Name = "ProxyServerPreferencesEditView";
            this.tableLayoutPanel1.ResumeLayout( false );
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout( false );
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout( false );
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout( false );
            this.tableLayoutPanel4.PerformLayout();
            this.ResumeLayout( false );
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblProxyServerAddress;
        private System.Windows.Forms.TextBox textBoxProxyServerAddress;
        private System.Windows.Forms.Label lblProxyServerPort;
        private Nokia.CareSuite.WinForms.Controls.NumericTextBox textBoxProxyServerPort;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblProxyServerUserName;
        private System.Windows.Forms.TextBox textBoxProxyServerUserName;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Label lblProxyServerPassword;
        private System.Windows.Forms.TextBox textBoxProxyServerPassword;
        private Nokia.CareSuite.WinForms.Controls.CareSuiteRadioButton radioButtonManualProxy;
        private Nokia.CareSuite.WinForms.Controls.CareSuiteRadioButton radioButtonInternetSettings;
        private Nokia.CareSuite.WinForms.Controls.CareSuiteRadioButton radioButtonNoProxy;
    }
}
