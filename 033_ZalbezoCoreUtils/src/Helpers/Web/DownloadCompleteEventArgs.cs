/*
 * Carries a finished download's error, or null on success.
 */
using System;

namespace Zalbezo.CoreUtils.Helpers.Web;

public class DownloadCompleteEventArgs : EventArgs
{
    public Exception Error { get; set; }
}
