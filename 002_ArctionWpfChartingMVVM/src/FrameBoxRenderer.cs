/*
 * Builds the frame box outline of a 3D view as cached draw data and draws it on each render.
 * Render rebuilds the data when the base class reports a pending update or nothing is cached, then
 * draws whatever is cached. CreateDrawData requires the owner to be a View3D and the settings to
 * be a FrameBox. For style Off it leaves nothing cached. FreeDrawData and Dispose drop the cache,
 * so the next Render rebuilds it.
 */
using System;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Views.View3D;

/// <summary>
/// Renders the FrameBox of a 3D view.
/// </summary>
internal class FrameBoxRenderer : UiSettingsRendererBase
{
    /// <summary>
    /// Cached outline geometry, or null when it is not yet built, has been freed, or the style is
    /// Off.
    /// </summary>
    private DrawData m_drawData;

    /// <summary>
    /// Constructor.
    /// </summary>
    public FrameBoxRenderer() : this(null, null)
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public FrameBoxRenderer(IChartNode owner, FrameBox frameBox) : base(owner, frameBox)
    {
    }

    /// <summary>
    /// Free resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The draw data is disposed only on the disposing path, but the field is cleared on both
        // paths.
        if (disposing && m_drawData != null)
            m_drawData.Dispose();
        m_drawData = null;
        base.Dispose(disposing);
    }

    /// <summary>
    /// Draws the FrameBox, creating its draw data when needed.
    /// </summary>
    internal override void Render(IRenderingEngine engine)
    {
        // With style Off, nothing is cached, so every Render calls CreateDrawData again, which
        // clears the update request and returns.
        if (NeedsUpdate || m_drawData == null)
            CreateDrawData(engine);
        // This null check covers the Off case, where CreateDrawData returns without building
        // anything.
        if (m_drawData != null)
            engine.DrawWithDrawData(m_drawData);
    }

    /// <summary>
    /// Frees the draw data.
    /// </summary>
    internal override void FreeDrawData()
    {
        DrawData.Dispose(m_drawData);
        // A null field makes the next Render rebuild the outline from the current settings.
        m_drawData = null;
    }

    /// <summary>
    /// Return string that describes this.
    /// </summary>
    public override string ToString()
    {
        return string.Empty;
    }

    private void CreateDrawData(IRenderingEngine engine)
    {
        // The owner is checked before the old data is released, so a bad owner throws and leaves
        // the previous cache in place.
        if (!(Owner is View3D))
            throw new ArgumentException();
        if (m_drawData != null)
            m_drawData.Dispose();
        m_drawData = null;
        FrameBox frameBox = Settings as FrameBox;
        if (frameBox == null)
            throw new ArgumentException();
        // With style Off, the update request is cleared and m_drawData stays null, so nothing is
        // drawn.
        if (frameBox.Style == FrameBox.FrameBoxStyle.Off)
        {
            ClearUpdateRequest();
            return;
        }
        View3D view = Owner as View3D;
        PointFloat3D origin = new PointFloat3D(0f, 0f, 0f);
        // The box runs from the origin to the view's dimensions, cast from double to float. For
        // example, a width, height and depth of 100, 60 and 80 give corners (0,0,0) and
        // (100,60,80).
        SizeFloat3D size = new SizeFloat3D((float)view.m_dimensions.m_dWidth, (float)view.m_dimensions.m_dHeight, (float)view.m_dimensions.m_dDepth);
        RectFloat3D box = new RectFloat3D(origin, size);
        DrawData drawData = view.MakeBoxBordersDrawData(box, frameBox.UCLineColor);
        m_drawData = drawData;
        // The request is cleared only after new data is stored, so a throw above leaves the update
        // pending.
        ClearUpdateRequest();
    }
}
