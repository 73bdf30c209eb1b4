// Stand-in for the LightningChart WPF value-range palette (Arction.Wpf.Charting.ValueRangePalette): maps a value
// to a colour from its steps, as the callers read it with GetColorByValue.
using System.Collections.Generic;
using System.Windows.Media;

namespace Arction.Wpf.Charting
{
    public class ValueRangePalette
    {
        public ValueRangePalette(object owner) { }

        public List<PaletteStep> Steps { get; } = new List<PaletteStep>();
        public PaletteType Type { get; set; }

        /// <summary>
        /// Colour of <paramref name="value"/>: with Steps, the colour of the last step whose value it reaches (the first
        /// step's below them all); with Gradient, the blend of the two steps around it. Steps are in ascending order.
        /// </summary>
        public bool GetColorByValue(double value, out Color color)
        {
            color = Colors.Transparent;
            if (Steps.Count == 0)
                return false;
            int i = 0;
            while (i + 1 < Steps.Count && value >= Steps[i + 1].MaxValue)
                i++;
            color = Steps[i].Color;
            if (Type == PaletteType.Gradient && i + 1 < Steps.Count && value > Steps[i].MaxValue)
            {
                double span = Steps[i + 1].MaxValue - Steps[i].MaxValue;
                color = ChartTools.CalcGradient(Steps[i].Color, Steps[i + 1].Color, 100 * (value - Steps[i].MaxValue) / span);
            }
            return true;
        }
    }

    public class PaletteStep
    {
        public PaletteStep(ValueRangePalette owner, Color color, double maxValue) { Color = color; MaxValue = maxValue; }
        public Color Color { get; set; }
        public double MaxValue { get; set; }
    }

}
