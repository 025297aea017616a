namespace DrateLix
{
    partial class SelectDevice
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
            this.btnConnect = new DevExpress.XtraEditors.SimpleButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupConnectionParameters = new DevExpress.XtraEditors.GroupControl();
            this.panelConnectionParametersEdit = new System.Windows.Forms.Panel();
            this.groupConnectionInfo = new DevExpress.XtraEditors.GroupControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblPortInfo = new DevExpress.XtraEditors.LabelControl();
            this.lblDeviceInfo = new DevExpress.XtraEditors.LabelControl();
            this.DeviceInfo = new DevExpress.XtraEditors.LabelControl();
            this.PortInfo = new DevExpress.XtraEditors.LabelControl();
            this.groupDevice = new DevExpress.XtraEditors.GroupControl();
            this.lueCommunicationChannels = new DevExpress.XtraEditors.LookUpEdit();
            this.cmbFirmwareVersions = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.lueDevices = new DevExpress.XtraEditors.LookUpEdit();
            this.lblFirmwareVersion = new DevExpress.XtraEditors.LabelControl();
            this.lblCommunicationChannel = new DevExpress.XtraEditors.LabelControl();
            this.lblDevice = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupConnectionParameters)).BeginInit();
            this.groupConnectionParameters.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupConnectionInfo)).BeginInit();
            this.groupConnectionInfo.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupDevice)).BeginInit();
            this.groupDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lueCommunicationChannels.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFirmwareVersions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueDevices.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnConnect
            // 
            this.btnConnect.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnConnect.Image = global::DrateLix.Properties.Resources.demo_connection_16x16;
            this.btnConnect.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnConnect.Location = new System.Drawing.Point(260, 3);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(101, 24);
            this.btnConnect.TabIndex = 2;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.ConnectClick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnConnect);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 306);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(5, 3, 5, 3);
            this.panel1.Size = new System.Drawing.Size(366, 30);
            this.panel1.TabIndex = 3;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.groupConnectionParameters);
            this.panel2.Controls.Add(this.groupConnectionInfo);
            this.panel2.Controls.Add(this.groupDevice);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(5);
            this.panel2.Size = new System.Drawing.Size(366, 306);
            this.panel2.TabIndex = 4;
            // 
            // groupConnectionParameters
            // 
            this.groupConnectionParameters.Controls.Add(this.panelConnectionParametersEdit);
            this.groupConnectionParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupConnectionParameters.Location = new System.Drawing.Point(5, 110);
            this.groupConnectionParameters.Name = "groupConnectionParameters";
            this.groupConnectionParameters.Size = new System.Drawing.Size(356, 95);
            this.groupConnectionParameters.TabIndex = 4;
            this.groupConnectionParameters.Text = "groupConnectionParameters";
            // 
            // panelConnectionParametersEdit
            // 
            this.panelConnectionParametersEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelConnectionParametersEdit.Location = new System.Drawing.Point(2, 21);
            this.panelConnectionParametersEdit.Name = "panelConnectionParametersEdit";
            this.panelConnectionParametersEdit.Size = new System.Drawing.Size(352, 72);
            this.panelConnectionParametersEdit.TabIndex = 0;
            // 
            // groupConnectionInfo
            // 
            this.groupConnectionInfo.Controls.Add(this.tableLayoutPanel1);
            this.groupConnectionInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupConnectionInfo.Location = new System.Drawing.Point(5, 205);
            this.groupConnectionInfo.Name = "groupConnectionInfo";
            this.groupConnectionInfo.Padding = new System.Windows.Forms.Padding(5);
            this.groupConnectionInfo.Size = new System.Drawing.Size(356, 96);
            this.groupConnectionInfo.TabIndex = 3;
            this.groupConnectionInfo.Text = "groupConnectionInfo";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
            this.tableLayoutPanel1.Controls.Add(this.lblPortInfo, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblDeviceInfo, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.DeviceInfo, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.PortInfo, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 26);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(5);
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(342, 63);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lblPortInfo
            // 
            this.lblPortInfo.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblPortInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblPortInfo.Location = new System.Drawing.Point(110, 8);
            this.lblPortInfo.Name = "lblPortInfo";
            this.lblPortInfo.Size = new System.Drawing.Size(24, 13);
            this.lblPortInfo.TabIndex = 3;
            this.lblPortInfo.Text = "Port:";
            // 
            // lblDeviceInfo
            // 
            this.lblDeviceInfo.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblDeviceInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblDeviceInfo.Location = new System.Drawing.Point(98, 34);
            this.lblDeviceInfo.Name = "lblDeviceInfo";
            this.lblDeviceInfo.Size = new System.Drawing.Size(36, 13);
            this.lblDeviceInfo.TabIndex = 5;
            this.lblDeviceInfo.Text = "Device:";
            // 
            // DeviceInfo
            // 
            this.DeviceInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DeviceInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.DeviceInfo.Location = new System.Drawing.Point(140, 34);
            this.DeviceInfo.Name = "DeviceInfo";
            this.DeviceInfo.Size = new System.Drawing.Size(39, 13);
            this.DeviceInfo.TabIndex = 2;
            this.DeviceInfo.Text = "- None -";
            // 
            // PortInfo
            // 
            this.PortInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PortInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.PortInfo.Location = new System.Drawing.Point(140, 8);
            this.PortInfo.Name = "PortInfo";
            this.PortInfo.Size = new System.Drawing.Size(39, 13);
            this.PortInfo.TabIndex = 7;
            this.PortInfo.Text = "- None -";
            // 
            // groupDevice
            // 
            this.groupDevice.Controls.Add(this.lueCommunicationChannels);
            this.groupDevice.Controls.Add(this.cmbFirmwareVersions);
            this.groupDevice.Controls.Add(this.lueDevices);
            this.groupDevice.Controls.Add(this.lblFirmwareVersion);
            this.groupDevice.Controls.Add(this.lblCommunicationChannel);
            this.groupDevice.Controls.Add(this.lblDevice);
            this.groupDevice.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupDevice.Location = new System.Drawing.Point(5, 5);
            this.groupDevice.Name = "groupDevice";
            this.groupDevice.Size = new System.Drawing.Size(356, 105);
            this.groupDevice.TabIndex = 5;
            this.groupDevice.Text = "groupDevice";
            // 
            // lueCommunicationChannels
            // 
            this.lueCommunicationChannels.Location = new System.Drawing.Point(147, 72);
            this.lueCommunicationChannels.Name = "lueCommunicationChannels";
            this.lueCommunicationChannels.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lueCommunicationChannels.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.lueCommunicationChannels.Properties.DisplayMember = "Name";
            this.lueCommunicationChannels.Properties.NullText = "";
            this.lueCommunicationChannels.Properties.ShowHeader = false;
            this.lueCommunicationChannels.Properties.ValueMember = "Value";
            this.lueCommunicationChannels.Size = new System.Drawing.Size(201, 20);
            this.lueCommunicationChannels.TabIndex = 17;
            this.lueCommunicationChannels.EditValueChanged += new System.EventHandler(this.LueCommunicationChannelsEditValueChanged);
            // 
            // cmbFirmwareVersions
            // 
            this.cmbFirmwareVersions.Location = new System.Drawing.Point(147, 47);
            this.cmbFirmwareVersions.Name = "cmbFirmwareVersions";
            this.cmbFirmwareVersions.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbFirmwareVersions.Size = new System.Drawing.Size(201, 20);
            this.cmbFirmwareVersions.TabIndex = 16;
            this.cmbFirmwareVersions.SelectedIndexChanged += new System.EventHandler(this.CmbFirmwareVersionsSelectedIndexChanged);
            // 
            // lueDevices
            // 
            this.lueDevices.Location = new System.Drawing.Point(147, 22);
            this.lueDevices.Name = "lueDevices";
            this.lueDevices.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lueDevices.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Key", "Key")});
            this.lueDevices.Properties.DisplayMember = "Key";
            this.lueDevices.Properties.NullText = "";
            this.lueDevices.Properties.ShowHeader = false;
            this.lueDevices.Properties.ValueMember = "Key";
            this.lueDevices.Size = new System.Drawing.Size(201, 20);
            this.lueDevices.TabIndex = 14;
            this.lueDevices.EditValueChanged += new System.EventHandler(this.LueDevicesEditValueChanged);
            // 
            // lblFirmwareVersion
            // 
            this.lblFirmwareVersion.Location = new System.Drawing.Point(3, 50);
            this.lblFirmwareVersion.Name = "lblFirmwareVersion";
            this.lblFirmwareVersion.Size = new System.Drawing.Size(89, 13);
            this.lblFirmwareVersion.TabIndex = 12;
            this.lblFirmwareVersion.Text = "lblFirmwareVersion";
            // 
            // lblCommunicationChannel
            // 
            this.lblCommunicationChannel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblCommunicationChannel.Location = new System.Drawing.Point(3, 75);
            this.lblCommunicationChannel.Name = "lblCommunicationChannel";
            this.lblCommunicationChannel.Size = new System.Drawing.Size(121, 13);
            this.lblCommunicationChannel.TabIndex = 9;
            this.lblCommunicationChannel.Text = "lblCommunicationChannel";
            // 
            // lblDevice
            // 
            this.lblDevice.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblDevice.Location = new System.Drawing.Point(3, 25);
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.Size = new System.Drawing.Size(42, 13);
            this.lblDevice.TabIndex = 7;
            this.lblDevice.Text = "lblDevice";
            // 
            // SelectDevice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(366, 336);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDevice";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Device";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SelectDeviceFormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupConnectionParameters)).EndInit();
            this.groupConnectionParameters.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupConnectionInfo)).EndInit();
            this.groupConnectionInfo.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupDevice)).EndInit();
            this.groupDevice.ResumeLayout(false);
            this.groupDevice.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lueCommunicationChannels.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbFirmwareVersions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lueDevices.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.SimpleButton btnConnect;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private DevExpress.XtraEditors.LabelControl lblDevice;
        private DevExpress.XtraEditors.LabelControl lblCommunicationChannel;
        private DevExpress.XtraEditors.GroupControl groupConnectionInfo;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraEditors.LabelControl lblPortInfo;
        private DevExpress.XtraEditors.LabelControl lblDeviceInfo;
        private DevExpress.XtraEditors.LabelControl DeviceInfo;
        private DevExpress.XtraEditors.LabelControl PortInfo;
        private DevExpress.XtraEditors.GroupControl groupConnectionParameters;
        private System.Windows.Forms.Panel panelConnectionParametersEdit;
        private DevExpress.XtraEditors.GroupControl groupDevice;
        private DevExpress.XtraEditors.LabelControl lblFirmwareVersion;
        private DevExpress.XtraEditors.LookUpEdit lueDevices;
        private DevExpress.XtraEditors.ImageComboBoxEdit cmbFirmwareVersions;
        private DevExpress.XtraEditors.LookUpEdit lueCommunicationChannels;
    }
}
