/// <summary>
/// A chart node that listens to an IUiSettings object and tracks whether its settings changed.
/// Assigning a different Settings instance unsubscribes from the old object and subscribes to the
/// new one. It then sets the changed flag and calls OnSettingsChanged, which by default sends
/// NotifyChanged up the node chain; a settings callback does the same. The flag starts true,
/// derived code clears it with ClearSettingsChanged, and MarkSettingsChanged raises
/// OnSettingsChanged only when the flag was clear.
/// </summary>
internal abstract class UiSettingsChartNode : Arction.WinForms.Charting.ChartNode, eexdr, Arction.WinForms.Charting.IDDContainer
{
	internal abstract void FreeDrawData();

	internal UiSettingsChartNode() : this((Arction.WinForms.Charting.IChartNode)null, (Arction.WinForms.Charting.IUiSettings)null)
	{
           
	}

	private bool m_bSettingsChanged = true;

	internal UiSettingsChartNode(Arction.WinForms.Charting.IChartNode owner, Arction.WinForms.Charting.IUiSettings settings) : base(owner)
	{
		Settings = settings;
	}

	protected override void Dispose(bool disposing)
	{
		m_uiSettings = null;
		base.Dispose(disposing);
	}

	private Arction.WinForms.Charting.IUiSettings m_uiSettings;
	internal Arction.WinForms.Charting.IUiSettings Settings
	{
		get
		{
			return m_uiSettings;
		}
		set
		{
			if ((object)m_uiSettings == (object)value)
			{
				return;
			}
			if (m_uiSettings != null)
			{
				m_uiSettings.epcjo(this);
			}
			m_uiSettings = value;
			if (m_uiSettings != null)
			{
				m_uiSettings.epcjn(this);
			}
			m_bSettingsChanged = true;
			OnSettingsChanged();
		}
	}

	internal bool SettingsChanged
	{
		get
		{
			return m_bSettingsChanged;
		}
	}

	internal void MarkSettingsChanged()
	{
		if (m_bSettingsChanged)
		{
			return;
		}
		m_bSettingsChanged = true;
		OnSettingsChanged();
	}

	protected void ClearSettingsChanged()
	{
		m_bSettingsChanged = false;
	}

	void Arction.WinForms.Charting.IDDContainer.FreeDrawData()
	{
		FreeDrawData();
	}

	void eexdr.nugdr(Arction.WinForms.Charting.IUiSettings settings)
	{
		m_bSettingsChanged = true;
		OnSettingsChanged();
	}

	protected virtual void OnSettingsChanged()
	{
		NotifyChanged(this, this, 0u, null);
	}
}
