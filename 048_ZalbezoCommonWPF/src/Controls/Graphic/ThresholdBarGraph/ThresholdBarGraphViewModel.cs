/*
 * Holds the state of a threshold bar graph for binding: a value, increase and decrease thresholds,
 * a min–max range with its midpoint, a unit label and which bars are shown. Every setter returns
 * early when the new value equals the stored one, so repeated assignments raise no change
 * notification. Derived properties have no setters. Instead, the setter of each property they
 * depend on also raises their notification, so a bound view re-reads them.
 */
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.WPF.Controls.Graphic.ThresholdBarGraph
{
    public class ThresholdBarGraphViewModel : BaseViewModel
    {
        private ThresholdBarType _ThresholdType;
        public ThresholdBarType ThresholdType
        {
            get => _ThresholdType;
            set
            {
                if (_ThresholdType == value) return;
                _ThresholdType = value;
                // IncreaseBar and DecreaseBar are computed from ThresholdType, so they must be
                // notified here or bound visibility would stay stale.
                OnPropertyChanged(nameof(IncreaseBar));
                OnPropertyChanged(nameof(DecreaseBar));
                OnPropertyChanged(nameof(ThresholdType));
            }
        }
        /// <summary>
        /// Between shows both bars; Increase or Decrease shows only that one.
        /// </summary>
        public bool IncreaseBar => ThresholdType == ThresholdBarType.Between ||
                                   ThresholdType == ThresholdBarType.Increase;

        public bool DecreaseBar => ThresholdType == ThresholdBarType.Between ||
                                   ThresholdType == ThresholdBarType.Decrease;

        private double _Value;
        public double Value
        {
            get => _Value;
            set
            {
                if (_Value == value) return;
                _Value = value;
                OnPropertyChanged();
            }
        }

        private double _IncreaseThreshold;
        public double IncreaseThreshold
        {
            get => _IncreaseThreshold;
            set
            {
                if (_IncreaseThreshold == value) return;
                _IncreaseThreshold = value;
                OnPropertyChanged();
            }
        }

        private double _DecreaseThreshold;
        public double DecreaseThreshold
        {
            get => _DecreaseThreshold;
            set
            {
                if (_DecreaseThreshold == value) return;
                _DecreaseThreshold = value;
                OnPropertyChanged();
            }
        }

        private double _Max;
        public double Max
        {
            get => _Max;
            set
            {
                if (_Max == value) return;
                _Max = value;
                // Average is computed from Max, so its notification is raised alongside; Min does
                // the same.
                OnPropertyChanged(nameof(Average));
                OnPropertyChanged();
            }
        }

        private double _Min;
        public double Min
        {
            get => _Min;
            set
            {
                if (_Min == value) return;
                _Min = value;
                OnPropertyChanged(nameof(Average));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Midpoint of the range, e.g. Min 20 and Max 80 give 50; nothing orders the bounds, so Min
        /// above Max still averages the same way.
        /// </summary>
        public double Average => (Min + Max) / 2;

        private string _Unit;

        public string Unit
        {
            get => _Unit;
            set
            {
                // Ordinal comparison treats "mV" and "MV" as different units and so notifies; two
                // nulls compare equal and return early.
                if (string.Equals(_Unit, value, System.StringComparison.Ordinal)) return;
                _Unit = value;
                OnPropertyChanged();
            }
        }

        public ThresholdBarGraphViewModel()
        {
        }
    }
}
