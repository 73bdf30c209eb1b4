/*
 * Builds a fixed processing graph for showing impedance: one or two impedance blocks feed a
 * PolyGraph block, with a combiner in between when there are two. Block Ids are set equal to their
 * positions in _blocks, which the connection list and the index lookups depend on. Each connection
 * goes with copying the upstream output labels onto the matching input port, so each downstream
 * block knows its channel rows. The finished diagram runs through a ProcessingController stored in
 * the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CascadeProcessing;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CascadeProcessing.Settings.SignalManipulation;
using Nordenix.CoreUtils.CascadeProcessing;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CascadeProcessingServices;

namespace Nordenix.Common.WPF.Services
{
    [Obsolete("Replaced by Nordenix.CoreUtils.Impedance.ImpedanceController.")]
    public class ImpedanceDiagramSettings
    {
        public IIndicatorDataReceiver DataReceiver { get; set; }
        /// <summary>
        /// Exactly two entries select the combined layout; any other count uses only the first
        /// entry. The Id of each entry used is overwritten.
        /// </summary>
        public IReadOnlyList<ProcessingBlockSettingsBase> ImpedanceBlockSettings { get; set; }
        public string SaveDirectoryPath { get; set; }

        public bool SimulateNFDevices { get; set; }
    }

    [Obsolete("Replaced by Nordenix.CoreUtils.Impedance.ImpedanceController.")]
    public class ImpedanceNordenixDiagram : NordenixDiagramBase
    {
        #region private readonly Fields
        private readonly List<ProcessingBlockSettingsBase> _blocks;
        #endregion

        #region Constructor
        /// <summary>
        /// Protected, so only a derived class can build this diagram.
        /// </summary>
        protected ImpedanceNordenixDiagram(ImpedanceDiagramSettings settings)
            : base(settings.DataReceiver)
        {
            _blocks = new List<ProcessingBlockSettingsBase>();
            List<CascadeConnection> connections = new List<CascadeConnection>();

            bool twoTriplets = (settings.ImpedanceBlockSettings.Count == 2);

            settings.ImpedanceBlockSettings[0].Id = 0;
            _blocks.Add(settings.ImpedanceBlockSettings[0]);

            if (twoTriplets)
            {
                settings.ImpedanceBlockSettings[1].Id = 1;
                _blocks.Add(settings.ImpedanceBlockSettings[1]);
                // The combiner has two ports, one per impedance block, and uses the
                // OutputAllChannels scheme.
                _blocks.Add(new CombinerBlockSettings()
                {
                    Id = 2,
                    Scheme = CombineScheme.OutputAllChannels,
                    Tag = "ImpedanceCombiner",
                    CurrPortCount = 2,
                });
            }

            PolyGraphBlockSettings polyGraphBlockSettings = new()
            {
                Id = (twoTriplets) ? 3 : 1,
                Tag = "PolyGraph",
                DisplayAdorner = true,
                TimeLength = 8,
                ScaleValue = 100,
            };

            _blocks.Add(polyGraphBlockSettings);

            if (twoTriplets)
            {
                // Each connection matches the label call after it: block 0 feeds combiner port 0,
                // block 1 feeds combiner port 1, and the combiner feeds PolyGraph port 0.
                connections.Add(new CascadeConnection(0, 2, 0));
                _blocks[2].SetInputLabels(0, _blocks[0].OutputLabels, true);

                connections.Add(new CascadeConnection(1, 2, 1));
                _blocks[2].SetInputLabels(1, _blocks[1].OutputLabels, true);

                connections.Add(new CascadeConnection(2, 3, 0));
                _blocks[3].SetInputLabels(0, _blocks[2].OutputLabels, true);
            }
            else
            {
                connections.Add(new CascadeConnection(0, 1, 0));
                _blocks[1].SetInputLabels(0, _blocks[0].OutputLabels, true);
            }

            CascadeDiagram diagram = new()
            {
                BlockSettings = _blocks,
                Connections = connections,
                DiagramName = "Impedance Measurement",
            };

            CascadeProcessingCommonSettings commonSettings = new()
            {
                AppName = "MelroTor",
                SaveDirectoryPath = settings.SaveDirectoryPath,
                ShouldSaveDiagram = false,
            };

            // The device-simulation flag from the settings is passed into the processing services.
            NordenixProcessingServices cascadeProcessingServices = new NordenixProcessingServices(commonSettings, null, settings.SimulateNFDevices);
            Controller = new ProcessingController(diagram, cascadeProcessingServices, settings.DataReceiver);
        }
        #endregion

        #region Public Methods
        public List<string> GetChannelList()
        {
            // Reads the row labels of PolyGraph port 0, which were copied from the block feeding
            // it, so the list matches the displayed channels.
            return _blocks[^1].GetInputLabels(0).RowLabels.ToList();
        }

        public void UpdateControlOption(bool readImpedance)
        {
            // Only block 0 receives the ReadImpedance setting; in the two-block layout, block 1 is
            // not updated here.
            Controller.UpdateBlockSettings(0, "ReadImpedance", readImpedance);
        }
        #endregion
    }
}
