/*
 * Loads a table of electrode pairs and their power at each area of the first atlas of an
 * LCMV5003Calculator. It reports the table in full, as the strongest pair per area, or as CSV and
 * JSON files. The constructor builds the model and then reads an embedded resource holding channel
 * names, a two-column matrix of channel indices per pair, and a matrix of powers with one row per
 * pair. Column i of the powers lines up with area i of atlas 0, and both getters rely on that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Zalbezo.Common.Inverse.SourceModel.LCMV5003Model;
using Zalbezo.CoreUtils.Helpers;
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace Zalbezo.Common.Inverse.Targeting
{
    public class TargetingHelper
    {
        private readonly string[] _channels;
        /// <summary>
        /// Row r holds the two channel indices of pair r; row order matches _powers.
        /// </summary>
        private readonly int[,] _permutations;
        private readonly double[,] _powers;
        private readonly LCMV5003Calculator _model;

        /// <summary>
        /// Region names come from atlas 0 in area order, so Regions[i] labels Powers[i] of every
        /// pair.
        /// </summary>
        public TargetingData GetTargetingData()
        {
            var atlas = _model.Atlases[0];
            var nAtlasArea = atlas.Areas.Count;
            var regions = new string[nAtlasArea];
            for (var i = 0; i < nAtlasArea; i++)
            {
                regions[i] = atlas.Areas[i].AreaName;
            }

            var nRows = _permutations.GetLength(0);
            var pairs = new TargetingPair[nRows];
            for (var i = 0; i < nRows; i++)
            {
                pairs[i] = new TargetingPair
                {
                    Electrode1 = _channels[_permutations[i, 0]],
                    Electrode2 = _channels[_permutations[i, 1]],
                    Powers = ArrayHelpers.GetRow(_powers, i)
                };
            }

            return new TargetingData { Pairs = pairs, Regions = regions };
        }

        /// <summary>
        /// For each area column, scans all pairs and keeps the one with the highest power; strict
        /// greater-than keeps the first pair on ties. Example: column values 0.2, 0.9, 0.9 pick
        /// pair 1. The returned pair carries its whole row of powers.
        /// </summary>
        public TargetingPair[] GetMaxPowerPairs()
        {
            var nAtlasArea = _model.Atlases[0].Areas.Count;
            var maxPowerPairs = new TargetingPair[nAtlasArea];
            for (var i = 0; i < nAtlasArea; i++)
            {
                var maxPower = double.MinValue;
                var maxIndex = -1;
                for(var j = 0; j < _powers.GetLength(0); j++)
                {
                    if (_powers[j, i] > maxPower)
                    {
                        maxPower = _powers[j, i];
                        maxIndex = j;
                    }
                }
                maxPowerPairs[i] = new TargetingPair
                {
                    Electrode1 = _channels[_permutations[maxIndex, 0]],
                    Electrode2 = _channels[_permutations[maxIndex, 1]],
                    Powers = ArrayHelpers.GetRow(_powers, maxIndex)
                };
            }

            return maxPowerPairs;
        }

        /// <summary>
        /// Writes one line per area with the winning pair and the area name: first as CSV with a
        /// header, then as indented JSON whose property names follow TargetingPairExport. Existing
        /// files are overwritten.
        /// </summary>
        public void ExportMaxPowerPairs(string csvPath, string jsonPath)
        {
            var pairs = GetMaxPowerPairs();
            var atlas = _model.Atlases[0];
            var exportPairs = new List<TargetingPairExport>();

            for (var i = 0; i < pairs.Length; i++)
            {
                exportPairs.Add(new TargetingPairExport
                {
                    Electrode1 = pairs[i].Electrode1,
                    Electrode2 = pairs[i].Electrode2,
                    Region = atlas.Areas[i].AreaName,
                });
            }

            using (var writer = new StreamWriter(csvPath))
            {
                writer.WriteLine("Electrode1,Electrode2,Region");
                foreach (var pair in exportPairs)
                {
                    writer.WriteLine($"{pair.Electrode1},{pair.Electrode2},{pair.Region}");
                }
            }

            var jsonString = JsonSerializer.Serialize(exportPairs, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(jsonPath, jsonString);
        }

        private class TargetingPairExport
        {
            public string Electrode1 { get; set; }
            public string Electrode2 { get; set; }
            public string Region { get; set; }
        }

        /// <summary>
        /// Loads the model first, which reads its own resource. The targeting resource then starts
        /// with a fixed check value, and a mismatch throws FormatException.
        /// </summary>
        public TargetingHelper()
        {
            _model = new LCMV5003Calculator();

            const string datafilename = "Zalbezo.Common.Inverse.Targeting.TargetingData.bin";
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(datafilename))
            using (var reader = new BinaryReader(stream))
            {
                if (reader.ReadInt32() != 8456)
                {
                    throw new FormatException("Targeting Data file corrupt.");
                }

                var nChannel = reader.ReadInt32();
                // Allows 2 to 1000 channels; each name is stored as an int character count
                // followed by that many chars.
                if (nChannel <= 1 || nChannel > 1000)
                {
                    throw new ArgumentOutOfRangeException(nameof(nChannel), "number of channels out of range.");
                }

                _channels = new string[nChannel];
                for (var i = 0; i < nChannel; i++)
                {
                    var numberOfCharacters = reader.ReadInt32();
                    _channels[i] = new string(reader.ReadChars(numberOfCharacters));
                }

                // Both matrices must have one row per pair, which the check below enforces.
                _permutations = ArrayHelpers.ReadIntegerFromBinaryReader(reader);
                _powers = ArrayHelpers.ReadAsSinglesFromBinaryReader(reader);

                if (_permutations.GetLength(0) != _powers.GetLength(0))
                {
                    throw new ArgumentOutOfRangeException("powers", "number of permutations must match number of powers.");
                }
            }
        }
    }
}
