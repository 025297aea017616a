/*
 * Main window of a device application that holds one device connection at a time and rebuilds a
 * device-specific menu, status strip and document panel around it. Connect first closes any
 * current device, after the user confirms, then opens the device selector; on OK it looks up the
 * device's view factory by FullName, creates a host events handler, builds the menu and fills the
 * status strip. On load the form registers itself as the culture observer and as the host for
 * device views, and it undoes both on close. Device views call back through the
 * IDrataraDeviceViewHost members to show document views, dialogs, wait forms and messages, and to
 * switch Tools menu items on or off. State is shared through the CurrentConnection singleton and
 * the two fields below.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Dratara.Infrastructure.Device;
using Dratara.Infrastructure.Utils.Extensions;
using Dratara.Vdm.Presentation.Core;
using Dratara.Vdm.Presentation.Core.Localization;
using System;
using System.Drawing;
using System.Windows.Forms;
using Dratara.Vdm.Presentation.FirmwareUpdate;

namespace DrateLix
{
    public partial class MainForm : XtraForm, ICultureInfo, IDrataraDeviceViewHost
    {
        /// <summary>
        /// Document view now in UserControlsPanel; set only by ShowDocumentView, reset to null by
        /// ClearCurrentView and read through CurrentView.
        /// </summary>
        private IBaseView _currentDeviceView;
        /// <summary>
        /// Handler created for each connection by SetCurrentApplicationEventsHandler; it gets
        /// DeviceConnected after a successful connect and HostClosed when the form closes, and
        /// ConnectionClosed resets it to null.
        /// </summary>
        private IDrataraDeviceHostViewEventsHandler _currentDeviceViewHostEventsHandler;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainFormLoad(object sender, EventArgs e)
        {
            // Captions are set before any connect; the UpdateStatusStrip call inside it shows the
            // disconnected texts when no device is current.
            UpdateResource();
            // Lets a connection closed elsewhere reset the menu, view and status strip through
            // ConnectionClosed; MainFormFormClosed removes this subscription.
            CurrentConnection.Instance.ConnectionClosed += ConnectionClosed;
            (DrataraCulture.Instace as DrataraCultureSubject).RegisterObserver(this);
            // Makes this form the target of the IDrataraDeviceViewHost calls that device views
            // make.
            HostViewProvider.Instance.SetHost(this);
        }

        private void MainFormShown(object sender, EventArgs e)
        {
            // Connecting from Shown rather than Load opens the device selector over a main window
            // that is already visible.
            if (Connect())
            {
                EnableDisconnectOption(true);
            }
        }

        private void MenuItemFirmwareUpdateClick(object sender, ItemClickEventArgs e)
        {
            using FirmwareUpdateView firmwareUpdateView = new FirmwareUpdateView();
            firmwareUpdateView.ShowDialog();
        }

        private void MenuItemHardwareKeyItemClick(object sender, ItemClickEventArgs e)
        {
            Dratara.Vdm.Presentation.Core.HardwareKey.HardwareKeyView formActivation = new Dratara.Vdm.Presentation.Core.HardwareKey.HardwareKeyView();
            formActivation.ShowDialog();
        }

        private void ConnectionClosed(object sender, EventArgs e)
        {
            // Removes the menus built for the device, then disables Disconnect, empties the
            // document panel and returns the status strip to its disconnected texts.
            new MenuCleaner(barManager).Clean();
            EnableDisconnectOption(false);

            ClearCurrentView();
            ClearStatusStrip();
            // With the handler gone, MainFormFormClosed sends no HostClosed for a device whose
            // connection has already closed.
            _currentDeviceViewHostEventsHandler = null;
        }

        private void DisconnectMenuItemClick(object sender, ItemClickEventArgs e)
        {
            // Disconnect asks first; on No, or when closing throws, it returns false and the menu,
            // view and status strip stay as they are.
            if (Disconnect())
            {
                new MenuCleaner(barManager).Clean();
                EnableDisconnectOption(false);

                ClearCurrentView();
                ClearStatusStrip();
            }
        }

        private void ConnectMenuItemClick(object sender, ItemClickEventArgs e)
        {
            if (Connect())
            {
                EnableDisconnectOption(true);
            }
        }

        #region Device Connection
        /// <summary>
        /// Returns true only when the user picks a device and presses OK. With a device already
        /// connected, the user must first confirm the disconnect, and declining or a failed close
        /// returns false before the selector opens. After a confirmed disconnect, cancelling the
        /// selector leaves the form disconnected and returns false.
        /// </summary>
        private bool Connect()
        {
            if (DeviceAlreadyConnected())
            {
                if (Disconnect())
                {
                    new MenuCleaner(barManager).Clean();

                    ClearCurrentView();
                    ClearStatusStrip();
                }
                else
                {
                    return false;
                }

            }

            using SelectDevice deviceSelector = new SelectDevice();
            // The steps below read CurrentConnection.Instance.CurrentDevice.FullName, so a device
            // must be current once this dialog returns OK.
            if (deviceSelector.ShowDialog(this) == DialogResult.OK)
            {
                // The handler is created before the menu and status strip are built, and
                // DeviceConnected is raised last, once the window shows the new device; the ?.
                // skips the call when the factory gave no handler.
                SetCurrentApplicationEventsHandler();
                BuildMenu();
                UpdateStatusStrip();
                _currentDeviceViewHostEventsHandler?.DeviceConnected();
                return true;
            }
            return false;
        }

        private bool DeviceAlreadyConnected()
        {
            return CurrentConnection.Instance.CurrentDevice != null;
        }

        /// <summary>
        /// With demandConfirmation false the connection closes without asking, as on form closing.
        /// Returns true once CloseConnection returns; returns false when the answer is not Yes, or
        /// when CloseConnection throws, in which case the exception message is shown.
        /// </summary>
        private bool Disconnect(bool demandConfirmation = true)
        {
            try
            {
                // True here means the user declined, because the answer was not Yes. It stays
                // false when no question is asked, so the connection closes at once.
                bool demandDisconnection = false;
                if (demandConfirmation)
                {
                    demandDisconnection = XtraMessageBox.Show(this, MessegesLocalization.QuestDisconnectDevice, MessegesLocalization.CaptionQuestion,
                                              MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes;
                }

                if (demandDisconnection == false)
                {
                    CurrentConnection.Instance.CloseConnection();
                    return true;
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, ex.Message, MessegesLocalization.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }

        private void ClearCurrentView()
        {
            _currentDeviceView = null;
            // Both the field and the panel are cleared, so CurrentView never reports a view that
            // is no longer on screen.
            UserControlsPanel.Controls.Clear();
        }

        private void SetCurrentApplicationEventsHandler()
        {
            // The factory is looked up by the device's FullName; BuildMenu repeats the same lookup
            // to get its view builder.
            IDrataraDeviceViewFactory factory = DrataraDeviceViewFactories.Instance.GetFactory(CurrentConnection.Instance.CurrentDevice.FullName);
            _currentDeviceViewHostEventsHandler = factory.CreateHostViewEventsHandler();
        }

        private void BuildMenu()
        {
            IDrataraDeviceViewBuilder viewBuilder = DrataraDeviceViewFactories.Instance.GetFactory(CurrentConnection.Instance.CurrentDevice.FullName).CrateViewBuilder();
            // The menu description from the device's view builder is added to barManager next to
            // the fixed File, Device, Tools and About menus.
            new MenuBuilder(barManager, viewBuilder.GetMenu()).Build();
        }

        private void EnableDisconnectOption(bool enable)
        {
            menuItemDisconnect.Enabled = enable;
        }

        #endregion

        private void SettingsMenuItemClick(object sender, ItemClickEventArgs e)
        {
            // Settings open only while no device is connected; otherwise a localized warning is
            // shown.
            if (CurrentConnection.Instance.CurrentDevice == null)
            {
                SettingsView settingsView = new SettingsView();
                settingsView.ShowDialog(this);
            }
            else
            {
                ShowWarning(Resources.MainViewLocalization.ShowInfoToChangeSettingsDisconnectWithDeviceMessage);
            }
        }

        private void ExitMenuItemClick(object sender, ItemClickEventArgs e)
        {
            // Application.Exit raises FormClosing, so MainFormFormClosing still closes the
            // connection.
            Application.Exit();
        }

        private void MenuItemAboutClick(object sender, ItemClickEventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }

        private void MainFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is never cancelled. The connection closes without a question, and any error
            // is shown by Disconnect without stopping the close.
            e.Cancel = false;
            Disconnect(false);
        }

        private void MainFormFormClosed(object sender, FormClosedEventArgs e)
        {
            // Undoes both registrations made in MainFormLoad, so the connection and culture
            // singletons keep no reference to the closed form.
            CurrentConnection.Instance.ConnectionClosed -= ConnectionClosed;
            (DrataraCulture.Instace as DrataraCultureSubject).UnregisterObserver(this);

            if (_currentDeviceViewHostEventsHandler != null)
            {
                _currentDeviceViewHostEventsHandler.HostClosed();
            }
        }

        #region Status strip

        /// <summary>
        /// Fills the three status items from the current device, or falls back to the disconnected
        /// texts when none is set.
        /// </summary>
        private void UpdateStatusStrip()
        {
            if (CurrentConnection.Instance.CurrentDevice != null)
            {
                UpdateDeviceItem();
                UpdateSygnatureItem();
                UpdateStatusItem();
            }
            else
            {
                ClearStatusStrip();
            }
        }

        private void UpdateDeviceItem()
        {
            IDrataraDevice device = CurrentConnection.Instance.CurrentDevice;

            // Builds the caption from the localized label, the device name (the unknown-device
            // text when FullName is null) and the connection parameters in parentheses. When
            // ConnectionParameters is null, an empty string takes their place.
            lblDevice.Caption = StringExtension.FormatWith("{0}: {1} {2}",
                Resources.MainViewLocalization.LabelStatusBarDevice,
                device.FullName ?? Resources.MainViewLocalization.UnknowDeviceText, device.ConnectionParameters == null ? string.Empty : $"({device.ConnectionParameters.ToString()})");
        }

        private void UpdateSygnatureItem()
        {
            try
            {
                // If reading the signature throws, the error is shown and the signature caption
                // keeps its earlier text.
                string signature = CurrentConnection.Instance.CurrentDevice.GetSygnature();

                lblSygnature.Caption = StringExtension.FormatWith("{0}: {1}",
                    Resources.MainViewLocalization.LabelStatusBarSignature,
                    signature);
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
            }
        }

        private void UpdateStatusItem()
        {
            // The demo check comes first, so a demo connection shows the demo state whatever
            // IsOpen returns.
            if (CurrentConnection.Instance.IsDemoConnection())
            {
                CustomizeStatusItemToDemo();
            }
            else if (CurrentConnection.Instance.CurrentDevice.IsOpen())
            {
                CustomizeStatusItemToConnect();
            }
            else
            {
                CustomizeStatusItemToDisconnect();
            }
        }

        private void CustomizeStatusItemToDemo()
        {
            lblStatus.Caption = StringExtension.FormatWith("{0}: {1}",
                Resources.MainViewLocalization.LabelStatusBarDeviceState,
                Resources.MainViewLocalization.StatusBarStateConnectDemoMode);

            lblStatus.Glyph = Properties.Resources.demo_connection_16x16;
            lblStatus.Appearance.ForeColor = Color.Blue;
        }

        private void CustomizeStatusItemToConnect()
        {
            lblStatus.Caption = StringExtension.FormatWith("{0}: {1}",
                Resources.MainViewLocalization.LabelStatusBarDeviceState,
                Resources.MainViewLocalization.StatusBarStateConnect);

            lblStatus.Glyph = Properties.Resources.connect_16x16;
            lblStatus.Appearance.ForeColor = Color.SeaGreen;
        }

        private void CustomizeStatusItemToDisconnect()
        {
            lblStatus.Caption = StringExtension.FormatWith("{0}: {1}",
                Resources.MainViewLocalization.LabelStatusBarDeviceState,
                Resources.MainViewLocalization.StatusBarStateDisconnect);

            lblStatus.Glyph = Properties.Resources.disconnect_16x16;
            lblStatus.Appearance.ForeColor = Color.IndianRed;
        }

        /// <summary>
        /// Puts the localized disconnected texts in the device and signature items and gives the
        /// status item the disconnected glyph and colour.
        /// </summary>
        private void ClearStatusStrip()
        {
            lblDevice.Caption = StringExtension.FormatWith("{0}: {1}",
               Resources.MainViewLocalization.LabelStatusBarDevice,
               Resources.MainViewLocalization.StatusBarDeviceDisconnect);

            lblSygnature.Caption = StringExtension.FormatWith("{0}: {1}",
                Resources.MainViewLocalization.LabelStatusBarSignature,
                Resources.MainViewLocalization.StatusBarSignatureDisconnect);

            CustomizeStatusItemToDisconnect();
        }

        #endregion

        #region ICultureInfo implementation

        /// <summary>
        /// Sets localized captions on the fixed menu items, refreshes the status strip and, with a
        /// device connected, rebuilds the device menu so its captions change too. Any exception is
        /// shown in a message box, and the captions after the failing step keep their old text.
        /// </summary>
        public void UpdateResource()
        {
            try
            {
                this.menuItemFile.Caption = Resources.MainViewLocalization.MenuFile;

                this.menuItemSettings.Caption = Resources.MainViewLocalization.MenuSettings;

                this.menuItemExit.Caption = Resources.MainViewLocalization.MenuExit;

                this.menuItemDevice.Caption = Resources.MainViewLocalization.MenuDevice;
                this.menuItemConnect.Caption = Resources.MainViewLocalization.MenuDeviceNew;
                this.menuItemDisconnect.Caption = Resources.MainViewLocalization.MenuDeviceDisconnect;

                this.menuItemTools.Caption = Resources.MainViewLocalization.MenuTools;

                this.menuItemAbout.Caption = Resources.MainViewLocalization.MenuAbout;

                menuItemFirmwareUpdate.Caption = Resources.MainViewLocalization.MenuUpdateFirmware;

                menuItemHardwareKey.Caption = Resources.MainViewLocalization.MenuItemHardwareKey;

                //refresh device items, status bar
                UpdateStatusStrip();

                if (CurrentConnection.Instance.CurrentDevice != null)
                {
                    // The device menu is cleaned before it is rebuilt, as in Connect, so building
                    // starts from the fixed menus alone.
                    new MenuCleaner(barManager).Clean();
                    BuildMenu();
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(this, ex.Message, MessegesLocalization.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        #endregion

        #region IDratara
        public IBaseView CurrentView
        {
            get
            {
                return _currentDeviceView;
            }
        }

        /// <summary>
        /// Shows only views that are also UserControls; any other view is ignored and the current
        /// view stays. A new view replaces the old one and is docked to fill the panel.
        /// </summary>
        public void ShowDocumentView(IBaseView view)
        {
            UserControl deviceView = view as UserControl;
            if (deviceView != null)
            {
                _currentDeviceView = view;
                UserControlsPanel.Controls.Clear();
                UserControlsPanel.Controls.Add(deviceView);
                deviceView.Dock = DockStyle.Fill;
            }

        }

        public DialogResult ShowDialogView(Form dialog)
        {
            // Shown modally with this form as owner; the caller gets the dialog's result.
            return dialog.ShowDialog(this);
        }

        public void ShowForm(Form form)
        {
            // Shown modeless, with no owner set.
            form.Show();
        }

        /// <summary>
        /// Opens the wait form only when none is visible, so a second call while one is shown
        /// changes neither caption nor description. If opening it or setting its text throws, any
        /// visible splash form is closed and the exception is swallowed.
        /// </summary>
        public void ShowWaitDialog(string caption, string description)
        {
            try
            {
                if (SplashScreenManager.Default == null || SplashScreenManager.Default.IsSplashFormVisible == false)
                {
                    SplashScreenManager.ShowForm(this, typeof(DrataraWaitForm), useFadeIn: false, useFadeOut: true);
                    SplashScreenManager.Default.SetWaitFormDescription(description);
                    SplashScreenManager.Default.SetWaitFormCaption(caption);
                }
            }
            catch
            {
                if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
                {
                    SplashScreenManager.CloseForm();
                }
            }
        }

        public void SetWaitDialogDescription(string description)
        {
            // Reads SplashScreenManager.Default directly, so it belongs between ShowWaitDialog and
            // CloseWaitDialog.
            SplashScreenManager.Default.SetWaitFormDescription(description);
        }

        public void CloseWaitDialog()
        {
            // Does nothing when no wait form is visible, so extra calls have no effect.
            if (SplashScreenManager.Default != null && SplashScreenManager.Default.IsSplashFormVisible)
            {
                SplashScreenManager.CloseForm();
            }
        }

        public void ShowInfo(string text)
        {
            XtraMessageBox.Show(text, MessegesLocalization.CaptionInformation, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public void ShowWarning(string text)
        {
            // Warnings use the error caption with the warning icon.
            XtraMessageBox.Show(text, MessegesLocalization.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowError(string text)
        {
            XtraMessageBox.Show(text, MessegesLocalization.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void DisableToolsMenuItem(string name)
        {
            SetEnablementOfToolsMenuItem(name, false);
        }
        public void EnableToolsMenuItem(string name)
        {
            SetEnablementOfToolsMenuItem(name, true);
        }

        /// <summary>
        /// Finds the Tools submenu in barManager.Items by SystemMenuItems.Tools.Name and sets
        /// Enabled on each linked item whose Name matches. Nothing changes if that item is missing,
        /// is not a BarSubItem, or has no matching link.
        /// </summary>
        public void SetEnablementOfToolsMenuItem(string name, bool enabled)
        {
            if (barManager.Items[SystemMenuItems.Tools.Name] is BarSubItem barSubItem)
            {
                foreach (BarButtonItemLink itemLink in barSubItem.ItemLinks)
                {
                    if (itemLink.Item.Name == name)
                    {
                        itemLink.Item.Enabled = enabled;
                    }
                }
            }
        }
        #endregion

        #region Designer
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.Bar barMainMenu;
        private DevExpress.XtraBars.Bar barStatus;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarSubItem menuItemFile;
        private BarButtonItem menuItemSettings;
        private BarButtonItem menuItemExit;
        private BarSubItem menuItemDevice;
        private BarButtonItem menuItemConnect;
        private BarButtonItem menuItemDisconnect;
        private BarSubItem menuItemTools;
        private BarButtonItem menuItemFirmwareUpdate;
        private DevExpress.XtraBars.BarButtonItem menuItemAbout;
        private DevExpress.XtraBars.BarLinkContainerItem barLinkContainerItem1;
        private DevExpress.XtraBars.BarStaticItem lblDevice;
        private DevExpress.XtraBars.BarStaticItem lblSygnature;
        private DevExpress.XtraBars.BarStaticItem lblStatus;
        private DevExpress.XtraBars.BarButtonItem menuItemHardwareKey;
        private DevExpress.XtraBars.BarButtonItem menuItemOptions;
        /// <summary>
        /// Fills the client area between the menu and status bars and holds at most one device
        /// document view.
        /// </summary>
        private System.Windows.Forms.Panel UserControlsPanel;

        #endregion
    }

    #region Designer generated code
    partial class MainForm
    {
        /// <summary>
        /// Holds designer components such as barManager and is disposed with the form in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed File, Device, Tools and About menus, each submenu with a Tag, and the
        /// status bar with device, signature and status items. It also wires the menu click
        /// handlers and the Load, Shown, FormClosing and FormClosed events used above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.UserControlsPanel = new System.Windows.Forms.Panel();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.barMainMenu = new DevExpress.XtraBars.Bar();
            this.menuItemFile = new DevExpress.XtraBars.BarSubItem();
            this.menuItemSettings = new DevExpress.XtraBars.BarButtonItem();
            this.menuItemExit = new DevExpress.XtraBars.BarButtonItem();
            this.menuItemDevice = new DevExpress.XtraBars.BarSubItem();
            this.menuItemConnect = new DevExpress.XtraBars.BarButtonItem();
            this.menuItemDisconnect = new DevExpress.XtraBars.BarButtonItem();
            this.menuItemTools = new DevExpress.XtraBars.BarSubItem();
            this.menuItemFirmwareUpdate = new DevExpress.XtraBars.BarButtonItem();
            this.menuItemHardwareKey = new DevExpress.XtraBars.BarButtonItem();
            this.menuItemAbout = new DevExpress.XtraBars.BarButtonItem();
            this.barStatus = new DevExpress.XtraBars.Bar();
            this.lblDevice = new DevExpress.XtraBars.BarStaticItem();
            this.lblSygnature = new DevExpress.XtraBars.BarStaticItem();
            this.lblStatus = new DevExpress.XtraBars.BarStaticItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barLinkContainerItem1 = new DevExpress.XtraBars.BarLinkContainerItem();
            this.menuItemOptions = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.SuspendLayout();
            // 
            // UserControlsPanel
            // 
            this.UserControlsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.UserControlsPanel.Location = new System.Drawing.Point(0, 20);
            this.UserControlsPanel.Name = "UserControlsPanel";
            this.UserControlsPanel.Size = new System.Drawing.Size(855, 657);
            this.UserControlsPanel.TabIndex = 4;
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.AllowMoveBarOnToolbar = false;
            this.barManager.AllowQuickCustomization = false;
            this.barManager.AllowShowToolbarsPopup = false;
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.barMainMenu,
            this.barStatus});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.menuItemFile,
            this.menuItemSettings,
            this.barLinkContainerItem1,
            this.menuItemExit,
            this.menuItemDevice,
            this.menuItemTools,
            this.menuItemAbout,
            this.menuItemConnect,
            this.menuItemDisconnect,
            this.menuItemFirmwareUpdate,
            this.lblDevice,
            this.lblSygnature,
            this.lblStatus,
            this.menuItemHardwareKey,
            this.menuItemOptions});
            this.barManager.MainMenu = this.barMainMenu;
            this.barManager.MaxItemId = 17;
            this.barManager.StatusBar = this.barStatus;
            // 
            // barMainMenu
            // 
            this.barMainMenu.BarName = "Main menu";
            this.barMainMenu.DockCol = 0;
            this.barMainMenu.DockRow = 0;
            this.barMainMenu.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barMainMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemFile),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemDevice),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemTools),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemAbout)});
            this.barMainMenu.OptionsBar.AllowQuickCustomization = false;
            this.barMainMenu.OptionsBar.DisableCustomization = true;
            this.barMainMenu.OptionsBar.DrawDragBorder = false;
            this.barMainMenu.OptionsBar.MultiLine = true;
            this.barMainMenu.OptionsBar.UseWholeRow = true;
            this.barMainMenu.Text = "Main menu";
            // 
            // menuItemFile
            // 
            this.menuItemFile.Caption = "&File";
            this.menuItemFile.Id = 1;
            this.menuItemFile.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemSettings),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemExit, true)});
            this.menuItemFile.Name = "menuItemFile";
            this.menuItemFile.Tag = "FILE";
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Caption = "Settings";
            this.menuItemSettings.Id = 2;
            this.menuItemSettings.Name = "menuItemSettings";
            this.menuItemSettings.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SettingsMenuItemClick);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Caption = "Exit";
            this.menuItemExit.Id = 4;
            this.menuItemExit.ImageOptions.Image = global::DrateLix.Properties.Resources.exit_16x16;
            this.menuItemExit.Name = "menuItemExit";
            this.menuItemExit.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ExitMenuItemClick);
            // 
            // menuItemDevice
            // 
            this.menuItemDevice.Caption = "&Device";
            this.menuItemDevice.Id = 6;
            this.menuItemDevice.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemConnect),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemDisconnect)});
            this.menuItemDevice.Name = "menuItemDevice";
            this.menuItemDevice.Tag = "DEVICE";
            // 
            // menuItemConnect
            // 
            this.menuItemConnect.Caption = "New";
            this.menuItemConnect.Id = 9;
            this.menuItemConnect.ImageOptions.Image = global::DrateLix.Properties.Resources.connect_16x16;
            this.menuItemConnect.Name = "menuItemConnect";
            this.menuItemConnect.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ConnectMenuItemClick);
            // 
            // menuItemDisconnect
            // 
            this.menuItemDisconnect.Caption = "Disconnect";
            this.menuItemDisconnect.Id = 10;
            this.menuItemDisconnect.Name = "menuItemDisconnect";
            this.menuItemDisconnect.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DisconnectMenuItemClick);
            // 
            // menuItemTools
            // 
            this.menuItemTools.Caption = "&Tools";
            this.menuItemTools.Id = 7;
            this.menuItemTools.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemFirmwareUpdate),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuItemHardwareKey, true)});
            this.menuItemTools.Name = "menuItemTools";
            this.menuItemTools.Tag = "TOOLS";
            // 
            // menuItemFirmwareUpdate
            // 
            this.menuItemFirmwareUpdate.Caption = "Update firmware";
            this.menuItemFirmwareUpdate.Id = 11;
            this.menuItemFirmwareUpdate.Name = "menuItemFirmwareUpdate";
            this.menuItemFirmwareUpdate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.MenuItemFirmwareUpdateClick);
            // 
            // menuItemHardwareKey
            // 
            this.menuItemHardwareKey.Caption = "Hardware key";
            this.menuItemHardwareKey.Id = 15;
            this.menuItemHardwareKey.Name = "menuItemHardwareKey";
            this.menuItemHardwareKey.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.MenuItemHardwareKeyItemClick);
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Caption = "&About";
            this.menuItemAbout.Id = 8;
            this.menuItemAbout.Name = "menuItemAbout";
            this.menuItemAbout.Tag = "ABOUT";
            this.menuItemAbout.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.MenuItemAboutClick);
            // 
            // barStatus
            // 
            this.barStatus.BarName = "Status bar";
            this.barStatus.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.barStatus.DockCol = 0;
            this.barStatus.DockRow = 0;
            this.barStatus.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.barStatus.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.lblDevice),
            new DevExpress.XtraBars.LinkPersistInfo(this.lblSygnature),
            new DevExpress.XtraBars.LinkPersistInfo(this.lblStatus)});
            this.barStatus.OptionsBar.AllowQuickCustomization = false;
            this.barStatus.OptionsBar.DisableCustomization = true;
            this.barStatus.OptionsBar.DrawDragBorder = false;
            this.barStatus.OptionsBar.DrawSizeGrip = true;
            this.barStatus.OptionsBar.RotateWhenVertical = false;
            this.barStatus.OptionsBar.UseWholeRow = true;
            this.barStatus.Text = "Status bar";
            // 
            // lblDevice
            // 
            this.lblDevice.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.lblDevice.Caption = "Device";
            this.lblDevice.Id = 12;
            this.lblDevice.ImageOptions.Image = global::DrateLix.Properties.Resources.device_16x161;
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            this.lblDevice.Size = new System.Drawing.Size(280, 0);
            this.lblDevice.Width = 280;
            // 
            // lblSygnature
            // 
            this.lblSygnature.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.lblSygnature.Caption = "Sygnature";
            this.lblSygnature.Id = 13;
            this.lblSygnature.Name = "lblSygnature";
            this.lblSygnature.Size = new System.Drawing.Size(330, 0);
            // 
            // lblStatus
            // 
            this.lblStatus.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.lblStatus.AutoSize = DevExpress.XtraBars.BarStaticItemSize.Spring;
            this.lblStatus.Caption = "Status";
            this.lblStatus.Id = 14;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            this.lblStatus.Size = new System.Drawing.Size(210, 0);
            this.lblStatus.Width = 210;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager;
            this.barDockControlTop.Size = new System.Drawing.Size(855, 20);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 677);
            this.barDockControlBottom.Manager = this.barManager;
            this.barDockControlBottom.Size = new System.Drawing.Size(855, 26);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 20);
            this.barDockControlLeft.Manager = this.barManager;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 657);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(855, 20);
            this.barDockControlRight.Manager = this.barManager;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 657);
            // 
            // barLinkContainerItem1
            // 
            this.barLinkContainerItem1.Caption = "barLinkContainerItem1";
            this.barLinkContainerItem1.Id = 3;
            this.barLinkContainerItem1.Name = "barLinkContainerItem1";
            // 
            // menuItemOptions
            // 
            this.menuItemOptions.Caption = "Options";
            this.menuItemOptions.Id = 16;
            this.menuItemOptions.Name = "menuItemOptions";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(855, 703);
            this.Controls.Add(this.UserControlsPanel);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("MainForm.IconOptions.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DrateLix";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFormFormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainFormFormClosed);
            this.Load += new System.EventHandler(this.MainFormLoad);
            this.Shown += new System.EventHandler(this.MainFormShown);
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    #endregion
}
