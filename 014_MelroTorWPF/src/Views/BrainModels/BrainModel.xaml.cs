/*
 * Code-behind that forwards each atlas-area selection change from the brain control to a
 * BrainModelLiveViewModel as an integer area value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MelroTor.WPF.ViewModels.Brain;

namespace MelroTor.WPF.Views.BrainModels;

/// <summary>
///     Interaction logic for BrainModel.xaml
/// </summary>
public partial class BrainModel : UserControl
{
    public BrainModel()
    {
        InitializeComponent();
        BrainControl.ChangedSelectedAtlasArea+=BrainControlOnChangedSelectedAtlasArea;
    }

    /// <summary>
    /// e.OriginalSource is converted with Convert.ToInt32 before it is passed on. The DataContext
    /// must be a BrainModelLiveViewModel, or the cast gives null.
    /// </summary>
    private void BrainControlOnChangedSelectedAtlasArea(object sender, RoutedEventArgs e)
    {
        (DataContext as BrainModelLiveViewModel).UpdateSelectedAtlasArea(Convert.ToInt32(e.OriginalSource));
    }
}
