/*
 * Drives the device workflow behind the main window through three states. Detect connects briefly
 * to read the supported sampling rates and reference modes, fills the selection lists, and
 * disconnects. Start reconnects and begins streaming with the chosen mode, rate and reference.
 * Stop stops, disconnects and clears the lists. Device events feed the view: messages are appended
 * to RalvidorMessage, impedance lists go to the embedded impedance view model, and acquired-data
 * events turn a cog. The three state flags are derived from _state, so every change of _state is
 * followed by explicit notifications for them.
 */
using System.ComponentModel;
using System.Windows.Threading;
using Prism.Commands;
using System.Collections.ObjectModel;

using System;
using System.Threading.Tasks;
using RalvidorInterface.Models;
using RalvidorInterface.Impedance;
using Zalbezo.Common.Devices.Ralvidor.LSLBased;
using System.Windows;
using Zalbezo.Common.DataTypes.Devices.Ralvidor;
using System.Collections.Generic;
using System.Linq;

namespace RalvidorInterface
{
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        enum State
        {
            Ready,      //connection not establshed
            Detected,   //connection establshed device detectd but not started
            Streaming   //device started
        }

        private State _state;        
        private readonly RalvidorInterfaceRalvidorDeviceLSL _ralvidorLSL;
        private double _rotationAngle;
        private int _rotationCount;

        private RalvidorMode _selectedRalvidorMode;

        public DelegateCommand DetectCommand { get; }
        public DelegateCommand StartCommand { get; }
        public DelegateCommand StopCommand { get; }

        public DelegateCommand OnClosingCommand { get; }
        public double RotationAngle
        {
            get => _rotationAngle;
            set
            {
                // Skipping equal values avoids a change notification when nothing moved.
                if (value == _rotationAngle)
                    return;
                _rotationAngle = value;
                OnPropertyChanged("RotationAngle");
            }
        }

        public RalvidorImpedanceViewModel RalvidorImpedanceVM { get; }
        public bool IsStarted => _state == State.Streaming;        
        public bool IsDetected => _state == State.Detected;
        public bool IsDetectedOrAcquiring => _state == State.Streaming || _state == State.Detected;
        /// <summary>
        /// Every write to RalvidorMessage appends to this string, so it grows for as long as the
        /// application runs.
        /// </summary>
        private string _ralvidorMessage { get; set; }    
        public string RalvidorMessage
        {
            get => _ralvidorMessage;
            set
            {
                _ralvidorMessage = value;
                OnPropertyChanged("RalvidorMessage");
            }
        }
        /// <summary>
        /// This is a plain auto-property with no notification, so code that sets it must raise
        /// SelectedSamplingRate itself, as the detect handler does.
        /// </summary>
        public double? SelectedSamplingRate { get; set; }
        public ObservableCollection<double> SamplingRates { get; set; }
        public ReferenceMode? SelectedReferenceMode { get; set; }
        public ObservableCollection<ReferenceMode> ReferenceModes { get; set; }
        public RalvidorMode SelectedRalvidorMode 
        { 
            get => _selectedRalvidorMode;
            set
            {
                if (_selectedRalvidorMode != value)
                {
                    _selectedRalvidorMode = value;
                    OnPropertyChanged("SelectedRalvidorMode");
                }
            }
        }  

        public MainWindowViewModel()
        {
            SelectedRalvidorMode = RalvidorMode.EEG;
            _ralvidorLSL = new RalvidorInterfaceRalvidorDeviceLSL();
            // The three device events are wired once, here. The same device object is reused for
            // every detect, start and stop.
            _ralvidorLSL.AddMessageEvent += _addMessageEventHandler;
            _ralvidorLSL.ImpedanceEvent += _impedanceEventHandler;
            _ralvidorLSL.DataAcquiredEvent += _dataAcquiredHandler;

            DetectCommand = new DelegateCommand(_detectCommandHandler);
            StartCommand = new DelegateCommand(_startCommandHandler);
            StopCommand = new DelegateCommand(_stopDisconnectCommandHandler);
            // Stopping and window closing share one handler, so closing the window also stops and
            // disconnects the device.
            OnClosingCommand = new DelegateCommand(_stopDisconnectCommandHandler);

            SamplingRates = new ObservableCollection<double>();
            ReferenceModes = new ObservableCollection<ReferenceMode>();
            RalvidorImpedanceVM = new RalvidorImpedanceViewModel();
        }

