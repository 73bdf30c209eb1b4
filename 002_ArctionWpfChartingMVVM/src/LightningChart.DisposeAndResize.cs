/*
 * Tears the chart control down and keeps its render target in step with its size. Dispose() goes
 * through Dispose(bool) into LowLevelDispose, which calls DisposeRenderingEngine and
 * LightningChart_DisposeTextRenderingResources. The one flag passed down chooses between releasing
 * native and managed resources and only dropping the references. On resize, the handler either
 * resizes and redraws at once or waits on a DispatcherTimer, whose tick calls ResizeChart and
 * FullRepaint. ResetRenderingDevice rebuilds the engine device at a new pixel size. FreeDrawData
 * is the shared release step that resize, device reset, repaint and dispose all use, and
 * m_bDisposing stops the resize handlers once teardown has begun.
 */
namespace Arction.Wpf.ChartingMVVM
{
  using System;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Interop;
  using System.Windows.Media;
  using System.Windows.Threading;

  using Arction.Licensing;
  using Arction.RenderingDefinitions;
  using Arction.RenderingEngine;
  using Arction.Wpf.ChartingMVVM.Maps;
  using Arction.Wpf.ChartingMVVM.Titles;
  using Arction.Wpf.ChartingMVVM.Views.ViewXY;

  using Microsoft.Win32;

  using RenderingEngine11 = Arction.RenderingEngine11.RenderingEngine11;

