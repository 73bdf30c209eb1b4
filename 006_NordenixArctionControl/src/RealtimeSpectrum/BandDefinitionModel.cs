/*
 * Sorts spectrum points into the bands whose frequency range contains each point, flips bands on
 * or off by label, and empties every band's collected points.
 */
using System.Collections.Generic;
using System.Linq;
using Arction.Wpf.Charting;

namespace Nordenix.Arction.Control.RealtimeSpectrum
{
    public class BandDefinitionModel
    {
        public List<BandDefinitionInfo> BandDefinitionInfos { get; set; }

        public bool SetValues(AreaSeriesPoint value)
        {
            // Both bounds are inclusive, so a point at X=12 goes into both an 8-12 band and a
            // 12-30 band.
            var infos = BandDefinitionInfos
                .Where(bandDefinitionInfo =>
                    value.X >= bandDefinitionInfo.FMinHz &&
                    value.X <= bandDefinitionInfo.FMaxHz);
            foreach (var bandDefinitionInfo in infos)
            {
                bandDefinitionInfo.Values.Add(value);
            }
            // Reports false when no band covers the point; the deferred filter runs again here.
            return infos.Any();
        }

        public void ToggleBand(string label)
        {
            BandDefinitionInfos.ForEach(x =>
            {
                // Every band with a matching label is toggled, not just the first.
                if (x.Label == label)
                {
                    x.IsEnabled = !x.IsEnabled;
                }
            });
        }

        public void  Reset()
        {
            BandDefinitionInfos.ForEach(x =>
            {
                // Fresh lists are assigned, so any list taken earlier keeps its old points.
                x.Values = new List<AreaSeriesPoint>();
            });
        }
    }
}
