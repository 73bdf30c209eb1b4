/*
 * Holds the tick-mark settings of a chart axis (line length, visibility, alignment and color, plus
 * a tick mark width in the round-view subclass) as WPF dependency properties on a Freezable chart
 * node. Each property's change callback copies the new value into a matching internal field and
 * calls FireModified only when the value really differs, so code that reads the fields sees the
 * current settings without going through the property system. The color is kept twice, as a WPF
 * Color and as a ColorRD built from it, and SetColor keeps the two in step, including after
 * deserialization. Construct sets the fields first and then pushes them into the dependency
 * properties with SetCurrentValue.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Arction.Utils;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Colors;

namespace Arction.Wpf.ChartingMVVM.Axes
{
    /// <summary>
    /// Axis tick style class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis tick style class.")]
    public class AxisTickStyle : ChartNode
    {
        /// <summary>
        /// Owning axis; it is not serialized, is cleared on Dispose, and is copied by reference
        /// into Freezable clones.
        /// </summary>
        [NonSerialized()]
        internal AxisBase m_owner;


        #region constructor and destructor

        /// <summary>Constructor</summary>
        public AxisTickStyle()
            : this(null)
        {
        }

		#endregion


		#region locals

		#region internal

		#region _rendering
		/// <summary>
		/// Color copy built from m_colorUI by SetColor; since it is not serialized, OnDeserialized
		/// rebuilds it from m_colorUI.
		/// </summary>
		[NonSerialized()]
        internal ColorRD m_colorRD = ColorRD.White;
		/// <summary>
		/// The serialized color and the value that OnColorChanged compares the incoming color
		/// against.
		/// </summary>
		internal System.Windows.Media.Color m_colorUI;
		#endregion // _rendering

		/// <summary>
		/// These fields mirror the dependency properties; their initial values match the registered
		/// defaults of 5, true and Near.
		/// </summary>
		internal int m_iLineLength = 5;
        internal bool m_bVisible = true;
        internal Alignment m_enumAlignment = Alignment.Near;

        #endregion // internal

        #endregion // locals


        #region constructor and destructor

        /// <summary>Constructor</summary>
        /// <param name="owner">Owner of this object</param>
        public AxisTickStyle(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>Dispose</summary>
        /// <param name="disposing">true if called by Dispose method, false if called by the GC</param>
        protected override void Dispose(bool disposing)
        {
            // Drops the owner reference before the base class disposes.
            m_owner = null;
            base.Dispose(disposing);
        }

        #endregion // constructor and destructor


        #region methods

        /// <summary>Construct</summary>
        protected virtual void Construct()
        {
            m_iLineLength = 5;
            m_enumAlignment = Alignment.Near;
            SetColor(WpfUtils.ToMediaColor(ColorRD.White));

            // The fields already hold these values, so if a change callback is raised it finds
            // them equal and skips FireModified; SetCurrentValue changes the effective value
            // without replacing a local value or binding.
            SetCurrentValue(LineLengthProperty, m_iLineLength);
            SetCurrentValue(AlignmentProperty, m_enumAlignment);
            SetCurrentValue(ColorProperty, m_colorUI);
        }


        /// <summary>Sets the color for this style</summary>
        /// <param name="color">Style color</param>
        private void SetColor(System.Windows.Media.Color color)
        {
            // Keeps both color representations in step, so write colors through this method rather
            // than assigning m_colorUI alone.
            m_colorUI = color;
            m_colorRD = WpfUtils.ToColorRD(m_colorUI);
        }


        /// <summary>OnDeserialized</summary>
        /// <param name="context">StreamingContext</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Recomputes the non-serialized m_colorRD from the m_colorUI restored by
            // deserialization.
            SetColor(m_colorUI);
        }


        /// <summary> Converts the data in this style into a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }

        #endregion // methods


        #region methods _events

        /// <summary>
        /// Change callback for LineLength, registered only for this type, so the cast holds; it
        /// stores the value and notifies only on a real change, so going from 5 to 5 does nothing.
        /// </summary>
        internal static void OnLineLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyle axisTickStyle = (AxisTickStyle)sender;
            int iNewValue = (int)e.NewValue;
            if (axisTickStyle.m_iLineLength != iNewValue)
            {
                axisTickStyle.m_iLineLength = iNewValue;
                axisTickStyle.FireModified(0, null);
            }
        }


        /// <summary>
        /// Same pattern for Visible, which has no coercion or validation, so any bool reaches the
        /// field.
        /// </summary>
        internal static void OnVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyle axisTickStyle = (AxisTickStyle)sender;
            bool bNewValue = (bool)e.NewValue;
            if (axisTickStyle.m_bVisible != bNewValue)
            {
                axisTickStyle.m_bVisible = bNewValue;
                axisTickStyle.FireModified(0, null);
            }
        }

        /// <summary>
        /// Same pattern for Alignment; the field is compared and replaced before FireModified runs.
        /// </summary>
        internal static void OnAlignmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyle axisTickStyle = (AxisTickStyle)sender;
            Alignment enumNewValue = (Alignment)e.NewValue;
            if (axisTickStyle.m_enumAlignment != enumNewValue)
            {
                axisTickStyle.m_enumAlignment = enumNewValue;
                axisTickStyle.FireModified(0, null);
            }
        }


        /// <summary>
        /// Same pattern for Color, but it goes through SetColor so that m_colorRD follows the new
        /// value.
        /// </summary>
        internal static void OnColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyle axisTickStyle = (AxisTickStyle)sender;
            System.Windows.Media.Color clrNewValue = (System.Windows.Media.Color)e.NewValue;
            if (axisTickStyle.m_colorUI != clrNewValue)
            {
                axisTickStyle.SetColor(clrNewValue);
                axisTickStyle.FireModified(0, null);
            }
        }

        /// <summary>
        /// Validation callback for LineLength that accepts 0 and above; WPF throws an
        /// ArgumentException when SetValue gets a value it rejects, such as -1.
        /// </summary>
        private static bool IsValidLineLengthProperty(object value)
        {
			int iValue = (int)value;
			if (0 <= iValue)
			{
				return true;
			}
			return false;
        }
        /// <summary>
        /// Coercion callback that clamps negative values to 0, so -3 becomes 0, while 0 and above
        /// pass through unchanged.
        /// </summary>
        internal static object CoerceLineLengthValue(DependencyObject sender, object value)
        {
            int iValue = (int)value;
            if (iValue < 0)
            {
                iValue = 0;
            }
            return (int)iValue;
        }

		#endregion


		#region properties

		/// <summary> Gets or sets line length. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets line length. This is a dependency property.")]
        [DefaultValue(5)]
        public int LineLength
        {
            // Reads the effective dependency property value, while m_iLineLength is the copy the
            // change callback keeps for the rest of the class.
            get { return (int)GetValue(LineLengthProperty); }
            set { SetValue(LineLengthProperty, value); }
        }

        /// <summary> Gets or sets division ticks visibility. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets division ticks visibility. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary> Gets or sets alignment.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets alignment. This is a dependency property.")]
        [DefaultValue(Alignment.Near)]
        public Alignment Alignment
        {
            get { return (Alignment)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

		/// <summary>Gets or sets line color.
		/// This is a dependency property.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
        [Description("Gets or sets line color. This is a dependency property.")]
        [DefaultValue(typeof(System.Windows.Media.Color), "White")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
        }

        #endregion // properties


        #region dependency properties

        /// <summary>Line length dependency property</summary>
        public static readonly DependencyProperty LineLengthProperty =
            DependencyProperty.Register(
                ApiGlassesSchieling.GetApiName(86606), typeof(int), typeof(AxisTickStyle), new PropertyMetadata(5, new PropertyChangedCallback(OnLineLengthChanged), new CoerceValueCallback(CoerceLineLengthValue)), new ValidateValueCallback(IsValidLineLengthProperty));

        /// <summary>Visible dependency property</summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(
                ApiGlassesSchieling.GetApiName(86611), typeof(bool), typeof(AxisTickStyle), new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

        /// <summary>Alignment dependency property</summary>
        public static readonly DependencyProperty AlignmentProperty =
            DependencyProperty.Register(
                ApiGlassesSchieling.GetApiName(86619), typeof(Alignment), typeof(AxisTickStyle), new PropertyMetadata(Alignment.Near, new PropertyChangedCallback(OnAlignmentChanged)));

        /// <summary>Color dependency property</summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(
                ApiGlassesSchieling.GetApiName(86561), typeof(System.Windows.Media.Color), typeof(AxisTickStyle), new PropertyMetadata(System.Windows.Media.Colors.White, new PropertyChangedCallback(OnColorChanged)));
        #endregion


        #region overrides

        /// <summary> Creates instance of this object.
        /// </summary>
        /// <returns></returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning creates a fresh instance through this method, after which
            // ClonePrivates copies the owner.
            return new AxisTickStyle();
        }

        /// <summary> Clone private
        /// </summary>
        /// <param name="sourceFreezable"></param>
        protected override void ClonePrivates(System.Windows.Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // The clone shares the source's owner reference instead of getting an owner of its
            // own.
            this.m_owner = (sourceFreezable as AxisTickStyle).m_owner;
        }

        #endregion // overrides


    }

    /// <summary>
    /// Axis tick style class for round views.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Axis tick style class for round views.")]
    public class AxisTickStyleRound : AxisTickStyle
    {

        /// <summary>
        /// Used only as the DefaultValue attribute of TickMarkWidth, and equal to the registered
        /// default of 2.
        /// </summary>
        private const int m_iTickMarkWidthDefault = 2;

        /// <summary>
        /// Backing copy that OnTickMarkWidthChanged updates and that the TickMarkWidth getter
        /// returns directly.
        /// </summary>
        private int m_iTickMarkWidth = 2;


        /// <summary>Constructor</summary>
        public AxisTickStyleRound()
        {
        }

        /// <summary>Constructor</summary>
        /// <param name="owner">Owner of this object</param>
        public AxisTickStyleRound(IChartNode owner)
            : base(owner)
        {
        }


        #region overrides

        /// <summary> Creates instance of this object.
        /// </summary>
        /// <returns></returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Overridden so that cloning a round style yields a round style rather than the base
            // type.
            return new AxisTickStyleRound();
        }
        #endregion


        /// <summary>Tick mark width dependency property</summary>
        public static readonly DependencyProperty TickMarkWidthProperty =
            DependencyProperty.Register(
                ApiGlassesSchieling.GetApiName(86571), typeof(int), typeof(AxisTickStyleRound), new PropertyMetadata(2, new PropertyChangedCallback(OnTickMarkWidthChanged), new CoerceValueCallback(CoerceTickMarkWidthValue)));


        /// <summary>
        /// Follows the base callbacks' pattern of storing only on a real change, but passes 1024u
        /// to FireModified where they pass 0.
        /// </summary>
        internal static void OnTickMarkWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyleRound axisTickStyleRound = (AxisTickStyleRound)sender;
            int iNewValue = (int)e.NewValue;
            if (axisTickStyleRound.m_iTickMarkWidth != iNewValue)
            {
                axisTickStyleRound.m_iTickMarkWidth = iNewValue;
                axisTickStyleRound.FireModified(1024u, null);
            }
        }


        /// <summary>
        /// Clamps the width to at least 1, so 0 or -5 both become 1; with no validate callback
        /// registered, any int is accepted and then coerced.
        /// </summary>
        internal static object CoerceTickMarkWidthValue(DependencyObject sender, object value)
        {
            int iValue = (int)value;
            if (iValue < 1)
            {
                iValue = 1;
            }
            return (int)iValue;
        }

        /// <summary> Gets or sets tick mark width. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets tick mark width. This is a dependency property.")]
        [DefaultValue(m_iTickMarkWidthDefault)]
        public int TickMarkWidth
        {
            // Returns the field instead of calling GetValue, so it reports the last value that
            // reached OnTickMarkWidthChanged.
            get { return m_iTickMarkWidth; }
            // The value is coerced before it is stored, so setting 0 leaves the width at 1.
            set { SetValue(TickMarkWidthProperty, value); }
        }

    }
}
