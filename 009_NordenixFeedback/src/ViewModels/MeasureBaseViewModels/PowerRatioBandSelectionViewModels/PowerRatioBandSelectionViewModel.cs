using Zalbezo.Common.DataTypes.Results;
using Nordenix.Arction.Control.Interfaces;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Models;
using Prism.Commands;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.PowerRatioBandSelectionViewModels
{
    /// <summary>
    /// Edits a measure that compares the power of two frequency bands. Each band has its own band
    /// selector, and shortcut commands set a band from a label. A shared feedback item selector
    /// holds the chosen sites. Load fills both bands and the sites from a saved model. SetMeasure
    /// builds fresh ProtocolBand objects from the selectors, assigns the sites and returns the
    /// PowerRatioMeasure's validation result. Concrete subclasses choose the item list, the measure
    /// subtype and the info page.
    /// </summary>
    public abstract class PowerRatioBandSelectionViewModel : MeasureBaseViewModel
    {


        /// <summary>
        /// Bound command whose string parameter is passed as a band label to
        /// BandSelectionViewModel1; Band2ShortcutCommand does the same for the second band.
        /// </summary>
        public DelegateCommand<string> Band1ShortcutCommand { get; set; }

        public DelegateCommand<string> Band2ShortcutCommand { get; set; }

        public BandSelectionViewModel BandSelectionViewModel1 { get; }

        public BandSelectionViewModel BandSelectionViewModel2 { get; }

        public FeedbackItemSelectorControlViewModel FeedbackItemSelectorControlViewModel { get; }
        public PowerRatioBandSelectionViewModel(IMeasureItemList itemList, PowerRatioMeasure measureBase)
            : base(itemList, measureBase)
        {
            Band1ShortcutCommand = new DelegateCommand<string>(_executeShortcutBand1);
            Band2ShortcutCommand = new DelegateCommand<string>(_executeShortcutBand2);
            BandSelectionViewModel1 = new BandSelectionViewModel();
            BandSelectionViewModel2 = new BandSelectionViewModel();
            // The selector is created from the item list's selector type before
            // _setItemSelectorList fills it, so this order must stay.
            FeedbackItemSelectorControlViewModel = new FeedbackItemSelectorControlViewModel(MeasureItemList.ItemSelectorType);
            _setItemSelectorList();
        }

        /// <summary>
        /// Re-declaring InfoPath as abstract forces every concrete power-ratio view model to name
        /// its own info page.
        /// </summary>
        public abstract override string InfoPath { get; }

        public double GetSingleBand1FMax()
        {
            return BandSelectionViewModel1.SingleBandFMax;
        }

        public double GetSingleBand1FMin()
        {

            return BandSelectionViewModel1.SingleBandFMin;
        }

        public double GetSingleBand2FMax()
        {
            return BandSelectionViewModel2.SingleBandFMax;
        }

        public double GetSingleBand2FMin()
        {

            return BandSelectionViewModel2.SingleBandFMin;
        }

        private void _executeShortcutBand1(string shortcut)
        {
            // How a label becomes frequencies is decided inside BandSelectionViewModel, so this
            // command only forwards the label.
            BandSelectionViewModel1.SetFrequencyBandFromLabel(shortcut);
        }

        private void _executeShortcutBand2(string shortcut)
        {
            BandSelectionViewModel2.SetFrequencyBandFromLabel(shortcut);
        }

        public void SetBand1Frequencies(double fMin, double fMax)
        {
            BandSelectionViewModel1.SetBandFrequencies(fMin, fMax);
        }

        public void SetBand2Frequencies(double fMin, double fMax)
        {
            BandSelectionViewModel2.SetBandFrequencies(fMin, fMax);
        }

        public override void Load(MeasureLoadModel model)
        {
            // Band1 and Band2 of the load model go to the first and second selector respectively.
            // Swapping them would invert the ratio that the measure is built from.
            BandSelectionViewModel1.SetBandFrequencies(model.Band1);
            BandSelectionViewModel2.SetBandFrequencies(model.Band2);
            FeedbackItemSelectorControlViewModel.SelectItems(model.Items);
            base.Load(model);
        }

        private void _setItemSelectorList()
        {
            FeedbackItemSelectorControlViewModel.SetItems(MeasureItemList.GetItemList());
            FeedbackItemSelectorControlViewModel.SetShortcuts(MeasureItemList.GetShortcuts());
            OnPropertyChanged("FeedbackItemSelectorControlViewModel");
        }

        public override Result SetMeasure()
        {
            var baseResult = base.SetMeasure();

            if(Measure is PowerRatioMeasure powerRatio)
            {
                // New ProtocolBand instances are created on every call, so the measure never
                // shares band objects with the selectors. Later edits only reach the measure
                // through another SetMeasure call.
                powerRatio.Band1 = new ProtocolBand { FMax = GetSingleBand1FMax(), FMin = GetSingleBand1FMin() };
                powerRatio.Band2 = new ProtocolBand { FMax = GetSingleBand2FMax(), FMin = GetSingleBand2FMin() };
                var selectedItems = FeedbackItemSelectorControlViewModel.GetSelectedItems();
                powerRatio.Sites = new Sites(selectedItems);
                // The validation result replaces the base result, which is always successful, so
                // the caller sees only this measure's checks.
                baseResult = powerRatio.Validate();
            }
            else
            {
                // A measure of any other type leaves the bands and sites unset. The result is
                // marked failed with a short message.
                baseResult.Information += $"{nameof(Measure)} type is not {nameof(PowerRatioMeasure)}. ";
                baseResult.IsSuccessful = false;
            }
            return baseResult;
        }
    }
}
