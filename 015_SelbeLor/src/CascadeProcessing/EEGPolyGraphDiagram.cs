/*
 * Builds a fixed processing chain in which the lab recorder block's output feeds a digital
 * filtering block, whose output feeds a polygraph display block. The graph is checked for
 * integrity and then handed to a ProcessingController, which the inherited start, stop, pause and
 * resume methods drive.
 */
using System;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Settings;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.CascadeProcessing;
using Nordenix.CoreUtils.Devices;
using Prism.Ioc;

namespace SelbeLor.CascadeProcessing;

public class EEGPolyGraphDiagram : ERPDiagramBase
{
    public EEGPolyGraphDiagram(ICascadeProcessingServices services, IIndicatorDataReceiver dataReceiver)
        : base(services, dataReceiver)
    {
        var commonSettingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
        var deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
        // The device service supplies the EEG source settings; the ids set on them below are the
        // ids that the connections refer to.
        var nfDiagramSourceSettings = deviceService.GetNFDiagramSettings();

        nfDiagramSourceSettings.IdSource = (int)ERPBlocks.EEGSource;
        nfDiagramSourceSettings.IdNetworkPublisher = (int)ERPBlocks.Publisher;
        nfDiagramSourceSettings.IdLabRecorder = (int)ERPBlocks.LabRecorder;
        // Unlike GetEEGSourceSettings in the base class, this path also turns off saving for the
        // source group.
        nfDiagramSourceSettings.Save = false; // NefFile will be saved by ERP processing
            
        AddEEGSourceLSLAndRecordingGroup(nfDiagramSourceSettings);

        var basicFilteringBlockSettings = new BasicFilteringBlockSettings { 
            FilterSettings = commonSettingsService.ERPFiltering,
            Tag = "Digital Filtering",
            Id = (int)ERPBlocks.BasicFiltering
        };
        AddBlock(basicFilteringBlockSettings);

        var polyGraphBlockSettings = new PolyGraphBlockSettings {
            Id = (int)ERPBlocks.PolyGraph,
            Tag = "PolyGraph",
            DisplayAdorner = true
        };
        AddBlock(polyGraphBlockSettings);

        // Both connections use port 0, so the chain has a single path: recorder to filtering to
        // polygraph.
        AddConnection((int)ERPBlocks.LabRecorder, (int)ERPBlocks.BasicFiltering, 0);
        AddConnection((int)ERPBlocks.BasicFiltering, (int)ERPBlocks.PolyGraph, 0);

        // Channel names are read only after every block is added, and the base class hands them
        // out through PullDataFromDiagramControl.
        ChannelNames = Blocks[IdMap[0]].OutputLabels.RowLabels;

        var diagram = new CascadeDiagram
        {
            BlockSettings = Blocks,
            Connections = Connections,
        };
        // An invalid graph throws here, so no controller is assigned and construction fails.
        if (!diagram.CheckIntegrityBeforeRun(out var errorMessage))
            throw new Exception(errorMessage);
            
        Controller = new ProcessingController(diagram, services, dataReceiver);
    }
}
