/*
 * Holds map option nodes and event argument types for the map chart. BingOptions stores a license
 * key, and CityOptions stores city display settings plus six default population tiers, each
 * pairing a minimum population with a font and a point style. Their setters store the value and
 * then call the inherited xvryd with a flag of 0 or 16384. City fills its name, country,
 * population, location and key/value pairs from a BinaryReader in a fixed order. CityOptions owns
 * its category list: replacing or disposing the list disposes the old categories, and ylogk is
 * passed on to every category.
 */
namespace Arction.WinForms.Charting.Maps
{
  /// <summary>
  /// Bing Options. Provides function for the setting of BingMaps parameters.
  /// </summary>
  [System.Serializable]
  [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
  public class BingOptions : ChartNode
  {
            /// <summary>
            /// Bing Options. Provides function for the setting of BingMaps parameters.
            /// </summary>
            public BingOptions()
    {
    }
    /// <summary>
    /// Bing Options. Provides function for the setting of BingMaps parameters.
    /// </summary>
    public BingOptions(TileLayer owner) : base((IChartNode)owner)
    {
    }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
            }

    /// <summary>
    /// Internal, so other code in the assembly can change the key without the xvryd call that the
    /// setter makes.
    /// </summary>
    internal string m_strLicenseKey = null;

    [System.ComponentModel.Description("Map license key.")]
    public string LicenseKey
    {
      get
      {
        return m_strLicenseKey;
      }
      set
      {
        m_strLicenseKey = value;
        // Runs after the store, with flag 0 and an empty string. No check is made on the key, so
        // null or empty is stored as given.
        xvryd(this, this, (uint)0, "");
      }
    }
  }
}

namespace Arction.WinForms.Charting.Maps
{
  /// <summary>
  /// City.
  /// </summary>
  [System.Serializable]
  [System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
  [System.ComponentModel.Description("City.")]
  public class City : MapItem
  {
    /// <summary>
    /// Set by WriteCityFromBitmap from two single-precision values, which are widened to double.
    /// </summary>
    internal PointDouble m_pointLocation;
    internal uint m_uiPopulation = 0;
    internal string m_strCountry;

    [System.NonSerialized()]
    internal RenderingDefinitions.RectangleRD m_pointRect;
    /// <summary>
    /// Not serialized, so OnDeserialized has to restore it.
    /// </summary>
    [System.NonSerialized()]
    internal bool m_bPointRectValid = true;

    /// <summary>
    /// Default constructor. Construct City.
    /// </summary>
    public City() : base((MapLayer)null, MapLayer.LayerType.City)
    {
    }

    /// <summary>
    /// Construct City.
    /// </summary>
    /// <param name="owner">Owner map layer.</param>
    public City(MapLayer owner) : base(owner, MapLayer.LayerType.City)
    {
    }

    /// <summary>
    /// Construct City.
    /// </summary>
    /// <param name="owner">Owner map layer.</param>
    /// <param name="id">City ID.</param>
    public City(MapLayer owner, int id) : base(owner, MapLayer.LayerType.City, id)
    {
    }

        /// <summary>
        /// Reads in a fixed order that must match the writer: name string, country string,
        /// population as UInt32, X and Y as Single, an Int32 pair count, then that many key and
        /// value strings. If the stream ends early, ReadString or the other reads throw partway,
        /// and the fields read so far stay set.
        /// </summary>
        internal void WriteCityFromBitmap(System.IO.BinaryReader reader)
        {
            m_strName = reader.ReadString();
            m_strCountry = reader.ReadString();
            m_uiPopulation = reader.ReadUInt32();
            m_pointLocation = new PointDouble();
            m_pointLocation.X = reader.ReadSingle();
            m_pointLocation.Y = reader.ReadSingle();

            // qqgio and qqgip both take X, and qqgiq and qqgir both take Y, so all four hold the
            // one location.
            qqgio = m_pointLocation.X;
            qqgip = m_pointLocation.X;
            qqgiq = m_pointLocation.Y;
            qqgir = m_pointLocation.Y;

            int count = reader.ReadInt32();

            // Clearing first keeps pairs from an earlier read out of the result. A count of zero
            // or less leaves the values empty.
            m_dictValues.Clear();

      for (int i = 0; i < count; ++i)
      {
        string key = reader.ReadString();
        string val = reader.ReadString();
        m_dictValues.Add(key, val);
      }
    }

    /// <summary>
    /// Field initializers do not run when the formatter rebuilds the object, so the flag would be
    /// false; here it is set back to its initial true.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
    {
      m_bPointRectValid = true;
    }

    /// <summary>
    /// City location.
    /// </summary>
    [System.ComponentModel.Description("Location.")]
    public PointDouble Location
    {
      get
      {
        return m_pointLocation;
      }
      set
      {
        return;
      }
    }

    /// <summary>
    /// City population.
    /// </summary>
    [System.ComponentModel.Description("Population.")]
    public uint Population
    {
      get
      {
        return m_uiPopulation;
      }
      set
      {
        return;
      }
    }

    /// <summary>
    /// City country.
    /// </summary>
    [System.ComponentModel.Description("Country name.")]
    public string Country
    {
      get
      {
        return m_strCountry;
      }
      set
      {
        return;
      }
    }
  }
}

namespace Arction.WinForms.Charting.Maps
{
  /// <summary>
  /// CityOptions.
  /// </summary>
  [System.Serializable()]
  [System.ComponentModel.Description("CityOptions.")]
  public class CityOptions : ChartNode
  {
    /// <summary>
    /// City Type.
    /// </summary>
    [System.ComponentModel.Description("Cities type.")]
    public enum CityType
    {
      Off = 0,
      Major = 1,
      All = 2
    }

