using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Docking.Wrappers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Controllers;
using Nordenix.Feedback.ViewModels.Base;
using Nordenix.Feedback.Docking.Wrappers;
using Prism.Events;
using Prism.Ioc;
using Syncfusion.Data.Extensions;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;

namespace Nordenix.Feedback.Docking
{
    /// <remarks>
    /// This class adapts the concrete library used so we can swap it for another library in the future if so needed.
    /// This class knows about concrete features of the library while also trying to not expose any API. 
    /// </remarks>
    public partial class DockingAdapter
    {
        #region Fields
        /// <summary>
        /// Fires once a second for the control's lifetime and is stopped on Unloaded; the tick only
        /// acts when a dock state change has been flagged since the last tick.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// Set by DockStateChanged and cleared by the timer, so several changes within one second
        /// cost a single pass over the windows.
        /// </summary>
        private bool _stateChanged;
        private readonly DockingWrapperFactory _wrapperFactory;
        /* The docking library adaption is temporarily here */
        private readonly DockingManager _dockingManager;

        #endregion

        #region constructor
        public DockingAdapter()
        {
            InitializeComponent();

            /* The docking library adaption is temporarily here */
            _dockingManager = this.PART_DockingManager;
            _wrapperFactory = new DockingWrapperFactory();

            /* Setting the active window at a timer because we can not capture 
             * opering the new windows (default, floation or autohide) */
            _dockingManager.DockStateChanged += docking_DockStateChanged;
            _timer.Interval = new TimeSpan(0, 0, 1);
            _timer.Tick += timer_Tick;
            _timer.Start();

            /* Unsubcribe events */
            this.Unloaded += (_, _) =>
            {
                _timer.Stop();
            };
        }
        #endregion

        #region independent methods
        private void docking_DockStateChanged(FrameworkElement sender, DockStateEventArgs e)
        {
            _stateChanged = true;
        }

        /// <summary>
        /// Detaches every floating dock window from its owner after a dock state change, so that
        /// float windows are not tied to the main window.
        /// </summary>
        private void timer_Tick(object? sender, EventArgs e)
        {
            if (!_stateChanged) {
                return;
            }

            foreach (Window w in Application.Current.Windows)
            {
                if (w is NativeFloatWindow)
                {
                    w.Owner = null;
                }
            }

            // Cleared only after the pass over the windows, so a change raised during the pass is
            // handled on the next tick.
            _stateChanged = false;
        }

        /// <summary>
        /// Defers layout loading to the DockingManager's Loaded event, so this must be called
        /// before the adapter is added to a region.
        /// </summary>
        public void HandleInitialLoad() {
            /* Read user layout file or create default layout */
            _dockingManager.Loaded += (_, _) => { _loadDockState(); };

        }
        /// <summary>
        /// Write failures from access rights are dropped silently; any other failure is logged and
        /// swallowed, so saving never throws.
        /// </summary>
        public void SaveDockState()
        {
            string fileName = FeedbackAppResourcesController.UserDockingLayoutFilePath;

            try
            {
                _dockingManager.SaveDockState(fileName);
            }
            catch (UnauthorizedAccessException)
            {
            }
            //Log other exceptions that are not application critical. 
            catch (Exception e)
            {
                NordenixLogHelper.LogForDiagnosticsAsync(e, "Saving Docking state failed, ignored:" + fileName);
            }
        }