  /// <summary>
  /// LightningChart main chart control. Could contain different Views: ViewXY, View3D, ViewPie3D, ViewPolar, ViewSmith.
  /// </summary>
  public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
  {
    #region Internal/Private

    #region Low level Dispose

    /// <summary>
    /// Releases everything the chart holds. When bDisposeAllNativeResources is true, each resource
    /// is disposed, its handlers are removed, and its collections are cleared. When it is false,
    /// only DisposeRenderingEngine(false) runs, which resets engine fields without disposing them.
    /// In both cases every field is then set to null, so the chart can't be used again afterwards.
    /// </summary>
    private void LowLevelDispose(bool bDisposeAllNativeResources)
    {
      // Dropped first, in both modes, so no later code can pick up a render request while teardown
      // is running.
      m_renderRequest = null;

      if (bDisposeAllNativeResources)
      {
        #region Dispose LightningChart itself

        CustomWeakEventManager.RemoveListener(this);

        if (m_licenseCheckResetEvent != null)
        {
          // Set before Dispose so any thread waiting on the license check is released and does not
          // stay blocked on a disposed handle.
          m_licenseCheckResetEvent.Set();
          m_licenseCheckResetEvent.Dispose();
          m_licenseCheckResetEvent = null;
        }

        if (m_LockRendering != null)
        {
          // The state is changed under the rendering lock so a resize tick running at the same
          // moment sees Suspended rather than a half-updated state.
          lock (m_LockRendering)
          {
            m_resizeState = ResizeState.Suspended;
          }
        }

        if (m_hWndRedraw != IntPtr.Zero)
        {
          // The native redraw window is destroyed here, and the handle is zeroed so a second
          // dispose does not destroy it again.
          DestroyWindow(m_hWndRedraw);
          m_hWndRedraw = IntPtr.Zero;
        }

        // Dispose draw data containers
        if (m_cachedArrowsRD != null)
        {
          m_cachedArrowsRD.Dispose();
          m_cachedArrowsRD = null;
        }
        if (m_cachedPolylinesRD != null)
        {
          m_cachedPolylinesRD.Dispose();
          m_cachedPolylinesRD = null;
        }
        if (m_cachedBackgroundRD != null)
        {
          m_cachedBackgroundRD.Dispose();
          m_cachedBackgroundRD = null;
        }
        if (m_cachedTitlesRD != null)
        {
          m_cachedTitlesRD.Dispose();
          m_cachedTitlesRD = null;
        }
        if (m_cachedShapesRD != null)
        {
          m_cachedShapesRD.Dispose();
          m_cachedShapesRD = null;
        }

        // The static SystemEvents event would otherwise keep a reference to this chart for the
        // life of the process.
        SystemEvents.SessionSwitch -= SessionSwitchHandler;

        // Remove window message hook (if has been added)
        if (m_hookId != null && m_channel != null)
        {
          // The hook is removed only when both the hook and its channel were stored; after this
          // both are nulled, so it is removed at most once.
          m_channel.RemoveHook(m_hookId);
          m_channel = null;
          m_hookId = null;
        }

        // Dispose annotations in XY chart

        if (m_dictAnnotationAnnotationImages != null)
        {
          ExtensionsClass.DisposeElements(m_dictAnnotationAnnotationImages);
        }

        if (m_dictAnnotationMarkAnnotationImages != null)
        {
          ExtensionsClass.DisposeElements(m_dictAnnotationMarkAnnotationImages);
        }

        if (m_dictAnnotationLineArrowAnnotationImages != null)
        {
          ExtensionsClass.DisposeElements(m_dictAnnotationLineArrowAnnotationImages);
        }

        // Each timer is stopped and its tick handler removed before the field is nulled, so no
        // tick can arrive after the chart is gone.
        StopDispatcherTimer(ref m_dispatcherTimerHover, ListenerDispatcherTimerHover_Tick);

        StopDispatcherTimer(ref m_dispatcherTimerMove, ListenerDispatcherTimerMove_Tick);
        StopDispatcherTimer(ref m_dispatcherTimerResize, ListenerDispatcherTimerResize_Tick);
        StopDispatcherTimer(ref m_dispatcherTimerRefresh, ListenerDispatcherTimerRefresh_Tick);

        StopDispatcherTimer(ref m_effectControllerTimer, ListenerDispatcherTimerEffectController_Tick);

        StopDispatcherTimer(ref m_scalingTimer, ListenerScalingTimer_Tick);

        if (m_overlayRenderer != null)
        {
          m_overlayRenderer.Dispose();
        }

        // Device resources and draw data are released while the views still exist, because
        // FreeDrawData calls into each view before the views are disposed below.
        ReleaseDeviceResources(FreeDrawDataReason.ChartDisposed);
        FreeDrawData(false);

        // The chart manager may be null; a chart that was never registered skips this step.
        m_chartManager?.DeregisterSelf(this);

        ExtensionsClass.ReleaseSharedResource(this, ref m_iSharedResourceIndex);

        if (m_dispatcherTimerDraw != null)
        {
          m_dispatcherTimerDraw.Stop();
        }

        if (m_fillBackground != null)
        {
          m_fillBackground.Dispose();
        }

        if (m_imageBackground != null)
        {
          m_imageBackground.Dispose();
        }

        if (m_imageBackgroundScaled != null)
        {
          m_imageBackgroundScaled.Dispose();
        }

        if (m_imageBackgroundBuffer != null)
        {
          m_imageBackgroundBuffer.Dispose();
        }

        // Clear unused render bitmaps reference
        if (m_bitmapPool != null)
        {
          // The pool is locked while each entry's bitmap and related-object references are
          // cleared, so another thread using the pool does not see entries being emptied.
          lock (m_bitmapPool)
          {
            // Clear references to other objects.
            foreach (BitmapMetadata bitmapMetadata in m_bitmapPool)
            {
              bitmapMetadata.m_bitmap = null;

              if (bitmapMetadata.m_arrayRelated != null)
              {
                for (int i = 0, iCount = bitmapMetadata.m_arrayRelated.Length; i < iCount; i++)
                {
                  bitmapMetadata.m_arrayRelated[i] = null;

                }
              }
            }

            m_bitmapPool.Clear();
          }
        }


        // Dispose scroll bars

        // Horizontal
        if (m_listHorizontalScrollBars != null)
        {
          // count can be very large if a lot of Views are created and destroyed...
          for (int i = m_listHorizontalScrollBars.Count, j = 0; j < i; j++)
          {
            // The count is read once before the loop, so the loop covers exactly the scroll bars
            // that existed when disposal started.
            m_listHorizontalScrollBars[j].Dispose();

          }
          m_listHorizontalScrollBars.Clear();
        }

        // Vertical
        if (m_listVerticalScrollBars != null)
        {
          // count can be very large if a lot of Views are created and destroyed...
          for (int i = m_listVerticalScrollBars.Count, j = 0; j < i; j++)
          {
            m_listVerticalScrollBars[j].Dispose();

          }
          m_listVerticalScrollBars.Clear();
        }

        if (m_renderOptions != null)
        {
          m_renderOptions.Dispose();
        }

        if (m_mouseWheelZoomHandler != null)
        {
          m_mouseWheelZoomHandler.Dispose();
        }

        // The background is uninitialized before the title and views are disposed.
        ChartBackgroundUninitialize();

        if (m_title != null)
        {
          m_title.Dispose();
        }

        // The style caches below are only cleared here; the fields are set to null further down in
        // both modes.
        if (m_dictSeriesStyle_ZoomingRectangleSeries != null)
        {
          m_dictSeriesStyle_ZoomingRectangleSeries.Clear();
        }

        if (m_dictStyle_ZoomingRectangleView != null)
        {
          m_dictStyle_ZoomingRectangleView.Clear();
        }

        if (m_dictStyle_ZoomingRectangleViewChartArea != null)
        {
          m_dictStyle_ZoomingRectangleViewChartArea.Clear();
        }

        if (m_dictStyle_ZoomingRectangleViewSeries != null)
        {
          m_dictStyle_ZoomingRectangleViewSeries.Clear();
        }

        if (m_dictStyle_ViewXY != null)
        {
          m_dictStyle_ViewXY.Clear();
        }

        if (m_dictStyle_ViewPie3D != null)
        {
          m_dictStyle_ViewPie3D.Clear();
        }

        if (m_dictStyle_View3D != null)
        {
          m_dictStyle_View3D.Clear();
        }

        if (m_dictStyle_ViewPolar != null)
        {
          m_dictStyle_ViewPolar.Clear();
        }

        if (m_dictStyle_ViewSmithChart != null)
        {
          m_dictStyle_ViewSmithChart.Clear();
        }

        if (m_dictResultTableTitleTextItems != null)
        {
          m_dictResultTableTitleTextItems.Clear();
        }

        if (m_listResultTable_TitleTextOptionsItems != null)
        {
          m_listResultTable_TitleTextOptionsItems.Clear();
        }

        if (m_listToBeRemovedBatchTextDrawItems_ResultTableTitleText != null)
        {
          ExtensionsClass.DisposeElements(m_listToBeRemovedBatchTextDrawItems_ResultTableTitleText);
        }

        if (m_listToBeRemovedBatchTextDrawItems_ChartTitle_MultiRenderArea != null)
        {
          ExtensionsClass.DisposeElements(m_listToBeRemovedBatchTextDrawItems_ChartTitle_MultiRenderArea);
        }

        if (m_listResultTable_AxisLabelYOptionsItems != null)
        {
          m_listResultTable_AxisLabelYOptionsItems.Clear();
        }

        if (m_listToBeRemoved_SeriesPaletteScale_ValueLabelXY != null)
        {
          m_listToBeRemoved_SeriesPaletteScale_ValueLabelXY.Clear();
        }

        if (m_listToBeRemoved_GridStripTitle != null)
        {
          m_listToBeRemoved_GridStripTitle.Clear();
        }

        if (m_listToBeRemoved_GridStripRange != null)
        {
          m_listToBeRemoved_GridStripRange.Clear();
        }

        if (m_layoutRenderCache != null)
        {
          m_layoutRenderCache.ReleaseAll();
        }

        if (m_view3D != null)
        {
          m_view3D.Dispose();
        }

        if (m_viewPie3D != null)
        {
          m_viewPie3D.Dispose();
        }

        if (m_viewPolar != null)
        {
          m_viewPolar.Dispose();
        }
        if (m_viewSmith != null)
        {
          m_viewSmith.Dispose();
        }
        if (m_viewXY != null)
        {
          m_viewXY.Dispose();
          // After the XY view is disposed, the dependency property is cleared so bindings no
          // longer point at the disposed view.
          ClearValue(ViewXYProperty);
        }
        // Any disposable element set as Content is disposed here, before Content is set to null
        // further down.
        if (Content is IDisposable)
        {
          (Content as IDisposable).Dispose();
        }

        if (m_CustomDynamicTheme != null)
        {
          m_CustomDynamicTheme.Dispose();
        }

        if (m_DynamicTheme != null)
        {
          m_DynamicTheme.Dispose();
        }

        if (m_chartD3DImageSource != null)
        {
          // The image source is detached before the D3D back buffer is released, so WPF stops
          // showing the surface that is about to go away.
          m_chartD3DImageSource.Source = null;
        }
        if (rdImage != null)
        {
          if (m_rd != null)
          {
            m_rd.SetWPFImage(null);
          }

          // WPF's D3DImage needs Lock before SetBackBuffer. Passing IntPtr.Zero detaches the
          // Direct3D surface, and Unlock lets the image update.
          rdImage.Lock();
          rdImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
          rdImage.Unlock();
        }

        if (m_chartGDI != null)
        {
          m_chartGDI.Children.Clear();
        }

        if (m_rd != null)
        {
          m_rd.SetWPFImage(null);
        }

        // The engine is disposed only after every view, cache and image that draws through it has
        // been released.
        DisposeRenderingEngine(bDisposeAllNativeResources);

        Content = null;

        ClearValue(BackgroundProperty);
        ClearValue(ChartBackgroundProperty);

        m_chartOptions?.Dispose();

        m_imageExportWorker?.Dispose();

        if (m_uiElementHolder != null)
        {
          m_uiElementHolder.Dispose();
        }

        #endregion
      }
      else
      {
        // In the non-native path, only the engine fields are reset; nothing is disposed.
        DisposeRenderingEngine(bDisposeAllNativeResources);
      }

      // From here on, fields are nulled in both modes, so the GC can collect the objects even when
      // they were not disposed.
      m_dispatcherTimerResize = null;

      m_dictAnnotationAnnotationImages = null;
      m_dictAnnotationMarkAnnotationImages = null;
      m_dictAnnotationLineArrowAnnotationImages = null;

      m_dispatcherTimerRefresh = null;
      m_dispatcherTimerMove = null;
      m_effectControllerTimer = null;
      m_scalingTimer = null;

      m_overlayRenderer = null;

      m_annotationsInternalXY = null;
      m_renderSizeListener = null;
      m_chartManager = null;
      m_TileProvider = null;
      m_tileLoader = null;
      m_iSharedResourceIndex = -1;

      m_dispatcherTimerDraw = null;

      m_fillBackground = null;
      m_imageBackground = null;
      m_imageBackgroundScaled = null;
      m_imageBackgroundBuffer = null;

      m_listHorizontalScrollBars = null;
      m_listVerticalScrollBars = null;
      m_horizontalScrollBarLayout = null;
      m_verticalScrollBarLayout = null;

      m_backgroundImageSource = null;
      m_backgroundImageBrush = null;
      m_backgroundVisual = null;
      m_renderOptionsOwner = null;

      m_renderOptions = null;

      m_mouseWheelZoomHandler = null;

      m_title = null;

      m_dictSeriesStyle_ZoomingRectangleSeries = null;
      m_dictStyle_ZoomingRectangleView = null;
      m_dictStyle_ZoomingRectangleViewChartArea = null;
      m_dictStyle_ZoomingRectangleViewSeries = null;
      m_dictStyle_ViewXY = null;
      m_dictStyle_ViewPie3D = null;
      m_dictStyle_View3D = null;
      m_dictStyle_ViewPolar = null;
      m_dictStyle_ViewSmithChart = null;
      m_dictResultTableTitleTextItems = null;
      m_listResultTable_TitleTextOptionsItems = null;
      m_listToBeRemovedBatchTextDrawItems_ResultTableTitleText = null;
      m_listToBeRemovedBatchTextDrawItems_ChartTitle_MultiRenderArea = null;
      m_listResultTable_AxisLabelYOptionsItems = null;
      m_listToBeRemoved_SeriesPaletteScale_ValueLabelXY = null;
      m_listToBeRemoved_GridStripTitle = null;
      m_listToBeRemoved_GridStripRange = null;

      m_bitmapPool = null;

      m_listTreeMapTextShadows = null;
      m_listToBeRemovedMapItemTitles = null;
      m_treeMapTreeNodeChanges = null;

      m_layoutRenderCache = null;

      m_CustomDynamicTheme = null;
      m_DynamicTheme = null;

      m_view3D = null;
      m_viewPie3D = null;
      m_viewPolar = null;
      m_viewSmith = null;

      m_viewXY = null;

      // Clear the object which are related to lock
      m_LockRendering = null;

      m_updateLock = null;
      m_deviceChangeLock = null;

      // Text resources are handled with the same flag: disposed when it is true, only dereferenced
      // when it is false.
      LightningChart_DisposeTextRenderingResources(bDisposeAllNativeResources);

      m_tbEngineError = null;

      m_chartD3DImageSource = null;

      rdImage = null;

      m_chartGDI = null;
      m_viewXYElementHolder = null;
      m_selectionRectangleHolder = null;
      m_viewLayout = null;

      m_chartOptions = null;

      m_uiElementSelectionRectangleTemplate = null;

      // Subscribers to segment completion are cleared before the list reference is dropped.
      if (m_segmentCompletedEvents != null)
      {
        m_segmentCompletedEvents.Clear();
      }
      m_segmentCompletedEvents = null;
    }

    /// <summary>
    /// The timer is passed by ref so the caller's field is set to null here. A null timer is
    /// ignored, so calling this twice is harmless.
    /// </summary>
    private void StopDispatcherTimer(ref DispatcherTimer timer, EventHandler tickHandler)
    {
      if (timer != null)
      {
        timer.Stop();
        timer.Tick -= tickHandler;
        timer = null;
      }
    }

    /// <summary>
    /// Same pattern as StopDispatcherTimer, but System.Timers.Timer also holds an underlying timer,
    /// so it is disposed as well.
    /// </summary>
    private void StopTimer(ref System.Timers.Timer timer, System.Timers.ElapsedEventHandler elapsedHandler)
    {
      if (timer != null)
      {
        timer.Stop();
        timer.Elapsed -= elapsedHandler;
        timer.Dispose();
        timer = null;
      }
    }

    #endregion

    /// <summary>
    /// Marks no engine as active. When the flag is true, it frees draw data and device resources
    /// and then disposes the current engine, the original engine, and the GDI engine. It always
    /// resets the engine fields afterwards, so a new engine can be created from a clean state.
    /// </summary>
    private void DisposeRenderingEngine(bool bDisposeAllTheNativeResources = true)
    {
      m_activeEngine = ActiveEngine.None;

      if (bDisposeAllTheNativeResources)
      {
        #region Dispose native stuff

        // Both engines are kept in locals because the fields are nulled before Dispose is called
        // on them below.
        IRenderingEngine pRenderingEngine = m_rd;
        IRenderingEngine pRenderingEngine_Original = m_OrgEngine;

        // When a substitute engine is active, its draw data and device resources are released
        // first. Then m_rd is pointed back at the original, so the release calls that follow run
        // against the original engine.
        if (m_OrgEngine != null)
        {
          FreeDrawData(false);
          ReleaseDeviceResources(FreeDrawDataReason.EngineDisposed);

          // Restore original rendering engine
          m_rd = m_OrgEngine;
        }
        ReleaseDeviceResources(FreeDrawDataReason.EngineDisposed);
        FreeDrawData(true);

        DrawData.DisposeAndNull(ref m_drawDataClearRectangle);
        DrawData.DisposeAndNull(ref m_drawDataBackgroundGradient);
        DrawData.DisposeAndNull(ref m_drawDataFillBackground);
        DrawData.DisposeAndNull(ref m_drawDataTextRendering);

        m_bDeviceSupportsQualityHighBlurEffect = null;

        // Both fields are cleared before the engines themselves are disposed, so nothing reached
        // through the fields can use an engine that is half disposed.
        m_rd = m_OrgEngine = null;

        if (m_chartD3DImageSource != null)
        {
          m_chartD3DImageSource.Source = null;
        }

        if (m_reGDI != null)
        {
          m_reGDI.Dispose();
        }

        if (pRenderingEngine != null)
        {
          // The chart's message handler is removed before each engine is disposed so the engine
          // does not keep the chart alive or call into it during shutdown.
          pRenderingEngine.EngineMessage -= ListenerEngineEngineMessage;
          pRenderingEngine.Dispose();
        }

        if (pRenderingEngine_Original != null)
        {
          pRenderingEngine_Original.EngineMessage -= ListenerEngineEngineMessage;

          pRenderingEngine_Original.Dispose();
        }

        #endregion

      }

      // An adapter index of -1 means none is selected. The cached blur-support flag is reset so
      // device capabilities are checked again for the next engine.
      m_iAdapterIndex = -1;
      m_bDeviceSupportsQualityHighBlurEffect = null;
      m_OrgEngine = null;
      m_reGDI = null;
      m_rd = null;

      m_drawDataClearRectangle = null;
      m_drawDataBackgroundGradient = null;

      m_drawDataFillBackground = null;
      m_drawDataTextRendering = null;

      m_deviceCapabilities = null;
    }

    #region Text Rendering Resources

    /// <summary>
    /// When the flag is true, this disposes the batch text items, text shadows, map draw data and
    /// map titles, and clears their lists. Whether or not it is true, the four fields are nulled.
    /// </summary>
    internal void LightningChart_DisposeTextRenderingResources(bool bDisposeAllTheNativeResources)
    {
      if (bDisposeAllTheNativeResources)
      {
        if (m_listCharts != null)
        {
          foreach (var batchTextDrawItem in m_listCharts)
          {
            if (batchTextDrawItem != null)
            {
              batchTextDrawItem.Dispose();
              // The font, related-object and title references are cleared after Dispose so a
              // retained item does not keep those objects alive.
              batchTextDrawItem.m_font = null;
              batchTextDrawItem.m_objectRelated = null;
              batchTextDrawItem.m_titleRelated = null;
            }
          }
          m_listCharts.Clear();
        }

        if (m_listCollectionTextShadow != null)
        {
          var listCollectionTextShadow = m_listCollectionTextShadow;

          foreach (var textShadow in listCollectionTextShadow ?? Enumerable.Empty<TextShadow>())
          {
            textShadow.Dispose();
          }
        }

        if (m_listCollectionTextShadow != null)
        {
          m_listCollectionTextShadow.Clear();
        }

        DrawData.Dispose(m_mapDrawData);

        if (m_listMapTitles != null)
        {
          var listMapTitles = m_listMapTitles;

          foreach (var mapItemTitle in listMapTitles ?? Enumerable.Empty<MapItemTitle>())
          {
            mapItemTitle.Dispose();
            // SetCurrentValue clears the font without replacing any binding or style on
            // FontProperty.
            mapItemTitle.SetCurrentValue(TitleBase.FontProperty, null);

          }
        }

        if (m_listMapTitles != null)
        {
          m_listMapTitles.Clear();
        }
      }

      m_listCharts = null;
      m_listCollectionTextShadow = null;

      m_mapDrawData = null;

      m_listMapTitles = null;
    }

    #endregion


    /// <summary>
    /// Hooked to Dispatcher.ShutdownStarted, so the chart disposes itself when its dispatcher shuts
    /// down. Dispose(true) removes this subscription.
    /// </summary>
    private void Listener_DisposingWhileDeferDisposeIsEnabled(object sender, EventArgs e)
    {
      Dispose();
    }


    /// <summary>
    /// Dispose control object and all related objects and native resources.
    /// </summary>
    public void Dispose()
    {
      // Finalization is suppressed before the managed path runs, because Dispose(true) releases
      // the native resources itself.
      GC.SuppressFinalize(this);

      Dispose(true);

    }

    /// <summary>
    /// Sets m_bDisposing before anything else so the resize handlers return early. When the flag is
    /// true, it also detaches the chart's own event handlers and DataContext. Then LowLevelDispose
    /// releases resources. NotifyDisposed runs only on the first call, guarded by m_bDisposed, so
    /// the instance count is decremented once even if Dispose is repeated.
    /// </summary>
    private void Dispose(bool bDisposeNativeResources)
    {
      m_bDisposing = true;

      if (bDisposeNativeResources)
      {
        // DataContext is cleared first so bindings stop pushing values into the chart while it is
        // being torn down.
        this.DataContext = null;

        Loaded -= LightningChartLoaded;
        KeyDown -= LightningChartKeyDown;
        KeyUp -= LightningChartKeyUp;

        // The transforms are reset to Identity so the chart no longer refers to transform objects
        // that may be shared.
        LayoutTransform = Transform.Identity;
        RenderTransform = Transform.Identity;

        Dispatcher.ShutdownStarted -= Listener_DisposingWhileDeferDisposeIsEnabled;

        Initialized -= LightningChartInitialized;
        MouseWheel -= ListenerMouseWheelMouseWheel;

        MouseEnter -= LightningChartMouseEnter;
        MouseLeave -= LightningChartMouseLeave;

        PreviewKeyDown -= ListenerPreviewKeyDown;

        // Counts only full disposals; calls with bDisposeNativeResources false leave it unchanged.
        m_disposeCounter++;
      }

      m_localEngineVersion = null;

      // Any queued resize is discarded so ApplyPendingResize has no stale size to apply
      // afterwards.
      m_pendingResizeRect = RectangleRD.Empty;

      LowLevelDispose(bDisposeNativeResources);

      if (!m_bDisposed)
      {
        // m_instanceCount is decremented and the new value passed on, so three live charts become
        // two.
        NotifyDisposed(m_instanceCount = m_instanceCount - 1, bDisposeNativeResources);
      }
      m_bDisposed = true;
    }

    #region INTERNAL EVENT HANDLERS

    #region Resize Event Handlers

    /// <summary>
    /// Handles a size change from the effect controller. When the render options ask for updates on
    /// resize, it resizes and redraws right away. Otherwise it waits: every call restarts the
    /// timer, so during a drag only the last size leads to a real resize when the timer fires.
    /// </summary>
    private void LightningChartEffectController_Resize_HandlerWithEffects(double width, double height)
    {
      if (m_bDisposing)
      {
        return;
      }

      // Missing render options count as false, which takes the waiting path.
      if (m_renderOptions?.m_bUpdateOnResize ?? false)
      {
        // The cached DPI scale is reset before ResizeChart converts DIPs to pixels, so a DPI
        // change made with the size change is picked up.
        DpiHelper.ResetDpiScale();

        FreeDrawData(false);

        ResizeChart(width, height, true);

        // With a Direct3D engine, a redraw is requested and the visual invalidated right away, so
        // the new frame appears without waiting for the next layout pass.
        if (m_activeEngine == ActiveEngine.DirectX9 || m_activeEngine == ActiveEngine.DirectX11)
        {
          RequestRedraw();
          this.InvalidateVisual();
          return;
        }
      }
      else
      {
        lock (m_LockRendering)
        {
          // m_bResizeIdle makes BeginResize run once per burst of resize events. The timer tick
          // sets it back to true.
          if (m_bResizeIdle)
          {
            m_bResizeIdle = false;

            BeginResize();
          }

          // A suspended state, set during disposal, is left alone. Any other state becomes Pending
          // until the timer fires.
          if (m_resizeState != ResizeState.Suspended)
          {
            m_resizeState = ResizeState.Pending;
          }
        }

        // Records the latest requested size; ApplyPendingResize reads it.
        m_pendingResizeRect = new RectangleRD(0, 0, (float)width, (float)height);

        if (m_dispatcherTimerResize == null)
        {
          m_dispatcherTimerResize = new DispatcherTimer();
          m_dispatcherTimerResize.Tick += ListenerDispatcherTimerResize_Tick;
        }

        // Stopping before Start restarts the countdown on each call. With a 1000 ms interval,
        // events at 0, 300 and 600 ms produce one tick, at about 1600 ms.
        m_dispatcherTimerResize.Stop();

        if (m_renderOptions != null)
        {
          // The wait is m_iUpdateOnResizeTimeInterval milliseconds, taken from the render options.
          m_dispatcherTimerResize.Interval = new TimeSpan(0, 0, 0, 0, m_renderOptions.m_iUpdateOnResizeTimeInterval);
        }
        else
        {
          // default is 1000 ms
          m_dispatcherTimerResize.Interval = new TimeSpan(0, 0, 0, 0, 1000);
        }
        m_dispatcherTimerResize.Start();

      }
    }
    #endregion

    /// <summary>
    /// Runs once a burst of resizes has gone quiet. It stops the timer so it fires only once, frees
    /// size-dependent draw data, and marks resizing idle again. A Pending or Suspended state
    /// becomes Ready; then the chart is resized to its current ActualWidth and ActualHeight, fully
    /// repainted, and the pending rectangle is cleared.
    /// </summary>
    private void ListenerDispatcherTimerResize_Tick(object sender, EventArgs e)
    {
      if (m_bDisposing)
      {
        return;
      }

      m_dispatcherTimerResize.Stop();

      FreeDrawData(false);

      m_bResizeIdle = true;

      lock (m_LockRendering)
      {
        // Decremented under the same lock that guards the resize state.
        m_iPendingResizeCount--;

        if (m_resizeState == ResizeState.Pending || m_resizeState == ResizeState.Suspended)
        {
          m_resizeState = ResizeState.Ready;
        }
      }

      if (m_resizeState == ResizeState.Ready)
      {
        // The current actual size is used rather than m_pendingResizeRect, so the resize matches
        // the control's layout at the moment the timer fires.
        ResizeChart(this.ActualWidth, this.ActualHeight, true);
        FullRepaint();
      }

      m_pendingResizeRect = RectangleRD.Empty;
    }

    /// <summary>
    /// Resizes to the size stored by the waiting resize handler. Dispose and the timer tick reset
    /// that stored size to RectangleRD.Empty.
    /// </summary>
    internal void ApplyPendingResize()
    {
      ResizeChart(m_pendingResizeRect.Width, m_pendingResizeRect.Height, true);
    }

    /// <summary>
    /// Sets the target size of the chart.
    /// </summary>
    /// <param name="width">Width in DIPs if <paramref name="bApplyDpiScaling"/> is true, otherwise in pixels.</param>
    /// <param name="height">Height in DIPs if <paramref name="bApplyDpiScaling"/> is true, otherwise in pixels.</param>
    /// <param name="bApplyDpiScaling">Convert given size from DIPs to pixels.</param>
    /// <returns>True if size was unchanged or the chart was redrawn.</returns>
    internal bool ResizeChart(double width, double height, bool bApplyDpiScaling = true)
    {
      // Any resize after disposal throws a ChartException instead of touching released resources.
      if (m_bDisposed)
      {
        throw new ChartException(this, MessageType.DisposedObjectAction, "Value", true);
      }

      // SetTargetSize returns true when the size is unchanged. In that case nothing else is done
      // and the call reports success.
      if (SetTargetSize(width, height, bApplyDpiScaling))
      {
        return true;
      }

      InvalidateRenderTarget();

      if (bApplyDpiScaling)
      {
        width = DpiHelper.DipToPx(width, false);
        height = DpiHelper.DipToPx(height, true);
      }

      m_iTargetWidth = (int)width;
      m_iTargetHeight = (int)height;

      var bRedrawn = false;

      // bRedrawn starts false, so a redraw happens exactly when m_bRedrawOnResize is set. For a
      // loaded, initialized chart with m_bRedrawOnResize false, the target is stored and the
      // method returns false without redrawing.
      if (!m_bIsLoaded || m_bInitializing || m_bRedrawOnResize)
      {
        if (m_bRedrawOnResize && !bRedrawn)
        {
          Redraw();
          bRedrawn = true;
        }
      }

      return bRedrawn;
    }

    /// <summary>
    /// Returns true when the stored target already equals the given width and height. Otherwise it
    /// stores the size as the buffer size, marks a resize as pending, invalidates the render
    /// target, stores the target in pixels, and returns false.
    /// </summary>
    private bool SetTargetSize(double width, double height, bool bApplyDpiScaling)
    {
      if (m_iTargetWidth == width && m_iTargetHeight == height)
      {
        return true;
      }

      m_bufferWidth = width;
      m_bufferHeight = height;
      // The pending flag tells later rendering that the buffer size changed. ResetRenderingDevice
      // clears it again unless the device reset fails.
      m_bResizePending = true;

      InvalidateRenderTarget();
      if (bApplyDpiScaling)
      {
        width = DpiHelper.DipToPx(width, false);
        height = DpiHelper.DipToPx(height, true);
      }

      // The cast to int drops any fraction, so 100.6 pixels becomes 100.
      m_iTargetWidth = (int)width;
      m_iTargetHeight = (int)height;
      return false;
    }

    /// <summary>
    /// Resets the rendering device to the given pixel size. It returns true only when nothing threw
    /// and the active engine is DirectX9. A zero width or height records the size but skips the
    /// reset. A disposing or suspended chart returns false before touching the device.
    /// </summary>
    internal bool ResetRenderingDevice(int width, int height)
    {
      m_bDeviceResetRequested = true;
      FreeDrawData(false);
      // The previous size is kept before it is overwritten, even when the reset below is skipped.
      m_iPreviousDeviceWidth = m_iDeviceWidth;
      m_iPreviousDeviceHeight = m_iDeviceHeight;

      m_iDeviceWidth = width;
      m_iDeviceHeight = height;

      if (m_bDisposing || m_bSuspended)
      {
        return false;
      }

      var bError = false;

      if (width != 0 && height != 0)
      {
        // Annotation images, background gradient, clear rectangle and the shared resource all
        // depend on the device, so they are released before the device is reset.
        DisposeAnnotationImages();

        DrawData.DisposeAndNull(ref m_drawDataBackgroundGradient);
        DrawData.DisposeAndNull(ref m_drawDataClearRectangle);

        ExtensionsClass.ReleaseSharedResource(this, ref m_iSharedResourceIndex);

        if (m_rd != null)
        {
          ReleaseDeviceResources(FreeDrawDataReason.DeviceReset);

          try
          {
            // When ResetDevice returns false, the whole engine is disposed and m_bOutOfRam is set.
            // bError stays false in this case, so the pending-resize flag is still cleared.
            if (!m_rd.ResetDevice(width, height, m_bUseAntialiasing))
            {
              DisposeRenderingEngine(true);

              m_bOutOfRam = true;
            }
            else if (m_rd != null)
            {
              // m_rd is checked again because a call made during the reset can dispose the engine
              // and null this field.
              m_rd.SetSizeChanged(true);
            }
          }
          catch (SharpDX.SharpDXException ex)
          {
            // Only an out-of-memory result is reported as a recoverable error. Every failure then
            // disposes the engine and flags the context to be set up again.
            if (ex.ResultCode == SharpDX.Result.OutOfMemory)
            {
              SendException(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, ex.Source, ex.Message, ex.StackTrace, false, ex);

            }

            // Reset context if something goes wrong
            DisposeRenderingEngine(true);

            // Set to reinitialize context
            InitializeSetContextError();

            bError = true;
          }
          catch
          {
            // Reset context if something goes wrong
            DisposeRenderingEngine(true);

            // Set to reinitialize context
            InitializeSetContextError();

            bError = true;
          }
        }

        if (m_reGDI != null)
        {
          // The GDI engine, if present, is reset to the same size and antialiasing setting.
          m_reGDI.ResetDevice(width, height, m_bUseAntialiasing);
        }

        ChartBackgroundUninitialize();

        if (m_viewXY != null)
        {
          // The XY layout is marked dirty so it is recomputed for the new device size.
          m_bLayoutDirty = true;
          m_viewXY.OnChartSizeChanged();
        }

        NotifyRenderSizeListener();
      }

      // A failed reset leaves the resize pending so it can be tried again later. A successful or
      // skipped reset clears it.
      m_bResizePending = bError;

      return !bError && m_activeEngine == ActiveEngine.DirectX9;
    }

    private void NotifyRenderSizeListener()
    {
      // The listener receives the device size in pixels, as stored by ResetRenderingDevice.
      if (m_renderSizeListener != null)
      {
        m_renderSizeListener.RenderingEngineSizeChanged(m_iDeviceWidth, m_iDeviceHeight);
      }
    }

    /// <summary>
    /// Builds a white rectangle covering the given size into m_drawDataClearRectangle. Only the
    /// DirectX9 and DirectX11 engines do this; with any other engine, or no engine, nothing
    /// happens.
    /// </summary>
    private void ProduceRectangleWhileResizing(int width, int height)
    {
      var pRect = new RectangleRD(0, 0, width, height);

      if (m_rd != null)
      {
        if (m_activeEngine == ActiveEngine.DirectX9 || m_activeEngine == ActiveEngine.DirectX11)
        {
          m_rd.MakeRectangle(pRect, 0, ColorRD.White, ColorRD.White, ref m_drawDataClearRectangle);
        }
      }

    }

    /// <summary>
    /// Frees draw data of the views, titles and rendering caches.
    /// </summary>
    /// <param name="bDisposeAll">Dispose also background and clear rectangle draw data.</param>
    internal void FreeDrawData(bool bDisposeAll = false)
    {
      // The cached draw data containers are freed through IDDContainer; the containers themselves
      // stay alive for reuse.
      if (m_cachedTitlesRD != null)
      {
        ((IDDContainer)m_cachedTitlesRD).FreeDrawData();
      }

      if (m_cachedArrowsRD != null)
      {
        ((IDDContainer)m_cachedArrowsRD).FreeDrawData();
      }

      if (m_cachedBackgroundRD != null)
      {
        ((IDDContainer)m_cachedBackgroundRD).FreeDrawData();
      }

      if (m_cachedShapesRD != null)
      {
        ((IDDContainer)m_cachedShapesRD).FreeDrawData();
      }

      if (m_cachedPolylinesRD != null)
      {
        ((IDDContainer)m_cachedPolylinesRD).FreeDrawData();
      }

      if (m_view3D != null)
      {
        // Views are told the reason is Resize unless bDisposeAll is set, in which case they get
        // All.
        m_view3D.FreeDrawData(bDisposeAll ? FreeDrawDataReason.All : FreeDrawDataReason.Resize);
      }

      if (m_viewXY != null)
      {
        m_viewXY.FreeDrawData(bDisposeAll ? FreeDrawDataReason.All : FreeDrawDataReason.Resize);
        m_viewXY.FreeAxesDrawData();
        m_viewXY.FreeLegendBoxDrawData();
        m_viewXY.FreeTitlesDrawData();
        m_viewXY.FreeAnnotationsDrawData();
        m_viewXY.FreeMarkersDrawData();

        if (m_viewXY.m_map != null)
        {
          m_viewXY.m_map.FreeDrawData(true);
        }

        // Persistent series layers lose their draw data here, so they are flagged to be rebuilt on
        // the next render.
        m_bPersistentLayersInvalidated = true;

        if (m_viewXY.m_listPersistentLayers != null)
        {
          var listPersistentLayers = m_viewXY.m_listPersistentLayers;

          foreach (var persistentLayer in listPersistentLayers ?? Enumerable.Empty<PersistentSeriesRenderingLayerBase>())
          {
            persistentLayer.FreeDrawData();
          }
        }
      }

      if (m_viewPolar != null)
      {
        m_viewPolar.FreeDrawData(bDisposeAll ? FreeDrawDataReason.All : FreeDrawDataReason.Resize);
        m_viewPolar.FreeLegendBoxDrawData();
        m_viewPolar.FreeTitlesDrawData();
      }

      if (m_viewSmith != null)
      {
        m_viewSmith.FreeDrawData(bDisposeAll ? FreeDrawDataReason.All : FreeDrawDataReason.Resize);
        m_viewSmith.FreeLegendBoxDrawData();
        m_viewSmith.FreeTitlesDrawData();
      }

      if (m_viewPie3D != null)
      {
        m_viewPie3D.FreeDrawData(bDisposeAll ? FreeDrawDataReason.All : FreeDrawDataReason.Resize);
        m_viewPie3D.FreeLegendBoxDrawData();
        m_viewPie3D.FreeTitlesDrawData();
      }

      FreeZoomingDrawData();
      FreeHorizontalScrollBarsDrawData();
      FreeVerticalScrollBarsDrawData();
      ChartBackgroundUninitialize();

      if (m_title != null)
      {
        m_title.FreeDrawData();
      }

      // A negative index means no shared resource is held, so nothing is released.
      if (0 <= m_iSharedResourceIndex)
      {
        ExtensionsClass.ReleaseSharedResource(this, ref m_iSharedResourceIndex);
      }

      // The background gradient, clear rectangle and fill background draw data are kept across
      // ordinary resizes and disposed only on a full release.
      if (bDisposeAll)
      {
        DrawData.DisposeAndNull(ref m_drawDataBackgroundGradient);
        DrawData.DisposeAndNull(ref m_drawDataClearRectangle);
        DrawData.DisposeAndNull(ref m_drawDataFillBackground);
      }

      DrawData.Dispose(m_mapDrawData);

      // The whole chain is null-checked because the background and its fill can be absent.
      if (m_cachedBackgroundRD != null && m_cachedBackgroundRD.Background != null && m_cachedBackgroundRD.Background.m_fill != null)
      {
        m_cachedBackgroundRD.Background.m_fill.ReleaseBitmapCache();
      }

      if (m_overlayRenderer != null)
      {
        // The overlay renderer gets None instead of Resize when this is not a full release.
        m_overlayRenderer.FreeDrawData(bDisposeAll ? FreeDrawDataReason.All : FreeDrawDataReason.None);
      }

      // When GetDirectX matches FeatureNumberViewPie3D, the engine is cast to RenderingEngine11
      // and its text buffers are cleared.
      if (m_rd != null && m_rd.GetDirectX() == FeatureNumberViewPie3D)
      {
        (m_rd as RenderingEngine11).ClearAllTextBuffers();
      }
    }

    #endregion

    #endregion

    #region Public API

    /// <summary>
    /// Frees all draw data and redraws the whole chart.
    /// </summary>
    public void FullRepaint()
    {
      // The current actual size is applied before anything is freed, so the rebuilt draw data
      // matches the control's present size.
      double width = this.ActualWidth;
      double height = this.ActualHeight;

      SetChartSize(width, height);

      if (m_viewXY != null)
      {
        m_viewXY.InvalidateLayout();
      }

      // A full release also drops the background and clear-rectangle draw data. Redraw then
      // rebuilds everything against the invalidated layout.
      FreeDrawData(true);
      ChartBackgroundUninitialize();
      Redraw();
    }

    #endregion
  }
}
