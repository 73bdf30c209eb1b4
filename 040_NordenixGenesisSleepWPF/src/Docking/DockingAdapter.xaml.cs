/*
 * Hosts the Syncfusion docking manager that shows the app's pages as docked windows. Each page is
 * created by the document factory and wrapped by the wrapper factory. Navigate opens pages or
 * brings them forward, and _loadDockState restores pages during ResetDockState from the user
 * layout file or from the embedded default layout. Closing and resetting dispose wrappers and
 * remove them from the manager's children. A one-second timer, armed by dock-state changes, clears
 * the owner of native floating windows.
 */
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Docking.Wrappers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.GenesisSleep.WPF.Controllers;
using Nordenix.GenesisSleep.WPF.Docking.Wrappers;
using Nordenix.GenesisSleep.WPF.Helpers;
using Nordenix.GenesisSleep.WPF.Models.Enums;
using Nordenix.GenesisSleep.WPF.ViewModels;
using Nordenix.GenesisSleep.WPF.ViewModels.Base;
using Prism.Events;
using Prism.Ioc;
using Syncfusion.Data.Extensions;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using Application = System.Windows.Application;

namespace Nordenix.GenesisSleep.WPF.Docking;

public partial class DockingAdapter
{
    /// <summary>
    /// Ticks once per second, but a tick does nothing unless a dock-state change has been flagged
    /// since the last pass.
    /// </summary>
    private readonly DispatcherTimer _timer = new DispatcherTimer();
    /// <summary>
    /// Set by the DockStateChanged handler and cleared by the tick that processed it, so several
    /// changes within one second lead to a single pass over the windows.
    /// </summary>
    private bool _stateChanged;

    private readonly DockingWrapperFactory _wrapperFactory;
    private readonly DockingManager _dockingManager;

    /// <summary>
    /// Takes the manager from the XAML template part, subscribes to its state changes, then starts
    /// the timer; the timer is stopped on Unloaded so a detached adapter stops ticking.
    /// </summary>
    public DockingAdapter()
    {
        InitializeComponent();
        _dockingManager = PART_DockingManager;
        _wrapperFactory = new DockingWrapperFactory();
        _dockingManager.DockStateChanged += docking_DockStateChanged;

        // Setup a timer to check for floating windows needed to be fixed
        _timer.Interval = new TimeSpan(0, 0, 1);
        _timer.Tick += timer_Tick;
        _timer.Start();
        Unloaded += (_, _) =>
        {
            _timer.Stop();
        };
    }

    private void docking_DockStateChanged(FrameworkElement sender, DockStateEventArgs e)
    {
        _stateChanged = true;
    }

    /// <summary>
    /// Whenever a floating window gets closed/opened, we need to check if it has got focus before hand. If not, the owner of that window needs to be nulled. This way, the main window
    /// can always access the floating windows and no problem happens.
    /// </summary>
    private void timer_Tick(object sender, EventArgs e)
    {
        if (!_stateChanged)
        {
            return;
        }
        foreach (Window window in Application.Current.Windows)
        {
            if (window is NativeFloatWindow)
            {
                window.Owner = null;
            }
        }
        _stateChanged = false;
    }

    public void HandleInitialLoad()
    {
    }

    /// <summary>
    /// Saving never throws to the caller: access denial is ignored silently, and any other error is
    /// logged together with the file path.
    /// </summary>
    public void SaveDockState()
    {
        string filePath = AppResourcesController.UserDockingLayoutFilePath;
        try
        {
            _dockingManager.SaveDockState(filePath);
        }
        catch (UnauthorizedAccessException)
        {
            // ignored
        }
        catch (Exception ex)
        {
            NordenixLogHelper.LogForDiagnosticsAsync(ex, "Saving Docking state failed, ignored:" + filePath, true);
        }
    }

