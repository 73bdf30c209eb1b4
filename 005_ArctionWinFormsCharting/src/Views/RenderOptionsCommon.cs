/*
 * Holds the chart's rendering settings and pushes them to the owner's renderer when one exists,
 * plus a graph-area border node and the abstract base of 2D views. Each RenderOptionsCommon setter
 * stores its value first. If the owner or its renderer is missing, the setter clears
 * m_bRenderOptionsAlreadySetToDevice. YLogistic later compares the stored values with the renderer
 * and either flags the device for disposal or reapplies VSync, line anti-aliasing and line offset.
 * ThinBorder keeps a UI color and a renderer color in step. View2D owns the graph background fill
 * and the mouse-zoom draw data, and converts margins into pixel or DIP rectangles.
 */
using System;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Colliders;
using Arction.WinForms.Charting.Cursors;
using Arction.WinForms.Charting.GUI;
using Arction.WinForms.Charting.LegendBoxes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.Views.ViewXY;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Timers;
using System.Windows.Forms;
using Arction.DirectX;
using Arction.RenderingEngine11;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Toolstrips;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views;

namespace Arction.WinForms.Charting.Views
{
	#region class RenderOptionsCommon
	/// <summary>
	/// View rendering options.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("View rendering options.")]
	public class RenderOptionsCommon : ChartNode
	{
        /// <summary>
        /// Compile-time defaults. m_bD2DEnabled below is initialized from the D2D constant, so
        /// changing it changes every new instance that gets no RenderingSettings.
        /// </summary>
        internal const FontsRenderingQuality m_DefaultFontsRenderQuality = FontsRenderingQuality.Mid;
        internal const bool m_DefaultD2DEnabled = true;

		#region property LineAntiAliasingType3D
		/// <summary>
		/// Backing field of LineAAType3D, defaulting to QLAA while the 2D type defaults to ALAA. On
		/// a DirectX 11 renderer both types write the same QLAA switch, and only the type matching
		/// the current view kind reaches it.
		/// </summary>
		internal LineAntiAliasingType m_LineAAType3D = LineAntiAliasingType.QLAA;
		#endregion property LineAntiAliasingType3D


		#region property InvokeRenderingInUIThread
		/// <summary>
		/// Backing field of InvokeRenderingInUIThread. The setter only stores it and makes no
		/// renderer or repaint call.
		/// </summary>
		internal bool m_bThreadSafeUpdates = false;
		#endregion property InvokeRenderingInUIThread
		#region property RemoteDesktopVendorId
		/// <summary>
		/// Backing field of RemoteDesktopVendorId. Its setter stores the value and requests a full
		/// chart update, without touching the renderer.
		/// </summary>
		internal int m_iRemoteDesktopVendorId = 0;
		#endregion property RemoteDesktopVendorId
		#region property ViewXY
		/// <summary>
		/// ViewXY rendering options. The constructor creates an instance through ChartCtorIntern,
		/// and the ViewXY setter replaces null with a fresh instance, so the field is null only
		/// after Dispose.
		/// </summary>
		internal Arction.WinForms.Charting.Views.ViewXY.RenderOptionsViewXY m_renderOptionsViewXY = null;
		#endregion property ViewXY
		#region property DeviceType
		/// <summary>
		/// Requested device type. YLogistic flags a device reset when this is not compatible with
		/// the device type the owner currently uses.
		/// </summary>
		internal RendererDeviceType m_deviceType = RendererDeviceType.Auto;
		#endregion property DeviceType
        #region property ForceDeviceCreateOnResize
        /// <summary>
        /// When this differs from the renderer's ForceRecreateDeviceOnResize answer, both the
        /// setter and YLogistic set the owner's m_bDisposeDevice.
        /// </summary>
        internal bool m_bForceDeviceCreateOnResize = false;
        #endregion property ForceDeviceCreateOnResize
        #region property HeadlessMode
        /// <summary>
        /// Explicit headless flag. The HeadlessMode getter also reports true whenever m_bInService
        /// is set.
        /// </summary>
        private bool m_bHeadlessMode = false;
		/// <summary>
		/// Set by OnProcessStartup when the process runs in session 0, which is the Windows session
		/// that services run in. In that case HeadlessMode reads true without being set.
		/// </summary>
		private bool m_bInService = false;
		#endregion property HeadlessMode
		#region FrameRateLimit
		[NonSerialized]
		int m_iFrameRateLimitTotalMx = 0;
		internal int FrameRateLimitTotalMx { get { return m_iFrameRateLimitTotalMx; } }
		#endregion FrameRateLimit
		#region property FrameRateLimitUI
		/// <summary>
		/// Update style. FrameRateMxUpdate produces a nonzero frame interval only when this is
		/// LimitedFrameRate.
		/// </summary>
		ChartUpdateTypes m_eChartUpdateStyle = ChartUpdateTypes.Sync;
		[NonSerialized]
		const double m_dDefaultFrameRateLimitUI = 40.0;
		[NonSerialized]
		internal const ChartUpdateTypes m_eDefaultChartUpdateStyle = ChartUpdateTypes.Sync;
		#endregion property FrameRateLimitUI

		/// <summary>
		/// False means the stored settings have not been applied to a renderer yet. Setters clear
		/// it when the owner or renderer is missing. YLogistic applies the values and sets it once
		/// a renderer exists.
		/// </summary>
		internal bool m_bRenderOptionsAlreadySetToDevice = false;
		/// <summary>
		/// Requested VSync. YLogistic compares it with the renderer's VSync() and calls SetVSync
		/// when they differ.
		/// </summary>
		internal bool m_bVSync;

