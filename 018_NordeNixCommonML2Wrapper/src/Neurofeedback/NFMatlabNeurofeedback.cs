/*
 * Connects the neurofeedback feature to a compiled MATLAB library. NordenixNeurofeedback fits the
 * shared analyzer base but carries no data: its settings file holds only a header value, and its
 * result is a new empty object. NFMatlabNFBLib implements INFBCalculation over one static library
 * instance, which Wakeup or a session loader creates lazily. Error texts from the library are
 * either thrown as ApplicationException or handed back as strings. Numeric outputs, float or
 * double, are converted to double[,].
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Nordenix.CoreUtils.Neurofeedback;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Matlab;
using MathWorks.MATLAB.NET.Arrays;
using WelleRia;
using Accord.Math;

namespace NordeNix.Common.ML2Wrapper.Neurofeedback
{
    // ReSharper disable InconsistentNaming
    public class NordenixNeurofeedbackInputData
    {
    }

    public class NordenixNeurofeedbackOutputData
    {
        public NordenixNeurofeedbackOutputData()
        {
        }
    }

    public class NordenixNeurofeedback : NordenixMatlabAnalyzerBase<NordenixNeurofeedbackInputData, NordenixNeurofeedbackOutputData>
    {
        public NordenixNeurofeedback(NFMatlabAnalysisInformationBase information, Zalbezo.CoreUtils.Interfaces.IZalbezoTimer timer)
            : base(information, timer)
        {
        }

        protected override void NFPrepareData(NordenixNeurofeedbackInputData data)
        {
            var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "NFNeurofeedbackSettings.bin");
            _createSettingsFile(filePath, data);
        }

        /// <summary>
        /// Only the header value is written. The input type has no fields, so inputData adds
        /// nothing.
        /// </summary>
        private void _createSettingsFile(string settingsFilePath, NordenixNeurofeedbackInputData inputData)
        {
            using var stream = new FileStream(settingsFilePath, FileMode.Create);
            using var writer = new BinaryWriter(stream);
            writer.Write(6285);
        }

        protected override async Task<NordenixNeurofeedbackOutputData> GetNFMatlabResults()
        {
            // The output stream is obtained and disposed, but nothing is read from it. The result
            // is a new empty object.
            await using var stream = await FileSystemHelper.TryGetFileStreamAsync(OutputFilePath);
            var reader = new BinaryReader(stream);
            return new NordenixNeurofeedbackOutputData();
        }

        protected override string RunAlienApplication()
        {
            // No compiled routine runs the neurofeedback analysis.
            throw new NotSupportedException();
        }
    }

    // ReSharper restore InconsistentNaming

    public class NFMatlabNFBLib : INFBCalculation
    {
        /// <summary>
        /// Static, so every NFMatlabNFBLib shares one library instance. Only Wakeup,
        /// LoadPreviousSession and LoadMultipleSessions create it, so one of them must run before
        /// the other methods.
        /// </summary>
        private static NordenixMatlabLibClass _mlObj;
        /// <summary>
        /// Set by LoadMultipleSessions and read by CompareMeasureAcrossSessions to find
        /// NFBComparisonOutput.bin.
        /// </summary>
        private string _comparisonWorkingFolder;

        public System.Collections.Generic.List<string> Wakeup()
        {
            _mlObj ??= new NordenixMatlabLibClass();
            // An error message comes back as a char or string array. Any other result type, or an
            // empty text, leaves error empty and counts as success.
            var result = _mlObj.NFBLAB_WakeUp();
            var error = "";
            if (result is MWCharArray charArray) error = charArray.ToString();
            if (result is MWStringArray stringArray) error = stringArray.ToString();
            if (!CollectionHelper.IsNullOrEmpty(error))
            {
                throw new System.ApplicationException(error);
            }

            // The labels come from NFBWakeOutputData.Read, not from the routine's return value.
            var res = new NFBWakeOutputData();
            res.Read();
            return res.Labels;
        }

        public string CalculateBaselineParams(string xdfPath, out double[,] stats)
        {
            // The 2 asks for two outputs: res[0] is the error text and res[1] the statistics
            // matrix. Unlike Wakeup, the error is returned, not thrown, and stats is filled before
            // the error is looked at.
            var res = _mlObj.NFBLAB_CalculateBaselineParams(2, xdfPath);
            var array = (MWNumericArray) res[1];
            if (array.IsFloat)
            {
                stats = ((float[,])array.ToArray()).ToDouble();
            }
            else
            {
                stats = (double[,])array.ToArray();
            }

            var error = "";
            var result = res[0];
            if (result is MWCharArray charArray) error = charArray.ToString();
            if (result is MWStringArray stringArray) error = stringArray.ToString();
            return error;
        }

        public string UpdateSlowActivityBand(double fMin, double fMax, out double[,] stats)
        {
            // The band is passed as a numeric array holding fMin then fMax, e.g. 8 and 12 send [8
            // 12]. The two outputs are laid out as in CalculateBaselineParams.
            var res = _mlObj.NFBLAB_UpdateSettings2(2, new MWNumericArray(new[] { fMin, fMax }));
            var array = (MWNumericArray)res[1];
            if (array.IsFloat)
            {
                stats = ((float[,])array.ToArray()).ToDouble();
            }
            else
            {
                stats = (double[,])array.ToArray();
            }

            // Only a char array error is accepted here. Any other type fails the cast with
            // InvalidCastException.
            var error = (MWCharArray)res[0];
            return error.ToString();
        }

        public void LoadPreviousSession(string baselineXDFPath, string sessionXDFPath, string originalNFXFilePath)
        {
            // initialize matlab only when needed (lazy init)
            _mlObj ??= new NordenixMatlabLibClass();
            
            var result = _mlObj.NFBLAB_LoadPreviousSession(baselineXDFPath, sessionXDFPath, originalNFXFilePath);
            var error = "";
            if (result is MWCharArray charArray) error = charArray.ToString();
            if (result is MWStringArray stringArray) error = stringArray.ToString();
            if (!CollectionHelper.IsNullOrEmpty(error))
            {
                throw new System.ApplicationException(error);
            }
        }

        public void LoadMultipleSessions(string workingFolder, string[] originalNFXPaths)
        {
            _comparisonWorkingFolder = workingFolder;
            _mlObj ??= new NordenixMatlabLibClass();
            // MATLAB cell arrays are 1-based, so path i goes into column i + 1 of a one-row cell
            // array. Three paths fill columns 1 to 3.
            var pathsCellArray = new MWCellArray(1, originalNFXPaths.Length);
            for (var i = 0; i < originalNFXPaths.Length; i++)
            {
                pathsCellArray[1, i + 1] = new MWCharArray(originalNFXPaths[i]);
            }

            var result = _mlObj.NFBLAB_LoadMultipleSessions(workingFolder, pathsCellArray);
            var error = "";
            if (result is MWCharArray charArray)
                error = charArray.ToString();
            if (result is MWStringArray stringArray) 
                error = stringArray.ToString();
            if (!CollectionHelper.IsNullOrEmpty(error))
            {
                throw new System.ApplicationException(error);
            }
        }

        /// <summary>
        /// Zero-based indices become the one-based numbers written to the settings file: iFeedback
        /// 0 and iMeasure 2 become FeedbackNo 1 and MeasureNo 3. The routine gets these settings
        /// only through MeasureSetting.bin, which is closed before the routine runs.
        /// </summary>
        public NFBComparisonResult CompareMeasureAcrossSessions(NFBProtocol protocol, int iFeedback, int iMeasure)
        {
            var settings = new NFBMeasureSetting {
                Protocol = protocol,
                FeedbackNo = iFeedback + 1,
                MeasureNo = iMeasure + 1
            };
            var settingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MeasureSetting.bin");
            using (var stream = new FileStream(settingPath, FileMode.Create))
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(7312);
                writer.Write(1); // version 1
                settings.Serialize(writer);
            }
            
            
            // LoadMultipleSessions must have run first, so that _mlObj exists and
            // _comparisonWorkingFolder names the folder holding NFBComparisonOutput.bin.
            var result = _mlObj.NFBLAB_CompareMeasureAcrossSessions();
            var error = "";
            if (result is MWCharArray charArray) error = charArray.ToString();
            if (result is MWStringArray stringArray) error = stringArray.ToString();
            if (!CollectionHelper.IsNullOrEmpty(error))
            {
                throw new ApplicationException(error);
            }

            using var outputStream = new FileStream(Path.Combine(_comparisonWorkingFolder, "NFBComparisonOutput.bin"), FileMode.Open);
            using var reader = new BinaryReader(outputStream);

            // After the header, an int flag above zero means a result follows. Otherwise the
            // method returns null.
            if (reader.ReadInt32() != 3975) throw new InvalidDataException("Header mismatch");

            if (reader.ReadInt32() > 0) {
                var res = new NFBComparisonResult();
                res.Deserialize(reader);
                return res;
            }

            return null;
        }

        public double[,] SendBaselineData(double[,] chunk)
        {
            // The chunk is passed through an explicit conversion to MWNumericArray. The single
            // output is returned as double[,], widened from float when needed.
            var res = _mlObj.NFBLAB_SendBaselineData((MWNumericArray)chunk);
            var array = (MWNumericArray)res;
            return array.IsFloat ? ((float[,])array.ToArray()).ToDouble() : (double[,])array.ToArray();
        }

        public double[,] SendSessionData(double[,] chunk, out double[,] chunkFilteredReferenced, out double[,] chunkClean)
        {
            // Asks for three outputs, in this order: the filtered and referenced chunk, the
            // cleaned chunk and the feedback value. Unlike the other methods, an output that is
            // neither float nor double throws InvalidDataException.
            var res = _mlObj.NFBLAB_SendSessionData(3, (MWNumericArray)chunk);
            var filtRef = (MWNumericArray)res[0];
            if (filtRef.IsFloat)
                chunkFilteredReferenced = ((float[,])filtRef.ToArray()).ToDouble();
            else if (filtRef.IsDouble)
                chunkFilteredReferenced = (double[,])filtRef.ToArray();
            else
                throw new InvalidDataException("chunkFiltRef not float or double");

            var clean = (MWNumericArray)res[1];
            if (clean.IsFloat)
                chunkClean = ((float[,])clean.ToArray()).ToDouble();
            else if (clean.IsDouble)
                chunkClean = (double[,])clean.ToArray();
            else
                throw new InvalidDataException("chunkClean not float or double");
            var feedbackValue = (MWNumericArray)res[2];
            if (feedbackValue.IsFloat)
                return ((float[,])feedbackValue.ToArray()).ToDouble();
            if (feedbackValue.IsDouble)
                return (double[,])feedbackValue.ToArray();

            throw new InvalidDataException("feedback value not scalar float or double");
        }
    }
}
