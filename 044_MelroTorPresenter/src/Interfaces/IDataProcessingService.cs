/*
 * Declares the contract for holding filtering, montage, power-map and SubLoreta option sets. Each
 * set is exposed as a read-only property, replaced through its own setter method and paired with a
 * change event that listeners can subscribe to.
 */
using System;
using Nordenix.CoreUtils.DataProcessing;
using MelroTor.Scenarios.DataProcessing;
using Nordenix.Common.Scenarios.DataProcessing;
using MelroTor.Presenter.Models;

namespace MelroTor.Presenter.Interfaces
{
    public interface IDataProcessingService
    {
        event EventHandler FilteringOptionsChangedEvent;
        event EventHandler MontageOptionsChangedEvent;
        event EventHandler PowerMapOptionsChangedEvent;
        event EventHandler SubLoretaOptionsChangedEvent;

        BasicFilteringOptions FilteringOptions { get; }
        MontageOptions MontageOptions { get; }
        PowerMapOptions PowerMapOptions { get; }

        SubLoretaOptions SubLoretaOptions { get; }

        void UpdateByPassingOption(bool isByPassing);
        void SetFilteringOptions(BasicFilteringOptions options);
        void SetMontageOptions(MontageOptions options);
        void SetPowerMapOptions(PowerMapOptions options);
        void SetSubLoretaOptions(SubLoretaOptions options);
        /// <summary>
        /// Returns the filtering and montage options together in one
        /// PolyGraphFilteringAndMontageOptions object.
        /// </summary>
        PolyGraphFilteringAndMontageOptions GetFilteringAndMontageOptions();
    }
}
