/*
 * Keeps a max-Y slider and a numeric input in step for the stacked file spectrum. Each
 * value-changed handler converts its new value with the shared converter over the range (0.1,
 * MaxYValue) and writes the result into the other control. An Apply button sends the input value
 * to the view model, and Reset restores both controls to 0.1.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using MelroTor.WPF.ViewModels.Spectrums.Stacked;
using Zalbezo.Common.WPF.ValueConverters;

namespace MelroTor.WPF.Views.Spectrums.Stacked;

public partial class FileStackedSpectrum
{
    private readonly LogValueConverter _logValueConverter;

    public FileStackedSpectrum()
    {
        InitializeComponent();
        _logValueConverter = new LogValueConverter();
    }

    /// <summary>
    /// Lower bound fixed at 0.1, upper bound from the view model; requires a
    /// StackedSpectrumFileViewModel DataContext.
    /// </summary>
    private Tuple<double, double> _getSpectrumMinMax()
    {
        var vm = DataContext as StackedSpectrumFileViewModel;
        return new Tuple<double, double>(0.1, vm.MaxYValue);
    }

    private void myUpDownControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        var newValue = Convert.ToDouble(e.NewValue);

        if( double.IsNaN(newValue) )
            return;

        // Skips the write when slider and input already agree within 1e-6.
        if( Math.Abs(maxYSlider.Value - newValue) <= 0.000001 )
            return;

        var minMax = _getSpectrumMinMax();
        // An inverted range, such as MaxYValue 0.05 below 0.1, cannot be converted, so nothing
        // changes.
        if (minMax.Item1 > minMax.Item2)
            return;

        maxYSlider.Value = (double)_logValueConverter.ConvertBack(newValue, typeof(double), _getSpectrumMinMax(), CultureInfo.InvariantCulture);
    }

    private void MaxYButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        (DataContext as StackedSpectrumFileViewModel).UpdateMaxYValues(maxYInput.Value.GetValueOrDefault());
    }

    private void MaxYSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (!maxYInput.Value.HasValue)
        {
            // An empty input is refilled with 0.1 and the slider value is not converted this time.
            maxYInput.Value = 0.1;
            return;
        }

        var minMax = _getSpectrumMinMax();
        if (minMax.Item1 > minMax.Item2)
            return;

        if (Math.Abs(maxYInput.Value.Value - e.NewValue) <= 0.000001)
            return;

        maxYInput.Value = (double)_logValueConverter.Convert(Convert.ToDouble(e.NewValue), typeof(double), _getSpectrumMinMax(), CultureInfo.InvariantCulture);
    }

    private void ResetButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        (DataContext as StackedSpectrumFileViewModel).ResetMaxY();
        maxYInput.Value = 0.1;
        maxYSlider.Value = 0.1;
    }
}
