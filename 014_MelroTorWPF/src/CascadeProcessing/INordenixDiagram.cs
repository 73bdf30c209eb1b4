using System;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.Scenarios.DataProcessing;
using MelroTor.Scenarios.DataProcessing;

namespace MelroTor.WPF.CascadeProcessing
{
    /// <summary>
    /// Used to mark the diagram as an Eeg related diagram
    /// </summary>
    [Obsolete("Replaced by MelroTor.Scenarios.Recording.EEGRecordingController.")]
    public interface INordenixDiagram : INordenixDiagramBase
    {
        /// <summary>
        /// Updates the filtering options based on the current state
        /// </summary>
        void UpdateFilteringOptions();
        /// <summary>
        /// Updates the subloreta options based on the current state
        /// </summary>
        void UpdateSubLoretaOptions();
        /// <summary>
        /// Updates the powermap options based on the current state
        /// </summary>
        void UpdatePowerMapOptions();

        /// <summary>
        /// Updates the montage options based on the current state
        /// </summary>
        void UpdateMontageOptions();

        /// <summary>
        /// Returns object, so callers must cast the result to the type expected for the given key.
        /// </summary>
        object PullDataFromDiagramControl(string key);
    }
}
