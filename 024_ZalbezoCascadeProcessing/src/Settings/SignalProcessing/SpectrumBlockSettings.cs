/*
 * Settings for a spectrum block that adds an FFT overlap to the base spectrum settings and builds
 * a PowerSpectrumEngine with an FFT object from the services. Validate checks the overlap against
 * FFTLengthMs before handing over to the base validation. The connection check accepts any source
 * that has output labels and is not paged.
 */
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.SignalProcessing;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    public class SpectrumBlockSettings : SpectrumBlockBaseSettings
    {
        public override string Description
        {
            get
            {
                return "Calculates the spectrum of an input time domain data.\n" +
                    "Uses the last 'FFT Length (ms)' of time domain data to calculate the real time spectrum.\n" +
                    "Each FFT is overlapped by 'Overlap' milliseconds. Outputs a new spectrum every (FFT Length) - (Overlap) milliseconds'\n" +
                    "For example, if you use an FFT length of 1000ms and and overlap of 100ms, then a new spectrum will be generated every 900ms.\n" +
                    "The resulting frequency resolution is the inverse of FFT Length, i.e 1/(FFT Length).\n" +
                    "A one second (1000 ms) FFT length results in a 1 Hz resolution. 2 seconds FFT length means 0.5 Hz resolution e.t.c.\n" +
                    "If you increase the FFT length, your frequency resolution\u00A0gets better, but your time resolution to discriminate the events get worse.\n" +
                    "This block outputs the raw FFT result with magnitude and phases.\n" +
                    "Before the transfer, the time domain data is windowed using a Blackman-Harris Window.\n" +
                    "Output is scaled to 2/NFFT.";
            }
        }

        /// <summary>
        /// Overlap in milliseconds. Per the description, a new spectrum appears every FFT length
        /// minus overlap, so the defaults of 1000 and 960 give one every 40 ms.
        /// </summary>
        public int FFTOverlapMs { get; set; }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // The FFT object comes from services.CreateFFT, called once for each engine built.
            return new PowerSpectrumEngine(this, services.CreateFFT());
        }

        public override bool Validate(out string msg)
        {
            // The overlap must lie in [0, FFTLengthMs]; only then are the base rules applied, so
            // on success msg comes from the base.
            if (FFTOverlapMs > FFTLengthMs)
            {
                msg = "Overlap can not be larger then the FFT Length. It must be in the range [0,FFT Length].";
                return false;
            }
            if (FFTOverlapMs < 0)
            {
                msg = "Overlap can not be less than zero. It must be in the range [0,FFT Length].";
                return false;
            }
            return base.Validate(out msg);
        }

        public override void SetDefaults()
        {
            // Base defaults are applied first, then the FFT length and overlap are overwritten.
            base.SetDefaults();
            FFTLengthMs = 1000;
            FFTOverlapMs = 960;
        }

        public override CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {
            bool anyError = false;
            string errMessage = "";
            ProcessingBlockLabels inputLabels = fromBlock.OutputLabels;
            // Only null labels and paged format are rejected; the base connection check is never
            // called here.
            if (inputLabels == null)
            {
                anyError = true;
                errMessage = "This connection is not valid - incoming block is not ready for connection";
            }
            else if (inputLabels.DataFormat == BlockOutputDataFormat.EachElementIsAChannel)
            {
                anyError = true;
                errMessage = "Can not connect a block that outputs page formatted data to Spectrum Block";
            }
            return new CascadeConnectionError { AnyError = anyError, Message = errMessage };
        }
    }
}
