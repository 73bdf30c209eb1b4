/*
 * Carries an ERP task scheme, a tuned theta value and two region indices, with a fixed 20-byte
 * binary layout: an int for the scheme, a double, then two ints.
 */
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;

namespace Nordenix.Common.Cloud;

public class ERPPACPLVResult : IExternalSerializable
{
    public ERPTaskScheme TaskScheme { get; set; }

    public double TunedTheta { get; set; }

    public int FrontalROI { get; set; }

    public int TemporalROI { get; set; }

    /// <summary>
    /// Returns fixed example values.
    /// </summary>
    public static ERPPACPLVResult GenerateASample()
    {
        return new ERPPACPLVResult
        {
            TaskScheme = ERPTaskScheme.SimpleGoNoGo,
            TunedTheta = 7.5,
            FrontalROI = 11,
            TemporalROI = 1
        };
    }

    public void Serialize(BinaryWriter writer)
    {
        writer.Write((int)TaskScheme);
        writer.Write(TunedTheta);
        writer.Write(FrontalROI);
        writer.Write(TemporalROI);
    }

    public void Deserialize(BinaryReader reader)
    {
        // The int is cast back without checking, so a number matching no defined scheme passes
        // through.
        TaskScheme = (ERPTaskScheme)reader.ReadInt32();
        TunedTheta = reader.ReadDouble();
        FrontalROI = reader.ReadInt32();
        TemporalROI = reader.ReadInt32();
    }
}
