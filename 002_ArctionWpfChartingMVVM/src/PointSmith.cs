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
    /// Smith point.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    [Description( "Smith point." )]
    public class PointSmith : PointRound, IPointSmith
    {
        #region Private Fields

        // Was point values normalized to Pointsmith bounding box dimensions (Return_loss) [-1..1]
        internal bool m_bNormalized;

        // Is is still default value
        internal bool m_bDefaultState;

        #endregion Private Fields

        #region constructors

        /// <summary>
        /// Creates an instance default data.
        /// </summary>
        public PointSmith()
            : base()
        {
            // Only this constructor leaves m_bDefaultState true; every other constructor chains to
            // the internal one, which clears it, and any later write of the coordinates clears it
            // again.
            m_bDefaultState = true;
        }

        /// <summary>
        /// Creates an instance default data.
        /// </summary>
        public PointSmith( IChartNode? Owner = null )
            : this( 0, 0, false, Owner )
        {
        }

        /// <summary>
        /// Creates an instance and assigns values of provided object to the new object.
        /// </summary>
        /// <param name="src">object with values assigned to the new instance.</param>
        public PointSmith( IPointSmith src )
            : this( src.RealValue, src.ImgValue, false ,null)
        {
        }

        /// <summary>
        /// Creates an instance and assigns values of provided object to the new object.
        /// </summary>
        /// <param name="src">object with values assigned to the new instance.</param>
        public PointSmith( PointSmith src )
            : this( src.m_X, src.m_Y, src.m_bNormalized , ( object )src.xmhzh as IChartNode )
        {
        }

        /// <summary>
        /// Creates an instance with coordinates of provided values.
        /// </summary>
        /// <param name="Real">Real part</param>
        /// <param name="Img">Imaginary part.</param>
        public PointSmith( double Real, double Img , IChartNode? Owner = null)
            : this( Real, Img, false, Owner )
        {
        }

        /// <summary>
        /// Creates an instance with coordinates of provided values.
        /// </summary>
        /// <param name="Real">Real part</param>
        /// <param name="Img">Imaginary part.</param>
        internal PointSmith( double Real, double Img, bool Normalized, IChartNode? Owner = null )
            : base( Real, Img , Owner)
        {
            // A copy made from another PointSmith keeps its normalized flag, so Normalize and
            // Denormalize on the copy neither scale twice nor skip scaling.
            m_bNormalized = Normalized;
            // Any point built with explicit values, including 0,0, counts as no longer default.
            m_bDefaultState = false;
        }

        #endregion constructors

        #region Dispose

        /// <summary>
        /// Dispose master method.
        /// </summary>
        /// <param name="disposing">True - called from Dispose</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose( disposing );
        }

        #endregion Dispose

        #region methods

        /// <summary>
        /// Sets coordinates of point data structure to provided values.
        /// </summary>
        /// <param name="RealValue">new real value of the point</param>
        /// <param name="ImgValue">new imaginary value of the point</param>
        public override void SetValues( double RealValue, double ImgValue )
        {
            // Fields and dependency properties are updated first, so the owner notified on the
            // next line already sees the new values.
            SetValuesSilently( RealValue, ImgValue );
            yspxn( this , this, 0, "" );
        }

        /// <summary>
        /// Sets coordinates of point data structure to provided values.
        /// </summary>
        /// <param name="RealValue">new real value of the point</param>
        /// <param name="ImgValue">new imaginary value of the point</param>
        internal void SetValuesSilently( double RealValue, double ImgValue )
        {
            // The flag is cleared before the write so that a silent update still marks the point
            // as set by the caller.
            m_bDefaultState = false;
            m_Y = ImgValue;
            m_X = RealValue;
            // Pushing fields into the dependency properties runs the change callbacks, but they
            // return early because the field already equals the new value, so no second
            // notification is raised.
            uklcu();
        }

        /// <summary>
        /// Converts the numeric Real and Img point values into their equivalent string representation using the formatting conventions of the current culture.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_X.ToString() + ryehn.relyo(5981) + m_Y.ToString();
        }

        /// <summary>
        /// Converts the numeric Real and Img point values into their equivalent string representation using the format you specify.
        /// </summary>
        /// <param name="Format">A format string that is recognized for Real and Img.</param>
        /// <returns></returns>
        public string ToString( string Format )
        {
            return m_X.ToString( Format ) + ryehn.relyo(5979) + m_Y.ToString( Format );
        }

        /// <summary>
        /// Imaginary value.
        /// </summary>
        internal double ImgMember
        {
            get { return m_Y; }
            set
            {
                m_Y = value;
                m_bDefaultState = false;
            }
        }

        /// <summary>
        /// Real value.
        /// </summary>
        internal double RealMember
        {
            get { return m_X; }
            set
            {
                m_X = value;
                m_bDefaultState = false;
            }
        }

        /// <summary>
        /// Normalizes point values to same dimension bounding box dimensions (Return_loss) [-1,1] 
        /// </summary>
        internal void Normalize( double outerCircleDiamater )
        {
            // The flag makes Normalize idempotent. Example: with diameter 4, X=2 becomes 0.5 once;
            // a second call leaves it at 0.5 instead of 0.125. A zero diameter yields infinity or
            // NaN, since nothing here checks it.
            if ( m_bNormalized == false )
            {
                // Only the fields are scaled; the dependency properties are not resynced here, so
                // RealValue and ImgValue keep the unscaled values until uklcu runs.
                this.m_X /= outerCircleDiamater;
                this.m_Y /= outerCircleDiamater;
                m_bNormalized = true;
            }
        }

        /// <summary>
        /// Get a Pointsmith with values normalized to Pointsmith bounding box dimensions (Return_loss) [-1..1]
        /// </summary>
        /// <returns>Normalized Point</returns>
        internal PointSmith GetNormalized( double outerCircleDiamater )
        {
            // The normalized result is a copy, so this point keeps its own scale and flag.
            var norm = new PointSmith( this );
            norm.Normalize( outerCircleDiamater );
            return norm;
        }

        /// <summary>
        /// De-Normalizes point values to same scale as Pointsmith values
        /// </summary>
        /// <param name="outerCircleDiamater"></param>
        internal void Denormalize( double outerCircleDiamater )
        {
            // This is the inverse of Normalize with the same diameter. Example: 0.5 times 4 gives
            // 2. It has no effect on a point that is not normalized.
            if ( this.m_bNormalized == true )
            {
                this.m_X *= outerCircleDiamater;
                this.m_Y *= outerCircleDiamater;
                m_bNormalized = false;
            }
        }

        #endregion methods

        #region Properties

        #region RealValue property

        /// <summary>
        /// Dependency property.
        /// Real compoent.
        /// </summary>
        public static readonly DependencyProperty RealValueProperty = DependencyProperty.Register( ryehn.relyo(5977), typeof( double ), typeof( PointSmith ), new PropertyMetadata( (double)0 , RealValuePropertyOnPropertyChangedCallback));

        /// <summary>
        /// RealValue.
        /// </summary>
        internal static void RealValuePropertyOnPropertyChangedCallback( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
			PointSmith c = (PointSmith) obj;
            double dNewValue = (double) e.NewValue;
			// This early return stops the loop in which uklcu sets the property, that reruns the
			// callback, and the callback writes the field back.
			if ( c.m_X == dNewValue ) return;
            c.m_X = dNewValue;
            c.m_bDefaultState = false;

			// Recursion-safe ChartModified event notification
			c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets  RealValue components. This is a dependency property.
        /// </summary>
		[Description( "Gets or sets  RealValue components. This is a dependency property." )]
        [DefaultValue( typeof( double ), "0" )]
        public double RealValue
        {
            get { return (double)GetValue( RealValueProperty ); }
            set { SetValue( RealValueProperty, value ); }
        }

        #endregion RealValue property

        #region ImgValue property

        /// <summary>
        /// Dependency property.
        /// Imaginary compoent.
        /// </summary>
        public static readonly DependencyProperty ImgValueProperty = DependencyProperty.Register( ryehn.relyo(5935), typeof( double ), typeof( PointSmith ), new PropertyMetadata( (double)0 , ImgValuePropertyOnPropertyChangedCallback));

        /// <summary>
        /// ImgValue.
        /// </summary>
        internal static void ImgValuePropertyOnPropertyChangedCallback( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
			PointSmith c = (PointSmith) obj;
            double dNewValue = (double) e.NewValue;
			// This check stops the same loop between uklcu and this callback for the imaginary
			// part.
			if ( c.m_Y == dNewValue ) return;
            c.m_Y = dNewValue;
            c.m_bDefaultState = false;

			// Recursion-safe ChartModified event notification
			c.ckvgs(0);
        }

        /// <summary>
        /// Gets or sets imaginary compoent. This is a dependency property.
        /// </summary>
        [Description( "Gets or sets imaginary compoent. This is a dependency property." )]
        [DefaultValue( typeof( double ), "0" )]
        public double ImgValue
        {
            get { return (double)GetValue( ImgValueProperty ); }
            set { SetValue( ImgValueProperty, value ); }
        }

        #endregion ImgValue property

        #endregion Properties

        #region CoordinatesChanged

        /// <summary>
        /// This keeps the dependency properties in step with the fields. SetCurrentValue keeps any
        /// existing binding on the property.
        /// </summary>
        internal override void uklcu()
        {
            SetCurrentValue( PointSmith.RealValueProperty, m_X );
            SetCurrentValue( PointSmith.ImgValueProperty, m_Y );
        }

        #endregion CoordinatesChanged

        #region freezable

        /// <summary>
        /// Creates a modifiable clone of this System.Windows.Freezable object, making deep copies of this object's values.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's System.Windows.Freezable.IsFrozen property will be false even if the source's System.Windows.Freezable.IsFrozen property was true.</returns>
        protected override Freezable CreateInstanceCore()//no need to have this function hidden from public
        {
            // The clone starts from the parameterless constructor, so it begins in the default
            // state with no owner.
            return new PointSmith();
        }

        #endregion freezable
    }
}
