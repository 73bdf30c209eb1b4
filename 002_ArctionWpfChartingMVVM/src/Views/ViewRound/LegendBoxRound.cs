/*
 * Provides the legend box for round views on top of LegendBoxBase, adding a Position dependency
 * property, a category color and two pointer events for series titles. The category color is kept
 * as a WPF Color and as a non-serialized ColorRD. The constructors set both forms through
 * ChartTools.xjast, and after deserialization the ColorRD is rebuilt from the WPF color.
 * RaiseSeriesTitleMouseMoveOver picks one of the two events from its flag. The font and color
 * properties are read-only views of inherited fields.
 */
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;

using System.Runtime.Serialization;
using System.Windows;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.TypeConverters.Collections;

namespace Arction.Wpf.ChartingMVVM.Views.ViewRound
{
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    [Serializable, TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter)), Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxRound : LegendBoxBase
    {
        /// <summary>
        /// The default is BottomRight, and cjwqr is the change callback, so it runs whenever the
        /// effective value changes through SetValue or SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position",
            typeof(LegendBoxPosition),
            typeof(LegendBoxRound),
            new PropertyMetadata(LegendBoxPosition.BottomRight, new PropertyChangedCallback(cjwqr)));

        internal PolarLegendBoxCategorization m_enumCategorization;
        internal System.Windows.Media.Color m_colorCategoryUI;

        /// <summary>
        /// This field is left out of serialization, so it comes back unset after deserialization
        /// until RestoreColorsOnDeserialized copies it from m_colorCategoryUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorCategory;

        // LegendBoxRound events.
        /// <summary>The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.</summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        /// <summary>The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.</summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

        /// <summary>
        /// Chains to the owner constructor, so an instance built without arguments passes a null
        /// owner to the base.
        /// </summary>
        public LegendBoxRound() : this(null)
        {
        }

        public LegendBoxRound(IChartNode owner) : base(owner)
        {
            // Every construction path reaches this call, because the parameterless constructor
            // chains here.
            InitializeColors();
        }

        private void InitializeColors()
        {
            // Both category color fields are passed by ref together with DefaultColors.srgjf, so
            // one call can set the WPF and ColorRD forms together.
            ChartTools.xjast(ref m_colorCategoryUI, DefaultColors.srgjf, ref m_colorCategory);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// When isOver is true this raises SeriesTitleMouseMoveOverOn, otherwise
        /// SeriesTitleMouseMoveOverOff. If the chosen event has no handlers, nothing happens and no
        /// event args are created.
        /// </summary>
        internal void RaiseSeriesTitleMouseMoveOver(bool isOver, DraggableObject series)
        {
            if (isOver)
            {
                if (this.SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleDeviceMovedEventArgs e = new SeriesTitleDeviceMovedEventArgs();
                    // Each raise builds a fresh args object that carries the series passed in.
                    e.Series = series;
                    this.SeriesTitleMouseMoveOverOn(this, e);
                }
            }
            else if (this.SeriesTitleMouseMoveOverOff != null)
            {
                SeriesTitleDeviceMovedEventArgs e2 = new SeriesTitleDeviceMovedEventArgs();
                e2.Series = series;
                this.SeriesTitleMouseMoveOverOff(this, e2);
            }
        }

        /// <summary>
        /// Browsable(false) hides this property from property grids. There is no setter, so the
        /// font can only be changed through the inherited field.
        /// </summary>
        [Description("Series value label font."), Browsable(false)]
        public WpfFont ValueLabelFont
        {
            get
            {
                return this.m_fontValueTextRef;
            }
        }

        [Description("Series value label color."), Browsable(false)]
        public System.Windows.Media.Color ValueLabelColor
        {
            get
            {
                return this.m_colorSeriesValueUI;
            }
        }

        [Description("Units text font."), Browsable(false)]
        public WpfFont UnitsFont
        {
            get
            {
                return this.m_fontUnitsTextRef;
            }
        }

        /// <summary>
        /// The White DefaultValue is only metadata, and the getter returns whatever m_colorUnitsUI
        /// holds.
        /// </summary>
        [Description("Units text color."), Browsable(false), DefaultValue(typeof(System.Windows.Media.Color), "White")]
        public System.Windows.Media.Color UnitsColor
        {
            get
            {
                return this.m_colorUnitsUI;
            }
        }

        [OnDeserialized]
        private void RestoreColorsOnDeserialized(StreamingContext context)
        {
            // Binary deserialization runs no constructor, so InitializeColors is skipped; the
            // ColorRD form is rebuilt here from the serialized WPF color.
            this.m_colorCategory = this.m_colorCategoryUI.jdoza();
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// SetCurrentValue changes the effective Position without replacing a binding or local
        /// value. xmidf is true only while that call runs, so code reached from the change callback
        /// sees it set.
        /// </summary>
        internal override void uxhmp(LegendBoxPosition position)
        {
            base.uxhmp(position);
            this.xmidf = true;
            this.SetCurrentValue(LegendBoxRound.PositionProperty, position);
            this.xmidf = false;
        }

        /// <summary>Occurs when the mouse pointer moves in over the series title.</summary>
        [Category("Chart"), Description("Occurs when the mouse pointer moves in over the series title.")]
        [field: NonSerialized]
        public event LegendBoxRound.SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

        /// <summary>Occurs when the mouse pointer moves out over the series title.</summary>
        [Category("Chart"), Description("Occurs when the mouse pointer moves out over the series title.")]
        [field: NonSerialized]
        public event LegendBoxRound.SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

        // ------- Dependency properties --------

        [Description("Gets or sets position. This is a dependency property.")]
        [DefaultValue(LegendBoxPosition.BottomRight)]
        public LegendBoxPosition Position
        {
            // Both the getter and the setter go through the dependency property system, so
            // bindings, styles and the cjwqr callback apply to them.
            get { return (LegendBoxPosition)this.GetValue(LegendBoxRound.PositionProperty); }
            set { this.SetValue(LegendBoxRound.PositionProperty, value); }
        }
    }
}
