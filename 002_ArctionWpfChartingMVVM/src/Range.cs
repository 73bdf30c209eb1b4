#nullable enable

using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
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
    /// Generic Range.
    /// </summary>
    [Serializable]
    [TypeConverter( typeof( GeneralTypeConverter ) )]
    [Description( "Generic Range." )]
    public class Range<T> : ChartNode
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Range()
            : base( null )
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public Range( IChartNode owner , T min , T max )
            : base( owner )
        {
            // With an owner, the properties are not synced, so GetValue returns the metadata
            // defaults while Min and Max return the fields.
            this.m_min = min;
            this.m_max = max;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public Range( T min , T max )
            : base( null )
        {
            this.m_min = min;
            this.m_max = max;
            // Without an owner, the fields are pushed into the dependency properties. The
            // callbacks see equal values and return, so no notification is raised.
            this.SyncDependencyProperties();
        }

        #region Public methods

        /// <summary>
        /// Sets the bounds of the range.
        /// </summary>
        /// <param name="min">Minimum value</param>
        /// <param name="max">Maximum value</param>
        public void SetValues( T min , T max ) 
        {
            // The fields change here and are then pushed into the dependency properties, so GetValue
            // matches Min and Max afterwards.
            this.m_min = min;
            this.m_max = max;
            this.SyncDependencyProperties();
            yspxn( this , this, 0, "" );
        }

        #endregion

        internal T m_min;
        internal T m_max;

        #region chartunit connected

        internal override bool yspxo( IChartNodeInt owner )
        {
            bool bChanged = base.yspxo( owner );
            // Only bounds that are chart nodes are connected, with this range as their owner.
            // Value types such as int are skipped.
            if ( ( object )m_max is ChartNode )
                bChanged |= ( m_max as ChartNode ).yspxo( this );
            if ( ( object )m_min is ChartNode )
                bChanged |= ( m_min as ChartNode ).yspxo( this );
            return bChanged;
        }

        #endregion chartunit connected

        #region Dispose

        /// <summary>
        /// Dispose master method.
        /// </summary>
        /// <param name="disposing">True - called from Dispose</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                IDisposable idMax = m_max as IDisposable;
                IDisposable idMin = m_min as IDisposable;

                // Min is disposed before Max. If both bounds are the same object, it is disposed
                // twice.
                if ( idMin != null )
                    idMin.Dispose();

                if ( idMax != null )
                    idMax.Dispose();

                // The bounds are cleared so that no disposed object stays reachable through Min or
                // Max.
                m_max = default( T );
                m_min = default( T );
            }

            base.Dispose( disposing );
        }

        #endregion Dispose

        /// <summary>
        /// string representation of object data
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return "";
        }

        #region RangeMinimumXProperty

        /// <summary>
        /// Indentifies the <see cref="Min"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register( ryehn.relyo(5219), typeof( T ), typeof( Range<T> ), new PropertyMetadata( default( T ), RangeMinimumXPropertyChanged ));

        /// <summary>
        /// Handles dependency property changed event.
        /// </summary>
        /// <param name="obj">The <see cref="DependencyObject"/> that the property exists on.</param>
        /// <param name="e">Provides information about the updated property value.</param>
        internal static void RangeMinimumXPropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            Range<T> c = ( Range<T> )obj;
            T value = ( T )e.NewValue;

            // A null m_min skips the equality test, so the new value is always stored. This also
            // keeps Equals from being called on null.
            if ( c.m_min != null && c.m_min.Equals( value ) )
                return;

            // The test is on IChartNode but the cast is to ChartNode. An IChartNode that is not a
            // ChartNode gives null here and throws NullReferenceException.
            if ( ( object )value is IChartNode )
                ( ( object )value as ChartNode ).yspxo( c );

            // The new bound is connected to this range before it is stored, so it is already owned
            // when the notification goes out.
            c.m_min = value;

            c.ckvgs(0);
        }

        /// <summary>
        /// Minimum value.
        /// </summary>
        [Description( "Min value" )]
        [DefaultValue( typeof( object ), "0" )]
        public T Min
        {
            get { return m_min; }
            set { SetValue( MinProperty, value ); }
        }

        #endregion RangeMinimumXProperty

        #region RangeMaximumXProperty

        /// <summary>
        /// Indentifies the <see cref="Max"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register( ryehn.relyo(5231), typeof( T ), typeof( Range<T> ), new PropertyMetadata( default( T ), RangeMaximumXPropertyChanged ));

        /// <summary>
        /// Handles dependency property changed event.
        /// </summary>
        /// <param name="obj">The <see cref="DependencyObject"/> that the property exists on.</param>
        /// <param name="e">Provides information about the updated property value.</param>
        internal static void RangeMaximumXPropertyChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
        {
            Range<T> c = ( Range<T> )obj;
            T value = ( T )e.NewValue;

            // Equal bounds return early. This also ends the loop that SyncDependencyProperties
            // would start.
            if ( c.m_max != null && c.m_max.Equals( value ) )
                return;

            if ( ( object )value is IChartNode )
                ( ( object )value as ChartNode ).yspxo( c );

            c.m_max = value;

            c.ckvgs(0);
        }

        /// <summary>
        /// This pushes the fields into the dependency properties. It is needed after any write to
        /// the fields alone, such as in the constructor.
        /// </summary>
        internal void SyncDependencyProperties()
        {
            this.SetCurrentValue( Range<T>.MinProperty , m_min ); 
            this.SetCurrentValue( Range<T>.MaxProperty , m_max ); 
        }

        /// <summary>
        /// Maximum value.
        /// </summary>
        [Description( "Max value" )]
        [DefaultValue( typeof( object ), "0" )]
        public T Max
        {
            get { return m_max; }
            set { SetValue( MaxProperty, value ); }
        }

        #endregion RangeMaximumXProperty

        #region Freezable

        /// <summary>
        /// Creates a modifiable clone of this System.Windows.Freezable object, making deep copies of this object's values.
        /// </summary>
        /// <returns>A modifiable clone of the current object. The cloned object's System.Windows.Freezable.IsFrozen property will be false even if the source's System.Windows.Freezable.IsFrozen property was true.</returns>
        protected override Freezable CreateInstanceCore()//no need to have this function hidden from public
        {
            // The clone is of this object's own type and starts empty and unowned. Freezable
            // cloning then copies the property values.
            return (Freezable)Activator.CreateInstance(GetType())!;
        }

        #endregion Freezable
    }
}
