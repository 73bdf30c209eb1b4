/*
 * Holds one chart marker as a bindable view model. It keeps the marker's span in seconds (Min,
 * Max), its channels, its color and its selection state, plus the sampling rate used to turn times
 * into sample indices. Color can only be written through the Color property. SelectedColor and
 * ViewSelectedColor show that color only in recording mode or when the matching selection flag is
 * set, and otherwise show transparent. GetOriginalColor always returns the stored color unchanged.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.ViewModels.Base;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Nordenix.Arction.Control.Helpers;

namespace Nordenix.Arction.Control.Markers
{
    public class MarkerModel : BaseViewModel
    {
        private string _id;
        private string _color;
        private readonly double _sRate;

        public MarkerModel(double srate)
        {
            // A zero rate would turn every index into 0, so 256 is used instead; Min 2.5 s then
            // gives MinIndex 640.
            if (srate == 0.0)
                srate = 256; //default value
            this._sRate = srate;
            this.BoundaryIndices = new List<KeyValuePair<int, int>>();
            this.Channels = new List<int>();
        }

        public string Id
        {
            // Falls back to Name until an explicit id is set.
            get => this._id ?? this.Name;
            set => this._id = value;
        }

        public string Name { get; set; }

        public List<KeyValuePair<int, int>> BoundaryIndices { get; set; }

        public string SumWithName => $"{this.Name} ({this.Count})";

        public int Count { get; set; }

        public string SumOfRecording { get; set; }

        public string SelectedColor => IsRecordingMode == false && IsSelected == false
            ? Colors.Transparent.ToString()
            : _color;

        public string ViewSelectedColor => IsRecordingMode == false && IsViewSelected == false
            ? Colors.Transparent.ToString()
            : _color;

        public string Tooltip => EnumHelpers.GetDescription(this.MarkerType);

        public string Color
        {
            set => this._color = value;
        }

        public string GetOriginalColor() => this._color;

        public bool IsSelected { get; set; }

        public bool IsViewSelected { get; set; }

        public MarkerType MarkerType { get; set; }

        public bool IsRecordingMode { get; set; }

        public int MinIndex => (int)(this.Min * this._sRate);

        /// <summary>
        /// For Event markers MaxIndex repeats MinIndex and Max is ignored. Other types use the same
        /// truncating cast, so Max 1.999 s at 256 gives 511.
        /// </summary>
        public int MaxIndex => this.MarkerType != MarkerType.Event
            ? (int)(this.Max * this._sRate)
            : this.MinIndex;

        public double Min { get; set; }

        public double Max { get; set; }

        public List<int> Channels { get; set; }
    }
}