        private void _addMessageEventHandler(object sender, string message)
        {
            // Appending through the property setter raises RalvidorMessage each time, which makes
            // the window scroll to the newest line.
            RalvidorMessage += message + Environment.NewLine;
        }

        private void _impedanceEventHandler(object sender, List<Tuple<string, double>> data)
        {
            RalvidorImpedanceVM.UpdateChannels(data);
        }

        private void _dataAcquiredHandler(object sender, EventArgs e)
        {
            // Each acquired-data event starts a separate task, so _rotateCog may run on several
            // threads.
            Task.Factory.StartNew(_rotateCog);
        }

        private void _rotateCog()
        {
            _rotationCount++;

            // Only every tenth call turns the cog. For example, 100 calls give 10 turns of 10
            // degrees, so the angle reaches 100; it keeps growing and is never wrapped.
            if (_rotationCount < 10) 
                return;
            _rotationCount = 0;

            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                RotationAngle += 10;
            });
        }

        private void _detectCommandHandler()
        {
            // Returns silently on failure, leaving the state and lists unchanged.
            if (!_ralvidorLSL.Connect(true, out var properties))
                return;

            // The lists are only cleared by the stop handler, so detect adds to whatever they
            // already hold.
            foreach (var samplingRate in properties.SupportedSamplingRates)
                SamplingRates.Add(samplingRate);
            // The device default is used only if it is in the supported list, otherwise the first
            // entry is chosen. For example, rates {250, 500} with default 1000 select 250.
            SelectedSamplingRate = properties.SupportedSamplingRates.Contains(properties.DefaultSamplingRate) ?
                properties.DefaultSamplingRate : properties.SupportedSamplingRates[0];

            foreach(var referencyType in properties.SupportedReferenceTypes)
                ReferenceModes.Add(referencyType);   
            SelectedReferenceMode = ReferenceModes.Contains(properties.DefaultReferenceType)?
                properties.DefaultReferenceType : ReferenceModes[0];

            _state = State.Detected;

            OnPropertyChanged("SelectedSamplingRate");
            OnPropertyChanged("SelectedReferenceMode");
            OnPropertyChanged("IsDetected");
            OnPropertyChanged("IsDetectedOrAcquiring");
            // Detection ends disconnected; Start opens a new connection.
            _ralvidorLSL.Disconnect();
        }

        private void _startCommandHandler()
        {
            // Both selections must exist, and they only exist after a successful detect.
            if (!SelectedSamplingRate.HasValue || !SelectedReferenceMode.HasValue)
            {
                RalvidorMessage += "Select sampling rate / reference before connecting" + Environment.NewLine;
                return;
            }

            if (!_ralvidorLSL.Connect(false, out var properties))
            {
                RalvidorMessage += "Connection failed." + Environment.NewLine;                
                return;
            }
            _ralvidorLSL.Start(SelectedRalvidorMode, SelectedSamplingRate.Value, SelectedReferenceMode.Value);
            _state = State.Streaming;

            OnPropertyChanged("IsStarted");
            OnPropertyChanged("IsDetected");
            OnPropertyChanged("IsDetectedOrAcquiring");
            RalvidorMessage += "streaming..." + Environment.NewLine;

        }

        /// <summary>
        /// SelectedSamplingRate and SelectedReferenceMode keep their last values after the lists
        /// are cleared.
        /// </summary>
        public void _stopDisconnectCommandHandler()
        {
            _ralvidorLSL.StopAndDisconnect();
            _state = State.Ready;
            OnPropertyChanged("IsStarted");
            OnPropertyChanged("IsDetected");
            OnPropertyChanged("IsDetectedOrAcquiring");

            SamplingRates.Clear();
            ReferenceModes.Clear();
            RalvidorMessage += "Disconnected" + Environment.NewLine;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
