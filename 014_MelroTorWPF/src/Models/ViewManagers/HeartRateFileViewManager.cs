/*
 * Runs heart-rate-variability analysis on the open file's ECG data and relays the analysis
 * progress to the view. CalculateHeartRateStats creates a fresh temporary folder as the process
 * working folder and hooks progress forwarding. It builds the input from GetHeartData and
 * SamplingRate supplied by the base file view manager, runs the process, and then unhooks the
 * handler and deletes the folder.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using System;
using System.IO;
using System.Threading;
using Zalbezo.CoreUtils.Recording;
using Zalbezo.Common.WinServices;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using NordeNix.Common.ML2Wrapper;
using NordeNix.Common.ML2Wrapper.HRV;
using Zalbezo.Common.DataTypes.Events;
using MelroTor.Scenarios.Document;

namespace MelroTor.WPF.Models.ViewManagers
{
    public class HeartRateFileViewManager : FileViewManager
    {
        /// <summary>
        /// Holds the most recent analysis result and is overwritten on each call.
        /// </summary>
        private HRVAnalyzerOutputData _lastResult;

        public event EventHandler<ZalbezoProgressEventArgs> OnProgressEvent;

        public HeartRateFileViewManager(NFServices services) : base(services)
        {
        }

        public  HRVAnalyzerOutputData CalculateHeartRateStats(CancellationTokenSource tokenSource)
        {
            var path = Directory.CreateTempSubdirectory();
            var hrvProcess = new HRVProcess(new NFMatlabAnalysisInformationBase(){WorkingFolder = path.FullName,}, new MultimediaTimer());

            hrvProcess.ProgressEventHandler += HeartRateCalculatorOnOnProgressEvent;

            var heartData = GetHeartData();

            var input = new HRVAnalyzerInputData { SamplingRate = SamplingRate, Ecg = heartData};

            _lastResult = hrvProcess.RunProcess(null, input);

            hrvProcess.ProgressEventHandler -= HeartRateCalculatorOnOnProgressEvent;
            // Delete(true) removes the folder together with everything the process wrote into it,
            // so results must be taken from the returned object and not from files.
            path.Delete(true);
            return _lastResult;
        }

        /// <summary>
        /// Forwards the process's own sender and arguments unchanged.
        /// </summary>
        private void HeartRateCalculatorOnOnProgressEvent(object sender, ZalbezoProgressEventArgs e)
        {
            OnProgressEvent?.Invoke(sender, e);
        }
    }
}
