namespace DrateLix
{
    internal partial class AboutBox
    {
        private System.ComponentModel.IContainer components = null;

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
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.linkCompanyWebsite = new DevExpress.XtraEditors.HyperlinkLabelControl();
            this.linkOpenSourceLicenses = new DevExpress.XtraEditors.HyperlinkLabelControl();
            this.lblCopyright = new DevExpress.XtraEditors.LabelControl();
            this.lblCompanyName = new DevExpress.XtraEditors.LabelControl();
            this.lblAppName = new DevExpress.XtraEditors.LabelControl();
            this.lblProductVersion = new DevExpress.XtraEditors.LabelControl();
            this.pictureEdit = new DevExpress.XtraEditors.PictureEdit();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.itemPicture = new DevExpress.XtraLayout.LayoutControlItem();
            this.itemProductVersion = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.itemCompanyName = new DevExpress.XtraLayout.LayoutControlItem();
            this.itemCopyright = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.itemCompanyWebsiteLink = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemProductVersion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemCompanyName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemCopyright)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemCompanyWebsiteLink)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.linkCompanyWebsite);
            this.layoutControl1.Controls.Add(this.linkOpenSourceLicenses);
            this.layoutControl1.Controls.Add(this.lblCopyright);
            this.layoutControl1.Controls.Add(this.lblCompanyName);
            this.layoutControl1.Controls.Add(this.lblAppName);
            this.layoutControl1.Controls.Add(this.lblProductVersion);
            this.layoutControl1.Controls.Add(this.pictureEdit);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(406, 165);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // linkCompanyWebsite
            // 
            this.linkCompanyWebsite.Location = new System.Drawing.Point(6, 146);
            this.linkCompanyWebsite.Name = "linkCompanyWebsite";
            this.linkCompanyWebsite.Size = new System.Drawing.Size(66, 13);
            this.linkCompanyWebsite.StyleController = this.layoutControl1;
            this.linkCompanyWebsite.TabIndex = 10;
            this.linkCompanyWebsite.Text = "www.dratara.example";
            this.linkCompanyWebsite.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.linkCompanyWebsite_HyperlinkClick);
            // 
            // linkOpenSourceLicenses
            // 
            this.linkOpenSourceLicenses.Location = new System.Drawing.Point(301, 146);
            this.linkOpenSourceLicenses.Name = "linkOpenSourceLicenses";
            this.linkOpenSourceLicenses.Size = new System.Drawing.Size(99, 13);
            this.linkOpenSourceLicenses.StyleController = this.layoutControl1;
            this.linkOpenSourceLicenses.TabIndex = 9;
            this.linkOpenSourceLicenses.Text = "OpenSourceLicenses";
            this.linkOpenSourceLicenses.Click += new System.EventHandler(this.linkOpenSourceLicenses_Click);
            // 
            // lblCopyright
            // 
            this.lblCopyright.Appearance.Options.UseTextOptions = true;
            this.lblCopyright.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblCopyright.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblCopyright.Location = new System.Drawing.Point(235, 97);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(51, 13);
            this.lblCopyright.StyleController = this.layoutControl1;
            this.lblCopyright.TabIndex = 8;
            this.lblCopyright.Text = "Copryright";
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.Appearance.Options.UseTextOptions = true;
            this.lblCompanyName.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblCompanyName.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblCompanyName.Location = new System.Drawing.Point(205, 73);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Size = new System.Drawing.Size(111, 13);
            this.lblCompanyName.StyleController = this.layoutControl1;
            this.lblCompanyName.TabIndex = 7;
            this.lblCompanyName.Text = "Dratara sp.  z o.o. sp. k.";
            // 
            // lblAppName
            // 
            this.lblAppName.Appearance.Font = new System.Drawing.Font("Tahoma", 25F);
            this.lblAppName.Appearance.Options.UseFont = true;
            this.lblAppName.Location = new System.Drawing.Point(180, 6);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.Size = new System.Drawing.Size(162, 40);
            this.lblAppName.StyleController = this.layoutControl1;
            this.lblAppName.TabIndex = 6;
            this.lblAppName.Text = "DrateLix";
            // 
            // lblProductVersion
            // 
            this.lblProductVersion.Appearance.Font = new System.Drawing.Font("Tahoma", 12F);
            this.lblProductVersion.Appearance.Options.UseFont = true;
            this.lblProductVersion.Appearance.Options.UseTextOptions = true;
            this.lblProductVersion.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblProductVersion.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.lblProductVersion.Location = new System.Drawing.Point(234, 50);
            this.lblProductVersion.Name = "lblProductVersion";
            this.lblProductVersion.Size = new System.Drawing.Size(53, 19);
            this.lblProductVersion.StyleController = this.layoutControl1;
            this.lblProductVersion.TabIndex = 5;
            this.lblProductVersion.Text = "Version";
            // 
            // pictureEdit
            // 
            this.pictureEdit.EditValue = global::DrateLix.Properties.Resources.dratelix_logo;
            this.pictureEdit.Location = new System.Drawing.Point(6, 6);
            this.pictureEdit.Name = "pictureEdit";
            this.pictureEdit.Properties.ReadOnly = true;
            this.pictureEdit.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.pictureEdit.Properties.ShowMenu = false;
            this.pictureEdit.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Stretch;
            this.pictureEdit.Size = new System.Drawing.Size(112, 112);
            this.pictureEdit.StyleController = this.layoutControl1;
            this.pictureEdit.TabIndex = 4;
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemPicture,
            this.itemProductVersion,
            this.layoutControlItem1,
            this.itemCompanyName,
            this.itemCopyright,
            this.layoutControlItem2,
            this.itemCompanyWebsiteLink});
            this.Root.Name = "Root";
            this.Root.Padding = new DevExpress.XtraLayout.Utils.Padding(4, 4, 4, 4);
            this.Root.Size = new System.Drawing.Size(406, 165);
            this.Root.TextVisible = false;
            // 
            // itemPicture
            // 
            this.itemPicture.Control = this.pictureEdit;
            this.itemPicture.Location = new System.Drawing.Point(0, 0);
            this.itemPicture.MaxSize = new System.Drawing.Size(116, 116);
            this.itemPicture.MinSize = new System.Drawing.Size(116, 116);
            this.itemPicture.Name = "itemPicture";
            this.itemPicture.Size = new System.Drawing.Size(116, 116);
            this.itemPicture.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.itemPicture.TextSize = new System.Drawing.Size(0, 0);
            this.itemPicture.TextVisible = false;
            // 
            // itemProductVersion
            // 
            this.itemProductVersion.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.itemProductVersion.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.itemProductVersion.Control = this.lblProductVersion;
            this.itemProductVersion.Location = new System.Drawing.Point(116, 44);
            this.itemProductVersion.Name = "itemProductVersion";
            this.itemProductVersion.Size = new System.Drawing.Size(282, 23);
            this.itemProductVersion.TextSize = new System.Drawing.Size(0, 0);
            this.itemProductVersion.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.layoutControlItem1.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.layoutControlItem1.Control = this.lblAppName;
            this.layoutControlItem1.Location = new System.Drawing.Point(116, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(282, 44);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // itemCompanyName
            // 
            this.itemCompanyName.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.itemCompanyName.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.itemCompanyName.Control = this.lblCompanyName;
            this.itemCompanyName.Location = new System.Drawing.Point(116, 67);
            this.itemCompanyName.Name = "itemCompanyName";
            this.itemCompanyName.Size = new System.Drawing.Size(282, 17);
            this.itemCompanyName.TextSize = new System.Drawing.Size(0, 0);
            this.itemCompanyName.TextVisible = false;
            // 
            // itemCopyright
            // 
            this.itemCopyright.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.itemCopyright.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
            this.itemCopyright.Control = this.lblCopyright;
            this.itemCopyright.Location = new System.Drawing.Point(116, 84);
            this.itemCopyright.Name = "itemCopyright";
            this.itemCopyright.Size = new System.Drawing.Size(282, 32);
            this.itemCopyright.TextSize = new System.Drawing.Size(0, 0);
            this.itemCopyright.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.layoutControlItem2.ContentVertAlignment = DevExpress.Utils.VertAlignment.Bottom;
            this.layoutControlItem2.Control = this.linkOpenSourceLicenses;
            this.layoutControlItem2.Location = new System.Drawing.Point(70, 116);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(328, 41);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // itemCompanyWebsiteLink
            // 
            this.itemCompanyWebsiteLink.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.itemCompanyWebsiteLink.ContentVertAlignment = DevExpress.Utils.VertAlignment.Bottom;
            this.itemCompanyWebsiteLink.Control = this.linkCompanyWebsite;
            this.itemCompanyWebsiteLink.Location = new System.Drawing.Point(0, 116);
            this.itemCompanyWebsiteLink.Name = "itemCompanyWebsiteLink";
            this.itemCompanyWebsiteLink.Size = new System.Drawing.Size(70, 41);
            this.itemCompanyWebsiteLink.TextSize = new System.Drawing.Size(0, 0);
            this.itemCompanyWebsiteLink.TextVisible = false;
            // 
            // AboutBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(406, 165);
            this.Controls.Add(this.layoutControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.IconOptions.ShowIcon = false;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(408, 197);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(408, 197);
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AboutBox";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AboutBoxFormClosing);
            this.Load += new System.EventHandler(this.AboutBoxLoad);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            this.layoutControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemProductVersion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemCompanyName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemCopyright)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemCompanyWebsiteLink)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraEditors.LabelControl lblAppName;
        private DevExpress.XtraEditors.LabelControl lblProductVersion;
        private DevExpress.XtraEditors.PictureEdit pictureEdit;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem itemPicture;
        private DevExpress.XtraLayout.LayoutControlItem itemProductVersion;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraEditors.HyperlinkLabelControl linkOpenSourceLicenses;
        private DevExpress.XtraEditors.LabelControl lblCopyright;
        private DevExpress.XtraEditors.LabelControl lblCompanyName;
        private DevExpress.XtraLayout.LayoutControlItem itemCompanyName;
        private DevExpress.XtraLayout.LayoutControlItem itemCopyright;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraEditors.HyperlinkLabelControl linkCompanyWebsite;
        private DevExpress.XtraLayout.LayoutControlItem itemCompanyWebsiteLink;
    }
}