    /// <summary>
    /// Defaults to Off, which matches the DefaultValue attribute on ShowCities, so a property grid
    /// treats Off as unchanged.
    /// </summary>
    internal CityType m_cityType = CityType.Off;
    /// <summary>
    /// Owned list: InitCityOption fills it with six categories, the setter replaces it, and Dispose
    /// disposes its items.
    /// </summary>
    internal System.Collections.Generic.List<PopulationCategory> m_listPopulationCategories;

    /// <summary>
    /// The old categories are disposed before the new list is taken. Passing the list that is
    /// already set keeps its categories as they are.
    /// </summary>
    private void SetPopulationCategories(System.Collections.Generic.List<PopulationCategory> val)
    {
      // Clearing disposes each category of the old list and also empties that list object. A
      // caller that kept the old list from the getter therefore finds it empty afterwards.
      if (!object.ReferenceEquals(val, m_listPopulationCategories))
        ClearPopulationCategories();

      // Null is accepted and leaves the node with no list.
      m_listPopulationCategories = val;
      // Set owner.
      if (m_listPopulationCategories != null)
      {
        // ylogk(this) is called on each non-null category, so categories built with a null owner,
        // as CreateDefaultPopulationCategories builds them, receive this node when assigned.
        foreach (PopulationCategory cat in m_listPopulationCategories)
        {
          if (cat != null)
            cat.ylogk(this);
        }
      }
    }

    private void ClearPopulationCategories()
    {
      if (m_listPopulationCategories != null)
      {
        foreach (PopulationCategory cat in m_listPopulationCategories)
        {
          if (cat != null)
            cat.Dispose();
        }
        // The list object is emptied but kept, so the field still points to it after this call.
        m_listPopulationCategories.Clear();
      }
    }

    /// <summary>
    /// Default 1000000 matches the DefaultValue(1000000L) on MajorCityPopulation.
    /// </summary>
    internal uint m_uiMajorCityPopulation = 1000000;

            /// <summary>
            /// CityOptions.
            /// </summary>
            public CityOptions()
    {
        // The list field is still null here, so the clear inside InitCityOption does nothing and
        // only the six defaults are built.
        InitCityOption();
    }

    /// <summary>
    /// CityOptions.
    /// </summary>
    /// <param name="mapData">Map data.</param>
    public CityOptions(Map mapData) : base((IChartNode)mapData)
    {
        InitCityOption();
    }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Categories are disposed only when disposing is true, and before the base
                    // dispose runs.
                    if (m_listPopulationCategories != null)
                        ClearPopulationCategories();
                }
                base.Dispose(disposing);
            }

