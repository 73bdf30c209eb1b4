/*
 * Fixed block ids for the ERP diagram; blocks and connections are matched by these numbers, not by
 * the names.
 */
namespace SelbeLor.CascadeProcessing
{
    public enum ERPBlocks
    {
        EEGSource = 0,
        Publisher = 2,
        LabRecorder = 3,
        StopWatch = 5,
        BasicFiltering = 1,
        ERPTask = 4,
        PolyGraph = 6,
        TaskPolyGraph = 7
    }
}
