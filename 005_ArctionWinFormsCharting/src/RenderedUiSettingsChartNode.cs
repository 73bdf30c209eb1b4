/// <summary>
/// An abstract UI-settings node that answers eexdt.wowtj by calling UpdateDrawData with the given
/// rendering engine, so each derived class implements that method. Both constructors pass the owner
/// and settings to the base.
/// </summary>
internal abstract class RenderedUiSettingsChartNode : UiSettingsChartNode, eexdt
{
	internal abstract void UpdateDrawData(Arction.RenderingEngine.IRenderingEngine engine);

	internal RenderedUiSettingsChartNode() : this((Arction.WinForms.Charting.IChartNode)null, (Arction.WinForms.Charting.IUiSettings)null)
	{
           
	}

	internal RenderedUiSettingsChartNode(Arction.WinForms.Charting.IChartNode owner, Arction.WinForms.Charting.IUiSettings settings) : base(owner, settings)
	{
           
	}

	void eexdt.wowtj(Arction.RenderingEngine.IRenderingEngine engine)
	{
		UpdateDrawData(engine);
	}
}
