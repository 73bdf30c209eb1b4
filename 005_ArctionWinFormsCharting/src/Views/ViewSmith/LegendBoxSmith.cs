using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewRound;

namespace Arction.WinForms.Charting.Views.ViewSmith
{
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]	
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxSmith : LegendBoxRound
    {
        /// <summary>
        /// The owner is passed to the base class. The view creates this box with itself as the
        /// owner in CreateLegendBox.
        /// </summary>
        public LegendBoxSmith(IChartNode owner) : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// This parameterless form is used when no owner exists yet, for example by serializers or
        /// designers. Ownership is assigned later.
        /// </summary>
        public LegendBoxSmith()
        {
            Initialize();
        }

        private void Initialize()
        {
        }


        #region Public methods and functions

        /// <summary>
        /// Releases the resources of the legend box.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString()
        {
            // An empty string keeps property grids from showing the type name for this node.
            return "";
        }

        #endregion

    }
}