		/// <summary>
		/// Stores the level exactly as given. Unlike the AntiAliasLevel setter, it does not raise 0
		/// to 1 and does not touch the device.
		/// </summary>
		internal void AntiAliasLevelNoChecking(uint value) { m_uiAntiAliasLevel = value;
		}
        /// <summary>
        /// Raises 0 to 1 and stores the level. Only when the level changed and the owner is ready
        /// with a renderer does it rebuild the direct rendering engine with the new factor.
        /// Example: 0 is stored as 1; assigning 4 while 4 is stored stores it again and skips the
        /// device work.
        /// </summary>
        void AntiAliasLevelImpl(uint value)
        {
            uint old = m_uiAntiAliasLevel;
            if (value <= 0)
                value = 1;

            // Without an owner, a ViewXY or a renderer, the value is only stored. The cleared flag
            // makes the next YLogistic compare AntiAliasFactor() with it and request a device
            // reset on a mismatch.
            if (this.m_chartNodeOwner == null || this.m_chartNodeOwner.m_viewXY == null || this.m_chartNodeOwner.m_rd == null)
            {
                m_uiAntiAliasLevel = value;
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }
            m_uiAntiAliasLevel = value;

            //Apply
            if (old != m_uiAntiAliasLevel && this.m_chartNodeOwner.IsReady(false) && this.m_chartNodeOwner.m_rd != null)
            {
                // The order is lock the engine, dispose the direct rendering engine, set the
                // factor, then repaint. The level is passed by ref, so m_uiAntiAliasLevel keeps
                // whatever value SetAntiAliasFactor leaves in it.
                this.m_chartNodeOwner.LockRenderingEngine(false);
                this.m_chartNodeOwner.DisposeRenderingEngine(RenderingEngineType.DirectRenderingEngine);
                // Change anti-aliasing quality.
                this.m_chartNodeOwner.m_rd.SetAntiAliasFactor(ref m_uiAntiAliasLevel);
                this.m_chartNodeOwner.RepaintChart();
            }
        }
        /// <summary>
        /// Acts only when the value changes or bForce is set; YLogistic passes true to reapply it.
        /// The renderer's QLAA switch is written only when the current view is a View2D and the
        /// renderer reports DirectX 11. Otherwise the value is only stored.
        /// </summary>
        void LineAAType2DImpl(LineAntiAliasingType value, bool bForce = false)
        {
			if (!(m_LineAAType2D == value) || bForce == true)
			{
				m_LineAAType2D = value;

				// With no owner or renderer the value is kept, and YLogistic reapplies it once a
				// renderer exists.
				if (this.m_chartNodeOwner == null || this.m_chartNodeOwner.m_rd == null)
				{
					m_bRenderOptionsAlreadySetToDevice = false;
					return;
				}
				//need to change QLAA for both 2D and 3D viewport options
				if (this.m_chartNodeOwner.m_currentView is View2D && this.m_chartNodeOwner.m_rd != null && this.m_chartNodeOwner.m_rd.GetDirectX() == 11)
				{
					((Arction.RenderingEngine11.RenderingEngine11)this.m_chartNodeOwner.m_rd).QLAA = (m_LineAAType2D == LineAntiAliasingType.QLAA);
					this.m_chartNodeOwner.RepaintChart();
				}
			}
		}
		/// <summary>
		/// Mirror of LineAAType2DImpl for every current view that is not a View2D. Both methods
		/// write the same QLAA switch, so only the type for the current view kind takes effect.
		/// </summary>
		void LineAAType3DImpl(LineAntiAliasingType value, bool bForce = false)
		{
			if (!(m_LineAAType3D == value) || bForce == true)
			{
				m_LineAAType3D = value;

				if (this.m_chartNodeOwner == null || this.m_chartNodeOwner.m_rd == null)
				{
					m_bRenderOptionsAlreadySetToDevice = false;
					return;
				}
				//need to change QLAA for both 2D and 3D viewport options
				if (!(this.m_chartNodeOwner.m_currentView is View2D) && this.m_chartNodeOwner.m_rd != null && this.m_chartNodeOwner.m_rd.GetDirectX() == 11)
				{
					((Arction.RenderingEngine11.RenderingEngine11)this.m_chartNodeOwner.m_rd).QLAA = (m_LineAAType3D == LineAntiAliasingType.QLAA);
					this.m_chartNodeOwner.RepaintChart();
				}
			}
        }
        /// <summary>
        /// Stores the offset without comparing it or passing it to the renderer.
        /// </summary>
        internal void LineOffsetNoChecking(PointDouble value) { m_LineOffset = value;
        }
        /// <summary>
        /// Passes the offset, converted with ToArction32, only to a RenderingEngine11 renderer;
        /// with other renderers only the stored value changes. The default (0.5, 0.5) shifts lines
        /// by half a pixel on each axis.
        /// </summary>
        void LineOffsetImpl(PointDouble value, bool bForce = false)
        {
			if (m_LineOffset != value || bForce == true)
			{
				m_LineOffset = value;

				if (this.m_chartNodeOwner == null || this.m_chartNodeOwner.m_rd == null)
				{
					m_bRenderOptionsAlreadySetToDevice = false;
					return;
				}
				if (this.m_chartNodeOwner.m_rd is Arction.RenderingEngine11.RenderingEngine11)
				{
					(this.m_chartNodeOwner.m_rd as Arction.RenderingEngine11.RenderingEngine11).LineOffset = m_LineOffset.ToArction32();
					this.m_chartNodeOwner.RepaintChart();
				}
			}
        }
        /// <summary>
        /// The new value is stored even without a device. With a device, a change first releases
        /// the chart's rendering resources, then calls SetVSync, then repaints.
        /// </summary>
        void WaitForVSyncImpl(bool b)
        {
            bool old = m_bVSync;
            m_bVSync = b;
            if(this.m_chartNodeOwner == null || this.m_chartNodeOwner.m_viewXY == null || this.m_chartNodeOwner.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            if(old != m_bVSync)
            {
                this.m_chartNodeOwner.ReleaseRenderingResources();
                this.m_chartNodeOwner.m_rd.SetVSync(m_bVSync);
                this.m_chartNodeOwner.RepaintChart();
            }
        }
        /// <summary>
        /// On a change with a live renderer, the steps run in order: HighqualityFontConflictCheck,
        /// SetFontsQuality, a property walk that clears the cached bounding box of every reached
        /// title, and then FullRepaint. The walk's buffer only records visited values and is
        /// cleared right after.
        /// </summary>
        void FontsQualityImpl(FontsRenderingQuality value)
        {
            FontsRenderingQuality old = m_fontsQuality;
            m_fontsQuality = value;


            if(this.m_chartNodeOwner == null || this.m_chartNodeOwner.m_viewXY == null || this.m_chartNodeOwner.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            if (old != m_fontsQuality)
            {
                this.m_chartNodeOwner.HighqualityFontConflictCheck();

                this.m_chartNodeOwner.m_rd.SetFontsQuality(m_fontsQuality);
                var buffer = new List<object>(100000);
                DeepCollectResources(this.m_chartNodeOwner, buffer);
                buffer.Clear();
                this.m_chartNodeOwner.FullRepaint();
            }
        }
        /// <summary>
        /// A non-null value is attached to this node through YLogistic. Null is replaced by a new
        /// default RenderOptionsViewXY, so the property does not return null while the object is
        /// alive.
        /// </summary>
        void ViewXYImpl(Arction.WinForms.Charting.Views.ViewXY.RenderOptionsViewXY value)
        {
			m_renderOptionsViewXY = value;
			if (m_renderOptionsViewXY != null)
				m_renderOptionsViewXY.YLogistic(this);
			else
				ChartCtorIntern();
        }
        /// <summary>
        /// Unlike the other setters, this compares the value with the renderer's own
        /// ForceRecreateDeviceOnResize as well as with the old value. A renderer that disagrees
        /// therefore has its device flagged for disposal even when the stored value did not change.
        /// </summary>
        void ForceDeviceCreateOnResizeImpl(bool value)
        {
            bool old = m_bForceDeviceCreateOnResize;
            m_bForceDeviceCreateOnResize = value;

            if (this.m_chartNodeOwner == null || this.m_chartNodeOwner.m_viewXY == null || this.m_chartNodeOwner.m_rd == null)
            {
                m_bRenderOptionsAlreadySetToDevice = false;
                return;
            }

            bool bChange = false;
            if (m_bForceDeviceCreateOnResize != this.m_chartNodeOwner.m_rd.ForceRecreateDeviceOnResize() || old != m_bForceDeviceCreateOnResize)
            {
                this.m_chartNodeOwner.m_bDisposeDevice = true;
                bChange = true;
            }
            if (bChange)
            {
                this.m_chartNodeOwner.RepaintChart();
            }
            // Marked as applied after the check, whether or not a disposal was requested.
            m_bRenderOptionsAlreadySetToDevice = true;  
        }        
		#region property D2DEnabled
		/// <summary>
		/// Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.
		/// </summary>
		[Description("Determines if the D2D system is used or not. Text rendering does not work on DX11 without D2D. This is intended only as Debug measure at this time, and the property will be removed later.")]
		[DefaultValue(false)]
		public bool D2DEnabled { get { return m_bD2DEnabled; } }
		#endregion property D2DEnabled

        /// <summary>
        /// Both public constructors end in the internal constructor with null settings, so every
        /// field keeps its declared default.
        /// </summary>
        public RenderOptionsCommon() : this(null)
		{
		}
		/// <summary>
		/// Passes a null RenderingSettings, so none of the defaults are overridden.
		/// </summary>
		public RenderOptionsCommon(IChartNode chart) : this (chart, (RenderingSettings)null)
		{			
		}

		/// <summary>
		/// Anti-alias factor, default 4. YLogistic compares it with the renderer's
		/// AntiAliasFactor() and requests a device reset on a mismatch.
		/// </summary>
		internal uint m_uiAntiAliasLevel = 4;
		internal LineAntiAliasingType m_LineAAType2D = LineAntiAliasingType.ALAA;
		internal FontsRenderingQuality m_fontsQuality = FontsRenderingQuality.Mid;
		/// <summary>
		/// Default half-pixel line offset. It is passed to the renderer only for RenderingEngine11.
		/// </summary>
		internal PointDouble m_LineOffset = new PointDouble(0.5, 0.5);
		internal bool m_bUpdateOnResize = true;
		/// <summary>
		/// Milliseconds to wait after resizing ends, used when UpdateOnResize is false.
		/// </summary>
		internal int m_iUpdateOnResizeTimeInterval = 1000;
		internal bool m_bD2DEnabled = m_DefaultD2DEnabled;
		internal GPUPreference m_gpuPreference = GPUPreference.PreferHighPerformanceGraphics;
		double m_dFrameRateLimitUI = m_dDefaultFrameRateLimitUI;
		/// <summary>
		/// Runs the service-session check and creates the ViewXY options before any settings are
		/// applied. Non-null settings override anti-alias level, VSync, D2D, device type and
		/// headless mode. Line anti-aliasing, fonts and line offset always keep their defaults
		/// here.
		/// </summary>
		internal RenderOptionsCommon(IChartNode chart, RenderingSettings renderingSettings) : base(chart)
		{
			OnProcessStartup();
			ChartCtorIntern();
			if (renderingSettings != null)
			{
				m_uiAntiAliasLevel = renderingSettings.AntiAliasLevel;
				m_bVSync = renderingSettings.WaitforVSync;
				m_bD2DEnabled = renderingSettings.D2DEnabled;
				m_deviceType = renderingSettings.DeviceType;
                m_bHeadlessMode = renderingSettings.HeadlessMode;
			}
		}

		/// <summary>
		/// Reads the session id of the current process; session 0 marks a service process. The
		/// Process object is disposed by the using block.
		/// </summary>
		private void OnProcessStartup()
		{           
			using (var processInfo = Process.GetCurrentProcess())
			{
				m_bInService = processInfo.SessionId == 0;
			}
		}
		/// <summary>
        /// Collects chart node references recursively.
        /// </summary>
        private void DeepCollectResources(object obj, List<object> buffer)
        {
            // Depth-first walk over the readable public instance properties of obj. Every
            // TitleBase value reached gets m_rectangleRDAreaBBox reset to RectangleRD.Empty. The
            // buffer records each visited value so shared or cyclic references are walked once.
            // Recursion continues only into IChartNode values, into IChartNode elements of arrays
            // and into IChartNode elements of List<T> properties. Exceptions inside the
            // per-property block are swallowed, and the loop moves on to the next property. The
            // GetValue call sits outside that block.
            if (obj == null || obj is string)
                return;
            var type = obj.GetType();
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!prop.CanRead)
                    continue;
                var item = prop.GetValue(obj, null);
                if (item == null)
                    continue;
                try
                {
                    if (item is TitleBase)
                        ((TitleBase)item).m_rectangleRDAreaBBox = RectangleRD.Empty;
                   
                    // List.Contains uses Equals and scans the whole buffer, so each check costs
                    // time linear in the number of values visited so far.
                    if (buffer.Contains(item))
                        continue;
                    buffer.Add(item);
                    if (item.GetType().IsArray)
                    {
                        var arrayValue = item as Array;
                        foreach (var arrayItem in arrayValue)
                        {
                            if(arrayItem is IChartNode)
                                DeepCollectResources(arrayItem, buffer);
                        }
                    }
                    else if (prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var listValue = item as IEnumerable;
                        foreach (var listItem in listValue)
                        {
                            if (listItem is IChartNode)
                                DeepCollectResources(listItem, buffer);
                        }
                    }
                    else if (item is IChartNode)
                        DeepCollectResources(item, buffer);
                }
                catch { }
            }
        }
        /// <summary>
        /// Replaces the ViewXY options with a new instance owned by this node. It is called from
        /// the constructor and when the ViewXY setter receives null.
        /// </summary>
        void ChartCtorIntern()
        {
			this.m_renderOptionsViewXY = new Arction.WinForms.Charting.Views.ViewXY.RenderOptionsViewXY(this);
		}
		/// <summary>
		/// Disposes the owned ViewXY options only when disposing is true, but drops the reference
		/// in both cases before the base class cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_renderOptionsViewXY != null)
					m_renderOptionsViewXY.Dispose();
			}

