namespace Nokia.CareSuite.ApplicationLauncher
{
    partial class ApplicationUpdateInfoDisplay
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationUpdateInfoDisplay));
            this.tblRoot = new Nokia.CareSuite.WinForms.Controls.GradientTableLayoutPanel();
            this.picApplicationIcon = new System.Windows.Forms.Panel();
            this.lblApplicationName = new Nokia.CareSuite.WinForms.Controls.CareSuiteLabel();
            this.lblApplicationVersion = new Nokia.CareSuite.WinForms.Controls.CareSuiteLabel();
            this.lblUpdateStatus = new Nokia.CareSuite.WinForms.Controls.CareSuiteLabel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnAction = new System.Windows.Forms.Button();
            this.tblRoot.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblRoot
            // 
            this.tblRoot.BackColorGradientEnd = System.Drawing.Color.FromArgb(242, 242, 242);
            this.tblRoot.BackColorGradientEndSelected = System.Drawing.Color.FromArgb(182, 227, 243);
            this.tblRoot.BackColorGradientStart = System.Drawing.Color.White;
            this.tblRoot.BackColorGradientStartSelected = System.Drawing.Color.FromArgb(214, 240, 251);
            this.tblRoot.BorderColor = System.Drawing.Color.FromArgb(217, 217, 217);
            this.tblRoot.BorderColorSelected = System.Drawing.Color.FromArgb(217, 217, 217);
            resources.ApplyResources(this.tblRoot, "tblRoot");
            this.tblRoot.Controls.Add(this.picApplicationIcon, 0, 0);
            this.tblRoot.Controls.Add(this.lblApplicationName, 1, 0);
            this.tblRoot.Controls.Add(this.lblApplicationVersion, 1, 1);
            this.tblRoot.Controls.Add(this.progressBar, 2, 1);
            this.tblRoot.Controls.Add(this.lblUpdateStatus, 1, 2);
            this.tblRoot.Controls.Add(this.btnAction, 3, 0);
            this.tblRoot.DrawBorder = true;
            this.tblRoot.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.tblRoot.Name = "tblRoot";
            this.tblRoot.Selected = false;
            this.tblRoot.TabStop = true;
            // 
            // picApplicationIcon
            // 
            resources.ApplyResources(this.picApplicationIcon, "picApplicationIcon");
            this.picApplicationIcon.Name = "picApplicationIcon";
            this.tblRoot.SetRowSpan(this.picApplicationIcon, 3);
            // 
            // lblApplicationName
            // 
            resources.ApplyResources(this.lblApplicationName, "lblApplicationName");
            this.lblApplicationName.BackColor = System.Drawing.Color.Transparent;
            this.lblApplicationName.Name = "lblApplicationName";
            this.lblApplicationName.TabStop = false;
            this.lblApplicationName.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.tblRoot.SetColumnSpan(this.lblApplicationName, 2);
            // 
            // lblApplicationVersion
            // 
            resources.ApplyResources(this.lblApplicationVersion, "lblApplicationVersion");
            this.lblApplicationVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblApplicationVersion.Name = "lblApplicationVersion";
            this.lblApplicationVersion.TabStop = false;
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            // 
            // lblUpdateStatus
            // 
            resources.ApplyResources(this.lblUpdateStatus, "lblUpdateStatus");
            this.lblUpdateStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblUpdateStatus.Name = "lblUpdateStatus";
            this.lblUpdateStatus.TabStop = false;
            this.tblRoot.SetColumnSpan(this.lblUpdateStatus, 2);
            // 
            // btnAction
            // 
            resources.ApplyResources(this.btnAction, "btnAction");
            this.btnAction.Name = "btnAction";
            this.btnAction.UseVisualStyleBackColor = true;
            this.tblRoot.SetRowSpan(this.btnAction, 3);
            this.btnAction.Click += new System.EventHandler(this.OnActionButtonClick);
            // 
            // ApplicationUpdateInfoDisplay
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tblRoot);
            this.MinimumSize = new System.Drawing.Size(400, 66);
            this.Name = "ApplicationUpdateInfoDisplay";
            this.tblRoot.ResumeLayout(false);
            this.tblRoot.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Nokia.CareSuite.WinForms.Controls.GradientTableLayoutPanel tblRoot;
        private System.Windows.Forms.Panel picApplicationIcon;
        private Nokia.CareSuite.WinForms.Controls.CareSuiteLabel lblApplicationName;
        private Nokia.CareSuite.WinForms.Controls.CareSuiteLabel lblApplicationVersion;
        private Nokia.CareSuite.WinForms.Controls.CareSuiteLabel lblUpdateStatus;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btnAction;
    }
}
