/*
 * Kinds of connection change that data sources report through their connection events.
 */
namespace Zalbezo.CascadeProcessing.Contracts
{
    public enum ConnectionEventType
    {
        Connected = 0,
        Disconnected = 1,
        SourceEnded = 2
    }
}
