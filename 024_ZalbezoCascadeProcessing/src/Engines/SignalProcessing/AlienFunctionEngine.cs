/*
 * Wraps an injected IAlienCascadeFunction as a processing block. DoProcessing hands the whole
 * input list to that function and returns its result unchanged. The published metadata carries
 * only the data rate the same function reports.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Settings.SignalProcessing;

namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class AlienFunctionEngine : ProcessingBlockBase
    {
        #region fields

        /// <summary>
        /// Does all of the block's work. Both the output and the data rate reported in metadata
        /// come from this object.
        /// </summary>
        private readonly IAlienCascadeFunction _alienCascadeFunction;

        #endregion

        public AlienFunctionEngine(ProcessingBlockSettingsBase settings, 
            IAlienCascadeFunction alienCascadeFunction) : base(settings)
        {
            _alienCascadeFunction = alienCascadeFunction;
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            return _alienCascadeFunction.DoProcessing(inputData);
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            return new MetaDataEventArgs
            {
                ProcMetaData = new BlockMetaData
                {
                    DataRate = _alienCascadeFunction.GetDataRate()
                }
            };
        }
    }
}
