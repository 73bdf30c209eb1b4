/*
 * A modal prompt for a single number whose text box starts at "1". OnSave sets IsSaving before
 * closing, so the caller can tell a Save from any other close.
 */
using System.Windows;

namespace Zalbezo.Common.WPF.Controls.Popups;

public partial class PopupDataSet
{
    public bool IsSaving = false;

    public PopupDataSet()
    {
        DataContext = this;
        InitializeComponent();

        DataTextBox.Text = 1d.ToString();
    }

    public string DataInText { get; set; }
    /// <summary>
    /// Parses on every read, and throws if DataInText is null or not a number in the current
    /// culture.
    /// </summary>
    public double Data => double.Parse(DataInText);

    private void OnSave(object sender, RoutedEventArgs e)
    {
        if (System.Windows.Controls.Validation.GetHasError(DataTextBox))
        {
            return;
        }

        IsSaving = true;
        Close();
    }
}
