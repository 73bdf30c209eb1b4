/*
 * Collects the text draw items for every visible 3D axis into one list for later batched drawing.
 * For each of the six axes (primary and secondary X, Y and Z), it asks cslys for five groups of
 * items and sorts them into three lists. It then joins those lists into the result. Render states
 * are set before the axes are processed. Cull mode goes back to counterclockwise before it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region #Drawing #Rendering

		/// <summary>
		/// Always assigns itemsText a new, non-null list, even when no axis is visible, so callers
		/// need no null check.
		/// </summary>
		private void cslyo(
			out List<BatchTextDrawItem> itemsText)
		{
			// These calls run before any cslys call, so every axis is handled with lights off, the
			// camera's view and projection transforms in place and back-face culling turned off.
			m_rd.DisableLights();
			m_rd.SetTransform(TransformState.View, rdxix.m_camera.xmijd);
			m_rd.SetTransform(TransformState.Projection, rdxix.m_camera.xmijg);
			m_rd.SetRenderState(RenderState.CullMode, Cull.None);
			m_rd.SetMaterial(rdxix.xminj);

			// Holds the final result, filled in three stages: cone model items first, then cone
			// category and unit items, then arrow category and unit items.
			List<BatchTextDrawItem> batchedTextDrawItems = new List<BatchTextDrawItem>();

			// This instance is replaced by the first cslys call's out value and is only kept if no
			// axis is visible.
			List<BatchTextDrawItem> itemsConeModels = new List<BatchTextDrawItem>();
			List<BatchTextDrawItem> itemsConeNumeric = new List<BatchTextDrawItem>();

			List<BatchTextDrawItem> itemsArrowModels = new List<BatchTextDrawItem>();

			// Start as null because cslys assigns them through out parameters. The language makes
			// it assign all five on every call, so nothing from an earlier axis carries over to
			// the next.
			BatchTextDrawItem itemConeUnitDescription = null;
			List<BatchTextDrawItem> itemsConeCategories = null;

			BatchTextDrawItem itemArrowUnitDescription = null;
			List<BatchTextDrawItem> itemsArrowCategories = null;

			//X
			if (this.m_view3D.m_XAxisPrimary3D.m_bVisible == true)
			{
				cslys(
					this.m_view3D.m_XAxisPrimary3D,
					out itemsConeModels,
					out itemConeUnitDescription,
					out itemsConeCategories,
					out itemArrowUnitDescription,
					out itemsArrowCategories);
				// Cone model items go straight into the result, while categories and unit
				// descriptions are held back so they end up after every axis's model items. Any
				// group returned as null is skipped.
				if (itemsConeModels != null) batchedTextDrawItems.AddRange(itemsConeModels);
				if (itemsConeCategories != null) itemsConeNumeric.AddRange(itemsConeCategories);
				if (itemConeUnitDescription != null) itemsConeNumeric.Add(itemConeUnitDescription);
				if (itemsArrowCategories != null) itemsArrowModels.AddRange(itemsArrowCategories);
				if (itemArrowUnitDescription != null) itemsArrowModels.Add(itemArrowUnitDescription);
			}
			// Axes are visited in the order X primary, X secondary, Y primary, Y secondary, Z
			// primary, Z secondary. That order fixes the order of items within each stage.
			if (this.m_view3D.m_XAxisSecondary3D.m_bVisible == true)
			{
				cslys(
					this.m_view3D.m_XAxisSecondary3D,
					out itemsConeModels,
					out itemConeUnitDescription,
					out itemsConeCategories,
					out itemArrowUnitDescription,
					out itemsArrowCategories);
				if (itemsConeModels != null) batchedTextDrawItems.AddRange(itemsConeModels);
				if (itemsConeCategories != null) itemsConeNumeric.AddRange(itemsConeCategories);
				if (itemConeUnitDescription != null) itemsConeNumeric.Add(itemConeUnitDescription);
				if (itemsArrowCategories != null) itemsArrowModels.AddRange(itemsArrowCategories);
				if (itemArrowUnitDescription != null) itemsArrowModels.Add(itemArrowUnitDescription);
			}
			//Y
			if (this.m_view3D.m_YAxisPrimary3D.m_bVisible == true)
			{
				cslys(
					this.m_view3D.m_YAxisPrimary3D,
					out itemsConeModels,
					out itemConeUnitDescription,
					out itemsConeCategories,
					out itemArrowUnitDescription,
					out itemsArrowCategories);
				if (itemsConeModels != null) batchedTextDrawItems.AddRange(itemsConeModels);
				if (itemsConeCategories != null) itemsConeNumeric.AddRange(itemsConeCategories);
				if (itemConeUnitDescription != null) itemsConeNumeric.Add(itemConeUnitDescription);
				if (itemsArrowCategories != null) itemsArrowModels.AddRange(itemsArrowCategories);
				if (itemArrowUnitDescription != null) itemsArrowModels.Add(itemArrowUnitDescription);
			}
			if (this.m_view3D.m_YAxisSecondary3D.m_bVisible == true)
			{
				cslys(
					this.m_view3D.m_YAxisSecondary3D,
					out itemsConeModels,
					out itemConeUnitDescription,
					out itemsConeCategories,
					out itemArrowUnitDescription,
					out itemsArrowCategories);
				if (itemsConeModels != null) batchedTextDrawItems.AddRange(itemsConeModels);
				if (itemsConeCategories != null) itemsConeNumeric.AddRange(itemsConeCategories);
				if (itemConeUnitDescription != null) itemsConeNumeric.Add(itemConeUnitDescription);
				if (itemsArrowCategories != null) itemsArrowModels.AddRange(itemsArrowCategories);
				if (itemArrowUnitDescription != null) itemsArrowModels.Add(itemArrowUnitDescription);
			}
			//Z
			if (this.m_view3D.m_ZAxisPrimary3D.m_bVisible == true)
			{
				cslys(
					this.m_view3D.m_ZAxisPrimary3D,
					out itemsConeModels,
					out itemConeUnitDescription,
					out itemsConeCategories,
					out itemArrowUnitDescription,
					out itemsArrowCategories);
				if (itemsConeModels != null) batchedTextDrawItems.AddRange(itemsConeModels);
				if (itemsConeCategories != null) itemsConeNumeric.AddRange(itemsConeCategories);
				if (itemConeUnitDescription != null) itemsConeNumeric.Add(itemConeUnitDescription);
				if (itemsArrowCategories != null) itemsArrowModels.AddRange(itemsArrowCategories);
				if (itemArrowUnitDescription != null) itemsArrowModels.Add(itemArrowUnitDescription);
			}
			if (this.m_view3D.m_ZAxisSecondary3D.m_bVisible == true)
			{
				cslys(
					this.m_view3D.m_ZAxisSecondary3D,
					out itemsConeModels,
					out itemConeUnitDescription,
					out itemsConeCategories,
					out itemArrowUnitDescription,
					out itemsArrowCategories);
				if (itemsConeModels != null) batchedTextDrawItems.AddRange(itemsConeModels);
				if (itemsConeCategories != null) itemsConeNumeric.AddRange(itemsConeCategories);
				if (itemConeUnitDescription != null) itemsConeNumeric.Add(itemConeUnitDescription);
				if (itemsArrowCategories != null) itemsArrowModels.AddRange(itemsArrowCategories);
				if (itemArrowUnitDescription != null) itemsArrowModels.Add(itemArrowUnitDescription);
			}

			//Numeric
			if (itemsConeNumeric != null)
			{
				// Example: with only X primary and Y primary visible, the result is X models, Y
				// models, X cone categories, X cone unit, Y cone categories, Y cone unit, X arrow
				// categories, X arrow unit, Y arrow categories, Y arrow unit.
				batchedTextDrawItems.AddRange(itemsConeNumeric);
			}
			if (itemsArrowModels != null)
			{
				batchedTextDrawItems.AddRange(itemsArrowModels);
			}
			// Hands out the same list that was built here, not a copy.
			itemsText = batchedTextDrawItems;

			// Only cull mode is set back here. Lights stay disabled, and the transforms and
			// material stay as set above.
			m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);

		}
		#endregion // Drawing
	}
}
