/*
 * Runs an external application on a dedicated thread, lets a caller cancel it, and reports its
 * progress while it runs. A subclass supplies the three steps: PrepareData before the run,
 * RunAlienApplication on the worker thread, and GetResults after an empty-string result. The
 * tracker and the application talk only through two files in WorkingDirectory. A timer polls
 * ProgressBar.dat and raises ProgressEventHandler, and on cancellation StopCommand.dat is written
 * and the worker gets up to ten seconds to end. The constructor wipes and recreates
 * WorkingDirectory, so anything left there earlier is lost.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Events;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CoreUtils
{
    public abstract class ExternalLongProcessTracker<T1, T2> where T2: class
    {
        /// <summary>
        /// Fires TimerOnElapsed every 1008 ms, from Start in RunProcess until Stop on completion or
        /// cancel.
        /// </summary>
        private readonly IZalbezoTimer _timer;
        private readonly string _progressFilePath;
        private readonly string _stopCommandFilePath;

        protected readonly string WorkingDirectory;

        protected abstract void PrepareData(T1 data);
        /// <summary>
        /// Runs on the worker thread. An empty string means success, text containing "Cancel" means
        /// the application stopped on request, and any other text becomes an exception message.
        /// </summary>
        protected abstract string RunAlienApplication();
        protected abstract Task<T2> GetResults();

        /// <summary>
        /// A null from getProgress (file busy) raises no event, so a locked progress file just
        /// skips one tick.
        /// </summary>
        private void TimerOnElapsed(object sender, EventArgs e)
        {
            var progressInfo = getProgress();

            if (progressInfo != null)
            {
                ProgressEventHandler?.Invoke(this,
                                             new ZalbezoProgressEventArgs
                                             {
                                                 Percent = progressInfo.Percent,
                                                 Message = progressInfo.Message
                                             });
            }
        }

        /// <summary>
        /// Writes the int 1 as four bytes. It is skipped when WorkingDirectory no longer exists,
        /// where FileStream would otherwise fail.
        /// </summary>
        private void _setStopCommandFile()
        {
            if (!Directory.Exists(WorkingDirectory)) return;

            using (FileStream fileStream = new FileStream(_stopCommandFilePath, FileMode.Create))
            using (BinaryWriter writer = new BinaryWriter(fileStream))
            {
                writer.Write(1);
            }
        }

        /// <summary>
        /// Expected layout is an Int32 percent, an Int32 character count, then that many characters
        /// decoded by BinaryReader's default UTF-8. A missing file gives Percent 0 and
        /// "Starting...". Any other IOException, such as the file being mid-write, gives null, and
        /// other exceptions propagate.
        /// </summary>
        private ProgressDataFileInfo getProgress()
        {
            var progressFileInfo = new ProgressDataFileInfo();

            try
            {
                using (var fileStream = new FileStream(_progressFilePath, FileMode.Open, FileAccess.Read))
                using (var reader = new BinaryReader(fileStream))
                {
                    progressFileInfo.Percent = reader.ReadInt32();
                    int length = reader.ReadInt32();
                    progressFileInfo.Message = new string(reader.ReadChars(length));
                }
            }
            catch (Exception ex)
            {
                // FileNotFoundException derives from IOException, so it must be tested first or it
                // would fall into the null case.
                if (ex is FileNotFoundException)
                {
                    progressFileInfo.Message = "Starting...";
                }
                else if (ex is IOException)
                {
                    progressFileInfo = null;
                }
                else
                {
                    throw;
                }
            }

            return progressFileInfo;
        }

        /// <summary>
        /// IO errors on either delete are swallowed so cleanup never aborts a run or its
        /// cancellation. The second delete runs even if the first one failed.
        /// </summary>
        private void _deleteCommunicationFiles()
        {
            try
            {
                File.Delete(_progressFilePath);
            }
            catch (Exception ex)
            {
                if (!(ex is FileNotFoundException || ex is IOException))
                {
                    throw;
                }
            }

            try
            {
                File.Delete(_stopCommandFilePath);
            }
            catch (Exception ex)
            {
                if (!(ex is FileNotFoundException || ex is IOException))
                {
                    throw;
                }
            }
        }

        protected ExternalLongProcessTracker(string workingDirectory, IZalbezoTimer timer)
        {
            _timer = timer;
            _timer.Interval = 1008;
            _timer.Elapsed += TimerOnElapsed;

            WorkingDirectory = workingDirectory;

            try
            {  // remove old working directory content
                // The recursive delete removes everything under WorkingDirectory, not only the two
                // communication files.
                if (Directory.Exists(WorkingDirectory))
                    Directory.Delete(WorkingDirectory, true);

                Directory.CreateDirectory(WorkingDirectory); // make new working directory
            }
            catch (Exception e)
            {
                // Any failure to clear or create the directory, such as a file held open, is
                // rewrapped through ExceptionHelper with guidance text.
                throw ExceptionHelper.CreateNFException("Can not write to working directory. Make sure that only one instance of analysis is running. Close any windows explorer windows that may be open in the working folder. Also close any files that you have opened in that folder."
                                                      , e, true, false);
            }

            _progressFilePath = Path.Combine(WorkingDirectory, "ProgressBar.dat");
            _stopCommandFilePath = Path.Combine(WorkingDirectory, "StopCommand.dat");
        }

        public event EventHandler<ZalbezoProgressEventArgs> ProgressEventHandler;

        /// <summary>
        /// Blocks the calling thread, polling every 100 ms, until the worker ends or cts is
        /// cancelled. Returns null when cancelled before or during the run or when the application
        /// reports "Cancel"; otherwise it returns GetResults or throws.
        /// </summary>
        public T2 RunProcess(CancellationTokenSource cts, T1 argument)
        {
            if (cts != null && cts.IsCancellationRequested) return null; //cancelled before starting

            PrepareData(argument);
            _timer.Start();

            _deleteCommunicationFiles();

            string appResult = "";
            Exception threadException = null;
            // The lambda captures appResult and threadException, which are read only after IsAlive
            // turns false, once the worker has finished writing them.
            var runAlien = new Thread(() =>
                                      {
                                          try
                                          {
                                              appResult = RunAlienApplication();
                                          }
                                          catch (Exception ex)
                                          {// if there was an exception we throw it in the parent thread at the end
                                              threadException = ex;
                                          }
                                      })
                           {Priority = ThreadPriority.Highest};
            runAlien.Start();

            while (true)
            {
                if (cts != null && cts.IsCancellationRequested)//Cancel has been clicked
                {
                    _timer.Stop();
                    _setStopCommandFile();

                    bool cancelled = false;
                    // 100 checks of 100 ms give the application about ten seconds to see
                    // StopCommand.dat and exit.
                    for (int i = 0; i < 100; i++) //10 seconds wait until the analysis exe stops
                    {
                        if (!runAlien.IsAlive)
                        {
                            cancelled = true;
                            break;
                        }
                        Thread.Sleep(100);
                    }

                    // Interrupt only takes effect if the worker is blocked in a wait, sleep or
                    // join.
                    if (!cancelled)
                        runAlien.Interrupt();


                   _deleteCommunicationFiles();
                    return null;
                }

                if (!runAlien.IsAlive) break;

                Thread.Sleep(100);
            }
            
            _deleteCommunicationFiles();

            _timer.Stop();

            // Exceptions caught on the worker are rethrown here on the caller's thread, after the
            // files are cleaned and the timer is stopped.
            if (threadException != null)
                throw threadException;
            
            if (appResult.IsNullOrEmpty())// does not come back if analysis process finishes without an error
                return GetResults().Result;

            // A case-sensitive substring test, so "Cancelled by user" matches but "cancel" does
            // not.
            if (appResult.Contains("Cancel"))
            {
                // Marks the caller's token cancelled, so the caller sees the same state as after a
                // user cancel.
                cts?.Cancel();
                return null;
            }
            
            throw new Exception(appResult);
        }
    }
}
