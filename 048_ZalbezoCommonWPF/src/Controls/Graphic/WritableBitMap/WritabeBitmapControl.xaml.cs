/*
 * Abstract base for controls that paint into a WriteableBitmap shown by PlotImage. A size change
 * of MainGrid computes the pixel size, replaces the bitmap, lets the subclass recompute its layout
 * in OnSizeChanged and sets a redraw flag. While the control is loaded, each
 * CompositionTarget.Rendering frame checks that flag and, if it is set, calls Redraw under
 * ChildResourcesLock before clearing it. Several invalidations between frames therefore collapse
 * into one redraw.
 */
using System;
using System.Windows;
using System.Windows
.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zalbezo.Common.WPF.Controls.Graphic.WritableBitMap;

/// <summary>
/// Interaction logic for WritabeBitmapControl.xaml
/// </summary>
public abstract partial class WritabeBitmapControl : UserControl
{
    /// <summary>
    /// Guards only the redraw flag, separate from the lock that subclasses hold while laying out
    /// and drawing.
    /// </summary>
    private readonly object _invalidateLock;
    protected readonly object ChildResourcesLock;

    private bool _invalidate;
    protected int HeightP;
    protected int WidthP;

    protected WriteableBitmap? WriteableBmp;

    protected WritabeBitmapControl()
    {
        InitializeComponent();
        _invalidateLock = new object();
        ChildResourcesLock = new object();
        // Unsubscribing on unload stops a detached control from handling render frames.
        Unloaded += (s, e) => CompositionTarget.Rendering -= OnRendering;
    }

    protected void InvalidateControl()
    {
        lock (_invalidateLock)
        {
            _invalidate = true;
        }
    }

    private void WritabeBitmapControl_OnLoaded(object sender, RoutedEventArgs evt)
    {
        // Removing before adding keeps a single subscription when Loaded fires again.
        CompositionTarget.Rendering -= OnRendering;
        CompositionTarget.Rendering += OnRendering;
    }

    private void OnRendering(object s, EventArgs e)
    {
            lock (_invalidateLock)
            {
                if (!_invalidate) return;
            }

            lock (ChildResourcesLock)
            {
                Redraw();
            }

            lock (_invalidateLock)
            {
                _invalidate = false;
            }
    }

        
    /// <summary>
    /// Handles redrawing of the WriteableBitmap, called when invalidated
    /// </summary>
    protected abstract void Redraw();

    protected abstract void OnSizeChanged();

    /// <summary>
    /// Convert API sizes in 1/96 inch. to a pixel count
    /// </summary>
    /// <param name="width">API width</param>
    /// <param name="Height">Computed optimal height</param>
    protected virtual int GetWidthAndHeight(double width, out int Height)
    {
        // With PPI and M both 96 the factor is one, so a 250.4-unit width gives 250 pixels.
        Height = (int)Math.Round(MainGrid.ActualHeight * WEXPlotHelper.PPI / WEXPlotHelper.M);
        return (int)Math.Round(width * WEXPlotHelper.PPI / WEXPlotHelper.M);
    }

    private void MainGrid_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Uses the new width from the event when it changed, otherwise the grid's current width.
        double width = (e.WidthChanged) ? e.NewSize.Width : MainGrid.ActualWidth;
        WidthP = GetWidthAndHeight(width, out HeightP);
        WriteableBmp = BitmapFactory.New(WidthP, HeightP);
        PlotImage.Source = WriteableBmp;
        OnSizeChanged();
        InvalidateControl();
    }
}
