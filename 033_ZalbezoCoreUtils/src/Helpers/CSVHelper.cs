/*
 * Turns a CSV file into an indented JSON array with one object per data row, keyed by the header
 * names. Fields are split on every comma.
 */
using Zalbezo.Common.DataTypes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Zalbezo.CoreUtils.Helpers
{
    public class CSVHelper
    {
        private static JsonSerializerOptions jsonOptions = new JsonSerializerOptions { WriteIndented = true };

        public static string ConvertCsvToJson(string csvFilePath)
        {
            if (!File.Exists(csvFilePath))
            {
                throw new FileNotFoundException("CSV file not found.", csvFilePath);
            }

            var lines = File.ReadAllLines(csvFilePath);
            if (lines.Length < 2)
            {
                throw new InvalidDataException("CSV file must have at least a header and one data row.");
            }

            var headers = lines[0].Split(',');
            var records = new List<Dictionary<string, string>>();

            for (var i = 1; i < lines.Length; i++)
            {
                var values = lines[i].Split(',');

                var record = new Dictionary<string, string>();
                // Values beyond the header count are dropped and missing values leave their keys
                // out, so header "a,b" with row "1" gives {"a":"1"}; a repeated header keeps its
                // last value.
                for (var j = 0; j < headers.Length && j < values.Length; j++)
                {
                    record[headers[j]] = values[j];
                }

                records.Add(record);
            }

            return JsonSerializer.Serialize(records, jsonOptions);
        }
    }
}
