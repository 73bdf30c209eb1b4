/*
 * Gives the folder for temporary ERP graph images under the user's temp path.
 */
using System.IO;

namespace SelbeLor.Helper;

public static class PathConst
{
    public static string TempErpGraphImages => Path.Combine(Path.GetTempPath(), "TempERPGraphs");
}
