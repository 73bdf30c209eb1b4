/*
 * A modal prompt that shows the given caption above an empty text box. OnSave sets IsSaving before
 * closing, so the caller can tell a Save from any other close.
 */
using System.Windows;

namespace Zalbezo.Common.WPF.Controls.Popups;

public partial class SimplePasswordPrompt
{
    public bool IsSaving = false;

    public SimplePasswordPrompt(string caption)
    {
        DataContext = this;
        InitializeComponent();

        DataTextBox.Text = "";
        PromptText.Text = caption;
    }

    public string Password { get; set; }

    private void OnSave(object sender, RoutedEventArgs e)
    {
        IsSaving = true;
        Close();
    }
}
