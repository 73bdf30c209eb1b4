/*
 * Document view model whose availability depends on two view-manager flags: whether the manager is
 * live and whether it is in recording mode. Activation calls InvalidatePage the first time and
 * RefreshPage after that. Both methods raise change notifications for IsComponentAvailable and
 * PageUnAvailabilityMessage, so bindings re-read them.
 */
using System;
using Zalbezo.Common.WPF.Models;
using Nordenix.Common.WPF.Models.ViewManagers.Base;

namespace Nordenix.Common.WPF.ViewModels.Base;

public class NordenixCommonDocumentComponent<TViewManager> : NordenixCommonDockingComponent<TViewManager>, IDocumentComponent
    where TViewManager : NFViewManagerBase 
{

    public bool PassComponentAvailable
    {
        get;
        set;
    }

    /// <summary>
    /// isLiveManager is a nullable flag: null throws, true gives false and false gives true.
    /// </summary>
    protected virtual bool IsForAnalysis
    {
        get
        {
            if (ViewManager.isLiveManager == null)
            {
                throw new Exception("Not relevant");
            }
            return !(bool)ViewManager.isLiveManager;
        }
    }

    public override void InvalidatePage()
    {
        base.InvalidatePage();
        RaisePropertyChanged("IsComponentAvailable");
        RaisePropertyChanged("PageUnAvailabilityMessage");
    }

    public virtual void RefreshPage()
    {
        RaisePropertyChanged("IsComponentAvailable");
        RaisePropertyChanged("PageUnAvailabilityMessage");
    }

    /// <summary>
    /// Example: a live manager (isLiveManager true) makes IsForAnalysis false, so the page is
    /// available only while recording; an analysis manager reverses this. A null isLiveManager
    /// throws through IsForAnalysis.
    /// </summary>
    public virtual bool IsComponentAvailable {
        get
        {
            // ViewManagers are not created yet..
            if (ViewManager == null) return false;

            if (IsForAnalysis)
            {
                return ViewManager.IsRecordingMode == false;
            }
            else
            {
                return ViewManager.IsRecordingMode;
            }
        }
    }

    /// <summary>
    /// Unlike IsComponentAvailable, this getter has no null check, so it needs ViewManager to be
    /// set.
    /// </summary>
    public virtual string PageUnAvailabilityMessage
    {
        get
        {
            if (ViewManager.IsRecordingMode == false) 
            {
                return "The analysis Session is active - no live raw plot data";
            }
            return "Live Session is active - no file opened";
        }
    }

    /// <summary>
    /// Every read of Header on this class throws, so a subclass must override it to supply a title.
    /// </summary>
    public override string Header
    {
        get => throw new NotSupportedException();
    }


    public override double MinRequiredTemplateWidth => 600;
    
    public override double MinRequiredTemplateHeight => 500;

    /// <summary>
    /// The base call runs first, then only one of InvalidatePage or RefreshPage is called,
    /// depending on whether this is the first activation.
    /// </summary>
    public override void ActivateView(bool firstActivation)
    {
        base.ActivateView(firstActivation);
        if (firstActivation)
        {
            InvalidatePage();
        }
        else
        {
            RefreshPage();
        }
    }
}