			//Clean references
			m_renderOptionsViewXY = null;

			//Clean up base class
			base.Dispose(disposing);
		}

		/// <summary>
		/// Asks the owner to initialize its rendering device only when the mode is headless, an
		/// owner exists and the device type is not None. Returns whether that succeeded; the
		/// callers in this class ignore the result.
		/// </summary>
		private bool ForceRenderingDevice()
		{
			if (m_bHeadlessMode && this.m_chartNodeOwner != null && m_deviceType != RendererDeviceType.None 
				&& this.m_chartNodeOwner.InitializeRenderingDevice(false)) 
			{
				return true;
			}
			return false;
		}

		#region [Methods] YLogistic: Methods for iternal use.
		/// <summary>
		/// Runs when ownership is assigned. Returns true when this node or its ViewXY options
		/// report a change, or when a device reset or VSync change was made. While settings are
		/// pending and a renderer exists, the checks run in this order: device type compatibility,
		/// anti-alias factor, font quality, recreate-on-resize. The first mismatch flags the device
		/// for disposal and skips the rest. With no mismatch, VSync is synced, and the line
		/// anti-aliasing types and the offset are forced onto the renderer.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool YLogistic(IChartNodeInt OwnerChart)
		{
			// When the base reports a change, the service-session check runs again.
			bool bDirty = base.YLogistic(OwnerChart);
			if (bDirty)
			{
				OnProcessStartup();
			}
			if (m_renderOptionsViewXY != null)
				bDirty |= m_renderOptionsViewXY.YLogistic(this);

            if (!m_bRenderOptionsAlreadySetToDevice)
            {
				if (this.m_chartNodeOwner != null && this.m_chartNodeOwner.m_rd != null)
				{
					bool deviceReset = false;

					bool bRecreateDeviceOnResize = this.m_chartNodeOwner.m_rd.ForceRecreateDeviceOnResize();
					if (!m_deviceType.IsCompatibleWith(this.m_chartNodeOwner.m_deviceType))
						deviceReset = true;
					else if (this.m_chartNodeOwner.m_rd.AntiAliasFactor() != m_uiAntiAliasLevel)
						deviceReset = true;
					else if (this.m_chartNodeOwner.m_rd.FontsQuality() != m_fontsQuality)
						deviceReset = true;
					else if (m_bForceDeviceCreateOnResize != bRecreateDeviceOnResize)
						deviceReset = true;

					if (deviceReset)
					{
						this.m_chartNodeOwner.m_bDisposeDevice = true;
						bDirty = true;
					}
					else
					{
						if (this.m_chartNodeOwner.m_rd.VSync() != m_bVSync)
						{
							this.m_chartNodeOwner.m_rd.SetVSync(m_bVSync);
							if (!deviceReset)
								bDirty = true;
						}

						LineAAType2DImpl(m_LineAAType2D, true);
						LineAAType3DImpl(m_LineAAType3D, true);
						LineOffsetImpl(m_LineOffset, true);
					}					
                    // Set after either branch, so a requested device reset counts as applying the
                    // settings.
                    m_bRenderOptionsAlreadySetToDevice = true;
				}
				else if (this.m_chartNodeOwner != null)
				{
					// An owner without a renderer is asked for a device in headless mode. The flag
					// stays false, so the settings are applied on a later call.
					ForceRenderingDevice();
				}
			}
			return bDirty;
		}
		#endregion YLogistic: Methods for iternal use.

		#region property FrameRateLimitUI
		/// <summary>
		/// NaN is rejected with ArgumentException, because value != value holds only for NaN. An
		/// equal value returns early; any other value is stored and the frame interval recomputed.
		/// Negative values give no limit. Positive infinity gives a 1 ms interval, because 1000
		/// divided by infinity is 0, which is then raised to 1.
		/// </summary>
		private double FrameRateLimitUI
		{
			get { return m_dFrameRateLimitUI; }
			set
			{
				if (value != value)
				{
					throw new ArgumentException("FrameRateLimitUI == NaN.");
				}
				if (m_dFrameRateLimitUI == value)
				{
					return;
				}
				m_dFrameRateLimitUI = value;
				FrameRateMxUpdate();
			}
		}
		#endregion property FrameRateLimitUI
		/// <summary>
		/// Converts frames per second to whole milliseconds per frame by truncation. Example: 40
		/// gives 1000/40 = 25; 60 gives 16.67, truncated to 16; 2000 gives 0.5, truncated to 0 and
		/// raised to 1, so a positive limit never reads as unlimited. Zero, a negative limit, or
		/// any style other than LimitedFrameRate gives 0.
		/// </summary>
		void FrameRateMxUpdate()
		{
			if (m_dFrameRateLimitUI > 0 && m_eChartUpdateStyle == ChartUpdateTypes.LimitedFrameRate)
			{
				m_iFrameRateLimitTotalMx = (int)(1000.0 / m_dFrameRateLimitUI);
				if (m_iFrameRateLimitTotalMx == 0)
				{
					m_iFrameRateLimitTotalMx = 1;
				}
			}
			else
			{
				m_iFrameRateLimitTotalMx = 0;
			}
		}
		#region override ToString
		/// <summary>
		/// Get string presentation.
		/// </summary>
		/// <returns>String presentation.</returns>
		public override string ToString()
		{
			// Returns an empty string, so the object shows no text of its own where it is
			// converted to a string.
			return "";
		}
		#endregion override ToString

		#region exposed properties

		#region property AntiAliasLevel
		/// <summary>
		/// Gets or Sets anti-aliasing factor.
		/// 0 or 1 = No anti-aliasing
		/// </summary>
		[Description("Anti-aliasing factor. 0 and 1 = No anti-aliasing.")]
		[DefaultValue(4)]
		public uint AntiAliasLevel
		{
			get
			{
				return m_uiAntiAliasLevel;
			}
			set
			{
                // Goes through AntiAliasLevelImpl so that 0 is raised to 1 and a change rebuilds
                // the direct rendering engine.
                AntiAliasLevelImpl(value);
            }
        }
        #endregion property AntiAliasLevel

        #region property LineAntiAliasingType
        /// <summary>
        /// Gets or sets anti-aliasing type.
        /// </summary>
        [Description("Anti-aliasing type.")]
		[DefaultValue(LineAntiAliasingType.ALAA)]
		public LineAntiAliasingType LineAAType2D
		{
			get
			{
				return m_LineAAType2D;
			}
			set
			{
				// Delegates without bForce, so assigning the current value does nothing.
				LineAAType2DImpl(value);
			}
		}

		/// <summary>
		/// Gets or sets anti-aliasing type.
		/// </summary>
		[Description("Anti-aliasing type.")]
		[DefaultValue(LineAntiAliasingType.QLAA)]
		public LineAntiAliasingType LineAAType3D
		{
			get
			{
				return m_LineAAType3D;
			}
			set
			{
				LineAAType3DImpl(value);
			}
		}
		#endregion property LineAntiAliasingType

		#region property LineDrawOffset
		/// <summary>
		///	Gets or sets line offset.
		/// Useful for fixing Anti-Aliased lines, when they are slightly out of position (some qunikly rendering devices may source world position as north-west corner, using this offset locates world space to center of the pixel.
		/// </summary>
		[Description("Line offset.")]
		public PointDouble LineOffset
		{
			get
			{
				return m_LineOffset;
			}
			set
			{
				// Compared with != first, so assigning an equal offset does not repaint.
				LineOffsetImpl(value);
			}
		}
		#endregion property LineDrawOffset

		#region property FontsQuality
		/// <summary>
		/// Gets or Sets RenderingQuality.
		/// </summary>
		[Description("Fonts rendering quality.")]
		[DefaultValue(FontsRenderingQuality.Mid)]
		public FontsRenderingQuality FontsQuality
		{
			get
			{
				return m_fontsQuality;
			}
			set
			{
				// A change with a live renderer triggers the resource walk and a full repaint.
				FontsQualityImpl(value);
			}
		}
		#endregion property FontsRenderQuality

		#region property VSync
		/// <summary>
		/// Gets or Sets if V-Sync (Vertical Sync) is used or not.
		/// </summary>
		[Description("Wait for next refresh, V-Sync.")]
		[DefaultValue(false)]
		public bool WaitForVSync
		{
			get
			{
				return m_bVSync;
			}
			set
			{
				// The value is stored even when unchanged; the device work runs only on a change.
				WaitForVSyncImpl(value);
			}
		}
		#endregion property VSync

		#region property InvokeRenderingInUIThread
		/// <summary>
		/// Gets or sets if rendering is done in UI thread (true) or by program thread.
		/// </summary>
		[Category("Chart")]
		[Description("Thread-safe rendering through parent control Invoke call.")]
		[DefaultValue(false)]
		public bool InvokeRenderingInUIThread
		{
			get
			{
				return m_bThreadSafeUpdates;
			}
			set
			{
				// Plain store; no renderer call or repaint follows.
				m_bThreadSafeUpdates = value;
			}
		}
		#endregion property InvokeRenderingInUIThread

		#region property UpdateOnResize
		/// <summary>
		/// Gets or Sets if update is done continuously always when resizing. This may consume CPU power when resizing and/or cause flickering. 
		/// Set to false to update chart after given UpdateOnResizeTimeInterval when resizing has ended.
		/// </summary>
		[Description("Update chart always when resizing control.")]
		[DefaultValue(true)]
		public bool UpdateOnResize
		{
			get
			{
				return m_bUpdateOnResize;
			}
			set
			{
				// Plain store, read elsewhere when the control resizes.
				m_bUpdateOnResize = value;
			}
		}
		#endregion property UpdateOnResize

		#region property UpdateOnResizeTimeInterval
		/// <summary>
		/// Gets or Sets time interval for update after resizing when UpdateAlwaysOnResize == false.
		/// </summary>
		[Description("Update chart after this interval (ms) after resizing ends, if UpdateAlwaysOnResize is false.")]
		[DefaultValue(1000)]
		public int UpdateOnResizeTimeInterval
		{
			get
			{
				return m_iUpdateOnResizeTimeInterval;
			}
			set
			{
				m_iUpdateOnResizeTimeInterval = value;
			}
		}
		#endregion property UpdateOnResizeTimeInterval

		#region Property: RemoteDesktopVendorId
		/// <summary>
		/// Gets or Sets graphics card ID for RemoteDesktop
		/// </summary>
		[Description("RemoteDeskTop graphics card ID.")]
		[DefaultValue(0)]
		public int RemoteDesktopVendorId
		{
			get
			{
				return m_iRemoteDesktopVendorId;
			}
			set
			{
				m_iRemoteDesktopVendorId = value;
				// Stores the value and requests a full update; the renderer is not touched here.
				YChartMustBeFullyUpdatedLogistic(this, this, 0u, "");
			}
		}
		#endregion Property: RemoteDesktopVendorId

		#region property ViewXY
		/// <summary>
		/// Gets or sets rendering options for ViewXY.
		/// </summary>
		[Description("Rendering options for ViewXY.")]
		public Arction.WinForms.Charting.Views.ViewXY.RenderOptionsViewXY ViewXY
		{
			get
			{
				return m_renderOptionsViewXY;
			}
			set
			{
                // Attaches or recreates the options first, then requests a full chart update.
                ViewXYImpl(value);
				YChartMustBeFullyUpdatedLogistic(this, this, 0u, "");
            }
        }
        #endregion property ViewXY

        #region property HeadlessMode

        [Description("Defines if the LightningChart expects to have a graphical interface or not. ")]
        [DefaultValue(false)]
        public bool HeadlessMode
        {
            // True when set explicitly or when running in session 0, so setting false cannot turn
            // it off for a service process.
            get { return m_bHeadlessMode || m_bInService; }
            set
            {
				// The owner gets the new mode before ForceRenderingDevice runs, which acts only
				// while the mode is headless.
				this.m_bHeadlessMode = value;
				if (this.m_chartNodeOwner != null)
					this.m_chartNodeOwner.SetHeadlessMode(value);
				ForceRenderingDevice();
				YChartMustBeFullyUpdatedLogistic(this, this, 0u, "");
			}
		}
		#endregion

		#region property DeviceType
		/// <summary>
		/// Gets or sets device type
		/// </summary>
		[Description("Requested rendering device type.")]
		[DefaultValue(RendererDeviceType.Auto)]
		public RendererDeviceType DeviceType
		{
			get
			{
				return m_deviceType;
			}
			set
			{
				// A change sets the owner's m_bDisposeDevice and calls FullRepaint. Without an
				// owner the value is only stored, and YLogistic checks compatibility later.
				if (m_deviceType != value)
				{
					m_deviceType = value;
					if (this.m_chartNodeOwner != null)
					{
						this.m_chartNodeOwner.m_bDisposeDevice = true;
						this.m_chartNodeOwner.FullRepaint();
					}
				}
			}
		}
		#endregion

		#region property ForceDeviceCreateOnResize
		/// <summary>
		/// Gets or sets ForceDeviceCreateOnResize setting.
		/// </summary>
		[Description("Force device create on control resize. Some virtual machine environment require this to be set to true.")]
		[DefaultValue(false)]
		public bool ForceDeviceCreateOnResize
		{
			get
			{
				return m_bForceDeviceCreateOnResize;
			}
			set
			{
                ForceDeviceCreateOnResizeImpl(value);
            }
		}
		#endregion

		#region property GPUPreference
		/// <summary>
		/// Gets or sets GPUPreference setting.
		/// </summary>
		[Description("GPU preference setting.")]
		[DefaultValue(GPUPreference.PreferHighPerformanceGraphics)]
		public GPUPreference GPUPreference
		{
			get
			{
				return m_gpuPreference;
			}
			set
			{
				// Same pattern as DeviceType: a change flags the owner's device for disposal and
				// requests a full repaint.
				if (m_gpuPreference != value)
				{
					m_gpuPreference = value;
					//need to restart device
					if (this.m_chartNodeOwner != null)
					{
						this.m_chartNodeOwner.m_bDisposeDevice = true;
						this.m_chartNodeOwner.FullRepaint();
					}
				}
			}
		}
		#endregion

		#region property FrameRateLimit
		/// <summary>
		/// Gets or sets Frame Rate Limit in UI architecture.
		/// </summary>
		[Description("Maximum frames to present in second.")]
		[DefaultValue(m_dDefaultFrameRateLimitUI)]
		public double FrameRateLimit
		{
			get
			{
				return FrameRateLimitUI;
			}
			set
			{
				// Goes through FrameRateLimitUI, which rejects NaN and recomputes the frame
				// interval.
				FrameRateLimitUI = value;
			}
		}
		#endregion property FrameRateLimit

		#region property ChartUpdateStyle
		/// <summary>
		/// Gets or sets Chart Update settings.
		/// </summary>
		[Description("Defines how / when chart is updated and new frames are rendered.")]
		[DefaultValue(m_eDefaultChartUpdateStyle)]
		public ChartUpdateTypes UpdateType
		{
			get
			{
				return m_eChartUpdateStyle;
			}
			set
			{
				// An equal style returns early. Otherwise the frame interval is recomputed,
				// because it depends on the style. Example: 40 fps with Sync gives 0; switching to
				// LimitedFrameRate gives 25.
				if (m_eChartUpdateStyle == value)
				{
					return;
				}
				m_eChartUpdateStyle = value;
				FrameRateMxUpdate();
			}
		}
		#endregion property ChartUpdateStyle
		#endregion exposed properties
	}
	#endregion class RenderOptionsCommon
}
namespace Arction.WinForms.Charting.Views
{

