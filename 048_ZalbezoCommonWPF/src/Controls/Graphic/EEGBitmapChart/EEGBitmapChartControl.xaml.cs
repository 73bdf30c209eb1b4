using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Zalbezo.Common.ViewModels.Base;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.WPF.Controls.Graphic.EEGBitmapChart
{
    /// <summary>
    /// Interaction logic for EEGBitmapChartControl
    /// </summary>
    public partial class EEGBitmapChartControl : UserControl
    {
        #region Construct/Destruct

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EEGBitmapChartControl"/> class.
        /// </summary>
        public EEGBitmapChartControl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #endregion Construct/Destruct
    }

    /// <summary>
    /// EEGBitmap chart data point.
    /// </summary>
    public class EEGBitmapChartDataPoint
    {
        #region Construct/Destruct

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EEGBitmapChartDataPoint"/> class.
        /// </summary>
        /// <param name="i">The i.</param>
        /// <param name="val">The value.</param>
        public EEGBitmapChartDataPoint(int i, double val)
        {
            XVal = i;
            YVal = val;
        }

        #endregion Constructors

        #endregion Construct/Destruct

        #region Public Properties

        public int XVal         { get; set; }
        public double YVal      { get; set; }

        #endregion Public Properties
    }
    /// <summary>
    /// EEG bitmap chart view model.
    /// </summary>
    public class EEGBitmapChartViewModel : BaseViewModel, IEEGBitmapViewModel
    {
        #region Fields

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="DisplayAdorner"/>
        /// </summary>
        private bool _DisplayAdorner;

        private int _SelectedScale;
        /// <summary>
        /// The Field that holds the value for the property <see cref="SeriesCollection"/>
        /// </summary>
        private ChartSeriesCollection _SeriesCollection;

        /// <summary>
        /// Channel names.
        /// </summary>
        private ObservableCollection<string> _ChannelNames;

        /// <summary>
        /// The Field that holds the value for the property <see cref="ChartMinimum"/>
        /// </summary>
        private double _ChartMinimum;
        /// <summary>
        /// The Field that holds the value for the property <see cref="ChartMaximum"/>
        /// </summary>
        private double _ChartMaximum;
        /// <summary>
        /// The Field that holds the value for the property <see cref="FrameHeight"/>
        /// </summary>
        private double _FrameHeight;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Specifies whether display adorner.
        /// </summary>
        /// <value> <c>true</c> if [display adorner]; otherwise, <c>false</c>. </value>
        public bool DisplayAdorner
        {
            get { return _DisplayAdorner; }
            set
            {
                if (_DisplayAdorner == value) return;

                _DisplayAdorner = value;
                OnPropertyChanged("DisplayAdorner");
            }
        }
        /// <summary>
        /// The Field that holds the value for the property <see cref="SelectedScale"/>.
        /// </summary>
        public int SelectedScale
        {
            get { return _SelectedScale; }
            set
            {
                if (_SelectedScale == value) return;

                _SelectedScale = value;
                OnPropertyChanged("SelectedScale");
            }
        }
        /// <summary>
        /// The Field that holds the value for the property <see cref="SeriesCollection"/>
        /// </summary>
        public ChartSeriesCollection SeriesCollection
        {
            get { return _SeriesCollection; }
            set
            {
                if (Equals(_SeriesCollection, value)) return;

                _SeriesCollection = value;
                OnPropertyChanged("SeriesCollection");
            }
        }
        /// <summary>
        /// Channel Names
        /// </summary>
        /// <value> The channel names. </value>
        public ObservableCollection<string> ChannelNames
        {
            get { return _ChannelNames; }
            set
            {
                if (Equals(ChannelNames, value)) return;

                _ChannelNames = value;
                OnPropertyChanged("ChannelNames");
            }
        }
        /// <summary>
        /// Chart Minimum
        /// </summary>
        /// <value> The chart minimum. </value>
        public double ChartMinimum
        {
            get { return _ChartMinimum; }
            set
            {
                if (_ChartMinimum == value) return;

                _ChartMinimum = value;
                OnPropertyChanged("ChartMinimum");
            }
        }
        /// <summary>
        /// Chart Maximum
        /// </summary>
        /// <value>
        /// The chart maximum.
        /// </value>
        public double ChartMaximum
        {
            get { return _ChartMaximum; }
            set
            {
                if (_ChartMaximum == value) return;

                _ChartMaximum = value;
                OnPropertyChanged("ChartMaximum");
            }
        }

        /// <summary>
        /// Height of each frame of channel.
        /// </summary>
        /// <value>
        /// The height of the frame.
        /// </value>
        public double FrameHeight
        {
            get { return _FrameHeight; }
            set
            {
                if (_FrameHeight == value) return;

                _FrameHeight = value;
                OnPropertyChanged("FrameHeight");
            }
        }

        #endregion Public Properties

        #region Construct/Destruct

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EEGBitmapChartViewModel"/> class.
        /// </summary>
        public EEGBitmapChartViewModel()
        {
            SeriesCollection = new ChartSeriesCollection();

            ChartMinimum    = 0;
            ChartMaximum    = 100;

            SelectedScale   = 100;

            DisplayAdorner  = true;
        }

        #endregion Constructors

        #endregion Construct/Destruct

        #region Public Methods

        /// <summary>
        /// Initializes the plot collection.
        /// </summary>
        /// <param name="channelNames">Names of the channels.</param>
        /// <param name="mode">The bitmap chart mode.</param>
        /// <param name="plotLength">Length of the plot.</param>
        public void InitiatePlotCollection(string[] channelNames, DataFeedMode mode, int plotLength)
        {
            ChannelNames            = new ObservableCollection<string>(channelNames);
            OnPropertyChanged("ChannelNames");

            // This runs on the UI thread. If the dispatcher does not start the delegate within 500
            // ms, Invoke returns without running it, and the series are not rebuilt.
            Application.Current.Dispatcher.Invoke(() =>
            {
                SeriesCollection.Clear();

                int channelsCount   = channelNames.Length;
                // Each channel gets an equal band of the Y range. With the default 0..100 and 4
                // channels, FrameHeight is 25. With no channels, the double division gives
                // infinity rather than throwing.
                FrameHeight         = ( ChartMaximum - ChartMinimum ) / channelsCount;

                for( int j = 0; j < channelsCount; j++ )
                {
                    // The channel index is reversed so the first name in the list gets the highest
                    // band. With 4 channels, j = 0 becomes index 3, so its origin is 3*25 + 12.5 =
                    // 87.5, at the top of the axis, matching the top-down name listing.
                    var aviewmodel = new EEGBitmapSeries( channelsCount - j - 1, plotLength, FrameHeight, mode );
                    SeriesCollection.Add(aviewmodel);

                    // Only Slide mode moves the visible X window and trims old points, so only
                    // Slide series listen for axis range changes. The handler is attached after
                    // the series is added to the collection.
                    if(mode == DataFeedMode.Slide)
                        aviewmodel.SetActualRangeChangedHandler();
                }

                // Overwrite and Redraw write to fixed indices 0..plotLength-1, so those points
                // must already exist. A zero-filled chunk creates them, and each one sits on its
                // channel's baseline.
                if( mode != DataFeedMode.Append )
                {
                    double[,] emptyChunk = new double[channelsCount, plotLength];
                    FeedChunk( 0, emptyChunk );
                }
            }, System.Windows.Threading.DispatcherPriority.Normal,System.Threading.CancellationToken.None, TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// Plots the array.
        /// </summary>
        /// <param name="timeStamp">time stamp.</param>
        /// <param name="data">The data.</param>
        public void FeedChunk( int timeStamp, double[,] data )
        {
            // This returns at once. Each series marshals its own work to the UI thread inside its
            // FeedChunk.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                int numberOfChannels    = data.GetLength(0);

                // Row j of data feeds SeriesCollection[j], so data must have no more rows than
                // there are series. Row 0 lands on the series created first, which holds the
                // highest channel index.
                for( int j = 0; j < numberOfChannels; j++ )
                {
                    var series = SeriesCollection[j] as EEGBitmapSeries;
                    // Samples are divided by SelectedScale before they are offset. A larger scale
                    // flattens the trace. The default of 100 turns a sample of 250 into 2.5 Y
                    // units.
                    series.FeedChunk( data.GetRow( j ), SelectedScale );
                }
            } );
        }

        /// <summary>
        /// Draws empty chart.
        /// </summary>
        public void Reset()
        {
            SeriesCollection.Clear();
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Eeg chart series.
    /// </summary>
    public class EEGBitmapSeries : FastLineBitmapSeries
    {
        #region Fields

        /// <summary>
        /// Action to draw single data point
        /// </summary>
        private Action<double> _feedData;

        /// <summary>
        /// The FIELD that holds the value for the property <see cref="Mode"/>
        /// </summary>
        private DataFeedMode _mode;

        private readonly double _origin;
        private readonly int _plotLength;

        /// <summary>
        /// Number of samples already drawn.
        /// </summary>
        private int _numberOfSamples;

        private int _slidingIndex;

        #endregion Fields

        #region Public Properties

        /// <summary>
        /// Gets / Sets Chart Plotting mode.
        /// </summary>
        /// <value> The mode. </value>
        public DataFeedMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                if( _mode == DataFeedMode.Append )
                    _feedData = AppendData;

                if( _mode == DataFeedMode.Slide )
                    _feedData = SlideData;

                if( _mode == DataFeedMode.Overwrite )
                    _feedData = OverwriteData;

                if( _mode == DataFeedMode.Redraw )
                    _feedData = RedrawData;
            }
        }

        /// <summary>
        /// Gets the index of the channel.
        /// </summary>
        /// <value> The index of the channel. </value>
        public int ChannelIndex { get; set; }

        #endregion Public Properties

        #region Construct/Destruct

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EEGBitmapSeries"/> class.
        /// </summary>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <param name="plotLength">Length of the plot.</param>
        /// <param name="frameHeight">The height of the chart.</param>
        /// <param name="mode">The Bitmap chart scrolling mode. </param>
        public EEGBitmapSeries(int channelIndex, int plotLength, double frameHeight, DataFeedMode mode)
        {
            ChannelIndex    = channelIndex;
            _plotLength     = plotLength;
            Mode            = mode;

            // This is the centre of this channel's band. For example, index 1 with a frame height
            // of 25 gives 1*25 + 12.5 = 37.5.
            _origin         = channelIndex * frameHeight + frameHeight / 2;

            ItemsSource     = new List<EEGBitmapChartDataPoint>();
            XBindingPath    = "XVal";
            YBindingPath    = "YVal";

            StrokeThickness = 1;

            // Data points are not observed for property changes. All updates go through
            // SetIndividualPoint and an explicit UpdateArea.
            ListenPropertyChange = false;
        }

        #endregion Constructors

        #endregion Construct/Destruct

        #region Public Methods

        /// <summary>
        /// Set up event to handle chart limit change.
        /// </summary>
        public void SetActualRangeChangedHandler()
        {
            Area.PrimaryAxis.ActualRangeChanged += PrimaryAxis_ActualRangeChanged;
        }

        /// <summary>
        /// Plot a chunk of data on the chart.
        /// </summary>
        /// <param name="data"> The data. </param>
        /// <param name="scale">
        /// The scale the data is divided by.
        /// </param>
        public void FeedChunk( double[] data, double scale )
        {
            Dispatcher?.Invoke(() =>
            {
                // This is re-read from the live item count on every chunk. Slide then writes after
                // whatever is currently present, including after trimming replaced ItemsSource.
                _slidingIndex       = GetItemsCount();
                int numberOfSamples = data.Length;

                for( int sampleIndex = 0; sampleIndex < numberOfSamples; sampleIndex++ )
                {
                    double val      = _MapDataPoinToYAxis( data[sampleIndex] / scale );
                    _feedData(val);
                }
                // The view model feeds series in collection order, and the series with
                // ChannelIndex 0 is the last one created. Calling Update only here gives one area
                // redraw per chunk, after every channel has its new samples.
                if(ChannelIndex == 0)
                    Update();
            }, System.Windows.Threading.DispatcherPriority.Normal, System.Threading.CancellationToken.None, TimeSpan.FromMilliseconds(500));
        }

        /// <summary>
        /// Handler to trim data as plot range changed, only valid when mode == Slide.
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The <see cref="ActualRangeChangedEventArgs"/> instance containing the event data. </param>
        private void PrimaryAxis_ActualRangeChanged( object sender, ActualRangeChangedEventArgs e )
        {
            // Once X passes plotLength, the visible window is pinned to the last plotLength X
            // units. Older points stay in the series but scroll out of view.
            if( (double)e.ActualMaximum > _plotLength )
            {
                e.VisibleMaximum    = e.ActualMaximum;
                e.VisibleMinimum    = (double)e.ActualMaximum - _plotLength;

                var numOfItems      = GetItemsCount();

                // Rebuilding ItemsSource is costly, so trimming waits until the stored points
                // exceed twice the window. With plotLength 500, that first happens at 1001 items.
                if(numOfItems > _plotLength * 2)
                {
                    var list        = ( Segments[0].Item as List<object> ).Cast<EEGBitmapChartDataPoint>().ToList();
                    ItemsSource     = list.Where((x, index) => index > numOfItems - _plotLength).ToList();
                    CreateSegments();
                }
            }
        }

        /// <summary>
        /// Returns number of items in a series.
        /// </summary>
        /// <returns> Number of items. </returns>
        public int GetItemsCount()
        {
            // Before the first layout there are no segments, so an empty series reports 0. Slide
            // then starts writing at index 0.
            if(Segments == null || Segments.Count == 0)
                return 0;

            return ( Segments[0].Item as List<object> ).Count;
        }

        /// <summary>
        /// Sets Individual point data.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        public void SetIndividualPointData( int index, object value )
        {
            SetIndividualPoint( index, value, true );
        }

        /// <summary>
        /// Sets the Y value of all the data.
        /// </summary>
        /// <param name="val">The y-value.</param>
        public void ResetDataPointValues( double val )
        {
            // The point count comes from the current segments. On an empty series this produces an
            // empty list.
            int numOfData                   = GetItemsCount();

            List<EEGBitmapChartDataPoint> lt = new List<EEGBitmapChartDataPoint>();
            for( int i = 0; i < numOfData; i++ )
            {
                lt.Add( new EEGBitmapChartDataPoint( i, val ) );
            }

            // Replacing ItemsSource renumbers X as 0..n-1 and puts every point at the given Y.
            // Redraw uses this to clear a finished sweep back to the baseline.
            ItemsSource                     = lt;
        }
       

        /// <summary>
        /// To force update of series add or reset data range
        /// </summary>
        public void Update()
        {
            UpdateArea();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Maps the data poin to y axis.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns> </returns>
        private double _MapDataPoinToYAxis( double val )
        {
            // Values are not clamped. A scaled sample larger than half the frame height draws into
            // the neighbouring channel's band.
            return _origin + val;
        }

        /// <summary>
        /// Appends the data.
        /// </summary>
        /// <param name="val">The val.</param>
        private void AppendData( double val )
        {
            // In Append mode the index and X both grow without bound, so the series keeps every
            // sample.
            SetIndividualPointData( _numberOfSamples, new EEGBitmapChartDataPoint( _numberOfSamples, val ) );
            _numberOfSamples++;
        }

        /// <summary>
        /// Slides the data.
        /// </summary>
        /// <param name="val">The value.</param>
        private void SlideData( double val )
        {
            // X keeps counting up across chunks while the index follows the item count. The rising
            // X is what pushes the axis maximum past plotLength and triggers the sliding window.
            SetIndividualPointData( _slidingIndex, new EEGBitmapChartDataPoint( _numberOfSamples, val ) );
            _slidingIndex++;
            _numberOfSamples++;
        }

        /// <summary>
        /// Overwrites the data.
        /// </summary>
        /// <param name="val">The val.</param>
        private void OverwriteData( double val )
        {
            // The index wraps around the plot. With plotLength 500, sample 503 replaces point 3 at
            // X 3, leaving older data to the right of the write position.
            int index = _numberOfSamples % _plotLength;
            SetIndividualPointData( index, new EEGBitmapChartDataPoint( index, val ) );
            _numberOfSamples++;
        }

        /// <summary>
        /// Redraws the data.
        /// </summary>
        /// <param name="val">The val.</param>
        private void RedrawData( double val )
        {
            // At the start of every sweep (sample 0, 500, 1000 for plotLength 500), all points
            // reset to the baseline before the new sweep is drawn.
            if( _numberOfSamples % _plotLength == 0 )
            {
                var origin = _MapDataPoinToYAxis( 0 );
                ResetDataPointValues( origin );
            }

            int index = _numberOfSamples % _plotLength;
            SetIndividualPointData( index, new EEGBitmapChartDataPoint( index, val ) );
            _numberOfSamples++;
        }

        #endregion Private Methods
    }
}
