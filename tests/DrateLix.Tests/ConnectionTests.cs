/*
 * Drives the desktop tool's WinForms UI against a simulated RVOS device run by DeviceProcess. It
 * covers connecting through the device selector, showing device state, menus and configuration,
 * and rejecting bad connection input. It also covers disconnecting, refusing settings while
 * connected, sending firmware and exiting. Each test starts a device, may seed it through
 * device.Open(), and runs its steps inside Ui.Run. The Ui helpers find controls, click menus,
 * answer message boxes through Ui.Answer and record shown boxes in Ui.Boxes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Dratara.Infrastructure.Device;
using Dratara.Infrastructure.Device.RVOS.Objects.Credential;
using Dratara.Vdm.Presentation.FirmwareUpdate;
using DrateLix.Devices;
using Xunit;

namespace DrateLix.Tests
{
    /// <summary>
    /// The tests share CurrentConnection.Instance and Ui's static state, so they sit in one xUnit
    /// collection, which runs one test at a time.
    /// </summary>
    [Collection("UI")]
    public class ConnectionTests
    {
        /// <summary>
        /// Fills the selector's RVOS connection fields and clicks Connect; the user and password
        /// are fixed test values.
        /// </summary>
        private static void Connect(SelectDevice selector, int port, string key, string address = "127.0.0.1")
        {
            var edit = Ui.Find<RVOSConnectionParametersEdit>(selector);
            edit.Address.Text = address;
            edit.Port.Text = port.ToString();
            edit.User.Text = "admin";
            edit.Password.Text = "secret";
            edit.Key.Text = key;
            Ui.Find<SimpleButton>(selector, "btnConnect").PerformClick();
        }

        private static MainForm ConnectedMainForm(DeviceProcess device)
        {
            // Waits until the third status text reports the connection; on timeout the message
            // lists the status texts and any message boxes.
            var main = Ui.StartMainForm(selector => Connect(selector, device.Port, DeviceProcess.Key));
            Assert.True(Ui.Until(() => Ui.StatusTexts(main)[2] == "State: connected"), string.Join("|", Ui.StatusTexts(main)) + string.Join("|", Ui.Boxes.Select(b => b.Text)));
            return main;
        }

        [Fact]
        public void ConnectsAnRVOSDeviceAndShowsItsConfiguration()
        {
            using (var device = new DeviceProcess())
            {
                // Seeded before the UI connects so that the configuration view has a user to list.
                using (var library = device.Open())
                    library.SetCredential(new RVOSCredential { Id = 1001, PinCode = "12", ValidFrom = new DateTime(2020, 1, 1), ValidTo = new DateTime(2030, 1, 1), Description = "Alice", AccessPrivileges = new List<AccessPrivilege>(), File = { Index = 3 } });

                Ui.Run(() =>
                {
                    var main = ConnectedMainForm(device);
                    // The status bar shows the device type with its endpoint, the signature and
                    // the state; the RVOS menu is present while connected.
                    Assert.Equal(new[] { $"Device: RVOS v1.x (127.0.0.1:{device.Port})", "Signature: RVOS-SIM 1.0", "State: connected" }, Ui.StatusTexts(main));
                    Assert.Equal(new[] { "File", "Device", "RVOS", "Tools", "About" }, Ui.MenuTexts(main));
                    Assert.True(CurrentConnection.Instance.CurrentDevice.IsOpen());

                    var view = Ui.Find<RVOSConfigurationView>(main);
                    // The description Alice appears in the sixth column of the first tab's user
                    // list.
                    Assert.Equal("Alice", Ui.Find<ListView>(view.Tabs.TabPages[0]).Items[0].SubItems[5].Text);
                    // Clearing the panel and reopening from the RVOS menu shows that the menu
                    // recreates the configuration view.
                    main.Controls.OfType<Control>().SelectMany(Ui.Descendants).OfType<Panel>().Single(p => p.Name == "UserControlsPanel").Controls.Clear();
                    Ui.Menu(main, "RVOS", "Configuration").PerformClick();
                    Assert.NotNull(Ui.Find<RVOSConfigurationView>(main));
                });
            }
        }

        [Fact]
        public void WrongKeyUnreachableDeviceAndEmptyAddressShowErrorsAndConnectNothing()
        {
            using (var device = new DeviceProcess())
            {
                Ui.Run(() =>
                {
                    Ui.StartMainForm(selector =>
                    {
                        // Four failing attempts: a key the device refuses, a port with no
                        // listener, an empty address and a key that is too short. The selector
                        // stays open throughout.
                        Connect(selector, device.Port, "ffffffffffffffffffffffffffffffff");
                        Connect(selector, Ui.FreePort(), DeviceProcess.Key);
                        Connect(selector, device.Port, DeviceProcess.Key, address: "");
                        Connect(selector, device.Port, "12");
                        Assert.True(selector.Visible);
                        selector.Close();
                    });
                    // Each attempt shows one error box; the text for the unreachable port isn't
                    // checked.
                    Assert.Equal(4, Ui.Boxes.Count);
                    Assert.All(Ui.Boxes, box => Assert.Equal(MessageBoxIcon.Error, box.Icon));
                    Assert.Equal("The device refused the key.", Ui.Boxes[0].Text);
                    Assert.Equal("The device's address is empty.", Ui.Boxes[2].Text);
                    Assert.Equal("The key is 32 hexadecimal digits.", Ui.Boxes[3].Text);
                    Assert.Null(CurrentConnection.Instance.CurrentDevice);
                });
            }
        }

        [Fact]
        public void DisconnectAsksAndOnlyYesCloses()
        {
            using (var device = new DeviceProcess())
            {
                Ui.Run(() =>
                {
                    var main = ConnectedMainForm(device);
                    var connected = Ui.StatusTexts(main);

                    // Answering No leaves everything as it was, and both Disconnect and New ask
                    // the same question.
                    Ui.Answer = DialogResult.No;
                    Ui.Menu(main, "Device", "Disconnect").PerformClick();
                    Ui.Menu(main, "Device", "New").PerformClick();
                    Assert.Equal(new[] { "Disconnect the device?", "Disconnect the device?" }, Ui.Boxes.Select(b => b.Text));
                    Assert.Equal(connected, Ui.StatusTexts(main));
                    Assert.Contains("RVOS", Ui.MenuTexts(main));

                    // Answering Yes disconnects: the status resets, the RVOS menu and
                    // configuration view go, and no current device remains.
                    Ui.Answer = DialogResult.Yes;
                    Ui.Menu(main, "Device", "Disconnect").PerformClick();
                    Assert.True(Ui.Until(() => Ui.StatusTexts(main)[2] == "State: disconnected"), string.Join("|", Ui.Boxes.Select(b => b.Text)));
                    Assert.Equal(new[] { "Device: none", "Signature: none", "State: disconnected" }, Ui.StatusTexts(main));
                    Assert.Equal(new[] { "File", "Device", "Tools", "About" }, Ui.MenuTexts(main));
                    Assert.Empty(Ui.Descendants(main).OfType<RVOSConfigurationView>());
                    Assert.Null(CurrentConnection.Instance.CurrentDevice);
                });
            }
        }

        [Fact]
        public void SettingsAreRefusedWhileConnected()
        {
            using (var device = new DeviceProcess())
            {
                Ui.Run(() =>
                {
                    var main = ConnectedMainForm(device);
                    // Settings are refused with a warning while a device is connected.
                    Ui.Menu(main, "File", "Settings").PerformClick();
                    Assert.Equal("Disconnect the device before you change the settings.", Ui.Boxes.Single().Text);
                    Assert.Equal(MessageBoxIcon.Warning, Ui.Boxes.Single().Icon);
                });
            }
        }

        [Fact]
        public void FirmwareFileIsSentToTheConnectedDevice()
        {
            using (var device = new DeviceProcess())
            {
                var file = Path.GetTempFileName();
                // 3000 bytes of a repeating 0-255 pattern.
                File.WriteAllBytes(file, Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
                Ui.Run(() =>
                {
                    var main = ConnectedMainForm(device);
                    // The menu click shows the firmware view; the second callback sets the file
                    // name, sends and closes it.
                    Ui.WithDialog<FirmwareUpdateView>(() => Ui.Menu(main, "Tools", "Update firmware").PerformClick(), view =>
                    {
                        view.FileName = file;
                        view.Send();
                        view.Close();
                    });
                    Assert.Equal("The firmware was sent to the device.", Ui.Boxes.Single().Text);
                });
                // Reopening the device shows that its status reports the 3000 bytes received.
                using (var library = device.Open())
                    Assert.Contains("\"firmware\":3000", library.GetStatus());
            }
        }

        [Fact]
        public void ExitClosesTheConnection()
        {
            using (var device = new DeviceProcess())
            {
                Ui.Run(() =>
                {
                    var main = ConnectedMainForm(device);
                    // Kept before Exit so the test can check that this connection was closed and
                    // not only cleared.
                    var connected = CurrentConnection.Instance.CurrentDevice;
                    Ui.Menu(main, "File", "Exit").PerformClick();
                    Assert.True(Ui.Until(() => !main.Visible));
                    Assert.Null(CurrentConnection.Instance.CurrentDevice);
                    Assert.False(connected.IsOpen());
                });
            }
        }
    }
}
