/*
 * Lists the montage choices for converting channel data; a value is handed to the montage
 * converter factory as its montage type. Most members carry a ToolTip and a Description whose text
 * names the scheme, including which channels the two custom average references leave out of the
 * average.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Zalbezo.Common.DataTypes.Attributes;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    /// <summary>
    /// No member sets an explicit value, so they number 0 to 13 in declaration order; LinkedEars is
    /// 0 and so is also default(MontageType), and inserting or moving a member shifts the integer
    /// value of every member after it.
    /// </summary>
    public enum MontageType
    {
        /// <summary>
        /// Linked Ears (Default)
        /// </summary>
        [ToolTip("Linked Ears (Default)")]
        [Description("Linked Ears (Default)")]
        LinkedEars,

        /// <summary>
        /// Average Reference
        /// </summary>
        [ToolTip("Average Reference, the average of all the channels is subtracted from each channel.")]
        [Description("Average Reference")]
        AverageReference,

        /// <summary>
        /// Average Reference with custom exclusions.
        /// </summary>
        [ToolTip("Average Reference, where Fp1, Fp2, O1 and O2 are omitted in the average calculation.")]
        [Description("Average Reference-1")]
        AverageReference1,

        /// <summary>
        /// Average Reference with custom exclusions.
        /// </summary>
        [ToolTip("Average Reference, where Fp1, Fp2, T3 and T4 are omitted in the average calculation.")]
        [Description("Average Reference-2")]
        AverageReference2,

        /// <summary>
        /// Anterior Posterior Bipolar
        /// </summary>
        [ToolTip("Anterior Posterior Bipolar Montage")]
        [Description("Anterior Posterior Bipolar Montage")]
        AnteriorPosteriorBipolarMontage,

        /// <summary>
        /// Transverse Bipolar
        /// </summary>
        [ToolTip("Transverse Bipolar Montage")]
        [Description("Transverse Bipolar Montage")]
        TransverseBipolarMontage,

        /// <summary>
        /// Circumference Bipolar
        /// </summary>
        [ToolTip("Circumference Bipolar Montage")]
        [Description("Circumference Bipolar Montage")]
        CircumferenceBipolarMontage,

        /// <summary>
        /// CZ-Referential
        /// </summary>
        [ToolTip("Cz Referential Montage")]
        [Description("Cz Referential Montage")]
        CzReferentialMontage,

        /// <summary>
        /// Double Banana
        /// </summary>
        [ToolTip("Double Banana Montage")]
        [Description("Double Banana Montage")]
        DoubleBananaMontage,

        /// <summary>
        /// Laplacian
        /// </summary>
        [ToolTip("Laplacian Montage")]
        [Description("Laplacian Montage")]
        LaplacianMontage,

        /// <summary>
        /// SourceBased, value 10, has a Description but, unlike the members above it, no ToolTip.
        /// </summary>
        [Description("Source Based")]
        SourceBased,

        /// <summary>
        /// Bipolar, BipolarLongitudinal and Schneider, values 11 to 13, carry no ToolTip or
        /// Description attribute.
        /// </summary>
        Bipolar,
        BipolarLongitudinal,
        Schneider,
    }
}