	#region class ThinBorder
	/// <summary>
	/// Border rendered around graph area.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Border rendered around graph area.")]
	public class ThinBorder : ChartNode
	{
		#region public virtual functions

		#region internal virtual bool IsAxisDirty()
		/// <summary>
		/// The base border never marks axes as dirty; derived classes may override this.
		/// </summary>
		internal virtual bool IsAxisDirty()
		{
			return false;
		}
		#endregion internal virtual bool IsAxisDirty()

		#region internal virtual bool IsDrawn()
		/// <summary>
		/// Drawn exactly when Visible is set.
		/// </summary>
		internal virtual bool IsDrawn()
		{
			return this.m_Visible;
		}
		#endregion internal virtual bool IsDrawn()
		#endregion public virtual functions

		#region constructors

		#region public ThinBorder()
		/// <summary>
		///Constructor
		/// </summary>
		public ThinBorder() : this (null, true)
		{
		}
		#endregion public ThinBorder()

		#endregion constructors

		/// <summary>
		/// Serialized UI color. m_colorRD is derived from it.
		/// </summary>
		internal System.Drawing.Color m_ColorUI;
		internal bool m_Visible = true;
		/// <summary>
		/// Renderer color. It is not serialized and is rebuilt from m_ColorUI in the
		/// deserialization callback.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorRD = DefaultColors.GraphBorder.ToArctionColorRD();

