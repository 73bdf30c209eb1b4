/*
 * Redirects this process's Console.Out and Console.Error into two log files in a given directory,
 * appending to whatever they already hold. Install takes a lock and sets a flag, so only the first
 * call opens the files. Later calls return early, even when they pass a different directory.
 */
namespace NordeNix.Common.ML2Wrapper
{
  using System;
  using System.IO;
  using System.Text;

  public static class MatlabRuntimeOutputWorkaround
  {
    private static readonly object SyncRoot = new object();

    private static bool _installed;

    private static FileStream _nativeStdoutStream;

    private static FileStream _nativeStderrStream;

    private static StreamWriter _managedStdoutWriter;

    private static StreamWriter _managedStderrWriter;

    public static void Install(string logDirectory)
    {
      lock (SyncRoot)
      {
        // Every call after the first returns here without changing anything, so the first
        // directory passed wins for the life of the process.
        if (_installed)
          return;

        Directory.CreateDirectory(logDirectory);
        var nativeStdoutPath = Path.Combine(logDirectory, "matlab_native_stdout.log");
        var nativeStderrPath = Path.Combine(logDirectory, "matlab_native_stderr.log");
        _nativeStdoutStream = OpenNativeLogStream(nativeStdoutPath);
        _nativeStderrStream = OpenNativeLogStream(nativeStderrPath);
        // AutoFlush pushes each write to the file immediately. leaveOpen keeps the FileStream
        // alive even if the writer is disposed.
        _managedStdoutWriter = new StreamWriter(_nativeStdoutStream, Encoding.UTF8, 4096, leaveOpen: true) { AutoFlush = true };
        _managedStderrWriter = new StreamWriter(_nativeStderrStream, Encoding.UTF8, 4096, leaveOpen: true) { AutoFlush = true };

        // The Synchronized wrappers serialize writes from concurrent threads onto the single
        // writer behind each stream.
        Console.SetOut(TextWriter.Synchronized(_managedStdoutWriter));
        Console.SetError(TextWriter.Synchronized(_managedStderrWriter));
        _installed = true;
      }
    }

    private static FileStream OpenNativeLogStream(string path)
    {
      // FileShare.ReadWrite and Delete let other handles read, write or delete the log while it is
      // open here. OpenOrCreate plus the seek to the end makes new output append rather than
      // overwrite.
      var stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
      stream.Seek(0, SeekOrigin.End);
      return stream;
    }
  }
}
