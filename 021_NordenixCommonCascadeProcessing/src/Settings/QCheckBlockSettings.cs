/*
 * Settings for the QCheck impedance source, read every 200 ms. It keeps the base channel map and
 * DeviceIndex-based labels, and FromSettings builds the shared impedance engine around a QCheck
 * device from the Nordenix services, which takes no handle.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Nordenix.Common.CascadeProcessing.Engines;

namespace Nordenix.Common.CascadeProcessing.Settings{

    public class QCheckBlockSettings : NordenixImpedanceBlockSettings
    {
        public override string Description
        {
            get { return  "Source Block for QCheck Device"; }
        }
      

        public override int ReadIntervalms
        {
            get
            {
                return 200;
            }
        }


        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            var nordenixServices = (INordenixCascadeProcessingServices) services;
            var qcheck = nordenixServices.CreateQCheck();
            var engine = new NordenixImpedanceDeviceBlockEngine(this, qcheck, services.CreateTimer());

            return engine;
        }
    }
}
