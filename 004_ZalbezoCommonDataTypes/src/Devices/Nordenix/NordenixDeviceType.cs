/*
 * Byte-backed device kind codes, so every value must fit in 0x00 to 0xFF. The codes are sparse and
 * grouped in ranges, so casting an arbitrary byte can give a value with no name.
 */
using System.Diagnostics.CodeAnalysis;

namespace Zalbezo.Common.DataTypes.Devices.Nordenix
{
    /// <summary>
    /// CA1720 flags identifiers holding type names; the suppression covers the word byte, which
    /// appears through the enum's byte base type.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "byte")]
    public enum NordenixDeviceType : byte
    {
        Host = 0x00,
        X1000RevA = 0x01,
        X1000RevB = 0x02,
        X1000RevC = 0x03,
        X1000RevA5V = 0x04,
        X1000RevB5V = 0x05,
        X3000PRevC = 0x06,

        Octavia = 0x21,
        OctaviaV6p5 = 0x22,

        XPulse_B = 0x31,

        Q20SigGen = 0x41,

        tDCS = 0x60,
        tDCSRevA = 0x61,
        tDCSRevB = 0x62,

        Genesis = 0x63,
        Genesis_A = 0x64,
        Genesis_B = 0x65,
        Genesis_C = 0x66,
        Genesis_D = 0x67,
        Photon = 0x70,

        HRVRevA = 0x80,
        HRVRevB = 0x81,

        EEG08RevC = 0xA0,

        EEG20RevA = 0xA1,
        EEG20RevB = 0xA2,
        EEG21 = 0xA3,
        EEG21RevA = 0xA4,
        EEG21RevK = 0xA5,
        EEG21RevM = 0xA6,
        Q21 = 0xA7,

        Eeg4Channel = 0xA8,
        Eeg8Channel = 0xA9,
        Eeg10Channel = 0xAA,
        Eeg12Channel = 0xAB,
        Eeg13Channel = 0xAC,
        Eeg15Channel = 0xAD,
        Zalbezo21 = 0xAE,
        Q21New = 0xAF,
        /// <summary>
        /// 0xB2 is declared here while 0xB0 and 0xB1 appear further down; declaration order has no
        /// effect on the values.
        /// </summary>
        Q21_50_Hz = 0xB2,
        qeeg8rev1M = 0xB3,
        qeeg8rev1L = 0xB4,

        Neuron4EEGHRV = 0xB0,
        Neuron4 = 0xB1,

        QCheck = 0xB8,
        QCheckPolyCase = 0xB9,

        X2000HRVRevA = 0xC0,
        X2000HRVRevB = 0xC1,
        X2000HRVRevC = 0xC2,

        Ralvidor = 0xD0,

        KarmaRx = 0xE0,
        KarmaRxProton = 0xE1,
        KarmaRprotonCog = 0xE2,

        AtlantisX_A = 0xE8,

        NordenixQ21 = 0xF0,
        NordenixQ21Alpha = 0xF1,
        NordenixQ21Beta = 0xF2,
        NordenixQ21BetaRc = 0xF3,
        NordenixQDevice = 0xF4,
        NordenixRoot = 0xF5,
        NCB = 0xF6
    }
}
