/*
 * Window kinds for FFT, each with Description text. Cosine and CosineNG share the text "Cosine",
 * so the description alone does not tell them apart.
 */
using System.ComponentModel;

namespace Zalbezo.CoreUtils.SignalProcessing
{
    public enum FFTWindowType
    {
        [Description("Hanning")]
        Hanning,

        [Description("Hamming")]
        Hamming,

        [Description("Blackman")]
        Blackman,

        [Description("BlackmanHarris")]
        BlackmanHarris,

        [Description("BlackmanNuttall")]
        BlackmanNuttall,

        [Description("Barlett")]
        Barlett,

        [Description("BartlettHann")]
        BartlettHann,

        [Description("Cosine")]
        Cosine,

        [Description("Cosine")]
        CosineNG,

        [Description("None")]
        None
    }
}
