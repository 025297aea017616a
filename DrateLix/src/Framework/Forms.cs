/*
 * Holds the program's dialogs. BaseDialogForm fills its controls and then sets its texts once, on
 * Load. DrataraWaitForm is the form SplashScreenManager shows for waits. SimpleDialog lays out
 * label/control rows above a right-to-left row of buttons, and it registers with
 * DrataraCultureSubject from Load until FormClosed, so UpdateResource runs when the dialog loads
 * and again on each language change. Each concrete dialog builds its rows and buttons in its
 * constructor but sets its captions only in UpdateResource. SettingsView and
 * RSCommunicationMessageView save their choices through ConfigurationWrapper. HardwareKeyView
 * hashes this machine's identity, and FirmwareUpdateView passes a file's bytes to
 * CurrentConnection's device.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraWaitForm;
using Dratara.Infrastructure.Device;
using Dratara.Vdm.Presentation.Core.Localization;

namespace Dratara.Vdm.Presentation.Core
{
    /// <summary>
    /// The base of the program's dialogs: on Load it fills its controls, then puts in its texts.
    /// </summary>
    public class BaseDialogForm : XtraForm, ICultureInfo
    {
        protected ErrorProvider errorProvider = new ErrorProvider();

        public BaseDialogForm()
        {
            // FillControls runs before UpdateResource, so anything it fills, such as list items,
            // already exists when the texts are set. PerformLayout then lays the form out again
            // with the new texts. The form does not register with DrataraCultureSubject, so a
            // language change while it is open does not reach it.
            Load += (s, e) =>
            {
                FillControls();
                UpdateResource();
                PerformLayout();
            };
        }

        protected virtual void FillControls()
        {
        }

        public virtual void UpdateResource()
        {
        }

        protected void ShowWaitDialog(string caption, string description)
        {
            // The form is shown first. The caption and description are then passed through
            // SplashScreenManager.Default to DrataraWaitForm's SetCaption and SetDescription
            // overrides.
            SplashScreenManager.ShowForm(this, typeof(DrataraWaitForm), useFadeIn: false, useFadeOut: true);
            SplashScreenManager.Default.SetWaitFormCaption(caption);
            SplashScreenManager.Default.SetWaitFormDescription(description);
        }

        protected void HideWaitDialog()
        {
            // Default is null while no wait form is shown, so calling this without ShowWaitDialog
            // first does nothing.
            if (SplashScreenManager.Default != null) SplashScreenManager.CloseForm();
        }

        protected void ShowError(string text)
        {
            XtraMessageBox.Show(this, text, MessegesLocalization.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>The wait form: a caption over a description.</summary>
    public class DrataraWaitForm : WaitForm
    {
        private readonly Label _caption = new Label { Dock = DockStyle.Top, Height = 24, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold), TextAlign = ContentAlignment.MiddleCenter };
        private readonly Label _description = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public DrataraWaitForm()
        {
            ClientSize = new Size(280, 70);
            // The description is added before the caption because WinForms docks controls in
            // reverse order of adding. The caption docks to the top first, and the description
            // then fills what is left.
            Controls.Add(_description);
            Controls.Add(_caption);
            // These defaults show until SetCaption or SetDescription replaces them.
            _caption.Text = MessegesLocalization.WaitFormCaption;
            _description.Text = MessegesLocalization.WaitFormDescription;
        }

        public string Caption => _caption.Text;

        public string Description => _description.Text;

        public override void SetCaption(string caption) => _caption.Text = caption;

        public override void SetDescription(string description) => _description.Text = description;
    }

    /// <summary>A dialog laid out as rows of controls over a row of buttons, localized on every language change.</summary>
    public abstract class SimpleDialog : XtraForm, ICultureInfo
    {
        /// <summary>
        /// Column 0 takes the labels and column 1 the controls; both columns size to their content.
        /// </summary>
        protected readonly TableLayoutPanel Rows = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
        /// <summary>
        /// Right-to-left flow puts the first button added at the far right. SettingsView adds
        /// Cancel before OK, so OK sits to the left of Cancel.
        /// </summary>
        protected readonly FlowLayoutPanel Buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(8, 0, 8, 8) };

        protected SimpleDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Rows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            Rows.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // Rows (Fill) is added before Buttons (Bottom), so the button row docks to the bottom
            // first and the rows take the rest.
            Controls.Add(Rows);
            Controls.Add(Buttons);
            // This runs on Load rather than in the constructor. The base constructor runs before a
            // subclass constructor assigns fields such as _ok, so an earlier UpdateResource would
            // read nulls. RegisterObserver ignores duplicates, so loading the dialog again does
            // not register it twice.
            Load += (s, e) => { DrataraCultureSubject.Instace.RegisterObserver(this); UpdateResource(); };
            FormClosed += (s, e) => DrataraCultureSubject.Instace.UnregisterObserver(this);
        }

        /// <summary>
        /// RowCount is read for the label and post-incremented for the control, so both land in the
        /// same row. On an empty table the label goes to (0,0), the control to (1,0), and RowCount
        /// becomes 1. A null label is replaced by an empty Label to keep the control in column 1.
        /// The control is returned so a caller can keep setting it, as HardwareKeyView does.
        /// </summary>
        protected T Row<T>(Label label, T control) where T : Control
        {
            Rows.Controls.Add(label ?? new Label(), 0, Rows.RowCount);
            Rows.Controls.Add(control, 1, Rows.RowCount++);
            if (label != null) label.AutoSize = true;
            return control;
        }

        /// <summary>
        /// A result other than None closes a modal dialog with that result after the click handler
        /// has run; None leaves the dialog open.
        /// </summary>
        protected Button Button(DialogResult result, EventHandler click = null)
        {
            var button = new SimpleButton { DialogResult = result, AutoSize = true };
            if (click != null) button.Click += click;
            Buttons.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Every caption is set here. This runs on Load and on each ChangeCulture, and it may
        /// arrive through BeginInvoke when the change comes from another thread.
        /// </summary>
        public abstract void UpdateResource();
    }

    /// <summary>The notice shown when the RS interface is chosen; it can be turned off for good.</summary>
    public class RSCommunicationMessageView : SimpleDialog
    {
        /// <summary>
        /// A maximum width of 360 with height 0 wraps the text at 360 pixels and lets it grow
        /// downward without limit.
        /// </summary>
        private readonly Label _text = new Label { AutoSize = true, MaximumSize = new Size(360, 0) };
        private readonly CheckBox _doNotShow = new CheckBox { AutoSize = true };
        private readonly Button _ok;

        public RSCommunicationMessageView()
        {
            Row(null, _text);
            Row(null, _doNotShow);
            // Only a checked box writes anything: it saves false. Leaving the box unchecked keeps
            // whatever setting was stored.
            _ok = Button(DialogResult.OK, (s, e) => { if (_doNotShow.Checked) ConfigurationWrapper.SetShowRSCommunicationMessage(false); });
            AcceptButton = _ok;
        }

        public override void UpdateResource()
        {
            Text = MessegesLocalization.RSMessageCaption;
            _text.Text = MessegesLocalization.RSMessageText;
            _doNotShow.Text = MessegesLocalization.RSMessageDoNotShowAgain;
            _ok.Text = MessegesLocalization.ButtonOk;
        }
    }

    /// <summary>The program's settings: its language and whether the RS interface notice is shown.</summary>
    public class SettingsView : SimpleDialog
    {
        /// <summary>
        /// Items go into the combo box in this order, so a combo index maps back to an entry here.
        /// The names are what ChangeCulture passes to CultureInfo.GetCultureInfo.
        /// </summary>
        public static readonly (string Name, string Text)[] Languages = { ("en", "English"), ("sk", "Slovenčina") };

        private readonly Label _languageLabel = new Label();
        private readonly ComboBox _language = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly CheckBox _showRSMessage = new CheckBox { AutoSize = true };
        private readonly Button _ok, _cancel;

        public SettingsView()
        {
            Row(_languageLabel, _language);
            Row(null, _showRSMessage);
            _language.Items.AddRange(Languages.Select(l => (object)l.Text).ToArray());
            // A saved name that is not listed gives -1, which Math.Max turns into 0 (English); a
            // saved "sk" gives 1.
            _language.SelectedIndex = Math.Max(0, Array.FindIndex(Languages, l => l.Name == ConfigurationWrapper.GetLanguage()));
            _showRSMessage.Checked = ConfigurationWrapper.ShouldShowRSCommunicationMessage();
            _cancel = Button(DialogResult.Cancel);
            _ok = Button(DialogResult.OK, (s, e) => Apply());
            AcceptButton = _ok;
            CancelButton = _cancel;
        }

        public ComboBox LanguageEdit => _language;

        public CheckBox ShowRSMessageEdit => _showRSMessage;

        private void Apply()
        {
            // Math.Max maps a SelectedIndex of -1 to the first language.
            var language = Languages[Math.Max(0, _language.SelectedIndex)].Name;
            ConfigurationWrapper.SetShowRSCommunicationMessage(_showRSMessage.Checked);
            ConfigurationWrapper.SetLanguage(language);
            // The settings are saved before ChangeCulture runs. ChangeCulture calls UpdateResource
            // on every registered window, including this one, so this dialog's texts change before
            // OK closes it.
            DrataraCultureSubject.Instace.ChangeCulture(language);
        }

        public override void UpdateResource()
        {
            Text = MessegesLocalization.SettingsCaption;
            _languageLabel.Text = DrataraCulture.GetLabelText(MessegesLocalization.SettingsLanguage);
            _showRSMessage.Text = MessegesLocalization.SettingsShowRSMessage;
            _ok.Text = MessegesLocalization.ButtonOk;
            _cancel.Text = MessegesLocalization.ButtonCancel;
        }
    }
}

namespace Dratara.Vdm.Presentation.Core.HardwareKey
{
    /// <summary>Shows this computer's hardware key, to be quoted when the product is licensed.</summary>
    public class HardwareKeyView : SimpleDialog
    {
        private readonly Label _label = new Label();
        private readonly TextBox _key = new TextBox { ReadOnly = true, Width = 300, Font = new Font(FontFamily.GenericMonospace, 10) };
        private readonly Button _copy, _close;

        public HardwareKeyView()
        {
            // Row returns the TextBox, so the computed key is written into it directly.
            Row(_label, _key).Text = ComputeKey();
            _close = Button(DialogResult.Cancel);
            // With DialogResult None, copying the key leaves the dialog open.
            _copy = Button(DialogResult.None, (s, e) => Clipboard.SetText(_key.Text));
            CancelButton = _close;
        }

        public string Key => _key.Text;

        /// <summary>
        /// Worked out from what identifies this machine (its machine id where the system keeps one,
        /// its name and processor count): the same on every run on the same machine.
        /// </summary>
        public static string ComputeKey()
        {
            // Only the first machine-id file that exists is read. The registry MachineGuid is
            // tried only on Windows and only when neither file exists.
            string machineId = null;
            foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                if (machineId == null && File.Exists(path)) machineId = File.ReadAllText(path).Trim();
            if (machineId == null && Environment.OSVersion.Platform == PlatformID.Win32NT)
                machineId = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string;

            // This produces text such as "<id>|HOST|8"; with no machine id the first field is
            // empty. A change of machine name or processor count therefore changes the key.
            var identity = string.Join("|", machineId ?? string.Empty, Environment.MachineName, Environment.ProcessorCount);
            using (var sha = SHA256.Create())
            {
                // BitConverter writes the 32-byte hash as uppercase hex pairs joined by dashes.
                // Removing the dashes leaves 64 hex characters.
                var hex = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(identity))).Replace("-", string.Empty);
                // The key uses only the first 20 hex characters, as five groups of four
                // (characters 0–3, 4–7, … 16–19) joined by dashes.
                return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 4, 4)));
            }
        }

        public override void UpdateResource()
        {
            Text = MessegesLocalization.HardwareKeyCaption;
            _label.Text = DrataraCulture.GetLabelText(MessegesLocalization.HardwareKeyLabel);
            _copy.Text = MessegesLocalization.HardwareKeyCopy;
            _close.Text = MessegesLocalization.ButtonClose;
        }
    }
}

namespace Dratara.Vdm.Presentation.FirmwareUpdate
{
    using Dratara.Vdm.Presentation.Core;

    /// <summary>Sends a firmware file that the user chooses to the connected device.</summary>
    public class FirmwareUpdateView : SimpleDialog
    {
        private readonly Label _fileLabel = new Label();
        private readonly TextBox _file = new TextBox { Width = 300 };
        private readonly Button _browse, _send, _close;

        public FirmwareUpdateView()
        {
            Row(_fileLabel, _file);
            _close = Button(DialogResult.Cancel);
            _send = Button(DialogResult.None, (s, e) => Send());
            // With buttons added as Close, Send, Browse and a right-to-left flow, Browse appears
            // leftmost and Close rightmost.
            _browse = Button(DialogResult.None, (s, e) => Browse());
            CancelButton = _close;
            // The check runs in Shown, so with no connected device the message appears over the
            // visible dialog, which then closes.
            Shown += (s, e) =>
            {
                if (CurrentConnection.Instance.CurrentDevice != null) return;
                XtraMessageBox.Show(this, MessegesLocalization.FirmwareUpdateNoDevice, MessegesLocalization.CaptionInformation, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            };
        }

        public string FileName { get => _file.Text; set => _file.Text = value; }

        private void Browse()
        {
            using (var dialog = new OpenFileDialog { CheckFileExists = true })
                if (dialog.ShowDialog(this) == DialogResult.OK) _file.Text = dialog.FileName;
        }

        /// <summary>
        /// A missing device or file is thrown into the same catch as a send failure, so every case
        /// ends in one error box showing the exception's message. The whole file is read into
        /// memory and sent on the UI thread. UseWaitCursor is reset on both the success and the
        /// error path.
        /// </summary>
        public void Send()
        {
            var device = CurrentConnection.Instance.CurrentDevice;
            try
            {
                if (device == null) throw new InvalidOperationException(MessegesLocalization.FirmwareUpdateNoDevice);
                // An empty path also fails File.Exists and ends here.
                if (!File.Exists(_file.Text)) throw new FileNotFoundException(MessegesLocalization.FirmwareUpdateNoFile, _file.Text);

                UseWaitCursor = true;
                device.SendFirmware(File.ReadAllBytes(_file.Text));
                UseWaitCursor = false;
                XtraMessageBox.Show(this, MessegesLocalization.FirmwareUpdateSent, MessegesLocalization.CaptionInformation, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Setting DialogResult closes the modal dialog after a successful send; after an
                // error it stays open.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                UseWaitCursor = false;
                XtraMessageBox.Show(this, ex.Message, MessegesLocalization.CaptionError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public override void UpdateResource()
        {
            Text = MessegesLocalization.FirmwareUpdateCaption;
            _fileLabel.Text = DrataraCulture.GetLabelText(MessegesLocalization.FirmwareUpdateFile);
            _browse.Text = MessegesLocalization.FirmwareUpdateBrowse;
            _send.Text = MessegesLocalization.FirmwareUpdateSend;
            _close.Text = MessegesLocalization.ButtonClose;
        }
    }
}

namespace Dratara.Presentation.WindowsForms.Common
{
    /// <summary>Shows the open-source licences from an RTF file.</summary>
    public class OpenSourceLicensesView : Form
    {
        private readonly RichTextBox _text = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, BackColor = SystemColors.Window };
        /// <summary>
        /// The button has no text until CloseButtonCaption is set.
        /// </summary>
        private readonly Button _close = new Button { Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };

        public OpenSourceLicensesView(string rtfFile)
        {
            ClientSize = new Size(600, 480);
            ShowInTaskbar = false;
            Controls.Add(_text);
            Controls.Add(_close);
            CancelButton = _close;
            // Loaded with the form: under Mono, text loaded before the box has a handle is
            // reformatted in the box's own font when the handle is made, and that can throw.
            Load += (s, e) => _text.LoadFile(rtfFile, RichTextBoxStreamType.RichText);
        }

        /// <summary>
        /// This stays empty until the form has loaded, because the file is read in Load; a file
        /// that cannot be read throws there.
        /// </summary>
        public string LicensesText => _text.Text;

        public string CloseButtonCaption { get => _close.Text; set => _close.Text = value; }
    }
}