        /// <summary>
        /// Reads the layout twice. The first pass only creates a wrapper for each
        /// DockingParams/Name entry that is not yet a child. The second pass hands the XML to the
        /// DockingManager, which can only place children that already exist.
        /// </summary>
        private void _loadDockState() {

            string saveFilePath = FeedbackAppResourcesController.UserDockingLayoutFilePath;
            string defaultFilePath = FeedbackAppResourcesController.ResourceDefaultDockingLayoutFilePath;
            string defaultFileName = "FeedbackDefaultDockingLayout.xml";

            XmlReader? xmlReader = null;
            Stream? stream = null;

            // Checked once, so both passes read the same source, either the user file or the
            // embedded default.
            bool userFileExists = File.Exists(saveFilePath);
            try
            {
                if (userFileExists)
                {
                    xmlReader = XmlReader.Create(saveFilePath);
                }
                else
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();

                    // Matches by suffix, so the first embedded resource ending in this file name
                    // is used, whatever its namespace prefix.
                    var resourceName = assembly.GetManifestResourceNames()
                        .FirstOrDefault(r => r.EndsWith(defaultFileName));

                    if (string.IsNullOrEmpty(resourceName))
                    {
                        throw new Exception(message: $"Embedded resource {defaultFileName} not found.");
                    }

                    stream = assembly.GetManifestResourceStream(resourceName);
                    if (stream == null)
                    {
                        throw new Exception(message: $"Unable to load embedded resource stream: {resourceName}");
                    }

                    xmlReader = XmlReader.Create(stream);
                }

                // Assumes each DockingParams element is followed by a Name element holding a type
                // name that the document factory accepts.
                while (xmlReader.ReadToFollowing("DockingParams"))
                {
                    xmlReader.ReadToFollowing("Name");
                    string typeName = xmlReader.ReadElementContentAsString();

                    // Skips names already present, so duplicate entries in the file, or a repeated
                    // load, never add a page twice.
                    if (!_dockingManager.Children.OfType<DockingWrapper>().Any(x => x.Name == typeName))
                    {
                        IDockingComponent viewModel = NordenixFeedbackDocumentFactory.Create(typeName);

                        DockingWrapper wrapper = _wrapperFactory.Create(viewModel);
                        _dockingManager.Children.Add(wrapper);
                        DocumentComponentHelper.AddOpenedDocument(viewModel);
                    }
                }

                // The reader is forward-only, so it is closed here and reopened for the second
                // pass.
                xmlReader.Dispose();
                stream?.Dispose();

                try
                {

                    if (userFileExists)
                    {
                        xmlReader = XmlReader.Create(saveFilePath);
                    }
                    else
                    {
                        // Create a new stream for the second parse
                        stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(r => r.EndsWith(defaultFileName)));
                        xmlReader = XmlReader.Create(stream);
                    }

                    // A user layout that the DockingManager rejects is replaced with a copy of the
                    // default file and loaded again. A rejected embedded default is not retried.
                    if (!_dockingManager.LoadDockState(xmlReader) && userFileExists)
                    {
                        xmlReader.Dispose();
                        File.Delete(saveFilePath);
                        File.Copy(defaultFilePath, saveFilePath);
                        _dockingManager.LoadDockState(saveFilePath);
                    }

                    //In most cases if the plot is open this is the most probable view activate the page. 
                    string eegPlotName = nameof(Nordenix.Feedback.ViewModels.EEGPlot.FeedbackEEGPlotContainerViewModel);
                    // Activates the EEG plot container only when the layout produced it as a
                    // document.
                    DocumentWrapper? firstVisibleDocument = _dockingManager.Children.OfType<DocumentWrapper>()
                        .FirstOrDefault(d => d.Name == eegPlotName);
                    if (firstVisibleDocument != null)
                    {
                        _dockingManager.ActivateWindow(firstVisibleDocument.Name);
                    }
                }
                //Delete the wrong ordered manager. reason: this is like a recovery from the problem if the old layout is corrupt. 
                // If there is another cause actvation of the startup page must be looked at for the user layout (the one copied from default). 
                catch (IOException e) when ((e.HResult & 0xFFFF) == 32 || (e.HResult & 0xFFFF) == 33)
                {
                    // Handle the case where another process is using or locking the file
                }
                catch (Exception loadDockStateFailureEx)
                {
                    xmlReader.Dispose();
                    // Any other load failure resets the user file to the default copy and loads
                    // from it.
                    File.Delete(FeedbackAppResourcesController.UserDockingLayoutFilePath);
                    File.Copy(defaultFilePath, FeedbackAppResourcesController.UserDockingLayoutFilePath);
                    if (!_dockingManager.LoadDockState(FeedbackAppResourcesController.UserDockingLayoutFilePath))
                    {
                        NordenixLogHelper.LogForDiagnosticsAsync(
                            new Exception(message: $"no success in LoadDockState"), $"Failure in  loading Dock State but reading and creating view models were ok.");
                    }
                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();

                }
            }
            catch (Exception readXMLFailureEx)
            {
                NordenixLogHelper.LogForDiagnosticsAsync(readXMLFailureEx, $"Failure in reading xml file while loading Dock State");
            }
            finally
            {
                xmlReader?.Dispose();
                stream?.Dispose();
            }