            void InitCityOption()
            {
                int iDefaultCats = 6;

                // Disposes any categories already present, so a repeated call leaves no undisposed
                // categories in the replaced list.
                ClearPopulationCategories();
                m_listPopulationCategories = new System.Collections.Generic.List<PopulationCategory>(iDefaultCats);

                RenderingDefinitions.SharedFont[] fonts = new RenderingDefinitions.SharedFont[6];

                // Each of the six tiers takes its font from eexeb.gknja with a different eexea
                // member. Index i of fonts, pointStyles and minPopulation all describe the same
                // tier.
                fonts[0] = eexeb.gknja(eexea.rdakz);
                fonts[1] = eexeb.gknja(eexea.rdala);
                fonts[2] = eexeb.gknja(eexea.rdalb);
                fonts[3] = eexeb.gknja(eexea.rdalc);
                fonts[4] = eexeb.gknja(eexea.rdald);
                fonts[5] = eexeb.gknja(eexea.rdale);

                // Default city style.
                System.Drawing.Color pointColorUI = System.Drawing.Color.White;
                System.Drawing.Color flag1PointColorUI = System.Drawing.Color.Cyan;
                System.Drawing.Color flag2PointColorUI = System.Drawing.Color.Green;
                System.Drawing.Color flag3PointColorUI = System.Drawing.Color.Lime;
                System.Drawing.Color flag4PointColorUI = System.Drawing.Color.SkyBlue;
                System.Drawing.Color flag5PointColorUI = System.Drawing.Color.Red;

                PointShapeStyle[] pointStyles = new PointShapeStyle[6];

                // The styles differ in their first color, their third color, the paired sizes 3,
                // 5, 5, 7, 9 and 11, and the tenth argument, which is 45 for the first two and 0
                // for the rest. The fourth color of every style is white at alpha 128.
                pointStyles[0] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, pointColorUI.R, pointColorUI.G, pointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 3.0, 3.0, 0.0, 45.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
                pointStyles[1] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag1PointColorUI.R, flag1PointColorUI.G, flag1PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 5.0, 5.0, 0.0, 45.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
                pointStyles[2] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag2PointColorUI.R, flag2PointColorUI.G, flag2PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Green, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 5.0, 5.0, 0.0, 45.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
                pointStyles[3] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag3PointColorUI.R, flag3PointColorUI.G, flag3PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Blue, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 7.0, 7.0, 0.0, 0.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
                // Tier 4 uses flag5PointColorUI (red) and tier 5 uses flag4PointColorUI (sky
                // blue), so the colors do not follow the variable numbering.
                pointStyles[4] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag5PointColorUI.R, flag5PointColorUI.G, flag5PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Orange, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 9.0, 9.0, 0.0, 0.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
                pointStyles[5] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag4PointColorUI.R, flag4PointColorUI.G, flag4PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 11.0, 11.0, 0.0, 0.0, 1.0, GradientFillPoint.Edge, Direction.None, null);

                // Cities with population 0 - 9999
                // Cities with population 10,000 - 99,999
                // Cities with population 100,000 - 499,999
                // Cities with population 500,000 - 999,999
                // Cities with population 1,000,000 - 10,000,000
                // Cities with population starting from 10,000,000
                uint[] minPopulation = new uint[6] { 0, 10000, 100000, 500000, 1000000, 10000000 };

