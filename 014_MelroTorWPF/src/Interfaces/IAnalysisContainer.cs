namespace MelroTor.WPF.Interfaces
{
    /// <summary>
    /// Currently implemented to handle tracking how often users open the analysis window
    /// </summary>
    public interface IAnalysisContainer
    {
        /// <summary>
        /// Called each time the analysis window opens, so it may run many times per session.
        /// </summary>
        void LogAnalysisWindowOpened();
    }
}
