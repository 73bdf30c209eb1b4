/*
 * Smith-view zoom and pan options that add only constructors, so a Smith view uses the round-view
 * zoom padding, wheel zooming and zoom actions unchanged.
 */
using System;
using System.ComponentModel;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewRound;

namespace Arction.WinForms.Charting.Views.ViewSmith
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options for Smith view")]
    public class ZoomPanOptionsSmith : ZoomPanOptionsRound
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsSmith()
            : base()
        {
        }

        /// <summary>
        /// The owner goes to the ZoomPanOptionsRound constructor.
        /// </summary>
        public ZoomPanOptionsSmith(ViewSmithBase owner)
            : base(owner)
        {
        }
    }
}
