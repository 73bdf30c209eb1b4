/*
 * Holds one frequency band, a lower and an upper bound, for a view to bind to, along with its
 * labels, display format and step size. Each bound's setter clamps only against its own limit: the
 * upper bound is capped at MaxSingleBandFMax and the lower bound is raised to MinSingleBandFMin.
 * Nothing keeps the lower bound below the upper one. Every constructor chains into the
 * eight-argument one, which assigns the limits before the starting values. The band can then be
 * set from a label looked up in BandDefinitions, from two numbers, or from a ProtocolBand.
 */
using System.Linq;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.ViewModels.Base;

namespace Nordenix.Feedback.ViewModels
{
    public class BandSelectionViewModel : BaseViewModel
    {
        public BandDefinitions BandDefinitions { get; }
        public string FMinLabel { get; }
        public string FMaxLabel { get; }

        public double MaxSingleBandFMax { get; }

        public double MinSingleBandFMin { get; }

        public string FormatString { get; }

        public double Increment { get; }

        private double _singleBandFMax;
        public double SingleBandFMax
        {
            get => _singleBandFMax;
            set
            {
                // Only the cap is enforced here; for example, with the default cap of 48, setting
                // 60 stores 48.
                if (value > MaxSingleBandFMax)
                    value = MaxSingleBandFMax;
                _singleBandFMax = value;
                OnPropertyChanged(nameof(SingleBandFMax));
                // Both bounds are announced so that anything bound to either one re-reads it after
                // any change.
                OnPropertyChanged(nameof(SingleBandFMin));
            }
        }

        private double _singleBandFMin;

        public double SingleBandFMin
        {
            get => _singleBandFMin;
            set
            {
                // For example, with the default floor of 1, setting 0.5 stores 1.
                if (value < MinSingleBandFMin)
                    value = MinSingleBandFMin;
                _singleBandFMin = value;
                OnPropertyChanged(nameof(SingleBandFMin));
                OnPropertyChanged(nameof(SingleBandFMax));
            }
        }

        public BandSelectionViewModel(string fMinLabel, string fMaxLabel)
            : this(fMinLabel, fMaxLabel, 15, 12, 48, 1, "F0", 1)
        {
        }


        public BandSelectionViewModel(string fMinLabel, string fMaxLabel, double singleBandFMaxDefault, double singleBandFMinDefault)
            : this(fMinLabel, fMaxLabel, singleBandFMaxDefault, singleBandFMinDefault, 48, 1, "F0", 1)
        {
        }


        public BandSelectionViewModel(string fMinLabel, string fMaxLabel, double singleBandFMaxDefault, double singleBandFMinDefault, double maxSingleBandFMax, double minSingleBandFMin, string formatString, double increment)
        {
            BandDefinitions = BandDefinition.NordenixBandDefinitions();

            // The limits must be assigned before the starting values below because the setters
            // clamp against them; assigned later, MaxSingleBandFMax would still be 0 and the upper
            // bound would be clamped to 0.
            MaxSingleBandFMax = maxSingleBandFMax;
            MinSingleBandFMin = minSingleBandFMin;

            SingleBandFMax = singleBandFMaxDefault;
            SingleBandFMin = singleBandFMinDefault;


            FormatString = formatString;
            Increment = increment;
            FMinLabel = fMinLabel;
            FMaxLabel = fMaxLabel;
        }
        public BandSelectionViewModel() :
            this("FMin", "FMax", 15, 12, 48, 1, "F0", 1)
        {
        }

        public void SetFrequencyBandFromLabel(string label)
        {
            // "SMR" is matched before the table lookup and always gives 12 to 15, whatever
            // BandDefinitions holds; label must not be null, and the match is case-sensitive.
            if (label.Equals("SMR"))
            {
                SetBandFrequencies(12, 15);
                return;
            }

            var def = BandDefinitions.Bands.FirstOrDefault(
                b => b.Label.Equals(label));

            // An unknown label leaves the current band unchanged.
            if (def == null)
                return;

            SetBandFrequencies(def.FMinHz, def.FMaxHz);
        }

        public void SetBandFrequencies(double fMin, double fMax)
        {
            // The lower bound is set first, and each bound is clamped on its own.
            SingleBandFMin = fMin;
            SingleBandFMax = fMax;
        }

        public void SetBandFrequencies(ProtocolBand protocolBand)
        {
            SingleBandFMin = protocolBand.FMin;
            SingleBandFMax = protocolBand.FMax;
        }

    }
}
