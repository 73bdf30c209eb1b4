using System.ComponentModel;

namespace Zalbezo.Common.WPF.Controls.Graphic.EEGBitmapChart
{
    /// <summary>
    /// plot is like a sliding window
    /// when a new data comes, all previous data slices will be shifted left by one slice
    /// and a new data slice will be inserted at right end
    /// </summary>
    public interface IEEGBitmapViewModel
    {
        /// <summary>
        /// Both members can be set through the interface, so callers can change them as well as
        /// read them.
        /// </summary>
        bool DisplayAdorner { get; set; }
        int SelectedScale { get; set; }

        /// <summary>
        /// Matches the INotifyPropertyChanged event signature, so listeners can subscribe through
        /// this interface alone.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initiate a bitmap ploting canvas
        /// </summary>
        /// <param name="channames">channel designation labels</param>
        /// <param name="mode">
        /// Overwrite : Each time new Chuck arrive, older data will be discarded
        /// Redraw : Each time new Chuck arrive, whole window will be redrew with new samples
        /// Slide : Each time new chuck arrive, older windows will slide left by chunk lengths
        ///         until reaches the end and then reset to beginning
        /// </param>
        /// <param name="plotlengths">Length of plot in time domain (s)</param>
        void InitiatePlotCollection(string[] channames, DataFeedMode mode, int plotlengths);
        /// <summary>
        /// Plot chunk of data at specified timestamp
        /// </summary>
        /// <param name="timeStamp">Timestamp at which chuck of data acquired. Unit Seconds</param>
        /// <param name="samples"></param>
        void FeedChunk(int timeStamp, double[,] samples);

        /// <summary>
        /// Reset all parameters and clear the chart in preparation for a new recording session.
        /// </summary>
        void Reset();
    }
}
