/*
 * Holds one map city: its name, country, population, location and a set of named string values,
 * all loaded from a binary stream by ReadData. ReadData fills the internal fields, then copies
 * them into the read-only dependency properties with SetCurrentValue. Cached text placement is
 * kept out of serialization and flagged for recalculation.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.IO;
using Arction.Wpf.ChartingMVVM.Maps;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Maps
{
    /// <summary>
    /// Chart item that is used with MapData.
    /// </summary>
    [TypeConverter( typeof( TypeConverters.GeneralTypeConverter ) )]
    [Serializable]
    [Description("City.")]
    public class City : MapItem
    {
        // City placement data.
        internal PointDouble m_pointLocation;
        // City population.
        internal uint m_uiPopulation;
        // Name of the country, that holds City.
        internal string m_strCountry;

        /// <summary>
        /// Excluded from serialization, so a deserialized city has no cached text rectangle.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingDefinitions.RectangleRD m_rectCityTextLocation;
        /// <summary>
        /// Starts true so the first use computes the text rectangle; since it is not serialized,
        /// OnDeserialized sets it back to true.
        /// </summary>
        [NonSerialized]
        internal bool m_bRecalculateCityTextLocation = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public City()
            : base(null, MapLayer.LayerType.City)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public City(MapLayer owner)
            : base(owner, MapLayer.LayerType.City)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="id">
        /// MapItem ID.
        /// </param>
        public City(MapLayer owner, int id) : base(owner, MapLayer.LayerType.City, id)
        {
		}
        /// <summary>
        /// Reads, in this order: name, country, a 32-bit unsigned population, X and Y as 32-bit
        /// floats, an Int32 count, then that many key and value strings. A stream that ends early
        /// throws EndOfStreamException and leaves the city partly filled.
        /// </summary>
        internal void ReadData(BinaryReader binaryReader)
        {
            m_strName = binaryReader.ReadString();
            m_strCountry = binaryReader.ReadString();
            m_uiPopulation = binaryReader.ReadUInt32();

            // Read X,Y and center to it.
            m_pointLocation = new PointDouble();
            m_pointLocation.X = binaryReader.ReadSingle();
            m_pointLocation.Y = binaryReader.ReadSingle();

            // Store map extremums.
            xmjdq = m_pointLocation.X;
            xmjdr = m_pointLocation.X;
            xmjds = m_pointLocation.Y;
            xmjdt = m_pointLocation.Y;

            // SetCurrentValue updates the dependency properties without replacing any binding or
            // local value set on them.
            SetCurrentValue(NameProperty, m_strName );
            SetCurrentValue(CountryProperty, m_strCountry );
            SetCurrentValue(PopulationProperty, m_uiPopulation );
            SetCurrentValue(LocationProperty, m_pointLocation );

            // Earlier values are discarded, so reading a city twice does not mix two sets.
            m_dictValues.Clear();

            // Read values.
            int iValueCount = binaryReader.ReadInt32();
            // A zero or negative count reads no pairs.
            for ( int t = 0; t < iValueCount; t++ )
            {
                string strKey = binaryReader.ReadString();
                string strValue = binaryReader.ReadString();
                m_dictValues.Add( strKey, strValue );
            }
        }
        #region DependencyProperty
        /// <summary>
        /// Deserialization leaves the non-serialized flag at false, so this hook restores true and
        /// forces the text location to be computed again.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bRecalculateCityTextLocation = true;

        }
        /// <summary>
        /// The change callbacks for Location, Population and Country are empty; a change triggers
        /// no further work.
        /// </summary>
        private static void OnPropertyChanged_m_pointLocation( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
        }

        /// <summary>
        /// Location. This is a dependency property.
        /// </summary>
        [Description("Gets location. This is a dependency property.")]
        public PointDouble Location
        {
            // Has no setter; ReadData fills it through SetCurrentValue, and the registered default
            // is (0, 0).
            get { return (PointDouble)GetValue( LocationProperty ); }
        }

        private static void OnPropertyChanged_m_uiPopulation( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
        }
        /// <summary>
        /// Population. This is a dependency property.
        /// </summary>
        [Description("Gets population. This is a dependency property.")]
        public uint Population
        {
            // Defaults to 0 until ReadData runs.
            get { return (uint)GetValue( PopulationProperty ); }
        }

        private static void OnPropertyChanged_m_strCountry( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
        }
        /// <summary>
        /// Country name. This is a dependency property.
        /// </summary>
        [Description("Gets country name. This is a dependency property.")]
        public string Country
        {
            // Defaults to null until ReadData runs.
            get { return (string)GetValue( CountryProperty ); }
        }
        #endregion
        #region DependencyProperty
        /// <summary>
        /// DependencyProperty definition
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register( ryehn.relyo(40320), typeof( PointDouble ), typeof( City ), new PropertyMetadata( new PointDouble( 0, 0 ), new PropertyChangedCallback( OnPropertyChanged_m_pointLocation ) ) );
        /// <summary>
        /// DependencyProperty definition
        /// </summary>		
        public static readonly DependencyProperty PopulationProperty = DependencyProperty.Register(ryehn.relyo(40343), typeof( uint ), typeof( City ), new PropertyMetadata( (uint)0, new PropertyChangedCallback( OnPropertyChanged_m_uiPopulation ) ) );
        /// <summary>
        /// DependencyProperty definition
        /// </summary>		
        public static readonly DependencyProperty CountryProperty = DependencyProperty.Register(ryehn.relyo(40348), typeof( string ), typeof( City ), new PropertyMetadata( (string)null, new PropertyChangedCallback( OnPropertyChanged_m_strCountry ) ) );
        #endregion

        /// <summary>
        /// Freezable cloning calls this to get a fresh, empty City.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new City();
        }
    }
}
