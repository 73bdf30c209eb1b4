/*
 * Exercises arithmetic and matrix-reshaping blocks on small fixed matrices, mostly through
 * EngineKit.RunBlock, whose inputs go to the block's ports in argument order and whose whole
 * result array is compared. Rows are channels and columns are samples throughout. One test drives
 * an engine by hand to show that data sent before the block knows its rate is held until the
 * metadata arrives.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Settings.MathOperations;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;

namespace Program.Tests.Engine
{
    // Block loops hold pool threads while they run, so the pipeline tests run one at a time.
    [Collection("Engine")]
    public class MathAndSignalBlockTests
    {
        /// <summary>
        /// Shared by every test; where a block is given A to scale, a clone is passed so the static
        /// array keeps its values for the other tests.
        /// </summary>
        private static readonly double[,] A = { { 1, 2, 3 }, { 4, 5, 6 } };
        private static readonly double[,] B = { { 10, 20, 30 }, { 40, 50, 60 } };

        [Fact]
        public void SumAddsThePortsElementByElement()
        {
            var settings = new SumBlockSettings { CurrPortCount = 2 };
            // Ports 0 and 1 take A and B: 1 + 10 = 11 through 6 + 60 = 66.
            Assert.Equal(new double[,] { { 11, 22, 33 }, { 44, 55, 66 } }, EngineKit.RunBlock(settings, 100, A, B));
        }

        [Fact]
        public void DifferenceSubtractsSameShapesAndASingleReferenceRowFromEveryRow()
        {
            // With equal shapes port 0 minus port 1: 10 − 1 = 9 through 60 − 6 = 54.
            Assert.Equal(new double[,] { { 9, 18, 27 }, { 36, 45, 54 } }, EngineKit.RunBlock(new DifferenceBlockSettings(), 100, B, A));
            var reference = new double[,] { { 1, 1, 2 } };
            // A one-row reference is taken from each row: the second row gives 40 − 1 = 39, 50 − 1
            // = 49 and 60 − 2 = 58.
            Assert.Equal(new double[,] { { 9, 19, 28 }, { 39, 49, 58 } }, EngineKit.RunBlock(new DifferenceBlockSettings(), 100, B, reference));
        }

        [Fact]
        public void ScalarMultiplyScalesTheInput()
        {
            var settings = new ScalarMultiplyBlockSettings { ScaleFactor = -2 };
            Assert.Equal(new double[,] { { -2, -4, -6 }, { -8, -10, -12 } }, EngineKit.RunBlock(settings, 100, (double[,])A.Clone()));
        }

        [Fact]
        public void DataQueuedBeforeTheMetadataIsTakenInStepOnceItArrives()
        {
            // Created directly instead of through RunBlock, so the data can be sent before any
            // metadata.
            var engine = new ScalarMultiplyBlockSettings { ScaleFactor = 2 }.FromSettingsBase(EngineKit.Services());
            // Outputs come from the engine's own thread; the blocking collection lets the test
            // wait for them with a timeout.
            var outputs = new BlockingCollection<double[,]>();
            engine.DataOutputReady += (_, e) => outputs.Add(e.ProcResult.Data);
            engine.AddInputPort(null);
            engine.StartTask();
            try
            {
                // The chunk waits a few 8 ms cycles for the metadata, fewer than the limit of 10.
                engine.SendData(0, new DataFlow { Index = 0, Data = (double[,])A.Clone() });
                // Leaves the chunk queued while the block still has no data rate.
                Thread.Sleep(20);
                engine.IncomingMetaData(0, new MetaDataEventArgs { ProcMetaData = new BlockMetaData { DataRate = 100 } });
                Assert.True(outputs.TryTake(out var output, 5000));
                Assert.Equal(new double[,] { { 2, 4, 6 }, { 8, 10, 12 } }, output);
            }
            finally
            {
                // Stops the loop even when an assertion fails, so its thread is not left running
                // into the next test.
                engine.StopTask();
            }
        }

        [Fact]
        public void BufferEmitsTheLastWindowEveryStep()
        {
            // 100 Hz: a 100 ms window holds 10 samples and a new window comes every 50 ms (5 samples).
            var settings = new BufferBlockSettings { BufferLengthMs = 100, BufferOverlapMs = 50 };
            var output = EngineKit.RunBlock(settings, 100, new double[,] { { 1, 2, 3, 4, 5 } });
            // Five samples are exactly one 50 ms step; the 10-sample window starts as zeros, so
            // the new samples fill its last five places.
            Assert.Equal(new double[,] { { 0, 0, 0, 0, 0, 1, 2, 3, 4, 5 } }, output);
        }

        [Fact]
        public void BufferWaitsForAFullStep()
        {
            var settings = new BufferBlockSettings { BufferLengthMs = 100, BufferOverlapMs = 50 };
            // Three samples are less than the 5-sample step, so no window is emitted and RunBlock
            // returns null.
            Assert.Null(EngineKit.RunBlock(settings, 100, new double[,] { { 1, 2, 3 } }));
        }

        [Fact]
        public void TransposeSwapsRowsAndColumns()
        {
            // Output[c, r] equals A[r, c], so the 2×3 input becomes 3×2.
            Assert.Equal(new double[,] { { 1, 4 }, { 2, 5 }, { 3, 6 } }, EngineKit.RunBlock(new TransposeBlockSettings(), 100, A));
        }

        [Fact]
        public void SelectorsPickChannelsColumnsAndElementsInTheirOrder()
        {
            var channels = new ChannelSelectorBlockSettings { SelectedChannels = new List<int> { 1, 0 } };
            // Rows come out in list order, row 1 first.
            Assert.Equal(new double[,] { { 4, 5, 6 }, { 1, 2, 3 } }, EngineKit.RunBlock(channels, 100, A));

            var columns = new ColumnSelectorBlockSettings { SelectedColumns = new List<int> { 2, 0 } };
            // Columns 2 then 0 of each row: {3, 1} and {6, 4}.
            Assert.Equal(new double[,] { { 3, 1 }, { 6, 4 } }, EngineKit.RunBlock(columns, 100, A));

            var elements = new GeneralizedMatrixElementSelectorBlockSettings
            {
                OutputSelections = new List<GeneralizedMatrixElementSelectorOutputSelection>
                {
                    new() { RowIndex = 1, ColumnIndex = 2 },
                    new() { RowIndex = 0, ColumnIndex = 1 }
                }
            };
            // Each selection becomes one output row of one column: A[1, 2] = 6, then A[0, 1] = 2.
            Assert.Equal(new double[,] { { 6 }, { 2 } }, EngineKit.RunBlock(elements, 100, A));
        }
    }
}
