/*
 * Names a treatment table and stores one free-text description for each of the four Mag stim and
 * four current stim units, with the same Primary-to-Fourth prefixes as the setting groups of
 * ProtocolStimSetupTable.
 */
using Zalbezo.CoreUtils.Interfaces;

namespace MelroTor.Data.Entities;

public class TreatmentTableDescription : IEntity
{
    public int Id { get; set; }
    public string TreatmentTableName { get; set; }
    public string PrimaryMagStimDescription { get; set; }
    public string SecondaryMagStimDescription { get; set; }
    public string ThirdMagStimDescription { get; set; }
    public string FourthMagStimDescription { get; set; }
    public string PrimaryCurrentStimDescription { get; set; }
    public string SecondaryCurrentStimDescription { get; set; }
    public string ThirdCurrentStimDescription { get; set; }
    public string FourthCurrentStimDescription { get; set; }
}
