/*
 * Lets the user scroll the text sideways by dragging it. Mouse-down records the pointer's X and
 * the current horizontal offset and captures the mouse. Mouse-move scrolls by how far the pointer
 * has moved since, and mouse-up ends the drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelbeLor.UserControls
{
    public partial class TaskSummaryControl : UserControl
    {
        /// <summary>
        /// Set only between mouse-down and mouse-up, so plain mouse movement never scrolls.
        /// </summary>
        private bool _isDragging;
        private double _startX;
        private double _startOffset;

        public TaskSummaryControl()
        {
            this.InitializeComponent();
        }

        private void TextScrollViewer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _isDragging = true;
            _startX = e.GetPosition(TextScrollViewer).X;
            _startOffset = TextScrollViewer.HorizontalOffset;
            // Capture keeps move and up events coming to the viewer even when the pointer leaves
            // it, so a drag released outside still ends.
            TextScrollViewer.CaptureMouse();
        }

        private void TextScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                var currentX = e.GetPosition(TextScrollViewer).X;
                // The pointer moving left scrolls right: with start X 100 and offset 50, moving to
                // X 70 scrolls to 50 + 30 = 80.
                var offset = _startX - currentX;
                TextScrollViewer.ScrollToHorizontalOffset(_startOffset + offset);
            }
        }

        private void TextScrollViewer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _isDragging = false;
            TextScrollViewer.ReleaseMouseCapture();
        }
    }
}
