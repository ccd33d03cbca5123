namespace Nokia.CareSuite.ApplicationLauncher
{
    partial class ApplicationLaunchPlugInUI
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel rootTable;
        private global::Nokia.CareSuite.WinForms.Controls.GradientTableLayoutPanel tblNewVersionAvailable;
        private System.Windows.Forms.Label lblNewVersionAvailable;
        private System.Windows.Forms.Label lblSelectedApplicationDescription;
        private System.Windows.Forms.Panel pnlNewVersionAvailableImage;
        private System.Windows.Forms.Panel panel1;
        private global::Nokia.CareSuite.WinForms.Controls.UserControlList userControlList1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationLaunchPlugInUI));
            this.rootTable = new System.Windows.Forms.TableLayoutPanel();
            this.lblSelectedApplicationDescription = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tblNewVersionAvailable = new global::Nokia.CareSuite.WinForms.Controls.GradientTableLayoutPanel();
            this.lblNewVersionAvailable = new System.Windows.Forms.Label();
            this.pnlNewVersionAvailableImage = new System.Windows.Forms.Panel();
            this.userControlList1 = new global::Nokia.CareSuite.WinForms.Controls.UserControlList();
            this.rootTable.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tblNewVersionAvailable.SuspendLayout();
            this.SuspendLayout();
            // 
            // rootTable
            // 
            resources.ApplyResources(this.rootTable, "rootTable");
            this.rootTable.Controls.Add(this.tblNewVersionAvailable, 0, 1);
            this.rootTable.Controls.Add(this.lblSelectedApplicationDescription, 0, 2);
            this.rootTable.Controls.Add(this.panel1, 0, 0);
            this.rootTable.Name = "rootTable";
            // 
            // lblSelectedApplicationDescription
            // 
            resources.ApplyResources(this.lblSelectedApplicationDescription, "lblSelectedApplicationDescription");
            this.lblSelectedApplicationDescription.BackColor = System.Drawing.Color.WhiteSmoke;
            this.lblSelectedApplicationDescription.Name = "lblSelectedApplicationDescription";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.Controls.Add(this.userControlList1);
            this.panel1.Name = "panel1";
            // 
            // tblNewVersionAvailable
            // 
            this.tblNewVersionAvailable.BackColorGradientEnd = System.Drawing.Color.FromArgb(226, 227, 226);
            this.tblNewVersionAvailable.BackColorGradientEndSelected = System.Drawing.Color.White;
            this.tblNewVersionAvailable.BackColorGradientStart = System.Drawing.Color.White;
            this.tblNewVersionAvailable.BackColorGradientStartSelected = System.Drawing.Color.White;
            this.tblNewVersionAvailable.BorderColor = System.Drawing.Color.Black;
            this.tblNewVersionAvailable.BorderColorSelected = System.Drawing.Color.Black;
            resources.ApplyResources(this.tblNewVersionAvailable, "tblNewVersionAvailable");
            this.tblNewVersionAvailable.Controls.Add(this.lblNewVersionAvailable, 1, 0);
            this.tblNewVersionAvailable.Controls.Add(this.pnlNewVersionAvailableImage, 0, 0);
            this.tblNewVersionAvailable.DrawBorder = false;
            this.tblNewVersionAvailable.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.tblNewVersionAvailable.Name = "tblNewVersionAvailable";
            this.tblNewVersionAvailable.Selected = false;
            this.tblNewVersionAvailable.Click += new System.EventHandler(this.pnlNewVersionAvailableClick);
            // 
            // lblNewVersionAvailable
            // 
            resources.ApplyResources(this.lblNewVersionAvailable, "lblNewVersionAvailable");
            this.lblNewVersionAvailable.BackColor = System.Drawing.Color.Transparent;
            this.lblNewVersionAvailable.ForeColor = System.Drawing.Color.FromArgb(89, 90, 90);
            this.lblNewVersionAvailable.Name = "lblNewVersionAvailable";
            this.lblNewVersionAvailable.Click += new System.EventHandler(this.pnlNewVersionAvailableClick);
            // 
            // pnlNewVersionAvailableImage
            // 
            this.pnlNewVersionAvailableImage.BackgroundImage = global::Nokia.CareSuite.Properties.Resources.ApplicationUpdateAvailable;
            resources.ApplyResources(this.pnlNewVersionAvailableImage, "pnlNewVersionAvailableImage");
            this.pnlNewVersionAvailableImage.Name = "pnlNewVersionAvailableImage";
            this.pnlNewVersionAvailableImage.Click += new System.EventHandler(this.pnlNewVersionAvailableClick);
            // 
            // userControlList1
            // 
            resources.ApplyResources(this.userControlList1, "userControlList1");
            this.userControlList1.BackColor = System.Drawing.Color.Transparent;
            this.userControlList1.Name = "userControlList1";
            // 
            // ApplicationLaunchPlugInUI
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.rootTable);
            this.MinimumSize = new System.Drawing.Size(200, 200);
            this.Name = "ApplicationLaunchPlugInUI";
            this.rootTable.ResumeLayout(false);
            this.rootTable.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tblNewVersionAvailable.ResumeLayout(false);
            this.tblNewVersionAvailable.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
