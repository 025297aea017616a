/*
 * The RVOS screens of DrateLix: a connection editor, a one-item menu and a configuration view.
 * When a device connects, or the menu item is clicked, ShowConfiguration passes a new
 * RVOSConfigurationView to the host's ShowDocumentView. That view reads the configuration already
 * held by CurrentConfiguration and lists it in four tabs. The editor's ConnectionParameters builds
 * the RVOSConnectionParameters that the factory turns into a device. Both controls register with
 * DrataraCultureSubject, which lets UpdateResource reset their texts, and unregister when
 * disposed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Dratara.Infrastructure.Device;
using Dratara.Infrastructure.Device.RVOS;
using Dratara.Infrastructure.Device.RVOS.Objects.Configuration;
using Dratara.Vdm.Presentation.Core;
using Dratara.Vdm.Presentation.Core.Localization;

namespace DrateLix.Devices
{
    /// <summary>The views DrateLix shows for an RVOS device.</summary>
    public class RVOSDeviceViewFactory : IDrataraDeviceViewFactory
    {
        public IDrataraDeviceHostViewEventsHandler CreateHostViewEventsHandler() => new RVOSHostViewEventsHandler();

        public IDrataraDeviceViewBuilder CrateViewBuilder() => new RVOSViewBuilder();

        /// <summary>
        /// The channel and the device name are ignored, and every call returns a new editor.
        /// </summary>
        public IConnectionParametersEdit CreateConnectionParametersEdit(byte communicationChannel, string deviceFullName) => new RVOSConnectionParametersEdit();
    }

    public class RVOSHostViewEventsHandler : IDrataraDeviceHostViewEventsHandler
    {
        public void DeviceConnected() => RVOSViewBuilder.ShowConfiguration();

        public void HostClosed()
        {
        }
    }

    /// <summary>The RVOS menu: one item that shows the configuration read at connect.</summary>
    public class RVOSViewBuilder : IDrataraDeviceViewBuilder
    {
        public DeviceMenu GetMenu()
        {
            var menu = new DeviceMenu { Name = "menuItemRVOS", Caption = RVOSDrataraDeviceFactory.DeviceInfo.Name };
            menu.Items.Add(new DeviceMenuItem { Name = "menuItemRVOSConfiguration", Caption = MessegesLocalization.DeviceViewMenu, Click = ShowConfiguration });
            return menu;
        }

        /// <summary>
        /// When no host is set, nothing opens; otherwise each call adds a new view instance.
        /// </summary>
        public static void ShowConfiguration() => HostViewProvider.Instance.Host?.ShowDocumentView(new RVOSConfigurationView());
    }

    /// <summary>Address, port, user, password and key of an RVOS device, in three rows.</summary>
    public class RVOSConnectionParametersEdit : UserControl, IConnectionParametersEdit, ICultureInfo
    {
        /// <summary>
        /// Four columns hold a label and a box twice per row. The rows are address and port, then
        /// user and password, then the key.
        /// </summary>
        private readonly TableLayoutPanel _rows = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 3 };
        /// <summary>
        /// A label's index is the field number passed to Add and the position of its text in
        /// UpdateResource, so all three must stay in step.
        /// </summary>
        private readonly Label[] _labels = Enumerable.Range(0, 5).Select(i => new Label { AutoSize = true, Anchor = AnchorStyles.Left }).ToArray();

        public RVOSConnectionParametersEdit()
        {
            Address = Add(0, 0, 0, "127.0.0.1");
            // 21 is the standard FTP port.
            Port = Add(1, 2, 0, "21");
            User = Add(2, 0, 1, "admin");
            Password = Add(3, 2, 1, "");
            Password.UseSystemPasswordChar = true;
            Key = Add(4, 0, 2, "");
            // The key box sits in column 1 and spans three columns, out to the right edge.
            _rows.SetColumnSpan(Key, 3);
            _rows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // The label columns size to their text, and the two box columns share the remaining
            // width 60 to 40.
            _rows.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60));
            _rows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            _rows.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40));
            Controls.Add(_rows);
            UpdateResource();
            DrataraCultureSubject.Instace.RegisterObserver(this);
            Disposed += (s, e) => DrataraCultureSubject.Instace.UnregisterObserver(this);
        }

        public TextBox Address { get; }
        public TextBox Port { get; }
        public TextBox User { get; }
        public TextBox Password { get; }
        public TextBox Key { get; }

        /// <summary>The three rows fit the space the selector gives them, so they ask for no more.</summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize) => new System.Drawing.Size(340, Parent?.Height ?? 72);

        private TextBox Add(int field, int column, int row, string text)
        {
            var box = new TextBox { Text = text, Dock = DockStyle.Fill };
            _rows.Controls.Add(_labels[field], column, row);
            _rows.Controls.Add(box, column + 1, row);
            return box;
        }

        /// <summary>
        /// A new object is built on each read. Address and key are trimmed, while user and password
        /// are kept as typed. A port that isn't a number, such as "ftp", becomes 0, which Validate
        /// rejects.
        /// </summary>
        public IConnectionParameters ConnectionParameters =>
            new RVOSConnectionParameters(Address.Text.Trim(), int.TryParse(Port.Text, out var port) ? port : 0, User.Text, Password.Text, Key.Text.Trim());

        public void UpdateResource()
        {
            var texts = new[] { MessegesLocalization.ParameterAddress, MessegesLocalization.ParameterPort, MessegesLocalization.ParameterUser, MessegesLocalization.ParameterPassword, MessegesLocalization.ParameterKey };
            for (var i = 0; i < texts.Length; i++) _labels[i].Text = DrataraCulture.GetLabelText(texts[i]);
        }
    }

    /// <summary>The configuration read from the RVOS device: credentials, schedules, blacklist and parameters.</summary>
    public class RVOSConfigurationView : UserControl, IBaseView, ICultureInfo
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };

        public RVOSConfigurationView()
        {
            // If no configuration is held, or it is of another type, the cast gives null. Every ?.
            // chain below then gives null, and the tabs open empty.
            var configuration = CurrentConfiguration.Instance.Original as RVOSConfiguration;
            // UpdateResource titles the tabs by index (credentials, schedules, blacklist,
            // parameters), so these calls must keep this order.
            Tab(new[] { "Index", "Id", "PIN", "Valid from", "Valid to", "Description" },
                configuration?.Credentials?.Select(c => new object[] { c.File.Index, c.Id, c.PinCode, c.ValidFrom, c.ValidTo, c.Description }));
            // The schedules tab shows only how many day periods each schedule has.
            Tab(new[] { "Index", "Day periods" },
                configuration?.Schedules?.Select(s => new object[] { s.File.Index, s.Entries.Count }));
            Tab(new[] { "Id", "Expiry" },
                configuration?.Blacklist?.Entries?.Select(b => new object[] { b.Id, b.ExpiryTime }));
            Tab(new[] { "Key", "Value" },
                configuration?.Parameters?.Parameters?.Select(p => new object[] { p.Key, p.Value }));
            Controls.Add(_tabs);
            UpdateResource();
            DrataraCultureSubject.Instace.RegisterObserver(this);
            Disposed += (s, e) => DrataraCultureSubject.Instace.UnregisterObserver(this);
        }

        public TabControl Tabs => _tabs;

        /// <summary>
        /// A null row sequence gives an empty list. Each cell goes through Convert.ToString, which
        /// turns null into an empty string.
        /// </summary>
        private void Tab(string[] columns, System.Collections.Generic.IEnumerable<object[]> rows)
        {
            var list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            foreach (var column in columns) list.Columns.Add(column, 120);
            foreach (var row in rows ?? Enumerable.Empty<object[]>())
                list.Items.Add(new ListViewItem(row.Select(v => Convert.ToString(v)).ToArray()));
            var page = new TabPage();
            page.Controls.Add(list);
            _tabs.TabPages.Add(page);
        }

        public void UpdateResource()
        {
            var texts = new[] { MessegesLocalization.DeviceViewCredentials, MessegesLocalization.DeviceViewSchedules, MessegesLocalization.DeviceViewBlacklist, MessegesLocalization.DeviceViewParameters };
            for (var i = 0; i < texts.Length; i++) _tabs.TabPages[i].Text = texts[i];
        }
    }
}
