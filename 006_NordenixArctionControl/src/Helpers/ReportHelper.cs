/*
 * Renders report images without a visible window and writes them to disk as JPEG files: an EEG
 * trace plot, spectrum charts, scalp head maps and a 3D brain model with stimulation electrodes.
 * The chart-based paths share one pattern. They build a headless LightningChart between
 * BeginUpdate and EndUpdate, route its output to a memory stream, wait for the AfterRendering
 * event with a timeout, and then save through LightningChartHelper. The two spectrum wrappers
 * reuse one options object, setting its title and file path before each call to
 * SaveHeadlessSpectrum. Head maps are driven through headless view models instead and are polled
 * with _waitUntil until their data loads and their images save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Series3D;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.View3D;
using Zalbezo.Common.DataTypes;
using Zalbezo.Common.DataTypes.Analysis;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.Common.DataTypes.Results;
using Zalbezo.Common.Inverse;
using Zalbezo.Common.Inverse.SourceModel.Atlas;
using Zalbezo.Common.Inverse.SourceModel.LCMV5003Model;
using Zalbezo.Common.Inverse.Targeting;
using Zalbezo.Common.WPF;
using Zalbezo.Common.WPF.ColorHelpers;
using Zalbezo.CoreUtils;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Arction.Control.Models;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.Models.HeadMaps;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Arction.Control.HeadMap;

using System.Windows.Media.Imaging;
using Newtonsoft.Json;

namespace Nordenix.Arction.Control.Helpers
{
    public static class ReportHelper
    {
        /// <summary>
        /// Draws every channel as one trace in a single 1920x1080 chart and saves it as
        /// "eegplot.jpeg" in folderPath, creating the folder if needed. The rows of allChannelData
        /// must follow the same order as channels, because row k is drawn with channels[k]'s color
        /// and scaling. Throws TimeoutException if rendering does not finish within 10 seconds.
        /// </summary>
        public static async Task SaveHeadlessEEGPlot(
            List<double[]> allChannelData,
            int samplingRate,
            double eEGStartupScreenLength,
            double eEGTempDivision,
            List<ChannelInfo> channels,
            string folderPath)
        {
            var data = EEGPlotHelper.ConvertData(allChannelData);

            // Column count is the sample count, so the duration is in seconds; for example, 5000
            // samples at 250 Hz give 20 s.
            var recordedDuration = ((double)data.GetLength(1)) / samplingRate;
            // The X axis shows the shorter of the startup screen length and the recording. A 10 s
            // screen over a 20 s recording plots 10 s, while a 30 s screen over the same recording
            // plots all 20 s.
            var plottedDuration = eEGStartupScreenLength < recordedDuration
                ? eEGStartupScreenLength
                : recordedDuration;

            // The using block disposes the chart and its rendering resources even when the timeout
            // exception below is thrown.
            using (var chart = new LightningChart(new RenderingSettings { HeadlessMode = true }))
            {
                chart.BeginUpdate();

                // Fixed output resolution (since head-less - legacy value)
                chart.Width = 1920;
                chart.Height = 1080;

                // From Arction Support: "this just loads and prepares the rendering device / releases unused resources, so no worries"
                chart.InitializeRenderingDevice(forceRecreateOfGraphicsResources: true);

                // Rendered frames go to this stream, which SaveChartOutputStream later turns into
                // the image file.
                chart.OutputStream = new MemoryStream();

                var xAxis = new ChartXAxis(0, plottedDuration, XAxisScrollMode.None);
                chart.ViewXY.XAxes.Clear();
                chart.ViewXY.XAxes.Add(xAxis);
                xAxis.SetRange(0, plottedDuration);

                chart.ViewXY.YAxes.Clear();
                // A single Y axis is built from the channel list and shared by all series; the
                // Layered layout below keeps them on that one axis.
                ChartYAxis yAxis = new ChartYAxis(chart.ViewXY, true, channels, 0);
                chart.ViewXY.YAxes.Add(yAxis);

                // Adds one series per channel in list order, so series index k corresponds to
                // channels[k] in the filling loop below.
                foreach (var channel in channels)
                {
                    // Sample series are placed by SamplingFrequency and FirstSampleTimeStamp, with
                    // no X values, so sample i sits at i / samplingRate seconds.
                    var series = new SampleDataSeries(chart.ViewXY, xAxis, yAxis)
                    {
                        SampleFormat = SampleFormat.SingleFloat,
                        LineStyle =
                    {
                        Color = channel.Color,
                        AntiAliasing = LineAntialias.None,
                        Width = 1.0
                    },
                        PointsVisible = false,
                        PointsOptimization = PointsRenderOptimization.Level2,
                        ScrollModePointsKeepLevel = 1,
                        ScrollingStabilizing = true,
                        FirstSampleTimeStamp = 0,
                        SamplingFrequency = samplingRate,
                        Title =
                    {
                        Color = channel.Color,
                        AutoPlacement = true,
                        Text = channel.Name,
                        Visible = false,
                        HorizontalAlign = AlignmentHorizontal.Center,
                        VerticalAlign = AlignmentVertical.Bottom
                    },
                        AllowUserInteraction = false,
                        Highlight = Highlight.Simple,
                        Tag = channel.Name
                    };
                    chart.ViewXY.SampleDataSeries.Add(series);
                }

                chart.ViewXY.AxisLayout.AutoAdjustMargins = true;
                chart.ViewXY.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.AllBottom; 
                chart.ViewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
                chart.ViewXY.AxisLayout.XAxisTitleAutoPlacement = true; 
                chart.ViewXY.AxisLayout.YAxisTitleAutoPlacement = false;
                chart.ViewXY.AxisLayout.YAxesLayout = YAxesLayout.Layered;
                chart.ViewXY.AxisLayout.SegmentsGap = 1;

                // numChannels is not read below; the filling loop runs over the series count
                // instead.
                var numChannels = data.GetLength(0);
                var numSamples = data.GetLength(1);
                // One more than the highest channel index; for example, indices 0 through 18 give
                // 19. This is passed to CalculatePlotValue for every sample.
                var globalMaxAddresses = channels == null ? 0 : channels.Max(c => c.ChannelIndex) + 1;
                // Converts each raw value into its on-screen position for that channel before
                // handing the whole row to the series.
                for (var chIndex = 0; chIndex < chart.ViewXY.SampleDataSeries.Count; chIndex++)
                {
                    var series = chart.ViewXY.SampleDataSeries[chIndex];
                    var channel = channels[chIndex];
                    var samples = new double[numSamples];
                    for (var i = 0; i < numSamples; i++)
                    {
                        samples[i] = SeriesChartHelper.CalculatePlotValue(data[chIndex, i], channel, globalMaxAddresses);
                    }
                    // All samples are added in one call per channel rather than point by point.
                    series.AddSamples(samples, false);
                }

                //Channel Divisions
                chart.Title.Text = $"Division = {eEGTempDivision.ToString(CultureInfo.InvariantCulture)} (µV)";
                chart.Title.Font = new WpfFont("Segoe UI", 20, true, false);
                chart.Title.Align = ChartTitleAlignment.TopRight;

                //Save Colors
                LightningChartHelper.SetSaveImageColors(chart);

                // These DimGray settings come after SetSaveImageColors, so they are the values in
                // effect for the axis labels and grids when the chart renders.
                chart.ViewXY.XAxes[0].LabelsColor = Colors.DimGray;
                chart.ViewXY.YAxes[0].LabelsColor = Colors.DimGray;
                chart.ViewXY.YAxes[0].MajorGrid.Color = Colors.DimGray;
                chart.ViewXY.YAxes[0].MinorGrid.Color = Colors.DimGray;
                // CustomTicks may be null, so the null-conditional skips the recolor in that case.
                chart.ViewXY.YAxes[0].CustomTicks?.ForEach(x => x.Color = Colors.DimGray);
                chart.ViewXY.XAxes[0].MajorGrid.Color = Colors.DimGray;
                chart.ViewXY.XAxes[0].MinorGrid.Color = Colors.DimGray;
                chart.ViewXY.XAxes[0].Title.Text = string.Empty;

                var surmiseInSeconds = 10;

                // This call also performs EndUpdate, so nothing may change the chart after this
                // point and before saving.
                var result = await _endUpdateAndWaitForRenderingAsync(chart, surmiseInSeconds);

                if (!result.IsSuccessful)
                {
                    throw new TimeoutException($"Timeout: EEG Plot did not complete within {surmiseInSeconds} seconds.");
                }

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // The file name is fixed, so a second call with the same folder overwrites the
                // previous plot.
                var eegPlotImagePath = Path.Combine(folderPath, "eegplot.jpeg");
                LightningChartHelper.SaveChartOutputStream(chart, eegPlotImagePath, (int)chart.Width, (int)chart.Height);

                LightningChartHelper.DisposeSampleDataSeries(chart);
            }
        }

        /// <summary>
        /// Draws all given channels into one chart with no title. The file is named after the first
        /// channel, with slashes and backslashes turned into dashes, so "Fp1/F3" becomes
        /// "Fp1-F3.jpeg". Channels must hold at least one entry.
        /// </summary>
        public static async Task SaveHeadlessCombinedSpectrum(
            List<double[]> allDataArray,
            List<ChannelInfo> channels,
            SpectrumChartOptions spectrumChartOptions)
        {
            if (!Directory.Exists(spectrumChartOptions.FolderPath))
            {
                Directory.CreateDirectory(spectrumChartOptions.FolderPath);
            }

            // This mutates the caller's options object; the title and path stay set after the call
            // returns.
            spectrumChartOptions.ChartTitle = string.Empty;
            spectrumChartOptions.FilePath = Path.Combine(spectrumChartOptions.FolderPath, channels[0].Name.Replace("/", "-").Replace(@"\", "-") + ".jpeg");
            await SaveHeadlessSpectrum(allDataArray, channels, spectrumChartOptions);
        }

        /// <summary>
        /// Writes one image per channel, each titled and named after its channel. allDataArray[i]
        /// must belong to channels[i].
        /// </summary>
        public static async Task SaveHeadlessStackedSpectrum(
            List<double[]> allDataArray,
            List<ChannelInfo> channels,
            SpectrumChartOptions spectrumChartOptions)
        {
            if (!Directory.Exists(spectrumChartOptions.FolderPath))
            {
                Directory.CreateDirectory(spectrumChartOptions.FolderPath);
            }

            // The same options object is reused; the title and path are overwritten each pass.
            // Each render is awaited before the next begins, so no image sees another channel's
            // values. After the loop the options hold the last channel's title and path.
            for (var i = 0; i < channels.Count; i++)
            {
                var channel = channels[i];
                var channelSubset = new List<ChannelInfo> { channel };
                var dataSubSet = new List<double[]>();
                dataSubSet.Add(allDataArray[i]);
                spectrumChartOptions.ChartTitle = channel.Name;
                spectrumChartOptions.FilePath = Path.Combine(spectrumChartOptions.FolderPath, channel.Name.Replace("/", "-").Replace(@"\", "-") + ".jpeg");
                await SaveHeadlessSpectrum(
                    dataSubSet,
                    channelSubset,
                    spectrumChartOptions);
            }
        }

        /// <summary>
        /// Builds and saves one spectrum chart to spectrumChartOptions.FilePath. It does not create
        /// folders; both wrappers above do that first. Throws TimeoutException if rendering takes
        /// longer than 10 seconds.
        /// </summary>
        public static async Task SaveHeadlessSpectrum(
            List<double[]> allDataArray,
            List<ChannelInfo> channels,
            SpectrumChartOptions spectrumChartOptions)
        {
            string tag = string.Empty;   
            using (var spectrumChart = new LightningChart(new RenderingSettings { HeadlessMode = true }))
            {
                spectrumChart.BeginUpdate();

                // Fixed output resolution (since head-less - legacy value)
                if (spectrumChartOptions.ShouldBeFullScreenChartSize)
                {
                    spectrumChart.Width = 1920;
                    spectrumChart.Height = 1080;
                }
                else
                {
                    spectrumChart.Width = 380;
                    spectrumChart.Height = 200;
                }

                spectrumChart.InitializeRenderingDevice(forceRecreateOfGraphicsResources: true);
                spectrumChart.OutputStream = new MemoryStream();

                // The axes, series shells and colors must exist before filling, because the fill
                // step adds area or sample series to them by channel index.
                _createSpectrumChart(spectrumChart, channels, spectrumChartOptions);
                _fillSpectrumChart(spectrumChart, allDataArray, channels, spectrumChartOptions);

                var surmiseInSeconds = 10;
                var result = await _endUpdateAndWaitForRenderingAsync(spectrumChart, surmiseInSeconds);

                if (!result.IsSuccessful)
                {
                    throw new TimeoutException($"Timeout: Combined Spectrum did not complete within {surmiseInSeconds} seconds.");
                }

                // Width and height are cast from the chart's own size, so the file keeps whichever
                // of the two sizes was chosen above.
                LightningChartHelper.SaveChartOutputStream(spectrumChart, spectrumChartOptions.FilePath, (int)spectrumChart.Width, (int)spectrumChart.Height);

                // Both series kinds are disposed because the options decide whether area series or
                // sample series were used.
                LightningChartHelper.DisposeAreaSeries(spectrumChart);
                LightningChartHelper.DisposeSampleDataSeries(spectrumChart);
            }
        }

        /// <summary>
        /// Always produces the absolute-power head maps with the requested view. When includeZScore
        /// is set, it also produces z-score maps, always with ViewA whatever outputView was passed.
        /// The two sets run in that order, each awaited in turn.
        /// </summary>
        public static async Task SaveHeadlessHeadMaps(
            bool includeZScore,
            ChannelViewType outputView,
            List<HeadMapDataDto> headMapDataList,
            string reportDirPath,
            string legendBoxfolderPath,
            string legendBoxfileName,
            double zScoreRange,
            double zScoreNormalRange,
            string zScoreNormalRangeColor)
        {
            // The labels of the z-score summary bands pick which z-score maps also get a copy
            // without a legend in _generateHeadMaps.
            var zScoreSummaryBands = Zalbezo.Common.DataTypes.Eeg.BandDefinition.ZScoreSummaryBandDefinitions().Bands.Select(b => b.Label).ToList();
            await _generateHeadMaps(CustomHeadMapSubType.Absolute, zScoreSummaryBands, outputView, headMapDataList, reportDirPath, legendBoxfolderPath, legendBoxfileName, zScoreRange, zScoreNormalRange, zScoreNormalRangeColor);
            if (includeZScore)
            {
                outputView = ChannelViewType.ViewA;
                await _generateHeadMaps(CustomHeadMapSubType.ZScore, zScoreSummaryBands, outputView, headMapDataList, reportDirPath, legendBoxfolderPath, legendBoxfileName, zScoreRange, zScoreNormalRange, zScoreNormalRangeColor);
            }
        }

        /// <summary>
        /// For one subtype, runs through every CustomHeadMapType value in turn. For each, it loads
        /// that type's data into a shared pool of 16 view models, waits for loading, saves one
        /// image per active map into a folder named after the type, and then disposes the pool.
        /// Each wait allows 15 seconds at 100 ms polls and throws TimeoutException on expiry.
        /// </summary>
        private static async Task _generateHeadMaps(
            CustomHeadMapSubType subType, 
            List<string> zScoreSummaryBands,
            ChannelViewType outputView,
            List<HeadMapDataDto> headMapDataList,
            string reportDirPath,
            string legendBoxfolderPath,
            string legendBoxfileName,
            double zScoreRange,
            double zScoreNormalRange,
            string zScoreNormalRangeColor)
        {
            var headMaps = new List<HeadlessHeadMapViewModel>();

            // Create all 16
            for (var i = 0; i < 16; i++)
            {
                var viewModel = new HeadlessHeadMapViewModel(
                    outputView,
                    zScoreRange,
                    zScoreNormalRange,
                    zScoreNormalRangeColor);

                // Every slot starts hidden; _setHeadMaps later shows and activates only as many
                // slots as the data has maps.
                viewModel.SetVisibility("Hidden");
                // all 16 must be added to list even if they are not used so indexes still match
                // tile enum ordinal indexes.
                headMaps.Add(viewModel);
            }

            // Activate 12
            for (var i = 0; i < 12; i++)
            {
                // This visibility is later overwritten for each slot by _setHeadMaps, based on the
                // data count of each type.
                headMaps[i].SetVisibility("Visible");
            }

            // prepare legend box
            var isLegendBoxSaved = false;
            // Loop over each subtype(ZScore,Absolute) 
            foreach (var type in Enum.GetValues(typeof(CustomHeadMapType)).Cast<CustomHeadMapType>())
            {
                // Step 1: Prepare HeadMap viewModels
                foreach (var headMap in headMaps)
                {
                    // Clearing the flags is required because the same view models are reused for
                    // every type; stale true values would end the waits below at once.
                    headMap.ResetIsDataLoaded();
                    headMap.ResetImageSaved();
                }

                var isZScore = subType == CustomHeadMapSubType.ZScore;
                // Picks the entry matching both the subtype and the current type. If none matches,
                // reading Data on the next line throws NullReferenceException.
                var headMapDto = headMapDataList.FirstOrDefault(hm => hm.CustomSubType == subType && hm.HeadMapType == HeadMapExtension.GetHeadMapType(type));
                _setHeadMaps(headMaps, headMapDto.Data, isZScore);

                // Step 2: Wait for 12 head maps to be loaded with data
                var timeout = 15;
                var interval = 100;
                var start = DateTime.Now;

                // Only active maps count, so slots hidden by _setHeadMaps do not hold up the wait.
                await _waitUntil(() => headMaps.Where(hm => hm.IsActive).All(x => x.IsDataLoaded),
                    TimeSpan.FromSeconds(timeout),
                    TimeSpan.FromMilliseconds(interval),
                    $"Data not loaded for all head maps within {timeout} second(s).");

                // Step 3: Save images
                var activeHeadMaps = headMaps.Where(x => x.IsActive).ToList();
                foreach (var headMap in activeHeadMaps)
                {
                    // Every type whose name contains "Hz" shares one folder, "AbsolutePower1Hz".
                    // Other types get their own folder named after the enum value, with "ZScore"
                    // appended for z-score maps.
                    var titleSuffix = type.ToString().Contains("Hz") ? "AbsolutePower1Hz" : type.ToString();
                    if (subType == CustomHeadMapSubType.ZScore)
                    {
                        titleSuffix += "ZScore";
                    }

                    var titleDti = Path.Combine(reportDirPath, titleSuffix);

                    if (!Directory.Exists(titleDti)) Directory.CreateDirectory(titleDti);

                    // The file name is derived from the map title set in _setHeadMaps, so each map
                    // in a type folder gets its own file.
                    var fileName = Path.Combine(titleDti, NordenixPowerBasedSpectralVariableCalculator.PowerRatioLabel2FileName(headMap.GetTitle()));
                    headMap.SetImageFileName(fileName);

                    // SaveImage does not block on the file being written; completion is tracked
                    // through ImageSaved, which the waits below poll.
                    headMap.SaveImage();

                    // The legend crop must read a finished file, so it waits up to 1 second for
                    // this map's ImageSaved flag before cropping.
                    if (subType == CustomHeadMapSubType.ZScore && !isLegendBoxSaved)
                    {
                        var timeout2 = 1;
                        await _waitUntil(() => headMap.ImageSaved,
                            TimeSpan.FromSeconds(timeout2),
                            TimeSpan.FromMilliseconds(interval),
                            $"Legend Box Image not saved for Z Score Summary within {timeout2} second(s).");

                        if (!Directory.Exists(legendBoxfolderPath))
                        {
                            Directory.CreateDirectory(legendBoxfolderPath);
                        }
                        // Keeps the rightmost 20 percent of the width at full height; for example,
                        // a 1000x800 image yields a 200x800 strip starting at x = 800.
                        CutAndSaveImageFromImage(fileName, legendBoxfileName, 0.2, 1.0, true, false);
                        isLegendBoxSaved = true;
                    }
                }

                // with headless mode, some issues with rendering leads to missing legend bars in images
                // to mitigate issue, save non-zscore images first and delete map
                // if isLegendBoxSaved
                var start2 = DateTime.Now;
                // All active maps must finish saving before the next type resets the flags and
                // reloads the same view models.
                await _waitUntil(() => headMaps.Where(hm => hm.IsActive).All(x => x.ImageSaved),
                    TimeSpan.FromSeconds(timeout),
                    TimeSpan.FromMilliseconds(interval),
                    $"Image not saved for all head maps within {timeout} second(s).");

                // Only for z-score types without "Hz" in their name: maps whose title is one of
                // the summary band labels also get a second image without the legend, in the same
                // type folder.
                if (subType == CustomHeadMapSubType.ZScore && !type.ToString().Contains("Hz"))
                {
                    foreach (var headMap2 in headMaps.Where(x => x.IsActive && zScoreSummaryBands.Contains(x.GetTitle())))
                    {
                        var titleSuffix = type.ToString() + "ZScore";
                        var titleDti = Path.Combine(reportDirPath, titleSuffix);

                        if (!Directory.Exists(titleDti)) Directory.CreateDirectory(titleDti);

                        var fileName = Path.Combine(titleDti, NordenixPowerBasedSpectralVariableCalculator.PowerRatioLabel2FileNameNoLegend(headMap2.GetTitle()));

                        headMap2.SaveNoLegendImage(fileName);
                    }
                    var start3 = DateTime.Now;
                    await _waitUntil(() => headMaps.Where(hm => hm.IsActive).All(x => x.IsDataLoaded),
                        TimeSpan.FromSeconds(timeout),
                        TimeSpan.FromMilliseconds(interval),
                        $"No Legend Image not saved for all head maps within timeout.");

                }

            }

            // Disposes the pool from last to first, then empties the list, so no view model
            // outlives the call.
            for (var i = headMaps.Count - 1; i >= 0; i--)
            {
                headMaps[i].Dispose();
            }

            headMaps.Clear();
        }

        /// <summary>
        /// Polls the condition at pollInterval until it returns true, and throws TimeoutException
        /// with the given message once more than the timeout has passed. The condition is checked
        /// before any delay, so a condition that is already true returns at once. With 15 s and 100
        /// ms, it makes about 150 checks.
        /// </summary>
        internal static async Task _waitUntil(Func<bool> condition, TimeSpan timeout, TimeSpan pollInterval, string timeoutMessage)
        {
            var start = DateTime.UtcNow;
            while (!condition())
            {
                // UtcNow is used for the elapsed time, so local clock shifts such as
                // daylight-saving changes do not stretch or cut the wait.
                if (DateTime.UtcNow - start > timeout)
                    throw new TimeoutException(timeoutMessage);
                // ConfigureAwait(true) resumes on the captured synchronization context, so each
                // condition check runs in the same context as the caller.
                await Task.Delay(pollInterval).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Renders the same brain model three times, from the top, the side and the back, and saves
        /// each to its own path. The voxel color values are computed once and shared. Each render
        /// is awaited before the next starts.
        /// </summary>
        public static async Task SaveStimulationBrainModelForAIReportERP(string brainImageUpPath, string brainImageSidePath, string brainImageBackPath, TargetingPair maxPowerPairFrontal, TargetingPair maxPowerPairTemporal)
        {
            var colorValues = _getBrainColorValues(maxPowerPairFrontal, maxPowerPairTemporal);

            // Orientation labels sit at the edges of the -50..50 axis range; _createAnnotation
            // puts its second argument on the chart's Z axis.
            var annotationsTop = new List<Annotation3D>
            {
                _createAnnotation(50, -40, 0, "L", Colors.Black),
                _createAnnotation(-50, -40, 0, "R", Colors.Black)
            };
            // The top view uses Euler angles (90, 0, 180) and a camera distance of 120; the side
            // and back views below use distance 100.
            await _saveStimulationBrainModel(brainImageUpPath, maxPowerPairFrontal, maxPowerPairTemporal, colorValues, 90, 0, 180, 120, annotationsTop);

            var annotationsSide = new List<Annotation3D>
            {
                _createAnnotation(0, -50, 25, "A", Colors.Black),
                _createAnnotation(0, 50, 25, "P", Colors.Black)
            };
            await _saveStimulationBrainModel(brainImageSidePath, maxPowerPairFrontal, maxPowerPairTemporal, colorValues, 0, -90, 0, 100, annotationsSide);

            var annotationsBack = new List<Annotation3D>
            {
                _createAnnotation(50, 0, 25, "L", Colors.Black),
                _createAnnotation(-50, 0, 25, "R", Colors.Black)
            };
            await _saveStimulationBrainModel(brainImageBackPath, maxPowerPairFrontal, maxPowerPairTemporal, colorValues, 0, 180, 0, 100, annotationsBack);
        }

        /// <summary>
        /// Returns one value per voxel, 5003 in all, taken from the single column of
        /// CalculateVoxels. Each voxel holds the summed power of the area it belongs to in the
        /// first atlas of LCMV5003Calculator.
        /// </summary>
        private static List<double> _getBrainColorValues(TargetingPair maxPowerPairFrontal, TargetingPair maxPowerPairTemporal)
        {
            var helper = new TargetingHelper();
            var targetingData = helper.GetTargetingData();

            var IC = new LCMV5003Calculator();
            var atlas = IC.Atlases[0];

            // Flattens the 5003x1 array row by row; keeping column 0 of each row gives the list
            // index equal to the voxel index.
            return CalculateVoxels(maxPowerPairFrontal, maxPowerPairTemporal, atlas).ToList().Select(x => x[0]).ToList();
        }
        /// <summary>
        /// Gives every voxel of atlas area i the value frontal.Powers[i] plus temporal.Powers[i].
        /// Both Powers arrays are indexed by area position and need at least one entry per area.
        /// Voxels in no area stay 0, and a voxel listed in two areas keeps the later area's sum.
        /// For example, powers 0.2 and 0.5 for an area give 0.7 to each of its voxels.
        /// </summary>
        private static double[,] CalculateVoxels(TargetingPair maxPowerPairFrontal, TargetingPair maxPowerPairTemporal, BaseAtlas atlas)
        {
            var voxels = new double[5003, 1];

            var leftBump = maxPowerPairFrontal.Powers;
            var rightBump = maxPowerPairTemporal.Powers;

            for (var i = 0; i < atlas.Areas.Count; ++i)
            {
                var area = atlas.Areas[i];
                for (var j = 0; j < area.VoxelIndices.Length; ++j)
                {
                    voxels[area.VoxelIndices[j], 0] = leftBump[i] + rightBump[i];
                }
            }

            return voxels;
        }

        /// <summary>
        /// Builds a 3D scene holding the brain mesh colored by voxel value plus four electrode
        /// spheres with labels, sets the camera, and saves one 1920x1080 image. It waits first for
        /// the mesh geometry to be colored and then for a rendering pass, both within one shared 15
        /// second budget.
        /// </summary>
        private static async Task _saveStimulationBrainModel(
            string brainImagePath,
            TargetingPair maxPowerPairFrontal,
            TargetingPair maxPowerPairTemporal,
            List<double> colorValues,
            double angleX,
            double angleY,
            double angleZ,
            double viewDistance,
            List<Annotation3D> additionalAnnotations)
        {
            // Maps each mesh vertex index to a voxel index in colorValues. If the JSON file is
            // missing the map stays empty, and the vertex lookup in the geometry handler throws
            // KeyNotFoundException.
            var indices = new Dictionary<int, int>();
            var jsonPath = Environment.CurrentDirectory + "\\data\\LCMV5003BrainLocationIndices.json";
            if (File.Exists(jsonPath))
            {
                using (var streamReader = new StreamReader(jsonPath))
                {
                    var json = streamReader.ReadToEnd();
                    indices = JsonConvert.DeserializeObject<Dictionary<int, int>>(json);
                }
            }

            // normal constructor does not set HeadlessMode=true
            using (var chart = new LightningChart(new RenderingSettings { HeadlessMode = true }))            
            {
                chart.BeginUpdate();

                // Fixed output resolution (since head-less - legacy value)
                chart.Width = 1920;
                chart.Height = 1080;

                // From Arction Support: "this just loads and prepares the rendering device / releases unused resources, so no worries"
                chart.InitializeRenderingDevice(forceRecreateOfGraphicsResources: true);
                chart.OutputStream = new MemoryStream();

                // Applied before the 3D settings below, so the explicit background, title and view
                // settings set afterwards are the ones in effect.
                LightningChartHelper.SetChartDefaultRenderingOptions(chart);

                chart.ActiveView = ActiveView.View3D;
                chart.ChartBackground.Color = Color.FromArgb(255, 255, 255, 255);
                chart.ChartBackground.GradientColor = Color.FromArgb(255, 255, 255, 255);
                chart.Title.Visible = false;
                chart.ChartName = "Brain";

                var view = chart.View3D;
                view.FrameBox.Style = global::Arction.Wpf.Charting.Views.View3D.FrameBox.FrameBoxStyle.None;
                // A 100-unit cube with each axis spanning -50..50 gives the fixed coordinate space
                // that the annotations and electrode positions are placed in.
                view.Dimensions.SetValues(100, 100, 100);
                view.SetPredefinedLightingScheme(LightingScheme.Standard);
                view.XAxisPrimary3D.Visible = false;
                view.YAxisPrimary3D.Visible = false;
                view.ZAxisPrimary3D.Visible = false;
                view.XAxisPrimary3D.SetRange(-50, 50);
                view.YAxisPrimary3D.SetRange(-50, 50);
                view.ZAxisPrimary3D.SetRange(-50, 50);
                foreach (var wall in view.GetWalls()) wall.Visible = false;
                view.LegendBox.Visible = false;
                view.OrientationArrows.Visible = false;
                // The mesh is loaded from the working directory's data folder, so the file must be
                // present relative to Environment.CurrentDirectory.
                var model = new MeshModel(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
                model.LoadFromFile(Environment.CurrentDirectory + "\\data\\brain-cortex-blue-smaller-new.obj");
                model.RenderingOrder = MeshModelRenderingOrder.LRTB;
                model.Size.SetValues(140, 140, 140);
                model.Position.SetValues(0, -10, 1);
                model.Rotation.SetValues(-20, 0, 0);
                model.Fill = true;
                model.Wireframe = false;
                model.AllowUserInteraction = false;
                // RunContinuationsAsynchronously keeps the awaiting code from running inline
                // inside the chart's event handler when the result is set.
                var geometryTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                MeshModel.GeometryConstructedEventHandler geometryHandler = null;
                // Runs when the chart builds the mesh geometry and then detaches itself so it
                // fires only once. The task completes only when the geometry has vertices; an
                // empty geometry never completes it, and the wait ends by timeout.
                geometryHandler = (sender, e) =>
                {
                    e.Mesh.GeometryConstructed -= geometryHandler;
                    var modelGeometryX = e.X;
                    if (modelGeometryX != null && modelGeometryX.Any())
                    {
                        var modelGeometryLen = modelGeometryX.Length;
                        var modelFillColors = new int[modelGeometryLen];
                        // Min and max span all voxel values, so the lowest voxel gets the low end
                        // of the Jet map and the highest gets the high end.
                        var min = colorValues.Min();
                        var max = colorValues.Max();
                        var colorMap = new ColorMap(ColorMapType.Jet);
                        // Every vertex color gets alpha 100 out of 255, which makes the cortex
                        // partly transparent.
                        var widthThree = 100;
                        for (var i = 0; i < modelGeometryLen; i++)
                        {
                            // Vertex i takes its color from the voxel it maps to in the JSON index
                            // map; every vertex index must be a key in that map.
                            var idx = indices[i];
                            var color = colorMap.Map2Color(colorValues[idx], min, max);
                            modelFillColors[i] = System.Drawing.Color
                                .FromArgb(widthThree, color.ToWinFormsColor()).ToArgb();
                        }

                        model.UpdateFillColors(modelFillColors);
                        geometryTcs.TrySetResult(true);
                    }
                };
                model.GeometryConstructed += geometryHandler;
                view.MeshModels.Add(model);

                // This is series 0 in PointLineSeries3D; the two hidden series below make it
                // three, so the electrode spheres added later land at index 3.
                var pointLineSeries = new PointLineSeries3D(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
                pointLineSeries.PointStyle.Shape3D = PointShape3D.Sphere;
                pointLineSeries.LineVisible = false;
                pointLineSeries.Visible = true;
                pointLineSeries.IndividualPointColors = true;
                pointLineSeries.AllowUserInteraction = true;
                pointLineSeries.PointStyle.Size3D.SetValues(2, 2, 2);
                pointLineSeries.Highlight = Highlight.Off;
                pointLineSeries.PointStyle.Shape2D.Shape = Shape.RoundWithBorder;
                pointLineSeries.PointStyle.Shape2D.GradientFill = GradientFillPoint.None;
                pointLineSeries.PointStyle.Shape2D.Width = 1;
                pointLineSeries.PointStyle.Shape2D.Height = 1;
                pointLineSeries.ShowInLegendBox = false;
                view.PointLineSeries3D.Add(pointLineSeries);


                var headPointLineSeries3D = new PointLineSeries3D(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
                {
                    Tag = "All points",
                    Visible = false, // visible/not regulates displaying electrodes on the 3d model
                    ShowInLegendBox = false
                };

                view.PointLineSeries3D.Add(headPointLineSeries3D);

                var selectedPointLineSeries3D = new PointLineSeries3D(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
                {
                    Tag = "Selected Area points",
                    Visible = false, // visible/not displaying electrodes on the 3d model
                    ShowInLegendBox = false
                };

                view.PointLineSeries3D.Add(selectedPointLineSeries3D);


                var renderTcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

                LightningChart.AfterRenderingEventHandler renderHandler = null;
                // Completes on the first AfterRendering after subscription and then detaches. The
                // IsCompleted check and TrySetResult keep a late second call harmless.
                renderHandler = (s, e) =>
                {
                    chart.AfterRendering -= renderHandler;

                    if (!renderTcs.Task.IsCompleted)
                        renderTcs.TrySetResult(true);
                };
                // Subscribed before EndUpdate, so the render started by EndUpdate is not missed.
                chart.AfterRendering += renderHandler;

                var targetingData = new TargetingHelper().GetTargetingData();
                _ = targetingData.Pairs;
                var leftElectrode1 = ElectrodeLocation.Factory(maxPowerPairFrontal.Electrode1);
                var leftElectrode2 = ElectrodeLocation.Factory(maxPowerPairFrontal.Electrode2);
                var rightElectrode1 = ElectrodeLocation.Factory(maxPowerPairTemporal.Electrode1);
                var rightElectrode2 = ElectrodeLocation.Factory(maxPowerPairTemporal.Electrode2);

                // Raw electrode coordinates are rotated and scaled by _adjustLocation into the
                // mesh's axis space before they are drawn.
                var adjustedLeftElectrode1 = _adjustLocation(leftElectrode1);
                var adjustedLeftElectrode2 = _adjustLocation(leftElectrode2);
                var adjustedRightElectrode1 = _adjustLocation(rightElectrode1);
                var adjustedRightElectrode2 = _adjustLocation(rightElectrode2);

                // Y and Z are swapped when placing each sphere, matching the swap in
                // _createAnnotation, so the spheres and their labels share one position. Red marks
                // Electrode1 and black marks Electrode2 of each pair.
                var datapoints = _createSpheres(true, new[]
                {
                    new SeriesPoint3D(adjustedLeftElectrode1.X, adjustedLeftElectrode1.Z, adjustedLeftElectrode1.Y, Colors.Red, 2),
                    new SeriesPoint3D(adjustedLeftElectrode2.X, adjustedLeftElectrode2.Z, adjustedLeftElectrode2.Y, Colors.Black, 2),
                    new SeriesPoint3D(adjustedRightElectrode1.X, adjustedRightElectrode1.Z, adjustedRightElectrode1.Y, Colors.Red, 2),
                    new SeriesPoint3D(adjustedRightElectrode2.X, adjustedRightElectrode2.Z, adjustedRightElectrode2.Y, Colors.Black, 2),
                });

                // With the three series added above the count is 3, so the spheres are appended at
                // index 3; otherwise index 3 is replaced.
                if (chart.View3D.PointLineSeries3D.Count <= 3)
                {
                    chart.View3D.PointLineSeries3D.Add(datapoints);
                }
                else
                {
                    chart.View3D.PointLineSeries3D[3] = datapoints;
                }

                var annotations = new List<Annotation3D>
                {
                    _createAnnotation(adjustedLeftElectrode1.X, adjustedLeftElectrode1.Y, adjustedLeftElectrode1.Z, maxPowerPairFrontal.Electrode1, Colors.White),
                    _createAnnotation(adjustedLeftElectrode2.X, adjustedLeftElectrode2.Y, adjustedLeftElectrode2.Z, maxPowerPairFrontal.Electrode2, Colors.White),
                    _createAnnotation(adjustedRightElectrode1.X, adjustedRightElectrode1.Y, adjustedRightElectrode1.Z, maxPowerPairTemporal.Electrode1, Colors.White),
                    _createAnnotation(adjustedRightElectrode2.X, adjustedRightElectrode2.Y, adjustedRightElectrode2.Z, maxPowerPairTemporal.Electrode2, Colors.White)
                };

                annotations.AddRange(additionalAnnotations);
                // Replaces the view's annotation list: the four electrode labels come first,
                // followed by the view-specific orientation labels.
                chart.View3D.Annotations = annotations;
                view.Camera.ViewDistance = viewDistance;
                view.Camera.SetEulerAngles(angleX, angleY, angleZ);

                chart.EndUpdate();

                var surmiseInSeconds = 15;
                // One delay task serves both waits below, so geometry and rendering together must
                // finish within 15 seconds, not 15 each.
                var timeoutTask = Task.Delay(TimeSpan.FromSeconds(surmiseInSeconds));

                var completed = await Task.WhenAny(geometryTcs.Task, timeoutTask);
                if (completed == timeoutTask)
                {
                    throw new TimeoutException($"Timeout: Stimulation Targeting did not complete within {surmiseInSeconds} seconds.");
                }

                // The render wait comes after the geometry wait, so the saved frame is one drawn
                // after the fill colors were applied.
                completed = await Task.WhenAny(renderTcs.Task, timeoutTask);
                if (completed == timeoutTask)
                {
                    throw new TimeoutException($"Timeout: Stimulation Targeting did not complete within {surmiseInSeconds} seconds.");
                }

                LightningChartHelper.SaveChartOutputStream(chart, brainImagePath, (int)chart.Width,
                    (int)chart.Height);

                LightningChartHelper.DisposeSampleDataSeries(chart);
            }
        }

        /// <summary>
        /// Rotates an electrode position and then scales and offsets it. Tracing input (10, 20,
        /// 42): the rotation gives (-20, 10, 42). Then X = 20 / 2.2 = 9.09, Y = 10 / 2.1 * -1.3 + 4
        /// = -2.19, and Z = 42 / 2.1 - 18 = 2.
        /// </summary>
        private static ElectrodeLocation _adjustLocation(ElectrodeLocation electrodeLocation)
        {
            ElectrodeLocation adjustedElectrodeLocation = new ElectrodeLocation {
                X = -1 * electrodeLocation.Y,
                Y = electrodeLocation.X,
                Z = electrodeLocation.Z,
            };

            // The two negations of X cancel, so the final X equals the input Y divided by 2.2.
            adjustedElectrodeLocation.X = -1 * adjustedElectrodeLocation.X / 2.2;
            adjustedElectrodeLocation.Y = adjustedElectrodeLocation.Y / 2.1 * -1.3 + 4;
            adjustedElectrodeLocation.Z = adjustedElectrodeLocation.Z / 2.1 - 18;
            return adjustedElectrodeLocation;
        }

        /// <summary>
        /// Places a text label at an axis position, with the target equal to the location and no
        /// arrows, so only the label box shows. The y and z arguments are swapped into the point,
        /// so callers pass the vertical value as zValue.
        /// </summary>
        private static Annotation3D _createAnnotation(double xValue, double yValue, double zValue, string text, Color color)
        {
            var annotation = new Annotation3D()
            {
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                LocationAxisValues = new PointDoubleXYZ(xValue, zValue, yValue),
                Text = text,
                TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
                TargetAxisValues = new PointDoubleXYZ(xValue, zValue, yValue),
                Style = AnnotationStyle.RoundedRectangle,
                TextStyle = new global::Arction.Wpf.Charting.Annotations.AnnotationTextStyle()
                {
                    Color = color,
                    Font = new WpfFont(30),
                },
                ArrowStyleBegin = ArrowStyle.None,
                ArrowStyleEnd = ArrowStyle.None,
                AllowUserInteraction = false
            };
            return annotation;
        }

        /// <summary>
        /// Builds a sphere series from the given points, each 4 units wide, using the points' own
        /// colors and no connecting line. The datapoints flag only controls visibility.
        /// </summary>
        private static PointLineSeries3D _createSpheres(bool datapoints, SeriesPoint3D[] points)
        {
            PointLineSeries3D series = new PointLineSeries3D {
                AllowUserInteraction = true,
                Points = points,
                PointStyle = { Shape3D = PointShape3D.Sphere },
                LineVisible = false,
                LineStyle = { Width = 0.5, AntiAliasing = LineAntialias.None },
                IndividualPointColors = true
            };
            series.PointStyle.Size3D.SetValues(4, 4, 4);
            series.Visible = datapoints;
            series.Highlight = Highlight.Off;
            series.ShowInLegendBox = false;
            return series;
        }

        /// <summary>
        /// Crops a strip from one image file and saves it as a JPEG. The scales are fractions of
        /// the source size. fromTop and fromLeft anchor the strip at the top or left edge; when
        /// false, the strip is taken from the bottom or right edge.
        /// </summary>
        private static void CutAndSaveImageFromImage(string sourceFileName, string destinationFileName, double widthScale, double heightScale, bool fromTop, bool fromLeft)
        {
            using var originalImage = new System.Drawing.Bitmap(sourceFileName);

            // Calculate the dimensions of the cropped image
            int croppedWidth = (int)(originalImage.Width * widthScale);
            int croppedHeight = (int)(originalImage.Height * heightScale);

            // Determine the starting coordinates for cropping
            int startX = fromLeft ? 0 : originalImage.Width - croppedWidth;
            int startY = fromTop ? 0 : originalImage.Height - croppedHeight;

            using var croppedImage = new System.Drawing.Bitmap(croppedWidth, croppedHeight);
            using (var graphics = System.Drawing.Graphics.FromImage(croppedImage))
            {
                // Calculate the source rectangle for cropping
                var sourceRect = new System.Drawing.Rectangle(startX, startY, croppedWidth, croppedHeight);

                // Draw the cropped portion of the original image
                graphics.DrawImage(originalImage, new System.Drawing.Rectangle(0, 0, croppedWidth, originalImage.Height), sourceRect, System.Drawing.GraphicsUnit.Pixel);
            }

            croppedImage.Save(destinationFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
        }

        /// <summary>
        /// Sets the major and minor grid colors of the first X and Y axes from the style. Does
        /// nothing when either argument is null.
        /// </summary>
        private static void _setChartGridStyle(LightningChart chart, ChartStyleDto dto)
        {
            if (chart == null || dto == null)
            {
                return;
            }
            
            chart.ViewXY.YAxes[0].MajorGrid.Color = dto.ChartViewStyle.YAxesGridColor;
            chart.ViewXY.YAxes[0].MinorGrid.Color = dto.ChartViewStyle.YAxesGridColor;
            chart.ViewXY.XAxes[0].MajorGrid.Color = dto.ChartViewStyle.XAxesGridColor;
            chart.ViewXY.XAxes[0].MinorGrid.Color = dto.ChartViewStyle.XAxesGridColor;
        }

        /// <summary>
        /// Sets the spectrum chart's title, axis ranges, optional grid style, cursors and one empty
        /// series per channel. Does nothing for a null or empty channel list.
        /// </summary>
        private static void _createSpectrumChart(LightningChart chart, List<ChannelInfo> channels, SpectrumChartOptions spectrumChartOptions)
        {
            if(channels == null || channels.Count <= 0)            
                return;

            
                // Uses the metadata's XMax when present; otherwise keeps the current maximum of
                // the first X axis.
                var maxX = spectrumChartOptions.MetaData.XMax != null ? spectrumChartOptions.MetaData.XMax.GetValueOrDefault() : chart.ViewXY.XAxes[0].Maximum;
                SpectrumChartHelper.SetChartProperties(chart, 
                                                             spectrumChartOptions.ChartTitle,
                                                             spectrumChartOptions.ShowLegendBox,
                                                             spectrumChartOptions.MetaData.XMin,
                                                             maxX,
                                                             spectrumChartOptions.MetaData.YMin,
                                                             spectrumChartOptions.MetaData.YMax);
                
                if (spectrumChartOptions.ShowGrid)
                {
                        _setChartGridStyle(chart, spectrumChartOptions.ChartStyle);
                }

                if (spectrumChartOptions.LineSeriesCursors != null)
                {
                    chart.ViewXY.LineSeriesCursors = spectrumChartOptions.LineSeriesCursors;
                }

                // InitChannels receives the reciprocal of the bin width, for example 1 / 0.25 Hz =
                // 4. A non-positive DeltaX passes 0 instead of dividing by it.
                var deltaX = spectrumChartOptions.MetaData.DeltaX > 0 ? 1 / spectrumChartOptions.MetaData.DeltaX : 0;
                SpectrumChartHelper.InitChannels(chart, channels.Select(c => c.Name).ToArray(), spectrumChartOptions.BandDefinitionModel, 
                                                        spectrumChartOptions.IsEnabledBandDefinition, spectrumChartOptions.UseAreaSeries, 
                                                        spectrumChartOptions.IsFillArea, spectrumChartOptions.TraceThickness, spectrumChartOptions.ChartStyle, null, false, 
                                                        deltaX, spectrumChartOptions.MetaData.XMin);
                SpectrumChartHelper.SetSpectrumSaveImageColors(chart);
            
        }

        /// <summary>
        /// Turns each channel's power array into frequency points and adds them as an area series
        /// or a sample series. values[i] must belong to channels[i]. When FitPlotRange is set, it
        /// then fixes the X range and fits the Y axis.
        /// </summary>
        private static void _fillSpectrumChart(LightningChart chart, List<double[]> values, List<ChannelInfo> channels, SpectrumChartOptions spectrumChartOptions)
        {
            var maxValue = 0.0;

            for (var i = 0; i < channels.Count; i++)
            {
                if (spectrumChartOptions.IsEnabledBandDefinition)
                {
                    // The band model is cleared per channel so band values from the previous
                    // channel do not carry over.
                    spectrumChartOptions.BandDefinitionModel.Reset();
                }

                var samples = values[i];
                var numSamples = samples.Length;
                var deltaX = spectrumChartOptions.MetaData.DeltaX;

                SeriesPoint[] seriesPoints = new SeriesPoint[numSamples];
                AreaSeriesPoint[] areaSeriesPoints = new AreaSeriesPoint[numSamples];

                for (var j = 0; j < numSamples; j++)
                {
                    // Bin j sits at XMin + j * DeltaX; for example, XMin 0.5 and DeltaX 0.25 put j
                    // = 4 at 1.5 Hz.
                    var freq = j * deltaX + spectrumChartOptions.MetaData.XMin;
                    var power = samples[j];
                    seriesPoints[j] = new SeriesPoint(freq, power);
                    var areaSeriesPoint = new AreaSeriesPoint(freq, power);

                    areaSeriesPoints[j] = areaSeriesPoint;

                    if (spectrumChartOptions.IsEnabledBandDefinition)
                    {
                        // Each point is fed to the band model while the points are built, so band
                        // areas are collected before the series is added.
                        spectrumChartOptions.BandDefinitionModel.SetValues(areaSeriesPoint);
                    }

                    if (power > maxValue)
                    {
                        maxValue = power;
                    }
                }

                if (spectrumChartOptions.UseAreaSeries)
                {
                    SpectrumChartHelper.AddAreaSeries(
                        chart,
                        i,               
                        areaSeriesPoints, 
                        spectrumChartOptions.IsEnabledBandDefinition, 
                        spectrumChartOptions.BandDefinitionModel);
                }
                else
                {
                    SpectrumChartHelper.AddSampleDataSeries(
                        chart,
                        spectrumChartOptions.IsEnabledBandDefinition,
                        i,
                        samples);
                }
            }

            if (!spectrumChartOptions.FitPlotRange)
            {
                return;
            }

            // The X range is fixed at 1 to 60 whatever the metadata range is; only the Y axis is
            // fitted to the data.
            chart.ViewXY.XAxes[0].SetRange(1, 60);
            chart.ViewXY.YAxes[0].Fit(1, out var isRedrawRequired); // Render plot fit so that all data fits axis
        }

        /// <summary>
        /// Loads one type's maps into the pool by position: data map i goes to view model i. Slots
        /// beyond the data count are hidden and marked inactive, which removes them from every wait
        /// and save in _generateHeadMaps.
        /// </summary>
        private static void _setHeadMaps(List<HeadlessHeadMapViewModel> headMaps, MultiHeadMapData AllHeadMapData, bool isZScore)
        {
            // map 12 HeadMap views with Z Score/No-Z score data
            for (var i = 0; i < headMaps.Count; i++)
            {
                if (i >= AllHeadMapData.Count)
                {
                    headMaps[i].SetVisibility("Hidden");
                    headMaps[i].SetIsActive(false);
                    continue;
                }

                var headMap = headMaps[i];
                headMap.SetVisibility("Visible");
                headMaps[i].SetIsActive(true);
                var headMapData = AllHeadMapData[i];
                // The collection-wide range applies first; maps with grid data replace it below.
                headMap.SetColorMinMax(AllHeadMapData.Min, AllHeadMapData.Max);
                headMap.SetIsZScore(isZScore);

                if (headMapData.GridData.Length > 0)
                {
                    // Z-score maps share a fixed range of -3 to 3 so colors compare across maps.
                    // Absolute maps are scaled to their own channel minimum and maximum.
                    if (isZScore)
                    {
                        headMap.SetColorMinMax(-3.0d, 3.0d);
                    }
                    else
                    {
                        var min = headMapData.ChannelData.MinBy(x => x);
                        var max = headMapData.ChannelData.MaxBy(x => x);

                        headMap.SetColorMinMax(min, max);
                    }
                }

                var title = headMapData.Title;
                // Titles beginning with "F" have every "F" removed and " Hz" appended, so "F12"
                // becomes "12 Hz".
                if (title.StartsWith("F"))
                {
                    var numericPart = title.Replace("F", null);
                    title = $"{numericPart} Hz";
                }

                headMap.SetTitle(title);
                // Feeding the grid data is the step that later sets IsDataLoaded, which
                // _generateHeadMaps waits for.
                headMap.FeedData(headMapData.GridData);
            }
        }

        /// <summary>
        ///  Singal 'EndUpdate()' then wait for rendering
        ///  This method outputs a Result object that is not failure
        ///  if rendering completes before time out (10 seconds),  This outcome is considered success.
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="timeout">Time out in seconds</param>
        /// <returns>A failed result object is returned if rendering is not done in 10(default) seconds.</returns>
        private static async Task<Result> _endUpdateAndWaitForRenderingAsync(LightningChart chart, int timeout)
        {
            var result = new Result();
            // RunContinuationsAsynchronously keeps the awaiting caller from continuing inside the
            // chart's rendering event.
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            LightningChart.AfterRenderingEventHandler handler = null!;
            handler = (s, e) =>
            {
                // technically there is a short timing issue here (tiny bit of code between capture and detach) - but negligible
                chart.AfterRendering -= handler;      
                tcs.TrySetResult(true);                     
            };

            // The handler is attached before EndUpdate so the render that EndUpdate triggers is
            // caught.
            chart.AfterRendering += handler;

            chart.EndUpdate();

            try
            {
                var completed = await Task.WhenAny(tcs.Task, Task.Delay(TimeSpan.FromSeconds(timeout)));
                // Success means the render event won the race against the delay; a timeout leaves
                // IsSuccessful false, and each caller turns that into a TimeoutException.
                result.IsSuccessful = completed == tcs.Task;
            }
            finally
            {
                // Detaching again covers the timeout path, where the handler never ran. Removing a
                // handler that is already gone has no effect on a standard event.
                chart.AfterRendering -= handler;   // Safety net for callers that don't cause RenderingComplete event to fire 
            }
            return result;
        }

    }

}
