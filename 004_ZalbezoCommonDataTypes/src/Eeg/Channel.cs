using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Eeg
{
  /// <summary>
  /// Wraps an EEG channel.  Contains the recorded data and header information.
  /// </summary>
  public class Channel
  {
    public Channel()
    {
      RecordingData = new List<Double>();
    }

    /// <summary>
    /// Reference electrode and channel modifier conventions
    /// indicated by these labels.
    ///
    /// For ECG channels "ecg" will be inscribed in this field.  
    /// </summary>
    public String Name { get; set; }

    /// <summary>
    /// Number of samples taken per second during the recording
    /// </summary>
    public Int32 Samples { get; set; }

    /// <summary>
    /// Actual EEG recording data points recorded.
    ///
    /// Unit: microvolt µv
    /// </summary>
    public List<Double> RecordingData { get; set; }

    /// <summary>
    /// Recording conditions such as: 
    ///
    /// monopolar(referential) or bipolar
    /// </summary>
    public String Transducer { get; set; }

    /// <summary>
    /// Prefiltering applied to channel
    /// </summary>
    public String Prefiltering { get; set; }

    /// <summary>
    /// Units (µV etc)
    /// </summary>
    public String PhysicalDimension { get; set; }

    /// <summary>
    /// Minimum of physical dimension
    /// </summary>
    public Double PhysicalMinimum { get; set; }

    /// <summary>
    /// Maximum of physical dimension
    /// </summary>
    public Double PhysicalMaximum { get; set; }

    /// <summary>
    /// Minimum of digital dimension
    /// </summary>
    public Double DigitalMinimum { get; set; }

    /// <summary>
    /// Maximum of digital dimension
    /// </summary>
    public Double DigitalMaximum { get; set; }

    /// <summary>
    /// Header field from the channel record, kept as text.
    /// </summary>
    public String Reserved { get; set; }

    /// <summary>
    /// Data is separate from RecordingData, and this method reads only Data.
    /// </summary>
    public double[] Data { get; set; }

    /// <summary>
    /// Digital and physical min/max
    /// represent range of digital EEG
    /// recording values obtained
    /// from the recording of the EEG.
    /// </summary>
    public void CalculateDigitalAndPhysicalExtremes()
    {
      // This throws if Data is null or empty. The results are not stored, so the Physical and
      // Digital fields stay unchanged.
      var max = Data.Max();

      var min = Data.Min();
    }
  }
}
