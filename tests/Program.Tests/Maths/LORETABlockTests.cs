using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using Zalbezo.CascadeProcessing;
using Zalbezo.Common.Inverse.CascadeProcessing.Settings;
using Zalbezo.Common.Inverse.SourceModel;

namespace Program.Tests.Maths
{
    // The shipped placeholder source model (Loreta2394.est) has two voxels, at (0,0,0) and (10,0,0):
    // the x, y, z kernel rows of voxel 0 read channels 1-3 and those of voxel 1 channels 4-6, and each
    // atlas has one area holding both voxels.
    public class LORETABlockTests
    {
        // Channel c (0-based) holds c + 1 in even samples and -(c + 1) in odd ones; 20 rows, of which
        // the block uses the first 19.
        private static double[,] Chunk(int samples)
        {
            var data = new double[20, samples];
            for (int c = 0; c < 20; c++)
                for (int s = 0; s < samples; s++)
                    data[c, s] = s % 2 == 0 ? c + 1 : -(c + 1);
            return data;
        }

        private static List<double[,]> Run(LORETABlockSettings settings, double rate, int chunks, int samples, int expected)
        {
            var block = settings.FromSettingsBase(null);
            var outputs = new BlockingCollection<double[,]>();
            block.DataOutputReady += (s, e) => outputs.Add(e.ProcResult.Data);
            block.AddInputPort(new string[0, 0]);
            block.IncomingMetaData(0, new MetaDataEventArgs { ProcMetaData = new BlockMetaData { DataRate = rate } });
            block.StartTask();
            for (int i = 0; i < chunks; i++)
                block.SendData(0, new DataFlow { Index = i, Data = Chunk(samples) });
            var result = new List<double[,]>();
            while (result.Count < expected && outputs.TryTake(out var output, 5000))
                result.Add(output);
            Thread.Sleep(100);
            block.StopTask();
            Assert.Empty(outputs);
            return result;
        }

        [Fact]
        public void AllVoxelsAllTimesGiveDipoleMagnitudes()
        {
            var settings = new LORETABlockSettings();
            settings.SetDefaults();

            var output = Assert.Single(Run(settings, 250, 1, 2, 1));

            // |(1,2,3)| = sqrt 14 and |(4,5,6)| = sqrt 77, the same for the negated second sample.
            Assert.Equal(new[,] { { Math.Sqrt(14), Math.Sqrt(14) }, { Math.Sqrt(77), Math.Sqrt(77) } }, output);
        }

        [Fact]
        public void SingleTimeAreasEmitOncePerRateSamples()
        {
            var settings = new LORETABlockSettings();
            settings.SetDefaults();
            settings.CalculationSettings.TimeOutput = TimeOutputType.SingleTime;
            settings.CalculationSettings.VoxelOutput = VoxelOutputType.SelectedArea;
            settings.CalculationSettings.OutputSelections = new List<LORETAOutputSelection>
            {
                new LORETAOutputSelection { AtlasIndex = 2, AreaIndex = 0, CalculationType = VoxelCalculationType.Average },
                new LORETAOutputSelection { AtlasIndex = 2, AreaIndex = 0, CalculationType = VoxelCalculationType.CenterVoxel }
            };

            // Rate 4, blocks of 3: 3 < 4 emits nothing, 6 emits and keeps 2, 5 emits and keeps 1, 4 emits.
            var outputs = Run(settings, 4, 4, 3, 3);

            Assert.Equal(3, outputs.Count);
            // One column, from the block's first sample. The area's centroid (5,0,0) is as far from
            // both voxels, so the first voxel is its centre.
            foreach (var output in outputs)
                Assert.Equal(new[,] { { (Math.Sqrt(14) + Math.Sqrt(77)) / 2 }, { Math.Sqrt(14) } }, output);
        }
    }
}
