/*
 * Codes for categories of diagram failures, each with an explicit number and zero reserved for
 * NotCategorized.
 */
using Nordenix.Common.CascadeProcessing;

namespace Nordenix.CoreUtils.CascadeProcessing
{
    public enum NFDiagramExceptionType
    {
        NotCategorized = 0,
        NoPCANInterface = 1,
        NoEEGDevice = 2,
        DiagramIntegrityFailure = 3,
        IOException = 4,
        TaskInitializationError = 5,
        NoStreamingDevice = 6
    }
}
