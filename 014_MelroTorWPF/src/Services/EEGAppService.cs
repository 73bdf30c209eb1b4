/*
 * Keeps an in-memory list of channel view types and forwards popup binding to the application's
 * main window.
 */
namespace MelroTor.WPF.Services;

using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.WPF;
using Nordenix.Common.WPF.Interfaces;
using MelroTor.WPF.Interfaces;
using System.Collections.Generic;
using System.Windows;

public class EEGAppService : IEEGAppService
{
    private List<ChannelViewType> _channelViewTypes;

    public void BindPopupToMainWindow(Window window)
    {
        App.BindPopupToMainWindow(window);
    }

    public List<ChannelViewType> GetChannelViewTypes()
    {
        // Before any list is set, a new empty list is returned each call, so adding to it stores
        // nothing.
        if (_channelViewTypes == null)
            return [];

        return _channelViewTypes;
    }

    public void SetChannelViewTypes(List<ChannelViewType> channelViewTypes)
    {
        _channelViewTypes = channelViewTypes;
    }
}