                // For example, i = 3 builds the category with minimum 500000, fonts[3] and the
                // size-7 style with a blue third color.
                for (int i = 0; i < iDefaultCats; i++)
                {
                    PopulationCategory cat = new PopulationCategory(this, minPopulation[i]);
                    cat.m_cityTitle.euxta(fonts[i]);
                    // Any point style the new category already holds is disposed before the
                    // default is put in its place. ylogk(cat) is then called on the new style.
                    if (cat.m_pointStyle != null)
                        cat.m_pointStyle.Dispose();
                    cat.m_pointStyle = pointStyles[i];
                    cat.m_pointStyle.ylogk(cat);
                    m_listPopulationCategories.Add(cat);
                }
            }

            /// <summary>
            /// Returns an empty string, so anything that shows the node through ToString shows no
            /// text.
            /// </summary>
            public override string ToString()
            {
                return "";
            }

            /// <summary>
            /// Passes the call to the base, then calls ylogk(this) on each non-null category,
            /// passing this node rather than owner. The result is true if the base or any category
            /// returned true.
            /// </summary>
            internal override bool ylogk(IChartNodeInt owner)
            {
                bool rval = base.ylogk(owner);
                if (m_listPopulationCategories != null)
                {
                    int iCount = m_listPopulationCategories != null ? m_listPopulationCategories.Count : 0;
                    for (int i = 0; i < iCount; i++)
                    {
                        if (m_listPopulationCategories[i] != null)
                        {
                            rval |= m_listPopulationCategories[i].ylogk(this);
                        }
                    }
                }
                return rval;
            }

			/// <summary>
			/// Get Default Population Categories. This functions lets the user change the properties of default population categories in the collection without having to destroy the listed categories.
			/// </summary>
			/// <returns>List of defaults.</returns>
			public static System.Collections.Generic.List<PopulationCategory> CreateDefaultPopulationCategories()
			{
				// Builds the same six tiers as InitCityOption, but with fresh fonts from
				// eexkz.snhnm(15616) in sizes 8, 8, 9, 10, 11 and 12. Nothing here is disposed,
				// and the caller owns the list until it is assigned to PopulationCategories.
				int iDefaultCats = 6;

				System.Collections.Generic.List<PopulationCategory> retList = new System.Collections.Generic.List<PopulationCategory>(iDefaultCats);

				RenderingDefinitions.SharedFont[] fonts = new RenderingDefinitions.SharedFont[6];

				fonts[0] = new RenderingDefinitions.SharedFont(eexkz.snhnm(15616), 8.0f, true, false);
				fonts[1] = new RenderingDefinitions.SharedFont(eexkz.snhnm(15616), 8.0f, true, false);
				fonts[2] = new RenderingDefinitions.SharedFont(eexkz.snhnm(15616), 9.0f, true, false);
				fonts[3] = new RenderingDefinitions.SharedFont(eexkz.snhnm(15616), 10.0f, true, false);
				fonts[4] = new RenderingDefinitions.SharedFont(eexkz.snhnm(15616), 11.0f, true, false);
				fonts[5] = new RenderingDefinitions.SharedFont(eexkz.snhnm(15616), 12.0f, true, false);

				// Default city style.
				System.Drawing.Color pointColorUI = System.Drawing.Color.White;
				System.Drawing.Color flag1PointColorUI = System.Drawing.Color.Cyan;
				System.Drawing.Color flag2PointColorUI = System.Drawing.Color.Green;
				System.Drawing.Color flag3PointColorUI = System.Drawing.Color.Lime;
				System.Drawing.Color flag4PointColorUI = System.Drawing.Color.SkyBlue;
				System.Drawing.Color flag5PointColorUI = System.Drawing.Color.Red;

				PointShapeStyle[] pointStyles = new PointShapeStyle[6];

				pointStyles[0] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, pointColorUI.R, pointColorUI.G, pointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 3.0, 3.0, 0.0, 45.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
				pointStyles[1] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag1PointColorUI.R, flag1PointColorUI.G, flag1PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Black, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 5.0, 5.0, 0.0, 45.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
				pointStyles[2] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag2PointColorUI.R, flag2PointColorUI.G, flag2PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Green, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 5.0, 5.0, 0.0, 45.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
				pointStyles[3] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag3PointColorUI.R, flag3PointColorUI.G, flag3PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Blue, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 7.0, 7.0, 0.0, 0.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
				pointStyles[4] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag5PointColorUI.R, flag5PointColorUI.G, flag5PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Orange, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 9.0, 9.0, 0.0, 0.0, 1.0, GradientFillPoint.Edge, Direction.None, null);
				pointStyles[5] = new PointShapeStyle(null, Shape.Rectangle, System.Drawing.Color.FromArgb(200, flag4PointColorUI.R, flag4PointColorUI.G, flag4PointColorUI.B), System.Drawing.Color.Black, System.Drawing.Color.Red, System.Drawing.Color.FromArgb(128, pointColorUI.R, pointColorUI.G, pointColorUI.B), 11.0, 11.0, 0.0, 0.0, 1.0, GradientFillPoint.Edge, Direction.None, null);

				// Cities with population 0 - 9999
				// Cities with population 10,000 - 99,999
				// Cities with population 100,000 - 499,999
				// Cities with population 500,000 - 999,999
				// Cities with population 1,000,000 - 10,000,000
				// Cities with population starting from 10,000,000
				uint[] minPopulation = new uint[6] { 0, 10000, 100000, 500000, 1000000, 10000000 };

				for (int i = 0; i < iDefaultCats; i++)
				{
					// Created with a null owner; assigning the list through PopulationCategories
					// later calls ylogk(this) on each category.
					PopulationCategory cat = new PopulationCategory((CityOptions)null, minPopulation[i]);
					cat.m_cityTitle.euxta(fonts[i]);
					if (cat.m_pointStyle != null)
						cat.m_pointStyle.Dispose();
					cat.m_pointStyle = pointStyles[i];
					cat.m_pointStyle.ylogk(cat);
					retList.Add(cat);
				}

				return retList;
			}

            /// <summary>
            /// Population categories. Lets the user customize the population categories.
            /// </summary>
            [System.ComponentModel.Description("Population categories.")]
    public System.Collections.Generic.List<PopulationCategory> PopulationCategories
    {
      // Returns the live list. Adding or removing items through it makes no xvryd or ylogk call,
      // unlike assigning a whole list.
      get
      {
        return m_listPopulationCategories;
      }
      set
      {
        // Setting a different list disposes the old categories first; xvryd is then called with
        // flag 0.
        SetPopulationCategories(value);
        xvryd(this, this, (uint)0, "");
      }
    }

    /// <summary>
    /// Major city population. City is considered major if
    /// it's population is same or exceeds this value.
    /// </summary>
    [System.ComponentModel.Description("Major city population. City is considered major if its population is same or exceeds this value.")]
    [System.ComponentModel.DefaultValue(1000000L)]
    public uint MajorCityPopulation
    {
      get
      {
        return m_uiMajorCityPopulation;
      }
      set
      {
        m_uiMajorCityPopulation = value;
        // Uses flag 16384, as ShowCities does, while LicenseKey and PopulationCategories pass 0.
        xvryd(this, this, (uint)16384, "");
      }
    }

    /// <summary>
    /// Show Cities.
    /// </summary>
    [System.ComponentModel.Description("Show cities.")]
    [System.ComponentModel.DefaultValue(CityType.Off)]
    public CityType ShowCities
    {
      get
      {
        return m_cityType;
      }
      set
      {
        m_cityType = value;
        xvryd(this, this, (uint)16384, "");
      }
    }
  }
}

