/*
 * Builds a stacked spectrum view with one SpectrumViewModel per channel, laid out in a grid of
 * subplots. When the view's loaded command hands over the control, InitChannels builds the channel
 * view models under a lock, but only if the channel set changed or the layout was never sized. It
 * then queues SetUI on the dispatcher to build a Grid of Spectrum controls inside the control.
 * FeedData splits a two-dimensional array by row and gives each row to the channel view model with
 * the same index. Band toggles, cursor tracking, maximum Y, axis and chart style are broadcast to
 * every current channel view model. The last chart style is kept so that channel view models
 * created later get it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Nordenix.Arction.Control;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.RealtimeSpectrum;
using Nordenix.CoreUtils.ErrorHandling;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using MelroTor.WPF.Controls;
using MelroTor.WPF.ViewModels.Base;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Consts;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.Annotations;
using MelroTor.WPF.Views.Spectrums.Stacked;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.WPF.Helpers;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.CoreUtils.DataProcessing;
using Prism.Ioc;

namespace MelroTor.WPF.ViewModels.Spectrums.Stacked
{
	public class StackedSpectrumBaseViewModel<T> :
		NordenixDocumentComponent<T>
		where T : NFViewManagerBase
	{
		/// <summary>
		/// Makes the channel count mismatch diagnostic be logged at most once per instance.
		/// </summary>
		private bool _sentDataCountDiagnostics;
		private bool _isEnabledCursorTracking;
		/// <summary>
		/// Copy of the last style received; InitChannels applies it to each channel view model it
		/// creates.
		/// </summary>
		private ChartStyleDto _chartStyle;
		/// <summary>
		/// The view control from the loaded command; only RealtimeStackedSpectrum and
		/// FileStackedSpectrum are acted on, any other object is ignored.
		/// </summary>
		private object _control;
		private readonly bool _isRecording;
		/// <summary>
		/// Set by SetUI: true only when the control had a positive usable width. InitChannels skips
		/// a rebuild only while it is true.
		/// </summary>
		private bool _isInit;

		#region Properties

		private ICommonSettingsService SettingsService { get; set; }

		public string BusyMessage { get; set; }
		public int BusyPercent { get; set; }
		public bool IsBusy { get; set; }

		public BandDefinitionModel BandDefinitionModel { get; set; }
		public ICommand ToggleDefinitionCommand { get; set; }
		public ICommand OnLoadedCommandDef { get; set; }
		public ICommand OnUnLoadedCommandDef { get; set; }

		public List<SpectrumViewModel> ChannelVMList { get; set; }

		[UsedImplicitly]
		public bool Loaded { get; set; }

		/// <summary>
		/// The setter reaches only the channel view models existing now; InitChannels does not pass
		/// this value to the ones it creates later.
		/// </summary>
		public bool IsEnabledCursorTracking
		{
			get { return _isEnabledCursorTracking; }
			set
			{
				_isEnabledCursorTracking = value;
				foreach (var spectrumViewModel in ChannelVMList)
				{
					spectrumViewModel.SetCursorTracking(value);
				}
			}
		}

		public Color BackgroundColor { get; set; }
		#endregion

		/// <summary>
		/// The label's string is the band key. The shared model and every channel's series are
		/// toggled first, then the control's band list is rebound and refreshed so it shows the new
		/// state.
		/// </summary>
		private void _toggleDefinition(object label)
		{
			// Toggle the visibility of the entire band
			BandDefinitionModel.ToggleBand(label.ToString());
			// Toggle the visibility of the one band across channels.
			ToggleSeriesVisible(label.ToString());
			// Reload the list of bands
			var control = _control as RealtimeStackedSpectrum;
			if (control != null)
			{
				control.BandDefinitions.ItemsSource = BandDefinitionModel.BandDefinitionInfos;
				control.Self.BandDefinitions.Items.Refresh();
			}
			else
			{
				var fileControl = _control as FileStackedSpectrum;
				if (fileControl != null)
				{
					fileControl.BandDefinitions.ItemsSource = BandDefinitionModel.BandDefinitionInfos;
					fileControl.Self.BandDefinitions.Items.Refresh();
				}
			}
		}

		private void ToggleSeriesVisible(string label)
		{
			foreach (var spectrumViewModel in ChannelVMList)
			{
				spectrumViewModel.ToggleSeriesVisible(label);
			}
		}

		/// <summary>
		/// The control is stored first because SetUI, queued by InitChannels, returns without it.
		/// Re-applying the stored style raises BackgroundColor; while no style has arrived it is
		/// null and nothing happens.
		/// </summary>
		private void OnLoadedCommand(object control)
		{
			_control = control;
			Loaded = true;
			InitChannels();
			UpdateChartStyle(_chartStyle);
			
			OnRenderingComplete(EventArgs.Empty);
		}

		private void OnUnLoadedCommand()
		{
			Loaded = false;
		}

		public StackedSpectrumBaseViewModel(bool isRecording)
		{
			SettingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
			_isRecording = isRecording;

			ChannelVMList = new List<SpectrumViewModel>();
			ToggleDefinitionCommand = new RelayCommand<object>(_toggleDefinition);
			OnLoadedCommandDef = new RelayCommand<object>(OnLoadedCommand);
			OnUnLoadedCommandDef = new RelayCommand(OnUnLoadedCommand);
			// This one BandDefinitionModel is passed to every channel view model, so a band toggle
			// affects all channels.
			BandDefinitionModel = new BandDefinitionModel { BandDefinitionInfos = BandDefinitions.List() };

			ChannelVMList.ForEach(cvm =>
			{
				cvm.ChartMessageHandler += _chartMessageHandler;
			});
		}

		private void _chartMessageHandler(object sender, string e)
		{
			NordenixLogHelper.AddUserAction(e);
		}

		protected void UpdateMaxY(double yValue)
		{
			foreach (var spectrumViewModel in ChannelVMList)
			{
				spectrumViewModel.UpdateMaxY(yValue);
			}
		}

		public void ResetMaxY()
		{
			foreach (var spectrumViewModel in ChannelVMList)
			{
				spectrumViewModel.ResetMaxY();
			}
		}
		
		/// <summary>
		/// One row per channel with a single zero value, e.g. 4 channels give a 4×1 array of zeros.
		/// </summary>
		protected double[,] GenerateNullData()
		{
			var countOfValueHolder = ChannelVMList.Count;
			return new double[countOfValueHolder, 1];
		}

		/// <summary>
		/// Row i goes to ChannelVMList[i]. Matching counts, or one extra row, pass silently and
		/// extra rows are ignored. Example: 19 rows for 18 channels feed the first 18 and drop the
		/// last. 17 rows for 18 channels log the diagnostic once and leave the 18th channel unfed.
		/// </summary>
		protected void FeedData(double[,] dataData, bool isOnUiThread = false)
		{
			var dataList = dataData.ToList();
			if (dataList == null) return;
			if (ChannelVMList == null) return;

			if (dataList.Count != ChannelVMList.Count && dataList.Count != ChannelVMList.Count + 1 && !_sentDataCountDiagnostics)
			{
				NordenixLogHelper.LogForDiagnosticsAsync(
					new System.Exception("incoming data channel count is not the same as the view model channel count. " +
					                     "DataListCount:" + dataList.Count +
					                     " Viewmodel ChannelCount:" + ChannelVMList.Count +
					                     " MontageType: " + ViewManager.MontageOptions.MontageType
					), "StackedSpectrum FeedData Function");

				_sentDataCountDiagnostics = true;
			}

			var valueHolderCount = dataList.Count;
			if (ChannelVMList.Count < valueHolderCount)
			{
				valueHolderCount = ChannelVMList.Count;
			}
			for (int index = 0; index < valueHolderCount; index++)
			{
				var channelViewModel = ChannelVMList[index];
				var data = new List<double[]> {dataList[index]};
				
				// In image-saving mode each channel is switched to reporting mode right before it
				// gets its data.
				if (SaveImage)
				{
					channelViewModel.SetReportingMode();
				}
				channelViewModel.FeedData(data, isOnUiThread);
			}
		}

		[UsedImplicitly]
		public bool SaveImage { get; set; }

		protected void UpdateAxis(SpectrumAxisInfo axis)
		{
			// A null axis is ignored, so the channels keep their current axis.
			if (axis == null) return;
			foreach (var spectrumViewModel in ChannelVMList)
			{
				spectrumViewModel.UpdateAxis(axis);
			}
		}

		/// <summary>
		/// The SourceModel view takes its names from the DepthModel view; every other view uses the
		/// default names.
		/// </summary>
		private List<string> GetChannelNames()
		{
			return ViewManager.MontageOptions.OutputSetting.OutputView == ChannelViewType.SourceModel ?
				ViewManager.GetChannelNames(ChannelViewType.DepthModel, true).Values.ToList() :
				ViewManager.GetChannelNames().Values.ToList();
		}

		private void InitChannels()
		{
			try
			{
				// A raw view under a montage that doesn't offer it builds nothing and keeps the
				// existing channel view models.
				bool isRawView = ViewManager.MontageOptions.OutputSetting.OutputView ==
				                 ChannelViewType.ViewRaw;
				// Raw data is shown only under a montage that offers the raw view; otherwise no channels are built.
				bool isNoAvailability = isRawView 
				                        && !MontageHelper.IsViewRawAvailable(ViewManager.MontageOptions.MontageType);

				if (isNoAvailability) return;
				var spectrumChannelNames = GetChannelNames();
				// The layout is requested for the count before any "HR" entry is removed, so in
				// non-raw views it can hold one slot more than there are channels.
				var spectrumChannelLocationInfos = ViewManager.GetSubPlotLocations(spectrumChannelNames.Count);
				if (!isRawView)
				{
					spectrumChannelNames?.RemoveAll(ch => ch == "HR");
				}

				var fillSpectrums = SettingsService.FillStackedSpectrums;

				lock (initChannelLock)
				{
					// Channels are compared by position: the view model at each index must contain
					// the name at the same index.
					bool isSameChannels = true;
					if (spectrumChannelNames.Count != ChannelVMList.Count)
					{
						isSameChannels = false;
					}
					else
					{
						for (var i = 0; i < ChannelVMList.Count; i++)
						{
							if (!ChannelVMList[i].ChannelNames.Contains(spectrumChannelNames[i]))
							{
								isSameChannels = false;
								break;
							}
						}
					}

					// The rebuild is skipped only when the channels match, the last SetUI found a
					// usable width, and the list isn't empty.
					if (isSameChannels && _isInit && ChannelVMList.Any()) return;

					// Old view models are disposed and a new list is assigned rather than cleared
					// in place.
					ChannelVMList.ForEach(cvm => cvm.Dispose());
					ChannelVMList = new List<SpectrumViewModel>();

					NumberOfRows = spectrumChannelLocationInfos.NumberOfRows;
					NumberOfColumns = spectrumChannelLocationInfos.NumberOfColumns;
					// Min keeps the loop inside both lists if the layout returns fewer coordinates
					// than names.
					var numberOfSubPlots = Math.Min(
						spectrumChannelNames.Count,
						spectrumChannelLocationInfos.SubPlotCoordinates.Count);

					for (var index = 0; index < numberOfSubPlots; index++)
					{
						SubPlotCoordinate coordinate = spectrumChannelLocationInfos.SubPlotCoordinates[index];

						var channelViewModel = new SpectrumViewModel(
							_isRecording,
							false,
							true,
							true,
							BandDefinitionModel,
							10,
							2,
							0,
							10,
							0,
							false, true
							, false,
							false,
							false
						);
						channelViewModel.SetPosition(coordinate);
						channelViewModel.ChannelNames = new[] { spectrumChannelNames[index] };
						channelViewModel.DataLoadedEvent += _dataLoadedEventHandler;
						channelViewModel.MaxYEvent += MaxYEvent;
						channelViewModel.MouseRightClickEvent += ShowHeadMap_Click;
						// The context menu is offered only when this instance is not the recording
						// one.
						channelViewModel.ShowContextMenu = !_isRecording;
						channelViewModel.SetFillArea(fillSpectrums);

						channelViewModel.UpdateChartStyle(_chartStyle);
						ChannelVMList.Add(channelViewModel);
					}

					// The grid is built later on the UI thread, after the lock has been released.
					Application.Current.Dispatcher.InvokeAsync(SetUI);
				}
			}
			catch (Exception ex)
			{
				// Failures are swallowed. A message box appears only when the view is loaded and
				// this instance's recording flag matches the view manager's recording mode.
				if (Loaded)
				{
					if ((_isRecording && ViewManager.IsRecordingMode) ||
					    (!_isRecording && !ViewManager.IsRecordingMode)
					)
					{
						MessageBoxService.ShowError(ex.Message);
					}
				}
			}
		}

		private void _dataLoadedEventHandler(object sender, EventArgs e)
		{

		}
		/// <summary>
		/// A right click opens a modal head map window for the clicked frequency. Known special
		/// exceptions are shown as a message through the dispatcher; any other exception is
		/// rethrown.
		/// </summary>
		private void ShowHeadMap_Click(object sender, double frequency)
		{
			try
			{
				var headMapWindow = new HeadMapWindow(SettingsService, frequency);
				App.BindPopupToMainWindow(headMapWindow);
				headMapWindow.ShowDialog();
			}
			catch (Exception ex)
			{
				var notification = SpecialExceptionUserNotifications.FindSpecialException(ex);
				if (notification != null)
				{
					Application.Current.Dispatcher.InvokeAsync(() => MessageBoxService.ShowError(notification.UserMsg, notification.Caption));
					return;
				}
				throw;
			}
		}

		/// <summary>
		/// The value only grows: at 5, an event of 3 is ignored and 8 raises it to 8. NaN fails the
		/// comparison and is ignored too.
		/// </summary>
		private void MaxYEvent(object sender, double e)
		{
			if (!(MaxYValue < e)) return;
			MaxYValue = e;
			RaisePropertyChanged(nameof(MaxYValue));
		}

		public double MaxYValue { get; set; }

		/// <summary>
		/// Parallel.For only posts one dispatcher action per channel. Those actions run later on
		/// the UI thread, so the grid is placed in the control below before its Spectrum children
		/// are added.
		/// </summary>
		private void SetUI()
		{
			if (_control == null)
				return;
			var grid = UIHelper.CreateDynamicGrid(NumberOfRows, NumberOfColumns);

			System.Threading.Tasks.Parallel.For(0, ChannelVMList.Count, x =>
			{
				Application.Current.Dispatcher.InvokeAsync(() =>
				{
					var cvm = ChannelVMList[x];

					var spectrumControl = new Spectrum
					{
						Margin = new Thickness(1),
						DataContext = cvm
					};
					Grid.SetRow(spectrumControl, cvm.Row);
					Grid.SetRowSpan(spectrumControl, cvm.RowSpan);
					Grid.SetColumn(spectrumControl, cvm.Column);
					Grid.SetColumnSpan(spectrumControl, cvm.ColumnSpan);
					grid.Children.Add(spectrumControl);
				});
			});
			var realtimeSpectrum = _control as RealtimeStackedSpectrum;
			if (realtimeSpectrum != null)
			{
				// The usable width is 20 less than the control's width, clamped at 0. A zero width
				// leaves _isInit false, so a later InitChannels rebuilds.
				double width = (realtimeSpectrum.ActualWidth) - 20;
				grid.Width = width < 0 ? 0 : width;

				_isInit = width > 0;

				// Without a usable width, the grid is sized from the main window less 100; only
				// the width from this fallback lasts, because the height is set again below.
				if (!_isInit)
				{
					grid.Height = Application.Current.MainWindow.Height - 100;
					grid.Width = Application.Current.MainWindow.Width - 100;
				}

				// The height is 850 for up to 6 rows and 150 per row beyond that, e.g. 8 rows give
				// 1200.
				int defaultHeight = 850;
				if (NumberOfRows > 6)
				{
					defaultHeight = NumberOfRows * 150;
				}
				grid.Height = defaultHeight;

				// Clearing first replaces any grid from an earlier rebuild.
				realtimeSpectrum.Channels.Children.Clear();
				realtimeSpectrum.Channels.Children.Add(grid);
			}
			else
			{
				var fileSpectrum = _control as FileStackedSpectrum;
				if (fileSpectrum != null)
				{
					// Same sizing as the realtime branch, applied to the file control.
					double width = fileSpectrum.ActualWidth - 20;
					grid.Width = width < 0 ? 0 : width;

					_isInit = width > 0;

					if(!_isInit)
					{
						grid.Height = Application.Current.MainWindow.Height - 100;
						grid.Width = Application.Current.MainWindow.Width - 100;
					}

					int defaultHeight = 850;
					if (NumberOfRows > 6)
					{
						defaultHeight = NumberOfRows * 150;
					}
					grid.Height = defaultHeight;
					
					fileSpectrum.Channels.Children.Clear();
					fileSpectrum.Channels.Children.Add(grid);
				}
			}
		}

		[UsedImplicitly] public int NumberOfRows { get; set; }
		[UsedImplicitly] public int NumberOfColumns { get; set; }

		/// <summary>
		/// A static field of a generic class, so the lock is shared by all instances with the same
		/// T.
		/// </summary>
		private static readonly object initChannelLock = new object();

		/// <summary>
		/// Reruns InitChannels, which rebuilds only if the names changed or the layout was never
		/// sized.
		/// </summary>
		protected void UpdateChannelNames()
		{

			InitChannels();
		}

		public override void Dispose()
		{
			base.Dispose();

			foreach (var spectrumViewModel in ChannelVMList)
			{
				spectrumViewModel.Dispose();
			}
		}

		/// <summary>
		/// The stored copy is what new channel view models get; existing ones receive the dto
		/// passed in, and a null dto changes nothing.
		/// </summary>
		public void UpdateChartStyle(ChartStyleDto dto)
		{
			if (dto == null) return;

			this._chartStyle = dto.Clone();

			this.BackgroundColor = dto.ChartViewStyle.Color;
			RaisePropertyChanged(nameof(this.BackgroundColor));
			this.ChannelVMList.ForEach(cvm => cvm.UpdateChartStyle(dto));
		}
	}
}