    /// <summary>
    /// Restores the layout in three passes. First it scans the layout XML and creates any listed
    /// page that is not already a child. When the user file exists, it then hands that file to the
    /// manager's LoadDockState for positions. Finally it removes children that are not wrappers and
    /// activates the dashboard if present. A failure while opening the XML aborts with no pages
    /// added, and a failure while creating pages clears all children.
    /// </summary>
    private void _loadDockState()
    {
        string filePath = AppResourcesController.UserDockingLayoutFilePath;

        XmlReader xmlReader = null;
        Stream defaultLayoutResourceStream = null;
        bool hasProblem = false;
        // Decided once and used by both the scan and the position pass, so the embedded default
        // layout only goes through the scan pass.
        bool isUserLayoutFile = File.Exists(filePath);

        try
        {
            if (isUserLayoutFile)
            {
                xmlReader = XmlReader.Create(filePath);
            }
            else
            {
                defaultLayoutResourceStream = Assembly.GetExecutingAssembly()
                    .GetManifestResourceStream("Nordenix.GenesisSleep.WPF.Resources.Files.DefaultDockingLayout.xml");
                xmlReader = XmlReader.Create(defaultLayoutResourceStream);
            }
        }
        catch (Exception ex)
        {
            NordenixLogHelper.LogForDiagnosticsAsync(ex, "Failure in reading xml file while loading Dock State");
            hasProblem = true;
        }

        // Opening the reader or stream failed; release whichever was created and return without
        // touching the children.
        if (hasProblem)
        {
            xmlReader?.Dispose();
            defaultLayoutResourceStream?.Dispose();
            return;
        }

        try
        {
            // Each DockingParams element is read as being followed by a Name element whose text is
            // a page name, such as DashboardViewModel, which the document factory turns into a
            // view model.
            while (xmlReader.ReadToFollowing("DockingParams"))
            {
                xmlReader.ReadToFollowing("Name");
                string typeName = xmlReader.ReadElementContentAsString();

                bool isIncluded = false;
                // A name listed twice creates only one page, because the later occurrence finds
                // the first page already among the children.
                _dockingManager.Children.ForEach(x => isIncluded = isIncluded || x.Name == typeName);

                if (isIncluded) continue;

                IDockingComponent documentComponent = GenesisSleepDocumentFactory.Create(typeName);
                DockingWrapper dockingWrapper = _wrapperFactory.Create(documentComponent);
                _dockingManager.Children.Add(dockingWrapper);
                _dockingManager.ActivateWindow(typeName);
                _dockingManager.InvalidateVisual();
                _dockingManager.UpdateLayout();
                DocumentComponentHelper.AddOpenedDocument(documentComponent);
            }
        }
        catch (Exception ex)
        {
            NordenixLogHelper.LogForDiagnosticsAsync(ex, "Failure in creating view models while loading Dock State");
            hasProblem = true;
        }
        finally
        {
            // The scan reader is closed after its single pass; the position pass opens a fresh
            // reader on the same file.
            xmlReader.Dispose();
            defaultLayoutResourceStream?.Dispose();
        }

        if (hasProblem)
        {
            // Pages created before the failure are removed as well, so a partial layout is not
            // shown.
            _dockingManager.Children.Clear();
            return;
        }

        try
        {
            if (isUserLayoutFile)
            {
                try
                {
                    xmlReader = XmlReader.Create(filePath);
                    // A false result means the manager rejected the saved state. The user file is
                    // then replaced by the default copy from the application's Resources folder
                    // for the next load, while this session keeps the pages created by the scan.
                    if (!_dockingManager.LoadDockState(xmlReader))
                    {
                        xmlReader.Dispose();
                        File.Delete(AppResourcesController.UserDockingLayoutFilePath);
                        File.Copy(Path.Combine(Environment.CurrentDirectory, "Resources\\Files\\DefaultDockingLayout.xml"), AppResourcesController.UserDockingLayoutFilePath);
                    }
                }
                catch (Exception)
                {
                    // After an exception the user file is replaced by the default copy and loaded
                    // at once; an IO failure during the replacement is swallowed, and an attached
                    // debugger breaks here.
                    try
                    {
                        xmlReader.Dispose();
                        File.Delete(AppResourcesController.UserDockingLayoutFilePath);
                        File.Copy(Path.Combine(Environment.CurrentDirectory, "Resources\\Files\\DefaultDockingLayout.xml"), AppResourcesController.UserDockingLayoutFilePath);
                        if (!_dockingManager.LoadDockState(AppResourcesController.UserDockingLayoutFilePath))
                        {
                            NordenixLogHelper.LogForDiagnosticsAsync(new Exception("no success in LoadDockState"), "Failure in  loading Dock State but reading and creating view models were ok.", true);
                        }
                        if (Debugger.IsAttached)
                            Debugger.Break();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }
        catch (Exception ex)
        {
            NordenixLogHelper.LogForDiagnosticsAsync(ex, "Failure in reading xml file while loading Dock State");
        }
        finally
        {
            xmlReader.Dispose();
            defaultLayoutResourceStream?.Dispose();
        }

        // Indexes are collected from the highest down, so removing them in list order never shifts
        // an index still to be removed. For example, children [wrapper, other, wrapper, other]
        // give [3, 1]; removing 3 and then 1 leaves the two wrappers.
        List<int> indexesToBeRemoved = new List<int>();
        for (int i = _dockingManager.Children.Count - 1; i > -1; i--)
        {
            FrameworkElement element = _dockingManager.Children[i];
            if (element is not DockingWrapper)
            {
                indexesToBeRemoved.Add(i);
            }
        }

        indexesToBeRemoved.ForEach(x => _dockingManager.Children.RemoveAt(x));

        // The dashboard, when present, ends up active whatever its position in the layout file.
        bool isEEGPlotIncluded = false;
        _dockingManager.Children.ForEach(x => isEEGPlotIncluded = isEEGPlotIncluded || (x.Name == nameof(DashboardViewModel)));
        if (isEEGPlotIncluded)
            _dockingManager.ActivateWindow(nameof(DashboardViewModel));
    }

    /// <summary>
    /// Deleting the user file first makes the reload use the embedded default layout.
    /// </summary>
    public void ResetDockState()
    {
        File.Delete(AppResourcesController.UserDockingLayoutFilePath);
        IReadOnlyList<IDockingComponent> openedDocuments = DocumentComponentHelper.GetOpenedDocuments();
        // Each pass removes the first entry, and the same list object is checked again; the loop
        // ends only if RemoveOpenedDocument shrinks the list returned by GetOpenedDocuments.
        while (openedDocuments.Any())
        {
            DocumentComponentHelper.RemoveOpenedDocument(openedDocuments[0]);
        }

        // Wrappers are disposed before the children are cleared; other children are only dropped.
        foreach (object children in _dockingManager.Children)
        {
            if (children is DockingWrapper documentWrapper)
            {
                documentWrapper.Dispose();
            }
        }
        NordenixLogHelper.AddUserAction("Reset Layout");
        System.Threading.Thread.Sleep(100);
        _dockingManager.Children.Clear();
        _loadDockState();
    }

    /// <summary>
    /// Walks the children from last to first and asks each page whose content implements
    /// IDocumentComponent to invalidate itself. Every child must be a DockingWrapper here, because
    /// the result of the as cast is dereferenced.
    /// </summary>
    public void InvalidateDocumentPages()
    {
        for (int i = _dockingManager.Children.Count - 1; 0 <= i; i--)
        {
            DockingWrapper documentWrapper = _dockingManager.Children[i] as DockingWrapper;
            if (documentWrapper.Content is IDocumentComponent viewComponent)
                viewComponent.InvalidatePage();
        }
    }

    /// <summary>
    /// Null when no window is active or when the active window is not a wrapper.
    /// </summary>
    public DockingWrapper GetActiveDocument()
    {
        return _dockingManager.ActiveWindow as DockingWrapper;
    }

    /// <summary>
    /// Returns false for every control, so the close handlers and Navigate never cancel on its
    /// account.
    /// </summary>
    private bool _cancelFocusLosing(ContentControl control)
    {
        return false;
    }

    #region DockingManager Events

    /// <summary>
    /// Disposes and removes the closing wrapper and logs it; unlike the close-button handler, it
    /// leaves the page registered with DocumentComponentHelper.
    /// </summary>
    private void PART_DockingManager_WindowClosing(object sender, WindowClosingEventArgs e)
    {
        DockingWrapper content = e.TargetItem as DockingWrapper;
        e.Cancel = _cancelFocusLosing(content);

        if (!e.Cancel)
        {
            content?.Dispose();
            _dockingManager.Children.Remove(content);
            NordenixLogHelper.AddUserAction("Page Closing: " + content?.Name);
        }
    }

    /// <summary>
    /// Close-button path: dispose the wrapper, remove it from the manager, log it, and unregister
    /// its component from DocumentComponentHelper.
    /// </summary>
    private void PART_DockingManager_CloseButtonClick(object sender, CloseButtonEventArgs e)
    {
        DockingWrapper documentWrapper = e.TargetItem as DockingWrapper;
        e.Cancel = _cancelFocusLosing(documentWrapper);

        if (!e.Cancel)
        {
            documentWrapper?.Dispose();
            _dockingManager.Children.Remove(documentWrapper);
            NordenixLogHelper.AddUserAction("Page Closing: " + documentWrapper?.Name);
            DocumentComponentHelper.RemoveOpenedDocument(documentWrapper?.Content as IDockingComponent);
        }
    }

    #endregion

    #region Navigation

    /// <summary>
    /// If the active page already holds content of this type, only NavigationComplete is published.
    /// Otherwise a page is created unless a child already has the type's name, in which case
    /// DocumentActivated is published instead. The page is then activated by that name, laid out,
    /// and NavigationComplete is published.
    /// </summary>
    public void Navigate(Type type)
    {
        try
        {
            IEventAggregator eventAggregator = Prism.Ioc.ContainerLocator.Current.Resolve<IEventAggregator>();
            DockingWrapper currentWrapper = GetActiveDocument();
            if (currentWrapper != null && currentWrapper.Content.GetType() == type)
            {
                eventAggregator.PublishGenesisSleepInterComponentEvent(GenesisSleepInterComponentEventType.NavigationComplete);
                return;
            }

            if (_cancelFocusLosing(currentWrapper)) return;
            bool isIncluded = false;
            string nameOfControlToBeAdded = type.Name;
            _dockingManager.Children.ForEach(x => isIncluded = isIncluded || x.Name == nameOfControlToBeAdded);

            if (!isIncluded)
            {
                IDockingComponent documentComponent = GenesisSleepDocumentFactory.Create(type);
                DockingWrapper documentWrapper = _wrapperFactory.Create(documentComponent);
                _dockingManager.Children.Add(documentWrapper);
                NordenixLogHelper.AddUserAction("Page Opening: " + documentWrapper.Name);
                DocumentComponentHelper.AddOpenedDocument(documentComponent);
            }
            else
            {
                // Reopening a page that already exists announces it as activated instead of creating a
                // second instance.
                eventAggregator.PublishCommonInterComponentEvent(CommonInterComponentEventType.DocumentActivated);
            }
            _dockingManager.ActivateWindow(nameOfControlToBeAdded);
            _dockingManager.InvalidateVisual();
            _dockingManager.UpdateLayout();

            eventAggregator.PublishGenesisSleepInterComponentEvent(GenesisSleepInterComponentEventType.NavigationComplete);
        }
        catch (Exception e)
        {
            // Any failure clears every child before rethrowing; DockingLayout.Navigate catches it,
            // logs it and shows an error message.
            _dockingManager.Children.Clear();
            throw e;
        }
    }

    /// <summary>
    /// Walks backwards so removing a child does not skip the next one. IsAssignableFrom also
    /// matches content of types derived from the given type, so passing a base type closes every
    /// page that derives from it.
    /// </summary>
    public void RemoveContainerFromType(Type type)
    {
        int count = _dockingManager.Children.Count;

        for (int i = count - 1; i >= 0; i--)
        {
            DockingWrapper documentWrapper = _dockingManager.Children[i] as DockingWrapper;
            if (type.IsAssignableFrom(documentWrapper.Content.GetType()))
            {
                _cancelFocusLosing(documentWrapper);
                documentWrapper?.Dispose();
                _dockingManager.Children.Remove(documentWrapper);
                NordenixLogHelper.AddUserAction("Page Closing: " + documentWrapper?.Name);
            }
        }
    }

    #endregion
}
