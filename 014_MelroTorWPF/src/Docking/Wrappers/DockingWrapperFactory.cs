/*
 * Chooses the docking wrapper for a view model from its exact runtime type. Create compares
 * GetType() with a fixed list. DummyPaneViewModel is wrapped as a pane, and every other listed
 * type is wrapped as a document: dashboard, options, spectrum, head map, tabular, patient, heart
 * rate, EEG plot, brain and media view models. The comparison uses type equality, so a subclass of
 * a listed type does not match and falls through to the exception. Any type not listed throws
 * ArgumentOutOfRangeException, so each new dockable view model needs its own entry here.
 */
using System;
using Nordenix.Common.WPF.Docking.Wrappers;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.ViewModels;
using MelroTor.WPF.ViewModels.DocumentDashboards;
using MelroTor.WPF.ViewModels.EEGPlot;
using MelroTor.WPF.ViewModels.HeadMaps;
using MelroTor.WPF.ViewModels.HeartRate;
using MelroTor.WPF.ViewModels.Options;
using MelroTor.WPF.ViewModels.Spectrums;
using MelroTor.WPF.ViewModels.Spectrums.Stacked;
using MelroTor.WPF.ViewModels.Tabulars;
using MelroTor.WPF.ViewModels.Brain;
using Nordenix.Common.WPF.ViewModels.Media;
using MelroTor.WPF.ViewModels.PatientWindow;

namespace MelroTor.WPF.Docking.Wrappers;

public class DockingWrapperFactory
{
    /// <summary>
    /// documentComponent must not be null, because GetType is called on it before any check.
    /// </summary>
    public DockingWrapper Create(IDockingComponent documentComponent)
    {
        var documentType = documentComponent.GetType();

        if (documentType == typeof(DummyDocumentViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(DocumentDashboardViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(OptionsViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(SpectrumLiveViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(SpectrumFileViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(SpectrumContainerViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(HeadMapsLiveViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(HeadMapsFileViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(TabularViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(HeadMapContainerViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(StackedSpectrumLiveViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(StackedSpectrumFileViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(StackedSpectrumContainerViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(PatientWindowViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(HeartRateLiveViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(HeartRateFileViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(EEGPlotContainerViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(HeartRateContainerViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(BrainContainerViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(EEGLiveEEGPlotViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(EEGOfflineEEGPlotViewModel))
            return new DocumentWrapper(documentComponent);

        #region particular Panels

        // This is the only type that becomes a pane. Placing it among the document checks changes
        // nothing, because each type matches at most one branch.
        if (documentType == typeof(DummyPaneViewModel))
            return new PaneWrapper(documentComponent);

        #endregion particular Panels

        // The order of these checks has no effect on the result, because each one tests a distinct
        // exact type.
        if (documentType == typeof(BrainModelLiveViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(BrainModelFileViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(MediaContainerViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(MediaRealtimeViewModel))
            return new DocumentWrapper(documentComponent);

        if (documentType == typeof(MediaFileViewModel))
            return new DocumentWrapper(documentComponent);

        // Reached only when the runtime type matches none of the listed view models.
        throw new ArgumentOutOfRangeException();
    }
}
