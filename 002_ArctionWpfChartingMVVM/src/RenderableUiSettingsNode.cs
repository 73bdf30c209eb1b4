/*
 * Makes a UiSettingsNode drawable: the explicit ryeag.rqlrl implementation passes the engine on to
 * the subclass's abstract Render.
 */
using Arction.Wpf.ChartingMVVM;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;

abstract class RenderableUiSettingsNode : UiSettingsNode, ryeag
{
    abstract internal void Render(IRenderingEngine engine);


    internal RenderableUiSettingsNode()
        : this((IChartNode)null, (IUiSettings)null)
    {
    }

    internal RenderableUiSettingsNode(IChartNode owner, IUiSettings uiSettings)
        : base(owner, uiSettings)
    {
    }

    void ryeag.rqlrl(IRenderingEngine engine)
    {
        Render(engine);
    }
}
