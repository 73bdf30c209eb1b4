/*
 * Tracks points by uint id in a dictionary for lookup and a list that keeps insertion order.
 * AddOrUpdate, Remove and Clear change both collections together, so GetPoints can return the
 * points in the order their ids were first added.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;

namespace Arction.WinForms.Charting
{
	internal class PointIdTracker
	{
		[NonSerialized]
		private Dictionary<uint, PointFloat> m_points;

		/// <summary>
		/// Stores each id once, in the order it was first added. An update does not move an id.
		/// </summary>
		private List<uint> m_ids;

		public int Count => m_points.Count;

		public PointIdTracker(int capacity = 2)
		{
			m_points = new Dictionary<uint, PointFloat>(capacity);
			m_ids = new List<uint>(capacity);
		}

		/// <summary>
		/// Returns true when an existing id was updated and false when a new id was added. Each
		/// path passes a formatted message to eexgt.mbsxt before changing the collections.
		/// </summary>
		public bool AddOrUpdate(uint id, PointFloat point)
		{
			if (m_points.ContainsKey(id))
			{
				eexgt.mbsxt(string.Format(eexkz.snhnm(56320), id, point));
				m_points[id] = point;
				return true;
			}
			eexgt.mbsxt(string.Format(eexkz.snhnm(56410), id, point));
			m_points.Add(id, point);
			m_ids.Add(id);
			return false;
		}

		public bool Remove(uint id)
		{
			if (m_points.ContainsKey(id))
			{
				m_points.Remove(id);
				m_ids.Remove(id);
				return true;
			}
			return false;
		}

		/// <summary>
		/// On a miss, false is returned and the caller's point is left unchanged.
		/// </summary>
		public bool TryGetPoint(uint id, ref PointFloat point)
		{
			if (m_points.ContainsKey(id))
			{
				point = m_points[id];
				return true;
			}
			return false;
		}

		/// <summary>
		/// The array length equals the number of tracked ids. Entries follow insertion order, so
		/// ids added as 7 then 3 give the point for 7 first.
		/// </summary>
		public PointFloat[] GetPoints()
		{
			PointFloat[] array = new PointFloat[m_ids.Count];
			for (int i = 0; i < m_ids.Count; i++)
			{
				array[i] = m_points[m_ids[i]];
			}
			return array;
		}

		public void Clear()
		{
			eexgt.mbsxw(eexkz.snhnm(56433), new object[] { DateTime.Now.ToString(eexkz.snhnm(50057)) });
			m_points.Clear();
			m_ids.Clear();
		}
	}
}
