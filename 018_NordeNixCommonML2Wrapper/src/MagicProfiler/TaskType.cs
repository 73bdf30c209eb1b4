/*
 * Names the three ERP task kinds with fixed integer values 0 to 2.
 */
namespace NordeNix.Common.ML2Wrapper.MagicProfiler; 

public enum TaskType {
    Visual = 0,
    Auditory = 1,
    Mixed = 2,
}
