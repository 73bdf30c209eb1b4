using System;

namespace Zalbezo.CascadeProcessing
{
    /// <summary>
    /// Carries an exception raised by a processing block together with the block's tag.
    /// </summary>
    public class BlockExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Tag of the block whose task raised the exception.
        /// </summary>
        public string BlockTag { get; set; }

        public Exception Ex { get; set; }
    }
}
