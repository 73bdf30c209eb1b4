/*
 * Renders chart graphics through GDI+ onto one of several targets, or records them into an eexie
 * export writer when the target type is ovuwo. PrepareTarget reads the target type, file name and
 * size from m_target and builds the Graphics, metafile or writer that every later call draws into.
 * FinishRendering then saves, converts, writes or blits the result. The Create methods build eexkt
 * draw items holding points, colours, a pen and a brush, and Draw turns each item into GDI+ or
 * writer calls by its kind, disposing its pen and brush by default. Clipping combines a rectangle
 * with two winding paths, one intersected and one excluded, and rotated drawing saves and restores
 * the transform around each call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using RD = Arction.RenderingDefinitions;
using RE = Arction.RenderingEngine;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Renders draw data items with GDI+ or into an export writer.
	/// </summary>
	internal class GDI : IDisposable
	{
		#region Private Fields

		/// <summary>
		/// Source of the target type (fvyjy), output file name (fvyka) and the control whose dsuza
		/// and dsuyz give the bitmap size; PrepareTarget reads all of them again on every call.
		/// </summary>
		private eexks m_target;
		/// <summary>
		/// Drawing surface for every target except ovuwo; it stays null while the export writer is
		/// active, which is how MeasureText, ApplyClipPaths and SetClipRectangle choose between the
		/// two paths.
		/// </summary>
		internal Graphics m_g;
		/// <summary>
		/// Created only for the ovuwo target; FinishRendering writes its output to the file and
		/// sets it back to null.
		/// </summary>
		internal eexie m_exportWriter;

		/// <summary>
		/// Reference graphics context used when creating a metafile.
		/// </summary>
		private Graphics m_gReference;
		/// <summary>
		/// Recording target for ovuwn and ovuwp; the recording is only complete once m_g and this
		/// metafile are both disposed in FinishRendering.
		/// </summary>
		private Metafile m_metafile;
		/// <summary>
		/// Pixel buffer that is saved to file for ovuwm; for the two metafile targets it only backs
		/// m_gReference, whose device context the Metafile constructor needs.
		/// </summary>
		private Bitmap m_bitmap;
		/// <summary>
		/// Output path read from the target; the ovuwm, ovuwn, ovuwp and ovuwo targets throw in
		/// PrepareTarget when it is null.
		/// </summary>
		private string m_strFilename;

		/// <summary>
		/// Last rectangle passed to SetClipRectangle; RestoreClip applies it again after path
		/// clipping has changed the clip.
		/// </summary>
		[NonSerialized]
		private RD.RectangleRD m_clipRect;
		/// <summary>
		/// Copied from m_target in PrepareTarget and used by FinishRendering, Dispose and the text,
		/// bitmap and transform helpers to tell the writer path from the Graphics path.
		/// </summary>
		private eexem m_targetType;
		internal bool m_bRenderingInProgress;
		private LightningChart m_chart;
		/// <summary>
		/// Temporary EMF path used only by the ovuwp target; FinishRendering converts it into
		/// m_strFilename and then deletes it.
		/// </summary>
		private string m_strTempFilename;
		/// <summary>
		/// Set by Dispose whether or not managed resources were released.
		/// </summary>
		internal bool m_bDisposed;

		/// <summary>
		/// Bounds for rectangle edges added to clip paths; an edge of -5e6 becomes -1e6 before it
		/// reaches GraphicsPath.AddRectangle.
		/// </summary>
		private const float MinCoordinate = -1e+06f;
		private const float MaxCoordinate = 1e+06f;

		/// <summary>
		/// Alignment values checked in DrawTexts: AlignmentMaxEdge moves the rotated text box so
		/// its maximum edge lies on the location, AlignmentMinEdge moves its minimum edge there,
		/// and any other value leaves the box centred.
		/// </summary>
		private const RD.Alignment AlignmentMaxEdge = (RD.Alignment)1;
		private const RD.Alignment AlignmentMinEdge = (RD.Alignment)3;
		/// <summary>
		/// Bar rectangle types read in DrawBarSeries; both give the bar a fixed pixel height and
		/// differ in which data end the fixed height is measured from.
		/// </summary>
		private const RD.RectType RectTypeFixedHeightStart = (RD.RectType)1;
		private const RD.RectType RectTypeFixedHeightEnd = (RD.RectType)2;

		/// <summary>
		/// Sixteen indexes into the twelve corners built for a rotated rectangle point in
		/// CreatePoints; they are read as four quads of four vertices each, since that item sets
		/// bywaq to 4.
		/// </summary>
		private static readonly int[] s_rectangleBorderOrder = new int[] { 4, 5, 9, 8, 1, 9, 10, 2, 11, 10, 6, 7, 8, 0, 3, 11 };
		/// <summary>
		/// Eighteen indexes into the six corners of a bordered triangle point (0 to 2 outer, 3 to 5
		/// inner), read as six triangles that make the border ring.
		/// </summary>
		private static readonly int[] s_triangleBorderOrder = new int[] { 0, 4, 3, 0, 1, 4, 0, 3, 5, 0, 5, 2, 5, 4, 1, 5, 1, 2 };
		/// <summary>
		/// Twenty-four indexes for DrawBorder, read as eight triangles; an index below 4 picks a
		/// corner of the outer edge and 4 to 7 picks corner index minus 4 of the inner edge.
		/// </summary>
		private static readonly int[] s_frameBorderOrder = new int[] { 0, 5, 4, 0, 1, 5, 5, 1, 6, 1, 2, 6, 2, 7, 6, 2, 3, 7, 0, 4, 3, 4, 7, 3 };

		/// <summary>
		/// Held by SetMultiSeriesData together with m_multiSeriesValues.
		/// </summary>
		private RD.ColorRD[] m_multiSeriesColors;
		private float[][] m_multiSeriesValues;

		/// <summary>
		/// False when the graphics context belongs to the caller and must not be disposed.
		/// </summary>
		private bool m_bOwnsGraphics = true;
		internal bool m_bAllowRendering = true;
		internal bool m_bAllowClipping = true;

		/// <summary>
		/// Path that following drawings are clipped into.
		/// </summary>
		[NonSerialized]
		private GraphicsPath m_gdiPathClip = new GraphicsPath(FillMode.Winding);

		/// <summary>
		/// Path that following drawings are clipped out of.
		/// </summary>
		[NonSerialized]
		private GraphicsPath m_gdiPathClipOut = new GraphicsPath(FillMode.Winding);

		#endregion

		/// <summary>
		/// Prepares the target right away, so construction already allocates the bitmap, metafile
		/// or writer and throws when a file target has no file name.
		/// </summary>
		public GDI(eexks target, LightningChart chart)
		{
			m_target = target;
			m_chart = chart;
			Initialize();
		}

		#region Dispose

		/// <summary>
		/// Dispose GDI class resources.
		/// </summary>
		public void Dispose()
		{
			// Finalization is suppressed because Dispose(true) has already released the GDI
			// objects.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Disposing resources
		/// </summary>
		/// <param name="disposing">True if Dispose() handles release</param>
		private void Dispose(bool disposing)
		{
			// The disposed flag is set first, so it is true even when only the unmanaged branch
			// runs.
			m_bDisposed = true;

			if (disposing)
			{
				// A Graphics taken from an ovuwk target, or one marked as not owned, belongs to
				// the caller and is left open.
				if (m_g != null && m_targetType != eexem.ovuwk && m_bOwnsGraphics)
				{
					m_g.Dispose();
				}
				if (m_gReference != null)
				{
					// The HDC obtained with GetHdc for the Metafile constructor has to be released
					// before its Graphics can be disposed.
					m_gReference.ReleaseHdc();
					m_gReference.Dispose();
				}
				if (m_metafile != null)
				{
					m_metafile.Dispose();
				}
				if (m_bitmap != null)
				{
					m_bitmap.Dispose();
				}

				if (m_gdiPathClip != null)
				{
					m_gdiPathClip.Dispose();
				}

				if (m_gdiPathClipOut != null)
				{
					m_gdiPathClipOut.Dispose();
				}
			}

			// References are cleared on both paths so that nothing touches the released objects
			// afterwards.
			m_g = null;
			m_gReference = null;
			m_metafile = null;
			m_bitmap = null;
		}
		#endregion

		#region Target

		private void Initialize()
		{
			PrepareTarget();
		}

		/// <summary>
		/// Can be called again for each frame: it first disposes an owned Graphics and the old
		/// bitmap, then builds a fresh surface for the current target type.
		/// </summary>
		public void PrepareTarget()
		{
			if (m_g != null && m_bOwnsGraphics)
			{
				m_g.Dispose();
				m_g = null;
			}
			if (m_bitmap != null)
			{
				m_bitmap.Dispose();
				m_bitmap = null;
			}
			// Type and file name are re-read here, so a change made on the target takes effect at
			// the next PrepareTarget.
			m_targetType = m_target.fvyjy;
			m_strFilename = m_target.fvyka;
			// The previous ownership is kept so that the default case can restore it; every named
			// case leaves ownership true except ovuwk.
			bool ownsGraphics = m_bOwnsGraphics;
			m_bOwnsGraphics = true;
			switch (m_targetType)
			{
				// Bitmap export: the Graphics draws into an off-screen bitmap of the target's
				// dsuza by dsuyz pixels, and FinishRendering saves that bitmap.
				case eexem.ovuwm:
					if (m_strFilename == null)
					{
						throw new Exception(eexkz.snhnm(21920));
					}
					m_bitmap = new Bitmap(m_target.fvyjz.dsuza, m_target.fvyjz.dsuyz);
					m_g = Graphics.FromImage(m_bitmap);
					return;
				case eexem.ovuwl:
					throw new NotImplementedException(eexkz.snhnm(21960));
				// Metafile export written straight to m_strFilename; the metafile takes its
				// resolution from a reference Graphics on a scratch bitmap, and EmfPlusDual stores
				// both EMF+ and plain EMF records.
				case eexem.ovuwn:
					if (m_strFilename == null)
					{
						throw new Exception(eexkz.snhnm(21794));
					}
					m_bitmap = new Bitmap(m_target.fvyjz.dsuza, m_target.fvyjz.dsuyz);
					// A reference context left from an earlier frame must give back its HDC before
					// it is replaced.
					if (m_gReference != null)
					{
						m_gReference.ReleaseHdc();
						m_gReference.Dispose();
					}
					m_gReference = Graphics.FromImage(m_bitmap);
					if (m_metafile != null)
					{
						m_metafile.Dispose();
					}
					m_metafile = new Metafile(m_strFilename, m_gReference.GetHdc(), EmfType.EmfPlusDual);
					m_g = Graphics.FromImage(m_metafile);
					return;
				// Records a plain EMF into a temporary file; FinishRendering hands it to
				// eexkr.olaot together with the final file name and then deletes it.
				case eexem.ovuwp:
					if (m_strFilename == null)
					{
						throw new Exception(eexkz.snhnm(21844));
					}
					m_bitmap = new Bitmap(m_target.fvyjz.dsuza, m_target.fvyjz.dsuyz);
					if (m_gReference != null)
					{
						m_gReference.ReleaseHdc();
						m_gReference.Dispose();
					}
					m_gReference = Graphics.FromImage(m_bitmap);
					if (m_metafile != null)
					{
						m_metafile.Dispose();
					}
					m_strTempFilename = Path.GetTempFileName();
					m_metafile = new Metafile(m_strTempFilename, m_gReference.GetHdc(), EmfType.EmfOnly);
					m_g = Graphics.FromImage(m_metafile);
					return;
				// Writer export: no Graphics is made, and the writer is sized from the chart's
				// dsuza and dsuyz instead of the target's.
				case eexem.ovuwo:
					if (m_strFilename == null)
					{
						throw new Exception(eexkz.snhnm(21830));
					}
					m_exportWriter = new eexie(m_chart.dsuza, m_chart.dsuyz);
					return;
				// On-screen drawing into the view's cached bitmap; the bitmap is only reallocated
				// when its size differs from the target, so frames of the same size reuse it.
				case eexem.ovuwj:
					{
						Views.View2D view = m_target.fvyjz.dsuxw as Views.View2D;
						if (view != null)
						{
							// m_bResizing is read before the bitmap swap and written back
							// afterwards with that same value.
							bool resizing = view.m_bResizing;
							if (view.m_bitmapForm == null || view.m_bitmapForm.Width != m_target.fvyjz.dsuza || view.m_bitmapForm.Height != m_target.fvyjz.dsuyz)
							{
								if (view.m_bitmapForm != null)
								{
									view.m_bitmapForm.Dispose();
									view.m_bitmapForm = null;
								}
								view.m_bitmapForm = new Bitmap(m_target.fvyjz.dsuza, m_target.fvyjz.dsuyz);
							}
							m_g = Graphics.FromImage(view.m_bitmapForm);
							view.m_bResizing = resizing;
							return;
						}
						// When dsuxw is not a View2D, no new Graphics is created and m_g keeps
						// whatever the disposal step above left in it.
						break;
					}
				// Borrows the Graphics held by the target; ownership is set false so
				// PrepareTarget, FinishRendering and Dispose never dispose it.
				case eexem.ovuwk:
					m_g = m_target.fvyjz.dsuyo;
					m_bOwnsGraphics = false;
					return;
				default:
					m_bOwnsGraphics = ownsGraphics;
					break;
			}
		}

		/// <summary>
		/// Finishes the frame for the current target. The owned Graphics is disposed first, which
		/// ends a metafile recording and leaves the bitmap complete before it is saved or copied.
		/// </summary>
		public void FinishRendering()
		{
			// Neither the borrowed ovuwk Graphics nor the default target type disposes the
			// Graphics here.
			if (m_g != null && m_targetType != eexem.ovuwk && m_targetType != default(eexem) && m_bOwnsGraphics)
			{
				m_g.Dispose();
				m_g = null;
			}
			switch (m_targetType)
			{
				case eexem.ovuwl:
					throw new NotImplementedException(eexkz.snhnm(21864));
				case eexem.ovuwo:
					{
						// The writer's qhhwq output is written to the file as text, and the writer
						// is dropped so the next PrepareTarget creates a new one.
						string script = m_exportWriter.qhhwq();
						using (StreamWriter writer = File.CreateText(m_strFilename))
						{
							writer.Write(script);
						}
						m_exportWriter = null;
						return;
					}
				case eexem.ovuwn:
					// Disposing the metafile closes its file; the reference context's HDC is
					// released afterwards.
					if (m_metafile != null)
					{
						m_metafile.Dispose();
						m_metafile = null;
					}
					if (m_gReference != null)
					{
						m_gReference.ReleaseHdc();
						m_gReference.Dispose();
						m_gReference = null;
					}
					return;
				case eexem.ovuwp:
					if (m_gReference != null)
					{
						m_gReference.ReleaseHdc();
						m_gReference.Dispose();
						m_gReference = null;
					}
					if (m_metafile != null)
					{
						m_metafile.Dispose();
						m_metafile = null;
					}
					// Conversion needs the target's window handle, the recorded temporary file and
					// the final name; the temporary file is deleted once it has been converted.
					eexkr.olaot(m_target.fvyjz.Handle, m_strTempFilename, m_strFilename);
					File.Delete(m_strTempFilename);
					return;
				case eexem.ovuwm:
					// The image format is chosen by substring checks on the file name: the first
					// two lookups select JPEG, the next GIF, the next BMP, and any other name is
					// saved as PNG. Contains matches anywhere in the path, not only at its end.
					if (m_strFilename.Contains(eexkz.snhnm(21698)) || m_strFilename.Contains(eexkz.snhnm(21703)))
					{
						m_bitmap.Save(m_strFilename, ImageFormat.Jpeg);
					}
					else if (m_strFilename.Contains(eexkz.snhnm(21757)))
					{
						m_bitmap.Save(m_strFilename, ImageFormat.Gif);
					}
					else if (m_strFilename.Contains(eexkz.snhnm(21746)))
					{
						m_bitmap.Save(m_strFilename, ImageFormat.Bmp);
					}
					else
					{
						m_bitmap.Save(m_strFilename, ImageFormat.Png);
					}
					m_bitmap.Dispose();
					m_bitmap = null;
					return;
				case eexem.ovuwj:
					{
						// Copies the finished view bitmap onto the control at (0,0), but only when
						// ExtensionsClass.xcxeb accepts the control; the screen Graphics is
						// disposed in either case.
						Graphics screen = m_target.fvyjz.CreateGraphics();
						if (screen != null && m_target != null && ExtensionsClass.xcxeb(m_target.fvyjz, false))
						{
							Views.View2D view = m_target.fvyjz.dsuxw as Views.View2D;
							Bitmap bitmap = null;
							if (view != null)
							{
								bitmap = view.m_bitmapForm;
							}
							if (bitmap != null)
							{
								screen.DrawImage(bitmap, new Point(0, 0));
							}
						}
						if (screen != null)
						{
							screen.Dispose();
						}
						return;
					}
				default:
					return;
			}
		}

		#endregion

		#region Clipping

		/// <summary>
		/// Every item is drawn with disposeItem true, so the pens and brushes of the listed items
		/// are released after this call.
		/// </summary>
		internal void DrawItems(List<eexkt> items)
		{
			foreach (eexkt item in items)
			{
				Draw(item, true);
			}
		}

		/// <summary>
		/// Clip shapes accumulate in the intersect path until ResetClipPaths; nothing changes on
		/// the surface until ApplyClipPaths runs.
		/// </summary>
		internal void AddClipRectangle(RD.RectangleRD rect)
		{
			AddRectangleToPath(m_gdiPathClip, rect);
		}

		internal void AddClipItems(List<eexkt> items)
		{
			foreach (eexkt item in items)
			{
				AddItemToPath(m_gdiPathClip, item);
			}
		}

		/// <summary>
		/// Kept as a separate entry point with the same effect as AddClipItem.
		/// </summary>
		internal void AddClipArea(eexkt item)
		{
			AddClipItem(item);
		}

		/// <summary>
		/// Same effect as AddClipRectangle.
		/// </summary>
		internal void AddClipAreaRectangle(RD.RectangleRD rect)
		{
			AddClipRectangle(rect);
		}

		internal void AddClipItem(eexkt item)
		{
			if (item == null)
			{
				return;
			}
			AddItemToPath(m_gdiPathClip, item);
		}

		/// <summary>
		/// Replaces both paths with new empty winding paths; the clip already set on the Graphics
		/// or writer is left as it is.
		/// </summary>
		internal void ResetClipPaths()
		{
			if (m_gdiPathClip != null)
			{
				m_gdiPathClip.Dispose();
			}
			if (m_gdiPathClipOut != null)
			{
				m_gdiPathClipOut.Dispose();
			}
			m_gdiPathClip = new GraphicsPath(FillMode.Winding);
			m_gdiPathClipOut = new GraphicsPath(FillMode.Winding);
		}

		/// <summary>
		/// The intersect path narrows the current clip first and the exclude path is then cut out
		/// of the result. An empty path is skipped, so calling this with nothing added leaves the
		/// clip unchanged. A Graphics takes precedence over the writer.
		/// </summary>
		internal void ApplyClipPaths()
		{
			if (m_g != null)
			{
				if (m_gdiPathClip != null && 0 < m_gdiPathClip.PointCount)
				{
					m_g.SetClip(m_gdiPathClip, CombineMode.Intersect);
				}
				if (m_gdiPathClipOut != null && 0 < m_gdiPathClipOut.PointCount)
				{
					m_g.SetClip(m_gdiPathClipOut, CombineMode.Exclude);
				}
			}
			else if (m_exportWriter != null)
			{
				if (m_gdiPathClip != null && 0 < m_gdiPathClip.PointCount)
				{
					m_exportWriter.upjmt(m_gdiPathClip, CombineMode.Intersect);
				}
				if (m_gdiPathClipOut != null && 0 < m_gdiPathClipOut.PointCount)
				{
					m_exportWriter.upjmt(m_gdiPathClipOut, CombineMode.Exclude);
				}
			}
		}

		/// <summary>
		/// Adds shapes to the exclude path; a null item is ignored.
		/// </summary>
		internal void AddClipOutItem(eexkt item)
		{
			if (item == null)
			{
				return;
			}
			AddItemToPath(m_gdiPathClipOut, item);
		}

		/// <summary>
		/// Applies the stored rectangle again, which also drops any path clipping, and then calls
		/// qhhwp on the writer when one exists.
		/// </summary>
		internal void RestoreClip()
		{
			SetClipRectangle(m_clipRect);
			if (m_exportWriter != null)
			{
				m_exportWriter.qhhwp();
			}
		}

		/// <summary>
		/// Coordinates are truncated to integers, so X 10.7 and width 5.9 become 10 and 5. An empty
		/// rectangle adds nothing.
		/// </summary>
		private static void AddRectangleToPath(GraphicsPath path, RD.RectangleRD rect)
		{
			if (rect.IsEmpty)
			{
				return;
			}
			Rectangle rectangle = new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
			path.AddRectangle(rectangle);
		}

		/// <summary>
		/// Only polygon (ywqyk), rectangle-pair (ywqyj) and triangle-list (ywqyi) items add
		/// geometry; items of any other kind leave the path unchanged.
		/// </summary>
		private static void AddItemToPath(GraphicsPath path, eexkt item)
		{
			if (item == null)
			{
				return;
			}
			int count = item.bywag.Count;
			switch (item.bywaj)
			{
				case eexkt.gquub.ywqyk:
					// A polygon needs at least three points; shorter lists are skipped.
					if (3 <= count)
					{
						PointF[] polygon = new PointF[item.bywag.Count];
						for (int index = 0; index < polygon.Length; index++)
						{
							polygon[index] = new PointF(item.bywag[index].X, item.bywag[index].Y);
						}
						path.AddPolygon(polygon);
					}
					break;
				case eexkt.gquub.ywqyj:
					// Points are read in pairs as opposite corners and ordered before use: (50,20)
					// and (10,80) give a rectangle at (10,20) that is 40 wide and 60 high.
					for (int index = 0; index < count; index += 2)
					{
						float left, right, top, bottom;
						if (item.bywag[index + 1].X < item.bywag[index].X)
						{
							left = item.bywag[index + 1].X;
							right = item.bywag[index].X;
						}
						else
						{
							left = item.bywag[index].X;
							right = item.bywag[index + 1].X;
						}
						// Each edge is clamped to the ±1e6 range before the rectangle is built.
						if (left < MinCoordinate)
						{
							left = MinCoordinate;
						}
						if (MaxCoordinate < right)
						{
							right = MaxCoordinate;
						}
						if (item.bywag[index + 1].Y < item.bywag[index].Y)
						{
							top = item.bywag[index + 1].Y;
							bottom = item.bywag[index].Y;
						}
						else
						{
							top = item.bywag[index].Y;
							bottom = item.bywag[index + 1].Y;
						}
						if (top < MinCoordinate)
						{
							top = MinCoordinate;
						}
						if (MaxCoordinate < bottom)
						{
							bottom = MaxCoordinate;
						}
						path.AddRectangle(new RectangleF(left, top, right - left, bottom - top));
					}
					break;
				case eexkt.gquub.ywqyi:
					{
						PointF[] triangle = new PointF[3];
						// Vertices are read three at a time, and each triangle becomes its own
						// polygon in the path.
						for (int index = 0; index < count; index += 3)
						{
							triangle[0] = new PointF(item.bywag[index].X, item.bywag[index].Y);
							triangle[1] = new PointF(item.bywag[index + 1].X, item.bywag[index + 1].Y);
							triangle[2] = new PointF(item.bywag[index + 2].X, item.bywag[index + 2].Y);
							path.AddPolygon(triangle);
						}
						break;
					}
			}
		}

		#endregion

		#region Drawing

		/// <summary>
		/// Sends one draw item to the Graphics or, for the ovuwo target, to the writer, choosing
		/// the GDI+ call by the item kind bywaj. Null or empty items draw nothing but are still
		/// disposed when disposeItem is true. Exceptions are caught here and are not rethrown.
		/// </summary>
		internal void Draw(eexkt item, bool disposeItem = true)
		{
			try
			{
				if (item != null && 0 < item.bywag.Count)
				{
					// The two flags never hold together: the writer is used only for the ovuwo
					// type, and the Graphics only for the others.
					bool toGraphics = m_g != null && m_targetType != eexem.ovuwo;
					bool toWriter = m_exportWriter != null && m_targetType == eexem.ovuwo;
					int count = item.bywag.Count;
					switch (item.bywaj)
					{
						// Bitmap points: for each point the transform is reset to a rotation by
						// -bywan and then moved to the point plus the old transform's offset. Any
						// scale or rotation of the old transform is dropped, and the old transform
						// is restored after each image.
						case eexkt.gquub.ywqym:
							{
								for (int index = 0; index < count; index++)
								{
									if (toGraphics)
									{
										Matrix oldTransform = m_g.Transform;
										float offsetX = oldTransform.OffsetX;
										float offsetY = oldTransform.OffsetY;
										m_g.Transform = new Matrix();
										m_g.RotateTransform(-item.bywan);
										m_g.TranslateTransform(item.bywag[index].X + offsetX, item.bywag[index].Y + offsetY, MatrixOrder.Append);
										// The image is centred on the point and scaled to bywao by
										// bywap.
										m_g.DrawImage(item.bywam, -item.bywao / 2f, -item.bywap / 2f, item.bywao, item.bywap);
										m_g.Transform = oldTransform;
									}
									else if (toWriter)
									{
										Matrix oldTransform = m_exportWriter.ogjpa;
										float offsetX = oldTransform.OffsetX;
										float offsetY = oldTransform.OffsetY;
										Bitmap bitmap = (Bitmap)item.bywam;
										m_exportWriter.ogjpa = new Matrix();
										m_exportWriter.upjhz(-item.bywan);
										// The writer path centres the image by its own pixel size
										// rather than by bywao and bywap, and draws it without
										// scaling.
										m_exportWriter.upjhv(item.bywag[index].X + offsetX - bitmap.Width / 2, item.bywag[index].Y + offsetY - bitmap.Height / 2, MatrixOrder.Append);
										m_exportWriter.qhhxb(bitmap);
										m_exportWriter.ogjpa = oldTransform;
									}
								}
								break;
							}
						case eexkt.gquub.ywqyd:
							{
								// When there is one colour per point, a single reusable brush has
								// its colour set before each ellipse, so its initial red is never
								// drawn; otherwise the item's own brush fills every ellipse.
								bool perPointColors = item.bywah.Count == item.bywag.Count;
								Brush brush = item.bywal;
								SolidBrush pointBrush = new SolidBrush(Color.Red);
								if (perPointColors)
								{
									brush = pointBrush;
								}
								for (int index = 0; index < count; index++)
								{
									if (perPointColors)
									{
										pointBrush.Color = ExtensionsClass.ToWinFormsColor(item.bywah[index]);
									}
									// The ellipse box is centred on the point: point (100,50) with
									// bywao 8 and bywap 6 gives a box at (96,47) that is 8 by 6.
									float x = item.bywag[index].X - item.bywao / 2f;
									float y = item.bywag[index].Y - item.bywap / 2f;
									if (toGraphics)
									{
										m_g.FillEllipse(brush, x, y, item.bywao, item.bywap);
									}
									else if (toWriter)
									{
										m_exportWriter.upjkh(brush, x, y, item.bywao, item.bywap);
									}
								}
								break;
							}
						// Every point uses its own colour from bywah; the brush is created once
						// and only its colour changes between points.
						case eexkt.gquub.ywqyf:
							{
								SolidBrush brush = new SolidBrush(ExtensionsClass.ToWinFormsColor(item.bywah[0]));
								for (int index = 0; index < count; index++)
								{
									brush.Color = ExtensionsClass.ToWinFormsColor(item.bywah[index]);
									float x = item.bywag[index].X - item.bywao / 2f;
									float y = item.bywag[index].Y - item.bywap / 2f;
									if (toGraphics)
									{
										m_g.FillEllipse(brush, x, y, item.bywao, item.bywap);
									}
									else if (toWriter)
									{
										m_exportWriter.upjkh(brush, x, y, item.bywao, item.bywap);
									}
								}
								break;
							}
						case eexkt.gquub.ywqye:
							{
								// Points form segment pairs and bywai may hold several colours per
								// point; each segment uses the first colour of its start point.
								// With 4 points and 8 colours there are 2 per point, so the
								// segment starting at point 2 uses colour 4. The item's pen colour
								// is changed in place.
								int colorsPerPoint = item.bywai.Count / count;
								RD.PointFloat[] linePoints = item.bywag.ToArray();
								count = linePoints.Length;
								for (int index = 0; index < count; index += 2)
								{
									item.bywak.Color = ExtensionsClass.ToWinFormsColor(item.bywai[index * colorsPerPoint]);
									PointF start = new PointF(linePoints[index].X, linePoints[index].Y);
									PointF end = new PointF(linePoints[index + 1].X, linePoints[index + 1].Y);
									if (toGraphics)
									{
										m_g.DrawLine(item.bywak, start, end);
									}
									else if (toWriter)
									{
										m_exportWriter.upjig(item.bywak, start, end);
									}
								}
								break;
							}
						case eexkt.gquub.ywqyg:
							{
								count = item.bywag.Count;
								// Independent segments from point pairs; when bywah has colours,
								// each segment takes the colour of its start point, otherwise the
								// pen keeps its own colour.
								bool hasColors = item.bywah.Count > 0;
								for (int index = 0; index < count; index += 2)
								{
									if (hasColors)
									{
										item.bywak.Color = ExtensionsClass.ToWinFormsColor(item.bywah[index]);
									}
									PointF start = new PointF(item.bywag[index].X, item.bywag[index].Y);
									PointF end = new PointF(item.bywag[index + 1].X, item.bywag[index + 1].Y);
									if (toGraphics)
									{
										m_g.DrawLine(item.bywak, start, end);
									}
									else if (toWriter)
									{
										m_exportWriter.upjig(item.bywak, start, end);
									}
								}
								break;
							}
						case eexkt.gquub.ywqyh:
							{
								// Polylines longer than 8000 points are drawn in chunks of up to
								// 8000 that start every 7999 points, so each chunk shares its
								// first point with the end of the previous one. For 10000 points
								// the chunks cover points 0 to 7999 and 7999 to 9999.
								if (8000 < count)
								{
									RD.PointFloat[] allPoints = item.bywag.ToArray();
									count = allPoints.Length;
									for (int start = 0; start < count; start += 7999)
									{
										int chunkLength = 8000;
										if (item.bywag.Count - start < 8000)
										{
											chunkLength = item.bywag.Count - start;
										}
										PointF[] chunk = new PointF[chunkLength];
										for (int index = 0; index < chunkLength; index++)
										{
											chunk[index].X = allPoints[index + start].X;
											chunk[index].Y = allPoints[index + start].Y;
										}
										if (toGraphics)
										{
											m_g.DrawLines(item.bywak, chunk);
										}
										else if (toWriter)
										{
											m_exportWriter.upjii(item.bywak, chunk);
										}
									}
								}
								else if (2 <= count)
								{
									PointF[] linePoints = new PointF[count];
									for (int index = 0; index < linePoints.Length; index++)
									{
										linePoints[index].X = item.bywag[index].X;
										linePoints[index].Y = item.bywag[index].Y;
									}
									if (toGraphics)
									{
										m_g.DrawLines(item.bywak, linePoints);
									}
									else if (toWriter)
									{
										m_exportWriter.upjii(item.bywak, linePoints);
									}
								}
								break;
							}
						case eexkt.gquub.ywqyj:
							{
								// Rectangles come from corner pairs. Width and height are absolute
								// differences but the position is the first corner, so the first
								// corner must be the top-left one.
								for (int index = 0; index < count; index += 2)
								{
									float width = Math.Abs(item.bywag[index + 1].X - item.bywag[index].X);
									float height = Math.Abs(item.bywag[index + 1].Y - item.bywag[index].Y);
									// NaN and infinite sizes fail this test, so those rectangles
									// are skipped.
									if (width <= float.MaxValue && height <= float.MaxValue)
									{
										RectangleF rect = new RectangleF(item.bywag[index].X, item.bywag[index].Y, width, height);
										// With per-vertex colours each rectangle takes the colour
										// of its first corner and gets a new brush; otherwise the
										// item's brush is shared.
										if (0 < item.bywah.Count)
										{
											Brush brush = new SolidBrush(ExtensionsClass.ToWinFormsColor(item.bywah[index]));
											if (toGraphics)
											{
												m_g.FillRectangle(brush, rect);
											}
											else if (toWriter)
											{
												m_exportWriter.upjjx(brush, rect);
											}
										}
										else if (toGraphics)
										{
											m_g.FillRectangle(item.bywal, rect);
										}
										else if (toWriter)
										{
											m_exportWriter.upjjx(item.bywal, rect);
										}
									}
								}
								break;
							}
						case eexkt.gquub.ywqyi:
							{
								PointF[] triangle = new PointF[3];
								for (int index = 0; index < count; index += 3)
								{
									triangle[0] = new PointF(item.bywag[index].X, item.bywag[index].Y);
									triangle[1] = new PointF(item.bywag[index + 1].X, item.bywag[index + 1].Y);
									triangle[2] = new PointF(item.bywag[index + 2].X, item.bywag[index + 2].Y);
									// A coloured triangle is filled with the colour of its third
									// vertex.
									if (0 < item.bywah.Count)
									{
										SolidBrush brush = new SolidBrush(ExtensionsClass.ToWinFormsColor(item.bywah[index + 2]));
										if (toGraphics)
										{
											m_g.FillPolygon(brush, triangle);
										}
										else if (toWriter)
										{
											m_exportWriter.upjkd(brush, triangle);
										}
									}
									else if (toGraphics)
									{
										m_g.FillPolygon(item.bywal, triangle);
									}
									else if (toWriter)
									{
										m_exportWriter.upjkd(item.bywal, triangle);
									}
								}
								break;
							}
						// The whole point list forms one polygon filled with the item brush.
						case eexkt.gquub.ywqyk:
							if (toGraphics)
							{
								m_g.FillPolygon(item.bywal, ExtensionsClass.xcxfe<PointF>(item.bywag));
							}
							else if (toWriter)
							{
								m_exportWriter.upjkd(item.bywal, ExtensionsClass.xcxfe<PointF>(item.bywag));
							}
							break;
						case eexkt.gquub.ywqyl:
							{
								// Points are split into polygons of bywaq vertices each; integer
								// division drops any leftover points. With 12 points and bywaq 4
								// there are three polygons at offsets 0, 4 and 8.
								int polygonCount = item.bywag.Count / item.bywaq;
								int offset = 0;
								PointF[] polygon = new PointF[item.bywaq];
								PointF[] allPoints = ExtensionsClass.xcxfe<PointF>(item.bywag);
								SolidBrush brush = null;
								Color brushColor = Color.Black;
								for (int polygonIndex = 0; polygonIndex < polygonCount; polygonIndex++)
								{
									Array.Copy(allPoints, offset, polygon, 0, item.bywaq);
									if (0 < item.bywah.Count)
									{
										// Each polygon takes the colour of its first vertex, and a
										// new brush is created only when that colour differs from
										// the previous polygon's.
										Color color = ExtensionsClass.ToWinFormsColor(item.bywah[offset]);
										if (brush == null || brushColor != color)
										{
											brushColor = color;
											brush = new SolidBrush(brushColor);
										}
										if (toGraphics)
										{
											m_g.FillPolygon(brush, polygon);
										}
										else if (toWriter)
										{
											m_exportWriter.upjkd(brush, polygon);
										}
									}
									else if (toGraphics)
									{
										m_g.FillPolygon(item.bywal, polygon);
									}
									else if (toWriter)
									{
										m_exportWriter.upjkd(item.bywal, polygon);
									}
									offset += item.bywaq;
								}
								break;
							}
					}
				}
			}
			catch (Exception exception)
			{
				// Only exceptions whose HRESULT equals one of these two constants are reported to
				// the chart, at information level with the stack trace; any other exception ends
				// the drawing of this item without a report.
				const int overflowHResult = -2146233066;
				const int failHResult = -2147467259;
				int hResult = Marshal.GetHRForException(exception);
				if (hResult == overflowHResult || hResult == failHResult)
				{
					m_chart.khrnr(MessageSeverity.Information, MessageType.DrawingOfImageFailed, this, eexkz.snhnm(21751), exception.StackTrace, false, exception);
				}
			}
			// Runs after the try block, so the pen and brush are released even when drawing threw.
			if (disposeItem)
			{
				DisposeItem(item);
			}
		}

		/// <summary>
		/// Releases and clears only the brush and the pen, so a second call does nothing more; the
		/// points and the image in bywam are kept.
		/// </summary>
		public static void DisposeItem(eexkt item)
		{
			if (item != null)
			{
				if (item.bywal != null)
				{
					item.bywal.Dispose();
					item.bywal = null;
				}
				if (item.bywak != null)
				{
					item.bywak.Dispose();
					item.bywak = null;
				}
			}
		}

		public void ReleaseItem(eexkt item)
		{
			DisposeItem(item);
		}

		#endregion

		#region Lines

		/// <summary>
		/// Round caps and joins, or flat caps with clipped miter joins.
		/// </summary>
		private static void ApplyLineCaps(Pen pen, bool round)
		{
			if (round)
			{
				pen.EndCap = LineCap.Round;
				pen.StartCap = LineCap.Round;
				pen.LineJoin = LineJoin.Round;
			}
			else
			{
				pen.EndCap = LineCap.Flat;
				pen.StartCap = LineCap.Flat;
				pen.LineJoin = LineJoin.MiterClipped;
			}
		}

		/// <summary>
		/// GDI+ measures dash lengths in pen widths. Dash with scale 3 gives dashes and gaps of 6
		/// widths; Dot uses the width as the dash and width times scale as the gap. Setting
		/// DashPattern also makes the dash style Custom, and any pattern not listed leaves the pen
		/// unchanged.
		/// </summary>
		private static void ApplyLinePattern(Pen pen, LinePattern pattern, float width, float scale)
		{
			switch (pattern)
			{
				case LinePattern.Solid:
					pen.DashStyle = DashStyle.Solid;
					break;
				case LinePattern.Dash:
					pen.DashPattern = new float[] { scale * 2, scale * 2 };
					break;
				case LinePattern.DashDot:
					pen.DashPattern = new float[] { scale * 2, scale, scale, scale };
					break;
				case LinePattern.Dot:
					pen.DashPattern = new float[] { width, width * scale };
					break;
				case LinePattern.SmallDot:
					pen.DashPattern = new float[] { scale, scale };
					break;
			}
		}

		/// <summary>
		/// Same dash arithmetic as the overload above, for RD.LinePattern values.
		/// </summary>
		private static void ApplyLinePattern(Pen pen, RD.LinePattern pattern, float width, float scale)
		{
			switch (pattern)
			{
				case RD.LinePattern.Solid:
					pen.DashStyle = DashStyle.Solid;
					break;
				case RD.LinePattern.Dash:
					pen.DashPattern = new float[] { scale * 2, scale * 2 };
					break;
				case RD.LinePattern.DashDot:
					pen.DashPattern = new float[] { scale * 2, scale, scale, scale };
					break;
				case RD.LinePattern.Dot:
					pen.DashPattern = new float[] { width, width * scale };
					break;
				case RD.LinePattern.SmallDot:
					pen.DashPattern = new float[] { scale, scale };
					break;
			}
		}

		/// <summary>
		/// lineList selects separate segments from point pairs (ywqyg) or one connected polyline
		/// (ywqyh). Fewer than two points return null, which Draw accepts without drawing anything.
		/// </summary>
		public eexkt CreateLine(RD.PointFloat[] points, bool lineList, LineStyle lineStyle, bool roundCaps)
		{
			if (points == null || points.Length < 2)
			{
				return null;
			}
			eexkt item = new eexkt(lineList ? eexkt.gquub.ywqyg : eexkt.gquub.ywqyh);
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(lineStyle.qqfef));
			item.bywak.Width = (float)lineStyle.m_dWidth;
			// The dash style is set to Custom before the pattern helper runs; the Solid case sets
			// it back to Solid.
			item.bywak.DashStyle = DashStyle.Custom;
			ApplyLineCaps(item.bywak, roundCaps);
			ApplyLinePattern(item.bywak, lineStyle.m_enumPattern, (float)lineStyle.m_dWidth, lineStyle.m_iPatternScale);
			item.ihopb(points);
			return item;
		}

		/// <summary>
		/// Same as the LineStyle overload, but the colour comes as a packed ARGB int and the width
		/// and pattern are given directly.
		/// </summary>
		public eexkt CreateLine(RD.PointFloat[] points, bool lineList, float width, RD.LinePattern pattern, int patternScale, RD.LineAntialias antialias, int color, RD.LineJointMitering mitering, bool roundJoints, bool roundCaps)
		{
			if (points == null || points.Length < 2)
			{
				return null;
			}
			eexkt item = new eexkt(lineList ? eexkt.gquub.ywqyg : eexkt.gquub.ywqyh);
			item.bywak = new Pen(Color.FromArgb(color));
			item.bywak.Width = width;
			item.bywak.DashStyle = DashStyle.Custom;
			ApplyLineCaps(item.bywak, roundCaps);
			ApplyLinePattern(item.bywak, pattern, width, patternScale);
			item.ihopb(points);
			return item;
		}

		/// <summary>
		/// Replaces the caller's item with a multicoloured segment item; whatever lineList selected
		/// first, the kind ends up as ywqye. Each int in colors becomes one ColorRD, and the points
		/// and colours are then passed to ihooz.
		/// </summary>
		internal void CreateColoredLine(RD.PointFloat[] points, bool lineList, float width, RD.LinePattern pattern, int patternScale, RD.LineAntialias antialias, int color, RD.LineJointMitering mitering, bool roundCaps, bool roundJoints, int[] colors, ref eexkt item)
		{
			if (points == null || points.Length < 2)
			{
				return;
			}
			item = new eexkt(lineList ? eexkt.gquub.ywqyg : eexkt.gquub.ywqyh);
			item.bywak.Width = width;
			item.bywak.DashStyle = DashStyle.Custom;
			ApplyLineCaps(item.bywak, roundCaps);
			ApplyLinePattern(item.bywak, pattern, width, patternScale);
			int colorCount = colors.Length;
			item.bywaj = eexkt.gquub.ywqye;
			item.bywai = new List<RD.ColorRD>(colorCount);
			for (int index = 0; index < colorCount; index++)
			{
				item.bywai.Add(RD.ColorRD.FromArgb(colors[index]));
			}
			if (points != null)
			{
				item.ihooz(points, item.bywai);
			}
		}

		/// <summary>
		/// With a non-empty colors array the item becomes kind ywqye with one ColorRD per entry;
		/// otherwise it gets a plain pen in the style colour. It is returned only when bywai is set
		/// afterwards.
		/// </summary>
		internal eexkt CreateColoredLine(RD.PointFloat[] points, bool lineList, LineStyle lineStyle, bool roundCaps, int[] colors)
		{
			if (points == null || points.Length < 2)
			{
				return null;
			}
			eexkt item = new eexkt(lineList ? eexkt.gquub.ywqyg : eexkt.gquub.ywqyh);
			item.bywak.Width = (float)lineStyle.m_dWidth;
			item.bywak.DashStyle = DashStyle.Custom;
			ApplyLineCaps(item.bywak, roundCaps);
			ApplyLinePattern(item.bywak, lineStyle.m_enumPattern, (float)lineStyle.m_dWidth, lineStyle.m_iPatternScale);
			if (colors != null && colors.Length != 0)
			{
				int colorCount = colors.Length;
				item.bywaj = eexkt.gquub.ywqye;
				item.bywai = new List<RD.ColorRD>(colorCount);
				for (int index = 0; index < colorCount; index++)
				{
					item.bywai.Add(RD.ColorRD.FromArgb(colors[index]));
				}
			}
			else
			{
				item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(lineStyle.qqfef));
			}
			if (item.bywai != null)
			{
				item.ihooz(points, item.bywai);
				return item;
			}
			return null;
		}

		#endregion

		#region Rectangles and text

		/// <summary>
		/// Clears the Graphics and the writer alike when both exist.
		/// </summary>
		internal void Clear(int argb)
		{
			if (m_g != null)
			{
				m_g.Clear(Color.FromArgb(argb));
			}
			if (m_exportWriter != null)
			{
				m_exportWriter.upjjt(Color.FromArgb(argb));
			}
		}

		/// <summary>
		/// Returns its result through the ref argument and always uses a gradient angle of zero.
		/// </summary>
		internal void CreateRectangleFill(RD.RectangleRD rect, double angle, RD.ColorRD color, RD.ColorRD gradientColor, ref RE.DrawData data)
		{
			data = CreateRectangle(rect, angle, color, gradientColor, 0d);
		}

		/// <summary>
		/// Returns null for non-positive sizes. An angle that is a multiple of 360 yields a
		/// two-corner axis-aligned item (ywqyj); any other angle yields a four-corner rotated
		/// polygon (ywqyk). Distinct colours produce a linear gradient brush, equal colours a solid
		/// one.
		/// </summary>
		internal eexkt CreateRectangle(RD.RectangleRD rect, double angle, RD.ColorRD color, RD.ColorRD gradientColor, double gradientAngle)
		{
			if (rect.Width <= 0f || rect.Height <= 0f)
			{
				return null;
			}
			eexkt item = new eexkt(eexkt.gquub.ywqyk);
			item.bywak = null;
			// The remainder keeps the sign, so -90 stays -90 and 450 becomes 90.
			angle %= 360d;
			PointFloat[] corners;
			if (angle % 360d == 0d)
			{
				corners = new PointFloat[2];
				item.bywaj = eexkt.gquub.ywqyj;
				corners[0] = new PointFloat(rect.X, rect.Y);
				corners[1] = new PointFloat(rect.Right, rect.Bottom);
				if (color != gradientColor)
				{
					// The gradient runs across the rectangle at the negated gradientAngle; the
					// blend keeps just the two colours at positions 0 and 1.
					LinearGradientBrush gradient = new LinearGradientBrush(ExtensionsClass.xcxbg(new RD.RectangleRD(rect.X, rect.Y, rect.Width, rect.Height)), ExtensionsClass.ToWinFormsColor(color), ExtensionsClass.ToWinFormsColor(gradientColor), -(float)gradientAngle);
					ColorBlend blend = new ColorBlend(2);
					blend.Colors = new Color[] { ExtensionsClass.ToWinFormsColor(color), ExtensionsClass.ToWinFormsColor(gradientColor) };
					blend.Positions = new float[] { 0f, 1f };
					gradient.InterpolationColors = blend;
					item.bywal = gradient;
				}
				else
				{
					item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(color));
				}
			}
			else
			{
				corners = new PointFloat[4];
				// Corners are built around the origin, rotated and then moved to the rectangle's
				// centre; a rectangle at (10,20) sized 40 by 20 has its centre at (30,30).
				float left = -rect.Width / 2f;
				float top = -rect.Height / 2f;
				float right = rect.Width / 2f;
				float bottom = rect.Height / 2f;
				angle = -MathRoutines.DegreesAsRadians(angle);
				corners[0] = MathRoutines.Rotate(new PointFloat(left, top), angle);
				corners[1] = MathRoutines.Rotate(new PointFloat(right, top), angle);
				corners[2] = MathRoutines.Rotate(new PointFloat(right, bottom), angle);
				corners[3] = MathRoutines.Rotate(new PointFloat(left, bottom), angle);
				float centerX = rect.Left + rect.Width / 2f;
				float centerY = rect.Top + rect.Height / 2f;
				for (int index = 0; index < 4; index++)
				{
					corners[index].X += centerX;
					corners[index].Y += centerY;
				}
				if (color != gradientColor)
				{
					// The gradient fills the axis-aligned box around the rotated corners, and its
					// angle is the rectangle's own rotation converted back to degrees, not
					// gradientAngle.
					float minX = Math.Min(corners[0].X, corners[1].X);
					minX = Math.Min(minX, corners[2].X);
					minX = Math.Min(minX, corners[3].X);
					float boundsWidth = Math.Max(Math.Max(Math.Max(corners[0].X, corners[1].X), corners[2].X), corners[3].X) - minX;
					float minY = Math.Min(corners[0].Y, corners[1].Y);
					minY = Math.Min(minY, corners[2].Y);
					minY = Math.Min(minY, corners[3].Y);
					float boundsHeight = Math.Max(Math.Max(Math.Max(corners[0].Y, corners[1].Y), corners[2].Y), corners[3].Y) - minY;
					RectangleF bounds = new RectangleF(minX, minY, boundsWidth, boundsHeight);
					float brushAngle = (float)MathRoutines.RadiansAsDegrees(angle);
					LinearGradientBrush gradient = new LinearGradientBrush(bounds, ExtensionsClass.ToWinFormsColor(color), ExtensionsClass.ToWinFormsColor(gradientColor), brushAngle);
					ColorBlend blend = new ColorBlend(2);
					blend.Colors = new Color[] { ExtensionsClass.ToWinFormsColor(color), ExtensionsClass.ToWinFormsColor(gradientColor) };
					blend.Positions = new float[] { 0f, 1f };
					gradient.InterpolationColors = blend;
					item.bywal = gradient;
				}
				else
				{
					item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(color));
				}
			}
			item.ihopa(corners);
			return item;
		}

		/// <summary>
		/// Places a rectangle relative to location using anchor fractions: X 0 puts the left edge
		/// on location and X 1 the right edge, while Y 0 puts the bottom edge on location and Y 1
		/// the top edge; 0.5 centres it on both axes. The angle is also used as the gradient angle.
		/// </summary>
		internal eexkt CreateRectangleAtAnchor(RD.PointFloat anchor, RD.PointFloat location, float width, float height, float angle, RD.ColorRD color, RD.ColorRD gradientColor)
		{
			float anchorOffsetX = (0.5f - anchor.X) * width;
			float anchorOffsetY = (anchor.Y - 0.5f) * height;
			float left = -width / 2f + anchorOffsetX;
			float top = -height / 2f + anchorOffsetY;
			return CreateRectangle(new RD.RectangleRD(left + location.X, top + location.Y, width, height), angle, color, gradientColor, angle);
		}

		/// <summary>
		/// Draws each text at its location. The text is measured, the bounding box of the rotated
		/// text rectangle is found, and the alignment flags shift it so the chosen edge lands on
		/// the location.
		/// </summary>
		internal void DrawTexts(IEnumerable<RD.BatchTextDrawItem> items)
		{
			if (items == null)
			{
				return;
			}
			foreach (RD.BatchTextDrawItem textItem in items)
			{
				Brush brush = new SolidBrush(ExtensionsClass.ToWinFormsColor(textItem.m_color));
				RD.RectangleRD size = MeasureText(textItem.m_strText, textItem.m_font);
				float width = size.Width;
				float height = size.Height;
				double angle = MathRoutines.DegreesAsRadians(textItem.m_dAngle);
				// Corners of the text box centred on the origin and rotated by the text angle;
				// their extremes give the offsets for edge alignment.
				PointFloat[] corners = new PointFloat[]
				{
					MathRoutines.Rotate(new PointFloat(-width / 2f, -height / 2f), angle),
					MathRoutines.Rotate(new PointFloat(width / 2f, -height / 2f), angle),
					MathRoutines.Rotate(new PointFloat(width / 2f, height / 2f), angle),
					MathRoutines.Rotate(new PointFloat(-width / 2f, height / 2f), angle)
				};
				float maxX = float.MinValue;
				float minX = float.MaxValue;
				float maxY = float.MinValue;
				float minY = float.MaxValue;
				for (int index = 0; index < corners.Length; index++)
				{
					if (corners[index].X > maxX)
					{
						maxX = corners[index].X;
					}
					if (corners[index].X < minX)
					{
						minX = corners[index].X;
					}
					if (corners[index].Y > maxY)
					{
						maxY = corners[index].Y;
					}
					if (corners[index].Y < minY)
					{
						minY = corners[index].Y;
					}
				}
				float offsetX = 0f;
				float offsetY = 0f;
				// Example: text 40 wide at angle 0 has corners at x ±20; AlignmentMaxEdge gives
				// offsetX -20, so the right edge of the text ends at the location.
				if (textItem.m_enumHorizontalAlign == AlignmentMaxEdge)
				{
					offsetX = -maxX;
				}
				else if (textItem.m_enumHorizontalAlign == AlignmentMinEdge)
				{
					offsetX = -minX;
				}
				if (textItem.m_enumVerticalAlign == AlignmentMaxEdge)
				{
					offsetY = -maxY;
				}
				else if (textItem.m_enumVerticalAlign == AlignmentMinEdge)
				{
					offsetY = -minY;
				}
				RD.SharedFont sharedFont = textItem.m_font;
				// Writer path: the font is scaled by the DPI factor jxibg.Y when that factor is
				// not 1. The origin is then moved down by the font ascent, found from cell ascent
				// times font height over line spacing and divided by the same factor.
				if (m_targetType == eexem.ovuwo)
				{
					Matrix oldTransform = m_exportWriter.ogjpa;
					m_exportWriter.upjhr();
					m_exportWriter.upjhz((float)(-textItem.m_dAngle));
					m_exportWriter.upjhv(textItem.m_pnLocation.X + offsetX, textItem.m_pnLocation.Y + offsetY, MatrixOrder.Append);
					RD.SharedFont scaledFont = sharedFont;
					if (DpiHelper.jxibg.Y != 1f)
					{
						scaledFont = new RD.SharedFont(sharedFont, sharedFont.Size * DpiHelper.jxibg.Y);
					}
					Font font = ExtensionsClass.xcxge(scaledFont);
					float ascent = font.FontFamily.GetCellAscent(font.Style) * font.GetHeight(DpiHelper.jxibj.Y) / font.FontFamily.GetLineSpacing(font.Style) / DpiHelper.jxibg.Y;
					StringFormat format = StringFormat.GenericTypographic;
					// GenericTypographic is used with trailing spaces measured, matching the
					// format MeasureText uses, so drawn and measured sizes agree.
					format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
					m_exportWriter.upjky(textItem.m_strText, font, brush, new PointF(-width / 2f, -height / 2f + ascent), format);
					m_exportWriter.ogjpa = oldTransform;
					if (font != null)
					{
						font.Dispose();
					}
				}
				else
				{
					// The rotation is composed with the current transform instead of replacing it,
					// and the old transform is restored afterwards.
					Matrix oldTransform = m_g.Transform;
					m_g.RotateTransform((float)(-textItem.m_dAngle));
					m_g.TranslateTransform(textItem.m_pnLocation.X + offsetX, textItem.m_pnLocation.Y + offsetY, MatrixOrder.Append);
					StringFormat format = StringFormat.GenericTypographic;
					format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
					m_g.DrawString(textItem.m_strText, ExtensionsClass.xcxge(sharedFont), brush, new PointF(-width / 2f, -height / 2f), format);
					m_g.Transform = oldTransform;
				}
			}
		}

		internal RD.RectangleRD GetClipRectangle()
		{
			return m_clipRect;
		}

		/// <summary>
		/// A non-empty rectangle replaces the whole clip, dropping any path clipping applied
		/// before. An empty rectangle clears both clip paths and resets the clip to the full
		/// surface. A Graphics is used ahead of the writer.
		/// </summary>
		internal void SetClipRectangle(RD.RectangleRD rect)
		{
			m_clipRect = rect;
			if (m_g != null)
			{
				if (m_clipRect.IsEmpty)
				{
					ResetClipPaths();
					ApplyClipPaths();
					m_g.ResetClip();
					return;
				}
				m_g.SetClip(new RectangleF(m_clipRect.X, m_clipRect.Y, m_clipRect.Width, m_clipRect.Height));
				return;
			}
			if (m_exportWriter != null)
			{
				if (m_clipRect.IsEmpty)
				{
					ResetClipPaths();
					ApplyClipPaths();
					m_exportWriter.upjmz();
					return;
				}
				m_exportWriter.upjmt(new RectangleF(m_clipRect.X, m_clipRect.Y, m_clipRect.Width, m_clipRect.Height));
			}
		}

		/// <summary>
		/// A zero angle with equal colours makes CreateRectangle return an axis-aligned item with a
		/// solid brush, which is drawn and then disposed.
		/// </summary>
		internal void FillRectangle(RD.RectangleRD rect, RD.ColorRD color)
		{
			Draw(CreateRectangle(rect, 0d, color, color, 0d), true);
		}

		/// <summary>
		/// Fills a border ring around a rectangle that may be anchored and rotated. Corners are
		/// measured from a pivot set by the anchor fractions, and that pivot is drawn at the
		/// rectangle's centre. The returned rectangle is RectangleRD.Empty on every path.
		/// </summary>
		internal RD.RectangleRD DrawBorder(RD.RectangleRD rect, RD.PointFloat anchor, double angle, BorderType borderType, float borderWidth, RD.ColorRD color, RD.ColorRD secondColor)
		{
			RD.RectangleRD result = RD.RectangleRD.Empty;
			if (m_g == null && m_exportWriter == null)
			{
				return result;
			}
			float width = rect.Width;
			float height = rect.Height;
			PointF center = new PointF(rect.X + width / 2f, rect.Y + height / 2f);
			int cornerCount = 4;
			PointF[] corners = new PointF[cornerCount];
			// The centred corner set below is the anchor 0.5 case of the general formula; the
			// general form is used whenever the anchor is off-centre or the angle is not a
			// multiple of 90.
			if (anchor.X != 0.5f || anchor.Y != 0.5f || angle % 90d != 0d)
			{
				corners[0].X = -anchor.X * width;
				corners[0].Y = -anchor.Y * height;
				corners[1].X = (1f - anchor.X) * width;
				corners[1].Y = -anchor.Y * height;
				corners[2].X = (1f - anchor.X) * width;
				corners[2].Y = (1f - anchor.Y) * height;
				corners[3].X = -anchor.X * width;
				corners[3].Y = (1f - anchor.Y) * height;
			}
			else
			{
				corners[0].X = -width / 2f;
				corners[0].Y = -height / 2f;
				corners[1].X = width / 2f;
				corners[1].Y = -height / 2f;
				corners[2].X = width / 2f;
				corners[2].Y = height / 2f;
				corners[3].X = -width / 2f;
				corners[3].Y = height / 2f;
			}
			PointF[] outer = null;
			PointF[] inner = null;
			// Inner borders are inset by borderWidth from the corners and outer borders are pushed
			// out by it; with zero or negative width neither ring is built.
			if (borderType == BorderType.Inner && borderWidth > 0f)
			{
				inner = new PointF[cornerCount];
				inner[0].X = corners[0].X + borderWidth;
				inner[0].Y = corners[0].Y + borderWidth;
				inner[1].X = corners[1].X - borderWidth;
				inner[1].Y = corners[1].Y + borderWidth;
				inner[2].X = corners[2].X - borderWidth;
				inner[2].Y = corners[2].Y - borderWidth;
				inner[3].X = corners[3].X + borderWidth;
				inner[3].Y = corners[3].Y - borderWidth;
			}
			else if (borderType == BorderType.Outer && borderWidth > 0f)
			{
				outer = new PointF[cornerCount];
				outer[0].X = corners[0].X - borderWidth;
				outer[0].Y = corners[0].Y - borderWidth;
				outer[1].X = corners[1].X + borderWidth;
				outer[1].Y = corners[1].Y - borderWidth;
				outer[2].X = corners[2].X + borderWidth;
				outer[2].Y = corners[2].Y + borderWidth;
				outer[3].X = corners[3].X - borderWidth;
				outer[3].Y = corners[3].Y + borderWidth;
			}
			// Each ring is eight triangles, or 24 vertices, which is the length of
			// s_frameBorderOrder.
			int triangleCount = 0;
			if (outer != null)
			{
				triangleCount += 8;
			}
			if (inner != null)
			{
				triangleCount += 8;
			}
			RD.PointFloat[] vertices = new RD.PointFloat[triangleCount * 3];
			PointF[] innerEdge = null;
			PointF[] outerEdge = null;
			if (borderType == BorderType.Inner && borderWidth > 0f)
			{
				innerEdge = inner;
				outerEdge = corners;
			}
			else if (borderType == BorderType.Outer)
			{
				innerEdge = corners;
				outerEdge = outer;
			}
			else
			{
				innerEdge = corners;
			}
			if (outerEdge != null)
			{
				for (int vertex = 0; vertex < s_frameBorderOrder.Length; vertex++)
				{
					int cornerIndex = s_frameBorderOrder[vertex];
					PointF corner = cornerIndex < 4 ? outerEdge[cornerIndex] : innerEdge[cornerIndex - 4];
					vertices[vertex].X = corner.X;
					vertices[vertex].Y = corner.Y;
				}
			}
			// No ring, either because the border type is neither Inner nor Outer or because the
			// width is zero, means nothing is drawn.
			if (vertices.Length == 0)
			{
				return result;
			}
			if (m_targetType == eexem.ovuwo)
			{
				Matrix oldTransform = m_exportWriter.ogjpa;
				// The ring is rotated by -angle about the origin and then moved to the rectangle's
				// centre; the previous transform is restored afterwards.
				m_exportWriter.upjhz((float)(-angle));
				m_exportWriter.upjhv(center.X, center.Y, MatrixOrder.Append);
				Draw(CreateTriangles(vertices, color, true), true);
				m_exportWriter.ogjpa = oldTransform;
			}
			else
			{
				Matrix oldTransform = m_g.Transform;
				m_g.RotateTransform((float)(-angle));
				m_g.TranslateTransform(center.X, center.Y, MatrixOrder.Append);
				Draw(CreateTriangles(vertices, color, true), true);
				m_g.Transform = oldTransform;
			}
			return result;
		}

		#endregion

		#region Points

		/// <summary>
		/// Turns x, y, width and height into a top-left and bottom-right pair with two colours, the
		/// form that rectangle-pair items expect.
		/// </summary>
		private static void AddRectangleCorners(eexkt item, float x, float y, float width, float height, RD.ColorRD[] colors)
		{
			RD.RectangleRD rect = new RD.RectangleRD(x, y, width, height);
			item.ihopc(new RD.PointFloat[] { new RD.PointFloat(rect.Left, rect.Top), new RD.PointFloat(rect.Right, rect.Bottom) }, colors);
		}

		/// <summary>
		/// Builds one draw item holding a marker shape at every point. It starts as an ellipse item
		/// with a solid fill brush, and the shape then decides the final item kind. Fill and border
		/// colours may be a single colour or one per point; per-point colours passed in replace one
		/// of them depending on coloringTarget.
		/// </summary>
		internal eexkt CreatePoints(RD.PointFloat[] points, eexgf style, RD.PointColoringTarget coloringTarget = RD.PointColoringTarget.Off, int[] pointColors = null)
		{
			eexkt item = new eexkt(eexkt.gquub.ywqyd);
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(style.yddpl));
			RD.SingleItemArrayConverter<RD.ColorRD> fillColors = (RD.SingleItemArrayConverter<RD.ColorRD>)style.yddpl;
			RD.SingleItemArrayConverter<RD.ColorRD> borderColors = (RD.SingleItemArrayConverter<RD.ColorRD>)style.yddpv;
			bool isOutlineShape = false;
			bool individualColors = coloringTarget != RD.PointColoringTarget.Off && pointColors != null && pointColors.Length != 0;
			if (individualColors)
			{
				RD.ColorRD[] convertedColors = new RD.ColorRD[pointColors.Length];
				// Each ARGB int is converted independently, so the loop can run in parallel with
				// the options in eexgo.kdxmq.
				Parallel.For(0, pointColors.Length, eexgo.kdxmq, index => convertedColors[index] = RD.ColorRD.FromArgb(pointColors[index]));
				if (coloringTarget == RD.PointColoringTarget.Color1)
				{
					fillColors = (RD.SingleItemArrayConverter<RD.ColorRD>)convertedColors;
				}
				else if (coloringTarget == RD.PointColoringTarget.BorderColor)
				{
					borderColors = (RD.SingleItemArrayConverter<RD.ColorRD>)convertedColors;
				}
			}
			// A circle without a border becomes ellipses coloured per point. With a border it
			// becomes triangles from RE.Tools: first the border ring, then the fill, which is
			// built using the outline returned by the border triangulation.
			if (style.yddpx == Shape.Circle)
			{
				float borderWidth = (float)style.yddpu;
				if (borderWidth <= 0f)
				{
					item.bywao = (float)style.yddpj;
					item.bywap = (float)style.yddpk;
					item.ihopc(points, (RD.ColorRD[])fillColors);
				}
				else
				{
					item.bywaj = eexkt.gquub.ywqyi;
					int pointCount = points.Length;
					RD.PointFloat[] centers = new RD.PointFloat[pointCount];
					for (int index = 0; index < pointCount; index++)
					{
						centers[index].X = points[index].X;
						centers[index].Y = points[index].Y;
					}
					RD.ColorRD firstFillColor = fillColors[0];
					SharpDX.Vector2[] outline;
					RD.PointFloat[] borderVertices = RE.Tools.TriangulateSector(centers, (float)style.yddpj, (float)style.yddpk, (float)style.yddpr, firstFillColor.ToArgb(), borderWidth, out outline);
					int vertexCount = borderVertices.Length;
					RD.PointFloat[] triangle = new RD.PointFloat[3];
					// Triangles are grouped per point. Two points and 120 border vertices give 40
					// triangles, 20 per point, so triangles 0 to 19 take borderColors[0] and 20 to
					// 39 take borderColors[1].
					int trianglesPerPoint = vertexCount / pointCount / 3;
					RD.ColorRD[] triangleColors = new RD.ColorRD[3];
					for (int triangleIndex = 0; triangleIndex < vertexCount / 3; triangleIndex++)
					{
						// The colour array is only refreshed at the first triangle of each point's
						// group.
						if (triangleIndex % trianglesPerPoint == 0)
						{
							triangleColors[0] = triangleColors[1] = triangleColors[2] = borderColors[triangleIndex / trianglesPerPoint];
						}
						for (int corner = 0; corner < 3; corner++)
						{
							triangle[corner].X = borderVertices[triangleIndex * 3 + corner].X;
							triangle[corner].Y = borderVertices[triangleIndex * 3 + corner].Y;
						}
						item.ihopc(triangle, triangleColors);
					}
					RD.PointFloatColored[] fillVertices = RE.Tools.TriangulateCircleList(centers, (float)style.yddpj, (float)style.yddpk, (float)style.yddpr, style.yddpl.ToArgb(), style.yddpm.ToArgb(), borderWidth, style.yddpt, outline);
					vertexCount = fillVertices.Length;
					trianglesPerPoint = vertexCount / pointCount / 3;
					for (int triangleIndex = 0; triangleIndex < vertexCount / 3; triangleIndex++)
					{
						if (triangleIndex % trianglesPerPoint == 0)
						{
							triangleColors[0] = triangleColors[1] = triangleColors[2] = fillColors[triangleIndex / trianglesPerPoint];
						}
						for (int corner = 0; corner < 3; corner++)
						{
							triangle[corner].X = fillVertices[triangleIndex * 3 + corner].X;
							triangle[corner].Y = fillVertices[triangleIndex * 3 + corner].Y;
						}
						item.ihopc(triangle, triangleColors);
					}
				}
			}
			else if (style.yddpx == Shape.Rectangle)
			{
				// Unrotated rectangles become rectangle pairs on integer coordinates. For point
				// (100,50), size 10 by 6 and border 2, the outer box runs from (93,45) to
				// (107,55), the fill sits at (95,47) sized 10 by 6, and the border is four strips:
				// top and bottom 14 by 2, left and right 2 by 6.
				if (style.yddpr % 360d == 0d)
				{
					item.bywaj = eexkt.gquub.ywqyj;
					int pointCount = points.Length;
					float halfWidth = (float)(style.yddpj / 2d);
					float halfHeight = (float)(style.yddpk / 2d);
					int border = (int)style.yddpu;
					for (int index = 0; index < pointCount; index++)
					{
						int left = (int)(points[index].X - halfWidth - border);
						int top = (int)(points[index].Y - halfHeight - border);
						int right = (int)(left + halfWidth * 2f + border * 2);
						int bottom = (int)(top + halfHeight * 2f + border * 2);
						int outerWidth = right - left;
						int outerHeight = bottom - top;
						RD.ColorRD[] colors = new RD.ColorRD[] { fillColors[index], fillColors[index] };
						AddRectangleCorners(item, left + border, top + border, right - left - border * 2, bottom - top - border * 2, colors);
						if (0 < border)
						{
							colors[0] = borderColors[index];
							colors[1] = borderColors[index];
							AddRectangleCorners(item, left, top, outerWidth, border, colors);
							AddRectangleCorners(item, right - border, top + border, border, outerHeight - border * 2, colors);
							AddRectangleCorners(item, left, bottom - border, outerWidth, border, colors);
							AddRectangleCorners(item, left, top + border, border, outerHeight - border * 2f, colors);
						}
					}
				}
				else
				{
					// Rotated rectangles become quads (bywaq 4). Corners 0 to 3 are the fill, 4 to
					// 7 the outer border box, and 8 to 11 the outer border width at the fill's top
					// and bottom heights; s_rectangleBorderOrder joins these into four border
					// quads.
					item.bywaj = eexkt.gquub.ywqyl;
					int pointCount = points.Length;
					float halfWidth = (float)(style.yddpj / 2d);
					float halfHeight = (float)(style.yddpk / 2d);
					float borderWidth = (float)style.yddpu;
					double angle = MathRoutines.DegreesAsRadians(-style.yddpr);
					PointFloat[] corners = new PointFloat[]
					{
						MathRoutines.Rotate(new PointFloat(-halfWidth, -halfHeight), angle),
						MathRoutines.Rotate(new PointFloat(halfWidth, -halfHeight), angle),
						MathRoutines.Rotate(new PointFloat(halfWidth, halfHeight), angle),
						MathRoutines.Rotate(new PointFloat(-halfWidth, halfHeight), angle),
						MathRoutines.Rotate(new PointFloat(-halfWidth - borderWidth, -halfHeight - borderWidth), angle),
						MathRoutines.Rotate(new PointFloat(halfWidth + borderWidth, -halfHeight - borderWidth), angle),
						MathRoutines.Rotate(new PointFloat(halfWidth + borderWidth, halfHeight + borderWidth), angle),
						MathRoutines.Rotate(new PointFloat(-halfWidth - borderWidth, halfHeight + borderWidth), angle),
						MathRoutines.Rotate(new PointFloat(-halfWidth - borderWidth, -halfHeight), angle),
						MathRoutines.Rotate(new PointFloat(halfWidth + borderWidth, -halfHeight), angle),
						MathRoutines.Rotate(new PointFloat(halfWidth + borderWidth, halfHeight), angle),
						MathRoutines.Rotate(new PointFloat(-halfWidth - borderWidth, halfHeight), angle)
					};
					RD.PointFloat[] borderVertices = new RD.PointFloat[16];
					RD.ColorRD[] borderVertexColors = new RD.ColorRD[16];
					RD.ColorRD[] fillVertexColors = new RD.ColorRD[4];
					item.bywaq = 4;
					RD.PointFloat[] fillVertices = new RD.PointFloat[4];
					for (int index = 0; index < pointCount; index++)
					{
						// Colours are refreshed for every point only when per-point colours are in
						// use; otherwise the colours of the first point are set once and reused.
						if (individualColors || index == 0)
						{
							fillVertexColors = new RD.ColorRD[] { fillColors[index], fillColors[index], fillColors[index], fillColors[index] };
							for (int vertex = 0; vertex < 16; vertex++)
							{
								borderVertexColors[vertex] = borderColors[index];
							}
						}
						for (int corner = 0; corner < 4; corner++)
						{
							fillVertices[corner].X = points[index].X + corners[corner].X;
							fillVertices[corner].Y = points[index].Y + corners[corner].Y;
						}
						// Without a border the four fill corners are passed without colours.
						if (borderWidth <= 0f)
						{
							item.ihopb(fillVertices);
						}
						else
						{
							item.ihopc(fillVertices, fillVertexColors);
							for (int vertex = 0; vertex < 16; vertex++)
							{
								borderVertices[vertex].X = points[index].X + corners[s_rectangleBorderOrder[vertex]].X;
								borderVertices[vertex].Y = points[index].Y + corners[s_rectangleBorderOrder[vertex]].Y;
							}
							item.ihopc(borderVertices, borderVertexColors);
						}
					}
				}
			}
			else if (style.yddpx == Shape.Triangle)
			{
				// Triangle markers become a triangle list. Without a border each point gets one
				// triangle: bottom-left, top and bottom-right corners, rotated by the style angle
				// and filled with the point's fill colour.
				item.bywaj = eexkt.gquub.ywqyi;
				int pointCount = points.Length;
				if (style.yddpu <= 0d)
				{
					float halfWidth = (float)(style.yddpj / 2d);
					float halfHeight = (float)(style.yddpk / 2d);
					double angle = MathRoutines.DegreesAsRadians(-style.yddpr);
					PointFloat leftCorner = MathRoutines.Rotate(new PointFloat(-halfWidth, halfHeight), angle);
					PointFloat topCorner = MathRoutines.Rotate(new PointFloat(0f, -halfHeight), angle);
					PointFloat rightCorner = MathRoutines.Rotate(new PointFloat(halfWidth, halfHeight), angle);
					for (int index = 0; index < pointCount; index++)
					{
						RD.PointFloat[] vertices = new RD.PointFloat[]
						{
							new RD.PointFloat(points[index].X + leftCorner.X, points[index].Y + leftCorner.Y),
							new RD.PointFloat(points[index].X + topCorner.X, points[index].Y + topCorner.Y),
							new RD.PointFloat(points[index].X + rightCorner.X, points[index].Y + rightCorner.Y)
						};
						RD.ColorRD[] colors = new RD.ColorRD[] { fillColors[index], fillColors[index], fillColors[index] };
						item.ihopc(vertices, colors);
					}
				}
				else
				{
					int cornerCount = 3;
					SharpDX.Vector2 up = new SharpDX.Vector2(0f, -1f);
					float borderWidth = (float)style.yddpu;
					float scale = 0.63661975f;
					// With a border, corner directions come from an up vector rotated in steps of
					// a third of a turn. They are scaled to the outer size (size plus twice the
					// border) or the inner size, and then rotated by the style angle. Corners 0 to
					// 2 are outer and 3 to 5 inner.
					SharpDX.Matrix outerScaling = SharpDX.Matrix.Scaling((float)((style.yddpj + borderWidth * 2f) * scale), (float)((style.yddpk + borderWidth * 2f) * scale), 0f);
					SharpDX.Matrix innerScaling = SharpDX.Matrix.Scaling((float)(style.yddpj * scale), (float)(style.yddpk * scale), 0f);
					SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ((float)(-style.yddpr * Math.PI / 180d));
					SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount * 2];
					for (int corner = 0; corner < cornerCount; corner++)
					{
						SharpDX.Matrix cornerRotation = SharpDX.Matrix.RotationZ((float)((corner + 1) * 2d * Math.PI / (float)cornerCount));
						SharpDX.Vector2 direction = SharpDX.Vector2.TransformCoordinate(up, cornerRotation);
						corners[corner] = SharpDX.Vector2.TransformCoordinate(direction, outerScaling * rotation);
						corners[cornerCount + corner] = SharpDX.Vector2.TransformCoordinate(direction, innerScaling * rotation);
					}
					RD.ColorRD[] fillVertexColors = new RD.ColorRD[3];
					RD.ColorRD[] borderVertexColors = new RD.ColorRD[18];
					RD.PointFloat[] fillVertices = new RD.PointFloat[3];
					RD.PointFloat[] borderVertices = new RD.PointFloat[18];
					for (int index = 0; index < pointCount; index++)
					{
						if (individualColors || index == 0)
						{
							fillVertexColors[0] = fillVertexColors[1] = fillVertexColors[2] = fillColors[index];
							for (int vertex = 0; vertex < 18; vertex++)
							{
								borderVertexColors[vertex] = borderColors[index];
							}
						}
						for (int corner = 0; corner < 3; corner++)
						{
							// The fill triangle uses the inner corners, and s_triangleBorderOrder
							// builds six border triangles between the inner and outer corners.
							fillVertices[corner].X = points[index].X + corners[cornerCount + corner].X;
							fillVertices[corner].Y = points[index].Y + corners[cornerCount + corner].Y;
						}
						if (borderWidth <= 0f)
						{
							item.ihopb(fillVertices);
						}
						else
						{
							item.ihopc(fillVertices, fillVertexColors);
							for (int vertex = 0; vertex < 18; vertex++)
							{
								borderVertices[vertex].X = points[index].X + corners[s_triangleBorderOrder[vertex]].X;
								borderVertices[vertex].Y = points[index].Y + corners[s_triangleBorderOrder[vertex]].Y;
							}
							item.ihopc(borderVertices, borderVertexColors);
						}
					}
				}
			}
			else
			{
				// Remaining shapes: the item's brush is replaced only when the fill is one colour
				// rather than a per-point array.
				if (!fillColors.IsArray)
				{
					item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor((RD.ColorRD)fillColors));
				}
				RD.PointFloatColored[] triangles = null;
				int pointCount = points.Length;
				RD.PointFloat[] centers = new RD.PointFloat[pointCount];
				for (int index = 0; index < pointCount; index++)
				{
					centers[index].X = points[index].X;
					centers[index].Y = points[index].Y;
				}
				// Colours are handed to RE.Tools as ArgbColorArray; per-point colours replace the
				// array selected by coloringTarget.
				RD.ArgbColorArray color1 = (RD.ArgbColorArray)style.yddpl.ToArgb();
				RD.ArgbColorArray color2 = (RD.ArgbColorArray)style.yddpm.ToArgb();
				RD.ArgbColorArray color3 = (RD.ArgbColorArray)style.yddpn.ToArgb();
				RD.ArgbColorArray borderColor = (RD.ArgbColorArray)style.yddpv.ToArgb();
				if (individualColors)
				{
					switch (coloringTarget)
					{
						case RD.PointColoringTarget.Color1:
							color1 = (RD.ArgbColorArray)pointColors;
							break;
						case RD.PointColoringTarget.Color2:
							color2 = (RD.ArgbColorArray)pointColors;
							break;
						case RD.PointColoringTarget.Color3:
							color3 = (RD.ArgbColorArray)pointColors;
							break;
						case RD.PointColoringTarget.BorderColor:
							borderColor = (RD.ArgbColorArray)pointColors;
							break;
					}
				}
				// Cross, aim and flag shapes are triangulated by RE.Tools into coloured vertices,
				// which are copied into a triangle-list item at the end.
				if (style.yddpx == Shape.Cross)
				{
					triangles = RE.Tools.TriangulateCrossList(centers, (float)style.yddpj, (float)style.yddpk, (float)style.yddpr, color1, color2, borderColor, (float)style.yddpu, style.yddpt);
				}
				else if (style.yddpx == Shape.CrossAim)
				{
					triangles = RE.Tools.TriangulateCrossAimList(centers, (float)style.yddpj, (float)style.yddpk, (float)style.yddpr, color1, color2, borderColor, (float)style.yddpu, style.yddpt);
				}
				else if (style.yddpx == Shape.Flag || style.yddpx == Shape.FlagLightning)
				{
					triangles = RE.Tools.TriangulateFlagList(centers, (float)style.yddpj, (float)style.yddpk, (float)style.yddpr, color1, color2, color3, borderColor, (float)style.yddpu, (float)style.yddqe, style.yddpx, style.yddpt);
				}
				else if (style.yddpx == default(Shape))
				{
					CreateBasicActiveCursor(points, style, item);
					isOutlineShape = true;
				}
				else if (style.yddpx == Shape.HollowBasic)
				{
					CreateBasicCursor(points, style, item);
					isOutlineShape = true;
				}
				else if (style.yddpx == Shape.HollowHarmonic)
				{
					CreateHarmonicCursor(points, style, item);
					isOutlineShape = true;
				}
				else if (style.yddpx == Shape.HollowActiveSideband)
				{
					CreateActiveSidebandCursor(points, style, item);
					isOutlineShape = true;
				}
				else if (style.yddpx == Shape.HollowSideband)
				{
					CreateSidebandCursor(points, style, item);
					isOutlineShape = true;
				}
				else if (style.yddpx == Shape.HollowTailedActive)
				{
					CreateTailedActiveCursor(points, style, item);
					isOutlineShape = true;
				}
				else if (style.yddpx == Shape.HollowTailed)
				{
					CreateTailedCursor(points, style, item);
					isOutlineShape = true;
				}
				else if (style.yddpx == Shape.Bitmap)
				{
					// A bitmap marker without an image reports a warning through khrnr and returns
					// the item as it stands, so nothing is drawn for it.
					if (style.yddpy == null)
					{
						if (m_chart != null)
						{
							m_chart.khrnr(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, eexkz.snhnm(21563), new StackTrace().ToString(), false, null);
						}
						return item;
					}
					item.bywaj = eexkt.gquub.ywqym;
					// The image is converted to 32bpp ARGB and drawn at every point with the style
					// angle, width and height.
					item.bywam = ChartTools.ConvertImageToFormat32bppArgb(ExtensionsClass.xcxga(style.yddpy));
					item.bywan = (float)style.yddpr;
					item.bywao = (float)style.yddpj;
					item.bywap = (float)style.yddpk;
					item.ihopb(points);
				}
				else
				{
					item.bywaj = eexkt.gquub.ywqyd;
					item.bywao = (float)style.yddpj;
					item.bywap = (float)style.yddpk;
					if (fillColors.IsArray)
					{
						item.ihopc(points, (RD.ColorRD[])fillColors);
					}
					else
					{
						item.ihopb(points);
					}
					return item;
				}
				// Per-point colours aimed at Color1 are spread over the vertices of outline
				// shapes.
				if (item != null && isOutlineShape && coloringTarget == RD.PointColoringTarget.Color1 && pointColors != null && pointColors.Length != 0)
				{
					ApplyPointColors(ref item, pointCount, color1);
				}
				if (triangles != null)
				{
					item.bywaj = eexkt.gquub.ywqyi;
					int vertexCount = triangles.Length;
					RD.PointFloat[] vertices = new RD.PointFloat[vertexCount];
					RD.ColorRD[] vertexColors = new RD.ColorRD[vertexCount];
					for (int index = 0; index < vertexCount; index++)
					{
						vertices[index].X = triangles[index].X;
						vertices[index].Y = triangles[index].Y;
						vertexColors[index] = RD.ColorRD.FromArgb(triangles[index].Color);
					}
					item.ihopc(vertices, vertexColors);
				}
			}
			return item;
		}

		/// <summary>
		/// Spreads one colour per point over that point's vertices, assuming each point has the
		/// same vertex count. With 3 points and 12 vertices there are 4 per point, so vertices 4 to
		/// 7 take colors[1]. The result replaces bywah.
		/// </summary>
		private void ApplyPointColors(ref eexkt item, int pointCount, RD.ArgbColorArray colors)
		{
			int vertexCount = item.bywag.Count;
			int verticesPerPoint = vertexCount / pointCount;
			List<RD.ColorRD> vertexColors = new List<RD.ColorRD>(vertexCount);
			for (int index = 0; index < vertexCount; index++)
			{
				vertexColors.Add(RD.ColorRD.FromArgb(colors[index / verticesPerPoint]));
			}
			item.bywah = vertexColors;
		}

		/// <summary>
		/// Each rectangle becomes a top-left and bottom-right pair, and all of them are filled with
		/// the solid fillColor brush.
		/// </summary>
		internal eexkt CreateRectangles(RD.RectangleRD[] rectangles, RD.ColorRD fillColor, RD.ColorRD gradientColor, RD.Direction gradientDirection, float borderWidth, RD.ColorRD borderColor)
		{
			eexkt item = new eexkt(eexkt.gquub.ywqyj);
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(fillColor));
			for (int count = rectangles.Length, index = 0; index < count; index++)
			{
				RD.RectangleRD rect = rectangles[index];
				PointFloat[] corners = new PointFloat[] { new PointFloat(rect.Left, rect.Top), new PointFloat(rect.Right, rect.Bottom) };
				item.ihopa(corners);
			}
			return item;
		}

		/// <summary>
		/// Draws one text with its top-left corner offset by -anchor times the measured size, so
		/// anchor (0,0) puts the top-left on location and (1,1) puts the bottom-right there, after
		/// rotation by -angle. The bounds argument is not written.
		/// </summary>
		internal void DrawText(string text, RD.PointFloat location, RD.PointFloat anchor, RD.SharedFont sharedFont, RD.ColorRD color, double angle, ref RD.RectangleRD bounds)
		{
			RD.RectangleRD size = MeasureText(text, sharedFont);
			float x = location.X;
			float y = location.Y;
			float width = size.Width;
			float height = size.Height;
			PointF origin = new PointF((float)MathRoutines.RoundToInt(-anchor.X * width), (float)MathRoutines.RoundToInt(-anchor.Y * height));
			Brush brush = new SolidBrush(ExtensionsClass.ToWinFormsColor(color));
			if (m_targetType == eexem.ovuwo)
			{
				// On the writer the rotation and translation are added to the current writer
				// transform and restored afterwards; the font is scaled for DPI and the origin
				// moved down by the ascent, as in DrawTexts.
				Matrix oldWriterTransform = m_exportWriter.ogjpa;
				m_exportWriter.upjhz((float)(-angle));
				m_exportWriter.upjhv(x, y, MatrixOrder.Append);
				RD.SharedFont scaledFont = sharedFont;
				if (DpiHelper.jxibg.Y != 1f)
				{
					scaledFont = new RD.SharedFont(sharedFont, sharedFont.Size * DpiHelper.jxibg.Y);
				}
				Font font = ExtensionsClass.xcxge(scaledFont);
				float ascent = font.FontFamily.GetCellAscent(font.Style) * font.GetHeight(DpiHelper.jxibj.Y) / font.FontFamily.GetLineSpacing(font.Style) / DpiHelper.jxibg.Y;
				origin.Y += ascent;
				StringFormat writerFormat = StringFormat.GenericTypographic;
				writerFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				m_exportWriter.upjky(text, font, brush, origin, writerFormat);
				m_exportWriter.ogjpa = oldWriterTransform;
				font.Dispose();
				return;
			}
			Matrix oldTransform = m_g.Transform;
			m_g.RotateTransform((float)(-angle));
			m_g.TranslateTransform(x, y, MatrixOrder.Append);
			StringFormat format = StringFormat.GenericTypographic;
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			m_g.DrawString(text, ExtensionsClass.xcxge(sharedFont), brush, origin, format);
			m_g.Transform = oldTransform;
		}

		#endregion

		#region Areas

		/// <summary>
		/// Fills the band between the low and high curves of adjacent column pairs. Each pair adds
		/// a quad or triangles to the low or high list depending on how the two curves' minima
		/// compare on each side. Fewer than one column returns null; one column returns empty
		/// lists. highFills holds the high list when it has items and an empty list otherwise.
		/// </summary>
		internal List<eexkt> CreateAreaFills(RD.DrawColumnForArea[] columns, float minY, float maxY, bool reversed, bool whiteColors, RD.ColorRD lowColor, RD.ColorRD highColor, out List<eexkt> highFills)
		{
			highFills = new List<eexkt>();
			if (columns.Length < 1)
			{
				return null;
			}
			List<eexkt> lowFills = new List<eexkt>((columns.Length - 1) * 2);
			List<eexkt> upperFills = new List<eexkt>((columns.Length - 1) * 2);
			RD.PointFloat[] quad = new RD.PointFloat[6];
			RD.PointFloat[] triangle = new RD.PointFloat[3];
			RD.PointFloat leftMinPoint, leftMaxPoint, rightMinPoint, rightMaxPoint, crossing;
			int count = columns.Length - 1;
			if (whiteColors)
			{
				lowColor = highColor = RD.ColorRD.White;
			}
			for (int index = 0; index < count; index++)
			{
				float highMin = columns[index].fHighMinY;
				float highMax = columns[index].fHighMaxY;
				float lowMin = columns[index].fLowMinY;
				float lowMax = columns[index].fLowMaxY;
				float nextHighMin = columns[index + 1].fHighMinY;
				float nextHighMax = columns[index + 1].fHighMaxY;
				float nextLowMin = columns[index + 1].fLowMinY;
				float nextLowMax = columns[index + 1].fLowMaxY;
				// In reversed order the left and right columns swap their values, so the geometry
				// below is built mirrored.
				if (reversed)
				{
					float swap = highMin;
					highMin = nextHighMin;
					nextHighMin = swap;
					swap = highMax;
					highMax = nextHighMax;
					nextHighMax = swap;
					swap = lowMin;
					lowMin = nextLowMin;
					nextLowMin = swap;
					swap = lowMax;
					lowMax = nextLowMax;
					nextLowMax = swap;
				}
				// leftMin and leftMax end up as the span of all four values in the left column,
				// and rightMin and rightMax as the span in the right column.
				float leftMin = lowMin;
				float leftMax = lowMax;
				float rightMin = nextHighMin;
				float rightMax = nextHighMax;
				if (lowMax < leftMin)
				{
					leftMin = lowMax;
				}
				if (highMin < leftMin)
				{
					leftMin = highMin;
				}
				if (highMax < leftMin)
				{
					leftMin = highMax;
				}
				if (leftMax < lowMin)
				{
					leftMax = lowMin;
				}
				if (leftMax < highMin)
				{
					leftMax = highMin;
				}
				if (leftMax < highMax)
				{
					leftMax = highMax;
				}
				if (nextLowMax < rightMin)
				{
					rightMin = nextLowMax;
				}
				if (nextLowMin < rightMin)
				{
					rightMin = nextLowMin;
				}
				if (nextHighMax < rightMin)
				{
					rightMin = nextHighMax;
				}
				if (rightMax < nextLowMax)
				{
					rightMax = nextLowMax;
				}
				if (rightMax < nextLowMin)
				{
					rightMax = nextLowMin;
				}
				if (rightMax < nextHighMin)
				{
					rightMax = nextHighMin;
				}
				float leftX = columns[index].iX;
				float rightX = columns[index + 1].iX;
				// Reversed columns swap X with half-pixel shifts: columns at 10 and 11 give 10.5
				// and 10.5, and the equal-X guard below then moves the right one to 11.
				if (reversed)
				{
					float swapX = leftX;
					leftX = rightX - 0.5f;
					rightX = swapX + 0.5f;
				}
				// A zero-width pair is widened by half a pixel so its triangles have area.
				if (rightX == leftX)
				{
					rightX += 0.5f;
				}
				// The comparisons below use truncated minima, so 10.2 and 10.9 both count as 10
				// and are treated as equal.
				highMin = (int)highMin;
				lowMin = (int)lowMin;
				nextLowMin = (int)nextLowMin;
				nextHighMin = (int)nextHighMin;
				// When one curve's minimum is at or below the other's in both columns, the whole
				// span between the columns goes into one list as two triangles.
				if (highMin <= lowMin && nextHighMin <= nextLowMin)
				{
					quad[0] = new RD.PointFloat(leftX, leftMin);
					quad[1] = new RD.PointFloat(leftX, leftMax);
					quad[2] = new RD.PointFloat(rightX, rightMax);
					quad[3] = new RD.PointFloat(leftX, leftMin);
					quad[4] = new RD.PointFloat(rightX, rightMax);
					quad[5] = new RD.PointFloat(rightX, rightMin);
					lowFills.Add(CreateTriangles(quad, lowColor, false));
				}
				else if (lowMin < highMin && nextLowMin < nextHighMin)
				{
					quad[0] = new RD.PointFloat(leftX, leftMin);
					quad[1] = new RD.PointFloat(leftX, leftMax);
					quad[2] = new RD.PointFloat(rightX, rightMax);
					quad[3] = new RD.PointFloat(leftX, leftMin);
					quad[4] = new RD.PointFloat(rightX, rightMax);
					quad[5] = new RD.PointFloat(rightX, rightMin);
					upperFills.Add(CreateTriangles(quad, highColor, false));
				}
				else if (highMin < lowMin && nextLowMin < nextHighMin)
				{
					leftMinPoint = new RD.PointFloat(leftX, leftMin);
					leftMaxPoint = new RD.PointFloat(leftX, leftMax);
					rightMinPoint = new RD.PointFloat(rightX, rightMin);
					rightMaxPoint = new RD.PointFloat(rightX, rightMax);
					if (!MathRoutines.sdaxu(leftMinPoint, rightMaxPoint, leftMaxPoint, rightMinPoint, out crossing))
					{
						float averageY = (leftMin + leftMax + rightMin + rightMax) / 4f;
						crossing = new RD.PointFloat(leftX, averageY);
					}
					triangle[0] = leftMinPoint;
					triangle[1] = leftMaxPoint;
					triangle[2] = crossing;
					lowFills.Add(CreateTriangles(triangle, lowColor, false));
					triangle[0] = crossing;
					triangle[1] = rightMaxPoint;
					triangle[2] = rightMinPoint;
					upperFills.Add(CreateTriangles(triangle, highColor, false));
				}
				else if (highMin == lowMin)
				{
					leftMinPoint = new RD.PointFloat(leftX, leftMin);
					rightMinPoint = new RD.PointFloat(rightX, rightMin);
					rightMaxPoint = new RD.PointFloat(rightX, rightMax);
					triangle[0] = leftMinPoint;
					triangle[1] = rightMaxPoint;
					triangle[2] = rightMinPoint;
					if (nextLowMin < nextHighMin)
					{
						upperFills.Add(CreateTriangles(triangle, highColor, false));
					}
					else
					{
						lowFills.Add(CreateTriangles(triangle, lowColor, false));
					}
				}
				else if (nextLowMin == nextHighMin)
				{
					leftMinPoint = new RD.PointFloat(leftX, leftMin);
					leftMaxPoint = new RD.PointFloat(leftX, leftMax);
					rightMinPoint = new RD.PointFloat(rightX, rightMin);
					triangle[0] = leftMinPoint;
					triangle[1] = leftMaxPoint;
					triangle[2] = rightMinPoint;
					if (highMin < lowMin)
					{
						lowFills.Add(CreateTriangles(triangle, lowColor, false));
					}
					else
					{
						upperFills.Add(CreateTriangles(triangle, highColor, false));
					}
				}
				else
				{
					leftMinPoint = new RD.PointFloat(leftX, leftMin);
					leftMaxPoint = new RD.PointFloat(leftX, leftMax);
					rightMinPoint = new RD.PointFloat(rightX, rightMin);
					rightMaxPoint = new RD.PointFloat(rightX, rightMax);
					if (MathRoutines.sdaxu(leftMinPoint, rightMaxPoint, leftMaxPoint, rightMinPoint, out crossing))
					{
						triangle[0] = leftMinPoint;
						triangle[1] = leftMaxPoint;
						triangle[2] = crossing;
						upperFills.Add(CreateTriangles(triangle, highColor, false));
						triangle[0] = crossing;
						triangle[1] = rightMaxPoint;
						triangle[2] = rightMinPoint;
						lowFills.Add(CreateTriangles(triangle, lowColor, false));
					}
					else
					{
						triangle[0] = leftMinPoint;
						triangle[1] = leftMaxPoint;
						triangle[2] = rightMinPoint;
						upperFills.Add(CreateTriangles(triangle, highColor, false));
					}
				}
			}
			if (0 < upperFills.Count)
			{
				highFills = upperFills;
			}
			else
			{
				highFills.Clear();
			}
			return lowFills;
		}

		/// <summary>
		/// Builds a triangle-list item filled with a solid brush and no pen, returned through the
		/// ref argument; antialias has no effect here.
		/// </summary>
		internal void CreateTriangleList(ref RE.DrawData data, RD.PointFloat[] vertices, RD.ColorRD color, bool antialias)
		{
			eexkt item = new eexkt(eexkt.gquub.ywqyi);
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(color));
			item.bywak = null;
			item.ihopb(vertices);
			data = item;
		}

		internal eexkt CreateTriangles(RD.PointFloat[] vertices, RD.ColorRD color, bool antialias)
		{
			RE.DrawData data = null;
			CreateTriangleList(ref data, vertices, color, antialias);
			return data as eexkt;
		}

		/// <summary>
		/// Builds low and high polylines from columns of an area series. Each column adds its first
		/// Y, then its min and max when they are at least 2 pixels apart, then its last Y when it
		/// differs from the first. Column x 5 with first 10, min 8, max 20 and last 15 adds (5,10),
		/// (5,8), (5,20) and (5,15).
		/// </summary>
		internal List<eexkt> CreateAreaLines(RD.DrawColumnForArea[] columns, bool drawLowLine, bool drawHighLine, LineStyle lowLineStyle, LineStyle highLineStyle)
		{
			if (!drawLowLine && !drawHighLine)
			{
				return null;
			}
			int capacity = columns.Length * 2;
			List<RD.PointFloat> lowPoints = null;
			List<RD.PointFloat> highPoints = null;
			if (drawLowLine && lowLineStyle != null && 0d < lowLineStyle.m_dWidth)
			{
				lowPoints = new List<RD.PointFloat>(capacity * 2);
			}
			if (drawHighLine && highLineStyle != null && 0d < highLineStyle.m_dWidth)
			{
				highPoints = new List<RD.PointFloat>(capacity * 2);
			}
			// Neither line is drawn when both are disabled or have no positive width.
			if (lowPoints == null && highPoints == null)
			{
				return null;
			}
			List<eexkt> lines;
			for (int index = 0; index < columns.Length; index++)
			{
				int x = columns[index].iX;
				if (lowPoints != null)
				{
					lowPoints.Add(new RD.PointFloat((float)x, columns[index].fFirstLowY));
					if (2f <= columns[index].fLowMaxY - columns[index].fLowMinY)
					{
						lowPoints.Add(new RD.PointFloat((float)x, columns[index].fLowMinY));
						lowPoints.Add(new RD.PointFloat((float)x, columns[index].fLowMaxY));
					}
					if (columns[index].fLastLowY != columns[index].fFirstLowY)
					{
						lowPoints.Add(new RD.PointFloat((float)x, columns[index].fLastLowY));
					}
				}
				if (highPoints != null)
				{
					highPoints.Add(new RD.PointFloat((float)x, columns[index].fFirstHighY));
					if (2f <= columns[index].fHighMaxY - columns[index].fHighMinY)
					{
						highPoints.Add(new RD.PointFloat((float)x, columns[index].fHighMinY));
						// The high maximum is extended by one pixel.
						highPoints.Add(new RD.PointFloat((float)x, columns[index].fHighMaxY + 1f));
					}
					if (columns[index].fLastHighY != columns[index].fFirstHighY)
					{
						highPoints.Add(new RD.PointFloat((float)x, columns[index].fLastHighY));
					}
				}
			}
			// The list always holds the low line at index 0 and the high line at index 1, with
			// null standing in for a line that is not drawn, so callers can index it by position.
			lines = new List<eexkt>();
			if (lowPoints != null)
			{
				lines.Add(CreateLine(lowPoints.ToArray(), false, lowLineStyle, true));
			}
			else
			{
				lines.Add(null);
			}
			if (highPoints != null)
			{
				lines.Add(CreateLine(highPoints.ToArray(), false, highLineStyle, true));
			}
			else
			{
				lines.Add(null);
			}
			return lines;
		}

		/// <summary>
		/// Fills the checkbox frame as eight triangles (top, bottom, left and right bars,
		/// frameWidth thick) and leaves the inside unfilled. When checked, it adds four triangles
		/// for the tick, placed by fractions of the size: at x 0, y 0, size 20 the first tick
		/// vertex is (3,5).
		/// </summary>
		internal void DrawCheckBox(int x, int y, int size, int frameWidth, bool isChecked, RD.ColorRD frameColor, RD.ColorRD checkColor)
		{
			float left = x;
			float top = y;
			float side = size;
			float frame = frameWidth;
			RD.PointFloat[] vertices = new RD.PointFloat[]
			{
				new RD.PointFloat(left, top),
				new RD.PointFloat(left + side, top + frame),
				new RD.PointFloat(left, top + frame),
				new RD.PointFloat(left + side, top),
				new RD.PointFloat(left + side, top + frame),
				new RD.PointFloat(left, top),
				new RD.PointFloat(left, top + side - frame),
				new RD.PointFloat(left + side, top + side),
				new RD.PointFloat(left, top + side),
				new RD.PointFloat(left + side, top + side - frame),
				new RD.PointFloat(left + side, top + side),
				new RD.PointFloat(left, top + side - frame),
				new RD.PointFloat(left, top + frame),
				new RD.PointFloat(left + frame, top + frame),
				new RD.PointFloat(left, top + side - frame),
				new RD.PointFloat(left + frame, top + frame),
				new RD.PointFloat(left + frame, top + side - frame),
				new RD.PointFloat(left, top + side - frame),
				new RD.PointFloat(left + side - frame, top + frame),
				new RD.PointFloat(left + side, top + frame),
				new RD.PointFloat(left + side - frame, top + side - frame),
				new RD.PointFloat(left + side, top + frame),
				new RD.PointFloat(left + side, top + side - frame),
				new RD.PointFloat(left + side - frame, top + side - frame)
			};
			Draw(CreateTriangles(vertices, frameColor, true), true);
			if (isChecked)
			{
				float[] checkFactors = new float[]
				{
					0.15f, 0.25f, 0.45f, 0.55f, 0.45f, 0.85f,
					0.15f, 0.25f, 0.45f, 0.85f, 0.15f, 0.55f,
					0.45f, 0.55f, 0.85f, 0.1f, 0.45f, 0.85f,
					0.45f, 0.85f, 0.85f, 0.1f, 0.85f, 0.4f
				};
				vertices = new RD.PointFloat[checkFactors.Length / 2];
				for (int index = 0; index < vertices.Length; index++)
				{
					vertices[index].X = left + side * checkFactors[index * 2];
					vertices[index].Y = top + side * checkFactors[index * 2 + 1];
				}
				Draw(CreateTriangles(vertices, checkColor, true), true);
			}
		}

		/// <summary>
		/// Measures with the same typographic format used for drawing. A null or empty text returns
		/// a zero rectangle; when there is neither a Graphics nor a writer, it throws.
		/// </summary>
		internal RD.RectangleRD MeasureText(string text, RD.SharedFont sharedFont)
		{
			RD.RectangleRD result = default(RD.RectangleRD);
			if (text == null || text.Length <= 0)
			{
				return result;
			}
			Font font = ExtensionsClass.xcxge(sharedFont);
			StringFormat format = StringFormat.GenericTypographic;
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			if (m_g != null)
			{
				SizeF size = m_g.MeasureString(text, font, new PointF(0f, 0f), format);
				result = new RD.RectangleRD(0f, 0f, size.Width, size.Height);
			}
			else if (m_exportWriter != null)
			{
				SizeF size = m_exportWriter.upjlf(text, font, new PointF(0f, 0f), format);
				result = new RD.RectangleRD(0f, 0f, size.Width, size.Height);
			}
			else
			{
				throw new Exception(eexkz.snhnm(21568));
			}
			return result;
		}

		/// <summary>
		/// Bitmap markers are drawn at the unrotated origin of a transform moved to (x,y), so the
		/// image's top-left lies on the point and its size is yddqf by yddqg. Other shapes are
		/// built as a single-point item, drawn and then disposed.
		/// </summary>
		internal void DrawPointShape(eexgf style, int x, int y)
		{
			if (style.yddpx == Shape.Bitmap)
			{
				Matrix oldTransform = BeginTransform(x, y, style.yddpr);
				if (m_targetType == eexem.ovuwo)
				{
					m_exportWriter.upjmg((Image)RE.BitmapDataWinForms.GetImage(style.yddpy), 0, 0, style.yddqf, style.yddqg);
				}
				else
				{
					m_g.DrawImage((Image)RE.BitmapDataWinForms.GetImage(style.yddpy), 0, 0, style.yddqf, style.yddqg);
				}
				EndTransform(oldTransform);
				return;
			}
			eexkt item = CreatePoints(new RD.PointFloat[] { new RD.PointFloat((float)x, (float)y) }, style, RD.PointColoringTarget.Off, null);
			Draw(item, true);
		}

		#endregion

		#region Arrows

		/// <summary>
		/// Makes a triangle with its tip at the origin and its base at distance length, rotates it
		/// by the angle in degrees minus 90 and moves it to the tip.
		/// </summary>
		private static RD.PointFloat[] CreateArrowHead(RD.PointFloat tip, float angle, float width, float length)
		{
			Matrix transform = new Matrix();
			transform.Rotate((float)MathRoutines.RadiansAsDegrees(angle) - 90f);
			transform.Translate(tip.X, tip.Y, MatrixOrder.Append);
			PointF[] head = new PointF[] { new PointF(0f, 0f), new PointF(width / 2f, length), new PointF(-width / 2f, length) };
			transform.TransformPoints(head);
			return new RD.PointFloat[] { new RD.PointFloat(head[0].X, head[0].Y), new RD.PointFloat(head[1].X, head[1].Y), new RD.PointFloat(head[2].X, head[2].Y) };
		}

		/// <summary>
		/// A marker style with every colour set to the given one, no border and a solid fill, used
		/// for arrow ends.
		/// </summary>
		private static eexgf CreateArrowPointStyle(RD.ColorRD color, Shape shape, double angle, double width, double height)
		{
			eexgf style = new eexgf();
			style.yddqd = false;
			style.yddpy = null;
			style.yddpz = 255;
			style.yddqc = false;
			style.yddpl = color;
			style.yddpm = color;
			style.yddpn = color;
			style.yddpv = color;
			style.yddpt = GradientFillPoint.Solid;
			style.yddps = Direction.None;
			style.yddpx = shape;
			style.yddpr = angle;
			style.yddqe = 1d;
			style.yddpu = 0d;
			style.yddpk = height;
			style.yddpj = width;
			return style;
		}

		/// <summary>
		/// Splits a line into the line itself and optional decorations at each end; the out lists
		/// stay null when nothing is made. Arrow and caliper ends shorten the line so it stops at
		/// the arrow's base. The shortened ends are written back into the caller's points array.
		/// </summary>
		internal void CreateArrowLine(RD.PointFloat[] points, LineStyle lineStyle, ArrowStyle beginArrow, ArrowStyle endArrow, out List<eexkt> lines, out List<eexkt> beginItems, out List<eexkt> endItems)
		{
			lines = null;
			beginItems = null;
			endItems = null;
			if (points == null || points.Length < 2 || lineStyle == null)
			{
				return;
			}
			int count = points.Length;
			RD.PointFloat lineStart = new RD.PointFloat(points[0].X, points[0].Y);
			RD.PointFloat lineEnd = new RD.PointFloat(points[count - 1].X, points[count - 1].Y);
			RD.ColorRD color = lineStyle.qqfef;
			if (beginArrow == ArrowStyle.Arrow || beginArrow == ArrowStyle.Caliper)
			{
				float arrowWidth = (float)(lineStyle.m_dWidth * 3d);
				// Arrow width is three line widths, and the length is the height of a triangle
				// whose sides equal that width: a line width of 2 gives width 6 and length √(36 −
				// 9) ≈ 5.2.
				float arrowLength = (float)Math.Sqrt((double)(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f));
				RD.PointFloat shortenedStart;
				RD.PointFloat tip = new RD.PointFloat(points[0].X, points[0].Y);
				RD.PointFloat next = new RD.PointFloat(points[1].X, points[1].Y);
				// When wxpln cannot shorten the segment, no arrow is made and the line keeps its
				// end.
				if (ChartTools.wxpln(tip, next, arrowLength, out shortenedStart))
				{
					lineStart = shortenedStart;
					float angle = MathRoutines.sdayi(tip, next);
					beginItems = new List<eexkt>();
					beginItems.Add(CreateTriangles(CreateArrowHead(points[0], angle, arrowWidth, arrowLength), color, false));
					// A caliper adds a one-pixel-wide rectangle, arrow-width tall, rotated to
					// follow the line direction at the tip.
					if (beginArrow == ArrowStyle.Caliper)
					{
						eexgf caliperStyle = CreateArrowPointStyle(lineStyle.qqfef, Shape.Rectangle, (float)MathRoutines.RadiansAsDegrees(-angle), 1d, arrowWidth);
						beginItems.Add(CreatePoints(new RD.PointFloat[] { points[0] }, caliperStyle, RD.PointColoringTarget.Off, null));
					}
				}
			}
			else if (beginArrow == ArrowStyle.Circle)
			{
				eexgf circleStyle = CreateArrowPointStyle(lineStyle.qqfef, Shape.Circle, 0d, lineStyle.m_dWidth * 3d, lineStyle.m_dWidth * 3d);
				beginItems = new List<eexkt>();
				beginItems.Add(CreatePoints(new RD.PointFloat[] { points[0] }, circleStyle, RD.PointColoringTarget.Off, null));
			}
			else if (beginArrow == ArrowStyle.Square)
			{
				eexgf squareStyle = CreateArrowPointStyle(lineStyle.qqfef, Shape.Rectangle, 0d, lineStyle.m_dWidth * 3d, lineStyle.m_dWidth * 3d);
				beginItems = new List<eexkt>();
				beginItems.Add(CreatePoints(new RD.PointFloat[] { points[0] }, squareStyle, RD.PointColoringTarget.Off, null));
			}
			if (endArrow == ArrowStyle.Arrow || endArrow == ArrowStyle.Caliper)
			{
				float arrowWidth = (float)(lineStyle.m_dWidth * 3d);
				float arrowLength = (float)Math.Sqrt((double)(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f));
				RD.PointFloat shortenedEnd;
				RD.PointFloat tip = new RD.PointFloat(points[count - 1].X, points[count - 1].Y);
				RD.PointFloat previous = new RD.PointFloat(points[count - 2].X, points[count - 2].Y);
				if (ChartTools.wxpln(tip, previous, arrowLength, out shortenedEnd))
				{
					lineEnd = new RD.PointFloat(shortenedEnd.X, shortenedEnd.Y);
					float angle = MathRoutines.sdayi(tip, previous);
					endItems = new List<eexkt>();
					endItems.Add(CreateTriangles(CreateArrowHead(points[count - 1], angle, arrowWidth, arrowLength), color, false));
					if (endArrow == ArrowStyle.Caliper)
					{
						// The end caliper is turned a further 180 degrees, because its direction
						// is measured from the last point back toward the previous one.
						eexgf caliperStyle = CreateArrowPointStyle(lineStyle.qqfef, Shape.Rectangle, MathRoutines.RadiansAsDegrees(-angle) + 180d, 1d, arrowWidth);
						endItems.Add(CreatePoints(new RD.PointFloat[] { points[count - 1] }, caliperStyle, RD.PointColoringTarget.Off, null));
					}
				}
			}
			else if (endArrow == ArrowStyle.Circle)
			{
				// End circles and squares are built with the eexgf constructor rather than
				// CreateArrowPointStyle.
				eexgf circleStyle = new eexgf(lineStyle.qqfef, GradientFillPoint.Solid, Shape.Circle, lineStyle.m_dWidth * 3d, lineStyle.m_dWidth * 3d);
				endItems = new List<eexkt>();
				endItems.Add(CreatePoints(new RD.PointFloat[] { points[count - 1] }, circleStyle, RD.PointColoringTarget.Off, null));
			}
			else if (endArrow == ArrowStyle.Square)
			{
				eexgf squareStyle = new eexgf(lineStyle.qqfef, GradientFillPoint.Solid, Shape.Rectangle, lineStyle.m_dWidth * 3d, lineStyle.m_dWidth * 3d);
				endItems = new List<eexkt>();
				endItems.Add(CreatePoints(new RD.PointFloat[] { points[count - 1] }, squareStyle, RD.PointColoringTarget.Off, null));
			}
			points[0].X = lineStart.X;
			points[0].Y = lineStart.Y;
			points[count - 1].X = lineEnd.X;
			points[count - 1].Y = lineEnd.Y;
			lines = new List<eexkt>();
			lines.Add(CreateLine(points, false, lineStyle, true));
		}

		#endregion

		#region Bitmap fill

		/// <summary>
		/// Replaces the transform with a rotation by -angle followed by a move to (x,y) plus the
		/// old transform's offset. Any scale or rotation of the old transform is dropped. The
		/// returned old transform must go back through EndTransform.
		/// </summary>
		private Matrix BeginTransform(float x, float y, double angle)
		{
			Matrix oldTransform;
			if (m_targetType == eexem.ovuwo)
			{
				oldTransform = m_exportWriter.ogjpa;
				float offsetX = m_exportWriter.ogjpa.OffsetX;
				float offsetY = m_exportWriter.ogjpa.OffsetY;
				m_exportWriter.ogjpa = new Matrix();
				m_exportWriter.upjhz((float)(-angle));
				m_exportWriter.upjhv(x + offsetX, y + offsetY, MatrixOrder.Append);
			}
			else
			{
				oldTransform = m_g.Transform;
				float offsetX = m_g.Transform.OffsetX;
				float offsetY = m_g.Transform.OffsetY;
				m_g.Transform = new Matrix();
				m_g.RotateTransform((float)(-angle));
				m_g.TranslateTransform(x + offsetX, y + offsetY, MatrixOrder.Append);
			}
			return oldTransform;
		}

		private void EndTransform(Matrix oldTransform)
		{
			if (m_targetType == eexem.ovuwo)
			{
				m_exportWriter.ogjpa = oldTransform;
			}
			else
			{
				m_g.Transform = oldTransform;
			}
		}

		/// <summary>
		/// Draws an image into an area laid out as centred, stretched, tiled or fitted, rotated by
		/// angle about location. Nothing is drawn without an image, target or chart, or for the
		/// writer target unless the chart's dsvbc is set. A negative margin counts as zero.
		/// </summary>
		internal void DrawBitmapFill(RD.PointFloat anchor, RD.PointFloat location, RD.SizeFloat size, BitmapFill fill, double angle, float margin)
		{
			if (fill.m_image == null || m_target == null || m_chart == null)
			{
				return;
			}
			if (m_target.fvyjy == eexem.ovuwo && !m_chart.dsvbc)
			{
				return;
			}
			float areaWidth = size.Width;
			float areaHeight = size.Height;
			float imageWidth = fill.m_image.Width;
			float imageHeight = fill.m_image.Height;
			if (margin < 0f)
			{
				margin = 0f;
			}
			bool toWriter = m_targetType == eexem.ovuwo;
			switch (fill.m_enumLayout)
			{
				case BitmapFillLayout.Center:
					{
						// Centre never enlarges the image: a 200 by 100 image in a 150 by 150 area
						// with anchor 0.5 is drawn 150 by 100 at (-75,-50) plus margin.
						float drawWidth = Math.Min(imageWidth, areaWidth);
						float drawHeight = Math.Min(imageHeight, areaHeight);
						float x = -anchor.X * drawWidth + margin;
						float y = -anchor.Y * drawHeight + margin;
						Matrix oldTransform = BeginTransform(location.X, location.Y, angle);
						if (toWriter)
						{
							m_exportWriter.upjmg(fill.m_image, x, y, drawWidth, drawHeight);
						}
						else
						{
							m_g.DrawImage(fill.m_image, x, y, drawWidth, drawHeight);
						}
						EndTransform(oldTransform);
						break;
					}
				case BitmapFillLayout.Stretch:
					{
						float drawWidth = Math.Min(imageWidth, areaWidth);
						float drawHeight = Math.Min(imageHeight, areaHeight);
						float x = -anchor.X * drawWidth + margin;
						float y = -anchor.Y * drawHeight + margin;
						Matrix oldTransform = BeginTransform(location.X, location.Y, angle);
						if (toWriter)
						{
							// A smaller image is scaled by area over image size through the
							// transform and drawn at its own size; otherwise it is drawn straight
							// at the area size.
							if (imageHeight < areaHeight || imageWidth < areaWidth)
							{
								m_exportWriter.upjhx(areaWidth / imageWidth, areaHeight / imageHeight);
								m_exportWriter.upjmg(fill.m_image, x, y, imageWidth, imageHeight);
							}
							else
							{
								m_exportWriter.upjmg(fill.m_image, x, y, areaWidth, areaHeight);
							}
						}
						else
						{
							if (imageHeight < areaHeight || imageWidth < areaWidth)
							{
								m_g.ScaleTransform(areaWidth / imageWidth, areaHeight / imageHeight);
								m_g.DrawImage(fill.m_image, x, y, imageWidth, imageHeight);
							}
							else
							{
								m_g.DrawImage(fill.m_image, x, y, areaWidth, areaHeight);
							}
						}
						EndTransform(oldTransform);
						break;
					}
				case BitmapFillLayout.Tile:
					{
						int columns = 1;
						// With rotation the tile step shrinks by half a pixel and the drawn size
						// is later enlarged by one, so each tile overlaps the next by one pixel.
						if (angle != 0d)
						{
							imageWidth -= 0.5f;
							imageHeight -= 0.5f;
						}
						if (imageWidth > 0f)
						{
							// Tile counts round up: a 250 pixel area with 100 pixel tiles gives 3
							// columns.
							columns = (int)Math.Ceiling((double)areaWidth / (double)imageWidth);
						}
						int rows = 1;
						if (imageHeight > 0f)
						{
							rows = (int)Math.Ceiling((double)areaHeight / (double)imageHeight);
						}
						int triangleCount = rows * columns * 2;
						int tileCount = columns * rows;
						PointF[] tiles = new PointF[tileCount];
						int tile = 0;
						float startX = -anchor.X * areaWidth;
						float startY = -anchor.Y * areaHeight;
						if (triangleCount > 0)
						{
							for (int column = 0; column < columns; column++)
							{
								for (int row = 0; row < rows; row++)
								{
									tiles[tile].X = startX + imageWidth * column;
									tiles[tile++].Y = startY + imageHeight * row;
								}
							}
							if (angle != 0d)
							{
								imageWidth++;
								imageHeight++;
							}
							Matrix oldTransform = BeginTransform(location.X, location.Y, angle);
							for (int index = 0; index < tileCount; index++)
							{
								if (toWriter)
								{
									m_exportWriter.upjmg(fill.m_image, tiles[index].X, tiles[index].Y, imageWidth, imageHeight);
								}
								else
								{
									m_g.DrawImage(fill.m_image, tiles[index].X, tiles[index].Y, imageWidth, imageHeight);
								}
							}
							EndTransform(oldTransform);
						}
						break;
					}
				case BitmapFillLayout.Fit:
					{
						float drawWidth = Math.Min(imageWidth, areaWidth);
						float drawHeight = Math.Min(imageHeight, areaHeight);
						float x = -anchor.X * drawWidth + margin;
						float y = -anchor.Y * drawHeight + margin;
						float cropLeft = 0f;
						float cropTop = 0f;
						float cropRight = 1f;
						float cropBottom = 1f;
						// Fit crops the image to the area's aspect ratio and maps the crop onto
						// the whole area; a smaller image is also scaled through the transform
						// with the source rectangle enlarged to match.
						CalculateFitCrop(areaWidth, areaHeight, ref cropLeft, ref cropTop, ref cropRight, ref cropBottom, imageWidth, imageHeight);
						RectangleF source = new RectangleF(cropLeft * imageWidth, cropTop * imageHeight, (cropRight - cropLeft) * imageWidth, (cropBottom - cropTop) * imageHeight);
						RectangleF destination = new RectangleF(x, y, areaWidth, areaHeight);
						Image image = fill.m_image;
						bool scale = imageHeight < areaHeight || imageWidth < areaWidth;
						float scaleX = imageWidth < areaWidth ? areaWidth / imageWidth : 1f;
						float scaleY = imageHeight < areaHeight ? areaHeight / imageHeight : 1f;
						Matrix oldTransform = BeginTransform(location.X, location.Y, angle);
						if (toWriter)
						{
							if (scale)
							{
								m_exportWriter.upjhx(scaleX, scaleY);
								source.Width *= scaleX;
								source.Height *= scaleY;
							}
							m_exportWriter.upjmg(image, destination, source, GraphicsUnit.Pixel);
						}
						else
						{
							if (scale)
							{
								m_g.ScaleTransform(scaleX, scaleY);
								source.Width *= scaleX;
								source.Height *= scaleY;
							}
							m_g.DrawImage(image, destination, source, GraphicsUnit.Pixel);
						}
						EndTransform(oldTransform);
						break;
					}
			}
		}

		/// <summary>
		/// Finds the fractions of the image to keep so its aspect ratio matches the area, cropping
		/// both sides evenly. A 100 by 100 image in a 200 by 100 area keeps 0.25 to 0.75
		/// vertically; a 200 by 100 image in a 100 by 100 area keeps 0.25 to 0.75 horizontally.
		/// Fractions not cropped keep the caller's values.
		/// </summary>
		protected static void CalculateFitCrop(float areaWidth, float areaHeight, ref float left, ref float top, ref float right, ref float bottom, float imageWidth, float imageHeight)
		{
			float imageAspect = imageWidth / imageHeight;
			float areaAspect = areaWidth / areaHeight;
			if (imageAspect < areaAspect)
			{
				float scaledHeight = areaWidth / imageAspect;
				float cropY = (scaledHeight - areaHeight) / scaledHeight / 2f;
				top = cropY;
				bottom = 1f - cropY;
				return;
			}
			float scaledWidth = areaHeight * imageAspect;
			float cropX = (scaledWidth - areaWidth) / scaledWidth / 2f;
			left = cropX;
			right = 1f - cropX;
		}

		#endregion

		#region Point shapes and legend

		/// <summary>
		/// Builds a triangle list of rotated rectangles, one per point. Linear or default
		/// gradients, or equal colours, give two triangles per point; other gradients give four
		/// triangles fanning from the centre, twelve vertices per point. No brush is set here.
		/// </summary>
		internal eexkt CreateRectanglePoints(RD.PointFloat[] points, PointShapeStyle style, int[] colors)
		{
			RD.PointFloat[] vertices = null;
			int pointCount = points.Length;
			int cornerCount = 4;
			eexkt item = new eexkt(eexkt.gquub.ywqyi);
			RD.PointFloat[] corners = new RD.PointFloat[cornerCount];
			float halfWidth = (float)(style.m_dWidth / 2d);
			float halfHeight = (float)(style.m_dHeight / 2d);
			corners[0].X = halfWidth;
			corners[0].Y = -halfHeight;
			corners[1].X = halfWidth;
			corners[1].Y = halfHeight;
			corners[2].X = -halfWidth;
			corners[2].Y = halfHeight;
			corners[3].X = -halfWidth;
			corners[3].Y = -halfHeight;
			for (int index = 0; index < cornerCount; index++)
			{
				corners[index] = MathRoutines.sdayr(corners[index], -style.m_dAngle);
			}
			if (style.m_enumGradientFill == GradientFillPoint.Linear || style.m_enumGradientFill == default(GradientFillPoint) || style.qqfdz == style.qqfea)
			{
				int[] cornerOrder = new int[] { 3, 0, 2, 0, 1, 2 };
				vertices = new RD.PointFloat[points.Length * cornerOrder.Length];
				int vertex = 0;
				for (int index = 0; index < pointCount; index++)
				{
					for (int corner = 0; corner < cornerOrder.Length; corner++)
					{
						vertices[vertex].X = points[index].X + corners[cornerOrder[corner]].X;
						vertices[vertex].Y = points[index].Y + corners[cornerOrder[corner]].Y;
						vertex++;
					}
				}
			}
			else
			{
				vertices = new RD.PointFloat[pointCount * cornerCount * 3];
				int vertex = 0;
				for (int index = 0; index < pointCount; index++)
				{
					for (int corner = 0; corner < cornerCount; corner++)
					{
						vertices[vertex].X = points[index].X;
						vertices[vertex].Y = points[index].Y;
						vertex++;
						vertices[vertex].X = points[index].X + corners[corner].X;
						vertices[vertex].Y = points[index].Y + corners[corner].Y;
						vertex++;
						int nextCorner = corner + 1;
						if (corner == cornerCount - 1)
						{
							nextCorner = 0;
						}
						vertices[vertex].X = points[index].X + corners[nextCorner].X;
						vertices[vertex].Y = points[index].Y + corners[nextCorner].Y;
						vertex++;
					}
				}
			}
			item.ihopb(vertices);
			return item;
		}

		/// <summary>
		/// Every point carries its own colour, which the ywqyf case of Draw reads point by point.
		/// </summary>
		internal eexkt CreateColoredPoints(RD.PointFloat[] points, RD.ColorRD[] colors)
		{
			eexkt item = new eexkt(eexkt.gquub.ywqyf);
			if (points != null)
			{
				item.ihopc(points, colors);
			}
			return item;
		}

		/// <summary>
		/// Legend lines use a fixed width of 2 and derive dash lengths from the legend length in
		/// pen widths. Length 30 with Dash gives 30 / 3 / 2 = 5, so dashes and gaps are 10 pixels.
		/// </summary>
		internal eexkt CreateLegendLine(int length, RD.PointFloat[] points, LineStyle lineStyle)
		{
			if (points == null || points.Length < 2)
			{
				return null;
			}
			eexkt item = new eexkt(eexkt.gquub.ywqyh);
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(lineStyle.qqfef));
			item.bywak.Width = 2f;
			item.bywak.DashStyle = DashStyle.Custom;
			ApplyLineCaps(item.bywak, false);
			int dash = 0;
			switch (lineStyle.m_enumPattern)
			{
				case LinePattern.Solid:
					item.bywak.DashStyle = DashStyle.Solid;
					break;
				case LinePattern.Dash:
					dash = (int)Math.Round(length / 3d / item.bywak.Width);
					item.bywak.DashPattern = new float[] { dash, dash };
					break;
				case LinePattern.DashDot:
					dash = (int)Math.Round(length / 2.4 / item.bywak.Width);
					item.bywak.DashPattern = new float[] { dash, dash, 2f / item.bywak.Width, dash };
					break;
				case LinePattern.Dot:
					dash = (int)Math.Round(length / 5d / item.bywak.Width);
					item.bywak.DashPattern = new float[] { dash, dash };
					break;
				case LinePattern.SmallDot:
					dash = (int)Math.Round(length / 7d / item.bywak.Width);
					item.bywak.DashPattern = new float[] { dash, dash };
					break;
			}
			item.ihopb(points);
			return item;
		}

		#endregion

		#region Stencil and multi series

		/// <summary>
		/// Stencils are not used with GDI+; the stencil methods below do nothing, and clip-out
		/// areas go into the exclude path instead.
		/// </summary>
		internal bool SupportsStencil()
		{
			return false;
		}

		internal void SetStencilEnabled(bool enabled)
		{
		}

		internal void SetMultiSeriesData(RD.ColorRD[] colors, float[][] values)
		{
			m_multiSeriesColors = colors;
			m_multiSeriesValues = values;
		}

		internal void ResetStencil()
		{
		}

		internal void ClearStencil(RD.ColorRD color)
		{
		}

		/// <summary>
		/// Data that is not an eexkt arrives as null and AddItemToPath ignores it.
		/// </summary>
		internal void AddClipOutArea(RE.DrawData data)
		{
			if (data == null)
			{
				return;
			}
			AddItemToPath(m_gdiPathClipOut, data as eexkt);
		}

		internal void SetRenderState(RD.RenderState state, Cull cull)
		{
		}

		/// <summary>
		/// Draws the prepared line of each series, or only seriesIndex when it is zero or more.
		/// Each line is clipped to its series rectangle and, when a clip area exists, to the fill
		/// minus that area. Lines are drawn without disposal so the next frame can reuse them.
		/// </summary>
		internal void DrawMultiSeries(RE.DrawData data, RD.MultiSeriesCommonProperties properties, bool clipBeforeStencil, int seriesIndex)
		{
			eexku multiSeries = data as eexku;
			if (multiSeries == null)
			{
				return;
			}
			int seriesCount = properties.Color.Length;
			int first = 0;
			int last = seriesCount - 1;
			if (0 <= seriesIndex)
			{
				first = seriesIndex;
				last = first;
			}
			for (int index = first; index <= last; index++)
			{
				RD.RectangleRD clipRect = properties.ClipRects[index];
				// Order matters on a Graphics: SetClip with a rectangle replaces the whole clip,
				// so when clipBeforeStencil is false the rectangle set last replaces the path clip
				// applied before it.
				if (clipBeforeStencil)
				{
					SetClipRectangle(clipRect);
				}
				if (properties.ClipAreas != null && properties.ClipAreas[index] != null)
				{
					ClearStencil(properties.StencilClearColor);
					ResetClipPaths();
					AddClipArea(properties.Fill as eexkt);
					AddClipOutItem(properties.ClipAreas[index] as eexkt);
					ApplyClipPaths();
				}
				if (!clipBeforeStencil)
				{
					SetClipRectangle(clipRect);
				}
				Draw(multiSeries.bywav[index], false);
			}
		}

		/// <summary>
		/// Fills bar rectangles read from a ring buffer, for all series or just seriesIndex. The
		/// scaling entries are, in order: min X, X scale, X offset, min Y, Y scale, Y offset, start
		/// index, count and fixed size. A value maps to (value − min) × scale + offset.
		/// </summary>
		internal void DrawBarSeries(List<double[,]> rectangleSets, List<RD.ColorRD> colors, List<double[]> scaling, List<RD.RectType[]> rectTypes, List<RD.RectangleRD> clipRects, List<RE.DrawData> clipAreas, RD.ColorRD stencilClearColor, RE.DrawData clipFill, ref RE.DrawData result, bool clipBeforeStencil, int seriesIndex)
		{
			if (rectangleSets == null || rectangleSets.Count < 1)
			{
				return;
			}
			int first = 0;
			int last = rectangleSets.Count - 1;
			if (0 <= seriesIndex)
			{
				first = seriesIndex;
				last = first;
			}
			for (int series = first; series <= last; series++)
			{
				RD.RectangleRD clipRect = clipRects[series];
				double[,] rectangles = rectangleSets[series];
				int rectangleCount = rectangles.GetLength(0);
				RD.ColorRD color = colors[series];
				double minX = scaling[series][0];
				double scaleX = scaling[series][1];
				double offsetX = scaling[series][2];
				double minY = scaling[series][3];
				double scaleY = scaling[series][4];
				double offsetY = scaling[series][5];
				float fixedSize = (float)scaling[series][8];
				int startIndex = (int)scaling[series][6];
				int count = (int)scaling[series][7];
				RD.RectangleRD rect = default(RD.RectangleRD);
				for (int index = 0; index < count; index++)
				{
					// Indexes past the end wrap around once, as in a ring buffer.
					int rectIndex = index + startIndex;
					if (rectangleCount <= rectIndex)
					{
						rectIndex -= rectangleCount;
					}
					double x1 = rectangles[rectIndex, 0];
					double y1 = rectangles[rectIndex, 1];
					double x2 = rectangles[rectIndex, 2];
					double y2 = rectangles[rectIndex, 3];
					float left, right, bottom, top;
					switch (rectTypes[series][rectIndex])
					{
						case RectTypeFixedHeightStart:
							left = (float)((x1 - minX) * scaleX + offsetX);
							right = (float)((x2 - minX) * scaleX + offsetX);
							// The sign of the Y scale tells which data end the fixed-height bar
							// grows from, so a flipped axis still keeps the bar on the same data
							// end.
							if (0d < scaleY)
							{
								top = (float)(offsetY + (y1 - minY) * scaleY);
								bottom = top + fixedSize;
							}
							else
							{
								bottom = (float)(offsetY + (y2 - minY) * scaleY);
								top = bottom - fixedSize;
							}
							break;
						case RectTypeFixedHeightEnd:
							left = (float)((x1 - minX) * scaleX + offsetX);
							right = (float)((x2 - minX) * scaleX + offsetX);
							if (0d < scaleY)
							{
								bottom = (float)(offsetY + (y2 - minY) * scaleY);
								top = bottom - fixedSize;
							}
							else
							{
								top = (float)(offsetY + (y1 - minY) * scaleY);
								bottom = top + fixedSize;
							}
							break;
						default:
							top = (float)(offsetY + (y1 - minY) * scaleY);
							bottom = (float)(offsetY + (y2 - minY) * scaleY);
							left = (float)((x1 - minX) * scaleX + offsetX);
							// A zero-width X range becomes a bar of fixedSize centred on x1: x1 5,
							// min 0, scale 10, offset 50 and fixedSize 8 give 96 to 104.
							if (x1 == x2)
							{
								left -= fixedSize / 2f;
								right = left + fixedSize;
							}
							else
							{
								left = (float)((x1 - minX) * scaleX + offsetX);
								right = (float)((x2 - minX) * scaleX + offsetX);
							}
							break;
					}
					rect.X = left;
					rect.Y = top;
					rect.Width = right - left;
					rect.Height = bottom - top;
					// Reversed edges are swapped and a zero size becomes 1: left 30 and right 20
					// give X 20 and width 10.
					if (rect.Width <= 0f)
					{
						rect.X = rect.Right;
						if (left == right)
						{
							rect.Width = 1f;
						}
						else
						{
							rect.Width = left - right;
						}
					}
					if (rect.Height <= 0f)
					{
						rect.Y = rect.Bottom;
						if (top == bottom)
						{
							rect.Height = 1f;
						}
						else
						{
							rect.Height = top - bottom;
						}
					}
					// Clipping is set up again for every rectangle, because FillRectangle draws
					// each one on its own.
					if (clipBeforeStencil)
					{
						SetClipRectangle(clipRect);
					}
					if (clipAreas[series] != null)
					{
						ResetClipPaths();
						AddClipArea(clipFill as eexkt);
						AddClipOutItem(clipAreas[series] as eexkt);
						ApplyClipPaths();
					}
					if (!clipBeforeStencil)
					{
						SetClipRectangle(clipRect);
					}
					FillRectangle(rect, color);
				}
			}
		}

		/// <summary>
		/// Reuses the eexku in data when there is one, otherwise disposes the old data and creates
		/// one. Only when RequireRefresh is set is each series line rebuilt from sample blocks,
		/// else an XY array, else XY blocks, in that order of preference.
		/// </summary>
		internal void CreateMultiSeries(ref RE.DrawData data, double[][,] xySeries, float[][][] sampleBlocks, double[][][,] xyBlocks, RD.MultiSeriesCommonProperties properties, eexgh scaling)
		{
			eexku multiSeries = data as eexku;
			if (multiSeries == null)
			{
				if (data != null)
				{
					data.Dispose();
				}
				multiSeries = new eexku(xySeries, sampleBlocks, xyBlocks, properties);
				data = multiSeries;
			}
			else
			{
				multiSeries.osprz(xySeries, sampleBlocks, xyBlocks, properties);
			}
			int seriesCount = properties.Color.Length;
			if (properties.RequireRefresh)
			{
				for (int series = 0; series < seriesCount; series++)
				{
					eexkt line = new eexkt(eexkt.gquub.ywqyh);
					if (sampleBlocks[series] != null)
					{
						PointFloat[] samplePoints = new PointFloat[properties.PointCount[series]];
						int pointIndex = 0;
						// Blocks are read as a ring from AllStartIndex, wrapping to 0, for the
						// count given by CalculateCountBetweenIndexes; a null block ends the read
						// early and the array is trimmed to the points filled.
						int blockIndex = properties.AllStartIndex[series];
						int blockCount = sampleBlocks[series].GetLength(0);
						int usedBlocks = RE.Tools.CalculateCountBetweenIndexes(blockIndex, properties.NewEndIndex[series], blockCount);
						double firstTimeStamp = m_chart.m_viewXY.m_listSampleDataBlockSeries[series].m_dFirstSampleTimeStamp;
						double samplingFrequency = m_chart.m_viewXY.m_listSampleDataBlockSeries[series].m_dSamplingFrequency;
						for (int block = 0; block < usedBlocks; block++)
						{
							if (sampleBlocks[series][blockIndex] == null)
							{
								break;
							}
							for (int sample = 0; sample < sampleBlocks[series][blockIndex].Length; sample++)
							{
								// Sample X is the first timestamp plus index over sampling
								// frequency: first 2.0, 100 Hz and index 50 give 2.5.
								samplePoints[pointIndex].X = (float)(firstTimeStamp + pointIndex / samplingFrequency);
								samplePoints[pointIndex].Y = sampleBlocks[series][blockIndex][sample];
								pointIndex++;
							}
							blockIndex++;
							if (blockCount <= blockIndex)
							{
								blockIndex = 0;
							}
						}
						Array.Resize<PointFloat>(ref samplePoints, pointIndex);
						CreateSeriesFromSamples(properties, scaling, multiSeries, seriesCount, series, line, samplePoints);
					}
					else if (xySeries[series] != null)
					{
						// The XY array supplies RenderCount / 2 points.
						int pointCount = properties.RenderCount[series] / 2;
						PointDouble2D[] xyPoints = new PointDouble2D[pointCount];
						for (int index = 0; index < pointCount; index++)
						{
							xyPoints[index].X = xySeries[series][index, 0];
							xyPoints[index].Y = xySeries[series][index, 1];
						}
						CreateSeriesFromPoints(properties, scaling, multiSeries, seriesCount, series, line, xyPoints);
					}
					else if (xyBlocks[series] != null)
					{
						PointDouble2D[] xyPoints = new PointDouble2D[properties.PointCount[series]];
						int pointIndex = 0;
						int blockIndex = properties.AllStartIndex[series];
						int blockCount = xyBlocks[series].GetLength(0);
						for (int usedBlocks = RE.Tools.CalculateCountBetweenIndexes(blockIndex, properties.NewEndIndex[series], blockCount), block = 0; block < usedBlocks; block++)
						{
							if (xyBlocks[series][blockIndex] == null)
							{
								break;
							}
							for (int sample = 0; sample < xyBlocks[series][blockIndex].GetLength(0); sample++)
							{
								xyPoints[pointIndex].X = xyBlocks[series][blockIndex][sample, 0];
								xyPoints[pointIndex].Y = xyBlocks[series][blockIndex][sample, 1];
								pointIndex++;
							}
							blockIndex++;
							if (blockCount <= blockIndex)
							{
								blockIndex = 0;
							}
						}
						Array.Resize<PointDouble2D>(ref xyPoints, pointIndex);
						CreateSeriesFromPoints(properties, scaling, multiSeries, seriesCount, series, line, xyPoints);
					}
				}
			}
		}

		/// <summary>
		/// Maps samples into the series' segment through lfmyj, optionally clamps Y to the segment,
		/// and makes a round-joined pen in the series colour and width. The previous line's pen and
		/// brush are released before the new line takes its place.
		/// </summary>
		private void CreateSeriesFromSamples(RD.MultiSeriesCommonProperties properties, eexgh scaling, eexku multiSeries, int seriesCount, int series, eexkt line, PointFloat[] samplePoints)
		{
			float segmentTop = scaling.jtxcu[series];
			float segmentHeight = scaling.jtxcv[series];
			RD.PointFloat[] screenPoints = m_chart.m_viewXY.lfmyj(samplePoints, segmentTop, segmentHeight, scaling.jtxcw[series], scaling.jtxcx[series], scaling.jtxcy[series], scaling.jtxcz[series]);
			if (scaling.jtxda[series] == LimitYToSegment.ClampToSegment)
			{
				float segmentBottom = segmentTop + segmentHeight;
				for (int index = 0; index < screenPoints.Length; index++)
				{
					if (screenPoints[index].Y < segmentTop)
					{
						screenPoints[index].Y = segmentTop;
					}
					else if (segmentBottom < screenPoints[index].Y)
					{
						screenPoints[index].Y = segmentBottom;
					}
				}
			}
			line.ihopb(screenPoints);
			line.bywak = new Pen(Color.FromArgb(properties.Color[series].Color), (float)properties.LineWidth[series]);
			line.bywak.LineJoin = LineJoin.Round;
			DisposeItem(multiSeries.bywav[series]);
			multiSeries.bywav[series] = line;
		}

		/// <summary>
		/// Same as CreateSeriesFromSamples but maps XY points through lfmyl into a preallocated
		/// array.
		/// </summary>
		private void CreateSeriesFromPoints(RD.MultiSeriesCommonProperties properties, eexgh scaling, eexku multiSeries, int seriesCount, int series, eexkt line, PointDouble2D[] xyPoints)
		{
			float segmentTop = scaling.jtxcu[series];
			float segmentHeight = scaling.jtxcv[series];
			RD.PointFloat[] screenPoints = new RD.PointFloat[xyPoints.Length];
			m_chart.m_viewXY.lfmyl(0, xyPoints, segmentTop, segmentHeight, scaling.jtxcw[series], scaling.jtxcx[series], scaling.jtxcy[series], scaling.jtxcz[series], ref screenPoints);
			if (scaling.jtxda[series] == LimitYToSegment.ClampToSegment)
			{
				float segmentBottom = segmentTop + segmentHeight;
				for (int index = 0; index < screenPoints.Length; index++)
				{
					if (screenPoints[index].Y < segmentTop)
					{
						screenPoints[index].Y = segmentTop;
					}
					else if (segmentBottom < screenPoints[index].Y)
					{
						screenPoints[index].Y = segmentBottom;
					}
				}
			}
			line.ihopb(screenPoints);
			line.bywak = new Pen(Color.FromArgb(properties.Color[series].Color), (float)properties.LineWidth[series]);
			line.bywak.LineJoin = LineJoin.Round;
			DisposeItem(multiSeries.bywav[series]);
			multiSeries.bywav[series] = line;
		}

		#endregion

		#region Cursor shapes

		/// <summary>
		/// Cursor shapes come from RenderingEngineBase as an outline with flags; the used vertices,
		/// moved to each point, form line segments drawn with a pen and brush in the first style
		/// colour.
		/// </summary>
		private static void CreateSidebandCursor(RD.PointFloat[] points, eexgf style, eexkt item)
		{
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywaj = eexkt.gquub.ywqyg;
			SharpDX.Vector2[] shape;
			bool[] used;
			RE.RenderingEngineBase.CreateSidebandCursorCommon((float)style.yddpj, (float)style.yddpk, (float)style.yddpr, out shape, out used);
			PointFloat[] vertices = OffsetShapePoints(points, shape, used);
			item.ihopa(vertices);
		}

		private static void CreateActiveSidebandCursor(RD.PointFloat[] points, eexgf style, eexkt item)
		{
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywaj = eexkt.gquub.ywqyg;
			SharpDX.Vector2[] shape;
			bool[] used;
			RE.RenderingEngineBase.CreateActiveSidebandCursorCommon((float)style.yddpj, (float)style.yddpk, (float)style.yddpr, out shape, out used);
			PointFloat[] vertices = OffsetShapePoints(points, shape, used);
			item.ihopa(vertices);
		}

		private void CreateHarmonicCursor(RD.PointFloat[] points, eexgf style, eexkt item)
		{
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywaj = eexkt.gquub.ywqyg;
			SharpDX.Vector2[] shape;
			bool[] used;
			RE.RenderingEngineBase.CreateHarmonicCursorCommon((float)style.yddpj, (float)style.yddpk, (float)style.yddpr, out shape, out used);
			PointFloat[] vertices = OffsetShapePoints(points, shape, used);
			item.ihopa(vertices.ToArray());
		}

		private static void CreateBasicCursor(RD.PointFloat[] points, eexgf style, eexkt item)
		{
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywaj = eexkt.gquub.ywqyg;
			SharpDX.Vector2[] shape;
			bool[] used;
			RE.RenderingEngineBase.CreateBasicCursorCommon((float)style.yddpj, (float)style.yddpk, (float)style.yddpr, out shape, out used);
			PointFloat[] vertices = OffsetShapePoints(points, shape, used);
			item.ihopa(vertices);
		}

		private static void CreateTailedCursor(RD.PointFloat[] points, eexgf style, eexkt item)
		{
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywaj = eexkt.gquub.ywqyg;
			SharpDX.Vector2[] shape;
			bool[] used;
			RE.RenderingEngineBase.CreateTailedCursorCommon((float)style.yddpj, (float)style.yddpk, (float)style.yddpr, out shape, out used);
			PointFloat[] vertices = OffsetShapePoints(points, shape, used);
			item.ihopa(vertices);
		}

		private static void CreateTailedActiveCursor(RD.PointFloat[] points, eexgf style, eexkt item)
		{
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywaj = eexkt.gquub.ywqyg;
			SharpDX.Vector2[] shape;
			bool[] used;
			RE.RenderingEngineBase.CreateTailedActiveCursorCommon((float)style.yddpj, (float)style.yddpk, (float)style.yddpr, out shape, out used);
			PointFloat[] vertices = OffsetShapePoints(points, shape, used);
			item.ihopa(vertices);
		}

		private static void CreateBasicActiveCursor(RD.PointFloat[] points, eexgf style, eexkt item)
		{
			item.bywal = new SolidBrush(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywak = new Pen(ExtensionsClass.ToWinFormsColor(style.yddpl));
			item.bywaj = eexkt.gquub.ywqyg;
			SharpDX.Vector2[] shape;
			bool[] used;
			RE.RenderingEngineBase.CreateBasicActiveCursorCommon((float)style.yddpj, (float)style.yddpk, (float)style.yddpr, out shape, out used);
			PointFloat[] vertices = OffsetShapePoints(points, shape, used);
			item.ihopa(vertices);
		}

		/// <summary>
		/// Copies only the shape vertices flagged as used, translated to each point, and trims the
		/// array to the copied count: 2 points and a 6-vertex shape with 4 used give 8 vertices.
		/// </summary>
		private static PointFloat[] OffsetShapePoints(RD.PointFloat[] points, SharpDX.Vector2[] shape, bool[] used)
		{
			int pointCount = points.Length;
			int shapeCount = shape.Length;
			PointFloat[] vertices = new PointFloat[pointCount * shapeCount];
			int vertex = 0;
			for (int index = 0; index < pointCount; index++)
			{
				for (int shapeIndex = 0; shapeIndex < shapeCount; shapeIndex++)
				{
					if (used[shapeIndex])
					{
						vertices[vertex].X = points[index].X + shape[shapeIndex].X;
						vertices[vertex].Y = points[index].Y + shape[shapeIndex].Y;
						vertex++;
					}
				}
			}
			Array.Resize<PointFloat>(ref vertices, vertex);
			return vertices;
		}

		#endregion
	}
}
