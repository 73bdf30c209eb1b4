/*
 * Names four cap connectors, A to D, numbered 0 through 3.
 */
namespace Zalbezo.CascadeProcessing.Settings.Sources
{
    public enum NordenixCapConnector
    {
        A = 0,
        B = 1,
        C = 2,
        D = 3
    }
}
