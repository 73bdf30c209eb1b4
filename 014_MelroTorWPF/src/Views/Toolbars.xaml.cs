/*
 * Fills seven toolbar buttons with icons loaded from Content/MenuItems under the current
 * directory, each wrapped in a StackPanel by a local helper.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using MelroTor.WPF.Views.ToolbarTrays;

namespace MelroTor.WPF.Views
{
    /// <summary>
    /// Interaction logic for Toolbars.xaml
    /// </summary>
    public partial class Toolbars : UserControl
    {
        public Toolbars()
        {
            // Must run first so the named buttons exist before their Content is set.
            InitializeComponent();

            StackPanel Get(string imageName)
            {
                var image = new BitmapImage();
                image.BeginInit();
                // Relies on Environment.CurrentDirectory, which App sets to the executable's base
                // directory at startup.
                image.UriSource = new Uri(Path.Combine(Environment.CurrentDirectory, "Content", "MenuItems", imageName));
                // UriSource takes effect only between BeginInit and EndInit.
                image.EndInit();

                Image i = new Image();
                i.Source = image;
                
                StackPanel stackpanel =  new StackPanel();
                stackpanel.Children.Add(i);
                return stackpanel;
            }

            // Each call builds a new image and panel, so buttons share no visual.
            eegBtn.Content = Get("eeg.png");
            hearRateBtn.Content = Get("heart-rate.png");
            brainBtn.Content = Get("brain.png");
            spectrumBtn.Content = Get("spectrum.png");
            combinbedSpecturmBtn.Content = Get("combined.png");
            heatMapBtn.Content = Get("headmap.png");
            tabularBtn.Content = Get("tabular.png");
        }
    }
}
