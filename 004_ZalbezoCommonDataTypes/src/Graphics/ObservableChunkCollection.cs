/*
 * Overwrites existing slots in a ring as chunks arrive, and reports each chunk with one
 * ItemRangeReplaced event instead of per-item change notifications. The write position persists
 * across FeedChunk calls and wraps to 0 at the end.
 */
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Zalbezo.Common.DataTypes.Graphics
{
    public class ObservableChunkCollection<T> : ObservableCollection<T>
    {
        private bool _suppressNotification;
        private int _chunkFeedIndex;

        public event ReplaceRangEventHandler ItemRangeReplaced;

        public ObservableChunkCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public ObservableChunkCollection(List<T> list)
            : base(list)
        {
        }

        public ObservableChunkCollection() : base()
        {
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_suppressNotification)
                base.OnCollectionChanged(e);
        }

        public void FeedChunk(IList newelements)
        {
            if (newelements == null)
                throw new ArgumentNullException("newelements");

            _suppressNotification = true;

            // Needs at least one element, since an empty collection throws on the first write;
            // each element is cast to T.
            foreach (T item in newelements)
            {
                Items[_chunkFeedIndex++] = item;
                if (_chunkFeedIndex >= Items.Count)
                    _chunkFeedIndex = 0;
            }


            _suppressNotification = false;
            // StartIndex is the next write position: with 4 slots, position 3 and a 2-item chunk,
            // slots 3 and 0 are written and StartIndex is 1.
            ItemRangeReplaced?.Invoke(this, new ReplaceRangeEventArgs
            {
                StartIndex = _chunkFeedIndex,
                NewItems = newelements
            });
        }
    }
}
