/*
 * Block that smooths its first input with a RunningAverager. The averager is built in
 * GenerateMetaData, once the input data rate is known from InputMetaData, with a buffer length of
 * SmoothingTimems. DoProcessing therefore needs GenerateMetaData to have run first.
 */
using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CascadeProcessing.Settings.MathOperations;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.SignalProcessing.Buffered;

namespace Zalbezo.CascadeProcessing.Engines.MathOperations
{
    public class RunningAverageEngine : ProcessingBlockBase
    {
        /// <summary>
        /// Null until GenerateMetaData runs. Each later run replaces it with a fresh averager,
        /// which drops any buffered history.
        /// </summary>
        private          RunningAverager?         _averager;
        private readonly BlockOutputDataFormat _inputScheme;

        public RunningAverageEngine(RunningAverageSettings settings) : base(settings)
        {
            // The data format of input 0 is read once at construction and reused for every
            // averager created later.
            _inputScheme = settings.GetInputLabels(0).DataFormat;
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            return _averager!.DoProcessing(inputData[0]);
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            _averager = new(new()
                      {
                          DataFormat = _inputScheme,
                          DataRate = InputMetaData[0].ProcMetaData.DataRate,
                          BufferTimems = ((RunningAverageSettings) Settings).SmoothingTimems
                      });

            return base.GenerateMetaData();
        }
    }
}
