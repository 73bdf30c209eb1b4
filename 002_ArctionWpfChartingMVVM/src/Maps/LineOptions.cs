namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// Line Options.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [System.Serializable()]
    [System.ComponentModel.DescriptionAttribute("Line Options.")]
    public class LineOptions : ChartNode
	{
		/// <summary>
		/// Backing fields for the two child nodes. LineOptions owns them and disposes them in
		/// Dispose. The change callbacks keep them equal to the dependency property values.
		/// </summary>
		internal LineStyle m_lineStyle = null;
		internal MapItemTitle m_itemNameTextStyle;
		#region Constructor & Dispose
		// ------------------- Constructor & Dispose -----------------------------
		/// <summary>
		/// Constructor for LineOptions.
		/// </summary>
		public LineOptions()
		{
			//Construct LineOptions.
			Construct();
		}

		/// <summary>
		/// Constructor for LineOptions.
		/// </summary>
        /// <param name="owner">Owner Map object.</param>
        public LineOptions(Map owner)
            : base(owner)
        {
            //Construct LineOptions.
            Construct();
        }

        /// <summary>
        /// Dispose LineOptions
        /// </summary>
        /// <param name="disposing">If disposing</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Children are disposed only on an explicit dispose. The references are cleared in
                // both cases so a finalized or disposed instance holds no child.
                if (m_lineStyle != null) m_lineStyle.Dispose();
                if (m_itemNameTextStyle != null) m_itemNameTextStyle.Dispose();
            }
            m_lineStyle = null;
            m_itemNameTextStyle = null;
            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Construct LineOptions.
        /// </summary>
        protected virtual void Construct()
        {
            // Both children are created eagerly, so LineStyle and LabelStyle are never null right
            // after construction even though the registered defaults are null.
            SetLineStyle();
            SetLabelStyle();
        }

        // Set LineStyle object internal variable
        private void SetLineStyle(LineStyle newValue)
        {
            m_lineStyle = newValue;
            // Assigning null does not leave the option empty: a fresh default LineStyle is built
            // and pushed back into the property. That re-enters the change callback, which returns
            // early because the field already holds the new object.
            if (m_lineStyle != null)
                m_lineStyle.Associate(this);
            else
                SetLineStyle();
        }
        // Set label style object internal variable
        private void SetLabelStyle(MapItemTitle newValue)
        {
            m_itemNameTextStyle = newValue;
            // Same null rule as for the line style: null is replaced by a new default label style.
            if (m_itemNameTextStyle != null) m_itemNameTextStyle.Associate(this);
            else SetLabelStyle();
        }

        // Helper function for constructing LineStyle object
        private void SetLineStyle()
        {
            m_lineStyle = new LineStyle(this);
            // SetCurrentValue updates the effective value without replacing a local value or
            // binding on the property, so a binding to LineStyle survives this internal reset.
            this.SetCurrentValue(LineStyleProperty, m_lineStyle);
        }
        // Helper function for constructing label style object
        private void SetLabelStyle()
        {
            m_itemNameTextStyle = new MapItemTitle(this, ryeao.qsplz);
            this.SetCurrentValue(LabelStyleProperty, m_itemNameTextStyle);
        }

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns>Returns this LineOptions in string</returns>
        public override string ToString()
        {
            // Returns an empty string, so this node shows no text wherever ToString is used for
            // display.
            return "";
        }

        #region IChartNodeInt Members

        /// <summary>
        /// Associate a chart node and child nodes with a new chart
        /// </summary>
        internal override bool Associate(IChartNodeInt ircff)
        {
            bool bRet = base.Associate(ircff);
            // A node can reach Associate with its children missing, for example after Dispose has
            // cleared them. They are recreated here so the association below never dereferences
            // null. These recreated children are not written back into the dependency properties.
            if (m_lineStyle == null)
            {
                m_lineStyle = new LineStyle(this);
            }
            if (m_itemNameTextStyle == null)
            {
                m_itemNameTextStyle = new MapItemTitle(this, ryeao.qsplz);
            }
            // Non-short-circuit OR: every Associate call runs even when an earlier one already
            // returned true, and the result is true if any of them reported true.
            return bRet | m_lineStyle.Associate(this) | m_itemNameTextStyle.Associate(this);
        }

        #endregion

        internal static void SetLineStyle(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            LineOptions thisPropObj = (LineOptions)d;
            LineStyle oValue = (LineStyle)e.NewValue;
            // Reference comparison: assigning the same instance is a no-op, while an equal but
            // distinct object still replaces the child and triggers a refresh.
            if (thisPropObj.m_lineStyle == oValue) return;
            // The previous LineStyle is not disposed when it is replaced.
            thisPropObj.SetLineStyle(oValue);
            thisPropObj.Invalidate(InvalidateFlags.DataChanged);
        }
        internal static void SetLabelStyle(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            LineOptions thisPropObj = (LineOptions)d;
            MapItemTitle oValue = (MapItemTitle)e.NewValue;
            if (thisPropObj.m_itemNameTextStyle == oValue) return;
            thisPropObj.SetLabelStyle(oValue);
            thisPropObj.Invalidate(InvalidateFlags.DataChanged);
        }

        #region Public properties
        // LineStyle dependency property
        public static readonly System.Windows.DependencyProperty LineStyleProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(44550), typeof(LineStyle), typeof(LineOptions), new System.Windows.PropertyMetadata(((Arction.Wpf.ChartingMVVM.ChartNode)(null)), new System.Windows.PropertyChangedCallback(LineOptions.SetLineStyle)));

        // LabelStyle dependency property
        public static readonly System.Windows.DependencyProperty LabelStyleProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(44556), typeof(MapItemTitle), typeof(LineOptions), new System.Windows.PropertyMetadata(((Arction.Wpf.ChartingMVVM.ChartNode)(null)), new System.Windows.PropertyChangedCallback(LineOptions.SetLabelStyle)));

        /// <summary>
        /// Gets or sets line style.This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get
            {
                return (LineStyle)this.GetValue(LineStyleProperty);
            }
            set
            {
                this.SetValue(LineStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets label style.This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets label style. This is a dependency property.")]
        public MapItemTitle LabelStyle
        {
            get
            {
                return (MapItemTitle)this.GetValue(LabelStyleProperty);
            }
            set
            {
                this.SetValue(LabelStyleProperty, value);
            }
        }
        #endregion

        #region WPF Freezable implementation
        /// <summary>
        /// This function is needed by all WPF Freezable implementations.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new LineOptions();
        }
        #endregion
    }
}
