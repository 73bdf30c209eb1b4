/*
 * An abstract editor for a connectivity measure, made up of a frequency band, a connectivity type,
 * a training type and a list of unordered site pairs. The pairs are kept in an observable
 * collection and mirrored as lines on a head map. Adding a pair draws its line and stores it,
 * deleting a pair removes both, and when the head map chart loads, every stored pair is drawn
 * again. Two combo box selections feed the add command. Load restores the band, pairs and type
 * before the base load. SetMeasure writes them into the ConnectivityMeasure and returns its
 * validation result.
 */
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.Common.ViewModels;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Nordenix.Feedback.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Nordenix.Arction.Control.Interfaces;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.ViewModels.Controls;
using Nordenix.Feedback.Models.Enums;
using Prism.Commands;

namespace Nordenix.Feedback.ViewModels.MeasureBaseViewModels.CoherenceMeasureViewModels
{
    public abstract class CoherenceMeasureViewModel : MeasureBaseViewModel
    {
        private readonly IMessageBoxService _messageBoxService;
        private ConnectivityType _selectedConnectivityType;
        public abstract override string InfoPath { get; }
        public ObservableCollection<string> Items { get; }
        public string SelectedItem1 { get; set; }
        public string SelectedItem2 { get; set; }
        public ObservableCollection<PairViewModel> Pairs { get; }
        public BandSelectionViewModel BandSelectionViewModel { get; }
        public DelegateCommand<PairViewModel> DeletePairCommand { get; }
        public DelegateCommand AddPairCommand { get; }
        public DelegateCommand<string> ShortcutCommand { get; set; }
        public ConnectivityType SelectedConnectivityType
        {
            get => _selectedConnectivityType;
            set
            {
                _selectedConnectivityType = value;
                OnPropertyChanged(nameof(SelectedConnectivityType));
            }
        }

        public HeadMapControlViewModel HeadMapControlViewModel { get; }

        public CoherenceMeasureViewModel(IMessageBoxService messageBoxService, IMeasureItemList itemList,
            ConnectivityMeasure measureBase) : base(itemList, measureBase)
        {
            _messageBoxService = messageBoxService;
            Measure = measureBase;
            Items = new ObservableCollection<string>();
            Pairs = new ObservableCollection<PairViewModel>();
            BandSelectionViewModel = new BandSelectionViewModel();
            DeletePairCommand = new DelegateCommand<PairViewModel>(_deletePair);
            AddPairCommand = new DelegateCommand(_addPairCommandHandler);
            ShortcutCommand = new DelegateCommand<string>(_executeShortcut);
            HeadMapControlViewModel = new HeadMapControlViewModel(itemList.ItemSelectorType);
            // Each time the head map chart reports that it has loaded, a line is drawn for every
            // current pair, so pairs added before the chart loaded also appear on it.
            HeadMapControlViewModel.ChartLoadedEvent += (s, e) => {
                if (Pairs == null)
                    return;
                foreach (var pair in Pairs)
                {
                    HeadMapControlViewModel.DrawLine(pair.Element1, pair.Element2);
                } };

            // SpectralCorrelation is the starting connectivity type; Load overwrites it with
            // the stored value.
            SelectedConnectivityType = ConnectivityType.SpectralCorrelation;
            // Fills the combo boxes and preselects their first two entries.
            SetComboboxPairItems(MeasureItemList.GetItemList());
        }

        /// <summary>
        /// Uses the same "band,training" format as the band-power editor. Any number of parts other
        /// than two is ignored, and a training name that does not parse leaves the training type
        /// unchanged.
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

        /// <summary>
        /// Removes the pair from the collection and its line from the head map.
        /// </summary>
        public void _deletePair(PairViewModel pair)
        {
            Pairs.Remove(pair);
            HeadMapControlViewModel.RemoveLine(pair.Element1, pair.Element2);
        }

        /// <summary>
        /// The match ignores order: a pair "A"/"B" counts as the same as "B"/"A".
        /// </summary>
        private bool _pairExists(string element1, string element2)
        {
            return Pairs.Any(p => (p.Element1 == element1 && p.Element2 == element2) ||
                                  (p.Element1 == element2 && p.Element2 == element1));
        }

        public void _addPairCommandHandler()
        {
            _addPair(SelectedItem1, SelectedItem2);
        }

        /// <summary>
        /// A duplicate pair shows an error dialog and leaves both the collection and the head map
        /// unchanged. Otherwise the line is drawn first and then the pair is stored.
        /// </summary>
        public void _addPair(string element1, string element2)
        {
            if (_pairExists(element1, element2))
            {
                _messageBoxService.ShowError("The pair is already added.", "Add Pair Error");
                return;
            }

            HeadMapControlViewModel.DrawLine(element1, element2);
            Pairs.Add(new PairViewModel(element1, element2));
        }

        /// <summary>
        /// A null or empty list leaves Items empty and the current selections untouched. Otherwise
        /// the first and second items are selected, so a non-empty list must contain at least two
        /// entries.
        /// </summary>
        public void SetComboboxPairItems(System.Collections.Generic.List<string> items )
        {
            Items.Clear();
            if (items == null || !items.Any())
                return;
            foreach (var item in items)
            {
                Items.Add(item);
            }
            SelectedItem1 = Items.First();
            SelectedItem2 = Items.Skip(1).First();
        }

        /// <summary>
        /// Builds a new SitePairs each time, with entries in the same order as the Pairs
        /// collection.
        /// </summary>
        public SitePairs GetPairs()
        {
            var sitePairs = new SitePairs();
            foreach (var pair in Pairs)
            {
                sitePairs.Add(new SitePair {Channel1 = pair.Element1, Channel2 = pair.Element2});
            }

            return sitePairs;
        }

        /// <summary>
        /// Appends to the existing pairs without clearing them. Because each pair goes through
        /// _addPair, a stored pair that is already present brings up the duplicate error and is
        /// skipped.
        /// </summary>
        public void SetPairs(SitePairs sitePairs)
        {
            foreach (var pair in sitePairs)
            {
                _addPair(pair.Channel1, pair.Channel2);
            }
        }

        public double GetSingleBandFMax() => BandSelectionViewModel.SingleBandFMax;

        public double GetSingleBandFMin() => BandSelectionViewModel.SingleBandFMin;

        /// <summary>
        /// The band, pairs and connectivity type are restored before base.Load. The connectivity
        /// type replaces the SpectralCorrelation value set in the constructor.
        /// </summary>
        public override void Load(MeasureLoadModel model)
        {
            BandSelectionViewModel.SetBandFrequencies(model.Band1);
            SetPairs(model.SitePairs);
            SelectedConnectivityType = model.ConnectivityType;
            base.Load(model);
        }

        /// <summary>
        /// When Measure is a ConnectivityMeasure, the band, pairs and connectivity type are written
        /// into it and Validate's result replaces the base result. For any other type, a message is
        /// appended and the result is marked as failed.
        /// </summary>
        public override Result SetMeasure()
        {
            var result = base.SetMeasure();

            if (Measure is ConnectivityMeasure connMeasure)
            {
                connMeasure.Band = new ProtocolBand { FMax = GetSingleBandFMax(), FMin = GetSingleBandFMin() };
                connMeasure.Pairs = GetPairs();
                connMeasure.ConnectivitySetting = SelectedConnectivityType;
                result = connMeasure.Validate();
            }
            else
            {
                result.Information += "Measure type is not CoherenceMeasure. ";
                result.IsSuccessful = false;
            }

            return result;
        }
    }
}
