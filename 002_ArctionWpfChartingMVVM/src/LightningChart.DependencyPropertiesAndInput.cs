/*
 * This part of the chart control wraps its WPF dependency properties (theme, views, scroll bars,
 * options, output stream) and handles layout, rendering and input. Change callbacks for Options
 * and Output drop no-op changes, then hand the new value to OptionsChanged or OutputChanged. The
 * device state in rdxmp moves between NotReady, WaitingForDevice and Ready as OnRender, the Loaded
 * handler and OnRenderSizeChanged run, and these methods start or stop timer rdxla and schedule
 * renders. A resize is applied at once when update-on-resize is on, and otherwise it is deferred
 * through timer rdxlb, under the lock object rdxmj that DoRender also uses. Keyboard focus,
 * re-raised mouse events and touch manipulation make up the rest, and flags such as rdxsq and
 * rdxsr carry state from one handler to the next.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.ChartManager;
using Arction.Wpf.ChartingMVVM.Interaction;
using Arction.Wpf.ChartingMVVM.Legends;
using Arction.Wpf.ChartingMVVM.Owners;
using Arction.Wpf.ChartingMVVM.Pagination;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Views;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPie3D;
using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
using Arction.Wpf.ChartingMVVM.Views.ViewSmith;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Brush = System.Windows.Media.Brush;
using Color = Arction.RenderingDefinitions.Color;
using Image = System.Windows.Controls.Image;
using Rectangle = System.Drawing.Rectangle;
using RectangleRD = Arction.RenderingDefinitions.RectangleRD;
using Size = System.Windows.Size;
using Transform = System.Windows.Media.Transform;

namespace Arction.Wpf.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Dependency properties

        #region ColorTheme

        /// <summary>
        /// Получает или задает цветовую тему этой диаграммы.
        /// Это зависимое-свойство.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets the color theme of this chart. This is a dependency property.")]
        [DefaultValue(ColorTheme.Dark)]
        public ColorTheme ColorTheme
        {
            // A direct cast, so the value stored under ColorThemeProperty must be a ColorTheme.
            // The DefaultValue attribute above is designer metadata only and does not set the
            // property.
            get => (ColorTheme)GetValue(ColorThemeProperty);
            set => SetValue(ColorThemeProperty, value);
        }

        #endregion

        #region ChartName

        /// <summary>
        /// Получает или задает имя диаграммы. Это зависимое-свойство.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets name of the chart. This is a dependency property.")]
        public string ChartName
        {
            // A plain reference cast, so a null name is read back as null.
            get => (string)GetValue(ChartNameProperty);
            set => SetValue(ChartNameProperty, value);
        }

        #endregion

        #region Background

        /// <summary>
        /// Вспомогательное свойство-обертка для BackgroundProperty
        /// </summary>
        [Category("Chart")]
        [Description("Background brush")]
        public new Brush Background
        {
            // Declared with new, so code that reaches the chart through a Control reference calls
            // Control.Background instead of this wrapper. OnDispose copies this value onto its
            // canvas.
            get => (Brush)GetValue(BackgroundProperty);
            set => this.SetValue(BackgroundProperty, value);
        }
        #endregion

        #region HorizontalScrollBars
        /// <summary>
        /// Вспомогательное свойство-обертка для HorizontalScrollBarsProperty
        /// </summary>
        [Category("Chart")]
        [Description("Scroll bars")]
        public HorizontalScrollBarCollection HorizontalScrollBars
        {
            // The as-cast gives null for an unset or foreign value instead of throwing, unlike the
            // direct casts used by most of the other wrappers.
            get => GetValue(HorizontalScrollBarsProperty) as HorizontalScrollBarCollection;
            set => SetValue(HorizontalScrollBarsProperty, value);
        }
        #endregion

        #region VerticalScrollBars
        /// <summary>
        /// Вспомогательное свойство-обертка для VerticalScrollBarsProperty
        /// </summary>
        [Category("Chart")]
        [Description("Scroll bars")]
        public VerticalScrollBarCollection VerticalScrollBars
        {
            // Uses the same as-cast rule as HorizontalScrollBars.
            get => GetValue(VerticalScrollBarsProperty) as VerticalScrollBarCollection;
            set => SetValue(VerticalScrollBarsProperty, value);
        }
        #endregion

        #region ChartManager
        /// <summary>
        /// Вспомогательное свойство-обертка для ChartManagerProperty
        /// </summary>
        [Category("Chart")]
        [Description("Manages charts cooperation and memory freeing")]
        public ChartManager.ChartManager ChartManager
        {
            get => (ChartManager.ChartManager)GetValue(ChartManagerProperty);
            set => SetValue(ChartManagerProperty, value);
        }
        #endregion

        #region ChartBackground
        /// <summary>
        /// Background fill
        /// </summary>
        [Category("Chart")]
        [Description("Background fill")]
        public Fill ChartBackground
        {
            get => (Fill)GetValue(ChartBackgroundProperty);
            set => SetValue(ChartBackgroundProperty, value);
        }
        #endregion

        #region Title
        /// <summary>
        /// Title
        /// </summary>
        [Category("Chart")]
        [Description("Title of the chart")]
        public ChartTitle Title
        {
            get => (ChartTitle)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        #endregion

        #region View3D

        /// <summary>
        /// Вспомогательное свойство-обертка для <see cref="View3DProperty"/>
        /// </summary>
        [Category("Chart")]
        [Description("3D chart view")]
        public View3D View3D
        {
            get => (View3D)GetValue(View3DProperty);
            set => SetValue(View3DProperty, value);
        }
        #endregion

        #region ViewXY

        /// <summary>
        /// Вспомогательное свойство-обертка для <see cref="ViewXYProperty"/>
        /// </summary>
        [Category("Chart")]
        [Description("XY graph view")]
        public ViewXY ViewXY
        {
            get => (ViewXY)GetValue(ViewXYProperty);
            set => SetValue(ViewXYProperty, value);
        }
        #endregion

        #region ViewPolar

        /// <summary>
        /// Вспомогательное свойство-обертка для <see cref="ViewPolarProperty"/>
        /// </summary>
        [Category("Chart")]
        [Description("Polar chart view")]
        public ViewPolar ViewPolar
        {
            // Uses an as-cast, so a value of another type reads back as null.
            get => GetValue(ViewPolarProperty) as ViewPolar;
            set => SetValue(ViewPolarProperty, value);
        }
        #endregion

        #region ViewSmith

        /// <summary>
        /// Вспомогательное свойство-обертка для <see cref="ViewSmithProperty"/>
        /// </summary>
        [Category("Chart")]
        [Description("Smith chart view")]
        public ViewSmith ViewSmith
        {
            get => GetValue(ViewSmithProperty) as ViewSmith;
            set => SetValue(ViewSmithProperty, value);
        }
        #endregion

        #region ViewPie3D

        /// <summary>
        /// Вспомогательное свойство-обертка для <see cref="ViewPie3DProperty"/>
        /// </summary>
        [Category("Chart")]
        [Description("3D pie chart view")]
        public ViewPie3D ViewPie3D
        {
            get => (ViewPie3D)GetValue(ViewPie3DProperty);
            set => SetValue(ViewPie3DProperty, value);
        }
        #endregion

        #region ActiveView

        /// <summary>
        /// Вспомогательное свойство-обертка для <see cref="ActiveViewProperty"/>
        /// </summary>
        [Category("Chart")]
        [Description("The active view selection")]
        [DefaultValue(ActiveView.ViewXY)]
        public ActiveView ActiveView
        {
            // The enum is unboxed with a direct cast, and DefaultValue(ActiveView.ViewXY) affects
            // only designers and serialization.
            get => (ActiveView)GetValue(ActiveViewProperty);
            set => SetValue(ActiveViewProperty, value);
        }
        #endregion

        #region EffectAnimator

        /// <summary>
        /// Вспомогательное свойство-обертка для <see cref="EffectAnimatorProperty"/>
        /// </summary>
        [Category("Chart")]
        [Description("Effect animation controller")]
        public DispatcherTimer EffectAnimator
        {
            // The timer is stored as a dependency property value, so it can be bound or replaced
            // like any other chart property.
            get => (DispatcherTimer)GetValue(EffectAnimatorProperty);
            set => SetValue(EffectAnimatorProperty, value);
        }
        #endregion

        #region ChartRenderOptions

        /// <summary>
        /// Вспомогательное свойство-обертка для <see cref="ChartRenderOptionsProperty"/>
        /// </summary>
        [Category("Chart")]
        public RenderOptionsCommon ChartRenderOptions
        {
            get => (RenderOptionsCommon)GetValue(ChartRenderOptionsProperty);
            set => SetValue(ChartRenderOptionsProperty, value);
        }
        #endregion

        #region Options
        /// <summary>
        /// Вспомогательное свойство-обертка для OptionsProperty
        /// </summary>
        [Category("Chart")]
        public ChartOptions Options
        {
            get => (ChartOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        /// <summary>
        /// Property-changed callback for OptionsProperty. It filters out no-op changes in two steps
        /// before it calls OptionsChanged, then raises a message event with count 0 and empty text.
        /// </summary>
        internal static void OnOptionsChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The object == operator compares references here, so assigning the same ChartOptions
            // instance again returns at once.
            if (e.NewValue == e.OldValue)
                return;

            var chart = (LightningChart)d;
            var newOptions = (ChartOptions)e.NewValue;
            // This skips only when the chart already holds this exact non-null instance. For
            // example, if OptionsChanged already received instance A, a change to A stops here. A
            // null new value never stops here, so OptionsChanged(null) still runs.
            if (chart.m_chartOptions == newOptions && newOptions != null)
                return;

            chart.OptionsChanged(newOptions);
            chart.FireMessageEvent(chart, chart, 0u, "");
        }
        #endregion

        #region Output
        /// <summary>
        /// The getter reads the field m_streamOutput, while the setter writes OutputStreamProperty.
        /// The value read back is therefore whatever OnOutputChanged led OutputChanged to set.
        /// </summary>
        [Category("Chart")]
        [Description("Stream to write the rendered frame bitmaps to.")]
        public Stream OutputStream
        {
            get => m_streamOutput;
            set
            {
                this.SetValue(OutputStreamProperty, value);
            }
        }

        internal static void OnOutputChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // This is a reference comparison of the old and new boxed values, the same as in
            // OnOptionsChanged.
            if (e.NewValue == e.OldValue)
                return;

            var chart = (LightningChart)d;

            // A value that is not a Stream becomes null through the as-cast, and is then handled
            // as a null output.
            Stream output = e.NewValue as Stream;

            // This skips only a non-null stream equal to the current field, so a change to null
            // always reaches OutputChanged.
            if (chart.m_streamOutput == output && output != null)
                return;

            chart.OutputChanged(output);
        }
        #endregion
        #endregion

        #region Render method
        /// <summary>
        /// Returns without doing anything while the chart is disposing or after it has been
        /// disposed. Otherwise it raises the message event with iShowEffectTimes while counter
        /// rdxns is raised by one, then lowers the counter and schedules the next render.
        /// </summary>
        internal void DoRender(uint iShowEffectTimes)
        {
            if (m_bDisposing || m_bDisposed)
                return;

            var tempVar = rdxmj;
            var gotLock = false;
            try
            {
                // Monitor.Enter with a ref flag sets gotLock only once the lock is held, so the
                // finally block releases rdxmj only when it was actually taken. This is the same
                // expansion a lock statement produces.
                Monitor.Enter(tempVar, ref gotLock);
                rdxns++;
            }
            finally
            {
                if (gotLock) Monitor.Exit(tempVar);
            }
            // The event is raised outside the lock, so handlers run without holding rdxmj, while
            // any code that reads rdxns under the lock sees the raised count.
            FireMessageEvent(this, this, iShowEffectTimes, null);
            var tempVar2 = rdxmj;
            gotLock = false;
            try
            {
                Monitor.Enter(tempVar2, ref gotLock);
                // The decrement is taken under the same lock object as the increment, so the
                // counter changes happen one at a time.
                rdxns--;
            }
            finally
            {
                if (gotLock) Monitor.Exit(tempVar2);
            }
            // The next render is scheduled only after the counter is back at its earlier value.
            ScheduleRender();
        }
        #endregion

        #region Mouse down/up events
        /// <summary>
        ///  MouseDown event
        /// </summary>
        public new event MouseButtonEventHandler MouseDown
        {
            // The public MouseDown hides UIElement.MouseDown and stores handlers on the routed
            // MouseDownEvent, the event that HandleMouseDown raises.
            add => AddHandler(MouseDownEvent, value);
            remove => RemoveHandler(MouseDownEvent, value);
        }

        /// <summary>
        ///  MouseUp event
        /// </summary>
        public new event MouseButtonEventHandler MouseUp
        {
            add => AddHandler(MouseUpEvent, value);
            remove => RemoveHandler(MouseUpEvent, value);
        }
        #endregion

        private void HandleMouseDown(MouseButtonEventArgs e)
        {
            // Builds fresh arguments that copy the device, timestamp, changed button and stylus
            // device. RaiseEvent then routes them from this control, so Handled starts as false
            // and the source is the chart, not whatever the original arguments held.
            var newEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice)
            {
                RoutedEvent = MouseDownEvent
            };

            RaiseEvent(newEvent);
        }

        private void HandleMouseUp(MouseButtonEventArgs e)
        {
            // Same copy-and-reraise as HandleMouseDown, routed as MouseUpEvent.
            var newEvent = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton, e.StylusDevice)
            {
                RoutedEvent = MouseUpEvent
            };

            RaiseEvent(newEvent);
        }

        #region MeasureOverride

        protected override Size MeasureOverride(Size availableSize)
        {
            // While rdxiz is set, measuring ignores availableSize and the content and reports the
            // fixed size rdxkc by rdxkb (width, height).
            if (this.rdxiz)
            {
                return new Size(rdxkc, rdxkb);
            }

            return base.MeasureOverride(availableSize);
        }

        #endregion MeasureOverride

        protected override Size ArrangeOverride(Size availableSize)
        {
            // Only delegates to the base. The parameter is the final size from the parent, despite
            // its name.
            return base.ArrangeOverride(availableSize);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Runs before the disposing check, so the internal size is updated even while the
            // chart is being disposed.
            RenderSizeInternalChange(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height);

            if (m_bDisposing) return;

            // The empty property pattern is a null test. When resize updates are enabled, the new
            // size is applied at once.
            if (m_renderOptions is { } && m_renderOptions.m_bUpdateOnResize)
            {
                UpdateAndInvalidate(false);
                // SetSize reports whether it already needed a frame update. That decides below
                // whether a separate InvalidateVisual is needed.
                bool bWasFrameUpdateNeeded = SetSize(sizeInfo.NewSize.Width, sizeInfo.NewSize.Height, true);

                // While waiting for a device, timer rdxla is started if it is not already running,
                // and no visual invalidation is requested.
                if (rdxmp == RenderDeviceState.WaitingForDevice)
                {
                    if (!rdxla.IsEnabled) rdxla.Start();
                }
                else if ((rdxmp == RenderDeviceState.Ready || rdxmp == RenderDeviceState.Drawing) && (!bWasFrameUpdateNeeded))
                    InvalidateVisual();
            }
            else
            {
                // Deferred path: under rdxmj, the back buffer is destroyed once when rdxkz is set,
                // and the flag is cleared so a second resize does not destroy it again.
                lock (rdxmj)
                {
                    if (this.rdxkz)
                    {
                        this.rdxkz = false;
                        this.DestroyBackBuffer();
                    }

                    // A Locked back buffer keeps its state. Any other state is marked
                    // ResizePending.
                    if (this.rdxmi != BackBufferState.Locked)
                        this.rdxmi = BackBufferState.ResizePending;
                }

                // Records the new area as a float rectangle anchored at the origin.
                rdxlp = new RectangleRD(new Arction.RenderingDefinitions.PointFloat() { X = 0, Y = 0 }, new SizeFloat((float)sizeInfo.NewSize.Width, (float)sizeInfo.NewSize.Height));

                // The timer is created once and given the T_Tick handler once, so repeated resizes
                // do not stack handlers.
                if (rdxlb == null)
                {
                    rdxlb = new DispatcherTimer();
                    rdxlb.Tick += T_Tick;
                }

                // Stop followed by Start restarts the countdown. A burst of resizes therefore ends
                // in a single tick: with the 1000 ms default, resizes at 0, 300 and 600 ms lead to
                // one tick at about 1600 ms.
                rdxlb.Stop();
                // The five-argument TimeSpan constructor reads the last value as milliseconds, so
                // m_iUpdateOnResizeTimeInterval is taken in milliseconds.
                if (m_renderOptions != null)
                    rdxlb.Interval = new TimeSpan(0, 0, 0, 0, m_renderOptions.m_iUpdateOnResizeTimeInterval);
                else
                    rdxlb.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                rdxlb.Start();
            }

            // The base handler runs last, after the chart has handled the new size.
            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Applies the current actual size and attaches entry points on every WPF render pass,
            // before the device is checked.
            RenderSize(ActualWidth, ActualHeight, true);
            AttachEntryPoints();

            // With no device or an invalid one, the waiting timer is stopped, the state drops to
            // NotReady, rdxmo is set and the chart is marked invalidated, and the method returns
            // early.
            if (m_rd == null || !m_rd.IsValidDevice())
            {
                if (rdxmp == RenderDeviceState.WaitingForDevice)
                    rdxla.Stop();


                rdxmp = RenderDeviceState.NotReady;
                rdxpw = false;
                rdxmo = true;
                MakeInvalidated();

                return;
            }

            // A device that is ready moves the state to Ready and stops the waiting timer if it
            // was running. Otherwise the chart asks for another pass, but only after Loaded has
            // set m_bControlLoaded.
            if (m_rd.IsReadyForDrawing())
            {
                if (rdxmp == RenderDeviceState.WaitingForDevice)
                    rdxla.Stop();

                rdxmp = RenderDeviceState.Ready;
                MakeInvalidated();
            }
            else
            {
                if (m_bControlLoaded)
                {
                    Invalidate();
                }
            }


            // rdxpw is cleared on every path, including the early return above. The Loaded handler
            // checks it before UpdateInstantaneously.
            rdxpw = false;
        }

        private void LightningChart_OnLoaded(object sender, RoutedEventArgs e)
        {
            // This handler only attaches entry points and schedules a render. Device setup is done
            // in LightningChart_Loaded.
            AttachEntryPoints();
            ScheduleRender();
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // After a re-parent, the chart is invalidated unless it has already been disposed.
            if (m_bDisposed) return;
            Invalidate();
        }

        /// <summary>
        /// Handles the <see cref="E:System.Windows.FrameworkElement.Loaded" /> event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        [HandleProcessCorruptedStateExceptions]
        private void LightningChart_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting this flag lets OnRender call Invalidate when the device is not yet ready to
            // draw.
            m_bControlLoaded = true;
            // With a zero or negative size, only a render is scheduled, and SetChartOptionsAfterRE
            // and device setup do not run.
            if (ActualWidth <= 0 || ActualHeight <= 0)
            {
                ScheduleRender();
                return;
            }

            SetChartOptionsAfterRE();
            // Runs when no device exists or a device is still awaited. The waiting timer is
            // stopped so it does not fire during this setup.
            if (m_rd == null || rdxmp == RenderDeviceState.WaitingForDevice)
            {
                try
                {
                    if (rdxmp == RenderDeviceState.WaitingForDevice)
                        rdxla.Stop();

                    if (ActualWidth <= 0 || ActualHeight <= 0)
                        return;

                    rdxmo = true;
                }
                catch (Exception ex)
                {
                    // When a device exists, any init exception it reports turns the failure into a
                    // WorkAroundWarpException that wraps ex. Without one, the failure is reported
                    // as a recoverable memory allocation error and a render failure message is
                    // shown.
                    if (m_rd != null)
                    {
                        var exceptions = m_rd.GetInitException();
                        bool bNoInitError = true;
                        // The loop always stops at the first element, so bNoInitError becomes
                        // false as soon as the collection holds any exception, whatever its type.
                        foreach (var exc in exceptions)
                        {
                            if (exc is EngineException engineException)
                            {
                                _ = engineException.MessageType;
                            }

                            bNoInitError = false;
                            break;
                        }

                        if (!bNoInitError) throw new WorkAroundWarpException(EncryptedStrings.Decrypt(2945), ex);

                        FireMessageEvent(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, m_rd,
                            EncryptedStrings.Decrypt(2151),
                            ex.StackTrace, false, ex);
                        ShowRenderFailureMessage(true);
                    }
                    else
                    {
                        // With no device at all, the caught exception's message is reported as a
                        // failed device creation, and nothing is thrown.
                        FireMessageEvent(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, ex.Message, ex.StackTrace, false, ex);
                    }
                }
            }

            // A device leaves the state Ready with anti-aliasing turned off. With no device the
            // state is NotReady and another render is scheduled to try again.
            if (m_rd != null)
            {
                m_rd.EnableAntiAlias(false);
                rdxmp = RenderDeviceState.Ready;
            }
            else
            {
                rdxmp = RenderDeviceState.NotReady;
                ScheduleRender();
            }

            if (m_viewXY is { })
            {
                // The XY view's segment info is assigned before its segment layout is calculated,
                // and both are refreshed before the first update.
                m_viewXY.m_graphSegmentInfo = m_viewXY.GetGraphSegmentInfo();
                m_viewXY.m_graphSegmentLayout = m_viewXY.CalculateGraphSegmentLayout();
            }

            // The immediate update runs only while rdxpw is false. OnRender clears that flag at
            // the end of every pass.
            if (!rdxpw)
            {
                UpdateInstantaneously();
            }
        }

        private void LightningChart_OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // rdxsq is set by PreviewKeyDown for any key except Tab and System. Focus arriving
            // right after such a key is marked handled, while focus reached by Tab, by Alt or by
            // the mouse is not. The flag is used up either way.
            e.Handled = rdxsq;
            rdxsq = false;
        }

        private void LightningChart_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing any key clears the flag, so only focus that arrives while a key is held
            // down is affected.
            rdxsq = false;
        }

        private void LightningChart_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.System)
                rdxsq = false;
            else
                rdxsq = true;
        }

        /// <summary>
        /// Alt, Control and Shift are read from the current Keyboard.Modifiers state, not from e.
        /// Every other key is matched against e.Key through ToKeyboardKey.
        /// </summary>
        private bool KeyPressed(KeyEventArgs e, KeyboardKey key)
        {
            switch (key)
            {
                case KeyboardKey.Alt: return Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
                case KeyboardKey.Control: return Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
                case KeyboardKey.Shift: return Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);
                default: return key == ExtensionsClass.ToKeyboardKey(e.Key);
            }
        }

        private void OnDispose()
        {
            // Does nothing when no render device exists.
            if (m_rd == null)
                return;

            // The host Image is created once, sized from the chart's minimums, pinned top-left and
            // left unstretched, so the surface is shown at its own pixel size.
            if (rdxso == null)
            {
                rdxso = new Image();
                rdxso.MinWidth = MinWidth;
                rdxso.MinHeight = MinHeight;
                rdxso.HorizontalAlignment = HorizontalAlignment.Left;
                rdxso.VerticalAlignment = VerticalAlignment.Top;
                rdxso.Stretch = Stretch.None;
            }

            // An existing copy image is detached from both the device and the Image before it is
            // replaced.
            if (rdxsn != null)
            {
                m_rd.SetWPFImage(null);
                rdxso.Source = null;
            }

            // The new surface size is rdxmv and rdxmw each multiplied by 96.
            rdxsn = new D3DImageCopy(rdxmv * 96f, rdxmw * 96f);
            rdxso.Source = rdxsn;
            m_rd.SetWPFImage(rdxsn);

            // If the panel exists, the host Image is removed first so the Add below does not add
            // it twice.
            if (rdxsp != null)
            {
                if (rdxsp.Children.Contains(rdxso))
                    rdxsp.Children.Remove(rdxso);

                if (rdxsp.Children != null)
                {
                    Image texturedCanvas = null;
                    // texturedCanvas is reset to null after each Image whose Tag does not match.
                    // It ends non-null only for the first matching Image, and that Image is
                    // removed after the loop, so the collection is not changed while it is being
                    // enumerated.
                    foreach (var child in rdxsp.Children)
                    {
                        if (child is Image)
                        {
                            texturedCanvas = (Image)child;
                            if ((string)texturedCanvas.Tag == EncryptedStrings.Decrypt(2079))
                                break;
                            texturedCanvas = null;
                        }
                    }

                    if (texturedCanvas != null)
                        rdxsp.Children.Remove(texturedCanvas);
                }
            }
            else
            {
                rdxsp = new Canvas();
            }

            // The panel takes the chart's Background, then hosts the Image and becomes the chart's
            // Content.
            if (rdxsp.Background != Background)
                rdxsp.Background = Background;
            rdxsp.Children.Add(rdxso);
            Content = rdxsp;
        }

        private void LightningChart_OnUnloaded(object sender, EventArgs e)
        {
            // Unloading sets the device state to Ready, not NotReady.
            rdxmp = RenderDeviceState.Ready;
        }

        private Arction.RenderingDefinitions.PointFloat[] GetTouchPoints(ManipulationStartedEventArgs e)
        {
            return GetTouchPoints(e.Manipulators.GetEnumerator());
        }


        private Arction.RenderingDefinitions.PointFloat[] GetTouchPoints(ManipulationDeltaEventArgs e)
        {
            return GetTouchPoints(e.Manipulators.GetEnumerator());
        }

        /// <summary>
        /// Copies the manipulators into a list after resetting the enumerator. Each one is read as
        /// a TouchDevice, its point is converted to chart pixels, and the points are returned in
        /// enumeration order. With no manipulators the result is an empty array, and the capacity
        /// of 2 is only a starting size.
        /// </summary>
        private Arction.RenderingDefinitions.PointFloat[] GetTouchPoints(IEnumerator<IManipulator> enumerator)
        {
            var enumeratorList = new List<IManipulator>(2);

            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                enumeratorList.Add(enumerator.Current);
            }

            var ret = new List<Arction.RenderingDefinitions.PointFloat>(2);
            if (0 < enumeratorList.Count)
            {
                foreach (var manipulator in enumeratorList)
                {
                    var tp = ((TouchDevice)manipulator).GetTouchPoint(this);
                    var pixel = GetPixelFromTouchPoint(tp);
                    ret.Add(new Arction.RenderingDefinitions.PointFloat((float)pixel.X, (float)pixel.Y));
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Returns NaN unless at least two manipulators are present. Only the first two are used,
        /// and their pixel positions are written into the shared array rdxos, overwriting the
        /// previous call's values.
        /// </summary>
        private double GetAngle(ManipulationDeltaEventArgs e)
        {
            var enumerator = e.Manipulators.GetEnumerator();
            var enumeratorList = new List<IManipulator>(2);

            enumerator.Reset();
            while (enumerator.MoveNext())
            {
                enumeratorList.Add(enumerator.Current);
            }

            var angle = double.NaN;
            var count = enumeratorList.Count;
            if (0 < count)
            {
                if (2 <= count)
                    count = 2;

                for (var i = 0; i < count; i++)
                {
                    var tp = ((TouchDevice)enumeratorList[i]).GetTouchPoint(this);
                    var pixel = GetPixelFromTouchPoint(tp);
                    rdxos[i].X = (float)pixel.X;
                    rdxos[i].Y = (float)pixel.Y;
                }

                if (2 == count)
                {
                    // This is the angle, in degrees, of the line from the first touch point to the
                    // second. With a single touch, rdxos[0] is still updated but NaN is returned.
                    angle = MathRoutines.RadiansAsDegrees(MathRoutines.CalcAngleOfLineVectorDouble(ExtensionsClass.ToPointDouble(rdxos[0]), ExtensionsClass.ToPointDouble(rdxos[1])));
                }
            }

            return angle;
        }

        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            DebugTrace.WriteLine(EncryptedStrings.Decrypt(2073), new object[] { DateTime.Now.ToString(EncryptedStrings.Decrypt(2300)) });
            // Setting the container to the chart makes manipulation coordinates relative to this
            // control.
            e.ManipulationContainer = this;
            base.OnManipulationStarting(e);
        }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e)
        {
            base.OnManipulationStarted(e);
            DebugTrace.WriteLine(EncryptedStrings.Decrypt(2262), new object[] { DateTime.Now.ToString(EncryptedStrings.Decrypt(2218)) });

            // Resets per-gesture state: both flags on, rdxoz to 0, rdxpa to 1, and the completion
            // and inertia flags rdxsr and rdxss off.
            rdxox = true;
            rdxoy = true;
            rdxoz = 0f;
            rdxpa = 1f;
            rdxsr = false;
            rdxss = false;

            rdxpb.Restart();

            // rdxst starts at 1 on each axis and rdxoi at zero, so a new gesture does not inherit
            // values from the last one.
            rdxst.X = 1.0;
            rdxst.Y = 1.0;

            rdxoi.X = 0f;
            rdxoi.Y = 0f;


            var points = GetTouchPoints(e);
            for (var i = 0; i < points.Length; i++)
            {
                DebugTrace.WriteLine(EncryptedStrings.Decrypt(2180), new object[] { DateTime.Now.ToString(), i, points[i] });
            }

            rdxou = false;

            // The XY view is told that a touch gesture began only when it is the active view type.
            if (m_chartType == ActiveView.ViewXY)
                m_viewXY.BeginTouchManipulation();
        }

        /// <summary>
        /// Stores the centroid of the points, truncated to whole pixels. For example, (10, 20) and
        /// (31, 40) give x = 41 / 2 = 20.5, which becomes 20, and y = 30. An empty array divides 0
        /// by 0 and yields NaN before the int cast.
        /// </summary>
        private void ZoomCalibration(Arction.RenderingDefinitions.PointFloat[] points)
        {
            var x = 0.0f;
            var y = 0.0f;
            for (var i = 0; i < points.Length; i++)
            {
                x += points[i].X;
                y += points[i].Y;
            }

            rdxod = (int)(x / points.Length);
            rdxoe = (int)(y / points.Length);
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            DebugTrace.WriteLine(EncryptedStrings.Decrypt(2423), new object[] { DateTime.Now.ToString(EncryptedStrings.Decrypt(2377)) });
            // ManipulationCompleted runs first. rdxsr then decides whether the event is cancelled
            // or passed to the base handler.
            ManipulationCompleted();
            if (!rdxsr)
            {
                DebugTrace.WriteLine(EncryptedStrings.Decrypt(2339), new object[] { DateTime.Now.ToString(EncryptedStrings.Decrypt(2377)) });
                e.Cancel();
            }
            else
            {
                DebugTrace.WriteLine(EncryptedStrings.Decrypt(2329), new object[] { DateTime.Now.ToString(EncryptedStrings.Decrypt(2377)) });
                base.OnManipulationCompleted(e);
            }

            // The message event fires with count 0 and empty text after every completed gesture,
            // whichever branch was taken.
            FireMessageEvent(this, this, 0u, "");
        }

        private void LightningChart_OnManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            DebugTrace.WriteLine(EncryptedStrings.Decrypt(2497), new object[] { DateTime.Now.ToString(EncryptedStrings.Decrypt(2477)) });

            // Inertia is refused unless rdxsr is set, the same flag that decides cancellation on
            // completion.
            if (!rdxsr)
            {
                e.Cancel();
                return;
            }

            // Translation and rotation carry on at their release velocities and slow down by
            // cdDIT.
            e.TranslationBehavior = new InertiaTranslationBehavior()
            {
                InitialVelocity = e.InitialVelocities.LinearVelocity,
                DesiredDeceleration = cdDIT,
            };
            e.RotationBehavior = new InertiaRotationBehavior()
            {
                InitialVelocity = e.InitialVelocities.AngularVelocity,
                DesiredDeceleration = cdDIT,
            };
            // Expansion gets zero velocity and zero deceleration, so a pinch produces no zoom
            // inertia.
            e.ExpansionBehavior = new InertiaExpansionBehavior
            {
                InitialRadius = 1,
                InitialVelocity = new Vector(),
                DesiredDeceleration = 0d,
                DesiredExpansion = new Vector()
            };

            // Marks that inertia began for this gesture. OnManipulationStarted clears the flag
            // again.
            rdxss = true;
        }
    }
}