		#region public ThinBorder(IChartNode Owner, bool Visible = true)
		/// <summary>
		///Constructor
		/// </summary>
		public ThinBorder(IChartNode Owner, bool Visible = true)
			: base (Owner)
		{
			m_Visible = Visible;

			// SetDefaultColor writes the UI color and the renderer color by ref, so both start in
			// step.
			ChartTools.SetDefaultColor(ref this.m_ColorUI, DefaultColors.GraphBorder, ref this.m_colorRD);
		}
		#endregion

		#region Serializator on deserialize event
		/// <summary>
		/// After deserialization, restores the renderer color from the serialized UI color.
		/// </summary>
		[OnDeserialized]
		private void OnDeserializedExtension1(StreamingContext context)
		{
			m_colorRD = this.m_ColorUI.ToArctionColorRD();
		}
		#endregion

		#region override ToString

		/// <summary>
		/// Returns a System.String (color) that represents the current System.System.Object.
		/// </summary>
		/// <returns>Returns a System.String (color) that represents the current System.System.Object.</returns>
		public override string ToString()
		{
			return "";
		}
		#endregion override ToString

		#region DisposeResources
		/// <summary>
		/// Dispose resource implementation
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion DisposeResources

		#region exposed properties

		#region public bool Visible

		#region property get Visible
		/// <summary>
		/// Gets or sets if border is visible or not.
		/// </summary>
		public bool Visible
		{
			get
			{
				return m_Visible;
			}
			set
			{
				// Every assignment requests a full update, even when the value is unchanged.
				m_Visible = value;
				YChartMustBeFullyUpdatedLogistic(this, this, 0u, "");
			}
		}
		#endregion property get Visible

