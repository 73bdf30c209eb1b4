using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CascadeProcessing.Settings.SignalProcessing
{
    /// <summary>
    /// Compute 'band' amplitude and correlation spectral variables, such as individual alpha band power
    /// relative to total power or phase coherence between the left and right hemispheres.  Bands are defined in
    /// a "Band Definitions" table, in which the bands can be arbitrarily defined as a list of ranges of Fourier
    /// cofficient indices (for amplitude variables) or a list of pairs of ranges of Fourier coefficient
    /// indices (for correlation variables). These blocks currently require "page-formated"
    /// data, as output by the FFT block, as input. This output is a 2D matrix, in which columns are spectral
    /// variables and rows are band specifications.
    /// </summary>
    public class SpectralVariableSettingsBase : ProcessingBlockSettingsBase
    {
        /// <exclude />
        public override string Description => "TBD by childs";

        /// <exclude />
        public override bool HasIndicator => false;

        /// <exclude />
        public override int MaxPortCount => 1;

        /// <exclude />
        public override bool HasOutput => true;

        /// <exclude />
        public override ProcessingBlockBase FromSettings(ICascadeProcessingServices services)
        {
            // This base class is not a block of its own, so only its subclasses create engines.
            throw new NotSupportedException("The spectral variable base settings do not create an engine.");
        }

        /// <exclude />
        public override bool Validate(out string msg)
        {
            // Null and empty lists are both rejected, because the outputs have one row per band.
            if (BandDefinitions.IsNullOrEmpty())
            {
                msg = "Band definitions can not be empty";
                return false;
            }
            msg = "";
            return true;
        }

        /// <exclude />
        public override void SetDefaults()
        {
            BandDefinitions = BandDefinition.GardalorBandDefinitions();
        }

        public List<BandDefinition> BandDefinitions { get; set; }

        /// <exclude />
        public override CascadeConnectionError CheckConnectionValidity(ProcessingBlockSettingsBase fromBlock)
        {
            var isAnyError = false;
            var message = "";
            // The type must match exactly, so classes derived from SpectrumBlockSettings are
            // rejected too.
            if (fromBlock.GetType() != typeof(SpectrumBlockSettings))
            {
                isAnyError = true;
                message = "Spectral Variable blocks can only be connected to the output of an FFT Block.";
            }

            return new CascadeConnectionError
            {
                AnyError = isAnyError,
                Message = message
            };
        }
    }
}
