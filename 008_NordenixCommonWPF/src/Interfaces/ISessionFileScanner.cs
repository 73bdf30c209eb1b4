/*
 * Scans a folder asynchronously and returns the comparison sets it builds from the files found
 * there.
 */
using Nordenix.Common.WPF.Models.AIReportComparison;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.Interfaces
{
    public interface ISessionFileScanner
    {
        Task<List<ComparisonSet>> ScanFolderAsync(string folderPath);
    }
}
