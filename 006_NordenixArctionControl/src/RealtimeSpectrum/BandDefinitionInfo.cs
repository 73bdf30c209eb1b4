/*
 * Extends a band definition with an on/off flag, the spectrum points collected for the band, and a
 * color that reads as white while the band is disabled.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Zalbezo.Common.DataTypes.Eeg;

namespace Nordenix.Arction.Control.RealtimeSpectrum
{
    public class BandDefinitionInfo : BandDefinition
    {
        private string _color;
        /// <summary>
        /// Two-line label: the band label, then its range, e.g. "Alpha" over "8-12Hz".
        /// </summary>
        public string DetailedLabel => $"{Label}\n{FMinHz}-{FMaxHz}Hz";

        public bool IsEnabled { get; set; }

        public List<AreaSeriesPoint> Values { get; set; }

        public string Color
        {
            get
            {
                // The stored color is kept, so enabling the band again restores it.
                if(!IsEnabled)
                    return Colors.White.ToString();
                return _color;
            }
            set { _color = value; }
        }

        public BandDefinitionInfo()
        {
            Values=new List<AreaSeriesPoint>();
            IsEnabled = true;
        }
    }
}
