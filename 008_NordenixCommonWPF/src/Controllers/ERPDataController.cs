using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.ERPProcessing;
using System.IO;
using System.IO.Compression;

namespace Nordenix.Common.WPF.Controllers
{
    /// <summary>
    /// Binds the base ERP document logic to one temp folder, which holds the per-task files and the
    /// unzip folder.
    /// </summary>
    public class ERPDataController : ErpDocumentControllerBase
    {
        public string TempFolder { get; }
        public ERPDataController(string tempFolder)
        {
            TempFolder = tempFolder;
            // The temp folder is created up front because saving and opening write into it.
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(TempFolder);
        }

        public void SaveERPData(string filePath, SessionData sessionData)
        {
            // These three file names must stay the same as those used by AudioTaskFilePath,
            // VisualTaskFilePath and MixedTaskFilePath below.
            string audioOutputFilePath = System.IO.Path.Combine(TempFolder, "AudioTask.xdf");
            string visualOutputFilePath = System.IO.Path.Combine(TempFolder, "VisualTask.xdf");
            string mixedOutputFilePath = System.IO.Path.Combine(TempFolder, "MixedTask.xdf");
            //save to the xef temp. zip has to happen in the document controller part, so the zip file is set to false here.
            base.SaveERPData(false, filePath, sessionData, TempFolder, audioOutputFilePath, visualOutputFilePath, mixedOutputFilePath);
        }

        /// <summary>
        /// Gets the audio file path for processing.
        /// </summary>
        public string AudioTaskFilePath => System.IO.Path.Combine(TempFolder, "AudioTask.xdf");

        /// <summary>
        /// Gets the visual file path for processing.
        /// </summary>
        public string VisualTaskFilePath => System.IO.Path.Combine(TempFolder, "VisualTask.xdf");

        /// <summary>
        /// Gets the mixed file path for processing.
        /// </summary>
        public string MixedTaskFilePath => System.IO.Path.Combine(TempFolder, "MixedTask.xdf");
        /// <summary>
        /// Derived path, for example TempFolder "C:\t" gives "C:\t\Unzip".
        /// </summary>
        public string UnzipFolder => System.IO.Path.Combine(TempFolder, "Unzip");
        public SessionData OpenERPData(string filePath)
        {
            // The unzip folder is created before opening, so the base class can extract into it.
            Directory.CreateDirectory(UnzipFolder);
            // The base method's extra out value is thrown away here.
            return base.OpenERPData(filePath, TempFolder, UnzipFolder, out _);
        }
     

    }
}