		#endregion public bool Visible

		#region public Color Color

		#region property get Color
		/// <summary>
		/// Gets or sets color of border.
		/// </summary>
		public System.Drawing.Color Color
		{
			get
			{
				return m_ColorUI;
			}
			set
			{
				// Keeps m_ColorUI and m_colorRD in step before requesting the update.
				ChartTools.SetDefaultColor(ref this.m_ColorUI, value, ref this.m_colorRD);
				YChartMustBeFullyUpdatedLogistic(this, this, 0u, "");
			}
		}
		#endregion property get Color

		#endregion public Color Color

		#endregion exposed properties
	}
	#endregion class ThinBorder
}
namespace Arction.WinForms.Charting.Views
{

	#region class View2D
    /// <summary>
    /// Abstract base of 2D views. It owns the graph background fill and the mouse-zoom draw data
    /// and tracks the internal zoom/pan state. Both constructors create the fill and then call the
    /// subclass's CreateZoomPanOptions.
    /// </summary>
    [Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("XY graph view. Allows super-fast data visualization in XY graph.")]
	public abstract class View2D : ViewBase
	{
		#region Constructors
		#region View2D
		/// <summary>
		/// Constructor.
		/// </summary>
		public View2D()
		{
			Constructor();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public View2D(LightningChart owner)
            : base(owner)
		{
			Constructor();
		}

        /// <summary>
        /// The fill is created before the abstract CreateZoomPanOptions runs. Being called from the
        /// base constructor, the override runs before the derived constructor's body.
        /// </summary>
        void Constructor()
        {
			ConstructorIntern();
			this.CreateZoomPanOptions();
        }
		#endregion
		#endregion Constructors
		
		#region enum ZoomState
		/// <summary>
		/// Internal zoom/pan rendering states. Leaving DirectXZooming frees the zoom draw data.
		/// </summary>
		internal enum ZoomingState
		{
			GDINonZooming,
			DirectXNonZooming,
			DirectXZooming,
			DirectXZoomingSkipProcessRendering,
			DirectXNonZoomingSkipProcessRendering,
			DirectXPanning,
			DirectXPanningSkipProcessRendering,
			DirectXNonPanningSkipProcessRendering
		}
		#endregion enum ZoomState

		#region ZoomPanInternalState
		private ZoomingState m_ZoomPanStateInternal;
		/// <summary>
		/// Assigning the current state does nothing. When the state leaves DirectXZooming, both
		/// zoom draw data objects are freed before the new state is stored.
		/// </summary>
		internal ZoomingState ZoomPanInternalState
		{
			get
			{
				return m_ZoomPanStateInternal;
			}
			set
			{
				if (m_ZoomPanStateInternal != value)
				{
					if (m_ZoomPanStateInternal == ZoomingState.DirectXZooming)
						FreeZoomDrawData();
					m_ZoomPanStateInternal = value;
				}
			}
		}

		/// <summary>
		/// Implemented by each derived view; called once from the shared constructor body.
		/// </summary>
		protected abstract void CreateZoomPanOptions();
		#endregion

		#region property Fill
		/// <summary>
		/// Graph background fill. Replacing it through SetGraphBackground disposes the previous
		/// fill.
		/// </summary>
		internal Fill m_fillGraph;

		/// <summary>
		/// Disposes any existing fill, then creates one with the default background and gradient
		/// colors and a linear gradient.
		/// </summary>
		void ConstructorIntern()
		{
			if (m_fillGraph != null)
				m_fillGraph.Dispose();
			m_fillGraph = new Fill(this);
			ChartTools.SetDefaultColor(ref m_fillGraph.m_colorUI, DefaultColors.GraphBackground, ref m_fillGraph.m_colorRD);
			ChartTools.SetDefaultColor(ref m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackgroundGradient, ref m_fillGraph.m_colorGradientRD);
			m_fillGraph.m_enumGradientFillType = GradientFill.Linear;
		}

		/// <summary>
		/// Gets or sets graph background fill.
		/// </summary>
		[Category("Chart")]
		[Description("Graph background")]
		public Fill GraphBackground
		{
			get
			{
				return m_fillGraph;
			}
			set
			{
				// Swaps the fill, then requests a full update.
				SetGraphBackground(value);
				YChartMustBeFullyUpdatedLogistic(this, this, 0u, "");
			}
		}
		#endregion property Fill

		#region DisposeResources
		/// <summary>
		/// Dispose resource implementation
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// With disposing true, the GDI bitmap, the fill and the zoom draw data are released.
			// The references are cleared in both cases.
			if (disposing)
			{
				if (m_bitmapForm != null)
					m_bitmapForm.Dispose();
				if (m_fillGraph != null)
					m_fillGraph.Dispose();

				FreeZoomDrawData();
			}

			//Clean references
			m_bitmapForm = null;
			m_fillGraph = null;

			//Clean up base class
			base.Dispose(disposing);
		}
		#endregion DisposeResources

