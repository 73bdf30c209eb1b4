/*
 * Handles pointer editing of an annotation. It builds draw data for the editing nibs (resize,
 * rotation, anchor and target), hit-tests the pointer against the box and those nibs, and turns
 * pointer events into editing, rotating, resizing, anchor moves, target moves or dragging. A click
 * on a selected or hovered annotation enters editing mode. Entering the Selecting state stores the
 * box geometry in the *Const fields of the hit sweep page, and later Moved events with the primary
 * button held compute new values from those stored values. Changes go out through user events,
 * whose CancelRendering adds flag 0x8000 to RaiseChartToolsPropertyChanged. Virtual hooks, mostly
 * empty here, let subclasses supply sweep page detection, value moves and wheel handling.
 */
using System;
using System.Xml.Serialization;
using System.Windows;

using SharpDX;

using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.Annotations
{
	public abstract partial class AnnotationBase : DraggableObject, IDDContainer
	{
		#region Methods to support interactions
		/// <summary>
		/// boxCorners must hold at least four points, indexed so that 0–1 is the top edge, 0–2 the
		/// left, 1–3 the right and 2–3 the bottom. The code takes its edge midpoints from these
		/// pairs. Only the nibs whose Allow flag is set get draw data; the others stay null.
		/// </summary>
		internal void CreateNibsDrawData(Vector2[] boxCorners, Arction.RenderingDefinitions.PointFloat anchorLocation, Arction.RenderingDefinitions.PointFloat targetLocation, out DrawData[] ddResizeNibs, out DrawData ddRotationNib, out DrawData ddAnchorNib, out DrawData ddTargetNib)
		{
			// All outputs are cleared first, so a caller always sees null for a nib that was not
			// built, including when the method returns early.
			ddResizeNibs = null;
			ddRotationNib = null;
			ddAnchorNib = null;
			ddTargetNib = null;

			// With no rendering engine nothing can be built, and every out value stays null.
			if (m_renderingGDI4Chart == null || m_renderingGDI4Chart.m_rd == null)
			{
				return;
			}

			IRenderingEngine rd = m_renderingGDI4Chart.m_rd;

			//middle points of the box edges
			Arction.RenderingDefinitions.PointFloat midTop;
			// Example: corners (0,0), (10,0), (0,6), (10,6) give midTop (5,0), midLeft (0,3),
			// midRight (10,3) and midBottom (5,6).
			midTop.X = (boxCorners[0].X + boxCorners[1].X) / 2f;
			midTop.Y = (boxCorners[0].Y + boxCorners[1].Y) / 2f;
			Arction.RenderingDefinitions.PointFloat midLeft;
			midLeft.X = (boxCorners[0].X + boxCorners[2].X) / 2f;
			midLeft.Y = (boxCorners[0].Y + boxCorners[2].Y) / 2f;
			Arction.RenderingDefinitions.PointFloat midRight;
			midRight.X = (boxCorners[1].X + boxCorners[3].X) / 2f;
			midRight.Y = (boxCorners[1].Y + boxCorners[3].Y) / 2f;
			Arction.RenderingDefinitions.PointFloat midBottom;
			midBottom.X = (boxCorners[2].X + boxCorners[3].X) / 2f;
			midBottom.Y = (boxCorners[2].Y + boxCorners[3].Y) / 2f;

			ColorRD nibColor = m_nibStyle.m_color;
			// The border color keeps the style alpha and halves each RGB channel. The dark color
			// divides them by ten. For example, (200,100,50) gives border (100,50,25) and dark
			// (20,10,5).
			ColorRD nibBorderColor = new ColorRD((byte)m_nibStyle.m_iAlpha, (byte)(m_nibStyle.m_color.R / 2), (byte)(m_nibStyle.m_color.G / 2), (byte)(m_nibStyle.m_color.B / 2));
			ColorRD nibDarkColor = new ColorRD((byte)m_nibStyle.m_iAlpha, (byte)(m_nibStyle.m_color.R / 10), (byte)(m_nibStyle.m_color.G / 10), (byte)(m_nibStyle.m_color.B / 10));

			if (m_bAllowResizeByMouse)
			{
				// The slot order is fixed: corners go in slots 0–3, then top, right, bottom and
				// left in slots 4–7. The resize switch in the event handler uses these same
				// indices to choose which edges change.
				ddResizeNibs = new DrawData[8];
				Arction.RenderingDefinitions.PointFloat[] corners = new Arction.RenderingDefinitions.PointFloat[4];
				for (int i = 0; i < 4; i++)
				{
					corners[i].X = boxCorners[i].X;
					corners[i].Y = boxCorners[i].Y;
				}
				// Nib size grows with the style's size factor. A factor of 1.5 makes the 7-pixel
				// base 10.5.
				float nibWidth = (float)(7.0 * m_nibStyle.m_dSizeFactor);
				float nibHeight = (float)(7.0 * m_nibStyle.m_dSizeFactor);

				//corner nibs
				PointShapeData cornerShape = new PointShapeData((Arction.RenderingDefinitions.Shape)7, nibWidth, nibHeight, nibColor.ToArgb(), nibDarkColor.ToArgb(), ColorRD.Transparent.ToArgb(), nibBorderColor.ToArgb(), 1f, (float)m_dAngle + 45f, 1f);
				for (int i = 0; i < 4; i++)
				{
					// Each nib is its own one-point shape list, so each can be hit-tested on its
					// own by IdentifyHandleOver.
					rd.MakeShapeListDrawData(ref ddResizeNibs[i], new Arction.RenderingDefinitions.PointFloat[] { corners[i] }, cornerShape, false, false, null, default(PointColoringTarget));
				}

				//edge nibs
				PointShapeData edgeShape = new PointShapeData((Arction.RenderingDefinitions.Shape)7, nibWidth, nibHeight, nibColor.ToArgb(), nibDarkColor.ToArgb(), ColorRD.Transparent.ToArgb(), nibBorderColor.ToArgb(), 1f, (float)m_dAngle, 1f);
				rd.MakeShapeListDrawData(ref ddResizeNibs[4], new Arction.RenderingDefinitions.PointFloat[] { midTop }, edgeShape, false, false, null, default(PointColoringTarget));
				rd.MakeShapeListDrawData(ref ddResizeNibs[5], new Arction.RenderingDefinitions.PointFloat[] { midRight }, edgeShape, false, false, null, default(PointColoringTarget));
				rd.MakeShapeListDrawData(ref ddResizeNibs[6], new Arction.RenderingDefinitions.PointFloat[] { midBottom }, edgeShape, false, false, null, default(PointColoringTarget));
				rd.MakeShapeListDrawData(ref ddResizeNibs[7], new Arction.RenderingDefinitions.PointFloat[] { midLeft }, edgeShape, false, false, null, default(PointColoringTarget));
			}

			if (m_bAllowRotateByMouse)
			{
				float nibWidth = (float)(12.0 * m_nibStyle.m_dSizeFactor);
				float nibHeight = (float)(14.0 * m_nibStyle.m_dSizeFactor);
				// The rotation nib sits on the top-edge midpoint and uses the dark color for three
				// color slots.
				PointShapeData rotationShape = new PointShapeData((Arction.RenderingDefinitions.Shape)10, nibWidth, nibHeight, nibColor.ToArgb(), nibDarkColor.ToArgb(), nibDarkColor.ToArgb(), nibDarkColor.ToArgb(), 1f, (float)m_dAngle, 1f);
				rd.MakeShapeListDrawData(ref ddRotationNib, new Arction.RenderingDefinitions.PointFloat[] { midTop }, rotationShape, false, false, null, default(PointColoringTarget));
			}

			if (m_bAllowAnchorAdjustByMouse)
			{
				float nibWidth = (float)(13.0 * m_nibStyle.m_dSizeFactor);
				float nibHeight = (float)(13.0 * m_nibStyle.m_dSizeFactor);
				PointShapeData anchorShape = new PointShapeData((Arction.RenderingDefinitions.Shape)9, nibWidth, nibHeight, nibColor.ToArgb(), nibDarkColor.ToArgb(), ColorRD.Transparent.ToArgb(), nibBorderColor.ToArgb(), 1f, (float)m_dAngle, 1f);
				// The anchor nib is drawn at the anchorLocation passed in, not at a box corner.
				rd.MakeShapeListDrawData(ref ddAnchorNib, new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat(anchorLocation.X, anchorLocation.Y) }, anchorShape, false, false, null, default(PointColoringTarget));
			}

			if (m_bAllowTargetMoveByMouse)
			{
				float nibWidth = (float)(11.0 * m_nibStyle.m_dSizeFactor);
				float nibHeight = (float)(11.0 * m_nibStyle.m_dSizeFactor);
				// Unlike the other nibs, the target nib is not rotated with the annotation; its
				// angle argument is 0.
				PointShapeData targetShape = new PointShapeData((Arction.RenderingDefinitions.Shape)12, nibWidth, nibHeight, nibColor.ToArgb(), nibDarkColor.ToArgb(), ColorRD.Transparent.ToArgb(), nibBorderColor.ToArgb(), 1f, 0f, 3f);
				rd.MakeShapeListDrawData(ref ddTargetNib, new Arction.RenderingDefinitions.PointFloat[] { new Arction.RenderingDefinitions.PointFloat(targetLocation.X, targetLocation.Y) }, targetShape, false, false, null, default(PointColoringTarget));
			}
		}

		/// <summary>
		/// This method only writes hover state into fields and returns nothing. The test order sets
		/// precedence: box, then resize nibs, then rotation nib, then target nib. The first hit
		/// wins.
		/// </summary>
		private void IdentifyHandleOver(float x, float y, int indexSweepPage)
		{
			// An index of -1 leaves all hover fields untouched.
			if (indexSweepPage == -1)
			{
				return;
			}

			// Draw data defaults to the primary set and is switched to the set ending in 1 only
			// when the page is Secondary.
			DrawData ddBox = m_ddBox;
			DrawData[] ddResizeNibs = m_ddResizeNibs;
			DrawData ddRotationNib = m_ddRotationNib;
			DrawData ddTargetNib = m_ddTargetNib;

			if (indexSweepPage == (int)SweepPageIndex.Secondary)
			{
				ddBox = m_ddBox1;
				ddResizeNibs = m_ddResizeNibs1;
				ddRotationNib = m_ddRotationNib1;
				ddTargetNib = m_ddTargetNib1;
			}

            // Without an engine no hit test can run, so hover is reset to None.
            if (m_renderingGDI4Chart == null || m_renderingGDI4Chart.m_rd == null)
			{
				m_userInteractiveDeviceOverItem = HandleOver.None;
				return;
			}

			IRenderingEngine rd = m_renderingGDI4Chart.m_rd;

			//check if handle is over chart box.
			if (rd.IsMouseOverDrawData(ddBox, x, y))
			{
				// The box test runs first, so a nib that overlaps the box body is reported as Box.
				m_userInteractiveDeviceOverItem = HandleOver.Box;
				return;
			}

			//check if handle is over resize nibs.
			if (ddResizeNibs != null)
			{
				// The loop runs backward, so edge nibs (7 down to 4) are tested before corner
				// nibs. The hit index is stored as the inside index. On a ButtonDown event it is
				// also stored as the down index that the resize switch reads later.
				for (int i = ddResizeNibs.Length - 1; i >= 0; i--)
				{
					if (rd.IsMouseOverDrawData(ddResizeNibs[i], x, y))
					{
						m_userInteractiveDeviceInsideItemIndex = i;
						if (m_userInteractiveDeviceEventType == Arction.Wpf.ChartingMVVM.UserInteractiveDeviceEventType.ButtonDown)
						{
							m_userInteractiveDeviceDownItemIndex = i;
						}
						m_userInteractiveDeviceOverItem = HandleOver.ResizeNib;
						return;
					}
				}
			}

			//check if handle is over rotation nib.
			if (rd.IsMouseOverDrawData(ddRotationNib, x, y))
			{
				m_userInteractiveDeviceOverItem = HandleOver.RotateNib;
				return;
			}

			if (rd.IsMouseOverDrawData(ddTargetNib, x, y))
			{
				m_userInteractiveDeviceOverItem = HandleOver.TargetNib;
				return;
			}
		}

		/// <summary>
		/// Returns the engine in m_reGDI when gdi is true, and m_rd otherwise. It returns null when
		/// no chart rendering object is attached.
		/// </summary>
		IRenderingEngine GetRenderingEngine4Annotation(bool gdi = true)
		{
			if (m_renderingGDI4Chart == null)
			{
				return null;
			}

			if (gdi)
			{
				return m_renderingGDI4Chart.m_reGDI;
			}

			return m_renderingGDI4Chart.m_rd;
		}

		/*
			Calculates the anti-parallel edge of the triangle.
			Used when resizing the text box.
		*/
		private float CalculateAntiparallelEdge(Arction.RenderingDefinitions.PointFloat ii0, Arction.RenderingDefinitions.PointFloat ii1, float pnx, float pny, float tall, Arction.RenderingDefinitions.PointFloat ocnt)
		{
			Arction.RenderingDefinitions.PointFloat mid;
			mid.X = (ii0.X + ii1.X) / 2;
			mid.Y = (ii0.Y + ii1.Y) / 2;

			Vector2 vm;
			vm.X = m_posBoxMouseDown.X - mid.X;
			vm.Y = m_posBoxMouseDown.Y - mid.Y;
			Vector2 vl;
			vl.X = mid.X - ocnt.X;
			vl.Y = mid.Y - ocnt.Y;
			Vector2 vh;
			vh.X = pnx - ocnt.X;
			vh.Y = pny - ocnt.Y;
			Vector2 vt;
			// vt is the edge midpoint's position relative to the center, after applying the
			// current pointer and the press offset.
			vt.X = vh.X - vm.X;
			vt.Y = vh.Y - vm.Y;

			float alpha = ExtensionsClass.GetDotProduct(vt, vl);
			// A dot-product value of 1 gives a change of zero. For example, if alpha is 1.2 and
			// tall is 20, the edge change is 4.
			return tall * (alpha - 1.0f);
		}
		#endregion

		#region Methods for USER EVENT HANDLING
		/// <summary>
		/// Returns true when the event was used by this annotation. The hovered item from before
		/// this event is kept in prevStateHandleOver because the field is reset to None here. The
		/// Selecting branch then acts on the earlier value.
		/// </summary>
		override internal bool OnUserInteractiveDeviceEventHandler(UserInteractiveDeviceEventArgs userInteractiveDeviceEventArgs, UserInteractiveDeviceEventType eventType, AnnotationZ innerUUID, bool isMouseOverSecondaryPage, bool isMouseOverChartPrimaryOrSecondary, bool isMouseOverBoxSpace)
		{
			HandleOver prevStateHandleOver = m_userInteractiveDeviceOverItem;
			m_userInteractiveDeviceOverItem = HandleOver.None;
			// A hidden or non-interactive annotation gives up the event after its hover state has
			// been cleared.
			if (!m_bVisible || !m_bUserInteraction) return false;
			if (m_renderingGDI4Chart == null)
			{
				return false;
			}
			Double2 ms = m_renderingGDI4Chart.MouseScreenCoords;
			float mx = (float)ms.X;
			float my = (float)ms.Y;

			//identify over which sweep page
			int indexSweepPage = DetectPositionOverSweepPageIndex((int) mx);

			// The base handler updates the interaction state used by every branch below, so it has
			// to run before them.
			bool ret = base.OnUserInteractiveDeviceEventHandler(userInteractiveDeviceEventArgs, eventType, AnnotationZ.Secondary, isMouseOverSecondaryPage, isMouseOverChartPrimaryOrSecondary, isMouseOverBoxSpace);
			bool ctrlKeyDown = (m_renderingGDI4Chart.GetModifierKeys() & ModifierKeys.Control) == ModifierKeys.Control;
			bool primaryDown = userInteractiveDeviceEventArgs.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bool shiftKeyDown = userInteractiveDeviceEventArgs.IsShiftKeyDown();

			// While another pointer button is in use, the event is claimed but not handled.
			if(m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonOpen ||
				m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonRelease ||
				m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelected ||
				m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
			{
				//If we are busy with interactions to other UI element...
				return true;
			}

			//check if user has selected item by clicking it.
			bool mouseisoutincludingmargins = false;
			// When this flag is set, the snapshot, click, selecting, editing and drag branches are
			// all skipped. Only the ButtonUp reset still runs.
			if ((this is AnnotationXY) && ((AnnotationXY)this).m_bLimitInsideGraphMargins && isMouseOverChartPrimaryOrSecondary)
			{
				mouseisoutincludingmargins = true;
			}

			if (eventType == UserInteractiveDeviceEventType.ButtonDown && (!mouseisoutincludingmargins))
			{ 
				// At button down the screen location and relative offset are stored. Drags then
				// add pointer deltas to these stored values instead of to values that keep
				// changing.
				mdxConst.X = (float)m_pnLocationScreenCoords.m_dX;
				mdxConst.Y = (float)m_pnLocationScreenCoords.m_dY;
				mvxConst.X = (float)m_pnLocationRelativeOffset.m_dX;
				mvxConst.Y = (float)m_pnLocationRelativeOffset.m_dY;
			}

			if (eventType == UserInteractiveDeviceEventType.ButtonClicked && (!mouseisoutincludingmargins))
			{
				// A click enters editing only if at least one mouse edit kind is allowed. The
				// Selected property is set, and the draw data is freed so the next render draws
				// the nibs.
				if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Selected || m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.IdleOver)
				{
					if (m_bAllowResizeByMouse || m_bAllowRotateByMouse || m_bAllowAnchorAdjustByMouse || m_bAllowTargetMoveByMouse)
					{
						m_isUserEditing = true;
						SetCurrentValue(SelectedProperty, m_isUserEditing);
						ret = true;
						m_needsRendering = true;
						FreeDrawData(ChartTools.CalcProgress.RenderingFirst);
					}
				}
				// A click in the ContextMenuSelecting state leaves editing mode and frees the draw
				// data so the nibs disappear.
				if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.ContextMenuSelecting)
				{
					m_isUserEditing = false;
					SetCurrentValue(SelectedProperty, m_isUserEditing);
					ret = true;
					m_needsRendering = true;
					FreeDrawData(ChartTools.CalcProgress.RenderingFirst);
				}
				// A click event never reaches the editing or drag code below.
				return ret;
			}
			else if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Selecting && (!mouseisoutincludingmargins))
			{
				//User start to select object. Store current variables...
				m_posBoxMouseDown.X = (float)mx;
				m_posBoxMouseDown.Y = (float)my;
				mvxConst.Y = (float)m_pnLocationRelativeOffset.m_dY;
				mvxConst.X = (float)m_pnLocationRelativeOffset.m_dX;
				m_pnAnchorConst.X = (float)m_pnAnchor.m_dX;
				m_pnAnchorConst.Y = (float)m_pnAnchor.m_dY;
				// Subclasses reset their wheel-driven state here. The base does nothing.
				this.ResetWheelState();
				if (indexSweepPage == (int)SweepPageIndex.Primary)
				{
					for (int i = 0; i < 4; i++)
					{
						m_ii0ConstHandleDown[i].X = m_ii0[i].X;
						m_ii0ConstHandleDown[i].Y = m_ii0[i].Y;
					}
					m_boundsConstHandleDown = m_bounds;
					m_renderingCenterConstHandleDown = m_renderingCenter;
					m_pnRenderBoxCenterConst = m_pnRenderBoxCenter0;
					m_angleOrgConstVector.X = m_pnAnglePivot.X;
					m_angleOrgConstVector.Y = m_pnAnglePivot.Y;
				}
				else if (indexSweepPage == (int)SweepPageIndex.Secondary)
				{
					for (int i = 0; i < 4; i++)
					{
						m_ii0ConstHandleDown1[i].X = m_ii1[i].X;
						m_ii0ConstHandleDown1[i].Y = m_ii1[i].Y;
					}
					m_boundsConstHandleDown1 = m_bounds1;
					m_renderingCenterConstHandleDown1 = m_renderingCenter1;
					m_pnRenderBoxCenterConst1 = m_pnRenderBoxCenter1;
					m_angleOrgConstVector1.X = m_pnAnglePivot1.X;
					m_angleOrgConstVector1.Y = m_pnAnglePivot1.Y;
				}
			}

			if (m_isUserEditing)
			{
				//change the mouse state according to user mouse action
				//mouse is ready to resize, rotate or target adjust annotation
				ret = true;

				// The box corners default to the primary values, so a page index that matches
				// neither case still has corners to read.
				Arction.RenderingDefinitions.PointFloat[] boxii0 = m_ii0ConstHandleDown;
				if (indexSweepPage == (int)SweepPageIndex.Primary)
				{
					boxii0 = m_ii0ConstHandleDown;
				}
				else if (indexSweepPage == (int)SweepPageIndex.Secondary)
				{
					boxii0 = m_ii0ConstHandleDown1;
				}

				if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Selecting && (!mouseisoutincludingmargins))
				{
					//mouse is ready to resize, rotate or target adjust annotation
					if (HandleOver.Box == prevStateHandleOver)
					{
						m_containedObjectHandle = ContainedObjectHandle.Anchor;
						if (!isMouseOverSecondaryPage)
						{
							SetChartCursor(MouseCursors.Hand);
						}
						return true;
					}
					else if (HandleOver.ResizeNib == prevStateHandleOver)
					{
						if (!isMouseOverSecondaryPage)
						{
							SetChartCursor(MouseCursors.SizeAll);
						}
						// The default sets the Resize handle and state. Which edges move is
						// decided later from the down index recorded by IdentifyHandleOver.
						HandleUserOverResizeNib();
					}
					else if (HandleOver.RotateNib == prevStateHandleOver)
					{
						m_containedObjectHandle = ContainedObjectHandle.Rotation;

						// The y difference is center minus pointer, which flips screen y so that
						// Atan2 gives a counterclockwise angle. The press angle in m_dAngle0 and
						// the angle at button down are the reference for every later move.
						m_angleOrg = m_dAngle;

						//store rotating values
						double dx = 0.0;
						double dy = 0.0;
						double denum = 0.0;
						if (indexSweepPage == (int)SweepPageIndex.Primary)
						{
							dx = mx - m_renderingCenter.X;
							dy = m_renderingCenter.Y - my;
						}
						else if (indexSweepPage == (int)SweepPageIndex.Secondary)
						{
							dx = mx - m_renderingCenter1.X;
							dy = m_renderingCenter1.Y - my;
						}
						denum = Math.Sqrt(dx * dx + dy * dy);
						dx = dx / denum;
						dy = dy / denum;
						m_dAngle0 = Math.Atan2(dy, dx);
						m_angleOrgAtButtonDown = m_dAngle;

						if (!isMouseOverSecondaryPage)
						{
							this.SetChartCursor(MouseCursors.Rotate);
						}
						// Setting Rotate here makes SetProperCursor show the rotate cursor while
						// dragging.
						m_userInteractiveDeviceObjectInteractionState = UserInteractiveObject.InteractionState.Rotate;

					}
					else if (HandleOver.TargetNib == prevStateHandleOver)
					{
						HandleUserOverTargetNib();
					}
				}

				if (eventType == UserInteractiveDeviceEventType.Moved && (!shiftKeyDown) && (!mouseisoutincludingmargins))
				{
					// Even without dragging, a change in the hovered item asks for a redraw so nib
					// highlighting follows the pointer.
					if (prevStateHandleOver != m_userInteractiveDeviceOverItem)
					{
						m_needsRendering = true;
						return true;
					}
				}

				// Every drag edit below needs the primary button held, a known sweep page, and the
				// handle chosen when Selecting was entered.
				if (eventType == UserInteractiveDeviceEventType.Moved && primaryDown && indexSweepPage != (int)SweepPageIndex.None && (!mouseisoutincludingmargins))
				{
					//Move
					//Resize
					//Rotate
					//Change target
					Arction.RenderingDefinitions.PointFloat conRenderingCenter = new Arction.RenderingDefinitions.PointFloat();
					Arction.RenderingDefinitions.PointFloat pivotconst = new Arction.RenderingDefinitions.PointFloat();
					Arction.RenderingDefinitions.PointFloat conRenderBoxCenter = new Arction.RenderingDefinitions.PointFloat();
					// These values come from the press-time values of the page under the pointer,
					// not from the live geometry.
					if (indexSweepPage == (int)SweepPageIndex.Primary)
					{
						conRenderingCenter = m_renderingCenterConstHandleDown;
						pivotconst = m_angleOrgConstVector;
						conRenderBoxCenter = m_pnRenderBoxCenterConst;
					}
					else if (indexSweepPage == (int)SweepPageIndex.Secondary)
					{
						conRenderingCenter = m_renderingCenterConstHandleDown1;
						pivotconst = m_angleOrgConstVector1;
						conRenderBoxCenter = m_pnRenderBoxCenterConst1;
					}

					if (m_containedObjectHandle == ContainedObjectHandle.Rotation)
					{
						//********************************************
						//Rotate annotation

						//x,y change inside objectbox
						double dx = 0.0;
						double dy = 0.0;
						double denum = 0.0;
						if (indexSweepPage == (int)SweepPageIndex.Primary)
						{
							dx = mx - m_renderingCenter.X;
							dy = m_renderingCenter.Y - my;
						}
						else if (indexSweepPage == (int)SweepPageIndex.Secondary)
						{
							dx = mx - m_renderingCenter1.X;
							dy = m_renderingCenter1.Y - my;
						}
						denum = Math.Sqrt(dx * dx + dy * dy);
						dx /= denum;
						dy /= denum;
						// Example: center (100,100) and press at (150,100) give a reference of 0.
						// Moving to (100,50) gives dx 0 and dy 50, so Atan2 is π/2 and the angle
						// grows by 90 degrees from its value at button down. The % keeps the sign
						// of the angle, so the result lies between -360 and 360.
						double dnew = Math.Atan2(dy, dx) - m_dAngle0;
						m_dAngle = m_angleOrgAtButtonDown + MathRoutines.RadiansAsDegrees(dnew);
						m_dAngle %= 360.0;

						if (ctrlKeyDown)
						{
							//snap the angle to 15 degree steps
							double ceil = m_dAngle - (m_dAngle % 15.0) + 15.0;
							double floor = m_dAngle - (m_dAngle % 15.0);
							if (Math.Abs(m_dAngle - ceil) < Math.Abs(m_dAngle - floor))
							{
								m_dAngle = ceil;
							}
							else
							{
								m_dAngle = floor;
							}
						}

						// The dependency property is written with SetCurrentValue so that the new
						// angle is published to listeners.
						SetCurrentValue(AnnotationBase.RotateAngleProperty, m_dAngle);
						bool rd = false;
						uint renderFlags = 0;
						// The handler can set CancelRendering. If it does, flag 0x8000 is added to
						// the property-changed notification.
						if (RotatedByUser != null)
						{
							RotatedByUserEventArgs a = new RotatedByUserEventArgs();
							a.Annotation = this;
							a.CancelRendering = rd;
							a.NewAngle = m_dAngle;
							RotatedByUser(this, a);
							rd = a.CancelRendering;
						}
						if (rd)
						{
							renderFlags |= 0x8000u;
						}
						RaiseChartToolsPropertyChanged(this, this, renderFlags, "");
					}
					else if (m_containedObjectHandle == ContainedObjectHandle.Resize && m_userInteractiveDeviceDownItemIndex >= 0 && indexSweepPage != (int)SweepPageIndex.None)
					{
						//********************************************
						//Resize annotation
						float dsizeLeft = 0;
						float dsizeRight = 0;
						float dsizeTop = 0;
						float dsizeBottom = 0;
						float boundHalfW = 0;
						float boundHalfH = 0;

						if (indexSweepPage == (int)SweepPageIndex.Primary)
						{
							// Half sizes come from the bounds stored at press time, so each move
							// is computed from the original box, not added to the previous move.
							boundHalfW = m_boundsConstHandleDown.Width / 2;
							boundHalfH = m_boundsConstHandleDown.Height / 2;
						}
						else if (indexSweepPage == (int)SweepPageIndex.Secondary)
						{
							boundHalfW = m_boundsConstHandleDown1.Width / 2;
							boundHalfH = m_boundsConstHandleDown1.Height / 2;
						}

						// Cases 0–3 are corners and change two edges. Cases 4–7 are top, right,
						// bottom and left, matching the nib order in CreateNibsDrawData.
						switch (m_userInteractiveDeviceDownItemIndex)
						{
							case 0:
								//two directions
								if (ctrlKeyDown)
								{
									// With Ctrl on a corner, the change along the half diagonal is
									// split by the half-size ratio to keep the proportions. For
									// example, half sizes 40 by 30 give d = 50. A diagonal change
									// of 10 then gives top 6 and left 8.
									float d = (float)Math.Sqrt(boundHalfW * boundHalfW + boundHalfH * boundHalfH);
									float xde = CalculateDiagonalEdge(boxii0[0], mx, my, d, conRenderBoxCenter);
									dsizeTop = (xde) * boundHalfH / d;
									dsizeLeft = (xde) * boundHalfW / d;
								}
								else
								{
									dsizeTop = CalculateAntiparallelEdge(boxii0[0], boxii0[1], mx, my, boundHalfH, conRenderBoxCenter);
									dsizeLeft = CalculateAntiparallelEdge(boxii0[0], boxii0[2], mx, my, boundHalfW, conRenderBoxCenter);
								}
								break;
							case 1:
								//two directions
								if (ctrlKeyDown)
								{
									float d = (float)Math.Sqrt(boundHalfW * boundHalfW + boundHalfH * boundHalfH);
									float xde = CalculateDiagonalEdge(boxii0[1], mx, my, d, conRenderBoxCenter);
									dsizeTop = (xde) * boundHalfH / d;
									dsizeRight = (xde) * boundHalfW / d;
								}
								else
								{
									dsizeTop = CalculateAntiparallelEdge(boxii0[0], boxii0[1], mx, my, boundHalfH, conRenderBoxCenter);
									dsizeRight = CalculateAntiparallelEdge(boxii0[1], boxii0[3], mx, my, boundHalfW, conRenderBoxCenter);
								}
								break;
							case 2:
								//two directions
								if (ctrlKeyDown)
								{
									float d = (float)Math.Sqrt(boundHalfW * boundHalfW + boundHalfH * boundHalfH);
									float xde = CalculateDiagonalEdge(boxii0[2], mx, my, d, conRenderBoxCenter);
									dsizeBottom = (xde) * boundHalfH / d;
									dsizeLeft = (xde) * boundHalfW / d;
								}
								else
								{
									dsizeBottom = CalculateAntiparallelEdge(boxii0[2], boxii0[3], mx, my, boundHalfH, conRenderBoxCenter);
									dsizeLeft = CalculateAntiparallelEdge(boxii0[0], boxii0[2], mx, my, boundHalfW, conRenderBoxCenter);
								}
								break;
							case 3:
								//two directions
								if (ctrlKeyDown)
								{
									float d = (float)Math.Sqrt(boundHalfW * boundHalfW + boundHalfH * boundHalfH);
									float xde = CalculateDiagonalEdge(boxii0[3], mx, my, d, conRenderBoxCenter);
									dsizeBottom = (xde) * boundHalfH / d;
									dsizeRight = (xde) * boundHalfW / d;
								}
								else
								{
									dsizeBottom = CalculateAntiparallelEdge(boxii0[2], boxii0[3], mx, my, boundHalfH, conRenderBoxCenter);
									dsizeRight = CalculateAntiparallelEdge(boxii0[1], boxii0[3], mx, my, boundHalfW, conRenderBoxCenter);
								}
								break;
							case 4:
								//one direction, up
								dsizeTop = CalculateAntiparallelEdge(boxii0[0], boxii0[1], mx, my, boundHalfH, conRenderBoxCenter);
								// With Ctrl on an edge nib, the opposite edge gets the same
								// change, so the box grows about its center.
								if (ctrlKeyDown)
								{
									dsizeBottom = dsizeTop;
								}
								break;
							case 5:
								//one direction
								dsizeRight = CalculateAntiparallelEdge(boxii0[1], boxii0[3], mx, my, boundHalfW, conRenderBoxCenter);
								if (ctrlKeyDown)
								{
									dsizeLeft = dsizeRight;
								}
								break;
							case 6:
								//one
								dsizeBottom = CalculateAntiparallelEdge(boxii0[2], boxii0[3], mx, my, boundHalfH, conRenderBoxCenter);
								if (ctrlKeyDown)
								{
									dsizeTop = dsizeBottom;
								}
								break;
							case 7:
								//one
								dsizeLeft = CalculateAntiparallelEdge(boxii0[0], boxii0[2], mx, my, boundHalfW, conRenderBoxCenter);
								if (ctrlKeyDown)
								{
									dsizeRight = dsizeLeft;
								}
								break;
						}
						//resize annotation
						if (indexSweepPage == (int)SweepPageIndex.Primary)
						{
							// The stored press-time geometry of the active page is passed along
							// with the four edge changes. The last argument is true for nib
							// resizing and false for box dragging.
							ResizeAnnotation(m_renderingCenterConstHandleDown,
								 m_ii0ConstHandleDown,
								 m_boundsConstHandleDown,
								 m_pnRenderBoxCenterConst,
								 m_renderingCenterConstHandleDown,
								 dsizeTop, dsizeRight, dsizeBottom, dsizeLeft, true);
						}
						else if (indexSweepPage == (int)SweepPageIndex.Secondary)
						{
							ResizeAnnotation(m_renderingCenterConstHandleDown1,
								 m_ii0ConstHandleDown1,
								 m_boundsConstHandleDown1,
								 m_pnRenderBoxCenterConst1,
								 m_renderingCenterConstHandleDown1,
								 dsizeTop, dsizeRight, dsizeBottom, dsizeLeft, true);
						}
					}
					else if (m_containedObjectHandle == ContainedObjectHandle.Anchor && indexSweepPage != (int)SweepPageIndex.None)
					{
						//********************************************
						//rotation point change.
						//x,y change inside boundingbox
						Vector2 vConstSel;
						// vConstSel is the offset from the rendering center to the press point.
						// Subtracting it from the pointer tracks where the center would now be.
						vConstSel.X = m_posBoxMouseDown.X - conRenderingCenter.X;
						vConstSel.Y = m_posBoxMouseDown.Y - conRenderingCenter.Y;
						float dx = mx - vConstSel.X;
						float dy = my - vConstSel.Y;
						Vector2 boxVFrom;
						// The bottom edge (corner 2 to 3) and the left edge (corner 2 to 0) are
						// the axes for the new anchor, measured from corner 2.
						boxVFrom.X = boxii0[3].X - boxii0[2].X;
						boxVFrom.Y = boxii0[3].Y - boxii0[2].Y;
						Vector2 boxVTo;
						boxVTo.X = boxii0[0].X - boxii0[2].X;
						boxVTo.Y = boxii0[0].Y - boxii0[2].Y;
						Vector2 mouseDeltaVec;
						mouseDeltaVec.X = dx - boxii0[2].X;
						mouseDeltaVec.Y = dy - boxii0[2].Y;
						float distMouseInBoxNorm = ExtensionsClass.GetDotProduct(mouseDeltaVec, boxVFrom);
						float distMouseInBox = ExtensionsClass.GetDotProduct(mouseDeltaVec, boxVTo);
						m_pnAnchor.m_dX = distMouseInBoxNorm;
						// The value along the left edge is subtracted from 1, flipping its
						// direction for anchor Y. NeedsValidation marks the anchor for checking
						// after this direct write.
						m_pnAnchor.m_dY = 1.0 - distMouseInBox;
						m_pnAnchor.NeedsValidation();

						// If secondary dragging is set to Resize or Move, the annotation location
						// also follows the pointer. How it follows depends on the coordinate
						// system of the location.
						if (m_bAllowSecondaryDragging == DragState.Resize || m_bAllowSecondaryDragging == DragState.Move)
						{
							//Tool is anchored
							//Tool x,y will change according to new anchor point.
							if (m_locationCoordSystem == CoordinateSystem.AxisValues)
							{
								MoveValueLocationByUser(mx, my, conRenderingCenter.ToPointFloat());
							}
							else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
							{
								// The new location is the stored button-down location plus the
								// pointer's movement since the press.
								m_pnLocationScreenCoords.m_dX = mdxConst.X + (mx - m_posBoxMouseDown.X);
								m_pnLocationScreenCoords.m_dY = mdxConst.Y + (my - m_posBoxMouseDown.Y);
								m_pnLocationScreenCoords.NeedsValidation();
							}
							else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
							{
								m_pnLocationRelativeOffset.m_dX = mvxConst.X + (mx - m_posBoxMouseDown.X);
								m_pnLocationRelativeOffset.m_dY = mvxConst.Y + (my - m_posBoxMouseDown.Y);
								m_pnLocationRelativeOffset.NeedsValidation();
							}
						}
						uint renderFlags = 0;
						bool rd = false;

						if (AnchorAdjustedByUser != null)
						{
							AnchorAdjustedByUserEventArgs a = new AnchorAdjustedByUserEventArgs();
							a.Annotation = this;
							a.CancelRendering = rd;
							a.NewAnchor = new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY);
							// OldAnchor is the anchor stored when Selecting was entered, so
							// handlers see the change over the whole drag.
							a.OldAnchor = m_pnAnchorConst.ToPointFloat();
							AnchorAdjustedByUser(this, a);
							rd = a.CancelRendering;
						}
						if (rd)
						{
							renderFlags |= 0x8000u;
						}
						RaiseChartToolsPropertyChanged(this, this, renderFlags, "");
					}
					else if (m_containedObjectHandle == ContainedObjectHandle.Target && indexSweepPage != (int)SweepPageIndex.None)
					{
						//********************************************
						//Target adjustment.
						//x,y change inside targetNib
						PointFloat conVec;
						// conVec is the press point's offset from the stored pivot. The virtual
						// MoveTargetLocationByUser gets it so the target keeps the grab offset;
						// the base does nothing with it.
						conVec.X = m_posBoxMouseDown.X - pivotconst.X;
						conVec.Y = m_posBoxMouseDown.Y - pivotconst.Y;

						MoveTargetLocationByUser(mx, my, conVec);

						uint renderFlags = 0;
						bool rd = false;

						// A shared helper decides whether rendering is cancelled, filling rd by
						// reference the same way the event handlers above do.
						HandleRequestToRenderOnToolTargetResizingByUser(ref rd);

						if (rd)
						{
							renderFlags |= 0x8000u;
						}
						RaiseChartToolsPropertyChanged(this, this, renderFlags, "");
					}
				}

				//Wheel state changing.
				int delta = (int)userInteractiveDeviceEventArgs.Delta;
				if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.IdleOver ||
					m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Release)
				{
					HandleWheelStateChanged(delta, eventType);
				}
			}

			if (eventType == UserInteractiveDeviceEventType.ButtonUp)
			{
				// Release clears both nib indices and the handle, so no resize or rotation carries
				// into the next press.
				m_userInteractiveDeviceInsideItemIndex = -1;
				m_userInteractiveDeviceDownItemIndex = -1;
				m_containedObjectHandle = ContainedObjectHandle.None;
				if (m_isUserEditing)
				{
					// While editing, a release returns here and never reaches the drag branch
					// below.
					return ret;
				}
			}

			//Check if is over RenderingArea
			if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Drag && (!mouseisoutincludingmargins))
			{
				// Dragging takes over only when no nib handle is active, or when the box handle is
				// already active. A nib drag is never turned into a box move.
				if (m_containedObjectHandle == ContainedObjectHandle.None || m_containedObjectHandle == ContainedObjectHandle.Box)
				{
					m_containedObjectHandle = ContainedObjectHandle.Box;
					ret = true;
					bool isSizingByBox = false;
					if (m_bAllowDragging)
					{
						if (this is AnnotationXY)
						{
							// AnnotationXY sized by axis-value boundaries is reshaped instead of
							// moved. The drag deltas go to ResizeAnnotation with opposite signs on
							// opposite edges: top gets -Y, bottom +Y, left -X and right +X.
							if (((AnnotationXY)this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
							{
								isSizingByBox = true;
							}
						}
						if (isSizingByBox)
						{
							//adjust scaling X,Y
							if (indexSweepPage == (int)SweepPageIndex.Primary)
							{
								ResizeAnnotation(m_renderingCenterConstHandleDown,
									 m_ii0ConstHandleDown,
									 m_boundsConstHandleDown,
									 m_pnRenderBoxCenterConst,
									 m_renderingCenterConstHandleDown,
									 -m_dragDeltaY, m_dragDeltaX, m_dragDeltaY, -m_dragDeltaX, false);
							}
							else if (indexSweepPage == (int)SweepPageIndex.Secondary)
							{
								ResizeAnnotation(m_renderingCenterConstHandleDown1,
									 m_ii0ConstHandleDown1,
									 m_boundsConstHandleDown1,
									 m_pnRenderBoxCenterConst1,
									 m_renderingCenterConstHandleDown1,
									 -m_dragDeltaY, m_dragDeltaX, m_dragDeltaY, -m_dragDeltaX, false);
							}
						}
						else
						{
							uint renderFlags = 0;
							bool rd = false;

							// For axis values, the virtual hook converts the drag, and the shared
							// helper decides whether rendering is cancelled.
							if (m_locationCoordSystem == CoordinateSystem.AxisValues)
							{
								//change xy in 'value' coordinate.
								AdjustLocationAxisValueByUser(indexSweepPage);
								HandleToRenderIfLocationInValueForChangedByUser(ref rd);
							}
							else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
							{
								//tool screencoord changes according to mouse
								m_pnLocationScreenCoords.m_dX = m_dragDeltaX + mdxConst.X;
								m_pnLocationScreenCoords.m_dY = m_dragDeltaY + mdxConst.Y;
								m_pnLocationScreenCoords.NeedsValidation();
								if (LocationScreenCoordinatesChangedByUser != null)
								{
									LocationScreenCoordinatesChangedByUserEventArgs a = new LocationScreenCoordinatesChangedByUserEventArgs();
									a.Annotation = this;
									a.CancelRendering = rd;
									a.X = (float)m_pnLocationScreenCoords.m_dX;
									a.Y = (float)m_pnLocationScreenCoords.m_dY;
									LocationScreenCoordinatesChangedByUser(this, a);
									rd = a.CancelRendering;
								}
							}
							else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
							{
								//tool target relative coord changes accoridng to mouse
								m_pnLocationRelativeOffset.m_dY = m_dragDeltaY + mvxConst.Y;
								//tool target relative coord changes accoridng to mouse
								m_pnLocationRelativeOffset.m_dX = m_dragDeltaX + mvxConst.X;
								m_pnLocationRelativeOffset.NeedsValidation();
								if (LocationRelativeOffsetChangedByUser != null)
								{
									LocationRelativeOffsetChangedByUserEventArgs a = new LocationRelativeOffsetChangedByUserEventArgs();
									a.Annotation = this;
									a.CancelRendering = rd;
									a.X = (float)m_pnLocationRelativeOffset.m_dX;
									a.Y = (float)m_pnLocationRelativeOffset.m_dY;
									LocationRelativeOffsetChangedByUser(this, a);
									rd = a.CancelRendering;
								}
							}

							if (rd)
							{
								renderFlags |= 0x8000u;
							}
							RaiseChartToolsPropertyChanged(this, this, renderFlags, "");
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Checks run in a fixed priority order: drag, resize, rotate, anchor, resize hover, then
		/// any other editing state. The first match sets the cursor. Resize and rotate hover count
		/// only when that edit kind is allowed.
		/// </summary>
		public override void SetProperCursor()
		{
			if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Drag)
			{
				SetChartCursor(MouseCursors.Hand);
				return;
			}
			else if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Resize ||
				m_containedObjectHandle == ContainedObjectHandle.Resize ||
				(m_bAllowResizeByMouse && m_userInteractiveDeviceOverItem == HandleOver.ResizeNib))
			{
				SetChartCursor(MouseCursors.SizeAll);
				return;
			}
			else if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Rotate ||
				m_containedObjectHandle == ContainedObjectHandle.Rotation ||
				(m_bAllowRotateByMouse && m_userInteractiveDeviceOverItem == HandleOver.RotateNib))
			{
				SetChartCursor(MouseCursors.Rotate);
				return;
			}
			else if (m_userInteractiveDeviceObjectInteractionState == UserInteractiveObject.InteractionState.Selected && m_containedObjectHandle == ContainedObjectHandle.Anchor)
			{
				SetChartCursor(MouseCursors.Hand);
				return;
			}
			else if (m_userInteractiveDeviceOverItem == HandleOver.ResizeNib || (m_containedObjectHandle == ContainedObjectHandle.Resize && m_userInteractiveDeviceInsideItemIndex >= 0))
			{
				SetChartCursor(MouseCursors.SizeAll);
				return;
			}
			else if (m_isUserEditing && m_userInteractiveDeviceObjectInteractionState != UserInteractiveObject.InteractionState.Idle)
			{
				SetChartCursor(MouseCursors.Hand);
				return;
			}
			else
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

		/// <summary>
		/// The base returns 0 for any x. Subclasses with sweep pages override this to tell primary
		/// from secondary.
		/// </summary>
		protected virtual int DetectPositionOverSweepPageIndex(int x)
		{
			return 0;
		}

		protected virtual void ResetWheelState()
		{

		}

		/// <summary>
		/// Called while dragging an annotation located in axis values. The base does nothing, so
		/// such a drag has no effect unless a subclass overrides it.
		/// </summary>
		protected virtual void AdjustLocationAxisValueByUser(int sweepPageIndex)
		{

		}

		protected virtual void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
		{

		}

		protected virtual void MoveTargetLocationByUser(float x, float y, PointFloat buttonDownFromTargetRenderCenter)
		{

		}

		protected virtual void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
		{

		}

		/// <summary>
		/// The default starts a resize: it sets the Resize handle, which the Moved branch needs,
		/// and the Resize state, which SetProperCursor uses.
		/// </summary>
		protected virtual void HandleUserOverResizeNib()
		{
			m_containedObjectHandle = ContainedObjectHandle.Resize;
			m_userInteractiveDeviceObjectInteractionState = UserInteractiveObject.InteractionState.Resize;
		}

		/// <summary>
		/// Gives internal callers access to the protected InvokeButtonDownEvent.
		/// </summary>
		internal void CallInvokeButtonDownEvent()
		{
			InvokeButtonDownEvent();
		}

		/// <summary>
		/// The target handle is set, but the state stays Selecting. Later moves with the primary
		/// button held still go to the target branch, since that branch checks the handle and not
		/// the state.
		/// </summary>
		protected virtual void HandleUserOverTargetNib()
		{
			m_containedObjectHandle = ContainedObjectHandle.Target;
			m_userInteractiveDeviceObjectInteractionState = UserInteractiveObject.InteractionState.Selecting;
		}
		#endregion
	}
}
