/*
 * Pairs processed sample arrays and marker boundary indices with the options that produced them.
 */
using Nordenix.CoreUtils.Models;
using System.Collections.Generic;

namespace Nordenix.CoreUtils.DataProcessing
{

    // models a playback file with processing options applied.
    public class SeazonedData
    {
        public SeazonedDataOptions Options { get; set; }
        public List<MarkerBoundaryIndiceModel> BoundaryIndices;
        public List<double[]> Data { get; set; }
        /// <summary>
        /// Needs Options, its MontageSettings and their OutputSetting all to be set.
        /// </summary>
        public bool HasHeartRateData => Options.MontageSettings.OutputSetting.IncludeHR;
    }
}
