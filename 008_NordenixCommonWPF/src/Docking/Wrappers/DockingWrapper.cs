/*
 * Wraps a docking component as Syncfusion DockingManager content, naming it after the component
 * type, using its Header as the tab header and hiding the close-all and tab-group menu items. Load
 * and resize push the wrapper's actual size, floored at the component's minimum, into the
 * component's template size. Load also activates the view and publishes WindowLoaded, unload
 * deactivates it and publishes WindowUnLoaded, and Dispose is passed on to the component.
 * Subclasses choose the dock state.
 */
using System.Windows;
using System.Windows.Controls;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Prism.Events;
using Prism.Ioc;
using Syncfusion.Windows.Tools.Controls;

namespace Nordenix.Common.WPF.Docking.Wrappers;

public abstract class DockingWrapper : ContentControl, IDisposable
{
    private readonly IEventAggregator? _eventAggregator;
    /// <summary>
    /// Starts true and is cleared after the first Loaded. WPF can raise Loaded again when an
    /// element re-enters the visual tree, so ActivateView can tell the first display from later
    /// ones.
    /// </summary>
    private bool _isFirstLoading = true;

    public DockingWrapper(ViewModels.Base.IDockingComponent documentComponent)
    {
        Name = documentComponent.GetType().Name;
        Content = documentComponent;

        _eventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();

        DataContext = "Something";


        //     Common features
        DockingManager.SetHeader(this, documentComponent.Header);
        DockingManager.SetCanDrag(this, true);

        DockingManager.SetShowCloseAllButThisMenuItem(this, false);
        DockingManager.SetShowCloseAllMenuItem(this, false);

        DockingManager.SetShowHorizontalTabGroupMenuItem(this, false);
        DockingManager.SetShowVerticalTabGroupMenuItem(this, false);
        DockingManager.SetShowMovetoNextTabGroupMenuItem(this, false);
        DockingManager.SetShowMovetoPreviousTabGroupMenuItem(this, false);

        DockingManager.SetCanFloatMaximize(this, true);
        DockingManager.SetCanMinimizeFloat(this, true);
        Loaded += DockingWrapper_Loaded;
        Unloaded += DockingWrapper_Unloaded;
        SizeChanged += DockingWrapper_SizeChanged;
    }

    private void DockingWrapper_SizeChanged(object sender, SizeChangedEventArgs args)
    {
        var documentComponent = (ViewModels.Base.IDockingComponent)Content;

        // The component is never sized below its minimum: an ActualWidth of 300 with a
        // MinRequiredTemplateWidth of 480 gives a TemplateWidth of 480.
        documentComponent.TemplateWidth = Math.Max(ActualWidth, documentComponent.MinRequiredTemplateWidth);
        documentComponent.TemplateHeight = Math.Max(ActualHeight, documentComponent.MinRequiredTemplateHeight);
    }

    private void DockingWrapper_Loaded(object sender, RoutedEventArgs e)
    {
        var documentComponent = (ViewModels.Base.IDockingComponent)Content;

        // Sizes are set before ActivateView, so the component has the current size when it is
        // activated.
        documentComponent.TemplateWidth = Math.Max(ActualWidth, documentComponent.MinRequiredTemplateWidth);
        documentComponent.TemplateHeight = Math.Max(ActualHeight, documentComponent.MinRequiredTemplateHeight);

        ((ViewModels.Base.IDockingComponent)Content).ActivateView(_isFirstLoading);
        if (_isFirstLoading)
        {
            _isFirstLoading = false;
        }

        // Inter Component Communication
        _eventAggregator?.GetEvent<CommonInterComponentEvent>().Publish(
            new CommonInterComponentEventArgs
                { EventType = CommonInterComponentEventType.WindowLoaded, Data = documentComponent });
    }

    private void DockingWrapper_Unloaded(object sender, RoutedEventArgs e)
    {
        var documentComponent = (ViewModels.Base.IDockingComponent)Content;
        // Deactivation and the WindowUnLoaded event mirror the Loaded handler, so listeners see
        // each unload as well as each load.
        documentComponent.DeActivateView();

        // Inter Component Communication
        _eventAggregator?.PublishCommonInterComponentEvent(CommonInterComponentEventType.WindowUnLoaded,
            data: documentComponent);
    }

    /// <summary>
    /// Forwards disposal to the wrapped component; like the handlers, the cast relies on Content
    /// still being the component set in the constructor.
    /// </summary>
    public void Dispose()
    {
        ((ViewModels.Base.IDockingComponent)Content).Dispose();
    }
}
