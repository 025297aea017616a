// Stand-in for DevExpress (stubs/DevExpress): the bar manager shows its main menu bar as a
// MenuStrip and its status bar as a StatusStrip, built from the bars' links and rebuilt when
// items or links change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

    public enum BarCanDockStyle { All, Left, Top, Right, Bottom, Floating }

    public enum BarStaticItemSize { None, Content, Spring }

    public enum BarItemPaintStyle { Standard, Caption, CaptionGlyph, CaptionInMenu }

    public enum BarItemLinkAlignment { Default, Left, Right }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemImageOptions
    {
        private Image _image;
        internal event EventHandler Changed;
        public Image Image { get => _image; set { _image = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    public class BarItem : Component
    {
        private string _caption;
        private bool _enabled = true;

        public BarItem()
        {
            ImageOptions.Changed += (s, e) => OnChanged();
            Appearance.Changed += (s, e) => OnChanged();
        }

        internal BarManager Manager { get; set; }
        internal event EventHandler Changed;

        public string Caption { get => _caption; set { _caption = value; OnChanged(); } }
        public int Id { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get => _enabled; set { _enabled = value; OnChanged(); } }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public Image Glyph { get => ImageOptions.Image; set => ImageOptions.Image = value; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BarItemPaintStyle PaintStyle { get; set; }

        public event ItemClickEventHandler ItemClick;

        public void PerformClick() => OnClick(null);

        internal void OnClick(BarItemLink link)
        {
            if (Enabled) ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        }

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarStaticItem : BarItem
    {
        public BarStaticItemSize AutoSize { get; set; }
        public Size Size { get; set; }
        public int Width { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
    }

    public class BarLinkContainerItem : BarItem
    {
        public BarLinkContainerItem() { LinksPersistInfo = new LinksInfo(this); }
        public LinksInfo LinksPersistInfo { get; }
        public BarItemLinkCollection ItemLinks => LinksPersistInfo.Links;
    }

    public class BarSubItem : BarLinkContainerItem
    {
    }

    public class BarItemLink
    {
        public BarItemLink(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
    }

    public class BarButtonItemLink : BarItemLink
    {
        public BarButtonItemLink(BarItem item, bool beginGroup) : base(item, beginGroup) { }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class BarItemLinkCollection : IEnumerable
    {
        internal readonly List<BarItemLink> List = new List<BarItemLink>();
        internal event EventHandler Changed;

        public int Count => List.Count;
        public BarItemLink this[int index] => List[index];

        public BarItemLink Add(BarItem item) => Insert(List.Count, item, false);

        public BarItemLink Insert(int index, BarItem item, bool beginGroup)
        {
            var link = item is BarButtonItem ? new BarButtonItemLink(item, beginGroup) : new BarItemLink(item, beginGroup);
            List.Insert(index, link);
            Changed?.Invoke(this, EventArgs.Empty);
            return link;
        }

        public void Remove(BarItemLink link)
        {
            if (List.Remove(link)) Changed?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    /// <summary>The links of a bar or sub item, as the designer lists them.</summary>
    public class LinksInfo
    {
        internal LinksInfo(object owner) { Owner = owner; }
        internal object Owner { get; }
        internal BarItemLinkCollection Links { get; } = new BarItemLinkCollection();

        public void AddRange(LinkPersistInfo[] infos)
        {
            foreach (var info in infos) Links.Insert(Links.Count, info.Item, info.BeginGroup);
        }
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
        public bool DrawSizeGrip { get; set; }
        public bool RotateWhenVertical { get; set; }
    }

    public class Bar
    {
        public Bar() { LinksPersistInfo = new LinksInfo(this); }
        public string BarName { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; }
        public LinksInfo LinksPersistInfo { get; }
        public BarItemLinkCollection ItemLinks => LinksPersistInfo.Links;
        public BarOptions OptionsBar { get; } = new BarOptions();
        public string Text { get; set; }
    }

    public class BarDockControl : Panel
    {
        public BarManager Manager { get; set; }
    }

    public class BarsCollection : List<Bar>
    {
    }

    public class BarDockControls : List<BarDockControl>
    {
    }

    public class BarItems : IEnumerable<BarItem>
    {
        private readonly BarManager _manager;
        private readonly List<BarItem> _items = new List<BarItem>();

        internal BarItems(BarManager manager) { _manager = manager; }

        public int Count => _items.Count;
        public BarItem this[int index] => _items[index];
        public BarItem this[string name] => _items.FirstOrDefault(item => item.Name == name);

        public void Add(BarItem item)
        {
            _items.Add(item);
            _manager.Attach(item);
        }

        public void AddRange(BarItem[] items)
        {
            foreach (var item in items) Add(item);
        }

        public void Remove(BarItem item)
        {
            if (_items.Remove(item)) _manager.Detach(item);
        }

        public IEnumerator<BarItem> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BarManager : Component, ISupportInitialize
    {
        private Form _form;
        private bool _initializing;
        private MenuStrip _menu;
        private StatusStrip _status;

        public BarManager() { Items = new BarItems(this); }

        public BarManager(IContainer container) : this() { container?.Add(this); }

        /// <summary>
        /// These customization flags are stored but nothing here reads them, so bars cannot be
        /// customized at run time here, whereas DevExpress uses them to allow or block customizing
        /// bars.
        /// </summary>
        public bool AllowCustomization { get; set; }
        public bool AllowMoveBarOnToolbar { get; set; }
        public bool AllowQuickCustomization { get; set; }
        public bool AllowShowToolbarsPopup { get; set; }
        public BarsCollection Bars { get; } = new BarsCollection();
        public BarDockControls DockControls { get; } = new BarDockControls();
        public BarItems Items { get; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public int MaxItemId { get; set; }
        public Form Form { get => _form; set { _form = value; Rebuild(); } }

        /// <summary>The main menu as shown.</summary>
        public MenuStrip MenuStrip => _menu;

        /// <summary>The status bar as shown.</summary>
        public StatusStrip StatusStrip => _status;

        public void BeginInit() => _initializing = true;

        public void EndInit()
        {
            _initializing = false;
            foreach (var bar in Bars) bar.ItemLinks.Changed += (s, e) => Rebuild();
            Rebuild();
        }

        internal void Attach(BarItem item)
        {
            item.Manager = this;
            item.Changed += ItemChanged;
            if (item is BarLinkContainerItem container) container.ItemLinks.Changed += (s, e) => Rebuild();
            Rebuild();
        }

        internal void Detach(BarItem item)
        {
            item.Changed -= ItemChanged;
            Rebuild();
        }

        private void ItemChanged(object sender, EventArgs e) => Rebuild();

        /// <summary>Builds the menu and status strips anew from the bars.</summary>
        public void Rebuild()
        {
            if (_initializing || _form == null || _form.IsDisposed) return;
            if (_form.IsHandleCreated && _form.InvokeRequired) { _form.BeginInvoke(new Action(Rebuild)); return; }

            // Only MainMenu and StatusBar are shown, as Windows Forms strips, so any other bar in
            // Bars, such as a toolbar, is not displayed here, unlike DevExpress, which draws every
            // bar where its DockStyle puts it.
            if (MainMenu != null)
            {
                _menu = _menu ?? new MenuStrip { Dock = DockStyle.Top };
                _menu.Items.Clear();
                _menu.Items.AddRange(MenuItems(MainMenu.ItemLinks).ToArray());
                Dock(_menu, DockStyle.Top);
            }

            if (StatusBar != null)
            {
                _status = _status ?? new StatusStrip { Dock = DockStyle.Bottom, SizingGrip = StatusBar.OptionsBar.DrawSizeGrip };
                _status.Items.Clear();
                _status.Items.AddRange(StatusItems(StatusBar.ItemLinks).ToArray());
                Dock(_status, DockStyle.Bottom);
            }
        }

        private void Dock(ToolStrip strip, DockStyle side)
        {
            var host = DockControls.FirstOrDefault(control => control.Dock == side);
            var parent = (Control)host ?? _form;
            if (strip.Parent != parent) parent.Controls.Add(strip);
            if (host != null) host.Height = strip.PreferredSize.Height;
        }

        private IEnumerable<ToolStripItem> MenuItems(BarItemLinkCollection links)
        {
            foreach (BarItemLink link in links)
            {
                if (!Items.Contains(link.Item)) continue;
                if (link.BeginGroup) yield return new ToolStripSeparator();
                var item = link.Item;
                var menuItem = new ToolStripMenuItem(item.Caption, item.ImageOptions.Image) { Name = item.Name, Enabled = item.Enabled, Tag = item };
                if (item is BarLinkContainerItem container)
                    menuItem.DropDownItems.AddRange(MenuItems(container.ItemLinks).ToArray());
                else
                    menuItem.Click += (s, e) => item.OnClick(link);
                yield return menuItem;
            }
        }

        private IEnumerable<ToolStripItem> StatusItems(BarItemLinkCollection links)
        {
            foreach (BarItemLink link in links)
            {
                var item = link.Item;
                // Each status bar link becomes a plain label with no Click handler, so ItemClick
                // is never raised from the status bar here, whereas DevExpress raises it when a
                // button item on a status bar is clicked.
                var label = new ToolStripStatusLabel(item.Caption, item.PaintStyle == BarItemPaintStyle.Caption ? null : item.ImageOptions.Image) { Name = item.Name, Tag = item, Enabled = item.Enabled };
                if (item.Appearance.Options.UseForeColor) label.ForeColor = item.Appearance.ForeColor;
                if (item is BarStaticItem staticItem)
                {
                    label.Spring = staticItem.AutoSize == BarStaticItemSize.Spring;
                    label.TextAlign = staticItem.Alignment == BarItemLinkAlignment.Right ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
                }
                yield return label;
            }
        }
    }
}
