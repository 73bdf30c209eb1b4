/*
 * Caches the draw data produced inside one draw clip so it can be reused and hit-tested. Callers
 * fill the cache with Add or AddRange. IsSameDrawClip compares a new clip against the stored one.
 * The IsMouseOverDrawData overloads first reject points outside the clip rectangle, then ask the
 * rendering engine about each cached item in order.
 */
using Arction.RenderingEngine;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;

namespace Arction.WinForms.Charting
{
	internal class DrawDataClipCache : IDisposable
	{
		[NonSerialized]
		private List<DrawData> m_drawDatas;

		private eexgc m_drawClip;

		/// <summary>
		/// m_drawDatas is not serialized, so it is recreated empty after deserialization.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserializedMethod(StreamingContext context)
		{
			m_drawDatas = new List<DrawData>();
		}

		public DrawDataClipCache(eexgc drawclip)
		{
			m_drawClip = drawclip;
			m_drawDatas = new List<DrawData>();
		}

		/// <summary>
		/// Null entries are skipped. The list is cleared afterwards, so a second call finds nothing
		/// to dispose.
		/// </summary>
		public void DisposeDrawDatas()
		{
			foreach (DrawData item in m_drawDatas)
			{
				if (item != null)
				{
					item.Dispose();
				}
			}
			m_drawDatas.Clear();
		}

		public void Add(DrawData drawData)
		{
			m_drawDatas.Add(drawData);
		}

		public void AddRange(DrawData[] drawDatas)
		{
			foreach (DrawData item in drawDatas)
			{
				m_drawDatas.Add(item);
			}
		}

		/// <summary>
		/// Treats acfog..acfoh on each clip as an inclusive range and returns true when the two
		/// ranges touch or overlap. For example, 0..10 against 5..15 gives true, 0..10 against
		/// 10..20 gives true, and 0..10 against 11..20 gives false. A null clip on either side
		/// gives false.
		/// </summary>
		public bool IsSameDrawClip(eexgc newDrawClip)
		{
			if (m_drawClip != null && newDrawClip != null)
			{
				if (!(m_drawClip.acfoh < newDrawClip.acfog))
				{
					return !(newDrawClip.acfoh < m_drawClip.acfog);
				}
				return false;
			}
			return false;
		}

		public bool IsMouseOverDrawData(int mousePosX, int mousePosY, IRenderingEngine engine)
		{
			// Bounds are inclusive on all four edges. Points outside the rectangle return false
			// without querying the engine.
			if (m_drawClip != null && m_drawClip.acfol.X <= mousePosX && mousePosX <= m_drawClip.acfol.Right && m_drawClip.acfol.Y <= mousePosY && mousePosY <= m_drawClip.acfol.Bottom)
			{
				for (int i = 0; i < m_drawDatas.Count; i++)
				{
					DrawData drawData = m_drawDatas[i];
					if (engine.IsMouseOverDrawData(drawData, mousePosX, mousePosY))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Stops at the first item the engine reports a hit for within searchRadius. resultIndex is
		/// whatever the engine set for that item.
		/// </summary>
		public bool IsMouseOverDrawData(int mousePosX, int mousePosY, IRenderingEngine engine, float searchRadius, out int resultIndex)
		{
			if (m_drawClip != null && m_drawClip.acfol.X <= mousePosX && mousePosX <= m_drawClip.acfol.Right && m_drawClip.acfol.Y <= mousePosY && mousePosY <= m_drawClip.acfol.Bottom)
			{
				for (int i = 0; i < m_drawDatas.Count; i++)
				{
					DrawData drawData = m_drawDatas[i];
					if (engine.IsMouseOverTriangleDrawData(drawData, mousePosX, mousePosY, searchRadius, out resultIndex))
					{
						return true;
					}
				}
			}
			// -1 marks that nothing was hit, including when the point lies outside the clip or the
			// cache is empty.
			resultIndex = -1;
			return false;
		}

		public List<DrawData> SavedDrawDatas
		{
			get
			{
				return m_drawDatas;
			}
		}

		public void Dispose()
		{
			m_drawDatas.xcxdm();
		}
	}
}