		#region internal override void OnPanInProcessRender()
		/// <summary>
		/// A panning state that skips process rendering returns to GDINonZooming once a pan frame
		/// has been processed.
		/// </summary>
		internal override void OnPanInProcessRender()
		{
			if (this.ZoomPanInternalState == ZoomingState.DirectXPanningSkipProcessRendering)
				this.ZoomPanInternalState = ZoomingState.GDINonZooming;
		}
		#endregion internal override void OnPanInProcessRender()

		#region protected void SetGraphBackground(Fill value)
        /// <summary>
        /// The same instance is ignored, so a fill still in use is not disposed. Otherwise the old
        /// fill is disposed, and a non-null new fill is attached to this view through YLogistic.
        /// Null is accepted and leaves the view without a background.
        /// </summary>
        protected void SetGraphBackground(Fill value)
        {
            if (value == m_fillGraph)
                return;

            if (m_fillGraph != null)
                m_fillGraph.Dispose();
            m_fillGraph = value;
            
            if (m_fillGraph != null)
                m_fillGraph.YLogistic(this);
        }
		#endregion protected void SetGraphBackground(Fill value)

		#region public enum ObjectType
		/// <summary>
		/// Object kinds in a 2D view: axes, series, legend boxes and sectors.
		/// </summary>
		public enum ObjectType
		{
			/// <summary>
			/// Axis
			/// </summary>
			Axis,
			/// <summary>
			/// Series such as SeriesXY and Bar series.
			/// </summary>
			Series,
			/// <summary>
			/// LegendBox
			///<seealso cref="IChartNode.Legend"/>
			/// </summary>
			LegendBox,
			/// <summary>
			/// Sectors
			/// <seealso cref="ViewXY.Sectors"/>
			/// </summary>
			Sectors,
		}
		#endregion public enum ObjectType

