/*
 * Sets up the WPF chart control's type-level metadata and its internal update event. The static
 * constructor runs once before first use of the type. It registers the chart's dependency
 * properties, each with a default value and its own static change callback. It also registers two
 * bubbling mouse routed events, fills a shared colour array and routes Width and Height changes
 * into one shared callback. The internal UpdateNotification event keeps its handlers in the rdxon
 * field and changes that field without locks, so subscribing and unsubscribing from several
 * threads cannot lose a handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Arction.Licensing;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.ChartManager;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    /// <example>
    ///     <code language="cs"><![CDATA[
    /// //...
    /// using Arction.Wpf.ChartingMVVM;
    /// using System.Windows;
    ///
    /// namespace ExampleProject
    /// {
    /// 	/// <summary>
    /// 	/// LightningChart example.
    /// 	/// </summary>
    /// 	public partial class ExampleWindow : Window
    /// 	{
    /// 		public ExampleWindow()
    /// 		{
    /// 			InitializeComponent();
    ///
    /// 			//Create new LightningChart
    /// 			LightningChart chart = new LightningChart();
    /// 			this.Content = chart;
    ///
    /// 			//Create new LineSeries
    /// 			LineSeries lineSeries = chart.ViewXY.LineSeries.AddLineSeries();
    ///
    /// 			//Add some initial values to LineSeries
    /// 			lineSeries.Points = new Point[]{
    /// 				new Point(0, 0),
    /// 				new Point(1,10),
    /// 				new Point(2, 0),
    /// 				new Point(3,10),
    /// 				new Point(4, 0),
    /// 			};
    ///
    /// 			//...
    /// 		}
    /// 	}
    /// }
    ///]]></code>
    /// </example>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Events

        /// <summary>
        /// WPF calls each registered callback only when a property's effective value changes, so
        /// setting a property to the value it already holds does not invoke its handler.
        /// </summary>
        static LightningChart()
        {
            // ColorTheme is the only registration here with a non-null enum default (Dark) apart
            // from ActiveView, so a chart with no theme set still reports Dark.
            LightningChart.ColorThemeProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18560), typeof(ColorTheme), typeof(LightningChart), new System.Windows.PropertyMetadata(ColorTheme.Dark, new System.Windows.PropertyChangedCallback(LightningChart.csmkx)));
            // Reference-typed properties such as this one start as null, so their callbacks first
            // run when a value is assigned, and code reading them must allow for null.
            LightningChart.ChartNameProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18581), typeof(string), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmky)));
            // Registering under the owner type LightningChart gives this field its own metadata
            // and callback instead of sharing ContentControl's.
            LightningChart.BackgroundProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18587), typeof(System.Windows.Media.Brush), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmkz)));
            LightningChart.HorizontalScrollBarsProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18784), typeof(HorizontalScrollBarCollection), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmla)));
            LightningChart.VerticalScrollBarsProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18811), typeof(VerticalScrollBarCollection), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmlb)));
            LightningChart.ChartManagerProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18760), typeof(Arction.Wpf.ChartingMVVM.ChartManager.ChartManager), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmlc)));
            LightningChart.ChartBackgroundProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18779), typeof(Fill), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmld)));
            LightningChart.TitleProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18731), typeof(ChartTitle), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmle)));
            LightningChart.View3DProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18741), typeof(Arction.Wpf.ChartingMVVM.Views.View3D.View3D), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmlf)));
            // The view objects are held as dependency properties, so bindings and styles can
            // supply them and each replacement passes through its callback.
            LightningChart.ViewXYProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18750), typeof(Arction.Wpf.ChartingMVVM.Views.ViewXY.ViewXY), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmlg)));
            LightningChart.ViewPolarProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18695), typeof(Arction.Wpf.ChartingMVVM.Views.ViewPolar.ViewPolar), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmlh)));
            LightningChart.ViewSmithProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18701), typeof(Arction.Wpf.ChartingMVVM.Views.ViewSmith.ViewSmith), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmli)));
            LightningChart.ViewPie3DProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18707), typeof(Arction.Wpf.ChartingMVVM.Views.ViewPie3D.ViewPie3D), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmlj)));
            // ActiveView defaults to ViewXY, which matches the class example that adds series
            // through chart.ViewXY without selecting a view first.
            LightningChart.ActiveViewProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18713), typeof(ActiveView), typeof(LightningChart), new System.Windows.PropertyMetadata(ActiveView.ViewXY, new System.Windows.PropertyChangedCallback(LightningChart.csmlk)));
            // The property type is DispatcherTimer, which raises Tick on the dispatcher thread, so
            // work driven by this timer runs on the UI thread.
            LightningChart.EffectAnimatorProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18926), typeof(System.Windows.Threading.DispatcherTimer), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmll)));
            LightningChart.ChartRenderOptionsProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18943), typeof(Arction.Wpf.ChartingMVVM.Views.RenderOptionsCommon), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmlm)));
            LightningChart.OptionsProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18892), typeof(ChartOptions), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmln)));
            // Stored as a plain System.IO.Stream with a null default, so the chart holds a
            // reference to whatever stream is assigned.
            LightningChart.OutputStreamProperty = System.Windows.DependencyProperty.Register(ryehn.relyo(18900), typeof(System.IO.Stream), typeof(LightningChart), new System.Windows.PropertyMetadata((System.Object)null, new System.Windows.PropertyChangedCallback(LightningChart.csmlo)));
            // Bubble routing sends the event from the chart up through its ancestors, so a parent
            // element can handle a press inside the chart.
            LightningChart.MouseDownEvent = System.Windows.EventManager.RegisterRoutedEvent(ryehn.relyo(18855), RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(LightningChart));
            LightningChart.MouseUpEvent = System.Windows.EventManager.RegisterRoutedEvent(ryehn.relyo(18861), RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(LightningChart));
            // The five colours stay in this fixed order: red, yellow, green, blue, violet. Code
            // that indexes the array or spreads values across it therefore sees red at index 0 and
            // violet at index 4.
            LightningChart.ColorSpectrumArray = new ColorRD[]{
                ColorRD.Red,
                ColorRD.Yellow,
                ColorRD.Green,
                ColorRD.Blue,
                ColorRD.Violet
            };
            // Width and Height share one callback, so a change to either dimension reaches the
            // same resize handling. OverrideMetadata applies only to LightningChart and types
            // derived from it.
            FrameworkElement.WidthProperty.OverrideMetadata(typeof(LightningChart), new FrameworkPropertyMetadata(new PropertyChangedCallback(LightningChart.cslxg)));
            FrameworkElement.HeightProperty.OverrideMetadata(typeof(LightningChart), new FrameworkPropertyMetadata(new PropertyChangedCallback(LightningChart.cslxg)));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LightningChart()
            : this(null) { }

        /// <summary>
        /// Both accessors use compare-and-swap on rdxon instead of a lock, so concurrent add and
        /// remove calls never overwrite each other's result.
        /// </summary>
        internal event ryebl UpdateNotification
        {
            add
            {
                // Takes a snapshot of the current handler list. A delegate list is immutable, so
                // building a new combined list cannot disturb callers already invoking the old
                // one.
                ryebl current = this.rdxon;

                ryebl expected;
                do
                {
                    expected = current;
                    // If expected is null because there are no handlers yet, Combine returns value
                    // itself, so the first subscriber becomes the whole list.
                    ryebl combined = (ryebl)global::System.Delegate.Combine((global::System.Delegate)expected, (global::System.Delegate)value);
                    // CompareExchange stores combined only if rdxon still equals expected, and it
                    // returns the value it found. Example: thread A reads list L, thread B then
                    // installs L+h2, and A's exchange returns L+h2. Since L+h2 is not L, A loops
                    // and combines onto L+h2, which keeps h2.
                    current = global::System.Threading.Interlocked.CompareExchange<ryebl>(ref this.rdxon, combined, expected);
                }
                while ((object)current != (object)expected);
            }
            remove
            {
                // Removal takes the same snapshot-and-retry path as add, so a concurrent subscribe
                // cannot be dropped by an unsubscribe.
                ryebl current = this.rdxon;

                ryebl expected;
                do
                {
                    expected = current;
                    // Remove takes out the last occurrence of value. It returns the list unchanged
                    // if value is absent and null when the only handler is removed, so callers of
                    // rdxon must check for null before invoking.
                    ryebl combined = (ryebl)global::System.Delegate.Remove((global::System.Delegate)expected, (global::System.Delegate)value);
                    current = global::System.Threading.Interlocked.CompareExchange<ryebl>(ref this.rdxon, combined, expected);
                }
                while ((object)current != (object)expected);
            }
        }

        #endregion // Events
    }
}
