// Stand-in for the LightningChart WPF titles (Arction.Wpf.Charting.Titles): text, font, colour and shadow that
// the callers set; nothing is drawn.
using System.Windows.Media;

namespace Arction.Wpf.Charting.Titles
{
    public class TitleBase
    {
        public string Text { get; set; } = string.Empty;
        public bool Visible { get; set; } = true;
        public Color Color { get; set; }
        public WpfFont Font { get; set; } = new WpfFont(12);
        public TextShadow Shadow { get; } = new TextShadow();
    }

    public class TextShadow
    {
        public TextShadowStyle Style { get; set; }
        public bool Visible { get; set; }
        public Color Color { get; set; }
    }
}
