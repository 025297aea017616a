/*
 * Drives the main window's File, Tools, About and Device menus through the Ui helpers, each test
 * running inside Ui.Run on its own UI thread, most with the start-up device selector simply
 * closed. Settings, About, hardware-key and selector dialogs are handled inside Ui.WithDialog once
 * their modal loop runs, and message boxes are read back from Ui.Boxes. Tests that change the
 * language, the RS message flag or the remembered device put them back afterwards, because the
 * settings file and the culture are shared by the later tests in the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Dratara.Infrastructure.Device;
using Dratara.Presentation.WindowsForms.Common;
using Dratara.Vdm.Presentation.Core;
using Dratara.Vdm.Presentation.Core.HardwareKey;
using Dratara.Vdm.Presentation.FirmwareUpdate;
using Xunit;

namespace DrateLix.Tests
{
    /// <summary>
    /// Sharing the UI collection with StartTests makes xUnit run these tests one after another;
    /// Ui.Run also serialises on its own lock.
    /// </summary>
    [Collection("UI")]
    public class ToolsTests
    {
        /// <summary>
        /// Starts the main window and closes the selector it opens, so no device is connected.
        /// </summary>
        private static MainForm Disconnected() => Ui.StartMainForm(selector => selector.Close());

        [Fact]
        public void LanguageChangeRelocalizesEveryOpenWindowAndIsKept()
        {
            Ui.Run(() =>
            {
                var main = Disconnected();
                // A modeless second window, used to show that the language change also reaches
                // windows other than the main one.
                var selector = new SelectDevice();
                selector.Show();
                try
                {
                    Ui.WithDialog<SettingsView>(() => Ui.Menu(main, "File", "Settings").PerformClick(), settings =>
                    {
                        // Picking the second language is expected to give the Slovak ("sk") texts
                        // asserted below.
                        settings.LanguageEdit.SelectedIndex = 1;
                        settings.ShowRSMessageEdit.Checked = false;
                        settings.AcceptButton.PerformClick();
                    });
                    Assert.Equal(new[] { "Súbor", "Zariadenie", "Nástroje", "O programe" }, Ui.MenuTexts(main));
                    Assert.Equal("Stav: odpojené", Ui.StatusTexts(main)[2]);
                    Assert.Equal("Výber zariadenia", selector.Text);
                    Assert.Equal("sk", ConfigurationWrapper.GetLanguage());
                    Assert.False(ConfigurationWrapper.ShouldShowRSCommunicationMessage());
                }
                finally
                {
                    // Restores English and the RS message flag even when an assertion fails, since
                    // later tests read the same settings file and culture.
                    ConfigurationWrapper.SetLanguage("en");
                    ConfigurationWrapper.SetShowRSCommunicationMessage(true);
                    DrataraCulture.Instace.ChangeCulture("en");
                }
                // Switching the culture back must relocalize the main window's menu as well.
                Assert.Equal("File", Ui.MenuTexts(main)[0]);
            });
        }

        [Fact]
        public void AboutShowsTheAssemblyInfoLicencesAndWebsite()
        {
            Ui.Run(() =>
            {
                var main = Disconnected();
                Ui.WithDialog<AboutBox>(() => Ui.Menu(main, "About").PerformClick(), about =>
                {
                    Assert.Equal(new[] { "DrateLix", "v1.0.0.0", "Dratara", "Copyright © Dratara 2026" },
                        new[] { "lblAppName", "lblProductVersion", "lblCompanyName", "lblCopyright" }.Select(name => Ui.Find<LabelControl>(about, name).Text));
                    var website = Ui.Find<HyperlinkLabelControl>(about, "linkCompanyWebsite");
                    // The shown text and the address carried in the first link's data are compared
                    // together as one tuple.
                    Assert.Equal(("dratara.example", "https://www.dratara.example"), (website.Text, (string)website.Links[0].LinkData));
                    // Opening the site goes to the shell; where it can't, the About box stays up.
                    typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(website, new object[] { new LinkLabelLinkClickedEventArgs(website.Links[0]) });
                    Assert.True(website.LinkVisited && about.Visible);
                    // The licences link is a label with no PerformClick, so Ui.Click raises its
                    // Click; the licences dialog then opens modally inside the About box's loop,
                    // hence the nested WithDialog.
                    Ui.WithDialog<OpenSourceLicensesView>(() => Ui.Click(Ui.Find<HyperlinkLabelControl>(about, "linkOpenSourceLicenses")), licences =>
                    {
                        Assert.Contains("NLog - BSD 3-Clause License", licences.LicensesText);
                        Assert.Equal("Close", licences.CloseButtonCaption);
                        licences.Close();
                    });
                    // Closing About ends the outer modal loop so the test can return.
                    about.Close();
                });
            });
        }

        [Fact]
        public void HardwareKeyIsThisComputersAndTheSameEveryTime()
        {
            Ui.Run(() =>
            {
                var main = Disconnected();
                Ui.WithDialog<HardwareKeyView>(() => Ui.Menu(main, "Tools", "Hardware key").PerformClick(), view =>
                {
                    // Five groups of four upper-case hex digits joined by hyphens, for example
                    // 0A1B-2C3D-4E5F-6071-8293.
                    Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){4}$", view.Key);
                    // A second, independent ComputeKey call must give the same value the view
                    // shows.
                    Assert.Equal(HardwareKeyView.ComputeKey(), view.Key);
                    view.Close();
                });
            });
        }

        [Fact]
        public void FirmwareUpdateWithoutADeviceSaysSo()
        {
            Ui.Run(() =>
            {
                var main = Disconnected();
                Ui.Menu(main, "Tools", "Update firmware").PerformClick();
                // The warning goes through XtraMessageBox, whose Showing handler from Ui.Run
                // records it and answers OK; Single also fails if any other box appeared.
                Assert.Equal("No device is connected. Connect a device first.", Ui.Boxes.Single().Text);
                // No firmware update window may remain open after the warning.
                Assert.Empty(Application.OpenForms.OfType<FirmwareUpdateView>());
            });
        }

        /// <summary>
        /// A second device model so the selector lists more than one entry; Make throws and the
        /// view factory methods return null.
        /// </summary>
        private sealed class OtherModel : IDrataraDeviceExtendedInfo, IDrataraDeviceFactory, IDrataraDeviceViewFactory
        {
            public string Name => "AAA";
            public string FullName => "AAA v1";
            public string FirmwareVersion => "1";
            public IEnumerable<CommunicationChannelType> SupportedCommunicationChannels => new[] { CommunicationChannelType.Offline };
            public IDrataraDeviceExtendedInfo Info => this;
            public IDrataraDevice Make(IConnectionParameters connectionParameters) => throw new NotSupportedException();
            public IDrataraDeviceHostViewEventsHandler CreateHostViewEventsHandler() => null;
            public IDrataraDeviceViewBuilder CrateViewBuilder() => null;
            public IConnectionParametersEdit CreateConnectionParametersEdit(byte communicationChannel, string deviceFullName) => null;
        }

        [Fact]
        public void TheModelSelectedLastIsSelectedAgain()
        {
            var other = new OtherModel();
            // Registered before Ui.Run so the selector shown at start already lists it.
            DrataraDeviceFactories.Instance.Register(other);
            DrataraDeviceViewFactories.Instance.Register(other.FullName, other);
            Ui.Run(() =>
            {
                // RVOS is remembered first, so the selector's initial choice is checked to come
                // from configuration.
                ConfigurationWrapper.SetLastSelectedDevice("RVOS");
                var main = Ui.StartMainForm(selector =>
                {
                    Assert.Equal("RVOS", selector.SelectedDeviceName);
                    // Changing the lookup's selection is what is expected to store AAA as the last
                    // selected device, checked after the selector closes.
                    Ui.Find<LookUpEdit>(selector, "lueDevices").SelectedIndex = 0;
                    Assert.Equal("AAA", selector.SelectedDeviceName);
                    selector.Close();
                });
                Assert.Equal("AAA", ConfigurationWrapper.GetLastSelectedDevice());
                string selected = null;
                // Device > New opens the selector again; its preselected model is read inside the
                // dialog and asserted only after it closes.
                Ui.WithDialog<SelectDevice>(() => Ui.Menu(main, "Device", "New").PerformClick(), next =>
                {
                    selected = next.SelectedDeviceName;
                    next.Close();
                });
                // RVOS is restored before the assertion so a failure here does not leave AAA
                // remembered for other tests.
                ConfigurationWrapper.SetLastSelectedDevice("RVOS");
                Assert.Equal("AAA", selected);
            });
        }
    }
}
