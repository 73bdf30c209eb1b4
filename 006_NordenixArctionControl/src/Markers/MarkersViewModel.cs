/*
 * Holds the state behind the marker list control: which markers exist, which single marker is
 * selected and which are visible. In recording mode the Markers property exposes only event
 * markers, as a new filtered copy on every read. Changes are reported to listeners through the
 * public SelectMarkerEvent, MarkerViewModeEvent and ShowOnlySelectedMarkers delegates, and are
 * pushed straight into the MarkerControl, but only after OnLoadedCommand has handed that control
 * over; earlier updates only change the stored state. Several paths call
 * UpdateShowOnlySelectionState again, so the show-only toggle's enabled flag and tooltip follow
 * the current visibility and counts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Nordenix.Arction.Control.Models;
using System.Collections.ObjectModel;
using System.Linq;
using Zalbezo.Common.ViewModels.Base;

namespace Nordenix.Arction.Control.Markers
{
    public class MarkersViewModel : BaseViewModel
    {
        public EventHandler<MarkerModel> SelectMarkerEvent;
        public EventHandler<ShowOnlySelectedMarkersModel> MarkerViewModeEvent;
        public EventHandler<ShowOnlySelectedMarkersModel> ShowOnlySelectedMarkers;
        public ObservableCollection<MarkerModel> _markers;
        /// <summary>
        /// Sampling rate passed to every MarkerModel this class creates.
        /// </summary>
        private int _srate = 0;
        /// <summary>
        /// Stays null until OnLoadedCommand runs, and every UI refresh path checks it first.
        /// </summary>
        private MarkerControl _markerControl;
        private bool _showOnlySelectedMarker;
        public ICommand OnLoadedCommandDef { get; set; }
        /// <summary>
        /// In recording mode each read builds a new filtered collection, so items added to it never
        /// reach _markers; the setter always replaces _markers whatever the mode.
        /// </summary>
        public ObservableCollection<MarkerModel> Markers
        {
            get
            {
                if (_markers == null)
                {
                    _markers = new ObservableCollection<MarkerModel>();
                }
                if (IsRecordingMode)
                {
                    return new ObservableCollection<MarkerModel>(_markers.Where(x => x.MarkerType == MarkerType.Event).ToList());
                }
                return _markers;
            }
            set => this._markers = value;
        }

        public ICommand SelectMarkerCommand { private set; get; }
        public ICommand SelectMarkerViewCommand { private set; get; }
        public string ShowOnlySelectedMarkerTooltip { get; set; }
        /// <summary>
        /// When switching on, the request is dropped and the flag stays false if no visible
        /// interval marker has a nonzero Count. When the value is accepted, all selections are
        /// cleared first and listeners receive the full marker list before the new value is stored.
        /// </summary>
        public bool ShowOnlySelectedMarker
        {
            get => _showOnlySelectedMarker;
            set
            {
                if (_showOnlySelectedMarker == value) return;
                UpdateShowOnlySelectionState();

                if (value)
                {
                    if (!Markers.Any(m => m.IsViewSelected && m.MarkerType == MarkerType.Interval) || Markers.Where(m => m.IsViewSelected && m.MarkerType == MarkerType.Interval).Sum(x => x.Count) == 0)
                    {
                        return;
                    }
                }

                _unSelectAllMarkers();
                ShowOnlySelectedMarkers?.Invoke(this, new ShowOnlySelectedMarkersModel() { SelectedMarkers = this.Markers.ToList(), ShowOnlySelected = value });
                _showOnlySelectedMarker = value;
                OnPropertyChanged(nameof(ShowOnlySelectedMarker));
            }
        }

        /// <summary>
        /// Chooses one of three states: nothing visible, visible markers that sum to a Count of 0
        /// (for example two visible markers with Count 0 and 0), or enabled. Both properties are
        /// raised afterwards because they have no notifying setters.
        /// </summary>
        private void UpdateShowOnlySelectionState()
        {
            IsEnabledShowOnlySelectedMarker = false;

            if (!Markers.Any(x => x.IsViewSelected))
            {
                ShowOnlySelectedMarkerTooltip = "Please select at least one marker";
            }
            else if (Markers.Where(x => x.IsViewSelected).Sum(x => x.Count) == 0)
            {
                ShowOnlySelectedMarkerTooltip = "There are no markers in the document";
            }
            else
            {
                IsEnabledShowOnlySelectedMarker = true;
                ShowOnlySelectedMarkerTooltip = "Show Only Selected Marker(s)";
            }

            OnPropertyChanged(nameof(IsEnabledShowOnlySelectedMarker));
            OnPropertyChanged(nameof(ShowOnlySelectedMarkerTooltip));
        }

        public bool IsEnabledShowOnlySelectedMarker { set; get; }
        public bool IsRecordingMode { set; get; }

        /// <summary>
        /// Calls the state update at the end so the toggle starts disabled with its tooltip set
        /// while the list is still empty.
        /// </summary>
        public MarkersViewModel(bool isRecordingMode, int srate)
        {
            OnLoadedCommandDef = new RelayCommand<MarkerControl>(OnLoadedCommand);
            IsRecordingMode = isRecordingMode;
            _srate = srate;
            Markers = new ObservableCollection<MarkerModel>();
            SelectMarkerCommand = new RelayCommand<MarkerModel>(SelectMarkerHandler);
            SelectMarkerViewCommand = new RelayCommand(ViewSelectMarkerHandler);
            UpdateShowOnlySelectionState();
        }

        /// <summary>
        /// Rebuilds from the unfiltered _markers, not from Markers, so interval markers hidden
        /// during recording come back when recording mode is turned off, with their selection reset
        /// to the defaults.
        /// </summary>
        public void UpdateRecordingMode(bool isRecording)
        {
            IsRecordingMode = isRecording;
            SetMarkers(_markers.ToList(), setDefault: true);
            OnPropertyChanged(nameof(IsRecordingMode));
            OnPropertyChanged(nameof(Markers));
        }

        private void OnLoadedCommand(MarkerControl control)
        {
            _markerControl = control;
        }

        /// <summary>
        /// Replaces every item with a new MarkerModel carrying the current recording mode and the
        /// marker's original color. Selection and visibility are copied by Id from the current
        /// list, or reset to unselected and visible when setDefault is true. In recording mode the
        /// lookup sees only event markers, so interval markers take the defaults.
        /// </summary>
        public void UpdateMarkerList(List<MarkerModel> markers, bool setDefault = false)
        {
            if (Markers == null)
            {
                Markers = new ObservableCollection<MarkerModel>();
            }

            List<MarkerModel> markerList = markers.Select(x =>
            {
                var model = new MarkerModel(_srate)
                {
                    IsRecordingMode = IsRecordingMode,
                    Color = x.GetOriginalColor(),
                    Id = x.Id,
                    SumOfRecording = x.SumOfRecording,
                    Count = x.Count,
                    IsSelected = setDefault ? false : Markers.FirstOrDefault(y => y.Id == x.Id)?.IsSelected ?? false,
                    IsViewSelected = setDefault ? true : Markers.FirstOrDefault(y => y.Id == x.Id)?.IsViewSelected ?? true,
                    MarkerType = x.MarkerType,
                    Name = x.Name,
                };
                return model;
            }).ToList();

            Markers = new ObservableCollection<MarkerModel>(markerList);
            OnPropertyChanged(nameof(Markers));
            _updateMarkersUI();
        }

        /// <summary>
        /// The list must be rebuilt before the toggle state is checked, and ViewSelectMarkerHandler
        /// then clears selection on hidden markers and notifies view listeners.
        /// </summary>
        public void SetMarkers(List<MarkerModel> markers, bool setDefault = false)
        {
            UpdateMarkerList(markers, setDefault);
            UpdateShowOnlySelectionState();
            ViewSelectMarkerHandler();
        }

        /// <summary>
        /// Does nothing until the control is known. Reassigning ItemsSource is needed because
        /// Markers may now be a different collection instance.
        /// </summary>
        private void _updateMarkersUI()
        {
            if (_markerControl == null) return;
            UpdateShowOnlySelectionState();
            _markerControl.Markers.ItemsSource = Markers;
            _markerControl.Markers.Items.Refresh();
        }

        /// <summary>
        /// Keeps at most one marker selected: the one whose Id matches gets IsSelected and all
        /// others lose it. A hidden match is made visible and view listeners are told. When no Id
        /// matches, a new selected, visible entry is appended. The call is ignored while show-only
        /// mode or recording mode is active.
        /// </summary>
        public void MarkSelected(MarkerModel model)
        {
            if (_showOnlySelectedMarker || IsRecordingMode) return;

            bool requestAnUIUpdate = false;
            bool modelExistInBoth = false;

            foreach (var x in Markers)
            {
                bool isCurrentMarker = x.Id == model.Id;

                modelExistInBoth |= isCurrentMarker;

                if (x.IsSelected != isCurrentMarker)
                {
                    x.IsSelected = isCurrentMarker;
                    requestAnUIUpdate = true;

                    if (isCurrentMarker && !x.IsViewSelected)
                    {
                        x.IsViewSelected = true;
                        ViewSelectMarkerHandler();
                    }
                }
            }

            if (!modelExistInBoth)
            {
                Markers.Add(new MarkerModel(_srate)
                {
                    IsRecordingMode = IsRecordingMode,
                    Id = model.Id,
                    Name = model.Name,
                    Color = model.GetOriginalColor(),
                    MarkerType = model.MarkerType,
                    IsSelected = true,
                    IsViewSelected = true
                });
                requestAnUIUpdate = true;
            }

            if (requestAnUIUpdate)
            {
                if (_markerControl != null)
                {
                    _updateMarkersUI();
                }

                OnPropertyChanged(nameof(Markers));
            }
        }

        /// <summary>
        /// Clicking an already selected marker falls to the else branch and deselects it, so the
        /// command toggles selection. SelectMarkerEvent still fires in recording mode, where the
        /// list itself is left unchanged.
        /// </summary>
        private void SelectMarkerHandler(MarkerModel model)
        {
            if (_showOnlySelectedMarker) return;
            if (!IsRecordingMode)
            {
                Markers.ToList().ForEach((x) =>
                {
                    if (x.Id == model.Id && !x.IsSelected)
                    {
                        x.IsSelected = true;
                        if (!x.IsViewSelected)
                        {
                            x.IsViewSelected = true;
                            ViewSelectMarkerHandler();
                            // This return only ends the lambda for the current item; the loop
                            // continues with the remaining markers.
                            return;
                        }
                    }
                    else
                    {
                        x.IsSelected = false;
                    }
                });
                if (_markerControl != null) _updateMarkersUI();
            }
            OnPropertyChanged(nameof(Markers));
            SelectMarkerEvent?.Invoke(this, model);
        }

        /// <summary>
        /// Raises SelectMarkerEvent once for each marker that loses its selection, so listeners can
        /// clear what they drew for it.
        /// </summary>
        private void _unSelectAllMarkers()
        {
            bool needUpdate = false;
            foreach (var marker in Markers.Where((x) => x.IsSelected))
            {
                needUpdate = true;
                marker.IsSelected = false;
                SelectMarkerEvent?.Invoke(this, marker);
            }
            if (needUpdate) _markerControl?.Markers.Items.Refresh();
        }
        /// <summary>
        /// A hidden marker cannot stay selected, so its selection is cleared before view listeners
        /// receive the full list and the current show-only flag.
        /// </summary>
        private void ViewSelectMarkerHandler()
        {
            var items = this.Markers.Where(x => x.IsSelected && !x.IsViewSelected).ToList();
            
            bool needRefresh = false;
            foreach (var item in items)
            {
                needRefresh = true;
                item.IsSelected = false;
            }
            if (needRefresh) _markerControl?.Markers.Items.Refresh();
            MarkerViewModeEvent?.Invoke(this, new ShowOnlySelectedMarkersModel() { SelectedMarkers = this.Markers.ToList(), ShowOnlySelected =  _showOnlySelectedMarker });
            UpdateShowOnlySelectionState();
        }

        /// <summary>
        /// Makes only markers named "Clean" visible, then sets the show-only flag; enabling is
        /// refused by the setter when those markers have a total Count of 0.
        /// </summary>
        public void SetOnlyCleanData(bool isEnable)
        {
            foreach (var marker in Markers)
            {
                marker.IsViewSelected = false;
                if (marker.Name == "Clean")
                {
                    marker.IsViewSelected = true;
                }
            }

            ViewSelectMarkerHandler();
            ShowOnlySelectedMarker = isEnable;
        }

        /// <summary>
        /// Applies only to MarkerModel instances created after this call; existing items keep the
        /// rate they were built with.
        /// </summary>
        public void SetSamplingRate(int samplingRate)
        {
            this._srate = samplingRate;
        }
    }
}
