using Zalbezo.Common.ViewModels.Base;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Zalbezo.Common.DataTypes.Graphics;
using System.Windows.Threading;

namespace Zalbezo.Common.WPF.Controls.Graphic.BarGraph
{
    /// <summary>
    /// Interaction logic for BarGraphControl.xaml
    /// </summary>
    public partial class BarGraphControl : UserControl
    {
        #region Construct/Destruct
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BarGraphControl" /> class.
        /// </summary>
        public BarGraphControl()
        {
            InitializeComponent();
        }

        #endregion Constructors
        #endregion Construct/Destruct
    }

    /// <summary>
    /// This value converter calculates the size of the bar based on the Value, Max and Min
    /// </summary>
    public partial class MarginCalculator : IMultiValueConverter
    {
        #region Public Methods

        /// <summary>
        /// This returns a one-element array: 1 when the incoming value is a Thickness, otherwise 0.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if( value is Thickness )
            {
                return new object[1] { 1 };
            }
            else
            {
                return new object[1] { 0 };
            }
        }
        #endregion Public Methods
    }

    /// <summary>
    /// This value converter allows the fill of the bar to be defined by the Color
    /// property and allows it to easily be databound.
    /// </summary>
    public class BarGraphBrushBuilder : IValueConverter
    {
        #region Public Methods        
        
        public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            RadialGradientBrush radialBrush = new RadialGradientBrush();

            // A non-null value that is not a SolidColorBrush makes this cast throw
            // InvalidCastException. A null value falls through and returns a brush with no stops,
            // so it paints nothing.
            SolidColorBrush color            = (SolidColorBrush)value;
            if( color != null )
            {
                GradientStop stop1          = new GradientStop();
                stop1.Offset                = 0;
                stop1.Color                 = color.Color;

                GradientStop stop2          = new GradientStop();
                stop2.Offset                = 1;
                stop2.Color                 = Colors.Transparent;

                // The gradient starts at the top centre, and the centre sits above the top edge
                // (-0.2). The full colour is therefore strongest at the top and fades to
                // transparent toward the bottom and sides.
                radialBrush.GradientOrigin  = new Point(0.5, 0.0);

                radialBrush.Center          = new Point( 0.5, -0.2 );
                radialBrush.RadiusX         = 0.7;
                radialBrush.RadiusY         = 1.0;

                // There are two stops: the bound colour at offset 0 and Transparent at offset 1.
                radialBrush.GradientStops   = new GradientStopCollection();
                radialBrush.GradientStops.Add( stop1 );
                radialBrush.GradientStops.Add( stop2 );
            }
            return radialBrush;
        }

        /// <summary>
        /// This returns 1 for a RadialGradientBrush and 0 for anything else. It does not rebuild
        /// the source brush.
        /// </summary>
        public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if( value is RadialGradientBrush )
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        #endregion Public Methods
    }

    /// <summary>
    /// A view model for a attributed Bar graph control.
    /// 
    /// Currently this control is setup so values are userd to set the horizontal  
    /// bar width meaning that values must all be positive from the origin (ie. 
    /// the control is unable to display negative bar widths).
    /// 
    /// In addition to this, the 'value' is set to the middle of the control so 
    /// negative 'val' will give the illusion of a negative valued bar.
    /// </summary>
    public class BarGraphViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="Value"/>
        /// </summary>
        private double _Value;

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="Max"/>
        /// </summary>
        private double _Max;

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="Min"/>
        /// </summary>
        private double _Min;

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="Color"/>
        /// </summary>
        private ZalbezoColor _Color;
        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Bar graph value
        /// </summary>
        public double Value
        {
            get { return _Value; }
            set
            {
                if( _Value == value ) return;

                _Value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Bar graph maximum value.
        /// </summary>
        public double Max
        {
            get { return _Max; }
            set
            {
                if( _Max == value ) return;

                _Max = value;
                OnPropertyChanged("Max");
            }
        }

        /// <summary>
        /// Bar graph minimum value.
        /// </summary>
        public double Min
        {
            get { return _Min; }
            set
            {
                if( _Min == value ) return;

                _Min = value;
                OnPropertyChanged("Min");
            }
        }

        /// <summary>
        /// Bar graph color.
        /// </summary>
        public ZalbezoColor Color
        {
            get { return _Color; }
            set
            {
                if( Equals( _Color, value ) ) return;

                _Color = value;
                OnPropertyChanged("Color");
            }
        }
        #endregion Public Properties

        #region Construct/Destruct
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BarGraphViewModel"/> class.
        /// </summary>
        public BarGraphViewModel()
        {
            // Defaults: a range of -5..5 with the value 2, drawn in opaque blue.
            Value = 2;
            Max = 5;
            Min = -5;
            Color = new ZalbezoColor( Colors.Blue.R, Colors.Blue.G, Colors.Blue.B, Colors.Blue.A );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarGraphViewModel"/> class.
        /// </summary>
        /// <param name="val">Bar graph value.</param>
        /// <param name="min">Bar graph minimum.</param>
        /// <param name="max">Bar graph maximum.</param>
        /// <param name="color">Bar graph color.</param>
        public BarGraphViewModel( double val, double min, double max, ZalbezoColor color )
        {
            Value = val;
            Max = max;
            Min = min;
            Color = color;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarGraphViewModel"/> class.
        /// </summary>
        /// <param name="min">Bar graph minimum.</param>
        /// <param name="max">Bar graph maximum.</param>
        /// <param name="color">Bar graph color.</param>
        public BarGraphViewModel( double min, double max, ZalbezoColor color )
        {
            // The value starts at the midpoint of the range. For -5..5 that is 0, the centre line
            // described in the class summary.
            Value = ( min + max ) / 2;
            Max = max;
            Min = min;
            Color = color;
        }
        #endregion Constructors
        #endregion Construct/Destruct
    }

}
