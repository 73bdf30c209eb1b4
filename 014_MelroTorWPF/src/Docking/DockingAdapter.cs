/*
 * Hosts the Syncfusion DockingManager that holds every document page, each wrapped in a
 * DockingWrapper, and restores, saves, resets and navigates between them. The layout comes from
 * the user's layout file, or from an embedded default XML when that file is absent. It is read
 * twice: once to create the views it names, then again to position them. Navigate, the close
 * handlers and RemoveContainerFromType keep the manager's children in step with
 * DocumentComponentHelper's registry of opened documents. A one-second timer notices dock state
 * changes and detaches floating windows from their owner.
 */
using Nordenix.Common.WPF.Docking.Wrappers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.ViewModels.Base;
using MelroTor.WPF.Controllers;
using Prism.Ioc;
using Syncfusion.Windows.Tools.Controls;
using Syncfusion.Data.Extensions;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace MelroTor.WPF.Docking
{
    /// <summary>
    /// the wrap the DockingManager
    /// </summary>
    public partial class DockingAdapter : UserControl
    {
        #region Fields
        private readonly Syncfusion.Windows.Tools.Controls.DockingManager _dockingManager;
        private readonly Wrappers.DockingWrapperFactory _wrapperFactory;
        
        /// <summary>
        /// Ticks every second from construction until the control unloads; each tick consumes the
        /// _stateChanged flag set by DockStateChanged.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Set by any dock state change and cleared on the next tick, so several changes within one
        /// second are handled once.
        /// </summary>
        private bool _stateChanged = false;
        #endregion
        #region private methods
        public DockingAdapter()
        {
            this.InitializeComponent();
            _dockingManager = PART_DockingManager;
            _wrapperFactory = new Wrappers.DockingWrapperFactory();
            
            _dockingManager.DockStateChanged += new Syncfusion.Windows.Tools.Controls.DockStateHandler(this.docking_DockStateChanged);
            _timer.Interval = new TimeSpan(0, 0, 1);
            _timer.Tick += timer_Tick;
            _timer.Start();
            this.Unloaded += (_, _) => { _timer.Stop(); };
        }

        private void docking_DockStateChanged(FrameworkElement sender, Syncfusion.Windows.Tools.Controls.DockStateEventArgs e) => _stateChanged = true;

        /// <summary>
        /// When the dock state has changed since the last tick, clears Owner on every
        /// NativeFloatWindow of the application so floating panes are no longer owned by another
        /// window.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (!_stateChanged)
                return;

            foreach (Window win in App.Current.Windows)
                if (win is NativeFloatWindow)
                    win.Owner = null;
            _stateChanged = false;
        }

        /// <summary>
        /// Must run before the docking manager raises Loaded, because it only attaches the handler.
        /// In acquisition mode the layout is rebuilt from the default through ResetDockState;
        /// otherwise the saved state is loaded.
        /// </summary>
        public void HandleInitialLoad()
        {
            if (NordenixRuntimeConfiguration.Mode == NordenixMode.ModeAcquisition)
                _dockingManager.Loaded += (_, _) => ResetDockState();
            else
                _dockingManager.Loaded += (_, _) => _loadDockState();
        }

        /// <summary>
        /// Writes the current layout to the user layout file. Access and I/O errors are dropped
        /// silently, any other error is logged, and none of them reaches the caller.
        /// </summary>
        public void SaveDockState()
        {
            var userPath = EEGAppResourcesController.UserDockingLayoutFilePath;

            try
            {
                _dockingManager.SaveDockState(userPath);
            }
            catch (UnauthorizedAccessException) { }
            catch (System.IO.IOException) { }
            catch (Exception ex)
            {
                Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.LogForDiagnosticsAsync(ex, "Saving Docking state failed, ignored:" + userPath);
            }
        }
        #endregion
        #region Docking manages Views

        /// <summary>
        /// Two passes over the same XML are needed because the first pass consumes the reader. The
        /// first pass creates missing views so that the second pass, LoadDockState, finds a child
        /// for each saved entry.
        /// </summary>
        private void _loadDockState()
        {
            var userPath = EEGAppResourcesController.UserDockingLayoutFilePath;
            var defaultPath = EEGAppResourcesController.ResourceDefaultDockingLayoutFilePath;
            var fileResourceName = "EEGDefaultDockingLayout.xml";

            System.Xml.XmlReader reader = null;
            System.IO.Stream fileResourceStream = null;
            // Read once, so both passes use the same source even if the file appears or disappears
            // in between.
            var layoutFileExists = System.IO.File.Exists(userPath);

            try
            {
                if (layoutFileExists)
                {
                    reader = System.Xml.XmlReader.Create(userPath);
                }
                else
                {
                    // Load from embedded resource
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    // Matches by suffix, so the resource is found whatever namespace prefix the
                    // manifest name carries.
                    var resourceName = assembly.GetManifestResourceNames()
                        .FirstOrDefault(r => r.EndsWith(fileResourceName));

                    if (string.IsNullOrEmpty(resourceName))
                        throw new Exception($"Embedded resource {fileResourceName} not found.");

                    fileResourceStream = assembly.GetManifestResourceStream(resourceName);
                    if (fileResourceStream == null)
                        throw new Exception("Unable to load embedded resource stream: " + resourceName);

                    reader = System.Xml.XmlReader.Create(fileResourceStream);
                }

                // Preload dock documents
                while (reader.ReadToFollowing("DockingParams"))
                {
                    reader.ReadToFollowing("Name");
                    var typeName = reader.ReadElementContentAsString();

                    if (!_dockingManager.Children.OfType<DockingWrapper>().Any(x => x.Name == typeName))
                    {
                        var view = ViewModels.Base.NordenixDocumentFactory.Create(typeName);
                        var wrapper = _wrapperFactory.Create(view);
                        _dockingManager.Children.Add(wrapper);
                        DocumentComponentHelper.AddOpenedDocument(view);
                    }
                }

                // The reader and stream are closed here so the source can be opened again; the
                // finally block disposes whichever objects the second pass leaves open.
                reader.Dispose();
                fileResourceStream?.Dispose();

                // Applies the layout. IOExceptions whose HResult low word is 32 or 33 (the Win32
                // sharing and lock violation codes) are ignored, leaving the layout as it stands.
                // Any other error replaces the user file with the default file and loads that
                // instead.
                try
                {
                    // Reload the layout
                    if (layoutFileExists)
                    {
                        reader = System.Xml.XmlReader.Create(userPath);
                    }
                    else
                    {
                        fileResourceStream = System.Reflection.Assembly.GetExecutingAssembly()
                            .GetManifestResourceStream(
                                System.Reflection.Assembly.GetExecutingAssembly()
                                .GetManifestResourceNames()
                                .FirstOrDefault(r => r.EndsWith(fileResourceName)));
                        reader = System.Xml.XmlReader.Create(fileResourceStream);
                    }

                    // Both operands are evaluated. Only when loading fails and the source was the
                    // user file is that file replaced by a copy of defaultPath and loaded again; a
                    // failed load from the embedded resource is left as is.
                    if (!_dockingManager.LoadDockState(reader) & layoutFileExists)
                    {
                        reader.Dispose();
                        System.IO.File.Delete(userPath);
                        System.IO.File.Copy(defaultPath, userPath);
                        _dockingManager.LoadDockState(userPath);
                    }
                    // Activate the EEG plot container if it exists
                    var eegPlotName = "EEGPlotContainerViewModel";
                    // The EEG plot page is brought to the front when the layout contains it; the
                    // lookup is by wrapper name.
                    var documentWrappers = _dockingManager.Children.OfType<DocumentWrapper>();
                    var eegPlotWrapper = documentWrappers.FirstOrDefault(d => d.Name == eegPlotName);
                    if (eegPlotWrapper != null)
                    {
                        _dockingManager.ActivateWindow(eegPlotWrapper.Name);
                    }
                }
                catch (System.IO.IOException ex) when ((ex.HResult & 0xFFFF) == 32 || (ex.HResult & 0xFFFF) == 33) { }
                catch (Exception)
                {
                    // Recovery after a failed layout application. The user file is overwritten
                    // with the default layout file, loaded again, and a second failure is only
                    // logged. The debugger breaks here when one is attached.
                    reader.Dispose();
                    System.IO.File.Delete(userPath);
                    System.IO.File.Copy(defaultPath, userPath);

                    if (!_dockingManager.LoadDockState(userPath))//default layout should load normally
                    {
                        Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.LogForDiagnosticsAsync(new Exception("no success in LoadDockState"), "Failure in  loading Dock State but reading and creating view models were ok.");
                    }

                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();
                }


            }
            catch (Exception ex)
            {
                // Failures while reading or creating views, including a missing embedded resource,
                // are logged and not rethrown. The cleanup of non-wrapper children below still
                // runs.
                Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.LogForDiagnosticsAsync(ex, "Failure in reading xml file while loading Dock State");
            }
            finally
            {
                reader?.Dispose();
                fileResourceStream?.Dispose();
            }

            //remove NOT DockingWrapper
            var removeKeys = new System.Collections.Generic.List<int>();
            // Indices are gathered from the end, so removeKeys is in descending order. Removing in
            // that order keeps the indices not yet removed valid. Example: children [W, X, W, Y]
            // give removeKeys [3, 1]; removing 3 then 1 removes X and Y.
            for (int i = _dockingManager.Children.Count - 1; i > -1; i--)
                if (_dockingManager.Children[i] is not DockingWrapper)
                    removeKeys.Add(i);
            removeKeys.ForEach(x => { _dockingManager.Children.RemoveAt(x); });
        }

        #endregion
        /// <summary>
        /// Deleting the user file makes _loadDockState fall back to the embedded default layout.
        /// First the opened-document registry is emptied by repeatedly removing its first entry
        /// until it reports no items, and every wrapper is disposed. The calling thread then sleeps
        /// 100 ms before the children are cleared and the layout is reloaded.
        /// </summary>
        public void ResetDockState()
        {
            System.IO.File.Delete(EEGAppResourcesController.UserDockingLayoutFilePath);

            var views = Nordenix.Common.WPF.Helpers.DocumentComponentHelper.GetOpenedDocuments();
            while (views.Any()) Nordenix.Common.WPF.Helpers.DocumentComponentHelper.RemoveOpenedDocument(views[0]);

            foreach (var item in _dockingManager.Children)
                if (item is DockingWrapper wrapper) wrapper.Dispose();
            Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.AddUserAction("Reset Layout");
            Thread.Sleep(100);
            _dockingManager.Children.Clear();
            _loadDockState();
        }

        /// <summary>
        /// Treats every child as a DockingWrapper and calls InvalidatePage on the contents that are
        /// IDocumentComponent; other contents are skipped.
        /// </summary>
        public void InvalidateDocumentPages()
        {
            for (var i = _dockingManager.Children.Count - 1; 0 <= i; i--)
            {
                if ((_dockingManager.Children[i] as DockingWrapper).Content is IDocumentComponent document) document.InvalidatePage();
            }
        }

        /// <summary>
        /// Returns null when nothing is active or the active window is not a wrapper.
        /// </summary>
        public DockingWrapper GetActiveDocument() => _dockingManager.ActiveWindow as DockingWrapper;

        private bool _cancelFocusLosing(ContentControl control)
        {
            return false;
        }

        /// <summary>
        /// Disposes the wrapper and removes it from the manager. Unlike the close-button path, it
        /// does not remove the view from DocumentComponentHelper's registry.
        /// </summary>
        private void PART_DockingManager_WindowClosing(object sender, WindowClosingEventArgs e)
        {
            var wrapper = e.TargetItem as DockingWrapper;
            e.Cancel = _cancelFocusLosing(wrapper);
            if (!e.Cancel)
            {
                wrapper?.Dispose();
                _dockingManager.Children.Remove(wrapper);
                Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.AddUserAction("Page Closing: " + wrapper?.Name);
            }
        }

        /// <summary>
        /// Full close of a page: the wrapper is disposed, removed from the manager, logged, and its
        /// content is removed from the opened-document registry.
        /// </summary>
        private void PART_DockingManager_CloseButtonClick(object sender, CloseButtonEventArgs e)
        {
            var wrapper = e.TargetItem as DockingWrapper;

            e.Cancel = _cancelFocusLosing(wrapper);
            if (!e.Cancel)
            {
                wrapper?.Dispose();
                _dockingManager.Children.Remove(wrapper);
                Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.AddUserAction("Page Closing: " + wrapper?.Name);
                DocumentComponentHelper.RemoveOpenedDocument(wrapper?.Content as Nordenix.Common.WPF.ViewModels.Base.IDockingComponent);
            }
        }

        /// <summary>
        /// Opens or focuses the page for a view-model type. Wrappers are matched by Name against
        /// type.Name, so ActivateWindow depends on the wrapper factory naming each wrapper after
        /// its content type. NavigationComplete is published on every path that does not throw.
        /// </summary>
        public void Navigate(Type type)
        {
            try
            {
                var eventAggregator = Prism.Ioc.ContainerLocator.Current.Resolve<Prism.Events.IEventAggregator>();
                var activeControl = GetActiveDocument();
                // The requested page is already active: only NavigationComplete is published and
                // the layout is left untouched.
                if (activeControl != null && activeControl.Content.GetType() == type)
                {
                    Nordenix.Common.WPF.Helpers.PrismHelper.PublishCommonInterComponentEvent(eventAggregator, Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.NavigationComplete, null);
                    return;
                }

                if (_cancelFocusLosing(activeControl)) return;//transition process for tab change should be finished before moving next tab

                bool isIncluded = false;
                var nameOfControlToBeAdded = type.Name;
                // Checks every child, not only wrappers, for a name equal to the type name.
                _dockingManager.Children.ForEach(x => { isIncluded |= x.Name == nameOfControlToBeAdded; });
                if (!isIncluded)
                {
                    var view = ViewModels.Base.NordenixDocumentFactory.Create(type);
                    var wrapper = _wrapperFactory.Create(view);
                    _dockingManager.Children.Add(wrapper);
                    Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.AddUserAction("Page Opening: " + wrapper.Name);
                    DocumentComponentHelper.AddOpenedDocument(view);
                }
                else
                {
                    Nordenix.Common.WPF.Helpers.PrismHelper.PublishCommonInterComponentEvent(eventAggregator, Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.DocumentActivated, null);
                }

                _dockingManager.ActivateWindow(nameOfControlToBeAdded);
                // Forces a layout pass right away, so the activated page is arranged before
                // NavigationComplete is published.
                _dockingManager.InvalidateVisual();
                _dockingManager.UpdateLayout();

                Nordenix.Common.WPF.Helpers.PrismHelper.PublishCommonInterComponentEvent(eventAggregator, Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.NavigationComplete, null);
            }
            catch (Exception ex)
            {
                // Any failure empties the whole docking manager before the exception is passed on
                // to the caller.
                _dockingManager.Children.Clear();
                throw ex;
            }
        }

        /// <summary>
        /// Remove contaier from the instance of a given type
        /// </summary>
        /// <param name="type">A type identifies a container to be removed</param>
        public void RemoveContainerFromType(Type type)
        {
            // Walks from the end so that Remove does not shift children that are still to be
            // visited. IsAssignableFrom also matches derived types, so a base type or interface
            // removes every wrapper whose content inherits or implements it.
            var cnt = _dockingManager.Children.Count;
            for (var i = cnt - 1; i >= 0; i--)
            {
                var wrapper = _dockingManager.Children[i] as DockingWrapper;
                if (type.IsAssignableFrom(wrapper.Content.GetType()))
                {
                    _cancelFocusLosing(wrapper);
                    wrapper?.Dispose();
                    _dockingManager.Children.Remove(wrapper);
                    Nordenix.Common.Scenarios.Helpers.NordenixLogHelper.AddUserAction("Page Closing: " + wrapper?.Name);
                    DocumentComponentHelper.RemoveOpenedDocument(wrapper?.Content as Nordenix.Common.WPF.ViewModels.Base.IDockingComponent);
                }
            }
        }
    }
}
