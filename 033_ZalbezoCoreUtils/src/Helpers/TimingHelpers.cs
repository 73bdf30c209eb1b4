/*
 * Timing utilities: a static list of timestamps that can be written to text files, and three
 * calculations that fit frame skipping, chunk sizes or timer periods to a device rate. The tick
 * list is process-wide and is created by the first AddTick.
 */
using System.Collections.Generic;

namespace Zalbezo.CoreUtils.Helpers
{
    public class TimingHelpers
    {
        public static List<double> Tics;
        
        public static void AddTick()
        {
            Tics ??= new List<double>();
            Tics.Add(Lsl.liblsl.local_clock());
        }

        public static void SaveTics()
        {
            if (Tics == null)
                return;
            double[] tics = Tics.ToArray();
            // Writes the raw ticks and their successive differences from Diff to files in the
            // working directory. The list is kept, not cleared.
            ArrayHelpers.SaveAsASCII(tics, "tics.txt");
            ArrayHelpers.SaveAsASCII(tics.Diff(), "diff.txt");
        }
        
        public static void AddTick(double tTime)
        {
            Tics ??= new List<double>();
            Tics.Add(tTime);
        }

        public static int CalcSkipFrames(double deviceFps, double desiredFps, out double realFps)
        {
            // Picks the largest divisor whose rate still reaches desiredFps. With device 60 and
            // desired 25, it tries 30 and then 20, falls below, steps back and returns 2 with
            // realFps 30. A device already slower than desired returns 1.
            int skipFrames = 1;
            realFps = deviceFps;
            while (true)
            {
                if (realFps < desiredFps)
                {
                    if (skipFrames > 1)
                        skipFrames--;
                    realFps = deviceFps / skipFrames;
                    break;
                }

                else
                {
                    skipFrames++;
                    realFps = deviceFps / skipFrames;
                }
            }

            return skipFrames;
        }

        public static int CalcSamplesPerChunk(int samplingRate, int desiredUpdatePeriod, out double realUpdatePeriod)
        {
            // Picks the largest sample count whose period does not exceed the desired
            // milliseconds. At 250 Hz (4 ms per sample) with 10 ms desired, 8 ms passes and 12 ms
            // is too long, so it returns 2 samples and 8 ms.
            double samplePeriod = 1000.0 / samplingRate;
            int samplesPerUpdate = 1;
            realUpdatePeriod = samplePeriod;
            while (true)
            {
                if (realUpdatePeriod > desiredUpdatePeriod)
                {
                    if (samplesPerUpdate > 1)
                        samplesPerUpdate--;

                    realUpdatePeriod = samplesPerUpdate * samplePeriod;
                    break;
                }

                else
                {
                    samplesPerUpdate++;

                    realUpdatePeriod = samplesPerUpdate * samplePeriod;
                }
            }

            return samplesPerUpdate;
        }

        public static int CalcTimerAndSamples(int samplingRate, int updatePeriod, out int samplesPerTick)
        {
            // The gcd gives the shortest whole-millisecond period that holds a whole number of
            // samples: 250 Hz gives 1 sample per 4 ms, and 300 Hz gives 3 samples per 10 ms.
            int gcd = MathHelpers.Gcd(1000, samplingRate);
            samplesPerTick = (samplingRate / gcd);
            int baseTime = 1000 / gcd; // Max frequency.

            // Unlike the two methods above, this one rounds up: a 4 ms base with a 10 ms request
            // gives 12 ms and 3 samples per tick.
            int nSkip = 1;
            while (true)
            {
                if ((nSkip * baseTime) >= updatePeriod)
                {
                    break;
                }
                nSkip++;
            }

            baseTime = baseTime * nSkip;
            samplesPerTick = samplesPerTick * nSkip;

            return baseTime;
        }
    }
}
