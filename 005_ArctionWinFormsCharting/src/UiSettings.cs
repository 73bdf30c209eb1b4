/*
 * Keeps its listeners through weak references, so registering does not keep a listener alive.
 * epcjn adds an entry, epcjo removes the first entry that points at the listener, and
 * NotifyListeners calls nugdr on each listener still alive. The listener list is not serialized
 * and is recreated after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Arction.WinForms.Charting
{
	[Serializable]
	public class UiSettings : IUiSettings, IDisposable
	{
		[NonSerialized]
		private List<System.WeakReference> m_listeners = new List<System.WeakReference>();

		protected UiSettings()
		{
            
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(disposing: true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && m_listeners != null)
			{
				lock (m_listeners)
				{
					m_listeners.Clear();
				}
			}
			m_listeners = null;
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			if (m_listeners != null)
			{
				m_listeners.Clear();
			}
			// Deserialization leaves the non-serialized list null, so it is recreated here.
			m_listeners = new List<System.WeakReference>();
		}

		void IUiSettings.epcjn(eexdr listener)
		{
			lock (m_listeners)
			{
				// There is no duplicate check: registering the same listener twice adds two
				// entries, and one epcjo call removes only one of them.
				m_listeners.Add(new System.WeakReference(listener));
			}
		}

		bool IUiSettings.epcjo(eexdr listener)
		{
			lock (m_listeners)
			{
				System.WeakReference reference = null;
				for (int index = 0; index < m_listeners.Count; index++)
				{
					reference = m_listeners[index];
					if (reference.Target == listener)
					{
						m_listeners.RemoveAt(index);
						reference.Target = null;
						return true;
					}
					reference = null;
				}
			}
			return false;
		}

		internal void NotifyListeners()
		{
			foreach (System.WeakReference reference in m_listeners)
			{
				// Entries whose listener was garbage-collected stay in the list and are skipped.
				if (reference.IsAlive)
				{
					(reference.Target as eexdr).nugdr(this);
				}
			}
		}

		private bool ContainsListener(eexdr listener)
		{
			foreach (System.WeakReference l_WeakReference in m_listeners)
			{
				if (l_WeakReference.Target == listener)
				{
					return true;
				}
			}
			return false;
		}
	}
}
