// Stand-in for DevExpress (stubs/DevExpress): a layout control that places each item's control
// in the item's rectangle, aligned as the item says.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }

    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public bool TextVisible { get; set; }
        public Size TextSize { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
        public HorzAlignment ContentHorzAlignment { get; set; }
        public VertAlignment ContentVertAlignment { get; set; }
        public Size MaxSize { get; set; }
        public Size MinSize { get; set; }
        public SizeConstraintsType SizeConstraintsType { get; set; }

        /// <summary>The control's bounds: its own size, aligned in the item (filling it when not aligned).</summary>
        internal Rectangle ControlBounds(Utils.Padding padding)
        {
            var area = new Rectangle(Location.X + padding.Left, Location.Y + padding.Top, Size.Width, Size.Height);
            var size = Control.GetPreferredSize(area.Size);
            int width = ContentHorzAlignment == HorzAlignment.Default ? area.Width : System.Math.Min(size.Width, area.Width);
            int height = ContentVertAlignment == VertAlignment.Default ? area.Height : System.Math.Min(size.Height, area.Height);
            int x = ContentHorzAlignment == HorzAlignment.Center ? area.X + (area.Width - width) / 2 : ContentHorzAlignment == HorzAlignment.Far ? area.Right - width : area.X;
            int y = ContentVertAlignment == VertAlignment.Center ? area.Y + (area.Height - height) / 2 : ContentVertAlignment == VertAlignment.Bottom ? area.Bottom - height : area.Y;
            return new Rectangle(x, y, width, height);
        }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; }
        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();
        public Utils.Padding Padding { get; set; }
    }

    public class LayoutControl : Panel, ISupportInitialize, XtraEditors.IStyleController
    {
        public LayoutControlGroup Root { get; set; }

        public void BeginInit() { }

        public void EndInit() => PerformLayout();

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Root == null) return;
            // Only items directly in Root are placed, each at its fixed Location and Size. Nested
            // groups, item captions (TextVisible, TextSize) and MinSize or MaxSize are not handled
            // here, whereas DevExpress lays out nested groups, draws item captions and resizes
            // items with the control.
            foreach (var item in Root.Items)
                if (item is LayoutControlItem layoutItem && layoutItem.Control != null)
                    layoutItem.Control.Bounds = layoutItem.ControlBounds(Root.Padding);
        }
    }
}

namespace DevExpress.XtraLayout.Utils
{
    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public int Left { get; }
        public int Right { get; }
        public int Top { get; }
        public int Bottom { get; }
    }
}
