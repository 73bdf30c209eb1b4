/*
 * IDockingComponent adds a header, activation calls, a rendering-complete event and template sizes
 * to IViewComponent and IDisposable. IDocumentComponent adds a page refresh, and
 * ILiveComponentHost exposes one live document component.
 */
using System;

namespace Nordenix.Common.WPF.ViewModels.Base
{
    public interface IDockingComponent : IViewComponent, IDisposable
    {
        string Header { get; }

        /// <summary>
        /// The firstActivation flag lets implementers tell the first activation apart from later
        /// ones.
        /// </summary>
        void ActivateView(bool firstActivation);
        void DeActivateView();

        event EventHandler<EventArgs> RenderingComplete;
        double TemplateWidth { get; set; }
        double TemplateHeight { get; set; }
        /// <summary>
        /// The minimum required sizes are get-only, while the template sizes can be set.
        /// </summary>
        double MinRequiredTemplateWidth { get; }
        double MinRequiredTemplateHeight { get; }
    }

    public interface IDocumentComponent : IDockingComponent
    {
        void RefreshPage();
    }

    public interface ILiveComponentHost
    {
        IDocumentComponent LiveComponent { get; }
    }
}
