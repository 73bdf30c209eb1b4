/*
 * Shared base for docked components. It holds template width and height that notify bindings only
 * on a real change, minimum sizes that default to 0 and empty activation and invalidation hooks.
 * It also provides a RenderingComplete event that subclasses raise through OnRenderingComplete.
 */
using System;

namespace Nordenix.Common.WPF.ViewModels.Base;

public abstract class NordenixDockingComponentBase : NordenixViewModelBase, IDockingComponent
{
    public abstract string Header
    {
        get;
    }

    private double _templateWidth;
    public double TemplateWidth
    {
        get => _templateWidth;
        set
        {
            // An exact double comparison; assigning the current value raises no PropertyChanged.
            if (_templateWidth == value) return;
            _templateWidth = value;
            RaisePropertyChanged();
        }
    }

    private double _templateHeight;
    public double TemplateHeight
    {
        get => _templateHeight;
        set
        {
            if (_templateHeight == value) return;
            _templateHeight = value;
            RaisePropertyChanged();
        }
    }
        
    public virtual double MinRequiredTemplateWidth => 0;

    public virtual double MinRequiredTemplateHeight => 0;

    public virtual void ActivateView(bool firstActivation)
    {
    }

    public virtual void DeActivateView()
    { 
    }

    public event EventHandler<EventArgs> RenderingComplete;
    protected void OnRenderingComplete(EventArgs e)
    {
        RenderingComplete?.Invoke(this, e);
    }

    public virtual void InvalidatePage()
    {
    }
}
