/*
 * Code-behind that passes atlas-area selection changes from the brain control to a
 * BrainModelFileViewModel, after converting each change to an integer area value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelroTor.WPF.ViewModels.Brain;

namespace MelroTor.WPF.Views.BrainModels;

/// <summary>
///     Interaction logic for BrainModelFile.xaml
/// </summary>
public partial class BrainModelFile : UserControl
{
    public BrainModelFile()
    {
        InitializeComponent();
        BrainControl.ChangedSelectedAtlasArea+=BrainControlOnChangedSelectedAtlasArea;
    }
    
    /// <summary>
    /// The area value comes from Convert.ToInt32 on e.OriginalSource. This requires the DataContext
    /// to be a BrainModelFileViewModel; any other type makes the cast null.
    /// </summary>
    private void BrainControlOnChangedSelectedAtlasArea(object sender, RoutedEventArgs e)
    {
        (DataContext as BrainModelFileViewModel).UpdateSelectedAtlasArea(Convert.ToInt32(e.OriginalSource));
    }
}
