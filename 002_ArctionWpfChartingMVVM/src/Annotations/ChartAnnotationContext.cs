/*
 * Bundles a LightningChart, a ryeba target and optional text; the two-argument constructor leaves
 * text null, and the three-argument one sets all three fields.
 */
namespace Arction.Wpf.ChartingMVVM.Annotations
{
    internal class ChartAnnotationContext
    {
        internal ryeba target;

        internal LightningChart chart;

        internal string text;

        public ChartAnnotationContext(LightningChart chart, ryeba target)
        {
            this.target=target;
            this.chart=chart;
        }

        public ChartAnnotationContext(LightningChart chart, ryeba target, string text)
        {
            this.target=target;
            this.chart=chart;
            this.text=text;
        }
    }
}
