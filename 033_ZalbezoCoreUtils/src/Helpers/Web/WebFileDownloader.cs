/*
 * Downloads a web file to a local path and blocks the caller until it finishes. Download starts an
 * asynchronous WebClient transfer, then polls a lock-guarded completion flag every 200 ms. The
 * completion handler raises OnComplete and sets that flag, while the progress handler forwards
 * only rising percentages to OnProgress.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using Zalbezo.Common.DataTypes.Events;

namespace Zalbezo.CoreUtils.Helpers.Web;

public class WebFileDownloader
{
    /// <summary>
    /// Separate locks guard the completion flag shared with the polling loop and the last reported
    /// percentage shared by progress callbacks.
    /// </summary>
    private readonly object _lockComplete;
    private readonly object _lockProgress;

    private bool _complete;
    private int _lastPercentage;
    private readonly string _filePath;
    private readonly string _webAddress;

    public event EventHandler<ZalbezoProgressEventArgs> OnProgress;
    public event EventHandler<DownloadCompleteEventArgs> OnComplete;

    #region Constructor

    public WebFileDownloader(string webAddress, string localFilePath)
    {
        // Both arguments must be non-empty, and the exception names webAddress even when only the
        // path is empty.
        if (string.IsNullOrEmpty(webAddress) || string.IsNullOrEmpty(localFilePath))
            throw new ArgumentException("Web address or filename is null or empty", nameof(webAddress));

        _filePath = localFilePath;
        _webAddress = webAddress;

        _lockComplete = new object();
        _lockProgress = new object();
    }

    #endregion

    public void Download(bool overwriteExisting = false)
    {
        lock (_lockComplete)
        {
            // The flag is reset so that a second call on the same instance waits for its own
            // download.
            _complete = false;
        }

        _lastPercentage = 0;

        if (File.Exists(_filePath))
        {
            // With overwriteExisting false, an existing file counts as already downloaded:
            // progress 100 and a completion without error are raised, and no request is made.
            if (overwriteExisting)
            {
                File.Delete(_filePath);
            }
            else
            {
                // we've already got this document, so just return
                OnProgress?.Invoke(this, new ZalbezoProgressEventArgs {Message = "Percent", Percent = 100});
                OnComplete?.Invoke(this, new DownloadCompleteEventArgs {Error = null});
                return;
            }
        }

        var wc = new WebClient();
        var uri = new Uri(_webAddress);

        wc.DownloadProgressChanged += WcOnDownloadProgressChanged;
        wc.DownloadFileCompleted += WcOnDownloadFileCompleted;

        wc.DownloadFileAsync(uri, _filePath);

        bool complete;
        do
        {
            // Download does not return until the completion handler sets the flag, so a transfer
            // that never completes keeps the caller waiting.
            Thread.Sleep(200);
            lock (_lockComplete)
            {
                complete = _complete;
            }
        } while (!complete);

        wc.DownloadProgressChanged -= WcOnDownloadProgressChanged;
    }

    #region Eventhandlers
    private void WcOnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // OnComplete is raised before the flag is set, so its handlers finish before Download
        // returns; Error carries WebClient's failure or cancellation, or null on success.
        OnComplete?.Invoke(this, new DownloadCompleteEventArgs {Error = e.Error});

        lock (_lockComplete)
        {
            _complete = true;
        }
    }

    private void WcOnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        lock (_lockProgress)
        {
            // Only increases are forwarded, e.g. callbacks at 5, 5, 4 and 7 raise progress for 5
            // and 7 only.
            if (e.ProgressPercentage > _lastPercentage)
            {
                var message = $"{(string) e.UserState}    downloaded {e.BytesReceived} of {e.TotalBytesToReceive} bytes. {e.ProgressPercentage} % complete...";

                OnProgress?.Invoke(this, new ZalbezoProgressEventArgs { Message = message, Percent = e.ProgressPercentage });
                _lastPercentage = e.ProgressPercentage;
            }
        }
    }
    #endregion
}
