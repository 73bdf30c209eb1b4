/*
 * Constant defaults for selection start and end indexes and a minimum selection range.
 */
namespace MelroTor.WPF.Consts
{
    public static class Defaults
    {
        public const int SelectedFromIndex = 0;
        public const int SelectedToIndex = 0;
        public const int MinSelectionRange = 5;
    }
}
