using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Controls.Graphic.ArrayViewColor
{
    /// <summary>
    /// This user control is essentially a grid used to represent an array of data.
    /// 
    /// </summary>
    public partial class ArrayControl : UserControl
    {
        #region Construct/Destruct
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayControl"/> class.
        /// </summary>
        public ArrayControl()
        {
            InitializeComponent();
        }
        #endregion Constructors
        #endregion Construct/Destruct
    }

    /// <summary>
    /// This view model represents an array of elements. This array is represented on
    /// screen as a grid.
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class ArrayViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="Data" />
        /// </summary>
        private ObservableCollection<DoubleWrapper> _Data;

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="RowLength" />
        /// </summary>
        private int _RowLength;

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="ColumnLength" />
        /// </summary>
        private int _ColumnLength;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// A row/column array of DoubleWrapper objects which in this control
        /// represent the values/colors of the grid elements.
        /// </summary>
        public ObservableCollection<DoubleWrapper> Data
        {
            get { return _Data; }
            set
            {
                if( _Data == value ) return;

                _Data = value;
                NotifyPropertyChanged( "Data" );
            }
        }

        /// <summary>
        /// The number of rows in the array
        /// </summary>
        public int RowLength
        {
            get { return _RowLength; }
            set
            {
                if( _RowLength == value ) return;

                _RowLength = value;
                NotifyPropertyChanged( "RowLength" );
            }
        }

        /// <summary>
        /// The number of columns in the array
        /// </summary>
        public int ColumnLength
        {
            get { return _ColumnLength; }
            set
            {
                if( _ColumnLength == value ) return;

                _ColumnLength = value;
                NotifyPropertyChanged( "ColumnLength" );
            }
        }

        #endregion Public Properties

        #region Construct/Destruct
        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayViewModel" /> class.
        /// 
        /// A default constructor is required to create the control.
        /// </summary>
        public ArrayViewModel() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayViewModel" /> class.
        /// 
        /// The number of rows and columns are taken from the dimensions of the parameter
        /// array.
        /// </summary>
        /// <param name="colors">A colour array to initialize the arra control with.</param>
        public ArrayViewModel( double[,] colors )
        {
            // Dimension 0 is rows and dimension 1 is columns. UniformGrid fills row by row, so
            // cell [i, j] is item i*ColumnLength + j. In a 3x4 array, [1,2] is item 6.
            ColumnLength    = colors.GetLength( 1 );
            RowLength       = colors.GetLength( 0 );

            InitData( colors );
        }
        #endregion Constructors
        #endregion Construct/Destruct

        #region Public Methods

        /// <summary>
        /// This method expects the sizes of the parameter array to match that of those
        /// already in the control.
        /// </summary>
        /// <param name="colors">An array of values with the same dimensions as the array 
        /// already in the control.</param>
        public void SetData( double[,] colors )
        {
            // The dimensions are updated first, so the size check below compares against the new
            // shape.
            ColumnLength    = colors.GetLength( 1 );
            RowLength       = colors.GetLength( 0 );

            // A missing collection or a change in element count rebuilds everything. A same-size
            // update writes in place, so bound cells refresh through DoubleWrapper notifications
            // without replacing the collection.
            if( Data == null || Data.Count != ColumnLength * RowLength )
            {
                InitData( colors );
                return;
            }

            // A reshape that keeps the element count (for example 2x6 to 3x4) is not rebuilt. The
            // values are rewritten in the new row-major order.
            for( int i = 0; i < RowLength; i++ )
            {
                for( int j = 0; j < ColumnLength; j++ )
                {
                    Data.ElementAt<DoubleWrapper>( ( i * ColumnLength ) + j ).val = colors[i, j];
                }
            }
        }

        /// <summary>
        /// Inits the data.
        /// </summary>
        /// <param name="colors">The colors.</param>
        public void InitData( double[,] colors )
        {
            // The collection is filled before it is assigned, so the view receives one Data change
            // instead of one add notification per cell.
            ObservableCollection<DoubleWrapper> DataBuffer  = new ObservableCollection<DoubleWrapper>();

            for( int i = 0; i < colors.GetLength( 0 ); i++ )
            {
                for( int j = 0; j < colors.GetLength( 1 ); j++ )
                {
                    DataBuffer.Add( new DoubleWrapper( colors[i, j] ) );
                }
            }

            Data = DataBuffer;
        }

        #endregion Public Methods

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The is the standard prroperty change event handler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event for the given property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void NotifyPropertyChanged( String propertyName )
        {
            if(PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName ) );
            }
        }

        #endregion
    }

    /// <summary>
    /// This class represents a double in a way that is bindable in WPF.
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class DoubleWrapper : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="val"/>
        /// </summary>
        private double _val;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Wraps a double so that it is bindable in WPF
        /// </summary>
        public double val
        {
            get { return _val; }
            set
            {
                // Exact equality suppresses the notification. Writing the same value again does
                // not refresh the cell.
                if(value == _val) return;

                _val = value;
                NotifyPropertyChanged("val");
            }
        }

        #endregion Public Properties

        #region Construct/Destruct
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleWrapper"/> class.
        /// </summary>
        /// <param name="input">The input.</param>
        public DoubleWrapper( double input )
        {
            val = input;
        }
        #endregion Constructors
        #endregion Construct/Destruct
        #region INotifyPropertyChanged Members

        /// <summary>
        /// The is the standard prroperty change event handler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event for the given property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void NotifyPropertyChanged( String propertyName )
        {
            if( PropertyChanged != null )
            {
                PropertyChanged.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

        #endregion
    }
}
