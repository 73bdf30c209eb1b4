/*
 * Base for serializable chart objects arranged in a tree. Each node holds its parent and its
 * owning LightningChart, and neither is serialized. Edits bubble upward: NotifyChanged passes the
 * change to the parent's xvryd, which calls that parent's NotifyChanged, until a node without a
 * parent is reached. SetParent moves a node, warns when it already belongs elsewhere, takes the
 * chart from the new parent and frees draw data when the chart changes. After Dispose cuts both
 * links, NotifyChanged and SetParent throw.
 */
using System;
using System.ComponentModel;

namespace Arction.WinForms.Charting
{
    [Serializable]
    [TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Chart base node")]
    public class ChartNode : IChartNode, IDisposable, IChartNodeInt
    {
        /// <summary>
        /// Prefix of the parent-sharing warning; CheckParentSharing appends the old and new parent
        /// type names.
        /// </summary>
        private static string m_sParentChangedErrorMsg = "This chart object is already used in another chart."
        + "\r\nThe object must be used only during the initialization, before it is used by the chart that owns it."
        + "\r\nObject type: ";

        [NonSerialized]
        private bool m_bDisposed;

        [NonSerialized]
        protected bool m_bIsDisposedByOwner;

        [NonSerialized]
        internal IChartNodeInt m_parent;

        [NonSerialized]
        internal LightningChart m_chart;

        public ChartNode()
        {
            m_bDisposed = false;
            m_bIsDisposedByOwner = false;

        }

        /// <summary>
        /// An owner that is null or not an IChartNodeInt leaves both the parent and the chart null.
        /// </summary>
        public ChartNode(IChartNode owner) : this()
        {
            m_parent = owner as IChartNodeInt;
            m_chart = owner is IChartNodeInt ? (owner as IChartNodeInt).Chart : null;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Derived classes that release chart resources must do so before calling this base method,
        /// because m_chart is cleared here whatever the value of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free draw data
                if (this is IDDContainer)
                    (this as IDDContainer).FreeDrawData();
                m_bIsDisposedByOwner = true;
            }

            m_parent = null;
            m_chart = null;
            m_bDisposed = true;
        }

        /// <summary>
        /// This is one link in the notification chain: a child calls it on its parent, and the
        /// parent continues with its own NotifyChanged.
        /// </summary>
        void IChartNodeInt.xvryd(object context, object item, uint change, string description)
        {
            NotifyChanged(context, item, change, description);
        }

        /// <summary>
        /// Called by derived class whenever this object has been updated.
        /// By default notifies parent object.
        /// Must NOT be used by user.
        /// </summary>
        internal virtual void NotifyChanged(object context, object item, uint change, string description)
        {
            if (m_bDisposed)
                throw new ObjectDisposedException(this.ToString(), "Changed() called while object being disposed.");
            
            // A node with no parent ends the chain here.
            if (m_parent != null)
                m_parent.xvryd(context, item, change, description);
        }

        bool IChartNodeInt.ylogk(IChartNodeInt newParent)
        {
            return SetParent(newParent);
        }

        /// <summary>
        /// Sets the parent node and takes the owning chart from it.
        /// </summary>
        internal virtual bool SetParent(IChartNodeInt newParent)
        {
            if (m_bDisposed)
                throw new ObjectDisposedException(this.ToString(), "Changed() called while object being disposed.");

            // The result is true only when the parent reference actually changed. Passing the
            // current parent returns false but still refreshes the chart from it, and passing this
            // node itself changes nothing.
            bool bool_result = false;

            LightningChart newChart = m_chart;

            if (newParent != this)
            {
                if (newParent != this.m_parent)
                {
                    // The sharing check only reports a warning; the move goes ahead whether or not
                    // the warning fires.
                    ChartNode.CheckParentSharing(this, newParent);
                    bool_result = true;
                    this.m_parent = newParent;
                }

                // A null parent detaches the node from any chart.
                newChart = newParent == null ? null : newParent.Chart;
            }


            if (m_bDisposed)
            {
                if (newChart != null)
                {
                    newChart.khrnr(Arction.WinForms.Charting.MessageSeverity.Warning, Arction.WinForms.Charting.MessageType.DisposedObjectAction, this, "Chart node object being used after disposed.", (new System.Diagnostics.StackTrace()).ToString(), false);
                }
                return false;
            }

            // Draw data held while attached is freed when the node moves to a different chart or
            // to none. A first attachment, made while m_chart is still null, frees nothing.
            if (m_chart != null && m_chart != newChart && this is IDDContainer)
                (this as IDDContainer).FreeDrawData();

            m_chart = newChart;

            return bool_result;
        }

        internal bool ReportMessage(MessageSeverity enumMsgSeverity, MessageType enumMsgType, string msg = "", string m_sDebugInfo = null, bool bGatherDetailInformation = false, System.Exception internalError = null, object sender = null)
        {
            // Returns true when a chart received the message. Without a chart the text goes to
            // eexgs.vycgs and false is returned. A missing sender, message or debug info defaults
            // to this node, a generated line naming the type and severity, and the current stack
            // trace.
            if (sender == null)
                sender = this;

            if (String.IsNullOrEmpty(msg))
                msg = String.Format("Chart message event of type {0} and severity {1}", enumMsgType, enumMsgSeverity);
            if (m_sDebugInfo == null)
                m_sDebugInfo = (new System.Diagnostics.StackTrace()).ToString();

            bool bool_result = false;

            if (m_chart != null)
            {
                m_chart.khrnr(enumMsgSeverity, enumMsgType, sender, msg, m_sDebugInfo, bGatherDetailInformation, internalError);
                bool_result = true;
            }
            else
            {
                eexgs.vycgs((string.Format("Chart message raised but was not registered by any chart components. \nmessageType={0}\nmessageSeverity={1}\ndetails={2}\nsender={3}\n\nTracking info:\n{4}", enumMsgType, enumMsgSeverity, msg, sender.GetType().Name, m_sDebugInfo)));
                bool_result = false;
            }
            return bool_result;
        }

        /// <summary>
        /// The outcome of checking one reference: null is Invalid, a disposed ChartNode is
        /// ValidButMarkedForAutodispose, and anything else, including a non-ChartNode object, is
        /// Valid.
        /// </summary>
        private enum AcceptableRef
        {
            Valid, Invalid, ValidButMarkedForAutodispose
        }

        private AcceptableRef GetAcceptableReference(object o)
        {
            if (o == null)
                return AcceptableRef.Invalid;
            ChartNode pn = o as ChartNode;
            if (pn != null && pn.IsDisposed)
                return AcceptableRef.ValidButMarkedForAutodispose;
            return AcceptableRef.Valid;
        }

        /// <summary>
        /// Checks if any of the multiple item references are invalid or have been marked as invalid by autodispose feature. If yes, the method calls error reporter to report during runtime.
        /// </summary>
        /// <returns></returns>
        protected bool CheckIfInvalidRefAndComplain(object[] items)
        {
            bool isRefInvalid = false;
            bool markedForAutodispose = false;
            // A null array counts as invalid. Scanning stops at the first bad item, and that
            // item's kind picks the message type: for [node, null, disposedNode] the scan stops at
            // null and reports TriedToUseInvalidItem. An empty array returns false.
            if (items != null) 
                foreach (object ch in items)
                {
                    AcceptableRef res = GetAcceptableReference(ch);
                    if (res != AcceptableRef.Valid)
                    {
                        if (res == AcceptableRef.ValidButMarkedForAutodispose)
                            markedForAutodispose = true;
                        isRefInvalid = true;
                        break;
                    }
                }
            else
                isRefInvalid = true;

            if (isRefInvalid)
            {
                string fmt = "Trying to use invalid indexer reference, {0}.";
                MessageType msgType = markedForAutodispose ? MessageType.TriedToUseDisposedItem : MessageType.TriedToUseInvalidItem;
                ReportMessage(MessageSeverity.RecoverableError, msgType, fmt, null, false, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if reference is invalid or has been marked as invalid by autodispose feature. If yes, the method calls error reporter to report during runtime.
        /// </summary>
        /// <returns></returns>
        protected bool CheckIfInvalidRefAndComplain(object item)
        {
            // Reports in the same way as the array overload, for a single reference; true means a
            // problem was reported.
            AcceptableRef res = GetAcceptableReference(item);
            if (res == AcceptableRef.Valid)
                return false;

            string fmt = "Trying to use invalid indexer reference, {0}.";
            MessageType msgType = res == AcceptableRef.ValidButMarkedForAutodispose ? MessageType.TriedToUseDisposedItem : MessageType.TriedToUseInvalidItem;
            ReportMessage(MessageSeverity.RecoverableError, msgType, fmt, null, false, null);
            return true;
        }

        /// <summary>
        /// Returns true if the item already has another parent and a parent sharing warning was reported.
        /// </summary>
        internal static bool CheckParentSharing(IChartNodeInt item, IChartNodeInt newParent)
        {
            // Nothing is reported unless the item already has a different, non-null parent. The
            // warning goes to the item's own chart, or else to the new parent's; if neither has a
            // chart, the method returns false without reporting.
            if (item != null && newParent != null)
            {
                IChartNodeInt oldParent = item.Parent;
                if (oldParent != newParent && oldParent != null)
                {
                    LightningChart co = null;
                    if (co == null) 
                        co = item.Chart;
                    if (co == null) 
                        co = newParent.Chart;
                    
                    if (co != null)
                    {
                        co.khrnr(MessageSeverity.Warning, MessageType.ParentSharingError, item, m_sParentChangedErrorMsg + " The currently existing parent is of type " + oldParent.GetType().Name + " and the new intended parent of type " + newParent.GetType().Name, null, false);
                        return true;
                    }
                }
            }
            return false;
        }

        LightningChart IChartNodeInt.Chart
        {
            get
            {
                return m_chart;
            }
        }

        IChartNodeInt IChartNodeInt.Parent
        {
            get
            {
                return m_parent;
            }
        }

        /// <summary>
        /// Finds root chart object.
        /// </summary>
        internal static LightningChart FindChart(object o)
        {
            // A node that already knows its chart returns it at once; the loop body always
            // returns, so it runs at most once.
            while (o is IChartNodeInt && (o as IChartNodeInt).Chart != null)
                return (o as IChartNodeInt).Chart;

            // Otherwise the method climbs m_parent links while the object is a ChartNode. The walk
            // ends at the first object that is not a ChartNode, which is returned only if it is a
            // LightningChart; any other parent type gives null.
            while (o != null && o is ChartNode )
                o = (o as ChartNode).m_parent;

            if (o != null && o is LightningChart)
                return o as LightningChart;

            return null;
        }


        internal bool IsDisposed
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_bDisposed; }
        }


        /// <summary>
        /// Returns null while the node is not attached to a chart.
        /// </summary>
        internal Arction.RenderingEngine.IRenderingEngine GetRenderingEngine()
        {
            if (m_chart != null)
                return m_chart.m_rd;
            return null;
        }


        /// <summary>
        /// Assings new item into variable while first disposing previously assigned item.
        /// Also sets new item's parent.
        /// </summary>
        internal static void AssignChildNode<T>(ref T variable, T newItem, IChartNodeInt thisParent, Action newItemIsNullAction = null)
            where T : class,  IChartNodeInt
        {
            // free previous object
            if (variable is System.IDisposable && variable != null)
                if (!((object)variable as System.IDisposable == (object)newItem))
                    (variable as System.IDisposable).Dispose();

            // assign new item
            variable = newItem;

            // The old child has already been disposed unless it is the same instance as newItem,
            // so reassigning the current child keeps it alive. A non-null new item is then
            // parented through ylogk, and a null one runs the optional callback.
            if (variable != null)
                (variable).ylogk(thisParent);
            else if (newItemIsNullAction != null) // if new item == null and newItemIsNull action is not null then call it
                newItemIsNullAction();
        }

        /// <summary>
        /// Compares if values are different. If yes then returns true and sets the new value into variable's reference.
        /// </summary>
        internal static bool SetIfChanged<T>(ref T variable, T value)
            where T : IComparable
        {
            // variable must not be null when T is a reference type, because CompareTo is called on
            // it. For example, with variable 5, value 5 returns false and leaves it unchanged,
            // while value 7 stores 7 and returns true.
            if (variable.CompareTo(value) == 0)
                return false;
            else
                variable = value;
            return true;
        }
    }
}