namespace Arction.WinForms.Charting.Maps
{
  public class MapItemActionEventArgs: ChartEventArgs
  {
    public MapItemActionEventArgs() : base()
    {

    }

    /// <summary>
    /// MapItem starts null and Layer starts at -1 until the raiser sets them.
    /// </summary>
    public MapItem MapItem;
    public int Layer = -1;
  }

  public class MapChangedEventArgs: ChartEventArgs
  {
    public MapChangedEventArgs() : base()
    {
      
    }
    /// <summary>
    /// Both names start empty rather than null.
    /// </summary>
    public string OldMapName = "";
    public string NewMapName = "";
  }

  public class LoadErrorEventArgs : ChartEventArgs
  {
    public LoadErrorEventArgs() : base()
    {

    }
    /// <summary>
    /// All three strings start empty rather than null.
    /// </summary>
    public string ShortError = "";
    public string Description = "";
    public string MapName = "";
  }

  public class ConversionStateChangedEventArgs : ChartEventArgs
  {
    public ConversionStateChangedEventArgs()
      : base()
    {
    }

    public int ConversionCounter;
    public string Status;
    /// <summary>
    /// Progress starts as Done and ConversionCounter as 0, while Status starts null.
    /// </summary>
    public MapConverter.ConversionProgress Progress = MapConverter.ConversionProgress.Done;
  }

}

internal class TileEventArgs : Arction.WinForms.Charting.ChartEventArgs
{
   /// <summary>
   /// Starts false, so the raiser must set it for a tile that succeeded.
   /// </summary>
   internal bool Success = false;
   internal Arction.WinForms.Charting.Maps.Tile Tile;
   public TileEventArgs()
      : base()
   {
   }
}
