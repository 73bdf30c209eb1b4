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
        /// Colour of <paramref name="value"/>. Each step holds the highest value of its colour, steps in ascending
        /// order: with Steps, the colour of the first step whose value reaches <paramref name="value"/> (the last
        /// step's above them all); with Gradient, the blend of the two steps around it.
        /// </summary>
        public bool GetColorByValue(double value, out Color color)
        {
            color = Colors.Transparent;
            if (Steps.Count == 0)
                return false;
            int i = 0;
            while (i < Steps.Count - 1 && value > Steps[i].MaxValue)
                i++;
            color = Steps[i].Color;
            if (Type == PaletteType.Gradient && i > 0 && value < Steps[i].MaxValue)
            {
                var below = Steps[i - 1];
                double span = Steps[i].MaxValue - below.MaxValue;
                color = ChartTools.CalcGradient(below.Color, Steps[i].Color, 100 * (value - below.MaxValue) / span);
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
