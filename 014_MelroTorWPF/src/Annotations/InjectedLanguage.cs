/*
 * Names the languages that can be marked as embedded in a string, with fixed values 0 to 4.
 */
namespace MelroTor.WPF.Annotations
{
    public enum InjectedLanguage
    {
        CSS = 0,
        HTML = 1,
        JAVASCRIPT = 2,
        JSON = 3,
        XML = 4
    }
}
