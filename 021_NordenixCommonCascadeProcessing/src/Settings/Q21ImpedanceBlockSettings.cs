/*
 * Settings for the Q21 impedance source. It reads every 50 ms, takes the channel order map from
 * the shared Q21/Ralvidor base, and labels rows with the shared ViewA names for device 0 and its
 * own 21 names otherwise. FromSettings opens the Q21 device through the Nordenix services with
 * PcanHandle and pairs it with a timer in the shared impedance engine.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings{
    public class Q21ImpedanceBlockSettings : Q21RalvidorImpedanceBlockSettingsBase
    {
        public override string Description
        {
            get { return  "Source Block for Q21 Impedance Measurement Mode"; }
        }

        /// <summary>
        /// Passed unchanged to CreateQ21Impedance; nothing here checks it.
        /// </summary>
        public ushort PcanHandle { get; set; }

        public override int ReadIntervalms
        {
            get
            {
                return 50;
            }
        }

        public override ProcessingBlockLabels OutputLabels
        {
            get
            {
                string[] rowLabels;
                // Only exactly 0 picks ViewAChannels; a negative DeviceIndex gets the second set
                // here, whereas the base class treats it like 0.
                if(DeviceIndex == 0) {
                    rowLabels = ViewAChannels;
                }
                else
                {
                    rowLabels = new[]
                    {
                        "FT10",
                        "TP9",
                        "TP10",
                        "PO3",
                        "PO4",
                        "FC1",
                        "Fpz",
                        "FC2",
                        "FC5",
                        "CP6",
                        "CP5",
                        "CP2",
                        "CP1",
                        "Oz",
                        "CzB",
                        "FT9",
                        "FC6",
                        "AF3",
                        "AF4",
                        "GNDB",
                        "REF2B"
                    };
                }
                // Same row title as the base, but with the named EachRowIsAChannel format.
                return new ProcessingBlockLabels()
                {
                    RowTitle = "Channels",
                    RowLabels = rowLabels,
                    DataFormat = BlockOutputDataFormat.EachRowIsAChannel
                };
            }
        }


        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            var nordenixServices = (INordenixCascadeProcessingServices) services;
            var q21 = nordenixServices.CreateQ21Impedance(PcanHandle);
            // The same engine type the QCheck block uses; only the device object and the settings
            // differ.
            var engine = new NordenixImpedanceDeviceBlockEngine(this, q21, services.CreateTimer());

            return engine;
        }


    }
}
