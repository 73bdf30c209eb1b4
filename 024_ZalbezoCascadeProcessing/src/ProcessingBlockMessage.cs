namespace Zalbezo.CascadeProcessing
{
    /// <summary>
    /// Command messages to processing block workers 
    /// </summary>
    public enum ProcessingBlockMessage
    {  
        /// <summary>
        /// Pause worker task
        /// </summary>
        Pause = 0,

        /// <summary>
        /// Resume worker task
        /// </summary>
        Resume = 1
    }

}
