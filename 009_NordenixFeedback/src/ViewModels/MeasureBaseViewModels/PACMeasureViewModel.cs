/*
 * Edits a PAC measure over the source item list. One band selector holds both frequencies: its
 * minimum is the theta frequency and its maximum is the gamma frequency. A feedback item selector
 * holds the chosen sites. Load copies a saved model into these controls. SetMeasure copies them
 * back into the PACMeasure and returns that measure's own validation result.
 */
using Zalbezo.Common.DataTypes.Results;
using Nordenix.Arction.Control.Models;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Models;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels
{
    public class PACMeasureViewModel : MeasureBaseViewModel
    {
        
        public PACMeasureViewModel() : base(new SourceItemList(), new PACMeasure())
        {
            // The selector must exist before _setItemSelectorList runs, because that method fills
            // it with items and shortcuts from MeasureItemList.
            BandSelectionViewModel = new BandSelectionViewModel("Theta", "Gamma", 40, 8);
            FeedbackItemSelectorControlViewModel = new FeedbackItemSelectorControlViewModel(MeasureItemList.ItemSelectorType);
            _setItemSelectorList();
        }

        public BandSelectionViewModel BandSelectionViewModel { get; }

        public FeedbackItemSelectorControlViewModel FeedbackItemSelectorControlViewModel { get; }

        public override string InfoPath
        {
            get { return "SourcePAC.html"; }
        }

        public double GetSingleBandFGamma()
        {
            // The gamma value is the upper edge of the single band, and GetSingleBandFTheta reads
            // the lower edge, so both PAC frequencies come from one band control.
            return BandSelectionViewModel.SingleBandFMax;
        }

        public double GetSingleBandFTheta()
        {
            return BandSelectionViewModel.SingleBandFMin;
        }
        public void SetBandFrequencies(double fTheta, double fGamma)
        {
            BandSelectionViewModel.SetBandFrequencies(fTheta, fGamma);
        }

        public override void Load(MeasureLoadModel model)
        {
            // Only Band1 of the load model is used here, because PAC needs just the single
            // low/high pair. The training type is applied last, through base.Load.
            BandSelectionViewModel.SetBandFrequencies(model.Band1);
            FeedbackItemSelectorControlViewModel.SelectItems(model.Items);
            OnPropertyChanged("FeedbackItemSelectorControlViewModel");
            base.Load(model);
        }

     
        public override Result SetMeasure()
        {
            // The base step sets Uptrain first. When the measure is a PACMeasure, its Validate
            // result then replaces the base success result entirely.
            var baseResult = base.SetMeasure();
            if (Measure is PACMeasure pac)
            {
                pac.FHigh = GetSingleBandFGamma();
                pac.FLow = GetSingleBandFTheta();
                var selectedItems = FeedbackItemSelectorControlViewModel.GetSelectedItems();
                pac.ROIs = new Sites(selectedItems);
                baseResult = pac.Validate();
            }
            else
            {
                // Any other measure type keeps the base result, but it gets an explanation added
                // and is marked failed. Nothing is written into the measure.
                baseResult.Information += $"{nameof(Measure)} type is not {nameof(PACMeasure)}. "; 
                baseResult.IsSuccessful = false;
            }

            return baseResult;
        }

        private void _setItemSelectorList()
        {
            FeedbackItemSelectorControlViewModel.SetItems(MeasureItemList.GetItemList());
            FeedbackItemSelectorControlViewModel.SetShortcuts(MeasureItemList.GetShortcuts());
            OnPropertyChanged("FeedbackItemSelectorControlViewModel");
        }

    }
}
