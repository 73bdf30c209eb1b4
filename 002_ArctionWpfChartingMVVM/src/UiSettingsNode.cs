/*
 * A chart node that listens to one IUiSettings and keeps a changed flag for it. Assigning
 * AttachedUiSettings unregisters from the old settings with xnoeg, registers with the new ones
 * with xnoef, sets the flag and calls OnUiSettingsChanged. A ugrhi notification from the settings
 * does the same. The flag starts true and is cleared only through ResetUiSettingsChanged, and
 * OnUiSettingsChanged calls xmhzi.csmlp(0u) when xmhzi is non-null.
 */
using Arction.Wpf.ChartingMVVM;

abstract class UiSettingsNode : ChartNode, ryeae, IDDContainer
{
    Arction.Wpf.ChartingMVVM.IUiSettings m_uiSettings;

    abstract internal void FreeDrawData();

    internal UiSettingsNode()
        : this((IChartNode)null, (Arction.Wpf.ChartingMVVM.IUiSettings)null)
    {
    }

    bool m_bUiSettingsChanged = true;

    /// <summary>
    /// Assigns through the property setter so that the settings passed in register this node as a
    /// listener.
    /// </summary>
    internal UiSettingsNode(IChartNode owner, IUiSettings uiSettings) : base(owner)
    {
        AttachedUiSettings = uiSettings;
    }

    protected override void Dispose(bool disposing)
    {
        m_uiSettings = null;
        base.Dispose(disposing);
    }

    internal Arction.Wpf.ChartingMVVM.IUiSettings AttachedUiSettings
    {
        get
        {
            return m_uiSettings;
        }
        set
        {
            // Assigning the same settings again returns before the flag or the callback is
            // touched.
            if (m_uiSettings == value)
                return;
            if (m_uiSettings != null)
            {
                m_uiSettings.xnoeg(this);
            }
            m_uiSettings = value;
            if (m_uiSettings != null)
            {
                m_uiSettings.xnoef(this);
            }
            m_bUiSettingsChanged = true;
            OnUiSettingsChanged();
        }
    }

    internal bool UiSettingsChanged
    {
        get
        {
            return m_bUiSettingsChanged;
        }
    }

    /// <summary>
    /// Does nothing while the flag is already set, so repeated marks call OnUiSettingsChanged only
    /// once until ResetUiSettingsChanged clears it; ugrhi calls it every time.
    /// </summary>
    internal void MarkUiSettingsChanged()
    {
        if (m_bUiSettingsChanged)
            return;
        m_bUiSettingsChanged = true;
        OnUiSettingsChanged();
    }

    protected void ResetUiSettingsChanged()
    {
        m_bUiSettingsChanged = false;
    }

    void IDDContainer.FreeDrawData()
    {
        FreeDrawData();
    }

    void ryeae.ugrhi(Arction.Wpf.ChartingMVVM.IUiSettings uiSettings)
    {
        m_bUiSettingsChanged = true;
        OnUiSettingsChanged();
    }

    protected virtual void OnUiSettingsChanged()
    {
        if (null != xmhzi)
            xmhzi.csmlp(0u);
    }
}
