/*
 * Holds chart helpers and small option carriers for the EEG views. GetMarkerModels turns
 * annotation DTOs, whose Start and End are sample positions, into marker models measured in
 * seconds, and keeps each marker's visibility from an earlier selection when one with the same
 * name exists. ConvertData copies per-channel sample arrays into a channels-by-samples matrix.
 * SpectrumChartOptions and HeadMapDataDto only carry settings and data to the chart code and
 * contain no logic.
 */
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Views.ViewXY;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.Markers;
using Nordenix.Arction.Control.RealtimeSpectrum;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.PowerProcessing;
using System.Collections.Generic;
using System.Linq;

namespace Nordenix.Arction.Control.Helpers
{
    public static class EEGPlotHelper
    {
        /// <summary>
        /// Each DTO yields one model in input order; models start visible unless a prior selection
        /// with the same name says otherwise.
        /// </summary>
        public static List<MarkerModel> GetMarkerModels(List<AnnotationDto> annotationDtos, int samplingRate, ShowOnlySelectedMarkersModel markersDataModel)
        {
            List<MarkerModel> markerModels = [];
            foreach (var annotationDto in annotationDtos)
            {
                // Dividing by the sampling rate converts sample positions to seconds, for example
                // Start 500 and End 1000 at 250 Hz give Min 2.0 and Max 4.0; the double cast keeps
                // the fraction that integer division would drop.
                var model = new MarkerModel(samplingRate)
                {
                    IsViewSelected = true,
                    Color = annotationDto.Color,
                    Max = (double)annotationDto.End / samplingRate,
                    Min = (double)annotationDto.Start / samplingRate,
                    MarkerType = annotationDto.MarkerType,
                    Name = annotationDto.Name,
                    Channels = annotationDto.Channels
                };

                if (markersDataModel?.SelectedMarkers != null)
                {
                    // The match is by Name rather than by position, so when several earlier
                    // entries share a name only the first one's visibility is applied.
                    var selectedMarker = markersDataModel.SelectedMarkers.FirstOrDefault(y => y.Name == annotationDto.Name);
                    if (selectedMarker != null)
                    {
                        model.IsViewSelected = selectedMarker.IsViewSelected;
                    }
                }

                markerModels.Add(model);
            }
            return markerModels;
        }

        public static double[,] ConvertData(List<double[]> allChannelData)
        {
            // The column count comes from the first channel, so the list must not be empty (First
            // throws on an empty list); a channel shorter than the first leaves its trailing cells
            // at 0.
            double[,] numericData = new double[allChannelData.Count, allChannelData.First().Length];

            for (int i = 0; i < allChannelData.Count; i++)
            {
                double[] channelData = allChannelData[i];
                for (int j = 0; j < channelData.Length; j++)
                {
                    numericData[i, j] = channelData[j];
                }
            }

            return numericData;
        }
    }

    /// <summary>
    /// Bundles the settings a spectrum chart needs when it is drawn or exported: axis metadata,
    /// cursors, style, band definitions, output paths and display toggles.
    /// </summary>
    public class SpectrumChartOptions
    {
        public SpectrumAxisInfo MetaData { get; set; }
        public List<LineSeriesCursor> LineSeriesCursors;
        public Models.Dtos.ChartStyles.ChartStyleDto ChartStyle { set; get; }
        public bool ShowGrid { set; get; }
        public BandDefinitionModel BandDefinitionModel { set; get; }
        public bool IsFillArea { set; get; }
        public double TraceThickness { set; get; }

        public string FolderPath { set; get; }

        public string FilePath { set; get; }
        public bool ShouldBeFullScreenChartSize { set; get; }
        public bool UseAreaSeries { get; set; }
        public bool FitPlotRange { set; get; }
        public bool ShowLegendBox { get; set; }
        public bool IsEnabledBandDefinition { get; set; }
        public string ChartTitle { get; set; }
    }

    /// <summary>
    /// Pairs head-map data with the kind of head map to draw and, for custom maps, its subtype.
    /// </summary>
    public class HeadMapDataDto
    {
        public MultiHeadMapData Data { get; set; }
        public HeadMapType HeadMapType { get; set; }
        public Models.HeadMaps.CustomHeadMapSubType CustomSubType { get; set; }
    }
}
