// Stand-in for DevExpress (stubs/DevExpress): the editors DrateLix uses, on Windows Forms
// controls. Each keeps the same values and raises the same events as the editor it stands for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public interface IStyleController { }

    public class FormIconOptions
    {
        private readonly Form _form;

        public FormIconOptions(Form form) { _form = form; }

        public Icon Icon { get => _form.Icon; set => _form.Icon = value; }
        public bool ShowIcon { get => _form.ShowIcon; set => _form.ShowIcon = value; }
    }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            IconOptions = new FormIconOptions(this);
        }

        public FormIconOptions IconOptions { get; }
    }

    public static class XtraMessageBox
    {
        /// <summary>Raised before a box is shown; a handler that sets Result answers it without showing it (for tests).</summary>
        public static event EventHandler<XtraMessageBoxEventArgs> Showing;

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => Show(null, text, caption, buttons, icon);

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var args = new XtraMessageBoxEventArgs { Text = text, Caption = caption, Buttons = buttons, Icon = icon };
            Showing?.Invoke(null, args);
            if (args.Result.HasValue) return args.Result.Value;
            // This falls back to the system message box, whereas DevExpress shows its own skinned
            // dialog.
            return owner == null ? MessageBox.Show(text, caption, buttons, icon) : MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }

    public class XtraMessageBoxEventArgs : EventArgs
    {
        public string Text { get; set; }
        public string Caption { get; set; }
        public MessageBoxButtons Buttons { get; set; }
        public MessageBoxIcon Icon { get; set; }
        public DialogResult? Result { get; set; }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            ImageAlign = ContentAlignment.MiddleLeft;
            TextImageRelation = TextImageRelation.ImageBeforeText;
        }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance.Changed += (s, e) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();

        public IStyleController StyleController { get; set; }

        private void ApplyAppearance()
        {
            if (Appearance.Options.UseFont && Appearance.Font != null) Font = Appearance.Font;
            if (Appearance.Options.UseForeColor) ForeColor = Appearance.ForeColor;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (Appearance.Options.UseTextOptions) TextAlign = Appearance.TextOptions.ToContentAlignment();
            base.OnPaint(e);
        }
    }

    /// <summary>A label whose text may hold one &lt;href=link&gt;text&lt;/href&gt;; clicking it raises HyperlinkClick with the link.</summary>
    public class HyperlinkLabelControl : LinkLabel
    {
        private static readonly Regex Href = new Regex("<href=(?<link>[^>]*)>(?<text>.*?)</href>");
        private string _markup;

        public HyperlinkLabelControl()
        {
            AutoSize = true;
        }

        public IStyleController StyleController { get; set; }

        public event HyperlinkClickEventHandler HyperlinkClick;

        public override string Text
        {
            get => base.Text;
            set
            {
                _markup = value ?? string.Empty;
                var match = Href.Match(_markup);
                base.Text = Href.Replace(_markup, m => m.Groups["text"].Value);
                Links.Clear();
                if (match.Success)
                    Links.Add(match.Index, match.Groups["text"].Value.Length, match.Groups["link"].Value);
                else
                    Links.Add(0, base.Text.Length, null);
            }
        }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            if (e.Link.LinkData is string link)
                HyperlinkClick?.Invoke(this, new HyperlinkClickEventArgs { Link = link, Text = base.Text });
        }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItem : ISupportInitialize
    {
        private int _updates;

        internal event EventHandler Changed;

        /// <summary>
        /// ReadOnly and NullText are stored but no editor here applies them, unlike DevExpress,
        /// where a read-only editor takes no input and an empty value shows NullText.
        /// </summary>
        public bool ReadOnly { get; set; }
        public string NullText { get; set; } = string.Empty;
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public void BeginInit() { }
        public void EndInit() { }
        public void BeginUpdate() => _updates++;

        public void EndUpdate()
        {
            if (--_updates <= 0) { _updates = 0; OnChanged(); }
        }

        protected void OnChanged()
        {
            if (_updates == 0) Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        private object _dataSource;

        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public bool ShowHeader { get; set; }
        public object DataSource { get => _dataSource; set { _dataSource = value; OnChanged(); } }

        internal IEnumerable<object> Rows => (_dataSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
    }

    public class RepositoryItemImageComboBox : RepositoryItem
    {
        public RepositoryItemImageComboBox()
        {
            Items.Changed += (s, e) => OnChanged();
        }

        public ImageComboBoxItemCollection Items { get; } = new ImageComboBoxItemCollection();
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        public CameraMenuItemVisibility ShowCameraMenuItem { get; set; }
        public bool ShowMenu { get; set; }
        public PictureSizeMode SizeMode { get; set; }
    }

    /// <summary>The base of the drop-down editors: a combo box whose items are rows and whose value is EditValue.</summary>
    public abstract class ComboEditBase : ComboBox
    {
        private object _editValue;
        private bool _filling;

        protected ComboEditBase()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get => _editValue;
            set
            {
                if (Equals(_editValue, value)) return;
                _editValue = value;
                SelectRowOf(value);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected abstract IEnumerable<object> RowsOf();
        protected abstract object ValueOf(object row);
        protected abstract string TextOf(object row);

        protected void Fill()
        {
            _filling = true;
            try
            {
                Items.Clear();
                foreach (var row in RowsOf()) Items.Add(new Row(row, TextOf(row)));
                SelectRowOf(_editValue);
            }
            finally
            {
                _filling = false;
            }
        }

        private void SelectRowOf(object value)
        {
            var wasFilling = _filling;
            _filling = true;
            SelectedIndex = Items.Cast<Row>().ToList().FindIndex(r => Equals(ValueOf(r.Value), value));
            _filling = wasFilling;
        }

        protected object SelectedRow => (SelectedItem as Row)?.Value;

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (_filling) return;
            if (SelectedItem is Row row) EditValue = ValueOf(row.Value);
            base.OnSelectedIndexChanged(e);
        }

        private sealed class Row
        {
            public Row(object value, string text) { Value = value; Text = text; }
            public object Value { get; }
            public string Text { get; }
            public override string ToString() => Text;
        }
    }

    /// <summary>Rows from Properties.DataSource, shown by DisplayMember and valued by ValueMember.</summary>
    public class LookUpEdit : ComboEditBase
    {
        public LookUpEdit()
        {
            Properties.Changed += (s, e) => Fill();
        }

        public RepositoryItemLookUpEdit Properties { get; } = new RepositoryItemLookUpEdit();

        public object GetSelectedDataRow() => SelectedRow;

        protected override IEnumerable<object> RowsOf() => Properties.Rows;
        protected override object ValueOf(object row) => Member(row, Properties.ValueMember);
        /// <summary>
        /// Columns and ShowHeader go unused here, so the list shows only each row's DisplayMember
        /// text, whereas DevExpress shows a drop-down with the listed columns and, when ShowHeader
        /// is set, their captions.
        /// </summary>
        protected override string TextOf(object row) => Member(row, Properties.DisplayMember)?.ToString();

        private static object Member(object row, string member) =>
            string.IsNullOrEmpty(member) ? row : row.GetType().GetProperty(member)?.GetValue(row, null) ?? row;
    }

    /// <summary>Rows from Properties.Items, shown by Description and valued by Value.</summary>
    public class ImageComboBoxEdit : ComboEditBase
    {
        public ImageComboBoxEdit()
        {
            Properties.Changed += (s, e) => Fill();
        }

        public RepositoryItemImageComboBox Properties { get; } = new RepositoryItemImageComboBox();

        protected override IEnumerable<object> RowsOf() => Properties.Items;
        protected override object ValueOf(object row) => ((ImageComboBoxItem)row).Value;
        protected override string TextOf(object row) => ((ImageComboBoxItem)row).Description?.ToString();
    }

    public class PictureEdit : PictureBox
    {
        public PictureEdit()
        {
            Properties.Changed += (s, e) => SizeMode = Properties.SizeMode == PictureSizeMode.Stretch ? PictureBoxSizeMode.StretchImage : PictureBoxSizeMode.Zoom;
        }

        public RepositoryItemPictureEdit Properties { get; } = new RepositoryItemPictureEdit();

        public IStyleController StyleController { get; set; }

        /// <summary>
        /// A value that is not an Image, such as a byte array, clears the picture here, whereas
        /// DevExpress also takes images given as byte arrays.
        /// </summary>
        public object EditValue { get => Image; set => Image = value as Image; }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Clip, Zoom and Squeeze all become Zoom here, so the image is always scaled to fit,
            // whereas DevExpress shows a clipped image at its own size and squeezes only images
            // larger than the control.
            SizeMode = Properties.SizeMode == PictureSizeMode.Stretch ? PictureBoxSizeMode.StretchImage : PictureBoxSizeMode.Zoom;
            base.OnPaint(pe);
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo, Ellipsis, Glyph }

    public enum PictureSizeMode { Clip, Stretch, Zoom, Squeeze }

    public enum CameraMenuItemVisibility { Auto, Always, Never }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; }
    }

    public class EditorButtonCollection : List<EditorButton>
    {
    }

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
        public string FieldName { get; }
        public string Caption { get; }
    }

    public class LookUpColumnInfoCollection : List<LookUpColumnInfo>
    {
    }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(object description, object value) { Description = description; Value = value; }
        public object Description { get; }
        public object Value { get; }
        public override string ToString() => Description?.ToString();
    }

    public class ImageComboBoxItemCollection : IEnumerable<object>
    {
        private readonly List<ImageComboBoxItem> _items = new List<ImageComboBoxItem>();

        internal event EventHandler Changed;

        public int Count => _items.Count;
        public ImageComboBoxItem this[int index] => _items[index];

        public void Clear() { _items.Clear(); Changed?.Invoke(this, EventArgs.Empty); }
        public void AddRange(ImageComboBoxItem[] items) { _items.AddRange(items); Changed?.Invoke(this, EventArgs.Empty); }

        public IEnumerator<object> GetEnumerator() => _items.Cast<object>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
