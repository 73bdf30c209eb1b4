/*
 * Holds one legend entry: the object it stands for (an XY, 3D or round series, a pie slice or a
 * polar sector) and the rectangles of its icon and title, and answers a legend box's hit tests for
 * that entry. Each _Capture* method checks that the current pointer (x, y) and a coordinate stored
 * on the view both fall inside the icon or title rectangle, edges included. On a hit it makes the
 * legend box the view's captured object and usually hands it this entry's object. _Capture also
 * switches the object's highlight flag and has its cached drawing data freed when that flag
 * changes. The rectangles start empty, and nothing here sets them except the reset to empty after
 * deserialization.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.SeriesRound;
using Arction.Wpf.ChartingMVVM.Series3D;

namespace Arction.Wpf.ChartingMVVM.Views
{
	/// <summary>
	/// Object that is drawn to <see cref="LegendBoxBase"/>.
	/// </summary>
	[Serializable]
	public class LegendBoxObject : IDisposable
	{
		/// <summary>
		/// The object this entry represents, not an image; _Capture picks its branch from the
		/// runtime type of this value.
		/// </summary>
		[NonSerialized]
		internal object _icon = null;
		/// <summary>
		/// Rectangles compared against the integer pointer coordinates in every hit test; they are
		/// not serialized.
		/// </summary>
		[NonSerialized]
		internal RectangleRD
			_rcIcon = RectangleRD.Empty,
			_rcTitle = RectangleRD.Empty;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal LegendBoxObject(object icon)
		{
			this._icon = icon;
		}

		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			// Field initializers do not run on deserialization, so without this reset the
			// rectangles would hold default struct values instead of RectangleRD.Empty.
			this._rcIcon = RectangleRD.Empty;
			this._rcTitle = RectangleRD.Empty;
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only drops the reference; the referenced series or slice is not disposed here.
			_icon = null;
		}

		public void Dispose()
		{
			System.GC.SuppressFinalize(this);
			this.Dispose(true);
		}

		/// <summary>
		/// Test if this object can be captured for highlight drawing.
		/// </summary>
		internal bool _Capture(Int32 x, Int32 y, LegendBoxBase legendBox, ViewBase viewBase)
		{
			// Checks the types in order and runs only the first matching branch; every branch
			// follows the same highlight logic and differs only in how cached drawing data is
			// released.
			if (this._icon is SeriesBaseXY)
			{
				SeriesBaseXY series = this._icon as SeriesBaseXY;
				// Keeps the highlight state from before this call so that a real on/off transition
				// can be told apart from a repeated hover.
				bool highlightLast = false;
				if (series != null)
					highlightLast = series._highlight;
				// A hit needs the legend's highlight-on-title option and both the current pointer
				// and the view's stored mouse-over position inside the title; a coordinate equal
				// to _rcTitle.Right or _rcTitle.Bottom still counts as inside.
				if (legendBox.m_bHighlightSeriesWhenMouseOverTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase._MouseOverState._mouseOverPosition.X >= _rcTitle.X && viewBase._MouseOverState._mouseOverPosition.X <= _rcTitle.Right && viewBase._MouseOverState._mouseOverPosition.Y >= _rcTitle.Y && viewBase._MouseOverState._mouseOverPosition.Y <= _rcTitle.Bottom)
				{
					viewBase._Mouse._captured = legendBox;
					legendBox._icon = this._icon;
					// Marks a change only when the highlight turns on now; hovering again over an
					// already highlighted title returns true without flagging a change.
					legendBox._bChangedMouseInteractionState = !highlightLast;
					if (series != null)
					{
						series._highlight = true;
						// Frees draw data only on the off-to-on transition, so the series rebuilds
						// once rather than on every mouse move.
						if (!highlightLast)
							series.FreeDrawData(false);
					}
					return true;
				}
				else
				{
					// Clears the highlight on any miss, including when highlight-on-title is
					// disabled; the legend box is told only when the flag was previously on.
					if (series != null)
						series._highlight = false;
					if (series != null && highlightLast != series._highlight)
					{
						legendBox._icon = this._icon;
						legendBox._bChangedMouseInteractionState = true;
						series.FreeDrawData(false);
					}
				}
			}
			else if (this._icon is SeriesBase3D)
			{
				SeriesBase3D series = this._icon as SeriesBase3D;
				bool highlightLast = false;
				if (series != null)
					highlightLast = series._highlight;
				// Same test as the XY branch; 3D series free their draw data through the
				// parameterless overload.
				if (legendBox.m_bHighlightSeriesWhenMouseOverTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase._MouseOverState._mouseOverPosition.X >= _rcTitle.X && viewBase._MouseOverState._mouseOverPosition.X <= _rcTitle.Right && viewBase._MouseOverState._mouseOverPosition.Y >= _rcTitle.Y && viewBase._MouseOverState._mouseOverPosition.Y <= _rcTitle.Bottom)
				{
					viewBase._Mouse._captured = legendBox;
					legendBox._icon = this._icon;
					legendBox._bChangedMouseInteractionState = !highlightLast;
					if (series != null)
					{
						series._highlight = true;
						if (!highlightLast)
							series.FreeDrawData();
					}
					return true;
				}
				else
				{
					if (series != null)
						series._highlight = false;
					if (series != null && highlightLast != series._highlight)
					{
						legendBox._icon = this._icon;
						legendBox._bChangedMouseInteractionState = true;
						series.FreeDrawData();
					}
				}
			}
			else if (this._icon is Views.ViewPie3D.PieSlice)
			{
				Views.ViewPie3D.PieSlice series = this._icon as Views.ViewPie3D.PieSlice;
				bool highlightLast = false;
				if (series != null)
					highlightLast = series._highlight;
				if (legendBox.m_bHighlightSeriesWhenMouseOverTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase._MouseOverState._mouseOverPosition.X >= _rcTitle.X && viewBase._MouseOverState._mouseOverPosition.X <= _rcTitle.Right && viewBase._MouseOverState._mouseOverPosition.Y >= _rcTitle.Y && viewBase._MouseOverState._mouseOverPosition.Y <= _rcTitle.Bottom)
				{
					viewBase._Mouse._captured = legendBox;
					legendBox._icon = this._icon;
					legendBox._bChangedMouseInteractionState = !highlightLast;
					if (series != null)
					{
						series._highlight = true;
						// Pie slices are marked through the _bFreeDrawData flag instead of a
						// method call.
						if (!highlightLast)
							series._bFreeDrawData = true;
					}
					return true;
				}
				else
				{
					if (series != null)
						series._highlight = false;
					if (series != null && highlightLast != series._highlight)
					{
						legendBox._icon = this._icon;
						legendBox._bChangedMouseInteractionState = true;
						series._bFreeDrawData = true;
					}
				}
			}
			else if (this._icon is SeriesBaseRound)
			{
				SeriesBaseRound series = this._icon as SeriesBaseRound;
				bool highlightLast = false;
				if (series != null)
					highlightLast = series._highlight;
				if (legendBox.m_bHighlightSeriesWhenMouseOverTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase._MouseOverState._mouseOverPosition.X >= _rcTitle.X && viewBase._MouseOverState._mouseOverPosition.X <= _rcTitle.Right && viewBase._MouseOverState._mouseOverPosition.Y >= _rcTitle.Y && viewBase._MouseOverState._mouseOverPosition.Y <= _rcTitle.Bottom)
				{
					viewBase._Mouse._captured = legendBox;
					legendBox._icon = this._icon;
					legendBox._bChangedMouseInteractionState = !highlightLast;
					if (series != null)
					{
						series._highlight = true;
						if (!highlightLast)
							series.FreeDrawData(false);
					}
					return true;
				}
				else
				{
					if (series != null)
						series._highlight = false;
					if (series != null && highlightLast != series._highlight)
					{
						legendBox._icon = this._icon;
						legendBox._bChangedMouseInteractionState = true;
						series.FreeDrawData(false);
					}
				}
			}
			else if (this._icon is SeriesPolar.Sector)
			{
				SeriesPolar.Sector series = this._icon as SeriesPolar.Sector;
				bool highlightLast = false;
				if (series != null)
					highlightLast = series._highlight;
				if (legendBox.m_bHighlightSeriesWhenMouseOverTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase._MouseOverState._mouseOverPosition.X >= _rcTitle.X && viewBase._MouseOverState._mouseOverPosition.X <= _rcTitle.Right && viewBase._MouseOverState._mouseOverPosition.Y >= _rcTitle.Y && viewBase._MouseOverState._mouseOverPosition.Y <= _rcTitle.Bottom)
				{
					viewBase._Mouse._captured = legendBox;
					legendBox._icon = this._icon;
					legendBox._bChangedMouseInteractionState = !highlightLast;
					if (series != null)
					{
						series._highlight = true;
						if (!highlightLast)
							series.FreeDrawData();
					}
					return true;
				}
				else
				{
					if (series != null)
						series._highlight = false;
					if (series != null && highlightLast != series._highlight)
					{
						legendBox._icon = this._icon;
						legendBox._bChangedMouseInteractionState = true;
						series.FreeDrawData();
					}
				}
			}
			// Reached after any miss, and also when _icon is null or matches none of the five
			// types, since an "is" test on null is false.
			return false;
		}

		/// <summary>
		/// Test if this object can be captured for point moving.
		/// </summary>
		internal bool _CaptureMove(Int32 x, Int32 y, LegendBoxBase legendBox, ViewBase viewBase)
		{
			// An icon hit needs both the current pointer and the view's mouse-down coordinate
			// inside the icon, so the press must have started on it; it takes capture but leaves
			// legendBox._icon unchanged.
			if (x >= _rcIcon.X && x <= _rcIcon.Right && y >= _rcIcon.Y && y <= _rcIcon.Bottom && viewBase.m_pnMouseDownCoord.X >= _rcIcon.X && viewBase.m_pnMouseDownCoord.X <= _rcIcon.Right && viewBase.m_pnMouseDownCoord.Y >= _rcIcon.Y && viewBase.m_pnMouseDownCoord.Y <= _rcIcon.Bottom)
			{
				viewBase._Mouse._captured = legendBox;
				return true;
			}
			else if (!legendBox.m_bMoveFromSeriesTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase.m_pnMouseDownCoord.X >= _rcTitle.X && viewBase.m_pnMouseDownCoord.X <= _rcTitle.Right && viewBase.m_pnMouseDownCoord.Y >= _rcTitle.Y && viewBase.m_pnMouseDownCoord.Y <= _rcTitle.Bottom)
			{
				// The title path applies only when m_bMoveFromSeriesTitle is false, and it also
				// hands this entry's object to the legend box.
				viewBase._Mouse._captured = legendBox;
				legendBox._icon = this._icon;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Test if this object can be captured for title moving.
		/// </summary>
		internal bool _CaptureMoveTitle(Int32 x, Int32 y, LegendBoxBase legendBox, ViewBase viewBase)
		{
			// Same title test as the second branch of _CaptureMove, with no icon check.
			if (!legendBox.m_bMoveFromSeriesTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase.m_pnMouseDownCoord.X >= _rcTitle.X && viewBase.m_pnMouseDownCoord.X <= _rcTitle.Right && viewBase.m_pnMouseDownCoord.Y >= _rcTitle.Y && viewBase.m_pnMouseDownCoord.Y <= _rcTitle.Bottom)
			{
				viewBase._Mouse._captured = legendBox;
				legendBox._icon = this._icon;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Test if this object can be captured for legend context menu.
		/// </summary>
		internal bool _CaptureShowMenu(Int32 x, Int32 y, LegendBoxBase legendBox, ViewBase viewBase)
		{
			if (x >= _rcIcon.X && x <= _rcIcon.Right && y >= _rcIcon.Y && y <= _rcIcon.Bottom && viewBase.m_pnMouseDownCoord.X >= _rcIcon.X && viewBase.m_pnMouseDownCoord.X <= _rcIcon.Right && viewBase.m_pnMouseDownCoord.Y >= _rcIcon.Y && viewBase.m_pnMouseDownCoord.Y <= _rcIcon.Bottom)
			{
				// Puts any previously captured interactive object back to Idle before the legend
				// box takes capture, so it does not keep its hover state.
				if (viewBase._Mouse._captured is UserInteractiveObject)
					(viewBase._Mouse._captured as UserInteractiveObject)._iMouseInteractionState = UserInteractiveObject.InteractionState.Idle;
				viewBase._Mouse._captured = legendBox;
				// The menu target goes into _iconMenu rather than _icon, and the legend box is set
				// to IdleOver with its change flag raised.
				legendBox._iconMenu = this._icon;
				legendBox._iMouseInteractionState = UserInteractiveObject.InteractionState.IdleOver;
				legendBox._bChangedMouseInteractionState = true;
				return true;
			}
			else if (!legendBox.m_bMoveFromSeriesTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase.m_pnMouseDownCoord.X >= _rcTitle.X && viewBase.m_pnMouseDownCoord.X <= _rcTitle.Right && viewBase.m_pnMouseDownCoord.Y >= _rcTitle.Y && viewBase.m_pnMouseDownCoord.Y <= _rcTitle.Bottom)
			{
				// A title hit here mirrors _CaptureMoveTitle and does not touch the menu target or
				// the interaction state.
				viewBase._Mouse._captured = legendBox;
				legendBox._icon = this._icon;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Test if this object can be captured for dialog open.
		/// </summary>
		internal bool _CaptureOpenDialog(Int32 x, Int32 y, LegendBoxBase legendBox, ViewBase viewBase)
		{
			// Uses the same condition as _CaptureMoveTitle; only the caller's use of the result
			// differs.
			if (!legendBox.m_bMoveFromSeriesTitle && x >= _rcTitle.X && x <= _rcTitle.Right && y >= _rcTitle.Y && y <= _rcTitle.Bottom && viewBase.m_pnMouseDownCoord.X >= _rcTitle.X && viewBase.m_pnMouseDownCoord.X <= _rcTitle.Right && viewBase.m_pnMouseDownCoord.Y >= _rcTitle.Y && viewBase.m_pnMouseDownCoord.Y <= _rcTitle.Bottom)
			{
				viewBase._Mouse._captured = legendBox;
				legendBox._icon = this._icon;
				return true;
			}
			return false;
		}
	}
}
