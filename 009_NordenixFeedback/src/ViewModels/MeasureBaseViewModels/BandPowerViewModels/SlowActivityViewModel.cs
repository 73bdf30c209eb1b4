/*
 * An abstract editor for a slow-activity measure, made up of a frequency band, a slow-activity
 * method, a training type and selected sites. The constructor creates a band selector with
 * explicit settings, plus an item selector filled from the measure item list. The method property
 * notifies changes to both itself and the derived UseRealValue flag. Load restores the band, the
 * sites and the method before the base load. SetMeasure copies them into the
 * SlowActivityMeasureBase and returns its validation result.
 */
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Models;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.BandPowerViewModels
{
    using Nordenix.Arction.Control.Interfaces;
    using Nordenix.Arction.Control.Models;
    using Nordenix.Feedback.Models.Enums;
    using Zalbezo.Common.DataTypes.Results;

    public abstract class SlowActivityViewModel : MeasureBaseViewModel
    {
        /// <summary>
        /// This is the backing field for SlowActivityMethod. Assigning the field directly skips
        /// both change notifications.
        /// </summary>
        public SlowActivityMethod _slowActivityMethod;
        public override string InfoPath => "SlowActivity.html";
        public bool UseRealValue => SlowActivityMethod == SlowActivityMethod.RealValue;
        public SlowActivityMethod SlowActivityMethod
        {
            get => _slowActivityMethod;
            // Raises a change notification for UseRealValue as well, because that flag is computed
            // from this value.
            set
            {
                _slowActivityMethod = value;
                OnPropertyChanged(nameof(SlowActivityMethod));
                OnPropertyChanged(nameof(UseRealValue));
            }
        }
        public BandSelectionViewModel BandSelectionViewModel { get; }
        public FeedbackItemSelectorControlViewModel FeedbackItemSelectorControlViewModel { get; }
        public bool HideItemSelector { get; }
        /// <summary>
        /// Sets the method to RealValue after the chained constructor has run. The two-argument
        /// constructor leaves the method at the enum's default value.
        /// </summary>
        public SlowActivityViewModel(IMeasureItemList itemList, SlowActivityMeasureBase measureBase, bool hideItemSelector)
            : this(itemList, measureBase)
        {
            SlowActivityMethod = SlowActivityMethod.RealValue;
            HideItemSelector = hideItemSelector;
        }
        public SlowActivityViewModel(IMeasureItemList itemList, SlowActivityMeasureBase measureBase) : base(itemList, measureBase)
        {
            // The label texts and numeric settings for the band selector are passed here
            // explicitly, while the band-power editor uses BandSelectionViewModel's parameterless
            // constructor.
            BandSelectionViewModel = new BandSelectionViewModel("FMin", "FHigh", 0.5, 0.05, 1, 0.01, "F2", 0.01);
            FeedbackItemSelectorControlViewModel = new FeedbackItemSelectorControlViewModel(MeasureItemList.ItemSelectorType);
            _setItemSelectorList();
        }

        public double GetSingleBandFMax() => BandSelectionViewModel.SingleBandFMax;

        public double GetSingleBandFMin() => BandSelectionViewModel.SingleBandFMin;

        public void SetBandFrequencies(double fMin, double fMax)
        {
            BandSelectionViewModel.SetBandFrequencies(fMin, fMax);
        }

        public override void Load(MeasureLoadModel model)
        {
            BandSelectionViewModel.SetBandFrequencies(model.Band1);
            FeedbackItemSelectorControlViewModel.SelectItems(model.Items);
            OnPropertyChanged(nameof(FeedbackItemSelectorControlViewModel));
            // The method is restored after the band and sites and before base.Load runs.
            SlowActivityMethod = model.SlowActivityMethod;
            base.Load(model);
        }

        private void _setItemSelectorList()
        {
            FeedbackItemSelectorControlViewModel.SetItems(MeasureItemList.GetItemList());
            FeedbackItemSelectorControlViewModel.SetShortcuts(MeasureItemList.GetShortcuts());
            OnPropertyChanged(nameof(FeedbackItemSelectorControlViewModel));
        }

        /// <summary>
        /// Unlike the band-power editor, this also writes SlowActivityMethod into the measure. When
        /// the measure type matches, Validate's result replaces the base result.
        /// </summary>
        public override Result SetMeasure()
        {
            var result = base.SetMeasure();

            if (Measure is SlowActivityMeasureBase slowActivityMeasure)
            {
                slowActivityMeasure.Band = new ProtocolBand { FMax = GetSingleBandFMax(), FMin = GetSingleBandFMin() };
                slowActivityMeasure.Method = SlowActivityMethod;
                var items = FeedbackItemSelectorControlViewModel.GetSelectedItems();
                slowActivityMeasure.Sites = new Sites(items);
                result = slowActivityMeasure.Validate();
            }
            else
            {
                // A mismatched measure type appends a message and marks the result as failed.
                result.Information += "Measure type is not BandPowerMeasure. ";
                result.IsSuccessful = false;
            }

            return result;
        }
    }
}
