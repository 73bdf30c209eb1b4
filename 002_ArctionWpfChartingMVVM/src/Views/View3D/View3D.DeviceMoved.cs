/*
 * Routes pointer moves and wheel scrolls in a 3D chart view to the first element that takes them,
 * pans or zooms axes from the wheel, and rebuilds or checks view state after deserialization.
 * UserInteractiveDeviceMoved tries candidates in a fixed priority order and stops at the first
 * handler that returns true. The object stored in xmidx.hqqbf carries an ongoing interaction from
 * one event to the next. WheelScrolled either pans or zooms the axis under the pointer through
 * PanAxisByWheel and ZoomAxisByWheel, or forwards the scroll to the object in xmidz. yspxo and
 * ixlrq both compare list counts with cached counts in shared fields, so either one can consume a
 * count change before the other sees it.
 */
using System;
using SharpDX;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Annotations;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
  public partial class View3D : View3DBase
  {
    /// <summary>
    /// Device moved event handler. For Internal use.
    /// </summary>
    /// <param name="eventArguments">Event arguments. 
    /// The arguments that describe the reason of the event.</param>
    /// <param name="eventType">Event type. The enumeration that describes a 
    /// specific device event.</param>
    /// <param name="chart">LightningChart object.</param>
    /// <returns>Boolean: handled; True if the event has been processed 
    /// completely or False if the event has not been processed completely and 
    /// the default event implementation should be performed.</returns>
    protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments,
      UserInteractiveDeviceEventType eventType, LightningChart chart)
    {
      // Without a chart or xmhzi nothing can be hit-tested, so the move is reported as unhandled.
      if (chart == null || this.xmhzh == null)
        return false;

      // Holds the negation of the base class flag and is passed unchanged to each handler below
      // that takes it.
      bool areaIsOverGraph = !(base.m_bUserInteractiveDeviceIsOverGraph);

      // The position is truncated to whole pixels; the same mouseX and mouseY feed the legend box
      // hit tests further down.
      Arction.RenderingDefinitions.Double2 mousePosition = this.xmhzi.rdxmb;
      int mouseX = (int)mousePosition.X;
      int mouseY = (int)mousePosition.Y;
      // xmiky is recomputed on every move before anything else runs, because ixlri and the axis
      // tests use it later in this call and in WheelScrolled.
      this.xmiky = this.krkfm(new SharpDX.Vector2((float)mouseX, (float)mouseY));

      // The base view gets the first chance; if it consumes the move, no element of this view is
      // notified.
      bool viewHandled = base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

      if (viewHandled)
        return true;

      UserInteractiveObject deviceOnObj = null;

      #region Check if device over the object that has currently defined device interaction
      // hqqbf holds the object that took an earlier event; an object in an active state keeps
      // receiving moves before any other candidate is tested.
      if (this.xmidx.hqqbf is UserInteractiveObject)
      {
        //The device was over some object of this view and it has defined device interactions.

        UserInteractiveObject objDefDevInteract = this.xmidx.hqqbf
          as UserInteractiveObject;

        // Only states other than IdleOver, IdleNearby and Release count as an active interaction.
        // deviceOnObj is set so that later stages skip this object and do not handle it a second
        // time.
        if (objDefDevInteract.xmhzw != UserInteractiveObject.InteractionState.IdleOver &&
          objDefDevInteract.xmhzw != UserInteractiveObject.InteractionState.IdleNearby &&
          objDefDevInteract.xmhzw != UserInteractiveObject.InteractionState.Release)
        {
          //Check first if the device has been moved over the some UserInteractiveObject 
          // that currently has a defined device interaction.
          deviceOnObj = objDefDevInteract;

          // Axes, walls, 3D series, mesh models and volume models get the event type and
          // ryeax.wrncf. Any other object type uses the overload with a false flag.
          bool handled = false;
          if (objDefDevInteract is Arction.Wpf.ChartingMVVM.Axes.Axis3DBase)
            handled = this.HandleDeviceMoveAction(eventArguments, 
              eventType, objDefDevInteract, ryeax.wrncf);
          else if (objDefDevInteract is WallBase)
            handled = this.HandleDeviceMoveAction(eventArguments, 
              eventType, objDefDevInteract, ryeax.wrncf);
          else if (objDefDevInteract is Series3D.SeriesBase3D)
            handled = this.HandleDeviceMoveAction(eventArguments, 
              eventType, objDefDevInteract, ryeax.wrncf);
          else if (objDefDevInteract is MeshModel)
            handled = this.HandleDeviceMoveAction(eventArguments,
              eventType, objDefDevInteract, ryeax.wrncf);
          else if (objDefDevInteract is VolumeModel)
            handled = this.HandleDeviceMoveAction(eventArguments,
              eventType, objDefDevInteract, ryeax.wrncf);
          else
            handled = this.HandleDeviceMoveAction(eventArguments, 
              false, objDefDevInteract);

          // If the active object declines the move, the hold on it is released so the search below
          // can pick a new target.
          if (handled)
            return true;
          else
            this.xmidx.hqqbf = null;
        }
        else if (objDefDevInteract.xmhzw == UserInteractiveObject.InteractionState.IdleNearby)
        {
          // An object that has fallen back to IdleNearby no longer holds the interaction; it is
          // cleared and deviceOnObj stays null.
          this.xmidx.hqqbf = null;
        }
      }
      #endregion

      #region Notify objects if they have changed their interaction state (over, nearby, etc)
      //Chart title
      if (this.xmhzi.m_title.m_bVisible && this.xmhzi.m_title.m_bUserInteraction && deviceOnObj != this.xmhzi.m_title)
      {
        // The chart title is tried first among the idle elements, and only when it is visible,
        // interactive and not the object already handled above.
        bool handled = this.HandleDeviceMoveAction(eventArguments, 
          areaIsOverGraph, this.xmhzi.m_title);

        if (handled)
          return true;
      }

      // Horizontal scroll bars come next, followed by vertical ones; the first of them to report
      // handled ends the search.
      bool hsbHandled = this.HandleHorizontalScrollBarsDeviceMove(
        eventArguments, areaIsOverGraph,deviceOnObj);

      if (hsbHandled)
        return true;

      bool vsbHandled = this.HandleVerticalScrollBarsDeviceMove(
        eventArguments, areaIsOverGraph,deviceOnObj);

      if (vsbHandled)
        return true;          
      

      // The series list is built once and reused by the legend box, the series pass and the series
      // dimension logic below.
      var listAll = this.GetAll3DSeries();
      #region Legend box item's

      #region LegendBox title state update
      // xmicr and xmics are reset on every move whenever a legend box exists, even if it is hidden
      // or not interactive.
      if (m_legendBox3D != null)
      {
        m_legendBox3D.xmicr = null;
        m_legendBox3D.xmics = null;
      }
      #endregion

      #region Legend box

      if (this.m_legendBox3D != null)
      {
        // The legend box is skipped if it is hidden, not interactive, or is the object that
        // already took the move as deviceOnObj.
        if (this.m_legendBox3D.m_bVisible && this.m_legendBox3D.m_bUserInteraction && this.m_legendBox3D != deviceOnObj)
        {
          bool legendBoxStateChange = false;
          // When title state update is disabled, xmidd is left as it was; that is the only case in
          // which the IdleNearby block below can find it set.
          if (this.m_legendBox3D.LegendBoxTitleStateUpdateEnabled())
          {
            bool legendBoxTitleOver = false;
            // xmidd is cleared before the scan and set again only if an item is hit.
            this.m_legendBox3D.xmidd = false;

            // Each series is cast to LegendBoxObject; its uasih is the series whose xmian flag is
            // compared before and after the highlight calls.
            foreach (Series3D.SeriesBase3D seriesBase in listAll)
            {
              LegendBoxObject currentObject = ((LegendBoxObject)seriesBase);

              bool stateWas = false;
              bool stateNew = false;

              // If uasih is not a 3D series, stateWas and stateNew both stay false, so no
              // highlight update is made for that entry.
              Series3D.SeriesBase3D series = (currentObject.uasih as Series3D.SeriesBase3D);

              if (series != null)
              {
                stateWas = series.xmian;
                IHighlightingItemInt seriesAnimatable 
                  = series as IHighlightingItemInt;

                // Once one item is hit, legendBoxTitleOver stops hit testing for the rest. Only
                // the first hit item is highlighted, and every later item is set to false even if
                // it overlaps the pointer.
                if (!(legendBoxTitleOver) && currentObject.captx(mouseX,mouseY, this.m_legendBox3D,this))
                {
                  if (currentObject is IHighlightingItemInt)
                    ((IHighlightingItemInt)currentObject).ncfyi(true);

                  if(seriesAnimatable != null)
                    seriesAnimatable.ncfyj(true);

                  legendBoxStateChange = true;
                  legendBoxTitleOver = true;
                }
                else
                {
                  if (currentObject is IHighlightingItemInt)
                    ((IHighlightingItemInt)currentObject).ncfyi(false);

                  if (seriesAnimatable != null)
                    seriesAnimatable.ncfyj(false);

                  // A change of xmian caused by ncfyj(false) also counts as a legend state change,
                  // so a series losing its highlight still needs a redraw.
                  if (stateWas != series.xmian)
                    legendBoxStateChange = true;
                }

                stateNew = series.xmian;
              }
              // The legend box highlight is pushed only for series whose xmian flag actually
              // changed during this move.
              if (stateWas != stateNew)
              {
                this.UpdateLegendBoxItemHighlight(stateNew,series);
              }
            }

            // On a hit, the current xmhzw is copied into xmhzx, the box claims hqqbf if no object
            // holds it, xmhzy is set, and the move is consumed.
            if (legendBoxTitleOver)
            {
              this.m_legendBox3D.xmhzx = this.m_legendBox3D.xmhzw;
              this.m_legendBox3D.xmidd = true;
              
              if (this.xmidx.hqqbf == null)
                this.xmidx.hqqbf = this.m_legendBox3D;
              
              this.m_legendBox3D.xmhzy = true;
              return true;
            }
          }

          // When the legend box has dropped to IdleNearby with xmidd still set, every series
          // highlight is switched off so none stays lit after the pointer leaves.
          if (this.m_legendBox3D.xmidd && this.m_legendBox3D.xmhzw == UserInteractiveObject.InteractionState.IdleNearby)
          {
            foreach (Series3D.SeriesBase3D lbs in listAll)
            {
              Series3D.SeriesBase3D s = (((LegendBoxObject)lbs).uasih as Series3D.SeriesBase3D);

              if (s != null)
              {
                IHighlightingItemInt seriesAnimatable = s;
                if (seriesAnimatable != null)
                  seriesAnimatable.ncfyj(false);
              }
            }
            this.m_legendBox3D.xmidd = false;
          }

          // The legend box scroll bars are tried before the box itself. In both cases xmhzy is set
          // only if some item highlight changed.
          if (this.HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3D, eventArguments,
            areaIsOverGraph))
          {
            if (legendBoxStateChange)
              this.m_legendBox3D.xmhzy = true;
            return true;
          }
          else if (this.HandleDeviceMoveAction(eventArguments, areaIsOverGraph, this.m_legendBox3D))
          {
            if (legendBoxStateChange)
              this.m_legendBox3D.xmhzy = true;
            return true;
          }
          else if (legendBoxStateChange)
          {
            return true;
          }
        }
      }
      #endregion

      #endregion

      #region Annotations
      // Annotations are tried from the last in the list to the first; hidden ones and the active
      // object are skipped.
      for (int i = this.m_listAnnotations.Count - 1; i >= 0; i--)
      {
        Arction.Wpf.ChartingMVVM.Annotations.Annotation3D annotationCurrent 
          = this.m_listAnnotations[i];

        if (annotationCurrent.m_bVisible && annotationCurrent != deviceOnObj &&
          this.HandleDeviceMoveAction(eventArguments, areaIsOverGraph, annotationCurrent))
        {
          return true;
        }
      }
      #endregion

      //3d series animator
      UserInteractiveObject objID = this.ixlri(eventArguments, this.xmiky)
        as UserInteractiveObject;

      // objID is the object that ixlri picks at xmiky. It is offered the move with ryeax.wrncd
      // before any list pass, and on success xmidy is set to idle if it refers to a different
      // object.
      if (objID != null && this.HandleDeviceMoveAction(eventArguments, eventType, objID, ryeax.wrncd))
      {
        if (this.xmidy != null && this.xmidy != (object)objID)
          ViewBase.SetInteractiveObjectToIdle(this.xmidy as UserInteractiveObject);

        return true;
      }
 
      // In the passes that follow, the element equal to objID gets ryeax.wrncd and every other
      // element gets ryeax.wrnce.
      foreach (Series3D.SeriesBase3D serieCurrent in listAll)
      {
        ryeax direction = ryeax.wrnce;
        if (objID == serieCurrent)
          direction = ryeax.wrncd;

        if (serieCurrent.m_bVisible && serieCurrent != deviceOnObj &&
          this.HandleDeviceMoveAction(eventArguments, eventType, serieCurrent, direction))
        {
          return true;
        }
      }

      #region Model's

      #region Mesh models
      // Mesh models and then volume models follow the series; a null list skips its pass.
      if (this.m_listMeshModels != null)
      {
        System.Collections.Generic.IList<MeshModel> l 
          = m_listMeshModels;
        foreach (MeshModel meshModelCurrent 
          in l ?? ryeaq<MeshModel>.mkitd)
        {
          if (meshModelCurrent.m_bVisible && meshModelCurrent != deviceOnObj)
          {
            ryeax direction = ryeax.wrnce;
            if (objID == meshModelCurrent)
              direction = ryeax.wrncd;

            if (this.HandleDeviceMoveAction(eventArguments, eventType,
              meshModelCurrent, direction))
            {
              return true;
            }
          }
        }
      }
      #endregion

      #region Volume models
      if (this.m_listVolumeModels != null)
      {
        System.Collections.Generic.IList<VolumeModel> l 
          = m_listVolumeModels;
        foreach (VolumeModel volumeModelCurrent 
          in l ?? ryeaq<VolumeModel>.mkitd)
        {
          if (volumeModelCurrent.m_bVisible && 
            volumeModelCurrent != deviceOnObj)
          {
            ryeax direction = ryeax.wrnce;
            if (objID == volumeModelCurrent)
              direction = ryeax.wrncd;

            if (this.HandleDeviceMoveAction(eventArguments, eventType,
              volumeModelCurrent, direction))
            {
              return true;
            }
          }
        }
      }
      #endregion

      #endregion

      #region Titles
      // Axis titles always get ryeax.wrncf. GetInteractiveAxisTitles already filters out hidden,
      // non-interactive and excluded titles.
      foreach (Titles.AxisTitle3D axisTitleCurrent in this.GetInteractiveAxisTitles(deviceOnObj))
      {
        ryeax direction = ryeax.wrncf;

        if (this.HandleDeviceMoveAction(eventArguments, eventType, 
          axisTitleCurrent, direction))
        {
          return true;
        }
      }
      #endregion
      //walls
      foreach (WallBase wallCurrent in GetWalls())
      {
        // Walls and then Rectangle3D objects are tried last, using the same rule: wrncd for objID
        // and wrnce for the rest.
        ryeax direction = ryeax.wrnce;
        if (objID == wallCurrent)
          direction = ryeax.wrncd;

        if (wallCurrent.m_bVisible && wallCurrent != deviceOnObj && 
          this.HandleDeviceMoveAction(eventArguments, eventType, wallCurrent, direction))
        {
          return true;
        }
      }

      #region Rectangle3D's
      if (m_listRectangles != null)
      {
        System.Collections.Generic.IList<Rectangle3D> l = m_listRectangles;
        foreach (Rectangle3D r3d in l ?? ryeaq<Rectangle3D>.mkitd)
        {
          ryeax newAnimationDirection = ryeax.wrnce;
          if (objID == r3d)
            newAnimationDirection = ryeax.wrncd;

          if (r3d.m_bVisible && r3d != deviceOnObj &&
            this.HandleDeviceMoveAction(eventArguments, eventType, r3d, newAnimationDirection))
          {
            return true;
          }
        }
      }
      #endregion

      #endregion

      // No element consumed the move.
      return false;
    }

    /// <summary>
    /// Builds the list of hit-testable axis titles in the fixed order primary X, Y, Z and then
    /// secondary X, Y, Z. A title is included only if its axis is non-null and visible, the title
    /// exists, is visible and interactive, and is not excludedObject.
    /// </summary>
    private System.Collections.Generic.List<AxisTitle3D> GetInteractiveAxisTitles(
      UserInteractiveObject excludedObject)
    {
      // The capacity of 6 matches the six axes checked; the list can also be empty.
      System.Collections.Generic.List<Titles.AxisTitle3D> d 
        = new System.Collections.Generic.List<Titles.AxisTitle3D>(6);

      if (this.m_XAxisPrimary3D != null && 
        this.m_XAxisPrimary3D.m_bVisible && this.m_XAxisPrimary3D.Title != null)
      {
        Titles.AxisTitle3D at3d = (AxisTitle3D)this.m_XAxisPrimary3D.Title;
        if (at3d.m_bVisible && at3d.m_bUserInteraction && at3d != excludedObject)
          d.Add(at3d);
      }

      if (this.m_YAxisPrimary3D != null && 
        this.m_YAxisPrimary3D.m_bVisible && this.m_YAxisPrimary3D.Title != null)
      {
        Titles.AxisTitle3D at3d = (AxisTitle3D)this.m_YAxisPrimary3D.Title;
        if (at3d.m_bVisible && at3d.m_bUserInteraction && at3d != excludedObject)
          d.Add(at3d);
      }
      if (this.m_ZAxisPrimary3D != null && 
        this.m_ZAxisPrimary3D.m_bVisible && this.m_ZAxisPrimary3D.Title != null)
      {
        Titles.AxisTitle3D at3d = (AxisTitle3D)this.m_ZAxisPrimary3D.Title;
        if (at3d.m_bVisible && at3d.m_bUserInteraction && at3d != excludedObject)
          d.Add(at3d);
      }

      if (this.m_XAxisSecondary3D != null && 
        this.m_XAxisSecondary3D.m_bVisible && this.m_XAxisSecondary3D.Title != null)
      {
        Titles.AxisTitle3D at3d = (AxisTitle3D)this.m_XAxisSecondary3D.Title;
        if (at3d.m_bVisible && at3d.m_bUserInteraction && at3d != excludedObject)
          d.Add(at3d);
      }
      if (this.m_YAxisSecondary3D != null && 
        this.m_YAxisSecondary3D.m_bVisible && this.m_YAxisSecondary3D.Title != null)
      {
        Titles.AxisTitle3D at3d = (AxisTitle3D)this.m_YAxisSecondary3D.Title;
        if (at3d.m_bVisible && at3d.m_bUserInteraction && at3d != excludedObject)
          d.Add(at3d);
      }
      if (this.m_ZAxisSecondary3D != null && 
        this.m_ZAxisSecondary3D.m_bVisible && this.m_ZAxisSecondary3D.Title != null)
      {
        Titles.AxisTitle3D at3d = (AxisTitle3D)this.m_ZAxisSecondary3D.Title;
        if (at3d.m_bVisible && at3d.m_bUserInteraction && at3d != excludedObject)
          d.Add(at3d);
      }
      return d;
    }

    /// <summary>
    /// Forwards a highlight change for one series to the legend box through lhwen. A null series is
    /// ignored.
    /// </summary>
    private void UpdateLegendBoxItemHighlight(bool highlighted, 
      Series3D.SeriesBase3D series)
    {
      if (series != null)
      {
        // m_legendBox3D is not null-checked here; the caller in this file calls this only inside
        // the block where the legend box is non-null.
        this.m_legendBox3D.lhwen(highlighted, series);
      }
    }

    /// A wheel was scrolled.
    public override bool WheelScrolled(
      UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
    {
      // Unlike the move handler, this only needs a chart; xmhzi is read only when a wheel action
      // is configured.
      if (chart == null)
        return false;

      bool areaIsOverGraph = !(base.m_bUserInteractiveDeviceIsOverGraph);

      // With AxisWheelAction.None, the axis pan and zoom branch is skipped and the scroll goes
      // straight to the object dispatch below.
      if (this.m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
      {
        Arction.RenderingDefinitions.Double2 mousePosition = this.xmhzi.rdxmb;
        int mouseX = (int)mousePosition.X;
        int mouseY = (int)mousePosition.Y;
        this.xmiky = this.krkfm(new SharpDX.Vector2((float)mouseX, (float)mouseY));

        // Hit-testing repeats the move handler's path: the pixel position goes through krkfm into
        // xmiky and ixlri picks the object.
        var device = this.ixlri(eventArguments, this.xmiky)
          as UserInteractiveObject;

        // Only a 3D axis can be panned or zoomed by the wheel; any other hit object falls through
        // to the dispatch below.
        if (device != null && device is Axis3DBase)
        {
          Axis3DBase axis3d = (device as Axis3DBase);
          float t = 0f;
          // mkkfi must confirm the point against the axis. Otherwise nothing is panned or zoomed
          // and the scroll falls through.
          if (axis3d.mkkfi(this.xmiky, out t))
          {
            // A positive Delta counts as scrolling up; zero and negative deltas count as down.
            bool scrollUp = (0 < eventArguments.Delta);

            // Every wheel action that is applied stores the axis in xmidx.hqqbf and consumes the
            // event.
            if (this.m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan)
            {
              this.PanAxisByWheel(scrollUp, axis3d);
              this.xmidx.hqqbf = axis3d;
              return true;
            }
            else if (this.m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll)
            {
              // PanAll pans the primary and secondary axes that share the picked axis's dimension.
              // If the picked axis is none of the three types, nothing pans, but the event is
              // still consumed.
              if (axis3d is AxisX3D)
              {
                this.PanAxisByWheel(scrollUp, this.m_XAxisPrimary3D);
                this.PanAxisByWheel(scrollUp, this.m_XAxisSecondary3D);
              }
              else if (axis3d is AxisY3D)
              {
                this.PanAxisByWheel(scrollUp, this.m_YAxisPrimary3D);
                this.PanAxisByWheel(scrollUp, this.m_YAxisSecondary3D);
              }
              else if (axis3d is AxisZ3D)
              {
                this.PanAxisByWheel(scrollUp, this.m_ZAxisPrimary3D);
                this.PanAxisByWheel(scrollUp, this.m_ZAxisSecondary3D);
              }

              this.xmidx.hqqbf = axis3d;
              return true;
            }
            else if (this.m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom)
            {
              // The zoom anchor comes from mkkfk at the current pointer position.
              this.ZoomAxisByWheel(scrollUp, axis3d, axis3d.mkkfk(this.xmiky));
              this.xmidx.hqqbf = axis3d;
              return true;
            }
            else if (this.m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll)
            {
              // The anchor is computed once from the picked axis and reused for both axes of that
              // dimension.
              float position = axis3d.mkkfk(this.xmiky);
              if (axis3d is AxisX3D)
              {
                this.ZoomAxisByWheel(scrollUp, this.m_XAxisPrimary3D, position);
                this.ZoomAxisByWheel(scrollUp, this.m_XAxisSecondary3D, position);
              }
              else if (axis3d is AxisY3D)
              {
                this.ZoomAxisByWheel(scrollUp, this.m_YAxisPrimary3D, position);
                this.ZoomAxisByWheel(scrollUp, this.m_YAxisSecondary3D, position);
              }
              else if (axis3d is AxisZ3D)
              {
                this.ZoomAxisByWheel(scrollUp, this.m_ZAxisPrimary3D, position);
                this.ZoomAxisByWheel(scrollUp, this.m_ZAxisSecondary3D, position);
              }

              this.xmidx.hqqbf = axis3d;
              return true;
            }
          }
        }
      }

      // With no object in xmidz, the base class gets the scroll.
      if (this.xmidz == null && base.WheelScrolled(eventArguments, chart))
        return true;

      // When xmini is false and an object is stored in xmidz, that object decides whether it
      // reacts to the scroll.
      if (!(this.xmini) && this.xmidz != null)
      {
        Arction.Wpf.ChartingMVVM.UserInteractiveObject obj = this.xmidz;

        // An object reacts if it is in any state other than IdleOver or IdleNearby; an annotation
        // also reacts when its xmhzz flag is set.
        bool reactToEvent 
          = (obj.xmhzw != UserInteractiveObject.InteractionState.IdleOver && 
          obj.xmhzw != UserInteractiveObject.InteractionState.IdleNearby);

        if (obj is Annotations.Annotation3D)
        {
          reactToEvent |= (obj as Annotations.Annotation3D).xmhzz;
        }

        if (reactToEvent)
        {
          // The scroll is delivered with ryeax.wrncf and the WheelScrolled event type.
          obj.yspxp(eventArguments, 
            UserInteractiveDeviceEventType.WheelScrolled, ryeax.wrncf,
            false, areaIsOverGraph, false);

          // If the object ends up IdleNearby, the event is not consumed and this method returns
          // false without trying the base class.
          if (obj.xmhzw != UserInteractiveObject.InteractionState.IdleNearby)
          {
            if (this.xmidx.hqqbf == null)
              this.xmidx.hqqbf = obj;
            return true;
          }
        }
        else if (base.WheelScrolled(eventArguments, chart))
          return true;       
      }
      
      return false;
    }

    /// <summary>
    /// Shifts the axis range by 1% of its span without changing the span, and does nothing unless
    /// the axis allows both user interaction and mouse scrolling.
    /// </summary>
    private void PanAxisByWheel(bool scrollUp, 
      Axes.Axis3DBase axis)
    {
      if (!(axis.m_bUserInteraction && axis.m_bAllowMouseScrolling))
        return;
      // Scrolling up moves the range toward lower values. For example, 0..200 scrolled up gives
      // newMin -2 and a new range of -2..198.
      int ddir = scrollUp ? -1 : 1;

      double originalMin = axis.m_dMinimum;
      double originalMax = axis.m_dMaximum;

      double lenghtAxis = (axis.m_dMaximum - axis.m_dMinimum);
      double newMin = axis.m_dMinimum + 
        ddir * lenghtAxis / 100;

      // xmhzi.rdxns is raised under the rdxmj lock before SetRange and lowered under the same lock
      // afterwards, so the counter stays nonzero only while the range is being changed.
      object sync = xmhzi.rdxmj;

      bool lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(sync, 
          ref lockTaken);
        
        xmhzi.rdxns++;
      }
      finally
      {
        if (lockTaken)
          System.Threading.Monitor.Exit(sync);
      }

      axis.SetRange(newMin, newMin + lenghtAxis);

      // dcffd is called after the new range is set and is passed the range as it was before the
      // pan.
      axis.dcffd(originalMin, originalMax);

      sync = xmhzi.rdxmj;
      lockTaken = false;
      try
      {
        System.Threading.Monitor.Enter(sync, 
          ref lockTaken);
        
        xmhzi.rdxns--;
      }
      finally
      {
        if (lockTaken)
          System.Threading.Monitor.Exit(sync);
      }
    }

    /// <summary>
    /// Zooms one axis around position, which is a coordinate along the axis's dimension, and does
    /// nothing unless the axis allows both user interaction and mouse scaling.
    /// </summary>
    private void ZoomAxisByWheel(bool scrollUp, 
      Axes.Axis3DBase axis, double position)
    {
      if (!(axis.m_bUserInteraction && axis.m_bAllowMouseScaling))
        return;
      // Scrolling up divides the span by the zoom factor and scrolling down multiplies it. With a
      // factor of 2, a span of 100 becomes 50 or 200.
      double zoomFactor = this.m_zoomPanOptions.m_dZoomFactor;

      // lenghtZoomMax is the view's width, height or depth for the X, Y or Z dimension; any other
      // dimension falls back to depth.
      double lenghtZoomMax = 0;
      if (axis.m_dimension == AxisDimension3D.X)
        lenghtZoomMax = base.m_dimensions.m_dWidth;
      else if (axis.m_dimension == AxisDimension3D.Y)
        lenghtZoomMax = base.m_dimensions.m_dHeight;
      else
        lenghtZoomMax = base.m_dimensions.m_dDepth;

      // The midpoint of the dimension is the reference used to turn position into the fraction
      // pos.
      double mousePos = lenghtZoomMax / 2;

      double newMin = 0;
      double newMax = 0;

      double originalMin = axis.m_dMinimum;
      double originalMax = axis.m_dMaximum;

      // Linear axes compute the new range in value space. Every other scale type computes it in
      // position space and converts the ends through mkkeu.
      if (axis.m_scaleType == AxisScale3D.Linear)
      {
        // pos is the signed distance from the midpoint to the anchor, as a fraction of the
        // dimension length. With length 100 and position 30, pos is 0.2.
        double pos = (mousePos - position) / lenghtZoomMax;

        double lenghtAxis = axis.m_dMaximum - axis.m_dMinimum;
        // newMax minus newMin always equals lenghtZoomed, and the reversed branch only flips the
        // signs. With val 50, lenghtZoomed 50 and pos 0.2, newMin is 10 and newMax is 60.
        double lenghtZoomed = scrollUp ? lenghtAxis / zoomFactor : lenghtAxis * zoomFactor;
        double val = axis.mkkeu(position, lenghtZoomMax);

        if (axis.m_bReversed)
        {
          newMin = val + lenghtZoomed * (1 - pos);
          newMax = val - lenghtZoomed * (pos);
        }
        else
        {
          newMin = val - lenghtZoomed * (1 - pos);
          newMax = val + lenghtZoomed * pos;
        }

        object sync = xmhzi.rdxmj;
        bool lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(sync, ref lockTaken);
          xmhzi.rdxns++;
        }
        finally
        {
          if (lockTaken)
            System.Threading.Monitor.Exit(sync);
        }

        axis.SetRange(newMin, newMax);

        sync = xmhzi.rdxmj;
        lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(sync, ref lockTaken);
          xmhzi.rdxns--;
        }
        finally
        {
          if (lockTaken)
            System.Threading.Monitor.Exit(sync);
        }
      }
      else
      {
        // For non-linear scales, pos is computed the same way but the new span is measured in
        // position units before it is mapped to values.
        double pos = (mousePos - position) / lenghtZoomMax;

        double scaleF = scrollUp ? 1 / zoomFactor : zoomFactor;
        double newLenght = lenghtZoomMax * scaleF;
        // With length 100, position 30 and scaleF 0.5, pos is 0.2, the new length is 50, newPos is
        // -10 and endPos is 40.
        double newPos = position - (1 - pos) * newLenght;
        double endPos = newPos + newLenght;
        newMin = axis.mkkeu(newPos, lenghtZoomMax);
        newMax = axis.mkkeu(endPos, lenghtZoomMax);

        object sync = xmhzi.rdxmj;
        bool lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(sync, ref lockTaken);
          xmhzi.rdxns++;
        }
        finally
        {
          if (lockTaken)
            System.Threading.Monitor.Exit(sync);
        }
        
        // For a reversed axis the converted ends are swapped before they are passed to SetRange.
        if (!(axis.m_bReversed))
          axis.SetRange(newMin, newMax);
        else
          axis.SetRange(newMax, newMin);

        sync = xmhzi.rdxmj;
        lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(sync, ref lockTaken);
          xmhzi.rdxns--;
        }
        finally
        {
          if (lockTaken)
            System.Threading.Monitor.Exit(sync);
        }
      }
    }

    /// <summary>
    /// The runtime calls this after deserialization, and it recreates the wall lists, the zoom and
    /// interaction helper values and xmimw from scratch.
    /// </summary>
    [OnDeserialized()]
    protected void OnDeserialized(StreamingContext context)
    {
      // Both wall lists start empty; only xmilz is filled below.
      this.xmily = new System.Collections.Generic.List<WallBase>();
      this.xmilz = new System.Collections.Generic.List<WallBase>();

      //Initialize
      #region Initialize

      this.xmimk = default(Arction.RenderingDefinitions.ZoomBoxStyle);
      this.xmiml = new SharpDX.Vector3(0.0f, 0.0f, 0.0f);
      this.xmimm = new SharpDX.Vector3(0.0f, 0.0f, 0.0f);
      this.xmimp = UserInteractiveDeviceButtonAction3D.None;
      // xmimq starts at Double.MinValue in every coordinate, not at the origin used for xmimx and
      // xmimy.
      this.xmimq = new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);

      this.xmimx = new PointDouble3D();
      this.xmimy = new PointDouble3D();

      //Others
      this.xmimw = new ryedq(this, this.m_frameBoxInt);
      #endregion

      #region additional post processing

      // xmilz receives the six walls in the order bottom, top, left, right, back, front.
      this.xmilz.Add(this.m_wallBottom);
      this.xmilz.Add(this.m_wallTop);
      this.xmilz.Add(this.m_wallLeft);
      this.xmilz.Add(this.m_wallRight);
      this.xmilz.Add(this.m_wallBack);
      this.xmilz.Add(this.m_wallFront);

      // Each wall is then given this view through yspxo.
      m_wallBottom.yspxo(this);
      m_wallTop.yspxo(this);
      m_wallLeft.yspxo(this);
      m_wallRight.yspxo(this);
      m_wallFront.yspxo(this);
      m_wallBack.yspxo(this);
      #endregion
    }

    /// <summary>
    /// Attaches this view to its parent through the base class, then calls yspxo(this) on every
    /// child. The results are OR-ed, so the method returns true if any child or the base call
    /// returns true.
    /// </summary>
    internal override bool yspxo(IChartNodeInt parent)
    {
      // |= always evaluates its right-hand side, so every child's yspxo runs even after an earlier
      // one has returned true.
      var dirtyRegionRes = base.yspxo(parent);

      if (m_zoomPanOptions != null)
        dirtyRegionRes |= this.m_zoomPanOptions.yspxo(this);

      if (this.m_XAxisPrimary3D != null)
        dirtyRegionRes |= this.m_XAxisPrimary3D.yspxo(this);

      if (this.m_XAxisSecondary3D != null)
        dirtyRegionRes |= this.m_XAxisSecondary3D.yspxo(this);

      if (this.m_YAxisPrimary3D != null)
        dirtyRegionRes |= this.m_YAxisPrimary3D.yspxo(this);

      if (this.m_YAxisSecondary3D != null)
        dirtyRegionRes |= this.m_YAxisSecondary3D.yspxo(this);

      if (this.m_ZAxisPrimary3D != null)
        dirtyRegionRes |= this.m_ZAxisPrimary3D.yspxo(this);

      if (this.m_ZAxisSecondary3D != null)
        dirtyRegionRes |= this.m_ZAxisSecondary3D.yspxo(this);

      if (this.m_wallBottom != null)
        dirtyRegionRes |= this.m_wallBottom.yspxo(this);

      if (this.m_wallTop != null)
        dirtyRegionRes |= this.m_wallTop.yspxo(this);

      if (this.m_wallLeft != null)
        dirtyRegionRes |= this.m_wallLeft.yspxo(this);

      if (this.m_wallRight != null)
        dirtyRegionRes |= this.m_wallRight.yspxo(this);

      if (this.m_wallFront != null)
        dirtyRegionRes |= this.m_wallFront.yspxo(this);

      if (this.m_wallBack != null)
        dirtyRegionRes |= this.m_wallBack.yspxo(this);

      if (this.xmimw != null)
        dirtyRegionRes |= this.xmimw.yspxo(this);

      System.Collections.Generic.List<Series3D.SeriesBase3D> seriesArrayAll 
        = this.GetAll3DSeries();

      foreach (Series3D.SeriesBase3D serieCurrent in seriesArrayAll)
      {
        dirtyRegionRes |= serieCurrent.yspxo(this);
      }

      // A change in the mesh model, volume model or rectangle count forces a true result and
      // refreshes xmimf, xmimg or xmimh; a null list counts as 0. ixlrq shares these three fields.
      int numMeshModelsCount = (this.m_listMeshModels != null) ?
        this.m_listMeshModels.Count : 0;

      if (this.xmimf != numMeshModelsCount)
      {
        dirtyRegionRes = true;
        this.xmimf = numMeshModelsCount;
      }

      if (this.m_listMeshModels != null)
      {
        System.Collections.Generic.IList<MeshModel> l = m_listMeshModels;
        foreach (MeshModel modelCurrent in l ?? 
          ryeaq<MeshModel>.mkitd)
        {
          if (modelCurrent != null)
            dirtyRegionRes |= modelCurrent.yspxo(this);
        }
      }

      int numVolumeModelsCount = (this.m_listVolumeModels != null) ?
        this.m_listVolumeModels.Count : 0;

      if (this.xmimg != numVolumeModelsCount)
      {
        dirtyRegionRes = true;
        this.xmimg = numVolumeModelsCount;
      }

      if (this.m_listVolumeModels != null)
      {
        System.Collections.Generic.IList<VolumeModel> l = m_listVolumeModels;
        foreach (VolumeModel modelCurrent in l ?? ryeaq<VolumeModel>.mkitd)
        {
          if (modelCurrent != null)
            dirtyRegionRes |= modelCurrent.yspxo(this);
        }
      }

      int numColorBandsCount = (this.m_listRectangles != null) ?
        this.m_listRectangles.Count : 0;

      if (this.xmimh != numColorBandsCount)
      {
        dirtyRegionRes = true;
        this.xmimh = numColorBandsCount;
      }

      if (this.m_listRectangles != null)
      {
        System.Collections.Generic.IList<Rectangle3D> l = m_listRectangles;
        foreach (Rectangle3D r3d in l ?? ryeaq<Rectangle3D>.mkitd)
        {
          if (r3d != null)
            dirtyRegionRes |= r3d.yspxo(this);
        }
      }

      if (this.m_listAnnotations != null)
      {
        System.Collections.Generic.IList<Annotations.Annotation3D> l 
          = m_listAnnotations;
        foreach (Annotations.Annotation3D annoCurrent 
          in l ?? ryeaq<Annotations.Annotation3D>.mkitd)
        {
          if (annoCurrent != null)
            dirtyRegionRes |= annoCurrent.yspxo(this);
        }
      }

      if (this.m_listPolygons != null)
      {
        System.Collections.Generic.IList<Polygon3D> l = m_listPolygons;
        foreach (Polygon3D pShape in l ?? ryeaq<Polygon3D>.mkitd)
        {
          if (pShape != null)
            dirtyRegionRes |= pShape.yspxo(this);
        }
      }

      if (this.m_legendBox3D != null)
        dirtyRegionRes |= this.m_legendBox3D.yspxo(this);

      // If the series count differs from m_listPreviousSeriesCount, hvgew and wxqfn run when the
      // legend box is visible, mtqmq(false) always runs, and the new count is stored.
      int numSeriesCount = seriesArrayAll.Count;
      if (numSeriesCount != this.m_listPreviousSeriesCount)
      {
        if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible)
        {
          this.hvgew();
          this.wxqfn();
        }
        this.mtqmq(false);
        this.m_listPreviousSeriesCount = numSeriesCount;
      }

      return dirtyRegionRes;
    }

    /// <summary>
    /// Returns true if any tracked list count differs from its cached value, and updates each cache
    /// it finds changed. A null list counts as 0, so a list going from 3 items to null gives true
    /// and caches 0.
    /// </summary>
    internal bool ixlrq()
    {
      bool dirtyRegionRes = false;

      // Bar, point-line, surface grid, surface mesh and waterfall series, annotations, models,
      // rectangles and lights each have their own cached count field.
      if (this.xmime != 
        ((this.m_listBarSeries3D != null) ? this.m_listBarSeries3D.Count : 0))
      {
        dirtyRegionRes = true;
        this.xmime = 
          ((this.m_listBarSeries3D != null) ? this.m_listBarSeries3D.Count : 0);
      }

      int cnt = (this.m_listPointLineSeries3D != null) ? 
        this.m_listPointLineSeries3D.Count : 0;
      if (this.xmimd != cnt)
      {
        dirtyRegionRes = true;
        this.xmimd = cnt;
      }

      cnt = (this.m_listSurfaceGridSeries3D == null) ? 0 : 
        this.m_listSurfaceGridSeries3D.Count;
      if (this.xmimb != cnt)
      {
        dirtyRegionRes = true;
        this.xmimb = cnt;
      }

      cnt = (this.m_listSurfaceMeshSeries3D == null) ? 0 : 
        this.m_listSurfaceMeshSeries3D.Count;
      if (this.xmima != cnt)
      {
        dirtyRegionRes = true;
        this.xmima = cnt;
      }

      cnt = (this.m_listWaterfallSeries3D == null) ? 0 : 
        this.m_listWaterfallSeries3D.Count;
      if (this.xmimc != cnt)
      {
        dirtyRegionRes = true;
        this.xmimc = cnt;
      }

      cnt = (this.m_listAnnotations == null) ? 0 : 
        this.m_listAnnotations.Count;
      if (this.xmiix != cnt)
      {
        dirtyRegionRes = true;
        this.xmiix = cnt;
      }

      int numMeshModelsCount = (this.m_listMeshModels != null) ? 
        this.m_listMeshModels.Count : 0;
      if (this.xmimf != numMeshModelsCount)
      {
        dirtyRegionRes = true;
        this.xmimf = numMeshModelsCount;
      }

      int numVolumeModelsCount = (this.m_listVolumeModels != null) ? 
        this.m_listVolumeModels.Count : 0;
      if (this.xmimg != numVolumeModelsCount)
      {
        dirtyRegionRes = true;
        this.xmimg = numVolumeModelsCount;
      }

      int numColorBandsCount = (this.m_listRectangles != null) ? 
        this.m_listRectangles.Count : 0;
      if (this.xmimh != numColorBandsCount)
      {
        dirtyRegionRes = true;
        this.xmimh = numColorBandsCount;
      }

      int numLightsCount = (this.m_listLights != null) ?
        this.m_listLights.Count : 0;
      if (this.xminb != numLightsCount)
      {
        dirtyRegionRes = true;
        this.xminb = numLightsCount;
      }

      return dirtyRegionRes;
    }

    /// <summary>
    /// Calls the base implementation first, then records the starting ranges of two primary axes in
    /// the A and B fields, chosen by xmine.
    /// </summary>
    internal override void krkgi(int x, int y, 
      UserInteractiveDeviceButtonAction3D action)
    {
      base.krkgi(x, y, action);
      // The switch reads xmine, not the action parameter. Pan and PanPrimaryXZ store X and Z,
      // PanPrimaryXY stores X and Y, and PanPrimaryYZ stores Y and Z; any other value stores
      // nothing.
      switch (this.xmine)
      {
        case Arction.Wpf.ChartingMVVM.UserInteractiveDeviceButtonAction3D.PanPrimaryXZ:
        case Arction.Wpf.ChartingMVVM.UserInteractiveDeviceButtonAction3D.Pan:
          this.m_rangePanOrZoomStartAMin = this.m_XAxisPrimary3D.m_dMinimum;
          this.m_rangePanOrZoomStartAMax = this.m_XAxisPrimary3D.m_dMaximum;

          this.m_rangePanOrZoomStartBMin = this.m_ZAxisPrimary3D.m_dMinimum;
          this.m_rangePanOrZoomStartBMax = this.m_ZAxisPrimary3D.m_dMaximum;
          break;
        case Arction.Wpf.ChartingMVVM.UserInteractiveDeviceButtonAction3D.PanPrimaryXY:
          this.m_rangePanOrZoomStartAMin = this.m_XAxisPrimary3D.m_dMinimum;
          this.m_rangePanOrZoomStartAMax = this.m_XAxisPrimary3D.m_dMaximum;

          this.m_rangePanOrZoomStartBMin = this.m_YAxisPrimary3D.m_dMinimum;
          this.m_rangePanOrZoomStartBMax = this.m_YAxisPrimary3D.m_dMaximum;
          break;
        case Arction.Wpf.ChartingMVVM.UserInteractiveDeviceButtonAction3D.PanPrimaryYZ:
          this.m_rangePanOrZoomStartAMin = this.m_YAxisPrimary3D.m_dMinimum;
          this.m_rangePanOrZoomStartAMax = this.m_YAxisPrimary3D.m_dMaximum;

          this.m_rangePanOrZoomStartBMin = this.m_ZAxisPrimary3D.m_dMinimum;
          this.m_rangePanOrZoomStartBMax = this.m_ZAxisPrimary3D.m_dMaximum;
          break;
        default:
          break;
      }
    }
  }
}
