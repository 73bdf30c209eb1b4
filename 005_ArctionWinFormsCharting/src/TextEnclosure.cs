/*
 * Builds a text box for a string the caller gives: a color-only fill, a black drop shadow, and red
 * text when bInsidePlot is true, otherwise ARGB 200, 247, 194, 0. The box is then sized to the
 * rectangle that the chart's dsvcm returns for that text and font.
 */
using System.Drawing;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views.ViewXY;

internal class TextEnclosure : eexjo
{
    public TextEnclosure(LightningChart chart, string text, bool bInsidePlot)
    {
        string strText = text;
        SharedFont font = eexeb.gknja(eexea.rdajj);

        // The old size object is disposed but stays in the field until the Size assignment at the
        // end replaces it.
        if (rpfon.m_size != null)
        {
            rpfon.m_size.Dispose();
        }

        rpfon.m_fill.Style = RectFillStyle.ColorOnly;

        rpfon.m_textStyle.m_shadow.Style = TextShadowStyle.DropShadow;
        rpfon.m_textStyle.m_shadow.DropColor = (Color)ColorRD.Black;

        rpfon.m_strText = strText;
        if (bInsidePlot)
            ChartTools.wxpne(ref rpfon.m_textStyle.qqfef, ColorRD.Red, ref rpfon.m_textStyle.m_colorUI);
        else
            ChartTools.wxpne(ref rpfon.m_textStyle.qqfef, ColorRD.FromArgb(200, 247, 194, 0), ref rpfon.m_textStyle.m_colorUI);
        rpfon.m_textStyle.qqfeg = font;
        // The font reference is built from the same shared font that is passed to dsvcm, so the
        // measured size matches the drawn font.
        rpfon.m_textStyle.m_fontRef = ExtensionsClass.xcxgd(rpfon.m_textStyle.qqfeg, null);
        RectangleRD rect = chart.dsvcm(rpfon.m_strText, rpfon.m_textStyle.qqfeg);
        rpfon.Size = new SizeDoubleXY(rect.Width, rect.Height);
    }

    protected override void Dispose(bool bExplicit)
    {
        if (bExplicit)
        {
            if (rpfon.m_fill != null && rpfon.m_fill.Bitmap != null)
                rpfon.m_fill.Bitmap.Dispose();
        }
        base.Dispose(bExplicit);
    }
}
