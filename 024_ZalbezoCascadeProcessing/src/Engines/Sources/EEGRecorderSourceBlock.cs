/*
 * Extends the EEG streaming source with two recorded-data behaviours. When the recorded source
 * reports its end, the end arguments are forwarded as block metadata. A "Jump" play-time property
 * seeks the source to a time and publishes the resulting sample index with the sampling rate as
 * metadata. All other properties fall through to the base handling.
 */
using System;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Engines.Sources
{
    /// <summary>
    /// Carries the sample index the recorded source moved to after a jump.
    /// </summary>
    public class TimeJumpInformation
    {
        public int NewIndex { get; set; }
    }
    public class EEGRecorderSourceBlock : EEGSourceBlock
    {
        
        public EEGRecorderSourceBlock(ProcessingBlockSettingsBase settings, IEEGRecordedDataSource source) : 
            base(settings, source)
        {
            source.SourceEnded += (sender, args) =>
                                  {
                                      OnMetaDataReady(new MetaDataEventArgs
                                      {ProcMetaData = new BlockMetaData {MetaData = args}});
                                      
                                  };
        }

        public override void  PlayTimePropertyChanged(string propertyName, object value)
        {
            if (propertyName.Equals("Jump", StringComparison.InvariantCultureIgnoreCase))
            {
                int newIndex;
                lock (Settings)
                {
                    // The value must be a boxed double; any other boxed type makes this unboxing
                    // cast throw InvalidCastException.
                    var t = (double)value;
                    newIndex = ((IEEGRecordedDataSource)DataSource).Jump2Time(t);
                }
                OnMetaDataReady(new MetaDataEventArgs
                {
                    ProcMetaData = new BlockMetaData()
                    {
                        DataRate = SamplingRate,
                        MetaData = new TimeJumpInformation()
                        {
                            NewIndex = newIndex
                        }
                    },
                });
                
                
                return;
            }
            base.PlayTimePropertyChanged(propertyName,value);
        }

    }
}
