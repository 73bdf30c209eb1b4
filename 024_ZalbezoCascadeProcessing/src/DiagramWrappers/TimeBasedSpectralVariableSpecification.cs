/*
 * Specification holding an optional data source file path and an output file name.
 */
namespace Zalbezo.CascadeProcessing.DiagramWrappers
{
    public class TimeBasedSpectralVariableSpecification
    {
        public string? DataSourceFilePath { get; set; }
        public string  OutputFileName     { get; set; }
    }
}
