/*
 * A choice between Raw and CurrentFilter, with fixed values 0 and 1.
 */
namespace MelroTor.WPF.Models.Enums
{
    public enum FilterType
    {
        Raw = 0,
        CurrentFilter = 1
    }
}
