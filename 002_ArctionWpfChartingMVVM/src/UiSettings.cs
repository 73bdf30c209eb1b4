/*
 * Keeps registered listeners as weak references, so registering does not keep a listener alive.
 * IUiSettings.xnoef adds a listener and xnoeg removes the first entry that points at it.
 * NotifyListeners calls ugrhi(this) on each listener that is still alive. The list is not
 * serialized: deserialization replaces it with an empty one, and Dispose clears it and sets it to
 * null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM
{
    [Serializable]
	public class UiSettings : Freezable, IUiSettings, IDisposable
	{
        [NonSerialized]
		List<WeakReference> m_listeners = new List<WeakReference>();

		protected UiSettings()
		{
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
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
		void OnDeserialized(StreamingContext context)
		{
			if (null != m_listeners)
				m_listeners.Clear();
			m_listeners = new List<WeakReference>();
		}

		void IUiSettings.xnoef(ryeae listener)
		{
			lock (m_listeners)
			{
				m_listeners.Add(new WeakReference(listener));
			}
		}

		/// <summary>
		/// Returns true after removing the first matching entry and clearing its target, and false
		/// when no entry refers to the listener.
		/// </summary>
		bool IUiSettings.xnoeg(ryeae listener)
		{
			lock (m_listeners)
			{
				WeakReference reference = null;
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

		// (non-interface) methods for internal use
		internal void NotifyListeners()
		{
			// Reads the list without taking the lock; entries whose targets were collected are
			// skipped but stay in the list.
			foreach (WeakReference reference in m_listeners)
			{
                if (reference.IsAlive)
					(reference.Target as ryeae).ugrhi(this);
			}
		}

		protected override Freezable CreateInstanceCore()
		{
			return null;
		}

		bool IsListener(ryeae listener)
		{
			foreach (WeakReference reference in m_listeners)
			{
				if (reference.Target == listener)
					return true;
			}
			return false;
		}
	}
}
