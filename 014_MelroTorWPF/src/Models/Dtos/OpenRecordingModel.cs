namespace MelroTor.WPF.Models.Dtos
{
    public class OpenRecordingModel
    {
        /// <summary>
        /// By default the user is asked to save changes before another file is opened.
        /// </summary>
        public OpenRecordingModel()
        {
            AskToSaveModification = true;
        }
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// Will ask the user to save the modified document 1st, before open xxxx.nff file.
        /// </summary>
        public bool AskToSaveModification
        {
            get;
            set;
        }
    }
}
