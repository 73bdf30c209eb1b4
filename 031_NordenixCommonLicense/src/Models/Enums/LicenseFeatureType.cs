/*
 * The six features that CheckFeatureEnabled can be asked about; Suite is the default value, 0.
 */
namespace Nordenix.Common.License.Models.Enums
{
    public enum LicenseFeatureType
    {
        Suite,

        EEG,

        ERP,

        Neurofeedback,

        Assessment ,

        NF64 
    }
}
