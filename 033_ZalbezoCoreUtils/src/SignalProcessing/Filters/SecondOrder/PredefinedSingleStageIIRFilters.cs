/*
 * Fixed filter choices named by kind, band-pass, notch, high-pass or low-pass, followed by
 * numbers. Values follow declaration order from 0, so inserting a member renumbers every later
 * one.
 */
namespace Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder
{
    public enum PredefinedSingleStageIIRFilters
    {
        BandPass_256_05_64,
        BandPass_250_05_64,
        BandPass_1000_05_64,
        Notch_250Hz_50Hz_3Hz,
        Notch_250Hz_60Hz_3Hz,
        Notch_256Hz_50Hz_3Hz,
        Notch_256Hz_100Hz_3Hz,
        Notch_256Hz_60Hz_3Hz,
        Notch_500Hz_60Hz_3Hz,
        HighPass_128_0p16Hz,
        LowPass_10Hz_1Hz,
        LowPass_10Hz_0p1Hz,
        LowPass_10Hz_0p2Hz,
        LowPass_10Hz_0p4Hz,
        LowPass_10Hz_0p6Hz,
        LowPass_10Hz_0p8Hz,
        LowPass_10Hz_2Hz,
        LowPass_10Hz_3Hz,
        LowPass_10Hz_4Hz
    }
}
