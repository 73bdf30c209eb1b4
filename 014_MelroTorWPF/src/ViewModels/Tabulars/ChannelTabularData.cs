using System.Collections.Generic;
using Zalbezo.Common.DataTypes.Interfaces;
using MelroTor.WPF.ViewModels.Base;

namespace MelroTor.WPF.ViewModels.Tabulars;

/// <summary>
/// One table row: a channel name with its values. Data is null until it is set.
/// </summary>
public class ChannelTabularData 
{
    public string ChannelName { get; set; }
    public List<double> Data { get; set; }
    public ChannelTabularData()
    {
        
    }
}
