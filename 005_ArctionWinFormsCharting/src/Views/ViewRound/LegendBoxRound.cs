using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views.ViewPie3D;
using Arction.WinForms.Charting.Views.ViewRound;
using Arction.WinForms.Charting.Axes;

// ReSharper disable once CheckNamespace
namespace Arction.WinForms.Charting.Views.ViewRound {
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    // ReSharper disable RedundantNameQualifier
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxRound : LegendBoxBase {
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        internal PolarLegendBoxCategorization m_enumCategorization;
        internal System.Drawing.Color m_colorCategoryUI;
        
        [NonSerialized]
        internal ColorRD m_colorCategory;

        [NonSerialized]
        private SeriesTitleMouseMoveOverOnEventHandler m_seriesTitleMouseMoveOverOn;

        [NonSerialized]
        private SeriesTitleMouseMoveOverOffEventHandler m_seriesTitleMouseMoveOverOff;

        // ReSharper restore RedundantNameQualifier

        public LegendBoxRound() : this(null)
        {
        }

        // ReSharper disable once UnusedParameter.Local
        public LegendBoxRound(IChartNode owner) : base(owner)
        {
            InitColors();
        }

        private void InitColors()
        {
            // This seeds the UI color and its runtime counterpart together from the same default,
            // keeping the pair consistent from construction.
            ChartTools.wxpnd(ref m_colorCategoryUI, DefaultColors.LegendBoxCategory, ref m_colorCategory);
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the mouse-over events of a series title.
        /// </summary>
        internal void RaiseSeriesTitleMouseMoveOver(bool mouseOn, DraggableObject series)
        {
            if (mouseOn)
            {
                // The field is read twice. Because add and remove swap in a new delegate rather
                // than mutating the old one, a concurrent unsubscribe between the check and the
                // call can still leave null here.
                if (m_seriesTitleMouseMoveOverOn != null)
                { 
                    var args = new SeriesTitleDeviceMovedEventArgs();
                    args.Series = series;
                    m_seriesTitleMouseMoveOverOn(this, args);
                }
            }
            else
            {
                if (m_seriesTitleMouseMoveOverOff != null)
                {
                    var args = new SeriesTitleDeviceMovedEventArgs();
                    args.Series = series;
                    m_seriesTitleMouseMoveOverOff(this, args);
                }
            }
        }
        
        /// <summary>
        /// Gets series value label font.
        /// </summary>
        [Description("Series value label font.")]
        [Browsable(false)]
        public Font ValueLabelFont
        {
            get { return m_fontValueTextRef; }
        }
        
        /// <summary>
        /// Get series value label color.
        /// </summary>
        [Description("Series value label color.")]
        [Browsable(false)]
        public System.Drawing.Color ValueLabelColor
        {
            get { return m_colorSeriesValueUI; }
        }
        
        /// <summary>
        /// Gets units text font.
        /// </summary>
        [Description("Units text font.")]
        [Browsable(false)]
        public Font UnitsFont
        {
            get { return m_fontUnitsTextRef; }
        }
        
        /// <summary>
        /// Gets units text color.
        /// </summary>
        [Description("Units text color.")]
        [Browsable(false)]
        [DefaultValue(typeof(System.Drawing.Color), "White")]
        public System.Drawing.Color UnitsColor
        {
            get { return m_colorUnitsUI; }
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Deserialize class back into non serialized types.

            m_colorCategory = ExtensionsClass.xcxbf(m_colorCategoryUI);
        }
        
        public override string ToString()
        {
            // An empty string is returned, so property grids and debuggers show no text for this
            // node.
            return "";
        }

        internal override void vrkvq(LegendBoxPosition position)
        {
            base.vrkvq(position);
        }

        /// <summary>
        /// Occurs when the mouse pointer moves in over the series title.
        /// </summary>
        // ReSharper disable RedundantNameQualifier
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves in over the series title.")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn
        {
            add
            {
                // This is a lock-free add. A combined delegate is built from a snapshot and
                // published only if the field still holds that snapshot. Otherwise the loop
                // retries with the value another thread wrote, so no concurrent subscription is
                // lost.
                SeriesTitleMouseMoveOverOnEventHandler handler = m_seriesTitleMouseMoveOverOn;
                SeriesTitleMouseMoveOverOnEventHandler assumed;
                do
                {
                    assumed = handler;
                    SeriesTitleMouseMoveOverOnEventHandler replacement = (SeriesTitleMouseMoveOverOnEventHandler)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseMoveOverOn, replacement, assumed);
                }
                while (handler != assumed);
            }
            remove
            {
                // This is a lock-free remove on the same compare-and-swap pattern. Removing a
                // handler that is not subscribed leaves the delegate unchanged, and the loop ends
                // after one pass.
                SeriesTitleMouseMoveOverOnEventHandler handler = m_seriesTitleMouseMoveOverOn;
                SeriesTitleMouseMoveOverOnEventHandler assumed;
                do
                {
                    assumed = handler;
                    SeriesTitleMouseMoveOverOnEventHandler replacement = (SeriesTitleMouseMoveOverOnEventHandler)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseMoveOverOn, replacement, assumed);
                }
                while (handler != assumed);
            }
        }

        /// <summary>
        /// Occurs when the mouse pointer moves out over the series title.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff
        {
            add
            {
                // This uses the same retry-until-unchanged compare-and-swap as the MoveOverOn add,
                // applied to the Off handler field.
                SeriesTitleMouseMoveOverOffEventHandler handler = m_seriesTitleMouseMoveOverOff;
                SeriesTitleMouseMoveOverOffEventHandler assumed;
                do
                {
                    assumed = handler;
                    SeriesTitleMouseMoveOverOffEventHandler replacement = (SeriesTitleMouseMoveOverOffEventHandler)System.Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseMoveOverOff, replacement, assumed);
                }
                while (handler != assumed);
            }
            remove
            {
                // This is a compare-and-swap remove for the Off handlers, and it retries if
                // another thread changed the field meanwhile.
                SeriesTitleMouseMoveOverOffEventHandler handler = m_seriesTitleMouseMoveOverOff;
                SeriesTitleMouseMoveOverOffEventHandler assumed;
                do
                {
                    assumed = handler;
                    SeriesTitleMouseMoveOverOffEventHandler replacement = (SeriesTitleMouseMoveOverOffEventHandler)System.Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref m_seriesTitleMouseMoveOverOff, replacement, assumed);
                }
                while (handler != assumed);
            }
        }
        // ReSharper restore RedundantNameQualifier


        /// <summary>
        /// Gets or sets position of the legend box in relation to rest of the chart.
        /// </summary>
        [Description("Position of the legend box in relation to rest of the chart.")]
        [DefaultValue(LegendBoxPosition.BottomRight)]
        public LegendBoxPosition Position
        {
            get { return m_position; }
            set
            {
                // User has changed Position from Manual to some engine assisted positioning.
                // This means that fully user define position is not required anymore.
                // --> Stop using relative position.
                if (m_position == LegendBoxPosition.Manual)
                {
                    qqffk = false;
                }

                m_position = value;

                xvryd(this, this, 16, "");
            }
        }
    }
}
