/*
 * Two attached properties hold commands. The first time either one gets a value on an element, its
 * change callback subscribes a handler to that element's Loaded event or that window's Closing
 * event. The handler reads the property's current value when the event fires and runs it if it is
 * not null. Because of that, a later change to the command takes effect without a new
 * subscription, and setting it to null silences the event.
 */
using System.Windows;
using System.Windows.Input;

namespace Zalbezo.Common.WPF.Helpers
{
    /// <summary>
    /// Runs a view model's command when its view is loaded (the view is the parameter) or its window is closing.
    /// </summary>
    public static class ViewEvents
    {
        public static readonly DependencyProperty LoadedCommandProperty = DependencyProperty.RegisterAttached(
            "LoadedCommand", typeof(ICommand), typeof(ViewEvents), new PropertyMetadata(null, OnLoadedCommandChanged));

        public static readonly DependencyProperty ClosingCommandProperty = DependencyProperty.RegisterAttached(
            "ClosingCommand", typeof(ICommand), typeof(ViewEvents), new PropertyMetadata(null, OnClosingCommandChanged));

        public static ICommand GetLoadedCommand(DependencyObject obj) => (ICommand)obj.GetValue(LoadedCommandProperty);
        public static void SetLoadedCommand(DependencyObject obj, ICommand value) => obj.SetValue(LoadedCommandProperty, value);
        public static ICommand GetClosingCommand(DependencyObject obj) => (ICommand)obj.GetValue(ClosingCommandProperty);
        public static void SetClosingCommand(DependencyObject obj, ICommand value) => obj.SetValue(ClosingCommandProperty, value);

        private static void OnLoadedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A handler is added only when the old value was null, so swapping one command for
            // another does not add a second handler. The element itself is passed as the command
            // parameter.
            if (d is FrameworkElement element && e.OldValue == null)
                element.Loaded += (_, _) => GetLoadedCommand(element)?.Execute(element);
        }

        private static void OnClosingCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a Window has Closing, so on any other element the value is stored but never
            // runs. The command gets null as its parameter, and since the event args are ignored
            // it cannot cancel the close.
            if (d is Window window && e.OldValue == null)
                window.Closing += (_, _) => GetClosingCommand(window)?.Execute(null);
        }
    }
}
