/*
 * Base for recording sinks that builds SaveFullPath when the RecordingSavePath play-time property
 * changes. The property value is used as the directory. The file name is SaveFileName, or, when
 * that is empty, the tag (or "Tag") with whitespace runs replaced by underscores plus "_" and the
 * block Id. Derived classes call this first and then change the .txt extension.
 */
using System.IO;
using System.Text.RegularExpressions;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class SaverBlockEngineBase : ProcessingBlockBase
    {
        #region constants
        public const string SavePathPropertyName = "RecordingSavePath";
        #endregion
        #region fields
        protected string SaveFileName;

        protected string SaveFullPath;

        #endregion
        public SaverBlockEngineBase(ProcessingBlockSettingsBase settings) : base(settings)
        {

        }
        public override void PlayTimePropertyChanged(string propertyName, object value)
        {

            if (propertyName.Equals(SavePathPropertyName))
            {
                var fileName = SaveFileName;
                if (fileName.IsNullOrEmpty())
                {
                    var tag = "Tag";
                    if (!Settings.Tag.IsNullOrEmpty())
                    {
                        tag = Settings.Tag;
                    }
                    // Example: tag "My Block" with Id 7 gives "My_Block_7". An empty tag gives
                    // "Tag_7".
                    fileName = Regex.Replace(tag, @"\s+", "_") + "_" + Settings.Id;
                }
                SaveFullPath = Path.Combine((string) value, fileName + ".txt");
            }
        }
    }
}
