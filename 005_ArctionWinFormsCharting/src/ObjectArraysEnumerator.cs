/*
 * Walks the items of several IList objects in turn as if they were one collection, either front to
 * back or back to front. The container keeps a list of lists. Each GetEnumerator call copies that
 * list into an array and hands it, with the current reverse flag, to a cursor that tracks which
 * list and which item it is on. Null and empty lists are skipped. The generic pair adds typed
 * access by casting each item to T.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Arction.WinForms.Charting
{
	// Helper class for iterating over all items in several System.Collections.IList object.
	class ObjectArraysEnumerator : IEnumerable, IDisposable
	{
		protected bool m_bIterateInReverse;
		/// <summary>
		/// AddArray ignores a null argument, but AddArrayRange copies every entry of the
		/// collection, nulls included; the enumerator treats a null list as empty.
		/// </summary>
		protected List<IList> m_lists = new List<IList>();

		public ObjectArraysEnumerator()
		{            
		}

		public ObjectArraysEnumerator(IList a)
		{
			m_lists.Add(a);
		}
		/// <summary>
		/// IDisposable.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		public void AddArray(IList a)
		{
			if (a != null)
			{
				m_lists.Add(a);
			}
		}

		public void AddArrayRange(IEnumerable<IList> collection)
		{
			if (collection != null)
			{
				m_lists.AddRange(collection);
			}
		}
		/// <summary>
		/// Dispose.
		/// </summary>
		void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose managed types only.
				m_lists.Clear();
			}

			// Invalidate.
			m_lists = null;
		}

		public void Clear()
		{
			if (m_lists == null)
				return;

			// Empties each registered list itself, so callers holding those same lists see them
			// emptied; the container then forgets them.
			foreach (IList a in m_lists)
			{
				a.Clear();
			}
			m_lists.Clear();
		}
		public void ClearAndDispose()
		{
			// Items that implement IDisposable are disposed before their lists are emptied.
			IEnumerator t = GetEnumerator();
			while (t.MoveNext())
			{
				object a = t.Current;
				if (a is IDisposable)
				{
					(a as IDisposable).Dispose();
				}
			}
			Clear();
		}

		public bool IterateInReverse
		{
			get
			{
				return m_bIterateInReverse;
			}
			set
			{
				m_bIterateInReverse = value;
			}
		}

		#region IEnumerable members

		public IEnumerator GetEnumerator()
		{
			// ToArray fixes which lists this enumerator walks, so lists added later are not seen;
			// changes inside the lists still are.
			return new ObjectArraysIEnumerator(m_lists.ToArray(), m_bIterateInReverse);
		}

		#endregion

	}


	// Helper class for iterating over all items in several array objects.
	class ObjectArraysEnumerator<T> : ObjectArraysEnumerator, IEnumerable<T>
	{

		public ObjectArraysEnumerator()
		{
		}

		public ObjectArraysEnumerator(IList a)
            : base(a)
		{
		}
        
		#region IEnumerable<T> members

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return new ObjectArraysTEnumerator<T>(m_lists.ToArray(), m_bIterateInReverse);
		}

		#endregion

	}



	// Helper class for iterating over all items in several object arrays.
	class ObjectArraysIEnumerator : IEnumerator
	{
		/// <summary>
		/// m_ri indexes the current list, m_rt the item within it and m_rn that list's count; -1 in
		/// all three means not started.
		/// </summary>
		protected IList[] m_trade;
		protected bool m_bDisposed;
		private bool m_bIterateInReverse;
		int m_rn = -1;
		protected int m_ri = -1;
		protected int m_rt = -1;

		public ObjectArraysIEnumerator(IList[] trade, bool bReverse = false)
		{
			this.m_bIterateInReverse = bReverse;
			m_trade = trade;
			Reset();
		}

		public ObjectArraysIEnumerator(IList trade, bool bReverse = false)
		{
			this.m_bIterateInReverse = bReverse;
			m_trade = new IList[] { trade };
			Reset();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				Reset();
			}
            
			m_trade = null;
			m_bDisposed = true;
		}

		public void Reset()
		{
			m_rn = -1;
			m_ri = -1;
			m_rt = -1;
			// A null list array leaves the cursor ended from the start, so MoveNext returns false
			// at once.
			m_bDisposed = (m_trade == null);
		}

		public bool MoveNext()
		{
			if (m_bDisposed)
				return false;
            
			// Example with list counts 2, 0, 1. The first call starts m_ri at the array length and
			// scans down to list 2, giving (2,0). The next call skips empty list 1 and lands on
			// list 0 at its last item, (0,1). Then m_rt steps down to (0,0). The fourth call runs
			// m_ri to -1 and ends.
			if (this.m_bIterateInReverse)
			{
				// Iterate in reverse.
				if (m_rt > 0 && m_rn > 0)
				{
					m_rt--;
				}
				else
				{
					if (m_ri < 0)
						m_ri = m_trade.Length;
					m_rn = 0;

					while (--m_ri >= 0)
					{
						m_rn = 0;
						if (m_trade[m_ri] != null)
							m_rn = m_trade[m_ri].Count;
						if (m_rn > 0)
							break;
					}

					if (m_rn <= 0)
					{
						// Marking the cursor ended makes later MoveNext calls return false and
						// Current throw.
						m_bDisposed = true;
						return false;
					}

					m_rt = m_rn - 1;
				}
			}
			else
			{
				// Iterate forward.
				if (m_rt < m_rn - 1 && m_rn > 0)
				{
					m_rt++;
				}
				else
				{
					// This branch runs when the cursor is past the end of the current list, or
					// before the first one. With the same counts 2, 0, 1 the cursor gives (0,0)
					// and (0,1), skips list 1 to give (2,0), and the fourth call runs m_ri to 3
					// and ends.
					m_rt = 0;
					m_rn = 0;
					while (++m_ri < m_trade.Length)
					{
						m_rn = 0;
						if (m_trade[m_ri] != null)
							m_rn = m_trade[m_ri].Count;
						if (m_rn > 0)
							break;
					}
					if (m_rn <= 0 || m_ri >= m_trade.Length)
					{
						m_bDisposed = true;
						return false;
					}
				}
			}
			return true;
		}

		public Object Current
		{
			get
			{
				if (m_bDisposed)
					throw new InvalidOperationException(Errors.CANNOT_ACCESS_A_DISPOSED_OBJECT);

				return m_trade[m_ri][m_rt];
			}
		}
	}




	// Helper class for iterating over all items in several object arrays.
	class ObjectArraysTEnumerator<T> : ObjectArraysIEnumerator, IEnumerator<T>, IDisposable
	{

		public ObjectArraysTEnumerator(IList[] trade, bool bReverse = false)
			: base(trade, bReverse)
		{
		}

		public ObjectArraysTEnumerator(IList trade, bool bReverse = false)
			: base(trade, bReverse)
		{
		}



		/// <summary> T-type access property for the current enumerated object.
		///  
		/// </summary>
		public T Current
		{
			// The cast throws InvalidCastException when an item is not a T.
			get
			{
				if (m_bDisposed)
					throw new InvalidOperationException(Errors.CANNOT_ACCESS_A_DISPOSED_OBJECT);
				else
					return ((T)m_trade[m_ri][m_rt]);
			}
		}
	}


}
