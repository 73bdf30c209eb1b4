/*
 * Collects stroke and fill change records, two style states, and global anti-aliasing and
 * fill-opacity settings, and can deep-copy the whole set. The constructor runs Initialize, so both
 * lists and both style states exist before Copy iterates or copies them.
 */
using Arction.Wpf.ChartingMVVM.Views;
using System.Collections.Generic;

namespace Arction.Wpf.ChartingMVVM
{
    class Changes
    {
        public List<ChangeRecord> Strokes;

        public List<ChangeRecord> Fills;

        public StyleState FillStyleSolid;

        public StyleState ImageFillStyle;

        public bool IsEdgeAa;

        public bool IsMsaa;

        public float GlobalFillOpacity;

        public float GlobalEdgeAa;

        public void Initialize()
        {
            Strokes = new List<ChangeRecord>();
            Fills = new List<ChangeRecord>();
            FillStyleSolid = new StyleState();
            ImageFillStyle = new StyleState();
        }
        public Changes()
        {
            Initialize();
        }

        /// <summary>
        /// The new instance's constructor has already made empty lists, and each record is added as
        /// its own Copy result, so the new lists hold new ChangeRecord objects rather than the same
        /// references.
        /// </summary>
        internal Changes Copy()
        {
            Changes ch = new Changes();

            foreach (var cmd in Strokes)
            {
                ch.Strokes.Add(cmd.Copy());
            }
            foreach (var cmd in Fills)
            {
                ch.Fills.Add(cmd.Copy());
            }
            ch.FillStyleSolid = FillStyleSolid.Copy();
            ch.ImageFillStyle = ImageFillStyle.Copy();
            ch.IsEdgeAa = IsEdgeAa;
            ch.IsMsaa = IsMsaa;
            ch.GlobalFillOpacity = GlobalFillOpacity;
            ch.GlobalEdgeAa = GlobalEdgeAa;

            return ch;
        }
    }
}
