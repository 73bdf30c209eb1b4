/*
 * Diagnoses stored as combinable bit flags, with None as zero.
 */
using System;
using System.ComponentModel;

namespace Zalbezo.Common.DataTypes.Enums
{
    /// <summary>
    /// [Flags] allows OR combinations, e.g. Add | Learning is 5, and members without Description
    /// fall back to no attribute text.
    /// </summary>
    [Flags]
    public enum PatientDiagnosis
    {
        None = 0,
        [Description("Attention deficit disorder")] Add = 1,
        [Description("Attention deficit disorder with hyperactivity")] AddHyper = 2,
        [Description("Learning problem")] Learning = 4,
        [Description("Concussion / brain injury")] Concussion = 8,
        Depression = 16,
        Anxiety = 32,
        [Description("Post traumatic stress disorder")] Ptsd = 64,
        [Description("Chronic pain condition")] ChronicPain = 128,
        Autism = 256,
        Schizophrenia = 512,
        Dementia = 1024,
        Bipolar = 2048,

        // NOTE: Using powers of two for legacy reasons, must continue that on new additions
    }
}
