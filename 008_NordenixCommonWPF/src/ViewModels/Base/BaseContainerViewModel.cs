/*
 * Hosts one live and one file document component, both created in the constructor, and passes page
 * invalidation, refresh and disposal to each of them after the base class has handled it. Each
 * child's RenderingComplete handler sets its own flag. Once both flags are set, the handler
 * publishes one RenderingComplete inter-component event through the event aggregator from the
 * Prism container. The flags are never reset, so after both children have rendered, every later
 * completion from either child publishes the event again. UpdateAvailableMessage runs at
 * construction and whenever filtering and montage options change, and subclasses override it.
 */
using System;
using System.Windows;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Prism.Ioc;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Prism.Events;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace Nordenix.Common.WPF.ViewModels.Base
{
    /// <summary>
    /// Base View model class that contains live and file components and their life-cycles.
    /// </summary>
    public class BaseContainerViewModel<TLive, TFile>
        : NordenixCommonDocumentComponent<NFViewManagerBase>, ILiveComponentHost
        where TLive : IDocumentComponent, new()
        where TFile : IDocumentComponent, new()
    {
        /// <summary>
        /// Set by the matching child's RenderingComplete handler; the combined event is published
        /// only when both are true.
        /// </summary>
        private bool _liveVmRendered;
        private bool _fileVmRendered;
        /// <summary>
        /// View Model for Live component.
        /// </summary>
        public TLive LiveVM { get; set; }

        /// <summary>
        /// View Model for File component.
        /// </summary>
        public TFile FileVM { get; set; }

        public bool IsAvailableForMontageTypeSelection { get; set; }
        public string AvailableMessage { get; set; }
        /// <summary>
        /// This property has no setter, so InvalidatePage and RefreshPage raise its change
        /// notification themselves.
        /// </summary>
        public bool IsRecordingMode => ViewManager.IsRecordingMode;

        /// <summary>
        /// Exposes LiveVM through the ILiveComponentHost interface.
        /// </summary>
        public IDocumentComponent LiveComponent => LiveVM;

        #region Constructors

        protected BaseContainerViewModel()
        {
            // The new() constraints on both type parameters let the constructor create the
            // children itself.
            FileVM = new TFile();
            LiveVM = new TLive();
            // These subscriptions are removed again in Dispose.
            LiveVM.RenderingComplete += LiveVMOnRenderingComplete;
            FileVM.RenderingComplete += FileVMOnRenderingComplete;
            // A virtual call from the base constructor, so a subclass override runs before the
            // subclass's own constructor body.
            UpdateAvailableMessage();
        }

        private void FileVMOnRenderingComplete(object sender, EventArgs e)
        {
            _fileVmRendered = true;
            if(_liveVmRendered)
            {
                _sendRenderingCompleteMessage();
            }
        }

        private void _sendRenderingCompleteMessage()
        {
            // The aggregator is resolved from the global container locator on each publish.
            PrismHelper.PublishCommonInterComponentEvent(
                ContainerLocator.Container.Resolve<IEventAggregator>(),
                CommonInterComponentEventType.RenderingComplete);
        }

        private void LiveVMOnRenderingComplete(object sender, EventArgs e)
        {
            _liveVmRendered = true;
            if (_fileVmRendered)
            {
                _sendRenderingCompleteMessage();
            }
        }

        #endregion

        #region Overrides of NFDocumentComponent

        public override void InvalidatePage()
        {
            base.InvalidatePage();
            RaisePropertyChanged(nameof(IsRecordingMode));
            LiveVM.InvalidatePage();
            FileVM.InvalidatePage();
        }

        public override void RefreshPage()
        {
            base.RefreshPage();
            RaisePropertyChanged(nameof(IsRecordingMode));
            LiveVM.RefreshPage();
            FileVM.RefreshPage();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribes before disposing the children, so neither child keeps a handler
            // pointing back at this container.
            LiveVM.RenderingComplete -= LiveVMOnRenderingComplete;
            FileVM.RenderingComplete -= FileVMOnRenderingComplete;
            LiveVM.Dispose();
            FileVM.Dispose();
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
        {
            base.OnCommonInterComponentEvent(eventArgs);
            // Only this event type refreshes the availability message; every event type still
            // reaches the base handler first.
            if (eventArgs.EventType == CommonInterComponentEventType.FilteringAndMontageOptionsChanged)
            {
                UpdateAvailableMessage();
            }
        }

        /// <summary>
        /// The container always reports itself as available and asks for a template of at least 600
        /// by 500.
        /// </summary>
        public override bool IsComponentAvailable => true;
        public override double MinRequiredTemplateWidth => 600;
        public override double MinRequiredTemplateHeight => 500;

        #endregion

        protected virtual void UpdateAvailableMessage() { }
    }
}
