/*
 * Tests the montage converters, which turn one input sample from 37 electrodes plus a heart-rate
 * channel into bipolar, referential, average-reference and Laplacian channels. The Convert helper
 * builds a converter through Factory for a montage and view, runs one sample through it, and pairs
 * each output row with its label. Each test then recomputes, from the same input, the value the
 * label implies. Other tests check the subplot grid, the Laplacian neighbour tables, refused
 * montages and views, and hash-set equality of deep-copied data options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Xunit;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;

namespace Program.Tests.CoreDomain
{
    public class MontageConverterTests
    {
        // A Q21 pair recording: the 37 electrodes, then the heart-rate channel.
        private static readonly List<string> Names = EEG1020Helper.NordenixChannelNames37.Append("HR").ToList();

        /// <summary>One sample; electrode i holds 2^i, so every difference of two electrodes is unique.</summary>
        private static double[] Sample() => Names.Select((_, i) => Math.Pow(2, i)).ToArray();

        /// <summary>
        /// The name match ignores case. A name that is not found gives index −1, and Sample()[-1]
        /// then throws, failing the test.
        /// </summary>
        private static double Value(string name) => Sample()[Names.FindIndex(n => n.Equals(name, StringComparison.OrdinalIgnoreCase))];

        /// <summary>
        /// Wraps the sample as an n-by-1 matrix, with rows as channels and one column as the single
        /// time point, and returns the labels with the values of that column.
        /// </summary>
        private static (List<string> Labels, double[] Values) Convert(MontageType montage, ChannelViewType view, double[] sample, bool hr = false)
        {
            var converter = NFLinkedEarsMontageConverterBase.Factory(montage, NFChannelMapInfo.FromChannelNameList(Names.ToList()), new List<int>());
            var setting = new MontageOutputSetting { OutputView = view, IncludeHR = hr };
            var data = new double[sample.Length, 1];
            for (var i = 0; i < sample.Length; i++) data[i, 0] = sample[i];
            var converted = converter.Convert(data, setting);
            var labels = converter.GetOutputLabels(setting).Values.ToList();
            // Each output row must have exactly one label.
            Assert.Equal(labels.Count, converted.GetLength(0));
            return (labels, Enumerable.Range(0, converted.GetLength(0)).Select(i => converted[i, 0]).ToArray());
        }

        /// <summary>
        /// Five montages times three views give 15 cases. The Cz-referential labels name a pair the
        /// same way the bipolar labels do.
        /// </summary>
        public static IEnumerable<object[]> BipolarViews() =>
            from montage in new[] { MontageType.AnteriorPosteriorBipolarMontage, MontageType.TransverseBipolarMontage, MontageType.CircumferenceBipolarMontage, MontageType.CzReferentialMontage, MontageType.DoubleBananaMontage }
            from view in new[] { ChannelViewType.ViewA, ChannelViewType.ViewB, ChannelViewType.ViewAAndB }
            select new object[] { montage, view };

        [Theory]
        [MemberData(nameof(BipolarViews))]
        public void EachBipolarChannelIsTheDifferenceItsLabelNames(MontageType montage, ChannelViewType view)
        {
            var (labels, values) = Convert(montage, view, Sample());
            Assert.NotEmpty(labels);
            for (var i = 0; i < labels.Count; i++)
            {
                // Splits a label at '-' into the two electrodes it names.
                var pair = labels[i].Split('-');
                // Differences of powers of two up to 2^37 are exact in a double, so == can be used
                // instead of a tolerance.
                Assert.True(Value(pair[0]) - Value(pair[1]) == values[i], $"{labels[i]}: {values[i]}");
            }
        }

        [Fact]
        public void ReferentialMontagesKeepOrReReferenceTheElectrodes()
        {
            // Linked ears keeps the 19 view-A electrodes unchanged. HR is appended because hr is
            // true.
            var (labels, values) = Convert(MontageType.LinkedEars, ChannelViewType.ViewA, Sample(), hr: true);
            Assert.Equal(EEG1020Helper.NordenixChannelNames19.Select(n => n + "-LE").Append("HR"), labels);
            Assert.Equal(EEG1020Helper.NordenixChannelNames19.Select(Value).Append(Value("HR")), values);

            // Average reference: each electrode minus the mean of the other electrodes of the view.
            (labels, values) = Convert(MontageType.AverageReference, ChannelViewType.ViewB, Sample());
            var group = EEG1020Helper.NordenixChannelNamesGroupB;
            Assert.Equal(group.Select(n => n + "-Av"), labels);
            for (var i = 0; i < group.Count; i++)
                Assert.Equal(Value(group[i]) - group.Where((_, j) => j != i).Average(Value), values[i], 6);

            // Laplacian: each electrode minus the mean of its scalp neighbours; Cz's are Fz, C3, C4, Pz.
            (labels, values) = Convert(MontageType.LaplacianMontage, ChannelViewType.ViewA, Sample());
            // The Laplacian label for Cz is "Cz-Cz'".
            var cz = labels.IndexOf("Cz-Cz'");
            Assert.Equal(Value("Cz") - new[] { "Fz", "C3", "C4", "Pz" }.Average(Value), values[cz], 6);

            // A common signal on every electrode leaves nothing in any re-referenced channel.
            foreach (var montage in new[] { MontageType.AverageReference, MontageType.AverageReference1, MontageType.AverageReference2, MontageType.LaplacianMontage })
                foreach (var view in new[] { ChannelViewType.ViewA, ChannelViewType.ViewB, ChannelViewType.ViewAAndB })
                    Assert.All(Convert(montage, view, Names.Select(_ => 7.0).ToArray()).Values, v => Assert.Equal(0, v, 9));
        }

        [Fact]
        public void AverageReferencePresetLeavesItsChannelsOutOfEachCapsAverage()
        {
            // Average Reference-1 leaves Fp1, Fp2, O1 and O2, and Fpz and Oz of cap B, out of the average.
            var excluded = new[] { "Fp1", "Fp2", "O1", "O2", "Fpz", "Oz" };
            foreach (var (view, group) in new[] { (ChannelViewType.ViewA, EEG1020Helper.NordenixChannelNames19), (ChannelViewType.ViewB, EEG1020Helper.NordenixChannelNamesGroupB) })
            {
                var values = Convert(MontageType.AverageReference1, view, Sample()).Values;
                // The electrodes left in the average are the cap's group minus the excluded ones.
                var good = group.Except(excluded).ToList();
                for (var i = 0; i < group.Count; i++)
                    Assert.Equal(Value(group[i]) - good.Where(n => n != group[i]).Average(Value), values[i], 6);
            }
        }

        [Theory]
        [InlineData(MontageType.AnteriorPosteriorBipolarMontage)]
        [InlineData(MontageType.TransverseBipolarMontage)]
        [InlineData(MontageType.CircumferenceBipolarMontage)]
        [InlineData(MontageType.DoubleBananaMontage)]
        public void CombinedViewGridHasACellForEachChannel(MontageType montage)
        {
            var converter = NFLinkedEarsMontageConverterBase.Factory(montage, NFChannelMapInfo.FromChannelNameList(Names.ToList()), new List<int>());
            var setting = new MontageOutputSetting { OutputView = ChannelViewType.ViewAAndB, IncludeHR = true };
            // The total count passed in includes HR, yet the grid has only as many cells as EEG
            // outputs, so HR gets no cell.
            var grid = converter.GetSubPlotLocations(ChannelViewType.ViewAAndB, converter.GetTotalOutputChannelCount(setting));
            var cells = grid.SubPlotCoordinates;
            Assert.Equal(converter.GetEEGOutputChannelCount(setting), cells.Count);
            // No two channels may share a cell.
            Assert.Equal(cells.Count, cells.Select(c => (c.Row, c.Column)).Distinct().Count());
            Assert.All(cells, c => Assert.True(c.Row < grid.NumberOfRows && c.Column < grid.NumberOfColumns));
        }

        [Fact]
        public void LaplacianTablesHoldAListForEachOfThe19Electrodes()
        {
            // Pz's own neighbour list equals entry 18 of the full table, which ties table position
            // to the channel-order enum.
            Assert.Equal(NFLinkedEarsToLaplacianMontageConverter.GetViewAChannelNeighbors(NordenixChannelOrder.Pz), NFLinkedEarsToLaplacianMontageConverter.GetAllViewAChannelNeighbors()[18]);
            Assert.Equal(19, NFLinkedEarsToLaplacianMontageConverter.GetAllViewAChannelVerticalGroups().Count);
            Assert.Equal(19, NFLinkedEarsToLaplacianMontageConverter.GetAllViewAChannelHorizontalGroups().Count);
        }

        [Fact]
        public void UnsupportedViewsAndMontagesAreRefused()
        {
            // The average reference has no raw view.
            Assert.Throws<NotImplementedException>(() => Convert(MontageType.AverageReference, ChannelViewType.ViewRaw, Sample()));
            // An undefined montage value is refused even though the map and list are null.
            Assert.Throws<ArgumentOutOfRangeException>(() => NFLinkedEarsMontageConverterBase.Factory((MontageType)999, null, null));
            // A 19-channel recording has no B electrodes.
            var single = NFLinkedEarsMontageConverterBase.Factory(MontageType.AverageReference, NFChannelMapInfo.FactoryQ21SingleSource(), null);
            Assert.Equal("recording is not compatible for CapB view.",
                Assert.Throws<Exception>(() => single.Convert(new double[20, 1], new MontageOutputSetting { OutputView = ChannelViewType.ViewB })).Message);
        }

        [Fact]
        public void MontagedDataOptionsFindTheirDeepCopyInAHashSet()
        {
            var options = new SeazonedDataOptions
            {
                MontageSettings = new MontageOptions { MontageType = MontageType.AverageReference, AverageReferenceExcludedChannels = new List<int> { 0, 1 }, OutputSetting = new MontageOutputSetting { OutputView = ChannelViewType.ViewA } },
                FilteringOptions = BasicFilteringOptions.DefaultOptions(),
                MarkerLabelIndices = new EquatableList<int> { 2 }
            };
            // HashSet.Contains uses GetHashCode and then Equals, so the deep copy must agree with
            // the original on both.
            Assert.Contains(options.DeepCopy(), new HashSet<SeazonedDataOptions> { options });
            // The whole recording: no marker labels.
            options.MarkerLabelIndices = null;
            // Hashing and equality must also hold when MarkerLabelIndices is null.
            Assert.Contains(options.DeepCopy(), new HashSet<SeazonedDataOptions> { options });
        }
    }
}
