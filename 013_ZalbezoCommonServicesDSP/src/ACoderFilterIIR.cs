/*
 * Builds per-channel IIR filtering from a settings pack. The constructor designs optional
 * high-pass, low-pass and mains notch stages. FilterInPlace or Filter then runs samples through
 * high-pass, low-pass and notch, in that order. With DC priming on, the first call per instance
 * first feeds the high-pass stage a constant run equal to the first sample.
 */
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using FilterMCoder;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.Common.Services.DSP
{
    public class ACoderFilterIIR : FilterIIRBase
    {
        private const int DCPrimingLength = 30;
        /// <summary>
        /// Set after the first priming run and never reset, so priming happens once per instance.
        /// </summary>
        private bool _primed;

        private readonly FilterMCoder.FilterMCoder _lpFilter;
        private readonly FilterMCoder.FilterMCoder _hpFilter;
        private readonly FilterMCoder.FilterMCoder _notchFilter;

        public ACoderFilterIIR(FilterPackIIRSettings settings, double fs) : base(settings, fs)
        {
            if (Settings.BandPassEnabled)
            {
                // A negative FMax or FMin leaves that stage null, and the null-conditional calls
                // below then skip it.
                if (Settings.FMax >= 0)
                {
                    _lpFilter = new FilterMCoder.FilterMCoder(fs);
                    _lpFilter.DesignLPFilter(Settings.FMax, 5);
                }

                if (Settings.FMin >= 0)
                {
                    _hpFilter = new FilterMCoder.FilterMCoder(fs);
                    _hpFilter.DesignHPFilter(Settings.FMin, 5);
                }
            }

            if (Settings.NotchType != NotchType.None)
            {
                _notchFilter = new FilterMCoder.FilterMCoder(fs);
                // Notch50Hz gives a 50 Hz notch; any other non-None type gives 60 Hz.
                _notchFilter.DesignNotchFilter(Settings.NotchType == NotchType.Notch50Hz ? 50 : 60, settings.NotchBandwidth, 6);
            }
        }

        public void FilterInPlace(double[] data)
        {
            if (Settings.BandPassEnabled)
            {
                if (Settings.DCPriming && !_primed)
                {
                    // The cast binds to SamplingRate before the multiply, so fs 250.7 gives 250 *
                    // 30 = 7500 constant samples. data must be non-empty here, since data[0] is
                    // read.
                    var primingCount = (int) SamplingRate * DCPrimingLength;
                    var priming = new double[primingCount];
                    for (var i = 0; i < primingCount; i++)
                    {
                        priming[i] = data[0];
                    }
                    _hpFilter?.FilterInPlace(priming);
                 
                    _primed = true;
                }
                _hpFilter?.FilterInPlace(data);
                _lpFilter?.FilterInPlace(data);

            }

            if (Settings.NotchType != NotchType.None)
            {
                _notchFilter.FilterInPlace(data);
            }
        }

        public override double[] Filter(double[] data)
        {
            double[] tmp;
            if (Settings.BandPassEnabled)
            {
                if (Settings.DCPriming && !_primed)
                {
                    // This path primes with 20 seconds' worth of samples instead of
                    // DCPrimingLength. The returned array is discarded, so only the stage's
                    // internal state can carry the effect.
                    var primingCount = (int)SamplingRate * 20;
                    var priming = new double[primingCount];
                    for (var i = 0; i < primingCount; i++)
                    {
                        priming[i] = data[0];
                    }
                    _hpFilter?.Filter(priming);
                    _primed = true;
                }
                // Without a high-pass stage, the later stages work on the array DeepCopy returns
                // rather than on data itself.
                tmp = _hpFilter?.Filter(data) ?? data.DeepCopy();
                _lpFilter?.FilterInPlace(tmp);
            
                if (Settings.NotchType != NotchType.None)
                {
                    _notchFilter.FilterInPlace(tmp);
                }
            }
            else if (Settings.NotchType != NotchType.None)
            {
                tmp =  _notchFilter.Filter(data);
            }
            else
            {
                // With every stage off, the caller's own array is returned.
                tmp = data;
            }

            return tmp;
        }
    }
}
