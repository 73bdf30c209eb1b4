/*
 * Settings for a one-input block that re-references EEG data through a montage converter supplied
 * by the Nordenix services. FromSettings and OutputLabels each ask those services for a converter
 * built from the same montage type, channel map and excluded-channel list, so the labels shown
 * match the rows the engine will produce. SetDefaults supplies the linked-ears montage and a
 * factory channel map, and OutputLabels calls it when no channel map is set.
 */
using System.Linq;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings
{
    public class EEG1020MontageConverterBlockSettings : NordenixMontagedBlockSettings
    {
        public override string Description
        {
            get { return "Converts LE reference to some other reference montage."; }
        }

        public override bool HasIndicator
        {
            get { return false; }
        }

        public override int MaxPortCount
        {
            get { return 1; }
        }

        public override bool HasOutput
        {
            get { return true; }
        }

        public NFChannelMapInfo ChannelMapInfo { get; set; }


        /// <summary>
        /// The services are stored because OutputLabels needs them later to build a converter.
        /// </summary>
        public EEG1020MontageConverterBlockSettings(ICascadeProcessingServices services) :base()
        {
            ProcessingServices = services;
        }

        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // The cast throws InvalidCastException when the host's services do not implement
            // INordenixCascadeProcessingServices.
            var nordenixServices = (INordenixCascadeProcessingServices) services;
            var montageConverter = nordenixServices.CreateMontageConverter(OutputMontageSetting.MontageType, ChannelMapInfo,
                OutputMontageSetting.AverageReferenceExcludedChannels);
            var engine = new EEG1020MontageConverterEngine(this, montageConverter);
            return engine;
        }

        /// <summary>
        /// Accepts any combination; no montage setting is checked here.
        /// </summary>
        public override bool Validate(out string msg)
        {
            msg = "";
            return true;
        }

        /// <summary>
        /// The excluded-channel list starts empty, so no channel is excluded by default.
        /// </summary>
        public override void SetDefaults()
        {
            OutputMontageSetting = new MontageSetting()
            {
                MontageType = MontageType.LinkedEars,
                IncludeHR = true,
                OutputView = ChannelViewType.ViewA,
                AverageReferenceExcludedChannels =  new System.Collections.Generic.List<int>()
            };

            ChannelMapInfo = NFChannelMapInfo.FactoryQ21SingleSource();
        }

        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                var nordenixServices = (INordenixCascadeProcessingServices) ProcessingServices;

                // SetDefaults also replaces OutputMontageSetting, so a montage chosen before a
                // channel map was set is reset to linked ears.
                if (ChannelMapInfo == null)
                {
                    SetDefaults();
                }
                // A fresh converter is created on every read just to obtain labels; the row labels
                // follow the enumeration order of its label dictionary's Values.
                var converter = nordenixServices.CreateMontageConverter(OutputMontageSetting.MontageType, ChannelMapInfo,OutputMontageSetting.AverageReferenceExcludedChannels);
                // Unit is copied from the first input label, so at least one input label must
                // exist whenever this property is read.
                return new ProcessingBlockLabels()
                {
                    RowLabels = converter.GetOutputLabels(new MontageOutputSetting()
                    {
                        OutputView = OutputMontageSetting.OutputView,
                        IncludeHR = OutputMontageSetting.IncludeHR
                    }).Values.ToList().ToArray(),
                    DataFormat = 0,
                    RowTitle = "Channels",
                    Title = "EEG Raw Data",
                    Unit = InputLabels[0].Unit

                };
            }
        }
    }

    
}
