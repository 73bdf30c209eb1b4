#nullable enable

using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;

//**********************************************
// C#
// Also contains C# GUI and charting source codes.
//**********************************************

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// RGB range.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    public class RangeRGB : Range<PointRGB>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RangeRGB()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public RangeRGB( IChartNode owner , PointRGB min , PointRGB max )
            : base( owner , min, max )
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public RangeRGB( PointRGB min , PointRGB max )
            : base( null, min , max)
        {
        }

        #region dependencyProperties

        /// <summary>
        /// Gets or sets maximum value. This is a dependency property.
        /// </summary>
		[Description( "Max value" )]
        [DefaultValue( typeof( PointRGB ), "1, 1, 1" )]
        public PointRGB Max
        {
            // The getter reads the m_max field, which the base callback updates whenever
            // MaxProperty changes.
            get { return m_max; }
            set { SetValue( MaxProperty, value ); }
        }

        /// <summary>
        /// One PointRGB instance is the shared default for every RangeRGB that has no local value.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register( ryehn.relyo(6035), typeof( PointRGB ), typeof( RangeRGB ), new PropertyMetadata( new PointRGB( 1 , 1 , 1) , RangeMaximumXPropertyChanged ));

        /// <summary>
        /// Gets or sets minimum value. This is a dependency property.
        /// </summary>
		[Description( "Min value" )]
        [DefaultValue( typeof( PointRGB ), "0, 0, 0" )]
        public PointRGB Min
        {
            // The getter reads the m_min field directly.
            get { return m_min; }
            set { SetValue( MinProperty, value ); }
        }

        /// <summary>
        /// The metadata default of 0,0,0 is shared by every instance. The field itself starts at
        /// default(PointRGB), which the parameterless constructor leaves unchanged.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register( ryehn.relyo(6047), typeof( PointRGB ), typeof( RangeRGB ), new PropertyMetadata( new PointRGB( 0 , 0 , 0) , RangeMinimumXPropertyChanged ));

        #endregion
    }
}
