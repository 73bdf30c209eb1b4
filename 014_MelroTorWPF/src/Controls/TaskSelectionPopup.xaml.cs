using Nordenix.Common.WPF.Models.Enums;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MelroTor.WPF.Controls
{
    /// <summary>
    /// Popup that lets the user pick an ERP task type.
    /// Buttons are disabled when their task file does not exist.
    /// </summary>
    public partial class TaskSelectionPopup : Window
    {
        /// <summary>
        /// The task type selected by the user. Set only when DialogResult == true.
        /// </summary>
        public ERPTaskType SelectedTask { get; private set; }

        public TaskSelectionPopup(string audioTask, string visualTask, string mixedTask)
        {
            InitializeComponent();

            // Each task button is enabled only when its task file exists at the given path.
            AudioTaskButton.IsEnabled = File.Exists(audioTask);
            VisualTaskButton.IsEnabled = File.Exists(visualTask);
            MixedTaskButton.IsEnabled = File.Exists(mixedTask);
        }

        private void TaskButton_Click(object sender, RoutedEventArgs e)
        {
            // The button Tag must match an ERPTaskType name exactly; if parsing fails, nothing
            // happens and the dialog stays open.
            if (sender is Button button && Enum.TryParse(button.Tag.ToString(), out ERPTaskType selected))
            {
                SelectedTask = selected;
                DialogResult = true;
            }
        }

        /// <summary>
        /// Close without setting DialogResult makes ShowDialog return false, and SelectedTask keeps
        /// its default value.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
