namespace Ralvidor.Essentials
{
    using System.Diagnostics;

    /// <summary>
    /// Варианты измерения абсолютного времени
    /// </summary>
    public enum ProvidedTimeMode
    {
        /// <summary>
        /// высокоточный счетчик
        /// </summary>
        PerfomanceCounter,

        /// <summary>
        /// счетчик от старта записи
        /// </summary>
        Counter,

        /// <summary>
        /// абсолютное системное время
        /// </summary>
        SystemTime
    }

    /// <summary>
    /// Provides both absolute and high-precision time
    /// </summary>
    public class IndiferentTimeProvider
    {
        /// <summary>
        /// Created only in Start. Calling Stop or GetTime with PerfomanceCounter or Counter before
        /// Start would dereference null.
        /// </summary>
        Stopwatch watch;

        /// <summary>
        /// Record start date and time
        /// </summary>
        public System.DateTime StartDateTime { get; private set; }

        public IndiferentTimeProvider()
        {
        }

        /// <summary>
        /// Start DateTime provider
        /// </summary>
        public void Start(System.DateTime StartDateTime)
        {
            this.StartDateTime = StartDateTime;
            watch = new Stopwatch();
            watch.Restart();
        }

        /// <summary>
        /// Stop recording
        /// </summary>
        public void Stop()
        {
            watch.Stop();
        }

        /// <summary>
        /// Recorded elapsed time
        /// </summary>
        public System.DateTime GetTime(ProvidedTimeMode Mode)
        {
            // PerfomanceCounter and Counter add the time elapsed since Start; SystemTime is the
            // current system time.
            switch (Mode)
            {
                case ProvidedTimeMode.PerfomanceCounter:
                case ProvidedTimeMode.Counter:
                    return StartDateTime.AddMilliseconds(watch.ElapsedMilliseconds);
                case ProvidedTimeMode.SystemTime:
                    return System.DateTime.Now;
                default:
                    return StartDateTime;
            }
        }
    }
}
