// Stand-in for Syncfusion.Windows.Tools.Controls (docking and ribbon controls): a plain docking manager that
// holds its children with their dock attributes, raises the events that the views handle and saves and
// loads its layout as XML (each child's name and state).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace Syncfusion.Windows.Tools.Controls
{
    public enum DockState { Dock, Float, AutoHidden, Document, Hidden }

    public delegate void DockStateHandler(FrameworkElement sender, DockStateEventArgs e);

    public class DockStateEventArgs : RoutedEventArgs
    {
        public DockState OldState { get; set; }
        public DockState NewState { get; set; }
    }

    public class WindowClosingEventArgs : CancelEventArgs
    {
        public object TargetItem { get; set; }
    }

    public class CloseButtonEventArgs : CancelEventArgs
    {
        public object TargetItem { get; set; }
    }

    /// <summary>A window that shows a floating child outside the main window.</summary>
    public class NativeFloatWindow : Window { }

    /// <summary>
    /// The children sit only in the Children collection and are neither shown nor laid out, unlike
    /// Syncfusion's DockingManager, which arranges them as docked, floating, auto-hidden or
    /// document windows.
    /// </summary>
    public class DockingManager : ContentControl
    {
        public DockingManager()
        {
            Children.CollectionChanged += (_, e) =>
            {
                if (e.OldItems != null && e.OldItems.Contains(ActiveWindow)) ActiveWindow = null;
            };
        }

        public ObservableCollection<FrameworkElement> Children { get; } = new ObservableCollection<FrameworkElement>();
        public FrameworkElement ActiveWindow { get; private set; }

        public event DockStateHandler DockStateChanged;
        /// <summary>
        /// This stub never raises WindowClosing or CloseButtonClick, since it draws no windows or
        /// close buttons; Syncfusion's manager raises them when the user closes a window.
        /// </summary>
        public event EventHandler<WindowClosingEventArgs> WindowClosing;
        public event EventHandler<CloseButtonEventArgs> CloseButtonClick;

        public static readonly DependencyProperty HeaderProperty = Attached("Header", typeof(object), null);
        public static readonly DependencyProperty StateProperty = Attached("State", typeof(DockState), DockState.Dock);
        /// <summary>
        /// The Can and Show attached properties are only stored here and change nothing, whereas in
        /// Syncfusion's manager they govern dragging, docking, floating and the tab menu items.
        /// </summary>
        public static readonly DependencyProperty CanDragProperty = Attached("CanDrag", typeof(bool), true);
        public static readonly DependencyProperty CanDockProperty = Attached("CanDock", typeof(bool), true);
        public static readonly DependencyProperty CanDocumentProperty = Attached("CanDocument", typeof(bool), true);
        public static readonly DependencyProperty CanAutoHideProperty = Attached("CanAutoHide", typeof(bool), true);
        public static readonly DependencyProperty CanFloatMaximizeProperty = Attached("CanFloatMaximize", typeof(bool), false);
        public static readonly DependencyProperty CanMinimizeFloatProperty = Attached("CanMinimizeFloat", typeof(bool), false);
        public static readonly DependencyProperty ShowCloseAllButThisMenuItemProperty = Attached("ShowCloseAllButThisMenuItem", typeof(bool), true);
        public static readonly DependencyProperty ShowCloseAllMenuItemProperty = Attached("ShowCloseAllMenuItem", typeof(bool), true);
        public static readonly DependencyProperty ShowHorizontalTabGroupMenuItemProperty = Attached("ShowHorizontalTabGroupMenuItem", typeof(bool), true);
        public static readonly DependencyProperty ShowVerticalTabGroupMenuItemProperty = Attached("ShowVerticalTabGroupMenuItem", typeof(bool), true);
        public static readonly DependencyProperty ShowMovetoNextTabGroupMenuItemProperty = Attached("ShowMovetoNextTabGroupMenuItem", typeof(bool), true);
        public static readonly DependencyProperty ShowMovetoPreviousTabGroupMenuItemProperty = Attached("ShowMovetoPreviousTabGroupMenuItem", typeof(bool), true);

        private static DependencyProperty Attached(string name, Type type, object fallback) =>
            DependencyProperty.RegisterAttached(name, type, typeof(DockingManager), new PropertyMetadata(fallback, name == "State" ? OnStateChanged : null));

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement child && child.Parent is DockingManager manager)
                manager.DockStateChanged?.Invoke(child, new DockStateEventArgs { OldState = (DockState)e.OldValue, NewState = (DockState)e.NewValue });
        }

        public static object GetHeader(DependencyObject o) => o.GetValue(HeaderProperty);
        public static void SetHeader(DependencyObject o, object value) => o.SetValue(HeaderProperty, value);
        public static DockState GetState(DependencyObject o) => (DockState)o.GetValue(StateProperty);
        public static void SetState(DependencyObject o, DockState value) => o.SetValue(StateProperty, value);
        public static void SetCanDrag(DependencyObject o, bool value) => o.SetValue(CanDragProperty, value);
        public static void SetCanDock(DependencyObject o, bool value) => o.SetValue(CanDockProperty, value);
        public static void SetCanDocument(DependencyObject o, bool value) => o.SetValue(CanDocumentProperty, value);
        public static void SetCanAutoHide(DependencyObject o, bool value) => o.SetValue(CanAutoHideProperty, value);
        public static void SetCanFloatMaximize(DependencyObject o, bool value) => o.SetValue(CanFloatMaximizeProperty, value);
        public static void SetCanMinimizeFloat(DependencyObject o, bool value) => o.SetValue(CanMinimizeFloatProperty, value);
        public static void SetShowCloseAllButThisMenuItem(DependencyObject o, bool value) => o.SetValue(ShowCloseAllButThisMenuItemProperty, value);
        public static void SetShowCloseAllMenuItem(DependencyObject o, bool value) => o.SetValue(ShowCloseAllMenuItemProperty, value);
        public static void SetShowHorizontalTabGroupMenuItem(DependencyObject o, bool value) => o.SetValue(ShowHorizontalTabGroupMenuItemProperty, value);
        public static void SetShowVerticalTabGroupMenuItem(DependencyObject o, bool value) => o.SetValue(ShowVerticalTabGroupMenuItemProperty, value);
        public static void SetShowMovetoNextTabGroupMenuItem(DependencyObject o, bool value) => o.SetValue(ShowMovetoNextTabGroupMenuItemProperty, value);
        public static void SetShowMovetoPreviousTabGroupMenuItem(DependencyObject o, bool value) => o.SetValue(ShowMovetoPreviousTabGroupMenuItemProperty, value);

        public void ActivateWindow(string name) => ActiveWindow = Children.FirstOrDefault(c => c.Name == name) ?? ActiveWindow;

        /// <summary>
        /// Only each child's name and state are written, while Syncfusion's manager also saves the
        /// sizes and positions of its layout.
        /// </summary>
        public void SaveDockState(string fileName) =>
            new XDocument(new XElement("DockingManager", Children.Select(c =>
                new XElement("DockingParams", new XElement("Name", c.Name), new XElement("State", GetState(c)))))).Save(fileName);

        public bool LoadDockState(string fileName)
        {
            using var reader = XmlReader.Create(fileName);
            return LoadDockState(reader);
        }

        /// <summary>Gives the children named in the layout their saved state; false when the layout cannot be read.</summary>
        public bool LoadDockState(XmlReader reader)
        {
            try
            {
                var layout = XDocument.Load(reader);
                foreach (var p in layout.Descendants("DockingParams"))
                {
                    var child = Children.FirstOrDefault(c => c.Name == (string)p.Element("Name"));
                    if (child != null && Enum.TryParse<DockState>((string)p.Element("State"), out var state)) SetState(child, state);
                }
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }

    /// <summary>The document tabs of the docking manager: the pin settings of each document.</summary>
    public static class DocumentContainer
    {
        /// <summary>
        /// The pin settings are only stored; no document tab and no pin button are shown here.
        /// </summary>
        public static readonly DependencyProperty AllowPinProperty =
            DependencyProperty.RegisterAttached("AllowPin", typeof(bool), typeof(DocumentContainer), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowPinProperty =
            DependencyProperty.RegisterAttached("ShowPin", typeof(bool), typeof(DocumentContainer), new PropertyMetadata(false));

        public static void SetAllowPin(DependencyObject o, bool value) => o.SetValue(AllowPinProperty, value);
        public static void SetShowPin(DependencyObject o, bool value) => o.SetValue(ShowPinProperty, value);
    }

    public class RibbonRadioButton : RadioButton { }
}
