/*
 * Holds the city display settings of a map: whether cities are shown, the population at which a
 * city counts as major, and a collection of population categories, each carrying a title font and
 * a point style. Each setting is a dependency property whose change callback mirrors the value
 * into an internal field and calls ckvgs. Assigning PopulationCategories also gives the collection
 * its owner and passes the owner through yspxo to each item, and Dispose disposes the categories.
 * CreateDefaultPopulationCategories builds a ready-made six-level collection that callers may
 * assign.
 */
using System;
using System.ComponentModel;
using System.Windows;

using Arction.Wpf.ChartingMVVM.Maps;


namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Class that contains City options.
    /// </summary>
    [Serializable]
    [Description("CityOptions.")]
    public class CityOptions : ChartNode
    {
        // Is city visible.
        internal CityType m_cityType;

        /// <summary>
        /// Defines if city is visible or how detailed it is.
        /// </summary>
        [Description("Cities type.")]
        public enum CityType
        {
            Off,
            Major,
            All,
        }

        // Defines how City is drawn.
        internal PopulationCategoryCollection m_listPopulationCategories;

        /// <summary>
        /// Frees PopulationCategories data.
        /// </summary>
        private void FreePopulationCategories()
        {
            // Each non-null category is disposed and the collection emptied; the collection object
            // itself stays assigned.
            if ( m_listPopulationCategories != null )
            {
                foreach ( PopulationCategory category in m_listPopulationCategories )
                {
                    if ( category != null )
                        category.Dispose();
                }

                m_listPopulationCategories.Clear();
            }
        }

        // This value terminates if City is drawn as major city or not. It is compared with
        // City data's Population data.
        internal uint m_uiMajorCityPopulation = 1000000;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CityOptions()
        {
            // Assigning a new empty collection runs OnPropertyChanged_PopulationCategories,
            // because the registered default is null, so the field and owner link are set before
            // the constructor returns; the six default categories are not used here.
            CreatePopulationCategories();
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="mapData">
        /// Map.
        /// </param>
        public CityOptions( Map mapData )
            : base( mapData )
        {
            CreatePopulationCategories();
        }

        protected override void Dispose( bool disposing )
        {
            // Categories are disposed only on an explicit Dispose, not from a finalizer pass.
            if ( disposing )
            {
                if ( m_listPopulationCategories != null )
                    FreePopulationCategories();
            }
            base.Dispose( disposing );
        }

        private void CreatePopulationCategories()
        {
            PopulationCategories = new PopulationCategoryCollection();
        }

        /// <summary>
        /// Returns an empty string whatever the settings are.
        /// </summary>
        public override string ToString()
        {
            return String.Empty;
        }

        internal override bool yspxo(IChartNodeInt caller)
        {
            bool changed = base.yspxo(caller);

            // The count is read once, so categories added during the loop are not visited.
            for (int i1 = ((m_listPopulationCategories != null) ? (m_listPopulationCategories.Count) : 0), i0 = 0; i0 < i1; i0++)
            {
                // Uses |= rather than ||, so every category is visited even after one reports a
                // change, and the result is true if the base or any category reported one.
                if (m_listPopulationCategories[i0] != null)
                    changed |= m_listPopulationCategories[i0].yspxo(this);
            }

            return changed;
        }

        #region Default values
        /// <summary>
        /// Creates the default population categories.
        /// </summary>
        public static PopulationCategoryCollection CreateDefaultPopulationCategories()
        {
            PopulationCategoryCollection categories = new PopulationCategoryCollection();

            // The fonts, point styles and population arrays are indexed together: entry t of each
            // forms category t, so all three must keep the same length as the loop bound of 6.
            var fonts = new[]
            {
                new Arction.RenderingDefinitions.SharedFont( ryehn.relyo(41572), 8f, true, false ),
                new Arction.RenderingDefinitions.SharedFont( ryehn.relyo(41572), 8f, true, false ),
                new Arction.RenderingDefinitions.SharedFont( ryehn.relyo(41572), 9f, true, false ),
                new Arction.RenderingDefinitions.SharedFont( ryehn.relyo(41572), 10f, true, false ),
                new Arction.RenderingDefinitions.SharedFont( ryehn.relyo(41572), 11f, true, false ),
                new Arction.RenderingDefinitions.SharedFont( ryehn.relyo(41572), 12f, true, false )
            };

            var colorBase = System.Windows.Media.Colors.White;
            var colorCity0 = System.Windows.Media.Colors.Cyan;
            var colorCity1 = System.Windows.Media.Colors.Green;
            var colorCity2 = System.Windows.Media.Colors.Lime;
            var colorCity3 = System.Windows.Media.Colors.SkyBlue;
            var colorCity4 = System.Windows.Media.Colors.Red;

            // Shape sizes grow 3, 5, 5, 7, 9, 11 across the six levels; the last two styles take
            // colorCity4 and then colorCity3.
            var pointShapeStyles = new[] 
            { 
                new PointShapeStyle( null, Shape.Rectangle, System.Windows.Media.Color.FromArgb( 200, colorBase.R, colorBase.G, colorBase.B ), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Black, System.Windows.Media.Color.FromArgb( 128, colorBase.R, colorBase.G, colorBase.B ), 3, 3, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null ), 
                new PointShapeStyle( null, Shape.Rectangle, System.Windows.Media.Color.FromArgb( 200, colorCity0.R, colorCity0.G, colorCity0.B ), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Black, System.Windows.Media.Color.FromArgb( 128, colorBase.R, colorBase.G, colorBase.B ), 5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null ), 
                new PointShapeStyle( null, Shape.Rectangle, System.Windows.Media.Color.FromArgb( 200, colorCity1.R, colorCity1.G, colorCity1.B ), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Green, System.Windows.Media.Color.FromArgb( 128, colorBase.R, colorBase.G, colorBase.B ), 5, 5, 0, 45, 1, GradientFillPoint.Edge, Direction.None, null ), 
                new PointShapeStyle( null, Shape.Rectangle, System.Windows.Media.Color.FromArgb( 200, colorCity2.R, colorCity2.G, colorCity2.B ), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Blue, System.Windows.Media.Color.FromArgb( 128, colorBase.R, colorBase.G, colorBase.B ), 7, 7, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null ), 
                new PointShapeStyle( null, Shape.Rectangle, System.Windows.Media.Color.FromArgb( 200, colorCity4.R, colorCity4.G, colorCity4.B ), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Orange, System.Windows.Media.Color.FromArgb( 128, colorBase.R, colorBase.G, colorBase.B ), 9, 9, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null ), 
                new PointShapeStyle( null, Shape.Rectangle, System.Windows.Media.Color.FromArgb( 200, colorCity3.R, colorCity3.G, colorCity3.B ), System.Windows.Media.Colors.Black, System.Windows.Media.Colors.Red, System.Windows.Media.Color.FromArgb( 128, colorBase.R, colorBase.G, colorBase.B ), 11, 11, 0, 0, 1, GradientFillPoint.Edge, Direction.None, null )
            };

            // Population thresholds per level, ascending from 0 to ten million; the font sizes
            // rise alongside from 8 to 12.
            var pobulations = new uint[] { 0, 10000, 100000, 500000, 1000000, 10000000 };

            for ( int t = 0; t < 6; t++ )
            {
                // Categories are created with no owner; they get one when the collection is
                // assigned to PopulationCategories, whose callback sets the collection target and
                // calls yspxo on each item.
                PopulationCategory category = new Maps.PopulationCategory( (CityOptions)null, pobulations[ t ] );
                category.m_cityTitle.hvljo(fonts[t]);
                // The point style made by the category constructor is disposed before being
                // replaced, so it is released rather than dropped.
                if (category.m_pointStyle != null) category.m_pointStyle.Dispose();
                category.SetCurrentValue(PopulationCategory.PointStyleProperty, pointShapeStyles[t]);

                categories.Add( category );
            }

            return categories;
        }

		#endregion
		#region DependencyProperties

        private static void OnPropertyChanged_PopulationCategories(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CityOptions owner = d as CityOptions;

            // Assign dependency property's value to local member.
            var newVal = e.NewValue as PopulationCategoryCollection;
            var oldVal = e.OldValue as PopulationCategoryCollection;

            // Returns early when the same collection is assigned again, so it is not detached and
            // re-attached.
            if (oldVal == newVal)
                return;

            // m_listPopulationCategories mirrors the property and is what Dispose and yspxo read.
            owner.m_listPopulationCategories = newVal;

            if (oldVal != null)
            {
                // The old collection is detached before the new one is attached, so it no longer
                // points at this owner.
                oldVal.rqbmu.Target = null;
                oldVal.ufogd();
            }

            if (newVal != null)
            {
                newVal.rqbmu.Target = owner;
                newVal.ufogc();

                // Every item of the new collection is passed this owner through yspxo, so items
                // already in the collection at assignment time are linked too.
                foreach (var item in newVal)
                    item.yspxo(owner);
            }

            // Both the attach and detach paths, including assignment of null, end with one ckvgs
            // call with argument 0, unlike the other two callbacks, which pass 16384.
            owner.ckvgs(0, null);
        }
        private static void OnPropertyChanged_m_uiMajorCityPopulation(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CityOptions cityOptions = (CityOptions)d;

            var val = (uint)e.NewValue;

            // The field starts at 1000000, the registered default, so the guard compares like with
            // like; a repeated value makes no ckvgs call.
            if (cityOptions.m_uiMajorCityPopulation == val)
                return;

            cityOptions.m_uiMajorCityPopulation = val;

            cityOptions.ckvgs(16384, null);
        }
        private static void OnPropertyChanged_m_enumShowCities(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CityOptions cityOptions = (CityOptions)d;
            var val = (CityType)e.NewValue;

            // m_cityType starts as Off, the enum's zero value and the registered default, so the
            // field and property agree from construction.
            if (cityOptions.m_cityType == val)
                return;

            cityOptions.m_cityType = val;

            cityOptions.ckvgs(16384, null);
        }

        /// <summary>
        /// Define City style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets population categories. This is a dependency property.")]
        public PopulationCategoryCollection PopulationCategories
        {
            get { return GetValue(PopulationCategoriesProperty) as PopulationCategoryCollection; }
            // A null value is accepted; the callback then sets the field to null, and Dispose and
            // yspxo handle a null collection.
            set { SetValue(PopulationCategoriesProperty, value); }
        }

        /// <summary>
        /// Define major city population. This is a dependency property.
        /// </summary>
        [Description("Gets or sets major city population. City is considered major if its population is same or exceeds this value. This is a dependency property.")]
        [DefaultValue(1000000L)]
        public uint MajorCityPopulation
        {
            get { return (uint)GetValue(MajorCityPopulationProperty); }
            // Goes through the dependency property, so the field is updated in its callback.
            set { SetValue(MajorCityPopulationProperty, value); }
        }

        /// <summary>
        /// Define cities. This is a dependency property.
        /// </summary>
        [Description("Gets or sets show cities. This is a dependency property.")]
        [DefaultValue(CityType.Off)]
        public CityType ShowCities
        {
            get { return (CityType)GetValue(ShowCitiesProperty); }
            set { SetValue(ShowCitiesProperty, value); }
        }
      
        #endregion
 		#region DependencyProperty

        /// <summary>
		/// DependencyProperty definition
		/// </summary>          
        public static readonly DependencyProperty PopulationCategoriesProperty = DependencyProperty.Register(ryehn.relyo(41587), typeof(PopulationCategoryCollection), typeof(CityOptions), new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged_PopulationCategories)));
		/// <summary>
		/// DependencyProperty definition
		/// </summary>		
        public static readonly DependencyProperty MajorCityPopulationProperty = DependencyProperty.Register(ryehn.relyo(41550), typeof(uint), typeof(CityOptions), new PropertyMetadata((uint)1000000, new PropertyChangedCallback(OnPropertyChanged_m_uiMajorCityPopulation)));
		/// <summary>
		/// DependencyProperty definition
		/// </summary>		
        public static readonly DependencyProperty ShowCitiesProperty = DependencyProperty.Register(ryehn.relyo(41562), typeof(CityType), typeof(CityOptions), new PropertyMetadata(CityType.Off, new PropertyChangedCallback(OnPropertyChanged_m_enumShowCities)));

     	#endregion

        /// <summary>
        /// Freezable cloning calls this; the new instance runs the parameterless constructor and so
        /// starts with an empty category collection.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CityOptions();
        }
    }
}
