/*
 * Builds a notice text box that shows a fixed string in red with a shared font, sized to the
 * string's width and height as measured by the chart.
 */
using System.Drawing;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Views.ViewXY;

internal class NoticeEnclosure : eexjo
{
    public NoticeEnclosure(LightningChart chart)
    {
        string strText = eexkz.snhnm(15798);
        SharedFont font = eexeb.gknja(eexea.rdajj);

        PointInt measure = chart.MeasureText(strText, ExtensionsClass.xcxgd(font, null));

        // Any size object already held is disposed before the measured size replaces it.
        if (rpfon.m_size != null)
        {
            rpfon.m_size.Dispose();
        }
        rpfon.m_size = new SizeDoubleXY(measure.X, measure.Y);

        rpfon.m_strText = strText;
        ChartTools.wxpne(ref rpfon.m_textStyle.qqfef, ColorRD.Red, ref rpfon.m_textStyle.m_colorUI);
        rpfon.m_textStyle.qqfeg = font;
    }

    protected override void Dispose(bool bExplicit)
    {
        if (bExplicit)
        {
            // On explicit dispose, the fill bitmap is disposed before the base dispose.
            if (rpfon.m_fill != null && rpfon.m_fill.Bitmap != null)
                rpfon.m_fill.Bitmap.Dispose();
        }
        base.Dispose(bExplicit);
    }
}
