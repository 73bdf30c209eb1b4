/*
 * Describes how cities in one population band are drawn: a minimum population threshold, a point
 * style and a label title, with PopulationCategoryCollection holding the categories. The category
 * owns its point style and label: replacing either through its dependency property disposes the
 * old object, and assigning null creates a fresh default instead of leaving none. Property
 * callbacks mirror new values into internal fields and report a MapCity rendering change; internal
 * writes set the field first, so the callback returns early. The owning CityOptions reference is
 * kept twice, once non-serialized and once serialized, so it can be restored after
 * deserialization.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingDefinitions.Charting2D;
using Arction.RenderingDefinitions.Charting;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.ArbitraryRenderComponents;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Charting.Base;

namespace Arction.Wpf.ChartingMVVM.Maps
{
	/// <summary>
	/// PopulationCategory.
	/// </summary>
    public class PopulationCategoryCollection : ChildObjectCollection<PopulationCategory>
    {

        /// <summary>
        /// PopulationCategory Collection
        /// </summary>
        public PopulationCategoryCollection() { }
    }

	/// <summary>
	/// PopulationCategory.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("PopulationCategory.")]
	public class PopulationCategory : ChartNode
    {	//data


        #region Dependency properties

        #region LabelStyle



        /// <summary>
        /// Identifies the <see cref="LabelStyle"/> dependency property.  This field is read-only.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register(
            nameof(LabelStyle),
            typeof(MapItemTitle),
            typeof(PopulationCategory),
            new PropertyMetadata(
                null,
                OnLabelStyleChanged
                )
            );

        /// <summary>
        /// Gets or sets label style. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets label style. This is a dependency property.")]
        public MapItemTitle LabelStyle
        {
            get
            {
                return (MapItemTitle)GetValue(LabelStyleProperty);
            }
            set
            {
                SetValue(LabelStyleProperty, value);
            }
        }


        internal static void OnLabelStyleChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
        {
            PopulationCategory inst = ((PopulationCategory)dp);
            MapItemTitle nV = (MapItemTitle)args.NewValue;
            // Internal code stores the title in the field before SetCurrentValue, so those updates
            // stop here. A user setting null runs SetLabelStyle, which creates a default title and
            // sets it through SetCurrentValue; that nested callback finds it already in the field
            // and returns, so the property ends with the new default, not null.
            if (inst.m_cityTitle == nV) return;
            inst.SetLabelStyle(nV);
            inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.MapCity);
        }
        #endregion

        #region PointStyle

        /// <summary>
        /// Identifies the <see cref="PointStyle"/> dependency property.  This field is read-only.
        /// </summary>
        public static readonly DependencyProperty PointStyleProperty =
            DependencyProperty.Register(
            nameof(PointStyle),
            typeof(PointShapeStyle),
            typeof(PopulationCategory),
            new PropertyMetadata(
                null,
                OnPointStyleChanged
                )
            );

        /// <summary>
        /// Gets or sets point draw style. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets point draw style. This is a dependency property.")]
        public PointShapeStyle PointStyle
        {
            get
            {
                return (PointShapeStyle)GetValue(PointStyleProperty);
            }
            set
            {
                SetValue(PointStyleProperty, value);
            }
        }


        internal static void OnPointStyleChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
        {
            PopulationCategory inst = ((PopulationCategory)dp);
            PointShapeStyle nV = (PointShapeStyle)args.NewValue;
            if (inst.m_pointStyle == nV) return;
            inst.SetPointStyle(nV);
            inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.MapCity);
        }
        #endregion

        #region MinPopulation

        /// <summary>
        /// Identifies the <see cref="MinPopulation"/> dependency property.  This field is read-only.
        /// </summary>
        public static readonly DependencyProperty MinPopulationProperty =
            DependencyProperty.Register(
            nameof(MinPopulation),
            typeof(uint),
            typeof(PopulationCategory),
            new PropertyMetadata(
                (uint)0,
                OnMinPopulationChanged
                )
            );
		
        /// <summary>
        /// Gets or sets minimum population. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum population. This is a dependency property.")]
        [DefaultValue(0L)]
        public uint MinPopulation
        {
            get
            {
                return (uint)GetValue(MinPopulationProperty);
            }
            set
            {
                SetValue(MinPopulationProperty, value);
            }
        }


        internal static void OnMinPopulationChanged(DependencyObject dp, DependencyPropertyChangedEventArgs args)
        {
            PopulationCategory inst = ((PopulationCategory)dp);
            uint nV = (uint)args.NewValue;
            if (inst.m_uiMinPopulation == nV) return;
            inst.m_uiMinPopulation = nV;
            inst.OnPropertyAffectingRendering(ePropertyAffectingRendering.MapCity);
        }
        #endregion
        #endregion

        internal MapItemTitle m_cityTitle;
        internal PointShapeStyle m_pointStyle;
        internal uint m_uiMinPopulation = 0;
        [NonSerialized] internal CityOptions m_ownerCityOptions;
        internal CityOptions m_ownerCOTemp;

        /// <summary>
        /// PopulationCategory.
        /// </summary>
        public PopulationCategory()
		{			
			this.CreateDefaults();
		}
        /// <summary>
        /// PopulationCategory.
        /// </summary>
        public PopulationCategory(CityOptions owner)
			: base(owner)
		{
			this.m_ownerCOTemp = this.m_ownerCityOptions = owner;
			this.CreateDefaults();
		}

		/// <summary>
		/// PopulationCategory.
		/// </summary>
		public PopulationCategory(CityOptions owner, uint uiMinPopulation)
			: base(owner)
		{
			this.m_ownerCOTemp = this.m_ownerCityOptions = owner;
			// The field is set before SetCurrentValue, so the change callback returns early and no
			// rendering change is raised while constructing.
			this.m_uiMinPopulation = uiMinPopulation;
            SetCurrentValue(MinPopulationProperty, m_uiMinPopulation);
			this.CreateDefaults();
		}


		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_ownerCityOptions = m_ownerCOTemp;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_cityTitle != null) m_cityTitle.Dispose();

				if (m_pointStyle != null) m_pointStyle.Dispose();
			}

			// References are cleared on both paths; the child styles themselves are disposed only
			// when disposing is true.
			m_cityTitle = null;
			m_pointStyle = null;
			m_ownerCityOptions = null;

			base.Dispose(disposing);
		}

		
		private void CreateDefaults()
		{
			// Point style first, then label; each default is stored in its field before
			// SetCurrentValue, so neither raises a rendering change during construction.
			this.CreateDefaultPointStyle();
			this.CreateDefaultLabelStyle();
		}
		void SetLabelStyle(MapItemTitle titleNew)
		{
			// The old title is disposed before being replaced, so a title shared with other code
			// becomes unusable once another title or null is assigned here.
			if (m_cityTitle != null) m_cityTitle.Dispose();
			m_cityTitle = titleNew;
			if (m_cityTitle != null)
			{
				// A new title is resolved with this category passed as its owner; null falls back
				// to a fresh default instead.
				m_cityTitle.OnDataBindingResolve(this);
			}
			else
			{
				this.CreateDefaultLabelStyle();
			}
		}
		void SetPointStyle(PointShapeStyle styleNew)
		{
			// Same rule as the label: the old style is disposed, and null is replaced by a default
			// point style.
			if (m_pointStyle != null) m_pointStyle.Dispose();
			m_pointStyle = styleNew;
			if (m_pointStyle != null)
			{
				m_pointStyle.OnDataBindingResolve(this);
			}
			else
			{
				this.CreateDefaultPointStyle();
			}
		}
		void CreateDefaultPointStyle()
		{
			if (m_pointStyle != null) m_pointStyle.Dispose();
			m_pointStyle = new PointShapeStyle(this);
            SetCurrentValue(PointStyleProperty, m_pointStyle);
		}
		void CreateDefaultLabelStyle()
		{
			if (m_cityTitle != null) m_cityTitle.Dispose();
			m_cityTitle = new MapItemTitle(this, eTitleCreateFlags.Default);
			// MapItemTitle's constructor already applied the map item title default color; this
			// overrides it with black, so category labels start black while keeping the
			// high-contrast shadow.
			ChartTools.CalcColorRGBA(ref m_cityTitle.m_rdColor, ColorRD.Black, ref m_cityTitle.m_colorUI);
            m_cityTitle.SetCurrentValue(TitleBase.ColorProperty, m_cityTitle.m_rdColor.ToColor());			
			SetCurrentValue(LabelStyleProperty, m_cityTitle);
		}

		internal override bool OnDataBindingResolve(IChartNodeInt owner)
		{
			bool bRet = base.OnDataBindingResolve(owner);
			// Becomes null when the owner is not a CityOptions; the serialized copy m_ownerCOTemp
			// is not updated here.
			this.m_ownerCityOptions = this.m_owner as CityOptions;
			
			// Both children are resolved with this category as owner, and the result is true if
			// the base or either child reported true.
			if (m_pointStyle != null) bRet |= m_pointStyle.OnDataBindingResolve(this);
			if (this.m_cityTitle != null) bRet |= m_cityTitle.OnDataBindingResolve(this);
			return bRet;
		}

		public override string ToString()
		{
			// Returns an empty string instead of the type name.
			return String.Empty;
		}


		protected override void ClonePrivates(Freezable sourceFreezable)
		{	
			base.ClonePrivates(sourceFreezable);
			
			PopulationCategory pc = (sourceFreezable as PopulationCategory);

			// Only the owner reference is copied here; the clone points to the same CityOptions as
			// the source.
			m_ownerCityOptions = pc.m_ownerCityOptions;
		}

		/// <summary>
		/// Gets a new object
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning starts from this new instance, which already holds its own default
			// point style and label from the constructor.
			return new PopulationCategory();
		}
	}
}