		#region public Rectangle GetMarginsRect()
		/// <summary>
		///Gets a rectangle defining the area inside margins in DIPs.
		/// </summary>
		[Description("Gets a rectangle defining the area inside margins in DIPs.")]
		public System.Drawing.Rectangle GetMarginsRect(bool useDIP = true)
		{
            //Get actual rendering pixel position of Viewport
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle();
            // In DIP mode, pixel margins and surface size are divided by the owner's DPI factors
            // and truncated, and negative sizes are clamped to 0. Example at a 1.25 factor with a
            // 1000×600 surface and margins 80/30/30/60: X 64, Y 24, width (1000-80-30)/1.25 = 712,
            // height (600-30-60)/1.25 = 408.
            if (useDIP)
            {
                if (m_chartNodeOwner.IsReady(false))
                {
                    rect.X = (int)(m_iMarginLeft / m_chartNodeOwner.m_fDpiXScaleFactor);
                    rect.Y = (int)(m_iMarginTop / m_chartNodeOwner.m_fDpiYScaleFactor);
                    rect.Height = Math.Max((int)((m_chartNodeOwner.m_iRenderingSurfaceHeight - m_iMarginTop - m_iMarginBottom) / m_chartNodeOwner.m_fDpiYScaleFactor), 0);
                    rect.Width = Math.Max((int)((m_chartNodeOwner.m_iRenderingSurfaceWidth - m_iMarginLeft - m_iMarginRight) / m_chartNodeOwner.m_fDpiXScaleFactor), 0);
                }
                else
                {
                    // Before the chart is ready, only the position is given, using the global
                    // DpiHelper factors, and the size stays zero.
                    rect = new System.Drawing.Rectangle((int)(m_iMarginLeft / DpiHelper.DpiXFactor), (int)(m_iMarginTop / DpiHelper.DpiYFactor), 0, 0);
                }
            }
            else
            {
                // In pixel mode the position is always set, but the size only once the chart is
                // ready.
                rect.X = m_iMarginLeft;
                rect.Y = m_iMarginTop;
                if (m_chartNodeOwner.IsReady(false))
                {
                    rect.Height = Math.Max(m_chartNodeOwner.m_iRenderingSurfaceHeight - m_iMarginTop - m_iMarginBottom, 0);
                    rect.Width = Math.Max(m_chartNodeOwner.m_iRenderingSurfaceWidth - m_iMarginLeft - m_iMarginRight, 0);
                }
            }
            return rect;
		}
		#endregion public Rectangle GetMarginsRect()

		#region internal RectRD GetMarginsRectRD
		/// <summary>
		/// Same pixel rectangle as GetMarginsRect(false), returned as a RectangleRD.
		/// </summary>
		internal RectangleRD GetMarginsRectRD()
		{
			//Get actual rendering pixel position of Viewport
			RectangleRD rect = new RectangleRD();

			rect.X = m_iMarginLeft;
			rect.Y = m_iMarginTop;
			if (m_chartNodeOwner.IsReady(false))
			{
				rect.Height = Math.Max(m_chartNodeOwner.m_iRenderingSurfaceHeight - m_iMarginTop - m_iMarginBottom, 0);
				rect.Width = Math.Max(m_chartNodeOwner.m_iRenderingSurfaceWidth - m_iMarginLeft - m_iMarginRight, 0);
			}
			return rect;
		}
		#endregion internal RectRD GetMarginsRectRD


		#region property BitmapForm
		/// <summary>
		/// Bitmap from the GDI path. CreateDeviceDependentResources and Dispose dispose it and
		/// clear the reference.
		/// </summary>
		internal Bitmap m_bitmapForm;
		#endregion property BitmapForm

		#region property Resizing
		/// <summary>
		/// Set to true by CreateDeviceDependentResources.
		/// </summary>
		internal bool m_bResizing = false;
		internal bool m_bLastRenderGDI = false;
		#endregion property Resizing

		#region property m_rectanglePixelMaxViewPort & m_rectanglePixelMaxViewPortZoomBackup
		/// <summary>
		/// Viewport rectangles that are not serialized, so they hold default values after
		/// deserialization until recomputed.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rectanglePixelMaxViewPort;
		[NonSerialized]
		internal RectangleRD m_rectanglePixelMaxViewPortZoomBackup;
		#endregion property m_rectanglePixelMaxViewPort & m_rectanglePixelMaxViewPortZoomBackup

		#region property m_performMouseZooming
		/// <summary>
		/// Zoom draw data and its backup. FreeZoomDrawData releases both together.
		/// </summary>
		[NonSerialized]
		internal Arction.RenderingEngine.DrawData m_performMouseZooming;
		[NonSerialized]
		internal Arction.RenderingEngine.DrawData m_performMouseZoomingBackup;
		#endregion property m_performMouseZooming

		#region protected virtual void FreeZoomDrawData()
		/// <summary>
		/// Called when the state leaves DirectXZooming, from FreeDrawData and from Dispose.
		/// </summary>
		protected virtual void FreeZoomDrawData()
		{
            // Both zoom draw data fields may be null when no zoom was performed, and they are set
            // to null on the next lines. The same call is reached from Dispose, FreeDrawData and
            // state changes.
            if (m_performMouseZooming != null)
                m_performMouseZooming.DisposeElements();
			m_performMouseZooming = null;
            if (m_performMouseZoomingBackup != null)
                m_performMouseZoomingBackup.DisposeElements();
			m_performMouseZoomingBackup = null;
		}
		#endregion protected virtual void FreeZoomDrawData()
		#region internal override void FreeDrawData()
		/// <summary>
		/// Order: the fill reserves its resources, the axis fill and axis title resources follow,
		/// the zoom draw data is freed, and finally the base marks all draw data as needing to be
		/// freed.
		/// </summary>
		internal override void FreeDrawData()
		{
			if (this.m_fillGraph != null)
				m_fillGraph.ReserveResources();
			ReserveResourcesAxisFill(false);
			ReserveResourcesAxisTitle();
			FreeZoomDrawData();
			base.FreeDrawData();
		}
		#endregion internal override void FreeDrawData()

		#region internal virtual void CreateDeviceDependentResources()
		/// <summary>
		/// Drops the GDI bitmap and marks the view as resizing. Nothing here creates new resources.
		/// </summary>
		internal virtual void CreateDeviceDependentResources()
		{
			//OLD GDI Rendering System
			if (m_bitmapForm != null)
			{
				m_bitmapForm.Dispose();
				m_bitmapForm = null;
			}
			m_bResizing = true;

		}
		#endregion internal virtual void CreateDeviceDependentResources()

		#region internal override bool YLogistic(IChartNodeInt OwnerChart)
		/// <summary>
		/// Adds the fill's owner assignment to the base result, so a change in either reports
		/// dirty.
		/// </summary>
		internal override bool YLogistic(IChartNodeInt OwnerChart)
		{
			bool bDirty = base.YLogistic(OwnerChart);
			if (this.m_fillGraph != null)
				bDirty |= this.m_fillGraph.YLogistic(this);
			return bDirty;
		}
		#endregion internal override bool YLogistic(IChartNodeInt OwnerChart)

		#region internal virtual void ReserveDrawCacheResources()
		/// <summary>
		/// Clears the cache of the fill's bitmap when the fill and its bitmap exist.
		/// </summary>
		internal virtual void ReserveDrawCacheResources()
		{
			if (m_fillGraph != null && m_fillGraph.m_bitmapFill != null)
				m_fillGraph.m_bitmapFill.ClearCache();
		}
		#endregion internal virtual void ReserveDrawCacheResources()
	}
	#endregion class View2D
}
