/*
 * Holds the whole stimulation setup of one stim cycle as a single flat row. It has four Mag stim
 * units (Primary to Fourth), each with four channels of five settings, and then four current stim
 * units of thirteen settings each: 80 plus 52 setting columns. Every setting is nullable, so a row
 * can leave any value unset instead of forcing zero or false. The unit prefixes match the
 * description fields of TreatmentTableDescription.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace MelroTor.Data.Entities;

/// <summary>
/// A plain data row with no methods or checks, so values such as a negative frequency or an unknown
/// waveform code are not rejected by this type.
/// </summary>
public class ProtocolStimSetupTable : IEntity
{
    public int Id { get; set; }

    /// <summary>
    /// Integer link to a treatment table with no navigation property beside it, so the related row
    /// has to be fetched by this value and cannot be reached through the entity.
    /// </summary>
    public int TreatmentTableId { get; set; }

    /// <summary>
    /// Position of the cycle in its table; nothing in this class stops two rows with the same
    /// TreatmentTableId from sharing an index.
    /// </summary>
    public int StimCycleIndex { get; set; }

    public string StimCycleName { get; set; }

    /// <summary>
    /// Enable is bool?, so null is a third state, distinct from false, that readers must handle.
    /// </summary>
    public bool? PrimaryMagStimCh1Enable { get; set; }

    /// <summary>
    /// Waveform is a raw int? rather than an enum like those Patient uses, so any integer can be
    /// stored here.
    /// </summary>
    public int? PrimaryMagStimCh1WaveformType { get; set; }

    /// <summary>
    /// Frequency is a double, so fractional rates such as 0.5 Hz fit, unlike the int fields beside
    /// it.
    /// </summary>
    public double? PrimaryMagStimCh1FreqHz { get; set; }

    /// <summary>
    /// Whole milliseconds as int?: int.MaxValue is 2,147,483,647 ms, about 24.8 days, so range is
    /// no limit, but 0.5 ms cannot be stored.
    /// </summary>
    public int? PrimaryMagStimCh1Timemsec { get; set; }

    /// <summary>
    /// Whole volts, so 2.5 V must be rounded before it is stored, whereas the current stim
    /// amplitude further down is a double.
    /// </summary>
    public int? PrimaryMagStimCh1AmplitudeVolts { get; set; }

    public bool? PrimaryMagStimCh2Enable { get; set; }

    public int? PrimaryMagStimCh2WaveformType { get; set; }

    public double? PrimaryMagStimCh2FreqHz { get; set; }

    public int? PrimaryMagStimCh2Timemsec { get; set; }

    public int? PrimaryMagStimCh2AmplitudeVolts { get; set; }

    public bool? PrimaryMagStimCh3Enable { get; set; }

    public int? PrimaryMagStimCh3WaveformType { get; set; }

    public double? PrimaryMagStimCh3FreqHz { get; set; }

    public int? PrimaryMagStimCh3Timemsec { get; set; }

    public int? PrimaryMagStimCh3AmplitudeVolts { get; set; }

    public bool? PrimaryMagStimCh4Enable { get; set; }

    public int? PrimaryMagStimCh4WaveformType { get; set; }

    public double? PrimaryMagStimCh4FreqHz { get; set; }

    public int? PrimaryMagStimCh4Timemsec { get; set; }

    public int? PrimaryMagStimCh4AmplitudeVolts { get; set; }

    /// <summary>
    /// Secondary Mag stim unit, with the same twenty fields in the same order as Primary.
    /// </summary>
    public bool? SecondaryMagStimCh1Enable { get; set; }

    public int? SecondaryMagStimCh1WaveformType { get; set; }

    public double? SecondaryMagStimCh1FreqHz { get; set; }

    public int? SecondaryMagStimCh1Timemsec { get; set; }

    public int? SecondaryMagStimCh1AmplitudeVolts { get; set; }

    public bool? SecondaryMagStimCh2Enable { get; set; }

    public int? SecondaryMagStimCh2WaveformType { get; set; }

    public double? SecondaryMagStimCh2FreqHz { get; set; }

    public int? SecondaryMagStimCh2Timemsec { get; set; }

    public int? SecondaryMagStimCh2AmplitudeVolts { get; set; }

    public bool? SecondaryMagStimCh3Enable { get; set; }

    public int? SecondaryMagStimCh3WaveformType { get; set; }

    public double? SecondaryMagStimCh3FreqHz { get; set; }

    public int? SecondaryMagStimCh3Timemsec { get; set; }

    public int? SecondaryMagStimCh3AmplitudeVolts { get; set; }

    public bool? SecondaryMagStimCh4Enable { get; set; }

    public int? SecondaryMagStimCh4WaveformType { get; set; }

    public double? SecondaryMagStimCh4FreqHz { get; set; }

    public int? SecondaryMagStimCh4Timemsec { get; set; }

    public int? SecondaryMagStimCh4AmplitudeVolts { get; set; }

    public bool? ThirdMagStimCh1Enable { get; set; }

    public int? ThirdMagStimCh1WaveformType { get; set; }

    public double? ThirdMagStimCh1FreqHz { get; set; }

    public int? ThirdMagStimCh1Timemsec { get; set; }

    public int? ThirdMagStimCh1AmplitudeVolts { get; set; }

    public bool? ThirdMagStimCh2Enable { get; set; }

    public int? ThirdMagStimCh2WaveformType { get; set; }

    public double? ThirdMagStimCh2FreqHz { get; set; }

    public int? ThirdMagStimCh2Timemsec { get; set; }

    public int? ThirdMagStimCh2AmplitudeVolts { get; set; }

    public bool? ThirdMagStimCh3Enable { get; set; }

    public int? ThirdMagStimCh3WaveformType { get; set; }

    public double? ThirdMagStimCh3FreqHz { get; set; }

    public int? ThirdMagStimCh3Timemsec { get; set; }

    public int? ThirdMagStimCh3AmplitudeVolts { get; set; }

    public bool? ThirdMagStimCh4Enable { get; set; }

    public int? ThirdMagStimCh4WaveformType { get; set; }

    public double? ThirdMagStimCh4FreqHz { get; set; }

    public int? ThirdMagStimCh4Timemsec { get; set; }

    public int? ThirdMagStimCh4AmplitudeVolts { get; set; }

    public bool? FourthMagStimCh1Enable { get; set; }

    public int? FourthMagStimCh1WaveformType { get; set; }

    public double? FourthMagStimCh1FreqHz { get; set; }

    public int? FourthMagStimCh1Timemsec { get; set; }

    public int? FourthMagStimCh1AmplitudeVolts { get; set; }

    public bool? FourthMagStimCh2Enable { get; set; }

    public int? FourthMagStimCh2WaveformType { get; set; }

    public double? FourthMagStimCh2FreqHz { get; set; }

    public int? FourthMagStimCh2Timemsec { get; set; }

    public int? FourthMagStimCh2AmplitudeVolts { get; set; }

    public bool? FourthMagStimCh3Enable { get; set; }

    public int? FourthMagStimCh3WaveformType { get; set; }

    public double? FourthMagStimCh3FreqHz { get; set; }

    public int? FourthMagStimCh3Timemsec { get; set; }

    public int? FourthMagStimCh3AmplitudeVolts { get; set; }

    public bool? FourthMagStimCh4Enable { get; set; }

    public int? FourthMagStimCh4WaveformType { get; set; }

    public double? FourthMagStimCh4FreqHz { get; set; }

    public int? FourthMagStimCh4Timemsec { get; set; }

    public int? FourthMagStimCh4AmplitudeVolts { get; set; }

    /// <summary>
    /// The current stim units start here. Each unit has thirteen fields and no per-channel split.
    /// It adds pulsed-mode and Genesis settings to the five-field pattern of the Mag stim channels.
    /// </summary>
    public bool? PrimaryCurrentStimEnable { get; set; }

    public int? PrimaryCurrentStimWaveformType { get; set; }

    public double? PrimaryCurrentStimFreqHz { get; set; }

    public int? PrimaryCurrentStimTimemsec { get; set; }

    /// <summary>
    /// Amplitude is a double in mA, so 1.5 mA can be stored, while DCLevelmAmps is an int and would
    /// hold only 1 or 2.
    /// </summary>
    public double? PrimaryCurrentStimAmplitudemAmps { get; set; }

    /// <summary>
    /// The pulsed-mode period in whole milliseconds and the cycle count are separate nullable ints,
    /// so either one can be set without the other.
    /// </summary>
    public int? PrimaryCurrentStimPulsedModePeriodinmsec { get; set; }

    public int? PrimaryCurrentStimPulsedModeNumCycles { get; set; }

    public int? PrimaryCurrentStimDCLevelmAmps { get; set; }

    /// <summary>
    /// The Genesis noise switch is bool?, and the filter type, low-pass and high-pass ids and
    /// frequency divider are plain ints, so this class does not limit which codes are stored.
    /// </summary>
    public bool? PrimaryCurrentStimGenesisEnableNoise { get; set; }

    public int? PrimaryCurrentStimGenesisFilterType { get; set; }

    public int? PrimaryCurrentStimGenesisLowPassID { get; set; }

    public int? PrimaryCurrentStimGenesisHighPassID { get; set; }

    public int? PrimaryCurrentStimGenesisFreqDivider { get; set; }

    /// <summary>
    /// Secondary current stim unit, with the same thirteen fields as Primary.
    /// </summary>
    public bool? SecondaryCurrentStimEnable { get; set; }

    public int? SecondaryCurrentStimWaveformType { get; set; }

    public double? SecondaryCurrentStimFreqHz { get; set; }

    public int? SecondaryCurrentStimTimemsec { get; set; }

    public double? SecondaryCurrentStimAmplitudemAmps { get; set; }

    public int? SecondaryCurrentStimPulsedModePeriodinmsec { get; set; }

    public int? SecondaryCurrentStimPulsedModeNumCycles { get; set; }

    public int? SecondaryCurrentStimDCLevelmAmps { get; set; }

    public bool? SecondaryCurrentStimGenesisEnableNoise { get; set; }

    public int? SecondaryCurrentStimGenesisFilterType { get; set; }

    public int? SecondaryCurrentStimGenesisLowPassID { get; set; }

    public int? SecondaryCurrentStimGenesisHighPassID { get; set; }

    public int? SecondaryCurrentStimGenesisFreqDivider { get; set; }

    public bool? ThirdCurrentStimEnable { get; set; }

    public int? ThirdCurrentStimWaveformType { get; set; }

    public double? ThirdCurrentStimFreqHz { get; set; }

    public int? ThirdCurrentStimTimemsec { get; set; }

    public double? ThirdCurrentStimAmplitudemAmps { get; set; }

    public int? ThirdCurrentStimPulsedModePeriodinmsec { get; set; }

    public int? ThirdCurrentStimPulsedModeNumCycles { get; set; }

    public int? ThirdCurrentStimDCLevelmAmps { get; set; }

    public bool? ThirdCurrentStimGenesisEnableNoise { get; set; }

    public int? ThirdCurrentStimGenesisFilterType { get; set; }

    public int? ThirdCurrentStimGenesisLowPassID { get; set; }

    public int? ThirdCurrentStimGenesisHighPassID { get; set; }

    public int? ThirdCurrentStimGenesisFreqDivider { get; set; }

    public bool? FourthCurrentStimEnable { get; set; }

    public int? FourthCurrentStimWaveformType { get; set; }

    public double? FourthCurrentStimFreqHz { get; set; }

    public int? FourthCurrentStimTimemsec { get; set; }

    public double? FourthCurrentStimAmplitudemAmps { get; set; }

    public int? FourthCurrentStimPulsedModePeriodinmsec { get; set; }

    public int? FourthCurrentStimPulsedModeNumCycles { get; set; }

    public int? FourthCurrentStimDCLevelmAmps { get; set; }

    public bool? FourthCurrentStimGenesisEnableNoise { get; set; }

    public int? FourthCurrentStimGenesisFilterType { get; set; }

    public int? FourthCurrentStimGenesisLowPassID { get; set; }

    public int? FourthCurrentStimGenesisHighPassID { get; set; }

    /// <summary>
    /// Last column of the row; a fifth unit of either kind would need a full new block of fields
    /// here and, to keep the naming parallel, a description field in TreatmentTableDescription.
    /// </summary>
    public int? FourthCurrentStimGenesisFreqDivider { get; set; }
}
