using Zalbezo.Common.DataTypes.Graphics;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.WPF.Controls.VideoPlayer
{
    public class VideoPlayerViewModel : BaseViewModel
    {
        private ZalbezoColor _inwardsColor;
        private double _darkness;
        private double _inwardsOpacity;
        private ZalbezoColor _outwardsColor;
        private double _outwardsOpacity;
        private double _inwardsObfuscationValue;
        private double _outwardsObfuscationValue;

        public ZalbezoColor InwardsColor
        {
            get { return _inwardsColor; }
            set
            {
                // Static object.Equals handles null on either side and otherwise defers to
                // ZalbezoColor's own Equals, which decides whether a new colour counts as a
                // change.
                if (Equals(_inwardsColor, value))
                {
                    return;
                }

                _inwardsColor = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// VideoPlayerControl.SetBrightness writes this as 1 minus brightness, with no range check
        /// here.
        /// </summary>
        public double Darkness
        {
            get { return _darkness; }
            set
            {
                // Doubles are compared exactly, so any difference, even from rounding, raises a
                // notification; NaN never equals itself, so assigning NaN notifies every time.
                if (_darkness == value)
                {
                    return;
                }

                _darkness = value;
                OnPropertyChanged();
            }
        }
        public double InwardsOpacity
        {
            get { return _inwardsOpacity; }
            set
            {
                if (_inwardsOpacity == value)
                {
                    return;
                }

                _inwardsOpacity = value;
                OnPropertyChanged();
            }
        }
        public ZalbezoColor OutwardsColor
        {
            get { return _outwardsColor; }
            set
            {
                if (Equals(_outwardsColor, value))
                {
                    return;
                }

                _outwardsColor = value;
                OnPropertyChanged();
            }
        }
        public double OutwardsOpacity
        {
            get { return _outwardsOpacity; }
            set
            {
                if (_outwardsOpacity == value)
                {
                    return;
                }

                _outwardsOpacity = value;
                OnPropertyChanged();
            }
        }
        public double InwardsObfuscationValue
        {
            get { return _inwardsObfuscationValue; }
            set
            {
                if (_inwardsObfuscationValue == value)
                {
                    return;
                }

                _inwardsObfuscationValue = value;
                OnPropertyChanged();
            }
        }
        public double OutwardsObfuscationValue
        {
            get { return _outwardsObfuscationValue; }
            set
            {
                if (_outwardsObfuscationValue == value)
                {
                    return;
                }

                _outwardsObfuscationValue = value;
                OnPropertyChanged();
            }
        }
    }
}
