using Nordenix.Common.Cloud.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Nordenix.Common.Cloud.Helpers;

/// <summary>
/// This helper allows for quick access to a subset of session feature rows
/// without requiring the caller to parse the full SessionFeatures.csv file.
///
/// The goal is to extract all rows for a requested list of FeatureName values
/// and return them in a simple row-based structure suitable for downstream UI or AI fetching.
/// </summary>
public static class SessionFeaturesHelper
{
    /// <summary>
    /// Reads SessionFeatures.csv and returns one SessionFeaturesTableRow for each matching feature row.
    ///
    /// Expected incoming CSV shape:
    /// index 0: AllFeatures.FeatureName
    /// index 1: AllFeatures.Unit
    /// index 2: AllFeatures.Value
    /// index 6: AllFeatures.NetworkOrElectrode
    /// index 7: AllFeatures.Percentile
    /// index 8: AllFeatures.DistanceToMedian
    /// index 12: AllFeatures.Description
    ///
    /// featureNames is an explicit list of feature names requested by the caller.
    /// If featureNames is empty, no rows are returned.
    /// </summary>
    public static List<SessionFeaturesTableRow> GetFeaturesTableFromCsv(
        string allFeaturesCsvPath,
        List<string> featureNames)
    {
        // Every early exit returns this same empty list, so callers never receive null.
        var results = new List<SessionFeaturesTableRow>();

        // A missing path or missing file is not an error here; it yields no rows.
        if (string.IsNullOrEmpty(allFeaturesCsvPath) || !File.Exists(allFeaturesCsvPath))
        {
            return results;
        }

        var lines = File.ReadAllLines(allFeaturesCsvPath);
        // Line zero is the header, so a file with only a header, or an empty file, yields no rows.
        if (lines.Length <= 1)
        {
            return results;
        }

        // Matching ignores case, so "Alpha" and "ALPHA" select the same rows. Duplicate requested
        // names collapse into one entry.
        var featureNameSet = new HashSet<string>(featureNames, StringComparer.OrdinalIgnoreCase);

        // Every data line whose name matches produces its own row, so one feature name can return
        // several rows.
        foreach (var line in lines.Skip(1))
        {
            // This is a plain comma split with no quoting support, so a comma inside a quoted
            // field shifts every later column.
            var values = line.Split(',');

            // Lines with fewer than 9 fields are skipped, because indexes 0 to 8 are always read
            // below.
            if (values.Length < 9)
            {
                continue;
            }

            var featureName = values[0];
            if (!featureNameSet.Contains(featureName))
            {
                continue;
            }

            // Description is optional and becomes an empty string when the line has 13 or fewer
            // fields.
            var description = values.Length > 12 ? values[12] : string.Empty;
            var valueAsString = values[2];

            // Normalize numeric representation to 2 decimal places when the CSV value is numeric.
            if (double.TryParse(valueAsString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var numericValue))
            {
                // Only the value is reformatted, for example "1,234.5" becomes "1234.50" and "0.1"
                // becomes "0.10". Non-numeric text passes through unchanged.
                valueAsString = numericValue.ToString("F2", CultureInfo.InvariantCulture);
            }

            var row = new SessionFeaturesTableRow
            {
                FeatureName = values[0],
                Unit = values[1],
                Value = valueAsString,
                Task = values[3],
                FeatureType = values[4],
                BandOrCondition = values[5],
                NetworkOrElectrode = values[6],
                Percentile = values[7],
                DistanceToMedian = values[8],
                Description = description,
            };

            results.Add(row);
        }

        return results;
    }
}
