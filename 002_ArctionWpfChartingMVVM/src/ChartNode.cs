/*
 * Base for chart tree nodes: a Freezable that keeps a parent link and the chart its tree belongs
 * to. It passes update notices up the parent chain and reports problems to the chart. SetOwner
 * attaches a node under a new parent, warns on parent sharing or on use after disposal, and frees
 * draw data when the node leaves its chart. Derived property callbacks call NotifyPropertyChanged,
 * which finds the chart and sends NotifyUpdate upward between lock-guarded counter steps. Dispose
 * clears both links and marks the node disposed, after which NotifyUpdate throws. The clone
 * overrides copy the links through ClonePrivates, which derived classes extend.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using static Arction.Wpf.ChartingMVVM.LightningChart;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Chart base node
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Chart base node")]
    public class ChartNode : Freezable, IChartNode, IDisposable, IChartNodeInt
    {
        /// <summary>
        /// Set only by Dispose(bool) and read through IsDisposed and SetOwner.
        /// </summary>
        [NonSerialized]
        private bool m_bDisposed;

        /// <summary>
        /// Set when Dispose runs with disposing true, alongside freeing draw data.
        /// </summary>
        [NonSerialized]
        protected bool m_bIsDisposedByOwner;

        /// <summary>
        /// Used to forward NotifyUpdate upward and walked by FindChart until a node that is not a
        /// ChartNode is reached.
        /// </summary>
        [NonSerialized]
        internal IChartNodeInt m_parent;
        /// <summary>
        /// Chart of this node's tree. It is taken from the owner in the constructor and in
        /// SetOwner, and cleared by Dispose.
        /// </summary>
        [NonSerialized]
        internal LightningChart m_chart;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartNode()
        {
            m_bDisposed = false;
            m_bIsDisposedByOwner = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartNode(IChartNode owner) : this()
        {
            // An owner that does not implement IChartNodeInt leaves both parent and chart null.
            m_parent = owner as IChartNodeInt;

            m_chart = owner is IChartNodeInt ? (owner as IChartNodeInt).Chart : null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Disposes the object
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Releases resources
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // With disposing true, a node that is also an IDDContainer frees its draw data. The
            // parent and chart links are cleared in either case, so FindChart from this node
            // returns null afterwards.
            if (disposing)
            {
                //call DDManager methods
                if (this is IDDContainer) (this as IDDContainer).FreeDrawData();

                m_bIsDisposedByOwner = true;
            }

            m_parent = null;
            m_chart = null;

            m_bDisposed = true;
        }
        #endregion

        /// <summary>
        /// Child nodes reach this entry through their m_parent field. It only forwards to
        /// NotifyUpdate, so derived overrides take part.
        /// </summary>
        void IChartNodeInt.yspxn(object sender, object source, uint updateMode, string msg) { this.NotifyUpdate(sender, source, updateMode, msg); }

        /// <summary>
        /// Passes the update upward one parent at a time, unchanged, until a node with no parent is
        /// reached. Any disposed ChartNode on the way throws ObjectDisposedException.
        /// </summary>
        internal virtual void NotifyUpdate(object sender, object source, uint updateMode, string msg)
        {
            if (this.IsDisposed)
                throw new ObjectDisposedException(this.ToString(), ryehn.relyo(16405));

            if (m_parent != null)
                if (m_parent != null) m_parent.yspxn(sender, source, updateMode, msg);
        }

        /// <summary>
        /// Interface entry for attaching a node; returns SetOwner's result.
        /// </summary>
        bool IChartNodeInt.yspxo(IChartNodeInt newOwner) { return this.SetOwner(newOwner); }

        /// <summary>
        /// Caution: Internal use!
        /// Called to indicate that this item is attached to destination in Chart tree below itself.
        /// This method should be called by the object creator before to indicate the tree structure.
        /// If return is false, then it is Guranteed that any values which rely on parent relation have not changed.
        /// If return is true, then it is indicated to object that parenting has changed and all dependencies should be recalculated.
        /// </summary>
        /// <param name="newOwner"></param>
        internal virtual bool SetOwner(IChartNodeInt newOwner)
        {
            if (m_bDisposed && m_chart != null)
                m_chart.cslvn(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, ryehn.relyo(16633), new System.Diagnostics.StackTrace().ToString(), false, null);

            //Check whether there is an actual change to avoid unnecessary parent changes
            bool changed = false;

            // Starts from the current chart, so passing this node itself as the owner keeps parent
            // and chart as they are.
            LightningChart newOwnerChart = m_chart;
            if (newOwner != this)
            {
                // Only a different parent counts as a change. Passing the same parent again still
                // refreshes the chart from it below, but returns false.
                if (newOwner != m_parent)
                {
                    // Sends a warning through a chart if the node already had another parent. The
                    // new parent is taken whatever that check finds.
                    CheckParentSharing(this, newOwner);

                    changed = true;

                    //Update the parent in any case - even if the LightningChart is disposed
                    m_parent = newOwner;
                }

                //updating parent may change the chart owner too!
                newOwnerChart = newOwner == null ? null : newOwner.Chart;
            }

            // A disposed node keeps the new parent but not the new chart, and reports false.
            if (m_bDisposed)
            {
                //Can't really update to new chart since this is disposed! but provide message
                if (newOwnerChart != null)
                    newOwnerChart.cslvn(MessageSeverity.Warning, MessageType.DisposedObjectAction, this, ryehn.relyo(16716), new System.Diagnostics.StackTrace().ToString(), false, null);

                return false;
            }

            //handle DD manager
            if (m_chart != null && m_chart != newOwnerChart && this is IDDContainer)
                (this as IDDContainer).FreeDrawData();

            // Draw data was freed just above only when the node left a chart. Example: moving from
            // chart A to chart B, or from A to no chart, frees it; staying on A, or moving from no
            // chart to B, does not.
            m_chart = newOwnerChart;

            // True tells the caller that the parent changed, so values that depend on the parent
            // must be recomputed.
            return changed;
        }

        /// <summary>
        /// Fills in defaults: this node as sender, text formatted from the type and severity when
        /// details are empty, and the current stack trace. Returns true only when a chart was there
        /// to take the message; otherwise the text goes to ryedf.rpdtg and false is returned.
        /// </summary>
        internal bool SendMessage(MessageSeverity severity, MessageType messageType, string details = "", string stackTrace = null, bool internalStateInvalid = false, Exception internalError = null, object sender = null)
        {
            if (sender == null) sender = this;

            if (string.IsNullOrEmpty(details))
                details = string.Format(ryehn.relyo(16697), messageType, severity);

            if (stackTrace == null)
                stackTrace = new System.Diagnostics.StackTrace().ToString();

            bool result = false;

            if (this.m_chart != null)
            {
                this.m_chart.cslvn(severity, messageType, sender, details, stackTrace, internalStateInvalid, internalError);
                result = true;
            }
            else
            {
                ryedf.rpdtg(string.Format(ryehn.relyo(16878), new object[] { messageType, severity, details, sender.GetType().Name, stackTrace }));
                result = false;
            }

            return result;
        }

        enum CheckRefStatus { OK, InvalidRef, ObjectDisposed }

        /// <summary>
        /// Null gives InvalidRef and a disposed ChartNode gives ObjectDisposed. Anything else,
        /// including an object that is not a ChartNode, counts as OK.
        /// </summary>
        private CheckRefStatus CheckRef(object obj)
        {
            if (obj == null)
                return CheckRefStatus.InvalidRef;
            else
            {
                ChartNode node = obj as ChartNode;
                if (node != null && node.IsDisposed)
                    return CheckRefStatus.ObjectDisposed;
                else
                    return CheckRefStatus.OK;
            }
        }

        private static string m_sParentChangedErrorMsg = ryehn.relyo(18181);

        /// <summary>
        /// Returns true and sends one RecoverableError if the array is null or any element fails
        /// CheckRef. The scan stops at the first bad element, so that element alone decides the
        /// message type. An empty array passes and returns false.
        /// </summary>
        protected bool CheckIfInvalidRefAndComplain(object[] items)
        {
            bool invalid = false;
            bool disposed = false;

            if (items != null)
            {
                foreach (object item in items)
                {
                    CheckRefStatus st = CheckRef(item);
                    if (st != CheckRefStatus.OK)
                    {
                        if (st == CheckRefStatus.ObjectDisposed) disposed = true;
                        invalid = true; break;
                    }
                }
            }
            else
                invalid = true;

            if (invalid)
            {
                string errmsg = ryehn.relyo(18017);
                var messageType = disposed ? MessageType.DisposedObjectReference : MessageType.InvalidObjectReference;
                this.SendMessage(MessageSeverity.RecoverableError, messageType, errmsg, null, false, null, null);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Single-item form: the same CheckRef rules choose between InvalidObjectReference and
        /// DisposedObjectReference.
        /// </summary>
        protected bool CheckIfInvalidRefAndComplain(object item)
        {
            CheckRefStatus st = CheckRef(item);
            if (st != CheckRefStatus.OK)
            {
                string errmsg = ryehn.relyo(18116);
                var messageType = st == CheckRefStatus.ObjectDisposed ? MessageType.DisposedObjectReference : MessageType.InvalidObjectReference;
                this.SendMessage(MessageSeverity.RecoverableError, messageType, errmsg, null, false, null, null);

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Checks if the node already has a parent other than the new owner. If so, and a chart is found,
        /// sends a parent sharing warning and returns true.
        /// </summary>
        /// <param name="actualChartInt"></param>
        /// <param name="newOwnerChartInt"></param>
        /// <returns></returns>
        internal static bool CheckParentSharing(IChartNodeInt actualChartInt, IChartNodeInt newOwnerChartInt)
        {
            // Warns only when both nodes exist, the node already has a parent, and that parent
            // differs from the new owner, so a first attachment is silent. The chart is taken from
            // the node first, then from the new owner. With neither, no warning is sent and false
            // is returned. The message names the old and new parent types.
            if (actualChartInt != null && newOwnerChartInt != null)
            {
                IChartNodeInt actualParent = actualChartInt.Parent;
                if (actualParent != newOwnerChartInt)
                {
                    if (actualParent != null)
                    {
                        LightningChart owningChart = null;      //need to look for chart from several candidates to get message through,
                        // even though one of the candidates might be disposed. LightningChart is not disposable, but can be disposing.
                        if (owningChart == null) owningChart = actualChartInt.Chart;
                        if (owningChart == null) owningChart = newOwnerChartInt.Chart;

                        if (owningChart != null)
                        {
                            owningChart.cslvn(MessageSeverity.Warning, MessageType.ParentSharingError, actualChartInt,
                            m_sParentChangedErrorMsg + ryehn.relyo(18215) + actualParent.GetType().Name + ryehn.relyo(18234) + newOwnerChartInt.GetType().Name, null, false, null);

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //IChartNodeInt
        LightningChart IChartNodeInt.Chart { get => m_chart; }
        IChartNodeInt IChartNodeInt.Parent { get => m_parent; }

        /// <summary>
        /// Uses the item's own chart when it is set. Otherwise climbs ChartNode parents until a
        /// non-ChartNode is reached, which is returned only if it is a chart. Example: a node whose
        /// cached chart is null, under a ChartNode whose parent is the chart, still finds that
        /// chart.
        /// </summary>
        internal static LightningChart FindChart(object item)
        {
            if (item is IChartNodeInt && (item as IChartNodeInt).Chart != null)
                return (item as IChartNodeInt).Chart;

            while (item != null && item is ChartNode)
                item = (item as ChartNode).m_parent;

            if (item != null && item is LightningChart) return item as LightningChart;

            return null;
        }

        internal delegate object CoerceCallback(DependencyObject d, object baseValue);

        /// <summary>
        /// propertyChangedCallback must not be null, since its Invoke is taken in every branch.
        /// validateValueCallback takes effect only when coerceValueCallback is also given.
        /// </summary>
        internal static DependencyProperty RegisterDependencyProperty<TProperty, TOwner>(
            string propertyName, TProperty defaultValue, PropertyChangedCallback propertyChangedCallback,
            CoerceCallback coerceValueCallback = null, ValidateValueCallback validateValueCallback = null)
        {
            DependencyProperty dep = null;

            if (coerceValueCallback != null && validateValueCallback != null)
                dep = DependencyProperty.Register(propertyName, typeof(TProperty), typeof(TOwner), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke, coerceValueCallback.Invoke), validateValueCallback.Invoke);
            else if (coerceValueCallback != null)
                dep = DependencyProperty.Register(propertyName, typeof(TProperty), typeof(TOwner), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke, coerceValueCallback.Invoke));
            else
                dep = DependencyProperty.Register(propertyName, typeof(TProperty), typeof(TOwner), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke));

            return dep;
        }

        /// <summary>
        /// Does nothing if no chart is found, this node is disposed, or the chart is disposing.
        /// rdxns is raised under the rdxmj lock before NotifyUpdate and lowered after it.
        /// </summary>
        internal virtual void NotifyPropertyChanged(uint updateMode, string msg = null)
        {
            LightningChart chart = FindChart(this) as LightningChart;
            if (chart != null && !this.IsDisposed && !chart.m_bDisposing)
            {
                lock (chart.rdxmj) chart.rdxns++;
                this.NotifyUpdate(this, this, updateMode, msg);
                lock (chart.rdxmj) chart.rdxns--;

                chart.cslxh();  //signal end-of-block change queue processing in LightningChart
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ChartNode();
        }

        /// <summary>
        /// The base copies property values first. The WritePreamble and WritePostscript pair then
        /// brackets the field copy as a write to this Freezable, and WritePostscript raises its
        /// Changed notification.
        /// </summary>
        protected override void CloneCore(Freezable sourceFreezable)
        {
            base.CloneCore(sourceFreezable);
            base.WritePreamble();

            this.ClonePrivates(sourceFreezable);

            base.WritePostscript();
        }

        protected override void CloneCurrentValueCore(Freezable sourceFreezable)
        {
            base.CloneCurrentValueCore(sourceFreezable);
            base.WritePreamble();

            this.ClonePrivates(sourceFreezable);

            base.WritePostscript();
        }

        /// <summary>
        /// Unlike CloneCore, the private fields are copied before the base copies property values.
        /// </summary>
        protected override void GetAsFrozenCore(Freezable sourceFreezable)
        {
            base.WritePreamble();

            this.ClonePrivates(sourceFreezable);

            base.WritePostscript();
            base.GetAsFrozenCore(sourceFreezable);
        }

        protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
        {
            base.WritePreamble();

            this.ClonePrivates(sourceFreezable);

            base.WritePostscript();
            base.GetCurrentValueAsFrozenCore(sourceFreezable);
        }

        /// <summary>
        /// Copies the parent and chart links, so a clone points at its source's parent and chart
        /// without going through SetOwner. The source must be a ChartNode, and overrides call this
        /// base version first.
        /// </summary>
        protected virtual void ClonePrivates(Freezable sourceFreezable)
        {
            var sourceAs = sourceFreezable as ChartNode;
            m_parent = sourceAs.m_parent;
            m_chart = sourceAs.m_chart;
        }

        internal bool IsDisposed { [DebuggerStepThrough] get { return m_bDisposed; } }

        /// <summary>
        /// Null when the node has no chart, for example before SetOwner or after Dispose.
        /// </summary>
        internal IRenderingEngine GetRenderingEngine()
        {
            if (this.m_chart != null)
                return this.m_chart.m_rd;
            else
                return null;
        }

        /// <summary>
        /// Handles safe transfer of instance ownership with disposing and nulling of the old value and indicating new value.
        /// </summary>
        /// <typeparam name="TNode"></typeparam>
        /// <param name="field"></param>
        /// <param name="newValue"></param>
        /// <param name="owner"></param>
        /// <param name="onNull"></param>
        internal static void SetChildNode<TNode>(ref TNode field, TNode newValue, IChartNodeInt owner, System.Action onNull = null) where TNode : class, IChartNodeInt
        {
            // The old child is disposed only when it differs from the new one, so assigning the
            // same node again keeps it alive. A non-null new child is then attached to owner
            // through yspxo, which calls SetOwner. onNull runs only when null is assigned.
            if (field is IDisposable && field != null && field != newValue)
                (field as IDisposable).Dispose();

            field = newValue; 
            if (field != null)
            { field.yspxo(owner); }
            else if (onNull != null)
            { onNull(); }
        }
  
        internal static bool SetIfChanged<T>(ref T field, T value) where T : IComparable
        {
            // Writes only when CompareTo reports a difference, and returns whether it wrote. field
            // must not be null, since CompareTo is called on it.
            if (field.CompareTo(value) == 0)
                return false;
            else
                field = value;
            return true;
        }
    }
}
