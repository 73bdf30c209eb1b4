/*
 * Combines source streams through CombinerEngine and changes only the metadata step, so downstream
 * blocks receive the first input's data rate and its time-stamp metadata unchanged.
 */
namespace Nordenix.CoreUtils.CascadeProcessing.Engines
{
    #region using

    using System;
    using Zalbezo.CascadeProcessing;
    using Zalbezo.CascadeProcessing.Engines.Sources;
    using Zalbezo.CascadeProcessing.Engines.SignalManipulation;
    using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
    using Zalbezo.CoreUtils.Interfaces;

    #endregion using

    public class NFSourceCombinerBlock : CombinerEngine
    {
        #region ctor

        public NFSourceCombinerBlock(CombinerBlockSettings settings, IStatistics statsEngine) : base(settings, statsEngine)
        {

        }
        #endregion ctor


        /// <summary>
        /// Only the first input's metadata is checked and forwarded. Any value that is not
        /// LocalTimeMetaData, null included, stops setup with an exception instead of falling back
        /// to the base implementation.
        /// </summary>
        protected override MetaDataEventArgs GenerateMetaData()
        {
            var givenMetaData = InputMetaData[0].ProcMetaData.MetaData;
            if (givenMetaData is LocalTimeMetaData)
            {
                return new MetaDataEventArgs
                {
                    ProcMetaData = new BlockMetaData
                    {
                        DataRate = InputMetaData[0].ProcMetaData.DataRate,
                        MetaData = givenMetaData
                    }
                };
            }
            throw new Exception("source meta data does not have tome stamp.");
        }
    }
}
