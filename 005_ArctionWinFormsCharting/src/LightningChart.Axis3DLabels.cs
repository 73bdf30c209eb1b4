/*
 * Gathers the text draw items for the labels of the six 3D axes into one list while the renderer
 * is set up for 3D drawing. A helper is called once for each visible axis and returns five
 * outputs. These are sorted into three groups, so the result holds every axis's first-group items,
 * then all second-group items, then all third-group items. Cull mode is set back to
 * counter-clockwise at the end, but the lights, transforms and material are left as they are set
 * here.
 */
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Configuration;
using Arction.WinForms.Charting.LCErrors;
using Arction.WinForms.Charting.Series2D;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.View2D;
using Arction.WinForms.Charting.Views.View3D;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// The out parameter is always given a non-null list. The list is empty when no axis is
		/// visible or no visible axis produces items.
		/// </summary>
		private void CollectAxisTextDrawItems(out List<BatchTextDrawItem> textDrawItems)
		{
			// The view and projection come from the view's camera. This state is applied before
			// any axis is processed, so every helper call runs under it.
			m_rd.DisableLights();
			m_rd.SetTransform(TransformState.View, dsuxv.m_camera.qqfob);
			m_rd.SetTransform(TransformState.Projection, dsuxv.m_camera.qqfoe);
			m_rd.SetRenderState(RenderState.CullMode, Cull.None);
			m_rd.SetMaterial(dsuxv.qqfsh);
			// batchTextDrawItems is the result, and batchTextDrawItems1 receives each axis's first
			// output. The next two lists hold the second and third groups until the end, which
			// fixes the final ordering.
			List<BatchTextDrawItem> batchTextDrawItems = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> batchTextDrawItems1 = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> batchTextDrawItems2 = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> batchTextDrawItems3 = new List<BatchTextDrawItem>();
			// These receive the helper's other four outputs. Because they are out arguments, each
			// call must reassign them, so no value from one axis carries over to the next.
			BatchTextDrawItem drawItem = null;
			List<BatchTextDrawItem> drawItems = null;
			BatchTextDrawItem drawItem1 = null;
			List<BatchTextDrawItem> drawItems1 = null;
			// A hidden axis is skipped and adds nothing. Axes are visited as X primary, X
			// secondary, Y primary, Y secondary, Z primary, Z secondary, and that is also their
			// order inside each group.
			if (this.m_view3D.m_XAxisPrimary3D.m_bVisible)
			{
				this.khrqw(this.m_view3D.m_XAxisPrimary3D, out batchTextDrawItems1, out drawItem, out drawItems, out drawItem1, out drawItems1);
				if (batchTextDrawItems1 != null)
				{
					batchTextDrawItems.AddRange(batchTextDrawItems1);
				}
				// Within a group, an axis's list goes before its single item. For example, list
				// [a, b] and item c add a, b, c.
				if (drawItems != null)
				{
					batchTextDrawItems2.AddRange(drawItems);
				}
				if (drawItem != null)
				{
					batchTextDrawItems2.Add(drawItem);
				}
				if (drawItems1 != null)
				{
					batchTextDrawItems3.AddRange(drawItems1);
				}
				if (drawItem1 != null)
				{
					batchTextDrawItems3.Add(drawItem1);
				}
			}
			if (this.m_view3D.m_XAxisSecondary3D.m_bVisible)
			{
				this.khrqw(this.m_view3D.m_XAxisSecondary3D, out batchTextDrawItems1, out drawItem, out drawItems, out drawItem1, out drawItems1);
				if (batchTextDrawItems1 != null)
				{
					batchTextDrawItems.AddRange(batchTextDrawItems1);
				}
				if (drawItems != null)
				{
					batchTextDrawItems2.AddRange(drawItems);
				}
				if (drawItem != null)
				{
					batchTextDrawItems2.Add(drawItem);
				}
				if (drawItems1 != null)
				{
					batchTextDrawItems3.AddRange(drawItems1);
				}
				if (drawItem1 != null)
				{
					batchTextDrawItems3.Add(drawItem1);
				}
			}
			if (this.m_view3D.m_YAxisPrimary3D.m_bVisible)
			{
				this.khrqw(this.m_view3D.m_YAxisPrimary3D, out batchTextDrawItems1, out drawItem, out drawItems, out drawItem1, out drawItems1);
				if (batchTextDrawItems1 != null)
				{
					batchTextDrawItems.AddRange(batchTextDrawItems1);
				}
				if (drawItems != null)
				{
					batchTextDrawItems2.AddRange(drawItems);
				}
				if (drawItem != null)
				{
					batchTextDrawItems2.Add(drawItem);
				}
				if (drawItems1 != null)
				{
					batchTextDrawItems3.AddRange(drawItems1);
				}
				if (drawItem1 != null)
				{
					batchTextDrawItems3.Add(drawItem1);
				}
			}
			if (this.m_view3D.m_YAxisSecondary3D.m_bVisible)
			{
				this.khrqw(this.m_view3D.m_YAxisSecondary3D, out batchTextDrawItems1, out drawItem, out drawItems, out drawItem1, out drawItems1);
				if (batchTextDrawItems1 != null)
				{
					batchTextDrawItems.AddRange(batchTextDrawItems1);
				}
				if (drawItems != null)
				{
					batchTextDrawItems2.AddRange(drawItems);
				}
				if (drawItem != null)
				{
					batchTextDrawItems2.Add(drawItem);
				}
				if (drawItems1 != null)
				{
					batchTextDrawItems3.AddRange(drawItems1);
				}
				if (drawItem1 != null)
				{
					batchTextDrawItems3.Add(drawItem1);
				}
			}
			if (this.m_view3D.m_ZAxisPrimary3D.m_bVisible)
			{
				this.khrqw(this.m_view3D.m_ZAxisPrimary3D, out batchTextDrawItems1, out drawItem, out drawItems, out drawItem1, out drawItems1);
				if (batchTextDrawItems1 != null)
				{
					batchTextDrawItems.AddRange(batchTextDrawItems1);
				}
				if (drawItems != null)
				{
					batchTextDrawItems2.AddRange(drawItems);
				}
				if (drawItem != null)
				{
					batchTextDrawItems2.Add(drawItem);
				}
				if (drawItems1 != null)
				{
					batchTextDrawItems3.AddRange(drawItems1);
				}
				if (drawItem1 != null)
				{
					batchTextDrawItems3.Add(drawItem1);
				}
			}
			if (this.m_view3D.m_ZAxisSecondary3D.m_bVisible)
			{
				this.khrqw(this.m_view3D.m_ZAxisSecondary3D, out batchTextDrawItems1, out drawItem, out drawItems, out drawItem1, out drawItems1);
				if (batchTextDrawItems1 != null)
				{
					batchTextDrawItems.AddRange(batchTextDrawItems1);
				}
				if (drawItems != null)
				{
					batchTextDrawItems2.AddRange(drawItems);
				}
				if (drawItem != null)
				{
					batchTextDrawItems2.Add(drawItem);
				}
				if (drawItems1 != null)
				{
					batchTextDrawItems3.AddRange(drawItems1);
				}
				if (drawItem1 != null)
				{
					batchTextDrawItems3.Add(drawItem1);
				}
			}
			// The second and third groups are appended after all first-group items. For visible
			// axes A and B the result is A1, B1, then A's and B's second-group items, then their
			// third-group items.
			if (batchTextDrawItems2 != null)
			{
				batchTextDrawItems.AddRange(batchTextDrawItems2);
			}
			if (batchTextDrawItems3 != null)
			{
				batchTextDrawItems.AddRange(batchTextDrawItems3);
			}
			textDrawItems = batchTextDrawItems;
			// Culling was turned off while items were collected, so it is set to counter-clockwise
			// again as the last step.
			m_rd.SetRenderState(RenderState.CullMode, Cull.CounterClockwise);
		}
	}
}
