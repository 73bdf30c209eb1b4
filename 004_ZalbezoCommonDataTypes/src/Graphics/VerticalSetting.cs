/*
 * Pairs a vertical scale value with its display label and supplies the selectable scales.
 */
using Zalbezo.Common.DataTypes.Eeg;
using System.Collections.ObjectModel;

namespace Zalbezo.Common.DataTypes.Graphics
{
    public class VerticalSetting
    {
        public int Scale { get; set; }
        public string ScaleStr { get; set; }
        /// <summary>
        /// Returns a new collection on each call, with nine scales in ascending order; Scale is
        /// always in microvolts, so 1000 is labelled 1 mV and 100000 is 100 mV.
        /// </summary>
        public static ObservableCollection<VerticalSetting> ScalesFactory() =>
       new ObservableCollection<VerticalSetting>
       {
                new VerticalSetting{ Scale = 10,   ScaleStr = "10 µV"},
                new VerticalSetting{ Scale = 50,   ScaleStr = "50 µV"},
                new VerticalSetting{ Scale = 100,  ScaleStr = "100 µV" },
                new VerticalSetting{ Scale = 500,    ScaleStr = "500 µV" },
                new VerticalSetting{ Scale = 1000,   ScaleStr = "1 mV" },
                new VerticalSetting{ Scale = 5000,   ScaleStr = "5 mV" },
                new VerticalSetting{ Scale = 10000,    ScaleStr = "10 mV" },
                new VerticalSetting{ Scale = 50000,  ScaleStr = "50 mV" },
                new VerticalSetting{ Scale = 100000,  ScaleStr = "100 mV" }
       };
    }
}
