/*
 * Lets the user pick a device module, a firmware version and a communication channel, shows the
 * matching connection-parameters editor, and connects. FillControls records baseline sizes and
 * loads the device list. Setting lueDevices.EditValue then triggers a chain:
 * LueDevicesEditValueChanged fills the firmware combo, and LoadDeviceData refreshes channels, the
 * Connect button, the info labels and the editor panel. SelectedDevice and
 * SelectedCommunicationChannel are not stored; they are read back from the controls each time. The
 * static _lastSelectedDevice is shared by all instances and written to configuration whenever the
 * device changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using NLog;
using Dratara.Infrastructure.Device;
using Dratara.Infrastructure.Utils.Extensions;
using Dratara.Vdm.Application.Enumerations;
using Dratara.Vdm.Presentation.Core;
using Dratara.Vdm.Presentation.Core.Localization;
using DrateLix.Resources;
using DevExpress.XtraEditors.Controls;

namespace DrateLix
{
    public partial class SelectDevice : BaseDialogForm
    {
        /// <summary>
        /// Errors from loading devices and from UpdateResource are logged by message only and not
        /// rethrown.
        /// </summary>
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so it survives between instances of the dialog within the process; LoadDevices
        /// prefers this name when it is still in the list.
        /// </summary>
        private static string _lastSelectedDevice;
        /// <summary>
        /// Set by LoadCurrentDeviceConnectionParametersEdit. ConnectClick reads its
        /// ConnectionParameters, so it must be created before Connect is used.
        /// </summary>
        private IConnectionParametersEdit _currentConnectionParametersEdit;
        /// <summary>
        /// Flat list from the factories. LoadDevices groups it by Name, and SelectedDevice tells
        /// the entries of one group apart by FirmwareVersion.
        /// </summary>
        private IDrataraDeviceExtendedInfo[] _devices;
        
        /// <summary>
        /// Localized captions cached by UpdateResource so UpdateConnectButton can switch text
        /// without reading localization again.
        /// </summary>
        private string _connectButtonText;
        private string _offlineButtonText;
        private string _noneText;

        /// <summary>
        /// Baseline form and panel heights, taken before any editor is loaded;
        /// MatchFormSizeToCurrentConnectionParametersEdit resizes relative to them.
        /// </summary>
        private int _initialHeight;
        private int _initialPanelConnectionParametersHeight;

        public SelectDevice()
        {
            InitializeComponent();

            // The matching UnregisterObserver call is in SelectDeviceFormClosing.
            DrataraCulture.Instace.RegisterObserver(this);
        }

        /// <summary>
        /// Returns an empty string rather than null when no device resolves.
        /// </summary>
        public string SelectedDeviceName
        {
            get { return SelectedDevice == null ? string.Empty : SelectedDevice.Name; }
        }

        protected override void FillControls()
        {
            // Captured before LoadDevices, because selecting a device loads an editor and resizes
            // the form, and a later reading would include that resize.
            _initialHeight = Height;
            _initialPanelConnectionParametersHeight = panelConnectionParametersEdit.Height;

            // Read before LoadDevices because the selection fallback there compares against it.
            _lastSelectedDevice = ConfigurationWrapper.GetLastSelectedDevice();
            LoadDevices();
        }

        private void LoadDevices()
        {
            
            // On a load failure only an error is shown; with an empty list nothing is selected, so
            // none of the change handlers run.
            if (TryLoadDevices())
            {
                if (_devices.Any())
                {
                    // Each group's Key is the device name, which lueDevices both shows and uses as
                    // its value (DisplayMember and ValueMember are "Key").
                    var devices = _devices.GroupBy(device => device.Name).OrderBy(device => device.Key).ToArray();
                    lueDevices.Properties.BeginUpdate();
                    lueDevices.Properties.DataSource = devices;
                    lueDevices.Properties.EndUpdate();

                    // Selection order: the remembered name if still present, else "MC16 v1.x" if
                    // present, else the alphabetically first group. Example: if the remembered
                    // name is no longer listed but "MC16 v1.x" is, the latter is chosen.
                    if (_lastSelectedDevice.IsNullOrEmpty())
                    {
                        var deviceToSelect = devices.FirstOrDefault(dev => dev.Key.Equals("MC16 v1.x"));
                        if (deviceToSelect != null)
                        {
                            // Assigning EditValue raises EditValueChanged, which loads firmware
                            // versions and everything that depends on them.
                            lueDevices.EditValue = deviceToSelect.Key;
                        }
                        else
                        {
                            lueDevices.EditValue = devices.First().Key;
                        }
                    }
                    else
                    {
                        if (devices.FirstOrDefault(dev => dev.Key.Equals(_lastSelectedDevice)) != null)
                        {
                            lueDevices.EditValue = _lastSelectedDevice;
                        }
                        else
                        {
                            var deviceToSelect = devices.FirstOrDefault(dev => dev.Key.Equals("MC16 v1.x"));
                            if (deviceToSelect != null)
                            {
                                lueDevices.EditValue = deviceToSelect.Key;
                            }
                            else
                            {
                                lueDevices.EditValue = devices.First().Key;
                            }
                        }
                    }
                }
            }
            else
            {
                ShowError(SelectDeviceViewLocalization.DeviceModulesLoadingErrorMessage);
            }
        }

        private bool TryLoadDevices()
        {
            try
            {
                // On an exception _devices keeps its previous value, which on the first call is
                // null.
                _devices = DrataraDeviceFactories.Instance.GetDevicesInfo();
                return true;
            }
            catch (Exception ex)
            {
                LOGGER.Error(ex.Message);
                return false;
            }
        }

        public override void UpdateResource()
        {
            // Any failure is logged, and the assignments after the failing one are skipped.
            try
            {
                Text = SelectDeviceViewLocalization.FormCaption;
                groupDevice.Text = SelectDeviceViewLocalization.GroupDeviceText;
                groupConnectionParameters.Text = SelectDeviceViewLocalization.GroupConnectionParametersText;
                groupConnectionInfo.Text = SelectDeviceViewLocalization.GroupConnectionInfo;

                lblDevice.Text = DrataraCulture.GetLabelText(SelectDeviceViewLocalization.LabelDevice);
                lblFirmwareVersion.Text = DrataraCulture.GetLabelText(SelectDeviceViewLocalization.LabelFirmwareVersion);
                lblCommunicationChannel.Text = DrataraCulture.GetLabelText(SelectDeviceViewLocalization.LabelCommunicationChannel);
                // The info labels reuse the channel and device label texts.
                lblPortInfo.Text = DrataraCulture.GetLabelText(SelectDeviceViewLocalization.LabelCommunicationChannel);
                lblDeviceInfo.Text = DrataraCulture.GetLabelText(SelectDeviceViewLocalization.LabelDevice);
                

                _connectButtonText = SelectDeviceViewLocalization.ButtonConnect;
                _offlineButtonText = SelectDeviceViewLocalization.ButtonOffLine;
                _noneText = SelectDeviceViewLocalization.NoneText;
                

                // Re-applied because the button caption comes from the cached strings that were
                // just refreshed.
                UpdateConnectButton();
                
            }
            catch (Exception exc)
            {
                LOGGER.Error(exc.Message);
            }
        }


        private void LueDevicesEditValueChanged(object sender, EventArgs e)
        {

            // A cleared value is not persisted, but the dependent controls are still refreshed and
            // then fall back to their empty states.
            if (lueDevices.EditValue != null)
            {
                _lastSelectedDevice = lueDevices.EditValue.ToString();
                
                ConfigurationWrapper.SetLastSelectedDevice(_lastSelectedDevice);
            }

            LoadDeviceFirmwareVersions();

            LoadDeviceData();
        }

        private void LoadDeviceFirmwareVersions()
        {
            // Cleared first so an unresolved device leaves no versions, which makes SelectedDevice
            // null.
            cmbFirmwareVersions.Properties.Items.Clear();

            if (lueDevices.GetSelectedDataRow() is IGrouping<string, IDrataraDeviceExtendedInfo> devicesGroup)
            {
                cmbFirmwareVersions.Properties.BeginUpdate();
                // Lists each distinct firmware version of the chosen device group once, ordered
                // descending by the key's default comparison; each item uses the version as both
                // description and value.
                cmbFirmwareVersions.Properties.Items.AddRange(devicesGroup
                    .GroupBy(v => v.FirmwareVersion)
                    .OrderByDescending(v=>v.Key)
                    .Select(v => new ImageComboBoxItem(v.First().FirmwareVersion, v.First().FirmwareVersion)).ToArray());
                cmbFirmwareVersions.Properties.EndUpdate();
                // Preselects the highest version. Setting EditValue can also raise
                // SelectedIndexChanged, which runs LoadDeviceData.
                cmbFirmwareVersions.EditValue = devicesGroup.OrderByDescending(v=>v.FirmwareVersion).First().FirmwareVersion;
            }
        }

        private void LoadDeviceData()
        {
            // Runs first because the button, port info and editor all read
            // SelectedCommunicationChannel.
            LoadCommunicationChannels();

            UpdateConnectButton();
            UpdateDeviceInfo();
            UpdatePortInfo();
            LoadCurrentDeviceConnectionParametersEdit();
        }

        private void LoadCommunicationChannels()
        {
            IList<EnumItem> communicationList = null;
            if (SelectedDevice != null)
            {
                // Keeps the CommunicationType enum items whose value, parsed as a byte, equals one
                // of the device's supported channels cast to byte. byte.Parse throws on a
                // non-numeric value or one above 255.
                communicationList = EnumCache.Instance.Items(EnumType.CommunicationType)
                    .Where(item => SelectedDevice.SupportedCommunicationChannels.Any(channel => (byte)channel == byte.Parse(item.Value.ToString())))
                    .ToList();
            }

            lueCommunicationChannels.Properties.BeginUpdate();
            // A null source, when no device resolves, empties the lookup.
            lueCommunicationChannels.Properties.DataSource = communicationList;
            lueCommunicationChannels.Properties.EndUpdate();

            if (communicationList != null && communicationList.Any())
            {
                // Selecting the first channel raises EditValueChanged, which reloads the editor
                // and may show the RS message.
                lueCommunicationChannels.EditValue = communicationList.First().Value;
            }
        }

        private void CmbFirmwareVersionsSelectedIndexChanged(object sender, EventArgs e)
        {
            LoadDeviceData();
        }
        
        private void LueCommunicationChannelsEditValueChanged(object sender, EventArgs e)
        {
            // Acts only when both a device and a channel row resolve.
            if (SelectedDevice != null && lueCommunicationChannels.GetSelectedDataRow() is EnumItem)
            {
                UpdateConnectButton();
                UpdateDeviceInfo();
                UpdatePortInfo();
                LoadCurrentDeviceConnectionParametersEdit();
                // The RS notice comes after the editor is loaded, and only when configuration
                // allows it.
                if (IsRSCommunicationChannelSelected() && RSMessageEnable())
                {
                    ShowRSCommunicationMessage();
                }
            }
        }

        private bool IsRSCommunicationChannelSelected()
        {
            // Callers check first that a channel row exists, so SelectedCommunicationChannel is
            // not null here.
            return (byte)SelectedCommunicationChannel.Value == (byte)CommunicationChannelType.RsInterface;
        }

        private bool RSMessageEnable()
        {
            return ConfigurationWrapper.ShouldShowRSCommunicationMessage();
        }

        private void ShowRSCommunicationMessage()
        {
            // Disposed on leaving the method, since a form shown with ShowDialog is not disposed
            // when it closes.
            using var rsMessage = new RSCommunicationMessageView();
            rsMessage.ShowDialog();
        }

        private void LoadCurrentDeviceConnectionParametersEdit()
        {
            if (SelectedDevice != null && SelectedCommunicationChannel != null)
            {
                // The view factory is chosen by the device's FullName, and the channel is passed
                // as the byte parsed from its enum value.
                var factory = DrataraDeviceViewFactories.Instance.GetFactory(SelectedDevice.FullName);
                _currentConnectionParametersEdit = factory.CreateConnectionParametersEdit(byte.Parse(SelectedCommunicationChannel.Value.ToString()), SelectedDevice.FullName);
                LoadConnectionParametersEditPanel();
            }
        }

        private void LoadConnectionParametersEditPanel()
        {
            // Only a UserControl editor is put in the panel; any other kind leaves the panel and
            // form size unchanged.
            if (_currentConnectionParametersEdit is UserControl ctrl)
            {
                // The previous editor is disposed, not only removed, so its handles are freed.
                foreach (var oldControl in panelConnectionParametersEdit.Controls.Cast<Control>().ToArray()) oldControl.Dispose();
                panelConnectionParametersEdit.Controls.Clear();
                panelConnectionParametersEdit.Controls.Add(ctrl);
                ctrl.Dock = DockStyle.Fill;

                MatchFormSizeToCurrentConnectionParametersEdit();
            }
        }

        private void MatchFormSizeToCurrentConnectionParametersEdit()
        {
            var ctrl = _currentConnectionParametersEdit as UserControl;
            // Keeps the form's other parts fixed and lets the editor set its height. Example:
            // initial height 400, panel 72, editor preferred 130 gives 400 − 72 + 130 = 458.
            int formHeight = _initialHeight - _initialPanelConnectionParametersHeight + ctrl.PreferredSize.Height; 
            Height = formHeight;
        }

        private void UpdateDeviceInfo()
        {
            if (SelectedDevice != null)
            {
                // FullName is shown, not the grouped Name, so the firmware variant is visible.
                DeviceInfo.Text = SelectedDevice.FullName;
            }
            else
            {
                DeviceInfo.Text = _noneText;
            }
        }

        private void UpdatePortInfo()
        {
            if (lueCommunicationChannels.GetSelectedDataRow() is EnumItem enumItem)
            {
                // Shows the channel's display name from the enum item.
                PortInfo.Text = enumItem.Name;
            }
            else
            {
                PortInfo.Text = _noneText;
            }
        }

        private void UpdateConnectButton()
        {
            // Connect is enabled only once a device resolves. Without a channel, or with the
            // Offline channel, it shows the offline caption and icon.
            if (SelectedDevice != null)
            {
                btnConnect.Enabled = true;

                if (SelectedCommunicationChannel != null && (byte)SelectedCommunicationChannel.Value != (byte)CommunicationChannelType.Offline)
                {
                    btnConnect.Text = _connectButtonText;
                    btnConnect.Image = Properties.Resources.connect_16x16;
                }
                else
                {
                    btnConnect.Text = _offlineButtonText;
                    btnConnect.Image = Properties.Resources.demo_connection_16x16;
                }
            }
            else
            {
                btnConnect.Enabled = false;
                btnConnect.Text = _offlineButtonText;
                btnConnect.Image = Properties.Resources.demo_connection_16x16;
            }
        }

        private void ConnectClick(object sender, EventArgs e)
        {
            // Order: validate the parameters, build the device through its factory, then Connect.
            // Only on success is the device stored and its configuration read.
            if (SelectedDevice != null && SelectedCommunicationChannel != null)
            {
                try
                {
                    ShowWaitDialog(SelectDeviceViewLocalization.WaitDialogConnectingCaption, SelectDeviceViewLocalization.WaitDialogConnectingTitle);

                    var connectionParameters = _currentConnectionParametersEdit.ConnectionParameters;
                    connectionParameters.Validate();

                    var device = DrataraDeviceFactories.Instance.GetFactory(SelectedDevice.FullName).Make(connectionParameters);
                    
                    if (device.Connect())
                    {
                        // The device is registered as current before its configuration is read and
                        // stored as Original. The dialog then closes with OK.
                        CurrentConnection.Instance.SetCurrentDevice(device);
                        IConfiguration conf = device.ReadConfiguration();
                        CurrentConfiguration.Instance.Original = conf;
                        
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else
                    {
                        // A false result from Connect only reports a connection error; the dialog
                        // stays open for another try.
                        HideWaitDialog();
                        XtraMessageBox.Show(this, MessegesLocalization.ConnectionError, MessegesLocalization.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    HideWaitDialog();
                    XtraMessageBox.Show(this, ex.Message, MessegesLocalization.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // On an exception the message is shown and the current connection is closed.
                    CurrentConnection.Instance.CloseConnection();
                }
                finally
                {
                    // Runs on every path, including after a successful Close.
                    HideWaitDialog();
                }
            }
        }

        private void SelectDeviceFormClosing(object sender, FormClosingEventArgs e)
        {
            // Ends the culture observation started in the constructor.
            DrataraCulture.Instace.UnregisterObserver(this);
        }

        /// <summary>
        /// Recomputed on every read: the group from lueDevices, then the first member whose
        /// FirmwareVersion equals the combo value. Returns null if either control is empty or no
        /// member matches.
        /// </summary>
        public IDrataraDeviceExtendedInfo SelectedDevice
        {
            get
            {
                if (!(lueDevices.GetSelectedDataRow() is IGrouping<string, IDrataraDeviceExtendedInfo> devicesGroup))
                    return null;
                var deviceFirmwareVersion = cmbFirmwareVersions.EditValue;
                if (deviceFirmwareVersion == null)
                    return null;

                return devicesGroup.FirstOrDefault(d=> d.FirmwareVersion.Equals(deviceFirmwareVersion));
            }
        }

        /// <summary>
        /// Null when no channel row is selected.
        /// </summary>
        public EnumItem SelectedCommunicationChannel => lueCommunicationChannels.GetSelectedDataRow() as EnumItem;
    }
}
