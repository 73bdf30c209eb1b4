/*
 * Holds a chart's rendering settings as WPF dependency properties and pushes changes to the
 * chart's rendering device. Most properties keep an internal m_ field mirroring their value. Each
 * change callback compares against that field, updates it, then acts on m_chart and its device
 * m_rd, which may be a DirectX 11 RenderingEngine11. When no chart or device exists yet, a change
 * is only stored and m_bRenderOptionsAlreadySetToDevice is cleared. SetOwner later checks stored
 * values against the device and either requests a device rebuild or applies the cheaper settings
 * directly. A fonts quality change also walks the chart's object graph to reset cached title
 * bitmaps, and the update type plus frame rate limit yield a frame tick interval.
 */
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Views
{
    /// <summary>
    /// View rendering options.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [Description("View rendering options.")]
    public class RenderOptionsCommon : ChartNode
    {
        #region dependency properties
        /// <summary>
        /// Anti-aliasing factor.
        /// </summary>
        [Description("Anti-aliasing factor. 0 and 1 = No anti-aliasing. This is a dependency property.")]
        [DefaultValue(4)]
        public int AntiAliasLevel
        {
            get
            {
                // The getter reads the dependency property store, while device code reads
                // m_uiAntiAliasLevel; the callbacks and the SetCurrentValue calls below keep the
                // two equal.
                return (int)GetValue(AntiAliasLevelProperty);
            }

            set
            {
                SetValue(AntiAliasLevelProperty, value);
            }
        }
        /// <summary>Gets or sets AntiAliasLevel dependency property.</summary>
        public static readonly DependencyProperty AntiAliasLevelProperty = DependencyProperty.Register
        (
            nameof(AntiAliasLevel), typeof(int), typeof(RenderOptionsCommon),
            new PropertyMetadata(4, OnAntiAliasLevelChanged)
        );
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnAntiAliasLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered with this class as owner, so d is always a
            // RenderOptionsCommon here.
            var opt = (d as RenderOptionsCommon);
            var aanew = (int)e.NewValue;
            // Comparing with the backing field rather than e.OldValue lets internal code write the
            // field first and then call SetCurrentValue without rerunning AntiAliasLevelSetValue;
            // SetAntiAliasLevelInternal and the constructor depend on this.
            if (opt.m_uiAntiAliasLevel == aanew)
            {
                return;
            }
            // Converts to the unsigned form used by the field and by the rendering device.
            opt.AntiAliasLevelSetValue((uint)aanew);
        }
        /// <summary>
        /// Updates the level without touching the device: the field is written before
        /// SetCurrentValue, so OnAntiAliasLevelChanged finds them equal and returns at once.
        /// </summary>
        internal void SetAntiAliasLevelInternal(uint aanew)
        {
            m_uiAntiAliasLevel = aanew;
            this.SetCurrentValue(AntiAliasLevelProperty, (int)m_uiAntiAliasLevel);
        }
        private void AntiAliasLevelSetValue(uint aanew)
        {
            // Keeps the previous level so the device is only changed further down when the level
            // really differs.
            uint aaold = m_uiAntiAliasLevel;

            // Check that anti-alias level is ok.
            if (aanew <= 0)
            {
                // Because aanew is unsigned, only 0 reaches this line; it becomes 1, which the
                // property description also treats as no anti-aliasing.
                aanew = 1;
            }

            // Without a chart, an XY view or a device, only the value is stored; clearing the flag
            // makes SetOwner later compare it with the device's AntiAliasFactor and request a new
            // device if they differ.
            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                m_uiAntiAliasLevel = aanew;
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            // Set new aa level to view.
            m_uiAntiAliasLevel = aanew;

            // If rendering resources are not initialized yet, only the field changes here and the
            // device keeps its old factor until SetOwner or device creation picks up the
            // difference.
            if (aaold != m_uiAntiAliasLevel && m_chart.IsRenderingResourcesInitialized(false) && m_chart.m_rd != null)
            {
                // Releases the current rendering resources and records a pending anti-alias update
                // before the new factor is handed to the device.
                m_chart.UnrealizeRenderingResources(false);
                m_chart.SetPendingUpdate(PendingUpdate.AntiAliasLevel);

                // Set new value to rendering device.
                m_chart.m_rd.SetAntiAliasFactor(ref m_uiAntiAliasLevel);
                // SetAntiAliasFactor takes the field by ref, so the device may change it; this
                // writes whatever it left back into the property, and the callback then returns
                // early because field and value match. If 8 were written back after 16 was
                // requested, AntiAliasLevel would read 8.
                SetCurrentValue(AntiAliasLevelProperty, (int)m_uiAntiAliasLevel);

                m_chart.InvalidateVisual();
            }
        }

        /// <summary>
        /// Anti-aliasing type.
        /// </summary>
        [Description("Anti-aliasing type.")]
        [DefaultValue(LineAntiAliasingType.ALAA)]
        public LineAntiAliasingType LineAAType2D
        {
            get
            {
                return (LineAntiAliasingType)GetValue(LineAAType2DProperty);
            }

            set
            {
                SetValue(LineAAType2DProperty, value);
            }
        }
        /// <summary>Gets or sets LineAAType2D dependency property.</summary>
        public static readonly DependencyProperty LineAAType2DProperty = DependencyProperty.Register(
            nameof(LineAAType2D), typeof(LineAntiAliasingType), typeof(RenderOptionsCommon), new PropertyMetadata(LineAntiAliasingType.ALAA, OnLineAAType2DChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnLineAAType2DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var aanew = (LineAntiAliasingType)e.NewValue;
            // Skips when the field already holds the value; SetOwner calls LineAAType2DSetValue
            // directly with forceUpdate to reapply an unchanged value to a newly available device.
            if (opt.m_LineAAType2D == aanew)
            {
                return;
            }
            opt.LineAAType2DSetValue(aanew);
        }
        /// <summary>
        /// forceUpdate lets the stored type be pushed again even when the field already equals
        /// aanew.
        /// </summary>
        private void LineAAType2DSetValue(LineAntiAliasingType aanew, bool forceUpdate = false)
        {
            if (m_LineAAType2D != aanew || forceUpdate)
            {
                m_LineAAType2D = aanew;

                // No device yet: the value is kept in the field and SetOwner applies it once a
                // device exists.
                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }

                // The 2D setting reaches the device only while the active view is View2D and the
                // device reports DirectX 11. The engine has one QLAA flag, which the 3D setter
                // also writes for other views, so the active view decides which setting counts:
                // ALAA in a View2D sets QLAA to false.
                if (m_chart.m_activeView is View2D && m_chart.m_rd != null && m_chart.m_rd.GetDirectX() == 11)
                {
                    (m_chart.m_rd as RenderingEngine11.RenderingEngine11).QLAA = (m_LineAAType2D == LineAntiAliasingType.QLAA);
                    m_chart.DrawRender();
                }
            }
        }

        /// <summary>
        /// Anti-aliasing type.
        /// </summary>
        [Description("Anti-aliasing type.")]
        [DefaultValue(LineAntiAliasingType.QLAA)]
        public LineAntiAliasingType LineAAType3D
        {
            get
            {
                return (LineAntiAliasingType)GetValue(LineAAType3DProperty);
            }

            set
            {
                SetValue(LineAAType3DProperty, value);
            }
        }
        /// <summary>Gets or sets LineAAType3D dependency property.</summary>
        public static readonly DependencyProperty LineAAType3DProperty = DependencyProperty.Register(
            nameof(LineAAType3D), typeof(LineAntiAliasingType), typeof(RenderOptionsCommon), new PropertyMetadata(LineAntiAliasingType.QLAA, OnLineAAType3DChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnLineAAType3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var aanew = (LineAntiAliasingType)e.NewValue;
            // Same early return as the 2D callback, comparing against m_LineAAType3D.
            if (opt.m_LineAAType3D == aanew)
            {
                return;
            }
            opt.LineAAType3DSetValue(aanew);
        }
        /// <summary>
        /// Same flow as LineAAType2DSetValue, with forceUpdate used by SetOwner.
        /// </summary>
        private void LineAAType3DSetValue(LineAntiAliasingType aanew, bool forceUpdate = false)
        {
            if (m_LineAAType3D != aanew || forceUpdate)
            {
                m_LineAAType3D = aanew;

                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }

                // The mirror of the 2D case: applied only when the active view is not View2D and
                // the device reports DirectX 11. For example, QLAA chosen for 3D while a 3D view
                // is active sets the engine's QLAA flag to true.
                if (!(m_chart.m_activeView is View2D) && m_chart.m_rd != null && m_chart.m_rd.GetDirectX() == 11)
                {
                    (m_chart.m_rd as RenderingEngine11.RenderingEngine11).QLAA = (m_LineAAType3D == LineAntiAliasingType.QLAA);
                    m_chart.DrawRender();
                }
            }
        }


        /// <summary>
        /// Line offset
        /// </summary>
        [Description("Line offset")]
        public PointDouble LineOffset
        {
            get
            {
                return (PointDouble)GetValue(LineOffsetProperty);
            }

            set
            {
                SetValue(LineOffsetProperty, value);
            }
        }
        /// <summary>Gets or sets LineOffset dependency property.</summary>
        public static readonly DependencyProperty LineOffsetProperty = DependencyProperty.Register(
            nameof(LineOffset), typeof(PointDouble), typeof(RenderOptionsCommon), new PropertyMetadata(new PointDouble(0.5, 0.5), OnLineOffsetChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnLineOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var aanew = (PointDouble)e.NewValue;
            // Skips when the stored offset already matches; SetOwner forces a reapply through
            // LineOffsetSetValue.
            if (opt.m_LineOffset == aanew)
            {
                return;
            }
            opt.LineOffsetSetValue(aanew);
        }
        private void LineOffsetSetValue(PointDouble aanew, bool forceUpdate = false)
        {
            // Both the metadata default and the field start at (0.5, 0.5), so an untouched offset
            // is still pushed by SetOwner's forced call.
            if (m_LineOffset != aanew || forceUpdate)
            {
                m_LineOffset = aanew;

                if (m_chart == null || m_chart.m_rd == null)
                {
                    m_bRenderOptionsAlreadySetToDevice = false;
                    return;
                }
                // Unlike the anti-aliasing types, the offset goes to any RenderingEngine11,
                // whatever the active view, after conversion with GetPointF.
                if (m_chart.m_rd is RenderingEngine11.RenderingEngine11)
                {
                    (m_chart.m_rd as RenderingEngine11.RenderingEngine11).LineOffset = m_LineOffset.GetPointF();
                    m_chart.DrawRender();
                }
            }
        }
        /// <summary>
        /// Mirror of WaitForVSync; SetOwner compares it with the device's VSync() and calls
        /// SetVSync on a mismatch.
        /// </summary>
        internal bool m_bVSync;
        /// <summary>
        /// Gets or sets if wait for next refresh, V-Sync.
        /// </summary>
        [Description("Gets or sets if wait for next refresh, V-Sync. This is a dependency property.")]
        [DefaultValue(false)]
        public bool WaitForVSync
        {
            get
            {
                return (bool)GetValue(WaitForVSyncProperty);
            }

            set
            {
                SetValue(WaitForVSyncProperty, value);
            }
        }
        /// <summary>Gets or sets VSync dependency property.</summary>
        public static readonly DependencyProperty WaitForVSyncProperty = DependencyProperty.Register(
            nameof(WaitForVSync), typeof(bool), typeof(RenderOptionsCommon), new PropertyMetadata(false, OnVSyncChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnVSyncChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var vsyncnew = (bool)e.NewValue;
            // Returns when the field already holds the value, so repeated writes cause no device
            // call or redraw.
            if (opt.m_bVSync == vsyncnew)
            {
                return;
            }
            opt.OnVSyncChanged(vsyncnew);
        }
        private void OnVSyncChanged(bool newvalue)
        {
            // The old value is saved before the field is overwritten so the device is only updated
            // on a real change.
            bool vsyncold = m_bVSync;
            m_bVSync = newvalue;

            // Check if set.
            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                // The new value is already stored; SetOwner later sets it on the device if the
                // device's VSync differs.
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            // V-sync
            if (vsyncold != m_bVSync)
            {
                // The chart is notified first, then the device receives the new setting, and only
                // then is a frame drawn.
                m_chart.OnPropertyChangedWaitForVSync();
                m_chart.m_rd.SetVSync(m_bVSync);
                m_chart.DrawRender();
            }
        }

        /// <summary>
        /// Mirror of FontsQuality; SetOwner compares it by numeric value with the device's
        /// FontsQuality() and requests a new device when they differ.
        /// </summary>
        internal FontsRenderingQuality m_fontsQuality = FontsRenderingQuality.Mid;
        /// <summary>
        /// Constant equal to the field's initial value and the dependency property default.
        /// </summary>
        internal const FontsRenderingQuality m_DefaultFontsRenderQuality = FontsRenderingQuality.Mid;
        /// <summary>
        /// Gets or sets fonts rendering quality.
        /// </summary>
        [Description("Fonts rendering quality. This is a dependency property.")]
        [DefaultValue(FontsRenderingQuality.Mid)]
        public FontsRenderingQuality FontsQuality
        {
            get
            {
                return (FontsRenderingQuality)GetValue(FontsQualityProperty);
            }

            set
            {
                SetValue(FontsQualityProperty, value);
            }
        }
        /// <summary>Gets or sets FontsQuality dependency property.</summary>
        public static readonly DependencyProperty FontsQualityProperty = DependencyProperty.Register(
            nameof(FontsQuality), typeof(FontsRenderingQuality), typeof(RenderOptionsCommon), new PropertyMetadata(FontsRenderingQuality.Mid, OnFontsQualityChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnFontsQualityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var vsyncnew = (FontsRenderingQuality)e.NewValue;
            // Returns when the field already equals the new quality, so the costly graph walk
            // below only runs on a real change.
            if (opt.m_fontsQuality == vsyncnew)
            {
                return;
            }
            opt.OnFontsRenderingQualityChanged(vsyncnew);
        }
        private void OnFontsRenderingQualityChanged(FontsRenderingQuality newvalue)
        {
            // The previous quality is kept so the device work below runs only when the quality
            // actually changed.
            FontsRenderingQuality fontsold = m_fontsQuality;
            m_fontsQuality = newvalue;

            // Check if set.
            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                // Without an XY view or a device only the field changes; SetOwner later detects
                // the mismatch and asks for a new device.
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            // Set.
            if (fontsold != m_fontsQuality)
            {
                // Check
                m_chart.HighqualityFontConflictCheck();

                // Set fonts quality to rendering device.
                m_chart.m_rd.SetFontsQuality(m_fontsQuality);

                // Destroy cached bitmaps.
                List<object> objdone = new List<object>(100000);
                // Walks every public readable property reachable from the chart and resets cached
                // title bitmap rectangles; objdone records visited objects so shared or cyclic
                // references are not followed twice. The list is presized to 100000 entries so it
                // does not grow during large walks.
                DestroyCachedBitmapsFromPropertiesRecursive(m_chart, objdone);
                // The list only serves as the visited set for this one walk, so it is emptied once
                // the walk ends.
                objdone.Clear();

                // Refresh.
                m_chart.FullRepaint();
            }
        }
        /// <summary>
        /// No dependency property backs this read-only value; within this class only the internal
        /// constructor changes m_bD2DEnabled from its default true, copying
        /// RenderingSettings.D2DEnabled.
        /// </summary>
        [Description("Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.")]
        [DefaultValue(false)]
        public bool D2DEnabled
        {
            get
            {
                return m_bD2DEnabled;
            }
        }
        /// <summary>
        /// Mirror of InvokeRenderingInUIThread; its callback below copies the new value with no
        /// device call or redraw.
        /// </summary>
        internal bool m_bThreadSafeUpdates;
        /// <summary>
        /// Gets or sets if use thread safe updates to force the control draw itself though Invoke.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets if use thread safe updates to force the control draw itself though Invoke. This is a dependency property.")]
        [DefaultValue(false)]
        public bool InvokeRenderingInUIThread
        {
            get
            {
                return (bool)GetValue(InvokeRenderingInUIThreadProperty);
            }

            set
            {
                SetValue(InvokeRenderingInUIThreadProperty, value);
            }
        }
        /// <summary>Gets or sets InvokeRenderingInUIThread dependency property.</summary>
        public static readonly DependencyProperty InvokeRenderingInUIThreadProperty = DependencyProperty.Register(
            nameof(InvokeRenderingInUIThread), typeof(bool), typeof(RenderOptionsCommon), new PropertyMetadata(false, OnInvokeRenderingInUIThreadChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnInvokeRenderingInUIThreadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            // Unlike the device-facing properties there is no equality check, since only the field
            // is written.
            opt.m_bThreadSafeUpdates = (bool)e.NewValue;
        }

        /// <summary>
        /// These fields start at the same defaults as the metadata below: true and 1000 ms.
        /// </summary>
        internal bool m_bUpdateOnResize = true;
        internal int m_iUpdateOnResizeTimeInterval = 1000;
        /// <summary>
        /// Gets or sets if update chart always when resizing control.
        /// </summary>
        [Description("Gets or sets if update chart always when resizing control. This is a dependency property.")]
        [DefaultValue(true)]
        public bool UpdateOnResize
        {
            get
            {
                return (bool)GetValue(UpdateOnResizeProperty);
            }

            set
            {
                SetValue(UpdateOnResizeProperty, value);
            }
        }
        /// <summary>Gets or sets UpdateOnResize dependency property.</summary>
        public static readonly DependencyProperty UpdateOnResizeProperty = DependencyProperty.Register(
            nameof(UpdateOnResize), typeof(bool), typeof(RenderOptionsCommon), new PropertyMetadata(true, OnUpdateOnResizeChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnUpdateOnResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            // Copies the value only; nothing is redrawn or recreated when it changes.
            opt.m_bUpdateOnResize = (bool)e.NewValue;
        }

        /// <summary>
        /// Gets or sets chart update interval after resizing ends, if UpdateAlwaysOnResize is false.
        /// </summary>
        [Description("Gets or sets chart update interval (ms) after resizing ends, if UpdateAlwaysOnResize is false. This is a dependency property.")]
        [DefaultValue(1000)]
        public int UpdateOnResizeTimeInterval
        {
            get
            {
                return (int)GetValue(UpdateOnResizeTimeIntervalProperty);
            }

            set
            {
                SetValue(UpdateOnResizeTimeIntervalProperty, value);
            }
        }
        /// <summary>Gets or sets UpdateOnResizeTimeInterval dependency property.</summary>
        public static readonly DependencyProperty UpdateOnResizeTimeIntervalProperty = DependencyProperty.Register(
            nameof(UpdateOnResizeTimeInterval), typeof(int), typeof(RenderOptionsCommon), new PropertyMetadata(1000, OnUpdateOnResizeTimeIntervalChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnUpdateOnResizeTimeIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            // The interval is stored as given in milliseconds, with no range check.
            opt.m_iUpdateOnResizeTimeInterval = (int)e.NewValue;
        }

        /// <summary>
        /// Mirror of RemoteDesktopVendorId, starting at 0 like the metadata default.
        /// </summary>
        internal int m_iRemoteDesktopVendorId;
        /// <summary>
        /// Gets or sets RemoteDeskTop graphics card id.
        /// </summary>
        [Description("Gets or sets RemoteDeskTop graphics card id. This is a dependency property..")]
        [DefaultValue(0)]
        public int RemoteDesktopVendorId
        {
            get
            {
                return (int)GetValue(RemoteDesktopVendorIdProperty);
            }

            set
            {
                SetValue(RemoteDesktopVendorIdProperty, value);
            }
        }
        /// <summary>Gets or sets RemoteDesktopVendorId dependency property.</summary>
        public static readonly DependencyProperty RemoteDesktopVendorIdProperty = DependencyProperty.Register(
            nameof(RemoteDesktopVendorId), typeof(int), typeof(RenderOptionsCommon), new PropertyMetadata(0, OnRemoteDesktopVendorIdChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnRemoteDesktopVendorIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            int iNew = (int)e.NewValue;

            // Returns on an unchanged id so SetDirty is not called for repeated writes.
            if (opt.m_iRemoteDesktopVendorId == iNew)
            {
                return;
            }

            opt.m_iRemoteDesktopVendorId = iNew;
            // Stores the id and marks this node dirty through SetDirty; the device is not touched
            // here.
            opt.SetDirty(0u, null);
        }

        /// <summary>
        /// Nested ViewXY options owned by this node; SetViewXY keeps it non-null and disposes of it
        /// in Dispose.
        /// </summary>
        internal RenderOptionsViewXY m_renderOptionsViewXY;
        /// <summary>
        /// Gets or sets rendering options for ViewXY.
        /// </summary>
        [Description("Gets or sets rendering options for ViewXY. This is a dependency property.")]
        public RenderOptionsViewXY ViewXY
        {
            get
            {
                return (RenderOptionsViewXY)GetValue(ViewXYProperty);
            }

            set
            {
                SetValue(ViewXYProperty, value);
            }
        }
        /// <summary>Gets or sets ViewXY dependency property.</summary>
        public static readonly DependencyProperty ViewXYProperty = DependencyProperty.Register(
            nameof(ViewXY), typeof(RenderOptionsViewXY), typeof(RenderOptionsCommon), new PropertyMetadata(null, OnViewXYChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnViewXYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var viewsrvnew = (RenderOptionsViewXY)e.NewValue;

            // Returns when the field already holds the new object, which also stops the re-entry
            // caused when SetViewXY() writes the property itself.
            if (opt.m_renderOptionsViewXY == viewsrvnew)
            {
                return;
            }

            opt.SetViewXY(viewsrvnew);
            // SetDirty runs after the owner link is set, so the node is marked once the new
            // options are wired in.
            opt.SetDirty(0u, null);
        }
        private void SetViewXY(RenderOptionsViewXY newset)
        {
            m_renderOptionsViewXY = newset;
            // A non-null value gets this node as owner; a null value is not kept and is replaced
            // by fresh default options.
            if (m_renderOptionsViewXY != null)
            {
                m_renderOptionsViewXY.SetOwner(this);
            }
            else
            {
                // SetViewXY() sets the field before writing the property, so the nested
                // OnViewXYChanged returns early and does not recurse.
                SetViewXY();
            }
        }

        /// <summary>
        /// Mirror of DeviceType; SetOwner checks it against the chart's active device type with
        /// MatchesDeviceType.
        /// </summary>
        internal RendererDeviceType m_deviceType;
        /// <summary>
        /// Gets or sets rendering device type.
        /// </summary>
        [Description("Gets or sets rendering device type. This is a dependency property.")]
        [DefaultValue(RendererDeviceType.Auto)]
        public RendererDeviceType DeviceType
        {
            get
            {
                return (RendererDeviceType)GetValue(DeviceTypeProperty);
            }

            set
            {
                SetValue(DeviceTypeProperty, value);
            }
        }
        /// <summary>Gets or sets DeviceType dependency property.</summary>
        public static readonly DependencyProperty DeviceTypeProperty = DependencyProperty.Register(
            nameof(DeviceType), typeof(RendererDeviceType), typeof(RenderOptionsCommon), new PropertyMetadata(RendererDeviceType.Auto, OnDeviceTypeChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnDeviceTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var vnew = (RendererDeviceType)e.NewValue;

            if (opt.m_deviceType == vnew)
            {
                return;
            }

            // With a chart present a device change means a full rebuild: DoCreateDevice is set and
            // FullRepaint is called; without one, the flag is cleared so SetOwner checks the
            // device type later.
            opt.m_deviceType = vnew;
            if (opt.m_chart != null)
            {
                opt.m_chart.DoCreateDevice = true;
                opt.m_chart.FullRepaint();
            }
            else
            {
                opt.m_bRenderOptionsAlreadySetToDevice = false;
            }
        }

        /// <summary>
        /// Mirror of ForceDeviceCreateOnResize, compared in SetOwner with the device's
        /// ForceRecreateDeviceOnResize().
        /// </summary>
        internal bool m_bForceDeviceCreateOnResize;
        /// <summary>
        /// Gets or sets if force device create on control resize.
        /// </summary>
        [Description("Gets or sets if force device create on control resize. Some virtual machine environment require this to be set to true. This is a dependency property.")]
        [DefaultValue(false)]
        public bool ForceDeviceCreateOnResize
        {
            get
            {
                return (bool)GetValue(ForceDeviceCreateOnResizeProperty);
            }

            set
            {
                SetValue(ForceDeviceCreateOnResizeProperty, value);
            }
        }

        /// <summary>Gets or sets ForceDeviceCreateOnResize dependency property.</summary>
        public static readonly DependencyProperty ForceDeviceCreateOnResizeProperty = DependencyProperty.Register(
            nameof(ForceDeviceCreateOnResize), typeof(bool), typeof(RenderOptionsCommon), new PropertyMetadata(false, OnForceDeviceCreateOnResizeChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnForceDeviceCreateOnResizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var vnew = (bool)e.NewValue;

            if (opt.m_bForceDeviceCreateOnResize == vnew)
            {
                return;
            }

            opt.SetForceDeviceCreateOnResize(vnew);
        }
        private void SetForceDeviceCreateOnResize(bool value)
        {
            // The previous value is kept to decide below whether a new device is needed.
            bool old = m_bForceDeviceCreateOnResize;
            m_bForceDeviceCreateOnResize = value;

            // Check if set.
            if (m_chart == null || m_chart.m_viewXY == null || m_chart.m_rd == null)
            {
                // Without a chart, an XY view or a device the value stays pending and SetOwner
                // compares it with the device later.
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            // Set
            bool redraw = false;
            // A new device is requested when the setting differs from what the device reports or
            // from the previous field value. If the device reports false and the property becomes
            // true, DoCreateDevice is set and DrawRender is called.
            if (m_bForceDeviceCreateOnResize != m_chart.m_rd.ForceRecreateDeviceOnResize() || old != m_bForceDeviceCreateOnResize)
            {
                m_chart.DoCreateDevice = true;
                redraw = true;
            }

            // Redraw.
            if (redraw)
            {
                m_chart.DrawRender();
            }
            // The flag is set even when nothing was redrawn, because at this point the device is
            // known to match the settings.
            m_bRenderOptionsAlreadySetToDevice = true;
        }

        /// <summary>
        /// Mirror of GPUPreference, defaulting to high-performance graphics like the metadata.
        /// </summary>
        internal GPUPreference m_gpuPreference = GPUPreference.PreferHighPerformanceGraphics;
        /// <summary>
        /// Gets or sets GPU preference setting.
        /// </summary>
        [Description("Gets or sets GPU preference setting. This is a dependency property.")]
        [DefaultValue(GPUPreference.PreferHighPerformanceGraphics)]
        public GPUPreference GPUPreference
        {
            get
            {
                return (GPUPreference)GetValue(GPUPreferenceProperty);
            }

            set
            {
                SetValue(GPUPreferenceProperty, value);
            }
        }
        /// <summary>Gets or sets GPUPreference dependency property.</summary>
        public static readonly DependencyProperty GPUPreferenceProperty = DependencyProperty.Register(
            nameof(GPUPreference), typeof(GPUPreference), typeof(RenderOptionsCommon), new PropertyMetadata(GPUPreference.PreferHighPerformanceGraphics, OnGPUPreferenceChanged));
        /// <summary>Detect dependency property changes.</summary>
        internal static void OnGPUPreferenceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var vnew = (GPUPreference)e.NewValue;

            if (opt.m_gpuPreference == vnew)
            {
                return;
            }

            // A GPU preference change is handled like a device type change: device recreation plus
            // FullRepaint, or a pending flag when there is no chart.
            opt.m_gpuPreference = vnew;
            if (opt.m_chart != null)
            {
                opt.m_chart.DoCreateDevice = true;
                opt.m_chart.FullRepaint();
            }
            else
            {
                opt.m_bRenderOptionsAlreadySetToDevice = false;
            }
        }

        /// <summary>
        /// True when the process runs in session 0, where Windows services run; CreateInstance sets
        /// it.
        /// </summary>
        private bool m_bInService;
        private bool m_bHeadlessMode;
        /// <summary>
        /// Defines if the LightningChart expects to have a graphical interface or not.
        /// </summary>
        [Description("Defines if the LightningChart expects to have a graphical interface or not. ")]
        public bool HeadlessMode
        {
            get
            {
                // The getter does not read the dependency property: it ORs the stored flag with
                // the service flag, so in session 0 it reports true even if false was set.
                return (m_bHeadlessMode || m_bInService);
            }
            set
            {
                // OnPropertyChanged runs only through this CLR setter; bindings and XAML that call
                // SetValue directly reach only the callback below.
                SetValue(HeadlessModeProperty, value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>Gets or sets HeadlessMode dependency property.</summary>
        public static readonly DependencyProperty HeadlessModeProperty = DependencyProperty.Register(
            nameof(HeadlessMode), typeof(bool), typeof(RenderOptionsCommon), new PropertyMetadata(false, OnHeadlessModeChanged, CoerceHeadlessMode));
        /// <summary>Coerce dependency property value.</summary>
        private static object CoerceHeadlessMode(DependencyObject d, object baseValue)
        {
            var opt = (d as RenderOptionsCommon);
            // In session 0 every requested value is coerced to true; elsewhere the requested value
            // passes through unchanged.
            if (opt.m_bInService)
            {
                return opt.m_bInService;
            }
            return baseValue;
        }
        /// <summary>Detect dependency property changes.</summary>
        private static void OnHeadlessModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var opt = (d as RenderOptionsCommon);
            var vnew = (bool)e.NewValue;

            if (opt.m_chart != null)
            {
                // The chart gets the new value through EnableCallbackChecks before the field
                // changes and rendering resources are created.
                opt.m_chart.EnableCallbackChecks(vnew);
            }

            opt.m_bHeadlessMode = vnew;
            // CreateRenderingResources returns false at once unless headless mode is on, so
            // switching the mode off does not start a device; its result is not used.
            opt.CreateRenderingResources();
        }

        private ChartUpdateTypes m_eChartUpdateStyle;
        /// <summary>
        /// Defines how / when chart is updated and new frames are rendered.
        /// </summary>
        [Description("Defines how / when chart is updated and new frames are rendered.")]
        [DefaultValue(ChartUpdateTypes.Sync)]
        public ChartUpdateTypes UpdateType
        {
            get
            {
                // The getter returns the field, which the change callback keeps in step with the
                // dependency property.
                return m_eChartUpdateStyle;
            }
            set
            {
                SetValue(UpdateTypeProperty, value);
            }
        }
        /// <summary>Gets or sets UpdateType dependency property.</summary>
        public static readonly DependencyProperty UpdateTypeProperty = DependencyProperty.Register(
            nameof(UpdateType), typeof(ChartUpdateTypes), typeof(RenderOptionsCommon), new PropertyMetadata(ChartUpdateTypes.Sync, OnUpdateTypeChanged));
        /// <summary>Detect dependency property changes.</summary>
        private static void OnUpdateTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            var opt = (d as RenderOptionsCommon);
            var vnew = (ChartUpdateTypes)e.NewValue;
            opt.m_eChartUpdateStyle = vnew;
            // The frame tick depends on the update type, so it is recomputed after every update
            // type change.
            opt.UpdateFrameTimeTick();
        }

        #region limited frame rate
        /// <summary>
        /// Backing store for the frame rate limit, starting at the 40 fps default.
        /// </summary>
        private double m_dFrameRateLimitUI = m_dDefaultFrameRateLimit;
        /// <summary>
        /// Private wrapper that guards every frame rate write: it rejects NaN, ignores an unchanged
        /// value and recomputes the frame tick.
        /// </summary>
        private double m_dFrameRateLimit
        {
            get
            {
                return m_dFrameRateLimitUI;
            }
            set
            {
                // A double is unequal to itself only when it is NaN, so this test is the same as
                // double.IsNaN.
                if (value != value)
                {
                    throw new ArgumentException("The frame rate limit property may not be NaN.");
                }

                if (m_dFrameRateLimitUI == value)
                {
                    return;
                }

                m_dFrameRateLimitUI = value;
                UpdateFrameTimeTick();
            }
        }
        /// <summary>
        /// Gets or sets frame rate limit
        /// </summary>
        [Description("Maximum frames to present in second.")]
        [DefaultValue(m_dDefaultFrameRateLimit)]
        public double FrameRateLimit
        {
            get
            {
                // Returns the backing field, which OnFrameRateLimitChanged writes through the
                // private property.
                return m_dFrameRateLimit;
            }

            set
            {
                SetValue(FrameRateLimitProperty, value);
            }
        }
        /// <summary>Gets or sets FrameRateLimit dependency property.</summary>
        public static readonly DependencyProperty FrameRateLimitProperty = DependencyProperty.Register(
            nameof(FrameRateLimit), typeof(double), typeof(RenderOptionsCommon), new PropertyMetadata(m_dDefaultFrameRateLimit, OnFrameRateLimitChanged));
        /// <summary>Detect dependency property changes.</summary>
        private static void OnFrameRateLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            var opt = (d as RenderOptionsCommon);
            var val = (double)e.NewValue;
            // Writing through m_dFrameRateLimit rather than the field applies the NaN check and
            // the tick recomputation.
            opt.m_dFrameRateLimit = val;
        }

        [NonSerialized]
        private int m_iFrameTimeTick;
        [NonSerialized]
        private const double m_dDefaultFrameRateLimit = 40d;
        [NonSerialized]
        internal const ChartUpdateTypes m_DefaultUpdateType = ChartUpdateTypes.Sync;

        /// <summary>
        /// Read-only view of the computed tick; only UpdateFrameTimeTick changes it.
        /// </summary>
        internal int FrameTimeTick
        {
            get
            {
                return m_iFrameTimeTick;
            }
        }

        // Compute frame time tick interval.
        private void UpdateFrameTimeTick()
        {
            // The tick is only nonzero when the update type is LimitedFrameRate and the limit is
            // positive; a zero or negative limit, or any other update type, gives 0.
            if (m_dFrameRateLimit > 0 && m_eChartUpdateStyle == ChartUpdateTypes.LimitedFrameRate)
            {
                // Integer truncation of the frame period: 40 fps gives 1000 / 40 = 25 ms, and 60
                // fps gives 16.66, stored as 16 ms.
                m_iFrameTimeTick = (int)(1000d / m_dFrameRateLimit);
                if (m_iFrameTimeTick == 0)
                {
                    // Limits above 1000 fps truncate to 0, for example 2000 fps gives 0.5, so the
                    // tick is clamped to 1 ms to keep it distinct from the no-limit value.
                    m_iFrameTimeTick = 1;
                }
            }
            else
            {
                m_iFrameTimeTick = 0;
            }
        }
        #endregion limited frame rate

        #region For internal use
        /// <summary>
        /// False while some setting is stored but not yet applied to a device; SetOwner applies
        /// pending settings when a device exists and then sets it true.
        /// </summary>
        internal bool m_bRenderOptionsAlreadySetToDevice;
        #endregion For internal use

        #endregion dependency properties
        /// <summary>
        /// Creates options with no chart attached; CreateInstanceCore uses this constructor.
        /// </summary>
        public RenderOptionsCommon()
            : this((IChartNode)null)
        {
        }
        public RenderOptionsCommon(IChartNode chart)
            : this(chart, null)
        {
        }
        /// <summary>
        /// The chain ends here: the base receives the chart, the session check and default ViewXY
        /// options run first, then any RenderingSettings values are copied.
        /// </summary>
        internal RenderOptionsCommon(IChartNode chart, RenderingSettings render)
            : base(chart)
        {
            // Detects the service session before anything reads HeadlessMode or the coercion
            // callback uses m_bInService.
            CreateInstance();
            // Starts with default ViewXY options so the ViewXY property is never null after
            // construction.
            SetViewXY();

            if (render != null)
            {
                // Fields are assigned before the SetCurrentValue calls, so each change callback
                // finds field and value equal and returns without touching a device.
                m_uiAntiAliasLevel = render.AntiAliasLevel;
                m_bVSync = render.WaitforVSync;
                m_bD2DEnabled = render.D2DEnabled;
                m_deviceType = render.DeviceType;
                m_bHeadlessMode = render.HeadlessMode;
                SetCurrentValue(AntiAliasLevelProperty, (int)m_uiAntiAliasLevel);
                SetCurrentValue(WaitForVSyncProperty, (object)m_bVSync);
                // With m_bInService set, the coercion callback turns this value into true even if
                // the settings hold false.
                SetCurrentValue(HeadlessModeProperty, (object)m_bHeadlessMode);
            }
        }

        /// <summary>
        /// Initial mirror values matching the metadata defaults where both are given: level 4, ALAA
        /// for 2D, offset (0.5, 0.5) and D2D on.
        /// </summary>
        internal uint m_uiAntiAliasLevel = 4;
        internal LineAntiAliasingType m_LineAAType2D = LineAntiAliasingType.ALAA;
        internal LineAntiAliasingType m_LineAAType3D;
        internal PointDouble m_LineOffset = new PointDouble(0.5, 0.5);
        internal bool m_bD2DEnabled = true;
        internal const bool m_DefaultD2DEnabled = true;

        private void CreateInstance()
        {
            // The Process object from GetCurrentProcess is disposed by the using block once the
            // session id has been read.
            using (Process p = Process.GetCurrentProcess())
            {
                // Session 0 holds Windows services, so in it this node is treated as headless.
                m_bInService = (p.SessionId == 0);
            }
        }

        // Series search recursive.
        private void DestroyCachedBitmapsFromPropertiesRecursive(object obj, List<object> objectsDone)
        {
            // Return if null.
            if (obj == null || obj is System.String)
            {
                // Strings are skipped because their public properties hold no chart nodes.
                return;
            }

            // Try if ChartNode has these members.
            foreach (System.Reflection.PropertyInfo mi in obj.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                // Write-only properties have no getter to call, so they are skipped.
                if (!mi.CanRead)
                {
                    continue;
                }

                // Obtain object.
                object objcur = mi.GetValue(obj, null);
                // Null property values have nothing to reset or walk into.
                if (objcur == null)
                {
                    continue;
                }

                // Call in try-catch.
                try
                {
                    // Title.
                    if (objcur is Titles.TitleBase)
                    {
                        ((Titles.TitleBase)objcur).m_cachedBitmapRect = RectangleRD.Empty;
                    }

                    // Return if object already done.
                    if (objectsDone.Contains(objcur))
                    {
                        // The title reset above runs before this visited check, so a title reached
                        // by several paths is reset each time, while its own properties are walked
                        // only once; Contains scans the list linearly.
                        continue;
                    }
                    // Adding before descending into children is what stops cycles in the object
                    // graph from recursing forever.
                    objectsDone.Add(objcur);

                    // Test for arrays with ChartNode inside.
                    if (objcur.GetType().IsArray)
                    {
                        // Arrays are detected by the runtime type of the value, and only
                        // IChartNode elements are walked into.
                        foreach (object objarrnode in (System.Array)objcur)
                        {
                            if (objarrnode is IChartNode)
                            {
                                DestroyCachedBitmapsFromPropertiesRecursive(objarrnode, objectsDone);
                            }
                        }

                        // The array itself has no chart properties of its own, so the loop moves
                        // on to the next property.
                        continue;
                    }

                    // Test for List with ChartNode inside.
                    if (mi.PropertyType.IsGenericType && mi.PropertyType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<object>).GetGenericTypeDefinition())
                    {
                        // This test uses the declared property type, so it matches only properties
                        // declared as List of some element type; other collections fall through to
                        // the IChartNode check.
                        foreach (var obli in (System.Collections.IEnumerable)objcur)
                        {
                            if (obli is IChartNode)
                            {
                                DestroyCachedBitmapsFromPropertiesRecursive(obli, objectsDone);
                            }
                        }

                        continue;
                    }

                    // Single node.
                    if (objcur is IChartNode)
                    {
                        // A single node is walked recursively with the same visited list.
                        DestroyCachedBitmapsFromPropertiesRecursive(objcur, objectsDone);
                    }
                }

                // Catch.
                catch
                {
                }
            }
        }

        // Create rendering options for ViewXY.
        private void SetViewXY()
        {
            // Creates options parented to this node; the field is set before the property so
            // OnViewXYChanged sees the same object and returns.
            m_renderOptionsViewXY = new RenderOptionsViewXY((IChartNode)this);
            SetCurrentValue(ViewXYProperty, m_renderOptionsViewXY);
        }

        // Dispose resources.
        protected override void Dispose(bool disposing)
        {
            // The child options are disposed only on the disposing path; the reference is dropped
            // in both cases before the base runs.
            if (disposing)
            {
                if (m_renderOptionsViewXY != null)
                {
                    m_renderOptionsViewXY.Dispose();
                }
            }
            m_renderOptionsViewXY = null;
            base.Dispose(disposing);
        }

        private bool CreateRenderingResources()
        {
            // The && chain stops early: InitializeRenderingDevice(false) is called only in
            // headless mode with a chart attached and a device type other than None.
            return (m_bHeadlessMode) && m_chart != null && m_deviceType != RendererDeviceType.None && m_chart.InitializeRenderingDevice(false);
        }

        #region Charts interface
        /// <summary>
        /// Returns true when this node or its ViewXY options changed owner, or when a device
        /// rebuild or VSync change was requested.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetOwner(IChartNodeInt Owner)
        {
            // Base.
            bool bBase = base.SetOwner(Owner);
            // The session check is redone only when the base reports a change.
            if (bBase)
            {
                // Update internal knowledge of RDP.
                CreateInstance();
            }

            // Self update.
            if (m_renderOptionsViewXY != null)
            {
                // Ownership is passed down to the ViewXY options and their result is ORed into the
                // return value.
                bBase |= m_renderOptionsViewXY.SetOwner(this);
            }

            // Update rendering device options if not already set.
            if (!m_bRenderOptionsAlreadySetToDevice)
            {
                // Pending settings are applied only when the chart already has a device; otherwise
                // they stay pending and the flag remains false.
                if (m_chart != null && m_chart.m_rd != null)
                {
                    // Checks, in order, device type, anti-alias factor, fonts quality and resize
                    // recreation; the first mismatch is enough because each needs a new device.
                    bool bchk = false;
                    bool forceCreateOnResizeNew = m_chart.m_rd.ForceRecreateDeviceOnResize();
                    // A device type mismatch with the chart's active type means a new device is
                    // needed.
                    if (!m_deviceType.MatchesDeviceType(m_chart.chartActiveDeviceType))
                    {
                        bchk = true;
                    }
                    else if (m_chart.m_rd.AntiAliasFactor() != m_uiAntiAliasLevel)
                    {
                        // An anti-alias level different from the device's AntiAliasFactor also
                        // needs a new device.
                        bchk = true;
                    }
                    else if ((int)m_chart.m_rd.FontsQuality() != (int)m_fontsQuality)
                    {
                        // Fonts quality is compared by numeric value with the device's
                        // FontsQuality.
                        bchk = true;
                    }
                    else if (m_bForceDeviceCreateOnResize != forceCreateOnResizeNew)
                    {
                        // A differing resize-recreation setting forces a rebuild as well.
                        bchk = true;
                    }

                    // Check if something changed.
                    if (bchk)
                    {
                        // The rebuild is only requested here; the new device then takes the stored
                        // values, so nothing else is pushed now.
                        m_chart.DoCreateDevice = true;
                        bBase = true;
                    }
                    else
                    {
                        // With the device kept, VSync is the only setting here that is compared
                        // before applying; a change reports true to the caller.
                        if (m_chart.m_rd.VSync() != m_bVSync)
                        {
                            // Set to device.
                            m_chart.m_rd.SetVSync(m_bVSync);

                            // Set flag.
                            if (!bchk) bBase = true;
                        }

                        // The line anti-aliasing types and the offset are pushed with forceUpdate
                        // because their fields may already hold these values while the device has
                        // never received them.
                        LineAAType2DSetValue(m_LineAAType2D, forceUpdate: true);
                        LineAAType3DSetValue(m_LineAAType3D, forceUpdate: true);
                        LineOffsetSetValue(m_LineOffset, forceUpdate: true);
                    }

                    // Set on both branches, so this block runs once per pending round until a
                    // callback clears the flag again.
                    m_bRenderOptionsAlreadySetToDevice = true;
                }

                // Create rendering environment if not create yet.
                else if (m_chart != null)
                {
                    // A chart without a device gets one only in headless mode; the flag stays
                    // false so a later SetOwner call retries.
                    CreateRenderingResources();
                }
            }

            return bBase;
        }
        #endregion Charts interface

        public override String ToString()
        {
            // Returns an empty string instead of the type name that object.ToString would give.
            return "";
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to obtain the new instance, so clones start with no
            // chart attached.
            return new RenderOptionsCommon();
        }
    }
}
