/*
 * Pairs a channel name string with a list of double values and has no other behavior.
 */
using System.Collections.Generic;

namespace MelroTor.WPF.ViewModels.Tabulars;

public class ChannelTabularData 
{
    public string ChannelName { get; set; }
    public List<double> Data { get; set; }
    public ChannelTabularData()
    {
        
    }
}
