/*
 * Runs a cascade diagram through the base ProcessingController and adds ConnectMarker.
 * ConnectMarker subscribes to the source block's PeakCrossing event and forwards each crossing as
 * a "marker" play-time change to an ERPTaskEngine.
 */
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Engines.Sources;
using Nordenix.Common.CascadeProcessing.Engines;
using System;
using System.Xml.Serialization;

namespace SelbeLor.CascadeProcessing
{
    [Obsolete("Replaced by Nordenix.CoreUtils.ERPProcessing.ERPTaskController.")]
    public class ERPTimingProcController : ProcessingController
    {
        public ERPTimingProcController(CascadeDiagram diagram, ICascadeProcessingServices services, IIndicatorDataReceiver indicatorDataReceiver, XmlAttributeOverrides attrOverrides = null) 
            : base(diagram, services, indicatorDataReceiver, attrOverrides)
        {

        }
        public void ConnectMarker()
        {
            var source = (IPeakCrossing)Blocks[(int)ERPBlocks.EEGSource];

            source.PeakCrossing += (sender, args) =>
            {
                // Block 5 is fetched and cast on every crossing, so a block there that is not an
                // ERPTaskEngine throws inside the handler. Calling ConnectMarker twice attaches
                // two handlers.
                var engine = (ERPTaskEngine)Blocks[5];
                engine.PlayTimePropertyChanged("marker", true);         
            };
        }
    }
}
