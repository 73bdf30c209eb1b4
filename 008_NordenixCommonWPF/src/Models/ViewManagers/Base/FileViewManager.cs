/*
 * Gives file-mode views access to a loaded recording by passing each call through to the document,
 * patient, data-processing and settings services it inherits, and reports itself as not live.
 * Power analysis depends on call order. The window selection stored by SetWindowSelection is read
 * back when CalculatePowerAnalysis runs. Head maps and the z-score export then draw on that same
 * power calculator.
 */
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.PowerProcessing;
using MelroTor.Persistence.Interfaces;
using MelroTor.Presenter.Models;
using MelroTor.Scenarios.Document.Calculators;
using System.Collections.Generic;
using System.Linq;
using Nordenix.Arction.Control.Helpers;
using Nordenix.Arction.Control.Models.Dtos.Markers;
using Nordenix.Common.WPF.Helpers;
using Accord;
using Zalbezo.Common.Services.DSP;
using System.IO;
using System.Threading;
using Nordenix.Common.WPF.Models.DocumentManagers;

namespace Nordenix.Common.WPF.Models.ViewManagers.Base
{
    public class FileViewManager : NFViewManagerBase
    {
        
        public override bool? isLiveManager => false;
        public FileViewManager(NFServices services) : base(services)
        {
            
        }

        #region public properties and methods

        /// <summary>
        /// True when the patient service finds a record matching all four of id, first name, last
        /// name and birth date; a null from the lookup gives false.
        /// </summary>
        public bool CheckPatient(PatientInformation patientInformation)
        {
            return Services.PatientService.Get(patientInformation.PatientId, patientInformation.FirstName, patientInformation.LastName,
                       patientInformation.DateOfBirth) !=
                   null;

        }
        public int GetTotalTimeLength()
        {
            return Services.DocumentService.GetTotalTimeLength();
        }
        public int TotalSampleCount => Services.DocumentService.GetTotalNumberOfSamples();

        public PatientInformation GetPatientInfo()
        {
            return Services.DocumentService.GetPatientInformation();
        }
        
        public List<double[]> GetAllChannelData()
        {
            return Services.DocumentService.GetRawData();
        }
        
        public List<double[]> GetAllChannelData(bool includeHR)
        {
            return Services.DocumentService.GetRawData(includeHR);
        }

        public double[] GetHeartData()
        {
            return Services.DocumentService.GetHeartData();
        }
        
        public void FlipData()
        {
            Services.DocumentService.FlipData();
        }

        /// <summary>
        /// Reads a recording straight from the given path and does not touch the recording loaded
        /// in the document service.
        /// </summary>
        public NFXDocument GetNFXFromFile(string path)
        {
            return NordenixDocumentReader.GetRecordingFromFilePath(path);
        }
        
        /// <summary>
        /// For selection action and Power information
        /// </summary>
        /// <param name="selection"></param>
        public void SetWindowSelection(WindowedSelection selection)
        {
            Services.DocumentService.SetWindowSelection(selection);
        }
        /// <summary>
        /// In Seconds
        /// </summary>
        public int TotalTimeLength => Services.DocumentService.GetTotalTimeLength();
        /// <summary>
        /// Each argument falls back on its own to the document's current annotations or markers
        /// when null, so a caller may pass one list and let the other default.
        /// </summary>
        public List<AnnotationDto> GetAnnotations(NFAnnotations input = null, NFMarkerLabelList inputMarkers = null)
        {
            return DocumentHelper.GetAnnotationDtos(input ?? Services.DocumentService.GetAnnotations(),
                inputMarkers ?? Services.DocumentService.GetMarkers());
        }
        
        /// <summary>
        /// A selection of 0 to 0 counts as no selection and yields null. For example, From 0, To 0
        /// gives null, while From 0, To 500 gives a window with those indexes.
        /// </summary>
        protected FreeSelectionInformation GetFreeSelectionInformation()
        {
            var selection = Services.DocumentService.GetWindowedSelection();
            FreeSelectionInformation selectedWindow;
            if (selection.From == 0 && selection.To == 0)
            {
                selectedWindow = null;
            }
            else
            {
                selectedWindow = new FreeSelectionInformation
                {
                    FromIndex = selection.From,
                    ToIndex = selection.To
                };
                
            }
            
            return selectedWindow;
        }
        /// <summary>
        /// Rebuilt on every read from the current montage output view with the heart-rate channel
        /// left out; the names are the values of the returned map, in its enumeration order.
        /// </summary>
        public string[] ChannelNamesForSpectrumInFileMode => Services.DocumentService.GetChannelNames(new Common.CascadeProcessing.MontageOutputSetting()
        {
            OutputView = Services.DataProcessingService.MontageOptions.OutputSetting.OutputView,
            IncludeHR = false
        }).Values.ToList().ToArray();

        /// <summary>
        /// Reads the stored window selection first, so SetWindowSelection must come before this
        /// call for a selection to apply; each run gets a new DSP service, and the token source
        /// lets the caller cancel it.
        /// </summary>
        protected void CalculatePowerAnalysis(CancellationTokenSource cancellationTokenSource)
        {
            var freeSelection = GetFreeSelectionInformation();
            Services
                .DocumentService.PowerAnalysisCalculator.Calculate(freeSelection, new ADSPService(),
                    cancellationTokenSource);
 
        }
        public void ResetPowerAnalysis()
        {
            Services.DocumentService.PowerAnalysisCalculator.ResetCalculation();
        }
        
        /// <summary>
        /// Gender is found by comparing the patient record's gender text with the female value. The
        /// file is replaced if present and holds an int channel count, an int map count, then each
        /// map's channel data in order; the channel count comes from the first map alone.
        /// </summary>
        public void SaveAllZScoresToBinaryFile(string zScoresFilePath, bool useGenderAwareZScores)
        {
            var patientInformation = GetPatientInformation();
            var multiHeadMapData  = 
                    GetHeadMaps(HeadMapType.RelativePower, isZScore: true,includeGridData: false, useGenderAwareZScores,
                    isFemale: patientInformation.Gender == Zalbezo.Common.DataTypes.Enums.GenderType.Female.ToString());
            var numChans = multiHeadMapData[0].ChannelData.Length;

            using (var writer = new BinaryWriter(File.Open(zScoresFilePath, FileMode.Create)))
            {
                writer.Write(numChans);
                writer.Write(multiHeadMapData.Count);
                foreach (var headMap in multiHeadMapData)
                {
                    writer.Write(headMap.ChannelData);
                }
            }
           
        }

        /// <summary>
        /// Gathers the z-score condition, montage type, age at recording and configured z-score
        /// range from the services. It passes them with the caller's flags to the head-map helper,
        /// together with the calculator that CalculatePowerAnalysis runs.
        /// </summary>
        public MultiHeadMapData GetHeadMaps(HeadMapType headMapType, bool isZScore, bool includeGridData, bool useGenderAwareZScores, bool isFemale)
        {
            return HeadMapHelper.GetHeadMaps(
                headMapType, isZScore, includeGridData, 
                Services.DocumentService.PowerAnalysisCalculator,
                Services.DocumentService.GetZScoreCondition(), 
                Services.DataProcessingService.GetFilteringAndMontageOptions().MontageSettings.MontageType,
                Services.DocumentService.PatientAgeAtRecording,
                Services.SettingsService.ZScoreRange,
                useGenderAwareZScores,
                isFemale);
        }

        public bool IsDataFlipped()
        {
            return Services.DocumentService.IsDataFlipped();
        }

        #endregion
    }
}
