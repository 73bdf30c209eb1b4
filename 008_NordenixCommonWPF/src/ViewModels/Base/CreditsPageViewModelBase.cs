/*
 * Base for pages that contribute a credit count; UpdateTotalCredits raises
 * TotalCreditsChangedEvent so listeners can re-read GetPageCredits.
 */
using System;

namespace Nordenix.Common.WPF.ViewModels.Base;

public abstract class CreditsPageViewModelBase : NordenixViewModelBase
{
    public event EventHandler TotalCreditsChangedEvent;

    public abstract int GetPageCredits();
    
    public void UpdateTotalCredits()
    {
        TotalCreditsChangedEvent?.Invoke(this, EventArgs.Empty);
    }
}
