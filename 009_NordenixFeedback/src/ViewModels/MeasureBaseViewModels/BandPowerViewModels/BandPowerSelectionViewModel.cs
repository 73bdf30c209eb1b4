/*
 * An abstract editor for a band-power measure, which is made up of one frequency band, a training
 * type and a set of selected sites. The constructor creates the band selector and an item
 * selector, and fills the item selector with the measure item list's items and shortcuts. Load
 * pushes a stored model into both selectors before calling the base load. SetMeasure writes the
 * band and sites back into the BandPowerMeasure and returns that measure's validation result.
 * Shortcuts set the band and the training type in a single step.
 */
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.Common.ViewModels;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Models;
using System;
using Nordenix.Arction.Control.Interfaces;
using Nordenix.Feedback.Models.Enums;
using Prism.Commands;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.BandPowerViewModels
{
    public abstract class BandPowerSelectionViewModel : MeasureBaseViewModel
    {
        public abstract override string InfoPath { get; }
        public DelegateCommand<string> ShortcutCommand { get; set; }
        public BandSelectionViewModel BandSelectionViewModel { get; }
        public FeedbackItemSelectorControlViewModel FeedbackItemSelectorControlViewModel { get; }
        public bool HideItemSelector { get; }
        /// <summary>
        /// Chains to the two-argument constructor first, so both selectors exist before
        /// HideItemSelector is set. Calling the two-argument constructor directly leaves
        /// HideItemSelector false.
        /// </summary>
        public BandPowerSelectionViewModel(IMeasureItemList itemList, BandPowerMeasure measureBase, bool hideItemSelector)
            : this(itemList, measureBase)
        {
            HideItemSelector = hideItemSelector;
        }
        public BandPowerSelectionViewModel(IMeasureItemList itemList, BandPowerMeasure measureBase) : base(itemList, measureBase)
        {
            ShortcutCommand = new DelegateCommand<string>(_executeShortcut);
            BandSelectionViewModel = new BandSelectionViewModel();
            FeedbackItemSelectorControlViewModel = new FeedbackItemSelectorControlViewModel(MeasureItemList.ItemSelectorType);
            _setItemSelectorList();
        }

        public double GetSingleBandFMax() => BandSelectionViewModel.SingleBandFMax;

        public double GetSingleBandFMin() => BandSelectionViewModel.SingleBandFMin;
        
        /// <summary>
        /// Expects exactly two comma-separated parts: a band label, then a TrainingType name. Any
        /// other number of parts does nothing. If the training name does not parse, the band is
        /// still applied and the training type stays as it was.
        /// </summary>
        private void _executeShortcut(string parameter)
        {
            var parameters = parameter.Split(',');
            if (parameters.Length == 2)
            {
                var bandString = parameters[0].Trim();
                var trainingString = parameters[1].Trim();
                BandSelectionViewModel.SetFrequencyBandFromLabel(bandString);
                if (Enum.TryParse<TrainingType>(trainingString, out var tType))
                {
                    SelectedTrainingType = tType;
                }
            }
        }

        public void SetBandFrequencies(double fMin, double fMax)
        {
            BandSelectionViewModel.SetBandFrequencies(fMin, fMax);
        }

        public override void Load(MeasureLoadModel model)
        {
            // The band and site selections are restored before base.Load runs.
            BandSelectionViewModel.SetBandFrequencies(model.Band1);
            FeedbackItemSelectorControlViewModel.SelectItems(model.Items);
            OnPropertyChanged(nameof(FeedbackItemSelectorControlViewModel));
            base.Load(model);
        }

        private void _setItemSelectorList()
        {
            FeedbackItemSelectorControlViewModel.SetItems(MeasureItemList.GetItemList());
            FeedbackItemSelectorControlViewModel.SetShortcuts(MeasureItemList.GetShortcuts());
            OnPropertyChanged(nameof(FeedbackItemSelectorControlViewModel));
        }

        public override Result SetMeasure()
        {
            // When Measure is a BandPowerMeasure, the returned result is the one from Validate
            // rather than from the base call.
            var result = base.SetMeasure();

            if (Measure is BandPowerMeasure bpMeasure)
            {
                bpMeasure.Band = new ProtocolBand { FMax = GetSingleBandFMax(), FMin = GetSingleBandFMin() };
                var items = FeedbackItemSelectorControlViewModel.GetSelectedItems();
                bpMeasure.Sites = new Sites(items);
                result = bpMeasure.Validate();
            }
            else
            {
                // For any other measure type, a message is appended to the base result and the
                // result is marked as failed.
                result.Information += "Measure type is not BandPowerMeasure. ";
                result.IsSuccessful = false;
            }

            return result;
        }
    }
}