            //Cleanin here. 
            //delete all wrongly added children of _dockingManager
            var itemToBeRemovedIndexes = new List<int>();
            // Walks from the end so that removing by index does not shift the indexes still to be
            // visited.
            for (int index = _dockingManager.Children.Count - 1; index > -1; index--)
            {
                if (_dockingManager.Children[index] is not DockingWrapper)
                {
                    itemToBeRemovedIndexes.Add(index);
                }
            }
            itemToBeRemovedIndexes.ForEach(x => { _dockingManager.Children.RemoveAt(x); });

        }

        // Sometimes user might do unexpected resize/move/open eventcallback functions which causes inproper screen.
        // This function moves all default open views back to their places.
        public void ResetDockState()
        {
            // Deleting the user file makes the following load fall back to the embedded default.
            File.Delete(FeedbackAppResourcesController.UserDockingLayoutFilePath);
            var openedDocuments = DocumentComponentHelper.GetOpenedDocuments();
            // Assumes RemoveOpenedDocument shrinks the list returned by GetOpenedDocuments; if it
            // does not, this loop never ends.
            while (openedDocuments.Any())
            {
                DocumentComponentHelper.RemoveOpenedDocument(openedDocuments[0]);
            }

            foreach (var menu in _dockingManager.Children)
            {
                DockingWrapper? control = menu as DockingWrapper;
                control?.Dispose();
            }

            NordenixLogHelper.AddUserAction("Reset Layout");
            System.Threading.Thread.Sleep(100);
            // Children must be empty before reloading; otherwise the name check in the load would
            // keep the old pages.
            _dockingManager.Children.Clear();
            _loadDockState();
        }

        public void InvalidateDocumentPages() {
            Application.Current.Dispatcher.BeginInvoke(() => {
                // Casts every child with a null-forgiving operator, so a child that is not a
                // DockingWrapper throws here.
                for (int i = _dockingManager.Children.Count - 1; 0 <= i; i--) {

                    var docComponent = ((_dockingManager.Children[i] as DockingWrapper)!).Content as IDocumentComponent;
                    docComponent?.InvalidatePage();
                }
            });
        }

        public DockingWrapper? GetActiveDocument() {
            DockingWrapper? currentDocument = _dockingManager.ActiveWindow as DockingWrapper;

            return currentDocument;
        }

        private bool _cancelFocusLosing(ContentControl control){
            bool cancelFocusLosing = false; //Currently no need, but in the future there may be some behaivor that needs this

            return cancelFocusLosing;
        }

        private void PART_DockingManager_WindowClosing(object sender, WindowClosingEventArgs e)
        {
            DockingWrapper? control = e.TargetItem as DockingWrapper;
            // The target is passed even when it is not a DockingWrapper; the null-conditional
            // calls below tolerate that.
            e.Cancel = _cancelFocusLosing(control!);

            if (!e.Cancel)
            {
                control?.Dispose();
                _dockingManager.Children.Remove(control);

                NordenixLogHelper.AddUserAction("Page Closing: " + control?.Name);
            }
        }

        private void PART_DockingManager_CloseButtonClick(object sender, CloseButtonEventArgs e) //Clicking an X button on the tab page.
        {

            DockingWrapper? control = e.TargetItem as DockingWrapper;//The actual content
            if (control == null)
            {
                return;
            }

            e.Cancel = _cancelFocusLosing(control);

            if (!e.Cancel)
            {
                control.Dispose();
                _dockingManager.Children.Remove(control);
                NordenixLogHelper.AddUserAction("Page Closing: " + control.Name);
                DocumentComponentHelper.RemoveOpenedDocument(control.Content as IDockingComponent);
            }
        }

        #endregion
        
        #region Adaded from DockingLayout
        /// <summary>
        /// Creates the page for this view model type if needed and activates it.
        /// NavigationComplete is published on every path that does not cancel or throw.
        /// </summary>
        public void Navigate(Type type){
    
            try
            {
                IEventAggregator eventAggregator = Prism.Ioc.ContainerLocator.Current.Resolve<IEventAggregator>();
                //If the active window is already the right one, then tell everyone that we are ready to go on.
                DockingWrapper? lastActiveControl = GetActiveDocument();
                // Compares the exact type; a subclass of the requested type counts as a different
                // page.
                if (lastActiveControl != null && lastActiveControl.Content.GetType() == type)
                {
                    PrismHelper.PublishCommonInterComponentEvent(eventAggregator, Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.NavigationComplete, null);
                    return;
                }

                /* Cancel navigate? */
                if (_cancelFocusLosing(lastActiveControl!))
                {
                    return;
                }

                bool isIncluded = false;
                string nameOfControlToBeAdded = type.Name;
                // Wrappers are matched by Name equal to the view model type name, the same key
                // used by the layout file and by ActivateWindow.
                this._dockingManager.Children.ForEach(x => { isIncluded = isIncluded || (x.Name == nameOfControlToBeAdded); });

                if (!isIncluded)
                {
                    IDockingComponent viewModel = NordenixFeedbackDocumentFactory.Create(type);
                    DockingWrapper newControl = this._wrapperFactory.Create(viewModel);

                    this._dockingManager.Children.Add(newControl); 
                    NordenixLogHelper.AddUserAction("Page Opening: " + newControl.Name); //Log
                    DocumentComponentHelper.AddOpenedDocument(viewModel);
                }
                else
                {
                    PrismHelper.PublishCommonInterComponentEvent(eventAggregator, Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.DocumentActivated, null);
                }
                
                this._dockingManager.ActivateWindow(nameOfControlToBeAdded);
                this._dockingManager.InvalidateVisual();
                this._dockingManager.UpdateLayout();
                PrismHelper.PublishCommonInterComponentEvent(eventAggregator, Nordenix.Common.WPF.Models.Events.CommonInterComponentEventType.NavigationComplete, null);
            }
            catch (Exception e)
            {
                // Clears all pages before rethrowing, so the caller's catch runs with an empty
                // docking area.
                this._dockingManager.Children.Clear();      //If fail, remove all controls in the docking manager to prevent crash (and pop-up "critical error crashes").
                throw e;
            }
        }
        public void RemoveContainerFromType(Type type)
        {
            int viewCount = this._dockingManager.Children.Count;

            // Iterates backward so removals do not skip the next child.
            for (int i = viewCount - 1; i >= 0; i--){ //Itterating from end to start.
                DockingWrapper? oldControl = this._dockingManager.Children[i] as DockingWrapper;

                // Uses IsAssignableFrom, so this also closes pages whose view model derives from
                // the type. Throws if any child is not a DockingWrapper.
                if (type.IsAssignableFrom(oldControl!.Content.GetType())){
                    // The result is ignored, so removal is never cancelled here.
                    _cancelFocusLosing(oldControl);
                    oldControl?.Dispose();
                    _dockingManager.Children.Remove(oldControl);

                    NordenixLogHelper.AddUserAction("Page Closing: " + oldControl?.Name);
                    DocumentComponentHelper.RemoveOpenedDocument(oldControl!.Content as IDockingComponent);
                }
            }
        }
        #endregion
    }
}
