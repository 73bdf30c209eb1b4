/*
 * Stores heart-rate-variability features and writes them to or reads them from a binary stream. A
 * leading flag, when set, takes the place of all the numeric values.
 */
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Common.Cloud;

public class HRVFeatures : IExternalSerializable
{
    public bool HRVMissing { get; set; }

    // heart rate
    public double MeanHR { get; set; }

    // standard deviation of NN intervals
    public double SDNN { get; set; }

    // root mean square of successive differences
    public double RMSSD { get; set; }

    // log band power
    public double LogVLFPower { get; set; }

    public double LogLFPower { get; set; }

    public double LogHFPower { get; set; }

    // LF/HFA balance sympathetic/parasympathetic
    public double LFHFRatio { get; set; }

    public void Serialize(BinaryWriter writer)
    {
        // The flag is written as a four-byte int, 1 or 0, and read back as true for any positive
        // value.
        writer.Write(HRVMissing ? 1 : 0);
        
        if (HRVMissing)
        {
            // When HRVMissing is set, only the flag is written, so this object takes four bytes in
            // the stream.
            return;
        }
        
        writer.Write(MeanHR);
        writer.Write(SDNN);
        writer.Write(RMSSD);
        writer.Write(LogVLFPower);
        writer.Write(LogLFPower);
        writer.Write(LogHFPower);
        writer.Write(LFHFRatio);
    }

    public void Deserialize(BinaryReader reader)
    {
        HRVMissing = reader.ReadInt32() > 0;

        if (HRVMissing)
        {
            // Skipping leaves the numeric properties at whatever values this instance already had,
            // which is zero on a new one.
            return;
        }
        
        MeanHR = reader.ReadDouble();
        SDNN = reader.ReadDouble();
        RMSSD = reader.ReadDouble();
        LogVLFPower = reader.ReadDouble();
        LogLFPower = reader.ReadDouble();
        LogHFPower = reader.ReadDouble();
        LFHFRatio = reader.ReadDouble();
    }
}
