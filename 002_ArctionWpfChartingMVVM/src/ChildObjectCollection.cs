using System;
using System.Linq;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// <para>
    /// This collection extends the FreezableCollection to 
    /// observe CollectionChanged event internally.
    /// </para><para>
    /// Add/remove/move/etc. operations have to be synchronized to the owner
    /// object, which is intercepted internally via this collection class.
    /// </para>
    /// </summary>
    public class ChildObjectCollection<T> : System.Windows.FreezableCollection<T> where T : System.Windows.Freezable
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the ChildObjectCollection class.
        /// </summary>
        public ChildObjectCollection()
        {
            // The collection subscribes to its own change notifications so every add or remove is
            // forwarded to eventListeners.
            collection = this;
            collection.CollectionChanged += collection_CollectionChanged;
        }

        /// <summary>
        /// Occurs when the collection changes either by adding or removing items. 
        /// </summary>
        public event CollectionChangedEventHandler CollectionChanged
        {
            add
            {
                // Handlers are kept in a plain list, so adding the same handler twice makes it run
                // twice.
                eventListeners.Add(value);
            }
            remove
            {
                eventListeners.Remove(value);
            }
        }

        /// <summary>
        /// CollectionChanged handler function (synchronization).
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        internal void collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged(sender, e);
        }

        /// <summary>
        /// Initializes a new instance of the ChildObjectCollection class 
        /// that contains elements copied from the specified collection.
        /// </summary>
        /// <param name="collection">The collection from which the elements are copied. </param>
        public ChildObjectCollection(System.Collections.Generic.IEnumerable<T> collection) : base(collection)
        {
            this.collection = this;
            this.collection.CollectionChanged += collection_CollectionChanged;
        }

        /// <summary>
        /// Initializes a new instance of the ChildObjectCollection class that is empty 
        /// and has the specified initial capacity.
        /// </summary>
        /// <param name="capacity">
        /// The number of elements that the new list can initially store.
        /// </param>
        public ChildObjectCollection(int capacity) : base(capacity)
        {
            collection = this;
            collection.CollectionChanged += collection_CollectionChanged;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a range of objects to the collection at the end.
        /// </summary>
        /// <param name="collection">Collection with objets</param>
        public void AddRange(System.Collections.Generic.IList<T> collection)
        {
            if (collection == null)
            {
                return;
            }

            var collectionCount = collection.Count;

            if (collectionCount < 1)
            {
                return;
            }

            // Disable CollectionChanged
            this.collection.CollectionChanged -= collection_CollectionChanged;

            // Holds the first null element index; nulls are skipped rather than added.
            int warningIndex = -1;
            for (int i = 0; i < collectionCount; i++)
            {
                if (collection[i] != null)
                    Add(collection[i]);
                else if (warningIndex < 0)
                    warningIndex = i;
            }

            this.collection.CollectionChanged += collection_CollectionChanged;
            // The Add notice carries only the items that were added; skipped nulls are left out.
            var addedItems = collection.Where(item => item != null).ToList();
            if (addedItems.Count > 0)
                OnCollectionChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                    System.Collections.Specialized.NotifyCollectionChangedAction.Add, (System.Collections.IList)addedItems));

            if (0 <= warningIndex)
            {
                    // A warning is reported through the owning chart, reached directly or through
                    // the owner node's chart; with no chart it is dropped.
                    ChartNode node = ownerWeakRef.Target as ChartNode;
                    LightningChart chart = null;
                    if (node != null)
                        chart = node.ownerChart;
                    if (chart == null && ownerWeakRef != null)
                        chart = ownerWeakRef.Target as LightningChart;
                    chart?.ReferenceError(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, $"[ChildObjectCollection.AddRange] Unsupported (null) collection element at index {warningIndex}", "", false, null);
            }
        }

        /// <summary>
        /// Removes a range of objects in the collection.
        /// </summary>
        /// <param name="startIndex">Zero based start index</param>
        /// <param name="stopIndex">Zero based stop index</param>
        public void RemoveRange(int startIndex, int stopIndex)
        {
            // Fix input
            if (startIndex > stopIndex)
            {
                // Reversed bounds are swapped, so RemoveRange(5, 2) removes indexes 2 to 5.
                int temp = startIndex;
                startIndex = stopIndex;
                stopIndex = temp;
            }

            if (startIndex < 0)
            {
                startIndex = 0;
            }

            // Bounds are clamped to the collection; on an empty collection stopIndex becomes -1
            // and nothing is removed.
            if (stopIndex > Count - 1)
            {
                stopIndex = Count - 1;
            }

            // Calculate number of obects
            int numOfObjects = stopIndex - startIndex + 1;
            if (numOfObjects < 1)
            {
                return;
            }

            // Store elemets to be removed.
            System.Windows.Freezable[] elementsToRemove = new System.Windows.Freezable[numOfObjects];

            // Disable CollectionChanged
            collection.CollectionChanged -= collection_CollectionChanged;

            for (int i = 0; i < numOfObjects; i++)
            {
                // Each removal shifts the rest down, so the same index is read and removed
                // numOfObjects times.
                elementsToRemove[i] = base[startIndex];
                RemoveAt(startIndex);
            }

            collection.CollectionChanged += collection_CollectionChanged;
            OnCollectionChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                System.Collections.Specialized.NotifyCollectionChangedAction.Remove, (System.Collections.IList)elementsToRemove));
        }

        /// <summary>
        /// Removes objects from the beginning of collection.
        /// </summary>
        /// <param name="count">How many items are removed</param>       
        public void RemoveFromBeginning(int count)
        {
            // Fix input
            if (count < 0)
            {
                return;
            }

            // Removing at least Count items clears the collection, which raises the normal
            // per-item notification instead of a batched one.
            if (count >= Count)
            {
                Clear();
                return;
            }

            // Store elemets to be removed.
            T[] elementsToRemove = new T[count];

            // Disable CollectionChanged
            collection.CollectionChanged -= collection_CollectionChanged;

            for (int i = 0; i < count; i++)
            {
                elementsToRemove[i] = base[0];
                RemoveAt(0);
            }

            collection.CollectionChanged += collection_CollectionChanged;
            OnCollectionChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                System.Collections.Specialized.NotifyCollectionChangedAction.Remove, (System.Collections.IList)elementsToRemove));
        }

        /// <summary>
        /// Return the contents of ChildObjectCollection as a List
        /// </summary>
        /// <returns>New Generic.List of this collection</returns>
        public System.Collections.Generic.List<T> ToList()
        {
            return new System.Collections.Generic.List<T>(this);
        }

        /// <summary>
        /// Do changes to a list using a single delegate.
        /// CollectionChanged event is not fired after each call.
        /// </summary>
        public void ApplyDelegate(Action<System.Collections.Generic.IList<T>> action)
        {
            // Changes made inside the delegate still raise CollectionChanged; the flag is set but
            // these methods do not read it.
            bypassEvent = true;
            action(this);
            bypassEvent = false;

            // After the delegate the owner is invalidated once with a zero mask.
            OnCollectionChanged();
        }
        #endregion

        #region Internal and protected methods and variables

        internal void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            foreach (CollectionChangedEventHandler handler in eventListeners)
            {
                handler(sender, e);
            }

            // lastCount records the size after listeners have run.
            lastCount = Count;
        }

        internal virtual void OnCollectionChanged(uint dataRowChangedInvalidationMask = 0)
        {
            // The owner is held weakly; nothing happens once it is collected or was never set.
            if (ownerWeakRef.IsAlive)
            {
                if (ownerWeakRef.Target is ChartNode)
                {
                    (ownerWeakRef.Target as ChartNode).InvalidateDataObject(dataRowChangedInvalidationMask, null);
                }
                else if (ownerWeakRef.Target is LightningChart)
                {
                    (ownerWeakRef.Target as LightningChart).ResetDataInEngine(dataRowChangedInvalidationMask);
                }
            }
        }

        internal virtual void EnableCollectionChanged()
        {
            // Adding this twice without removing it registers the handler twice.
            eventListeners.Add(data3D_CollectionChanged);
        }

        internal virtual void DisableCollectionChanged()
        {
            eventListeners.Remove(data3D_CollectionChanged);
        }

        /// <summary>
        /// Observcollection CollectionChanged event handler for Data3D row collections.
        /// </summary>
        /// <param name="sender">Parent object</param>
        /// <param name="e">Event arguments</param>
        internal virtual void data3D_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A ChartNode owner takes precedence; the chart is looked up only when the owner is
            // not a node.
            ChartNode dataObj = ownerWeakRef.Target as ChartNode;
            LightningChart chart = dataObj != null ? null : ownerWeakRef.Target as LightningChart;
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    if (dataObj != null)
                    {
                        // New or replacing items are given this collection's owner, so children
                        // always point back to the owner.
                        SetSubNodeOwners(e.NewItems, dataObj);
                    }
                    else if (chart != null)
                    {
                        SetSubNodeOwners(e.NewItems, chart);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                // Removals leave old owner links unchanged and only cause invalidation.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    throw new System.NotSupportedException();
            }

            // A node that is being destroyed is not invalidated.
            if ((dataObj != null) && (false == dataObj.isBeingDestroyed))
            {
                dataObj.InvalidateDataObject(defaultInvalidationMask, null);
            }
            else if (chart != null)
            {
                chart.InvalidateObject();
            }
        }

        /// <summary>
        /// Copies the first items of this collection to the given collection.
        /// </summary>
        /// <param name="item">Target collection</param>
        /// <param name="num">Number of items to copy</param>
        internal void Data3D_CollectionChanged_Clean(ChildObjectCollection<T> item, int num)
        {
            // The target must already hold at least num items; this assigns by index and does not
            // add.
            for (int i = 0; i < num; i++)
            {
                item[i] = base[i];
            }
        }

        internal int mp_oldCount
        {
            get { return Count; }
        }

        /// <summary>
        /// Set "foreign" child object owners.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="owner"></param>
        protected static void SetSubNodeOwners(System.Collections.IList items, ChartNode owner)
        {
            // Only the first item's type is checked, so an empty list throws and a mixed list can
            // fail during the cast.
            if (items != null && items[0] is ChartNode)
            {
                foreach (ChartNode node in items)
                {
                    // The owner is reset only when it differs, skipping nodes or owners being torn
                    // down.
                    if (!ReferenceEquals(node.owner, owner) && !node.isBeingDestroyed && !owner.isBeingDestroyed)
                    {
                        node.SetOwner(owner);
                    }
                }
            }
        }

        protected static void SetSubNodeOwners(System.Collections.IList items, LightningChart owner)
        {
            // Every item is cast to ChartNode; a non-node item throws.
            foreach (ChartNode node in items)
            {
                if (!ReferenceEquals(node.owner, owner) && !node.isBeingDestroyed)
                {
                    node.SetOwner(owner);
                }
            }
        }

        internal bool bypassEvent = false;
        internal int lastCount = 0;
        internal System.Collections.Specialized.INotifyCollectionChanged collection;
        internal System.WeakReference ownerWeakRef = new System.WeakReference(null);
        internal System.Collections.Generic.List<CollectionChangedEventHandler> eventListeners = new System.Collections.Generic.List<CollectionChangedEventHandler>();
        [NonSerialized]
        internal uint defaultInvalidationMask = 0;
        #endregion

        #region Public delegates
        /// <summary>
        /// The ObserveableCollection CollectionChanged event handler delegate.
        /// </summary>
        /// <param name="sender">Collection</param>
        /// <param name="e">Event arguments</param>
        public delegate void CollectionChangedEventHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e);
        #endregion
    }
}
