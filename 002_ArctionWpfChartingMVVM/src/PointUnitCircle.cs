#nullable enable

using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

//**********************************************
// C#
// Also contains C# GUI and charting source codes.
//**********************************************

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// UnitCircle coordinate point.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    [Description( "UnitCircle coordinate point." )]
    public class PointUnitCircle : PointRound, IPointUnitCircle
    {
        /// <summary>
        /// Default construcotr.
        /// </summary>
        public PointUnitCircle(IChartNode? owner = null)
            : this( 0, 0, owner )
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointUnitCircle( double X, double Y , IChartNode? owner = null)
            : base( X, Y , owner)
        {
        }

        /// <summary>
        /// The owner is left null; the float coordinates widen to double exactly.
        /// </summary>
        internal PointUnitCircle( PointFloat src )
            : this ( src.X , src.Y)
        {
        }

        #region Dispose
        /// <summary>
        /// Dispose master method.
        /// </summary>
        /// <param name="disposing">True - called from Dispose</param>
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
        }
        #endregion

        #region methods
        /// <summary>
        /// Sets coordinates of point data structure to provided values.
        /// </summary>
        /// <param name="X">new X value of the point</param>
        /// <param name="Y">new Y value of the point</param>
        public override void SetValues( double X, double Y )
        {
            m_Y = Y;
            m_X = X;
            // The properties are synced before the owner is notified. Their callbacks see equal
            // fields and return, so only yspxn notifies.
            uklcu();
            yspxn( this , this, 0 );
        }

        /// <summary>
        /// Sets coordinates of point data structure to values of provided point.
        /// </summary>
        /// <param name="src">point whose values are copied</param>
        public void SetValues( PointUnitCircle src )
        {
            m_Y = src.m_Y;
            m_X = src.m_X;
            uklcu();
            yspxn( this , this, 0 );
        }

        /// <summary>
        /// This copies the coordinates and syncs the properties without notifying the owner.
        /// </summary>
        internal void SetValuesSilently( PointUnitCircle src )
        {
            m_Y = src.m_Y;
            m_X = src.m_X;
            uklcu();
        }

        /// <summary>
        /// Converts the numeric X and Y point values into their equivalent string representation using the formatting conventions of the current culture.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_X.ToString() + ryehn.relyo(5942) + m_Y.ToString();
        }

        /// <summary>
        /// Converts the numeric X and Y point values into their equivalent string representation using the format you specify.
        /// </summary>
        /// <param name="format">A format string that is recognized for X and Y.</param>
        /// <returns></returns>
        public string ToString( string format )
        {
            return m_X.ToString( format ) + ryehn.relyo(5940) + m_Y.ToString( format );
        }

        #endregion

        internal Arction.RenderingDefinitions.PointFloat ToPointFloat()
        {
            // Narrowing to float can lose precision, and values outside the float range become
            // infinity. This reads X and Y through the dependency properties, not through the
            // fields.
            return new Arction.RenderingDefinitions.PointFloat( (float)X , (float)Y);
        }

        #region XProperty

        /// <summary>
        /// Dependency property.
        /// X value.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register( ryehn.relyo(5938), typeof( double ), typeof( PointUnitCircle ), new PropertyMetadata( (double)0 , XPropertyOnPropertyChangedCallback));

        /// <summary>
        /// X value.
        /// </summary>
        internal static void XPropertyOnPropertyChangedCallback( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
			PointUnitCircle c = (PointUnitCircle) obj;
            double dNewValue = (double) e.NewValue;
			if ( c.m_X == dNewValue ) return;
            c.m_X = dNewValue;

			// Recursion-safe ChartModified event notification
			c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets X value. This is a dependency property.
        /// </summary>
		[Description( "Gets or sets X value. This is a dependency property." )]
        [DefaultValue( typeof( double ), "0" )]
        public double X
        {
            get { return (double)GetValue( XProperty ); }
            set { SetValue( XProperty, value ); }
        }

        #endregion

        #region YProperty

        /// <summary>
        /// Dependency property.
        /// Y value.
        /// </summary>
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register( ryehn.relyo(5936), typeof( double ), typeof( PointUnitCircle ), new PropertyMetadata( (double)0 , YPropertyOnPropertyChangedCallback));

        /// <summary>
        /// Y value.
        /// </summary>
        internal static void YPropertyOnPropertyChangedCallback( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
			PointUnitCircle c = (PointUnitCircle) obj;
            double dNewValue = (double) e.NewValue;
			if ( c.m_Y == dNewValue ) return;
            c.m_Y = dNewValue;

			// Recursion-safe ChartModified event notification
			c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets Y value. This is a dependency property.
        /// </summary>
		[Description( "Gets or sets Y value. This is a dependency property." )]
        [DefaultValue( typeof( double ), "0" )]
        public double Y
        {
            get { return (double)GetValue( YProperty ); }
            set { SetValue( YProperty, value ); }
        }

        #endregion
        #region CoordinatesChanged

        /// <summary>
        /// This mirrors the fields into the dependency properties without replacing any bindings on
        /// them.
        /// </summary>
        internal override void uklcu()
        {
            SetCurrentValue( PointUnitCircle.XProperty, m_X );
            SetCurrentValue( PointUnitCircle.YProperty, m_Y );
        }

        #endregion

        #region Freezable

        /// <summary>
        /// Creates a modifiable clone of this System.Windows.Freezable object, making deep copies of this object's values.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's System.Windows.Freezable.IsFrozen property will be false even if the source's System.Windows.Freezable.IsFrozen property was true.</returns>
        protected override Freezable CreateInstanceCore()//no need to have this function hidden from public
        {
            return new PointUnitCircle();
        }

        #endregion
    }
}
