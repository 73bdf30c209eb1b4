/*
 * Holds three line-drawing settings for a map layer as WPF dependency properties, each mirrored in
 * an internal field. Setting a property through its wrapper calls SetValue. WPF then runs the
 * registered change callback, which copies the new value into the field only if it differs, then
 * invalidates the layer with DataChanged. The fields start at the same values as the property
 * metadata defaults, so they agree before any callback runs. CreateInstanceCore gives WPF a new,
 * ownerless instance when it copies this Freezable.
 */
namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// LineLayer.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [System.Serializable()]
    [System.ComponentModel.DescriptionAttribute("LineLayer.")]
    public class LineLayer : MapLayer
	{
		/// <summary>
		/// Mirrors AutoAdjustLineWidthProperty; only SetAutoAdjustLineWidth changes it, and its
		/// initial false matches the metadata default.
		/// </summary>
		internal bool m_bAutoAdjustLineWidth = false;
		/// <summary>
		/// Mirrors LineWidthCoeffProperty; its initial 1 matches the registered default, so the
		/// field and the property agree before the first change.
		/// </summary>
		internal double m_dLineWidthCoeff = 1;
		/// <summary>
		/// Mirrors LineDrawStyleProperty; starts at Options, the same default given in the property
		/// metadata.
		/// </summary>
		internal Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle m_lineDrawStyle = Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Options;

		#region Constructor

		/// <summary>
		/// Constructor for LineLayer.
		/// </summary>
		public LineLayer()
		{
			//Construct LineLayer.
			Construct();
		}

		/// <summary>
		/// Constructor for LineLayer.
		/// </summary>
        /// <param name="owner">Owner Map object.</param>
        public LineLayer(Map owner)
            : base(owner)
        {
            //Construct LineLayer.
            Construct();
        }

        /// <summary>
        /// Construct LineLayer.
        /// </summary>
        protected override void Construct()
        {
            // Adds no setup of its own; the mirrored fields already hold their defaults from their
            // initializers.
            base.Construct();
        }

        /// <summary>
        /// Change callback for AutoAdjustLineWidthProperty, so WPF calls it after the property
        /// value changes, whether through the wrapper, a binding or a style.
        /// </summary>
        internal static void SetAutoAdjustLineWidth(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because this callback is registered only on a property owned by
            // LineLayer.
            LineLayer thisPropObj = (LineLayer)d;
            bool bValue = (bool)e.NewValue;
            // Skips the invalidation when the field already holds the value, so a repeated value
            // triggers no rebuild.
            if (thisPropObj.m_bAutoAdjustLineWidth == bValue) return;
            thisPropObj.m_bAutoAdjustLineWidth = bValue;
            // Marks the layer's data as changed so that drawing picks up the new setting.
            thisPropObj.Invalidate(InvalidateFlags.DataChanged);
        }
        /// <summary>
        /// Change callback for LineWidthCoeffProperty; it follows the same compare, store and
        /// invalidate steps as the other two callbacks.
        /// </summary>
        internal static void SetLineWidthCoeff(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            LineLayer thisPropObj = (LineLayer)d;
            double dValue = (double)e.NewValue;
            // Uses exact double comparison, so even 1 to 1.0000001 counts as a change and
            // invalidates.
            if (thisPropObj.m_dLineWidthCoeff == dValue) return;
            thisPropObj.m_dLineWidthCoeff = dValue;
            thisPropObj.Invalidate(InvalidateFlags.DataChanged);
        }
        /// <summary>
        /// Change callback for LineDrawStyleProperty; it stores the enum value in m_lineDrawStyle.
        /// </summary>
        internal static void SetLineDrawStyle(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            LineLayer thisPropObj = (LineLayer)d;
            Map.DrawStyle oValue = (Map.DrawStyle)e.NewValue;
            if (thisPropObj.m_lineDrawStyle == oValue) return;
            thisPropObj.m_lineDrawStyle = oValue;
            thisPropObj.Invalidate(InvalidateFlags.DataChanged);
        }
        #endregion

        #region Public properties
        // AutoAdjustLineWidth dependency property
        public static readonly System.Windows.DependencyProperty AutoAdjustLineWidthProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(44631), typeof(bool), typeof(LineLayer), new System.Windows.PropertyMetadata(((bool)(false)), new System.Windows.PropertyChangedCallback(LineLayer.SetAutoAdjustLineWidth)));

        // LineWidthCoeff dependency property
        public static readonly System.Windows.DependencyProperty LineWidthCoeffProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(44579), typeof(double), typeof(LineLayer), new System.Windows.PropertyMetadata(((double)(1)), new System.Windows.PropertyChangedCallback(LineLayer.SetLineWidthCoeff)));

        // LineDrawStyle dependency property
        public static readonly System.Windows.DependencyProperty LineDrawStyleProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(44596), typeof(Map.DrawStyle), typeof(LineLayer), new System.Windows.PropertyMetadata(((Map.DrawStyle)(Map.DrawStyle.Options)), new System.Windows.PropertyChangedCallback(LineLayer.SetLineDrawStyle)));

        /// <summary>
        /// Gets or sets if automatically adjust line width.This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if automatically adjust line width. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AutoAdjustLineWidth
        {
            get
            {
                // Returns the effective property value, which may come from a binding or style
                // rather than the mirrored field.
                return (bool)this.GetValue(AutoAdjustLineWidthProperty);
            }
            set
            {
                this.SetValue(AutoAdjustLineWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets line width coefficient. Adjust line width.This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets line width coefficient. Adjust line width. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(1d)]
        public double LineWidthCoeff
        {
            get
            {
                return (double)this.GetValue(LineWidthCoeffProperty);
            }
            set
            {
                this.SetValue(LineWidthCoeffProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets line draw style. Determine how line is drawn.This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets line draw style. Determine how line is drawn. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle.Options)]
        public Arction.Wpf.ChartingMVVM.Maps.Map.DrawStyle LineDrawStyle
        {
            get
            {
                return (Map.DrawStyle)this.GetValue(LineDrawStyleProperty);
            }
            set
            {
                this.SetValue(LineDrawStyleProperty, value);
            }
        }
        #endregion

        #region WPF Freezable implementation
        /// <summary>
        /// This function is needed by all WPF Freezable implementations.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // The parameterless constructor is used, so the new instance has no owner Map.
            return new LineLayer();
        }
        #endregion
    }
}
