/*
 * Holds one electrode circle for the impedance map. Label, position and size are fixed at
 * construction, while IsHidden, Value and Color raise a change notification on every set, even
 * when the value is unchanged.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace RalvidorInterface.Models
{
    public class ChannelDataModel : INotifyPropertyChanged
    {
        public ChannelDataModel(string label, double x, double y, double circleWidth, double circleHeight, Brush color)
        {
            Label = label;
            X = x;
            Y = y;           
            CircleWidth = circleWidth;
            CircleHeight = circleHeight;
            Color = color;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _isHidden;
        public bool IsHidden 
        { 
            get => _isHidden;  
            set
            {
                _isHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }

        private double _value;
        public double Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        private Brush _color;
        public Brush Color 
        { 
            get => _color;
            set
            {
                _color = value;
                OnPropertyChanged("Color");
            }
        }
        /// <summary>
        /// These are read-only and raise no notifications; a circle never moves after it is
        /// created.
        /// </summary>
        public double X { get; }
        public double Y { get; }
        public double CircleWidth { get; }
        public double CircleHeight { get; }
        public string Label { get; }
    }
}
