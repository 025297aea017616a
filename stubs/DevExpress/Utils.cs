// Stand-in for DevExpress (stubs/DevExpress): appearance options and hyperlink events.
using System;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public enum VertAlignment { Default, Top, Center, Bottom }

    public enum DefaultBoolean { True, False, Default }

    /// <summary>
    /// This stub keeps only horizontal and vertical alignment; the DevExpress class also has
    /// options such as word wrapping and trimming.
    /// </summary>
    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }

        public ContentAlignment ToContentAlignment()
        {
            var row = VAlignment == VertAlignment.Top ? 0 : VAlignment == VertAlignment.Bottom ? 2 : 1;
            var column = HAlignment == HorzAlignment.Center ? 1 : HAlignment == HorzAlignment.Far ? 2 : 0;
            return (ContentAlignment)(1 << (row * 4 + column));
        }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseForeColor { get; set; }
    }

    /// <summary>Colours, font and text alignment of an item; Changed tells its owner to repaint.</summary>
    public class AppearanceObject
    {
        private Font _font;
        private Color _foreColor;

        public event EventHandler Changed;

        public Font Font { get => _font; set { _font = value; Options.UseFont = true; Changed?.Invoke(this, EventArgs.Empty); } }
        public Color ForeColor { get => _foreColor; set { _foreColor = value; Options.UseForeColor = true; Changed?.Invoke(this, EventArgs.Empty); } }
        public TextOptions TextOptions { get; } = new TextOptions();
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public string Link { get; set; }
        public string Text { get; set; }
    }

    public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);
}
