/*
 * Maps a string identifier to a view model type and builds an instance of it as a docking
 * component. GetViewModelType accepts either a NavigationController navigation constant or the
 * view model's class name, so navigation requests and stored class names resolve to the same type.
 * Create(string) resolves the type and passes it to Create(Type), which builds the instance
 * through Activator. The result is returned as a document component when the type implements
 * IDocumentComponent, otherwise as a plain docking component. Unknown identifiers raise
 * ArgumentException, and the media container yields no type when its cut-off check fails.
 */
using System;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.ViewModels.Media;
using Nordenix.Common.WPF.Helpers;
using MelroTor.WPF.ViewModels.Brain;
using MelroTor.WPF.ViewModels.DocumentDashboards;
using MelroTor.WPF.ViewModels.EEGPlot;
using MelroTor.WPF.ViewModels.HeadMaps;
using MelroTor.WPF.ViewModels.HeartRate;
using MelroTor.WPF.ViewModels.Options;
using MelroTor.WPF.ViewModels.PatientWindow;
using MelroTor.WPF.ViewModels.Spectrums;
using MelroTor.WPF.ViewModels.Spectrums.Stacked;
using MelroTor.WPF.ViewModels.Tabulars;
using MelroTor.WPF.Controllers;

namespace MelroTor.WPF.ViewModels.Base
{
    /// <summary>
    /// All members are static, so the class is used without creating an instance.
    /// </summary>
    public class NordenixDocumentFactory
    {
        /// <summary>
        /// Checks each branch in turn and returns at the first match, using ordinal, case-sensitive
        /// string equality. For example, nameof(TabularViewModel) and
        /// NavigationController.NavigateToTabular both return typeof(TabularViewModel). If two
        /// constants ever held the same text, the earlier branch would win, so a new branch needs a
        /// distinct constant.
        /// </summary>
        public static Type GetViewModelType(string typeIdentifier)
        {
            if (typeIdentifier == NavigationController.NavigateToEEGPlot
                || typeIdentifier == typeof(EEGPlotContainerViewModel).Name)
            {
                return typeof(EEGPlotContainerViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToHeartRateContainer
                    || typeIdentifier == typeof(HeartRateContainerViewModel).Name)
            {
                return typeof(HeartRateContainerViewModel);
            }

            // BrainContainerViewModel hosts BrainModelLiveViewModel and BrainModelFileViewModel,
            // and these also resolve through their own branches further down, so either can be
            // created directly.
            if (typeIdentifier == NavigationController.NavigateToBrainContainer
                || typeIdentifier == typeof(BrainContainerViewModel).Name)
            {
                return typeof(BrainContainerViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToOfflineEEGPlot
                || typeIdentifier == typeof(EEGOfflineEEGPlotViewModel).Name)
            {
                return typeof(EEGOfflineEEGPlotViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToLiveEEGPlot
                || typeIdentifier == typeof(EEGLiveEEGPlotViewModel).Name)
            {
                return typeof(EEGLiveEEGPlotViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToDummyDocument
                || typeIdentifier == typeof(DummyDocumentViewModel).Name)
            {
                return typeof(DummyDocumentViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToDocumentDashboard
                || typeIdentifier == typeof(DocumentDashboardViewModel).Name)
            {
                return typeof(DocumentDashboardViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToOptions
                || typeIdentifier == typeof(OptionsViewModel).Name)
            {
                return typeof(OptionsViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToRealtimeHeadMap
                || typeIdentifier == typeof(HeadMapsLiveViewModel).Name)
            {
                return typeof(HeadMapsLiveViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToFileHeadMap
                || typeIdentifier == typeof(HeadMapsFileViewModel).Name)
            {
                return typeof(HeadMapsFileViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToTabular
                || typeIdentifier == typeof(TabularViewModel).Name)
            {
                return typeof(TabularViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToHeadMapContainer
                || typeIdentifier == typeof(HeadMapContainerViewModel).Name)
            {
                return typeof(HeadMapContainerViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToCombinedSpectrumContainer
                || typeIdentifier == typeof(SpectrumContainerViewModel).Name)
            {
                return typeof(SpectrumContainerViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToRealtimeSpectrum
                || typeIdentifier == typeof(SpectrumLiveViewModel).Name)
            {
                return typeof(SpectrumLiveViewModel);
            }

            // This branch is reached through NavigateToFileSpectrum or the SpectrumFileViewModel
            // class name.
            if (typeIdentifier == NavigationController.NavigateToFileSpectrum
                || typeIdentifier == typeof(SpectrumFileViewModel).Name)
            {
                return typeof(SpectrumFileViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToPatientWindow
                || typeIdentifier == typeof(PatientWindowViewModel).Name)
            {
                return typeof(PatientWindowViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToStackedSpectrumContainer
                || typeIdentifier == typeof(StackedSpectrumContainerViewModel).Name)
            {
                return typeof(StackedSpectrumContainerViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToRealtimeStackedSpectrum
                || typeIdentifier == typeof(StackedSpectrumLiveViewModel).Name)
            {
                return typeof(StackedSpectrumLiveViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToFileStackedSpectrum
                || typeIdentifier == typeof(StackedSpectrumFileViewModel).Name)
            {
                return typeof(StackedSpectrumFileViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToDummyPane
                || typeIdentifier == typeof(DummyPaneViewModel).Name)
            {
                return typeof(DummyPaneViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToHeartRate
                || typeIdentifier == typeof(HeartRateLiveViewModel).Name)
            {
                return typeof(HeartRateLiveViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToHeartRateFile
                || typeIdentifier == typeof(HeartRateFileViewModel).Name)
            {
                return typeof(HeartRateFileViewModel);
            }

            // This is the live brain model view; the next branch resolves the file view that
            // BrainContainerViewModel pairs with it.
            if (typeIdentifier == NavigationController.NavigateBrainModel
                || typeIdentifier == typeof(BrainModelLiveViewModel).Name)
            {
                return typeof(BrainModelLiveViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateBrainModelFile
                || typeIdentifier == typeof(BrainModelFileViewModel).Name)
            {
                return typeof(BrainModelFileViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToMediaRealtime
                || typeIdentifier == typeof(MediaRealtimeViewModel).Name)
            {
                return typeof(MediaRealtimeViewModel);
            }

            if (typeIdentifier == NavigationController.NavigateToMediaFile
                || typeIdentifier == typeof(MediaFileViewModel).Name)
            {
                return typeof(MediaFileViewModel);
            }

            // The media container is matched by a literal class name rather than typeof(...).Name,
            // so renaming that class leaves this string unchanged.
            if (typeIdentifier == NavigationController.NavigateToMedia
                || typeIdentifier == "MediaContainerViewModel")
            {
                // A failed cut-off check returns null rather than throwing, so callers of
                // GetViewModelType must handle a null type here.
                if (!CutOffDateHelper.CheckMediaCutOffDate(true))
                {
                    return null;
                }
                return typeof(MediaContainerViewModel);
            }

            // Reached when no branch matched; the message includes the identifier so that a bad
            // navigation or stored name can be traced.
            throw new ArgumentException($"{typeIdentifier} is not an identifier of any NordenixViewModelBase type");
        }

        /// <summary>
        /// Resolves the identifier with GetViewModelType, which throws ArgumentException for
        /// unknown identifiers, and then delegates construction to Create(Type).
        /// </summary>
        public static IDockingComponent Create(string typeIdentifier)
        {
            Type type = GetViewModelType(typeIdentifier);
            return Create(type);
        }

        /// <summary>
        /// Builds the component with Activator.CreateInstance, so the type needs a public
        /// parameterless constructor. Types implementing IDocumentComponent are returned from the
        /// first block, and every other type is created by the second call and must implement
        /// IDockingComponent.
        /// </summary>
        public static IDockingComponent Create(Type type)
        {
            // The type is checked with IsAssignableFrom before anything is created, so
            // non-document types are instantiated only once, below.
            if (typeof(IDocumentComponent).IsAssignableFrom(type))
            {
                if (Activator.CreateInstance(type) is IDocumentComponent documentComponent)
                {
                    return documentComponent;
                }
            }


            IDockingComponent? dockingComponent = Activator.CreateInstance(type) as IDockingComponent;
            // A type without IDockingComponent is still constructed before this check; that
            // instance is then dropped and the exception names the type.
            if (dockingComponent == null)
            {
                throw new Exception($"{type.Name} is not of type NordenixViewModelBase");
            }

            return dockingComponent;
        }
    }
}
