// Stand-in for Prism.Regions (Prism library): named regions set in XAML, views added to them, and navigation
// to the views registered for navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedTo(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationParameters : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }

    public class NavigationContext
    {
        public NavigationContext(Uri uri, NavigationParameters parameters)
        {
            Uri = uri;
            Parameters = parameters ?? new NavigationParameters();
        }

        /// <summary>The navigation target as the caller named it (OriginalString).</summary>
        public Uri Uri { get; }
        public NavigationParameters Parameters { get; }
    }

    public interface IRegion
    {
        void Add(object view);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
        void RequestNavigate(string regionName, string source);
        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);
    }

    /// <summary>A region shown by a host control: a ContentControl shows its active view, an ItemsControl all of them.</summary>
    public class Region : IRegion
    {
        private readonly List<object> _views = new List<object>();
        private readonly DependencyObject _host;

        public Region(string name, DependencyObject host)
        {
            Name = name;
            _host = host;
        }

        public string Name { get; }
        internal IEnumerable<object> Views => _views;
        internal object ActiveView { get; private set; }

        public void Add(object view)
        {
            _views.Add(view);
            if (_host is ItemsControl items) items.Items.Add(view);
            if (ActiveView == null) Activate(view);
        }

        internal void Activate(object view)
        {
            if (!_views.Contains(view)) throw new ArgumentException("The view is not in region " + Name + ".", nameof(view));
            ActiveView = view;
            if (_host is ContentControl content) content.Content = view;
        }
    }

    public class RegionManager : IRegionManager, IRegionCollection
    {
        private readonly Dictionary<string, Region> _regions = new Dictionary<string, Region>();
        private readonly IContainerProvider _container;

        public RegionManager(IContainerProvider container)
        {
            _container = container;
        }

        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static string GetRegionName(DependencyObject target) => (string)target.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject target, string value) => target.SetValue(RegionNameProperty, value);

        /// <summary>A host control named in XAML becomes a region of the application's region manager.</summary>
        private static void OnRegionNameChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is string name && ContainerLocator.Current?.Resolve(typeof(IRegionManager)) is RegionManager manager)
                manager.AddRegion(new Region(name, host));
        }

        public IRegionCollection Regions => this;

        public IRegion this[string regionName] => GetRegion(regionName);

        private Region GetRegion(string regionName) =>
            _regions.TryGetValue(regionName, out var region)
                ? region
                : throw new KeyNotFoundException("The region manager does not contain region " + regionName + ".");

        /// <summary>
        /// A second host with the same name silently replaces the region; Prism throws when a
        /// region name is already registered.
        /// </summary>
        private void AddRegion(Region region) => _regions[region.Name] = region;

        public void RequestNavigate(string regionName, string source) => RequestNavigate(regionName, source, null);

        /// <summary>
        /// Shows the region's view that says it is the target, else a new instance of the view registered for
        /// navigation under <paramref name="source"/>; the view left and the view shown are told.
        /// </summary>
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            // A missing region, or a source with no registered view, throws here, whereas Prism
            // reports a failed navigation without throwing. The source is also looked up as one
            // whole string, so a query such as ?id=1 is not split into parameters as Prism does.
            var region = GetRegion(regionName);
            var context = new NavigationContext(new Uri(source, UriKind.RelativeOrAbsolute), navigationParameters);

            if (!NavigationRegistrationExtensions.Views.TryGetValue(source, out var viewType))
                throw new KeyNotFoundException("No view is registered for navigation to " + source + ".");
            // A view that neither implements INavigationAware nor has a view model that does is
            // never reused, and one accepting part is enough. Prism reuses such a view of the
            // matching type and requires every INavigationAware part to accept.
            var target = region.Views.FirstOrDefault(v => v.GetType() == viewType && NavigationTargets(v).Any(n => n.IsNavigationTarget(context)));
            if (target == null)
            {
                target = _container.Resolve(viewType);
                region.Add(target);
            }

            if (region.ActiveView != null && region.ActiveView != target)
                foreach (var aware in NavigationTargets(region.ActiveView)) aware.OnNavigatedFrom(context);
            region.Activate(target);
            foreach (var aware in NavigationTargets(target)) aware.OnNavigatedTo(context);
        }

        private static IEnumerable<INavigationAware> NavigationTargets(object view)
        {
            if (view is INavigationAware viewAware) yield return viewAware;
            if (view is FrameworkElement element && element.DataContext is INavigationAware modelAware && modelAware != view)
                yield return modelAware;
        }
    }

    public static class NavigationRegistrationExtensions
    {
        internal static readonly Dictionary<string, Type> Views = new Dictionary<string, Type>();

        /// <summary>Registers <typeparamref name="TView"/> as the view that navigation to <paramref name="name"/> shows.</summary>
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
        {
            Views[name ?? typeof(TView).Name] = typeof(TView);
            return registry;
        }
    }
}
