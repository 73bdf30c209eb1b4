/*
 * Implements the chart rendering-engine interface on top of a GDI device and context pair that the
 * constructor creates and Dispose drops. Most interface members have empty bodies, return fixed
 * values or throw NotSupportedException. The working paths turn chart requests into GdiDrawData
 * objects (lines, shape lists, rectangles, triangles, arc and ring sectors) through GdiDevice
 * factory methods, then draw, stencil, clear or dispose them through that same device. A frame is
 * bracketed by StartDrawingFrame and EndDrawingFrame, and EndDrawingFrame presents the device and
 * counts the frame. Surface-map state (render mode, offset, back color, output size) is cached in
 * fields and reapplied to the device's drawing objects by UpdateGdiPaintOverride whenever the
 * mode, offset, file name or size changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
using SharpDX;
using SharpDX.Mathematics.Interop;

namespace Arction.RenderingEngineGDI
{
	/// <summary> 
    /// GDI Graphics Rendering engine implementation.
	/// </summary> 
	[Serializable]
	[System.ComponentModel.Description("GDI Rendering engine for LightningChart.")]
	[Export(typeof(IRenderingEngine))]
	internal class RenderingEngineGDI : IRenderingEngine, IDisposable
    {
        //! \cond doxygen_includes_all_code
        bool m_bAllowClipOptimization = true;
        /// <summary>
        /// Device that this class forwards drawing, stencil, clear, text and present calls to.
        /// Dispose sets it to null, after which members that use it throw NullReferenceException.
        /// </summary>
        GdiDevice m_Device = null;
        /// <summary>
        /// Holds the render mode and the output file name. The device is built from it, and the
        /// GDIType and fileName properties read and write it directly.
        /// </summary>
        GdiContext m_Context = null;
        /// <summary>
        /// Set to true only by the constructor, after both GDI objects exist; Dispose resets it,
        /// and Usable requires it.
        /// </summary>
        private bool m_bInitOK = false;
		/// <summary>
		/// Set at the very start of Dispose and never cleared again, so Usable turns false before
		/// any resource is released and stays false.
		/// </summary>
		private volatile bool m_bDisposing = false; // Are we within the Dispose method.
		/// <summary>
		/// Set as the final step of Dispose; together with the two flags above it decides Usable.
		/// </summary>
		private bool m_bDisposed = false;

        /// <summary>
        /// Translation applied to the device's drawing objects in TileToSurface mode. Like the
        /// other cached map fields, it is excluded from serialization.
        /// </summary>
        [NonSerialized]
        private PointFloat m_MapSurfaceOffset;

        /// <summary>
        /// Back color used to clear the device when the mode is not TileToSurface. It starts as
        /// black in the ABGR packing produced by SharpDX Color.
        /// </summary>
        [NonSerialized]
        private int m_MapSurfaceBackColor = Color.Black.ToAbgr();

        /// <summary>
        /// Last size passed to ResetDevice. It starts as the default rectangle, so the first call
        /// with any non-zero width or height counts as a change.
        /// </summary>
        [NonSerialized]
        private RectangleRD m_LastSize;

        /// <summary>
        /// Owns the images registered by CreateTexture. The integer IDs it hands out are later used
        /// by MakeShapeListDrawData to fetch the image for bitmap point shapes, and the container
        /// is disposed together with the engine.
        /// </summary>
        private DisposableContainer<TextureImage> m_TextureUVContainer = new DisposableContainer<TextureImage>();

        /// <summary>
        /// Completed-frame counter: EndDrawingFrame increments it, and Initialize and Dispose reset
        /// it to 0.
        /// </summary>
        private uint m_uiFrameCount = 0;

        /// <summary>
        /// Cleared by StartDrawingFrame and set again by EndDrawingFrame once the device has
        /// presented.
        /// </summary>
        bool m_bFlushedSinceStart = true;

        /// <summary>
        /// One full turn in radians, the modulus used to normalize arc and sector sweeps.
        /// </summary>
        private static double m_2PI = 2.0 * Math.PI;

        /// <summary>
        /// Both GDI objects share the chart instance passed in here. If either constructor throws,
        /// no engine object is produced.
        /// </summary>
        internal RenderingEngineGDI(Arction.Wpf.ChartingMVVM.LightningChart chart, GdiRenderMode gdiType, string fileName)
        {
            m_Context = new GdiContext(chart, gdiType, fileName);
            // The order of construction matters: GdiDevice receives the context that was built on
            // the previous step.
            m_Device = new GdiDevice(m_Context, chart);
            // Marks the engine usable.
            m_bInitOK = true;
        }

        /// <summary>
        /// Public entry of the dispose pattern: finalization is suppressed first and then managed
        /// resources are released. A second call does no harm in the shown code, because the
        /// container and device references are null by then and each is null-checked before being
        /// disposed.
        /// </summary>
        public void Dispose()
		{
            GC.SuppressFinalize(this);
			Dispose(true);
		}

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="bDisposeManagedResources">True if disposing managed resources NOT from within finalizer.</param>
        private void Dispose(bool bDisposeManagedResources)
		{
			// Raised first, so Usable and IsDisposing already report the engine as going away
			// while the device and textures are still being torn down.
			m_bDisposing = true;
            // The texture container and the device are disposed only on this branch; in this class
            // the private overload is only ever called with true.
            if (bDisposeManagedResources)
            {
                //Managed.
                if (m_TextureUVContainer != null)
                {
				    m_TextureUVContainer.Dispose();
                }
                if (m_Device != null)
                {
                    m_Device.Dispose();
                }
            }
            //Unmanaged
            m_TextureUVContainer = null;
            m_uiFrameCount = 0;
            // The context reference is dropped without a Dispose call. From here on, any member
            // that reads m_Context or m_Device, such as fileName or Clear, throws
            // NullReferenceException.
            m_Context = null;
			m_Device = null;
            m_bInitOK = false;
			m_bDisposed = true; //Last thing, so that if code isn't thread safe still can't get exceptions :P
		}

        public bool AllowClipOptimization
        {
            get { return m_bAllowClipOptimization; }
            set
            {
                // Equal values return early, so the device only sees real changes. The value
                // compared is the engine's cached field, not the device's own setting.
                if (m_bAllowClipOptimization == value) { return; }
                m_bAllowClipOptimization = value;
                // The null check covers use after Dispose: the setter then still updates the field
                // but has no device to forward the value to.
                if (m_Device != null)
                {
                    m_Device.AllowClipOptimization = value;
                }
            }
        }
        
        public bool Usable
		{
			get
			{
				// Any one of three states makes the engine unusable: not yet built, in the middle
				// of Dispose, or already disposed. IsValidDevice returns this same value.
				return m_bInitOK && !m_bDisposing && !m_bDisposed;
			}
		}
        
        public string fileName
        {
            get
            {
                // Reads straight from the context, so this throws NullReferenceException after
                // Dispose.
                return m_Context.FileName;
            }
            set
            {
                // String inequality here is ordinal. Setting the same name again does nothing,
                // while any change discards the device's render targets so that the next frame
                // rebuilds them for the new output.
                if (m_Context.FileName != value)
                {
                    m_Context.FileName = value;
                    m_Device.DiscardRenderTargets();
                }
            }
        }

        internal GdiRenderMode GDIType
        {
            // The mode is stored on the context, which the device was built from.
            get { return m_Context.GdiType; }
            set
            {
                // Setting the same mode returns early, except for TileToSurface, which re-runs the
                // discard and the transform update even when unchanged. Assigning TileToSurface
                // twice therefore reapplies the surface offset both times.
                if (m_Context.GdiType == value && m_Context.GdiType != GdiRenderMode.TileToSurface) { return; }
                m_Context.GdiType = value;
                m_Device.DiscardRenderTargets();
                // This must follow the discard, so that the current targets get the mode-specific
                // offset or clear.
                UpdateGdiPaintOverride();
            }
        }

        internal int CachedMapSurfaceBackColor
        {
            get { return m_MapSurfaceBackColor; }
            set
            {
                // The setter only stores the value. It takes effect on the next
                // UpdateGdiPaintOverride in a mode other than TileToSurface, for instance from
                // ResetDevice, FlushMapUsingSurface or a mode change.
                if (m_MapSurfaceBackColor == value) { return; }
                m_MapSurfaceBackColor = value;
            }
        }

        internal PointFloat CachedMapOffsetWithSurface
        {
            get { return m_MapSurfaceOffset; }
            set
            {
                // There is no equality check: every assignment reapplies the offset through
                // UpdateGdiPaintOverride, even when the value is the same.
                m_MapSurfaceOffset = value;
                UpdateGdiPaintOverride();
            }
        }

        public void SetPrimitiveVerticesPalettedByValue(bool verticesPaletted)
        {

        }

        /// <summary>
        /// Aligns the device's two drawing objects with the cached map state. In TileToSurface mode
        /// both are shifted by m_MapSurfaceOffset; in any other mode the device is cleared with the
        /// cached back color and both offsets are removed. Each object is null-checked separately,
        /// so either one may be absent.
        /// </summary>
        private void UpdateGdiPaintOverride()
        {
            if (m_Context.GdiType == GdiRenderMode.TileToSurface)
            {
                if (m_Device.m_g2d != null)
                {
                    // The transform is replaced with a new identity matrix before translating, so
                    // repeated calls do not accumulate. An offset of (10, 5) applied twice still
                    // yields a translation of (10, 5).
                    m_Device.m_g2d.Transform = new System.Drawing.Drawing2D.Matrix();
                    m_Device.m_g2d.TranslateTransform(m_MapSurfaceOffset.X, m_MapSurfaceOffset.Y);
                }
                if (m_Device.m_g2dColored != null)
                {
                    // The colored drawing object gets the same offset through its own SetOshift
                    // call, keeping both objects aligned.
                    m_Device.m_g2dColored.SetOshift(m_MapSurfaceOffset.X, m_MapSurfaceOffset.Y);
                }
            }
            else
            {
                // Clearing happens before the transforms are reset, and it happens even when
                // neither drawing object exists.
                m_Device.Clear(m_MapSurfaceBackColor);
                if (m_Device.m_g2d != null)
                {
                    m_Device.m_g2d.ResetTransform();
                }
                if (m_Device.m_g2dColored != null)
                {
                    m_Device.m_g2dColored.ClearOshift();
                }
            }
        }

        /// <summary>
        /// Discards the render targets and reapplies the map offset or clear. These are the same
        /// two steps that a mode change, a file name change or a size change performs.
        /// </summary>
        internal void FlushMapUsingSurface()
        {
            m_Device.DiscardRenderTargets();
            UpdateGdiPaintOverride();
        }

        // =========
        // CALLBACKS
        // =========
        public event EventHandler DeviceCreated;
        public event EventHandler DeviceDestroyed;
        public event EventHandler DeviceLost;
        public event EventHandler DeviceReset;
        public event RenderingEngineBase.EngineMessageHandler EngineMessage;

        // ===================================================
        // Gets LineStyle using same intefaces as the DX engines.
        // ===================================================
        private Arction.Wpf.ChartingMVVM.LineStyle GetLineStyle(LineAntialias eLineAntialias, int iColor, LinePattern enumPattern, int iPatternScale, float fLineWidth)
        {
            // The style has no parent chart node; it only carries the line parameters into the
            // device's line builders, with the packed int color converted to a WPF media color.
            Arction.Wpf.ChartingMVVM.LineStyle geometryLineParameters = new Arction.Wpf.ChartingMVVM.LineStyle((Arction.Wpf.ChartingMVVM.IChartNode)null);

            // How the line is antialiased. 
            geometryLineParameters.AntiAliasing = eLineAntialias;

            // Its color.
            geometryLineParameters.Color = GdiConversions.ToMediaColor(iColor);

            // Whether the line has dashes or not.
            geometryLineParameters.Pattern = enumPattern;

            // The scale of the line when dashed.
            geometryLineParameters.PatternScale = iPatternScale;

            // The line width.
            geometryLineParameters.Width = fLineWidth;

            return geometryLineParameters;
        }

        /// <summary>
        /// Samples an arc as a point list for a polyline. It returns null when the radius is below
        /// 1 or when the point count falls outside 1 to 20000. Y is subtracted from the center, so
        /// increasing angles turn counterclockwise on a screen whose Y axis grows downward.
        /// </summary>
        protected PointFloat[] CreateArc(PointFloat xyPointCenter, double dRadiusP, double dStartAngleP = 0d, double dEndAngleP = 0d)
        {
            // check radius
            if (dRadiusP < 1)
                return null;

            // Normalize angles
			double dStartAngle = dStartAngleP;
			double dEndAngle = dEndAngleP;
			bool bMakeFullCircle = false;
			// C# % keeps the sign of the dividend, so a reversed sweep stays negative and the
			// points then run clockwise. A remainder of about 0, from equal angles or a whole
			// number of turns, is taken to mean a full circle.
			double dAngleDif = (dEndAngle - dStartAngle) % m_2PI;
			// The second test catches a remainder that rounding leaves just below 2π.
			if (Math.Abs(dAngleDif) < 0.00001 || Math.Abs(dAngleDif - m_2PI) < 0.00001) // check whether left equals right
			{
				dAngleDif = m_2PI;
				bMakeFullCircle = true;
			}
			// Limit number of points
            int iNumPoints = (int)Math.Abs(dAngleDif * dRadiusP / Math.Sqrt(2.0 * dRadiusP));
            // The count is |sweep|·r/√(2r), which equals |sweep|·√(r/2), so it grows with the
            // square root of the radius. A full circle of radius 50 gets 2π·5 ≈ 31 points and one
            // of radius 2 gets 6. A quarter arc of radius 1 gives 1.57·0.707 ≈ 1, the smallest
            // count accepted. A full circle first exceeds 20000 at a radius of about 2·10^7.
            if (iNumPoints < 1)
                return null;
            else if (iNumPoints > 20000)
                return null;

            // Calculate points
			PointFloat[] sgcbufferPoints = new PointFloat[iNumPoints+1];
            float fCenterX = xyPointCenter.X;
            float fCenterY = xyPointCenter.Y;
            double dAngle = dStartAngle;
            float fcos = (float)Math.Cos(dAngle);
            float fsin = (float)Math.Sin(dAngle);
            float fx = (float)(fCenterX + fcos * dRadiusP);
            float fy = (float)(fCenterY - fsin * dRadiusP);
            // Step between points, negative for a clockwise sweep. For a quarter arc of radius 50
            // there are 7 points and the step is π/14, so the 8 slots hold angles 0 through
            // exactly π/2.
            double dAngleDelta = dAngleDif / iNumPoints;
			// An open arc fills all iNumPoints+1 slots, so both end angles are sampled. A full
			// circle computes only iNumPoints points and then copies the first point into the last
			// slot, so the polyline closes exactly, without a floating-point gap.
			int iComponentLimit = bMakeFullCircle ? iNumPoints : iNumPoints + 1;
            for (int i = 0; i < iComponentLimit; i++)
            {
                fx = (float)(fCenterX + Math.Cos(dAngle) * dRadiusP);
                fy = (float)(fCenterY - Math.Sin(dAngle) * dRadiusP);
                sgcbufferPoints[i].X = fx;
                sgcbufferPoints[i].Y = fy;
                dAngle += dAngleDelta;
            }
            if (bMakeFullCircle)
            {
                sgcbufferPoints[iNumPoints].X = sgcbufferPoints[0].X;
                sgcbufferPoints[iNumPoints].Y = sgcbufferPoints[0].Y;
            }

            return sgcbufferPoints;

        }

        // ==========
        // INITIALIZE
        // ==========

        public bool Initialize(object pputuamcFormToRenderInto, EngineInitSettings s)
        {
            // Only resets the frame counter and always reports success. The GDI objects already
            // exist from the constructor, so the target object and the settings are not consulted.
            m_uiFrameCount = 0;

            return true;
        }

        /// <summary> 
        /// Initializes prior to call to a XYDraw function. This must be called before making any XYDraw calls.
        /// </summary> 
        public void InitializeXYDraw()
        {
        }

        public void Initialize3DVertices(int fvf, DrawDataType3D eVertexFormat3D, ref DrawData pptapattStoreHere)
        {
            // This engine produces no 3D vertex data; the out slot is set to null.
            pptapattStoreHere = null;
        }

        public void Initialize3DAxisDrawData(int iAxisCount, int iTickCount, int iMinorTickCount, int iColor, bool bStreamOut,
            out DrawData axisLines, out DrawData ticks, out DrawData minorTicks)
        {
            axisLines = null;
            ticks = null;
            minorTicks = null;
        }

        public void Clear(ColorRD clr, float fzero = 1f, int siz0 = 0)
        {
            // Only the color reaches the device, converted to packed ARGB; the depth and stencil
            // arguments are not passed on.
            m_Device.Clear(clr.ToArgb());
        }

        /// <summary>
        /// Walks nested lists recursively and removes each GDI item from the stencil. A null item
        /// anywhere is skipped; any other type throws ArgumentException with a message from the
        /// GdiStrings table.
        /// </summary>
        public void ClearDataFromStencil(DrawData patDrawData)
        {
            if (patDrawData == null) { return; }

			if (patDrawData is System.Collections.IList)
			{
				foreach (DrawData ptat in (System.Collections.IList)patDrawData)
				{
					ClearDataFromStencil(ptat);
				}
				return;
			}

			if (patDrawData is GdiDrawData patdata)
			{
                m_Device.ClearDataFromStencil(patdata);
                // Unlike IterateDataAsStencil, this ends the stencil scene after every single
                // item, so a list of three items ends it three times.
                m_Device.EndSceneStencil();
                return;
            }

            throw new ArgumentException(GdiStrings.Get(16934));
        }

        public void ClearStencil(ColorRD clr, int siz0 = 0)
        {
            // The whole stencil buffer is cleared; the color and size arguments are not passed on.
            m_Device.ClearStencilBuffer();
        }

        public void DeleteRenderingDataAfterX(DrawData patDrawData, float time)
        {
        }

        public void DeleteRenderingDataBeforeX(DrawData patDraData, float time)
        {
        }

        public void DisposeData(object inputPtr)
        {
			// A list of GdiDrawData or a list of DrawData gets DrawData.Dispose on each entry. A
			// single GdiDrawData only has its bitmap maps released through the device. Any other
			// object, including null, is ignored.
			if (inputPtr is List<GdiDrawData> lpatdata)
			{
				foreach (GdiDrawData patdata in lpatdata)
				{
					DrawData.Dispose(patdata);
				}
				return;
			}
			else if (inputPtr is List<DrawData> ldrp)
            {
                foreach (DrawData drd in ldrp)
                {
                    DrawData.Dispose(drd);
                }
                return;
            }

			if (inputPtr is GdiDrawData patdata2)
			{
                m_Device.DisposeBitmapMaps(patdata2);
            }
        }

        public void DisposeMesh(ref object meshIn)
        {
            
        }

        public void DisposeIndexBuffer(ref object ibufferIn)
        {
            
        }

        public void DisposeSurface(object surfaceIn)
        {
      
        }

        public void DisposeTexture(int textureID)
        {

        }

        public void DisposeVertexBuffer(ref object vbufferIn)
        {
			
        }

        public void EndDraw()
        {

        }

        public EnumEndDrawingFrameResult EndDrawingFrame(bool bPresentLastFrame, bool yield = false)
        {
            // The counter is increased before Present, so FrameCount already includes the frame
            // being shown.
            m_uiFrameCount++;
            m_Device.Present();
            // Pairs with StartDrawingFrame, which clears this flag.
            m_bFlushedSinceStart = true;

            // Zero cast to the result enum; this method reports no failure result.
            return 0;
        }

        public void EndRenderingForSave(int iWidth, int iHeight)
        {
            
        }

        public void EndRenderWPF()
        {
            
        }

        public void EndScene()
        {
            
        }

		public void EnableAuxDepthStencilSurface()
		{

		}

		public void DisableAuxDepthStencilSurface()
		{

		}

        public void EnableAntiAlias(bool bEnable)
        {
            
        }

        public void DisableLights()
        {
            
        }

        public void DisableStencil()
        {
            m_Device.DisableStencil();
        }

        public void DrawCheckBox(
            int iLeft, int iTop, int iWidth, int iHeight, 
            bool bCheckBoxOn, 
            ColorRD clrCheckBoxOn,
            ColorRD clrBackground)
        {
            
        }

        public bool DrawData3DContainsPrimitiveVerticesWithNormals(DrawData patdataIn)
        {
            return false;
        }

        public void DrawDataAsStencil(DrawData patdataIn)
        {
            // Renders the data into the stencil and then ends the stencil scene once, at the top
            // level.
            IterateDataAsStencil(patdataIn, true);
        }

        /// <summary>
        /// bEndScene is true only for the outermost call. Nested list entries pass false, so a list
        /// of any depth renders every GDI item first and ends the stencil scene exactly once. A
        /// null entry is skipped, but an unknown type throws before the scene is ended.
        /// </summary>
        private void IterateDataAsStencil(DrawData patdataIn, bool bEndScene)
        {
            if (patdataIn == null) { return; }

            if (patdataIn is System.Collections.IList)
            {
                foreach (DrawData ptat in (System.Collections.IList)patdataIn)
                {
                    IterateDataAsStencil(ptat, false);
                }
            }
			else if (patdataIn is GdiDrawData patdata)
			{
                m_Device.RenderDataAsStencil(patdata);
            }
            else
            {
				throw new ArgumentException(GdiStrings.Get(16952));
			}

            if (bEndScene)
            {
                m_Device.EndSceneStencil();
            }
        }
        
        public void DrawMesh(object meshHandle)
        {
            
        }

        public void DrawEngineMesh(EngineMesh engineMesh, EngineMesh uvMesh, bool uvMeshWithMatrix,
            bool bPrimitiveVertices, 
            Cull cullParam, ShadeMode ePrimitiveVertexShaderMode, ColorRD materialDiffuseColorIfVertexDoesNotHave)
        {

        }

        public void DrawPolyLine(PointFloat[] poly, float fLineWidthDEPRECATED, LinePattern enumPattern, int iPatternScale, LineAntialias eLineAntialias, int iColor, LineJointMitering enumJoint)
        {
            
        }

        public void DrawRect(RectangleRD rect, ColorRD cb)
        {
           
        }

        public RectangleRD DrawRotatedBorder(RectangleRD rectangle, PointFloat centerXYP,
           double dAngleInDegreesP, BorderType eBorderTypeP, float fBorderWidthP, ColorRD colorBorderP, ColorRD colorFillP)
        {
            // The border type is converted to the GDI enum; every other argument passes through
            // unchanged, and the device returns the bounds.
            return m_Device.DrawRotatedBorder(rectangle, centerXYP,
           dAngleInDegreesP, GdiConversions.ToGdiBorderType(eBorderTypeP), fBorderWidthP, colorBorderP, colorFillP);
        }

        public RectangleRD DrawRotatedRectBordered(PointFloat xyCenterPointP, PointFloat corner0P, SizeFloat sizeP, ColorRD colorWindowToBeIfNotEmpty, ColorRD fillColor,
            Direction eGradinetFillDirection, double dAngleInDegreesP, BorderType eBorderType, float fBorderWidth,
            ColorRD colorBorderP, ColorRD colorFillP) 
        {
            // Draws through the device's textured path using a newly constructed BitmapFill and a
            // phase of 0. It then reports the unrotated rectangle built from corner0P and sizeP as
            // the bounds.
            var f = new Arction.Wpf.ChartingMVVM.BitmapFill();
            m_Device.DrawRotatedTextured(
                xyCenterPointP,
                corner0P, sizeP, f, dAngleInDegreesP, 0f);
            return new RectangleRD(corner0P.X, corner0P.Y, sizeP.Width, sizeP.Height);
        }

        public void DrawString(string text, PointFloat pt, SharedFont font, ColorRD clr, 
            Alignment horAlign, Alignment verAlign)
        {
            // The batch item constructor requires a bounding rectangle by ref; its value is not
            // read afterwards.
            RectangleRD outRect = new RectangleRD(); //dummy
            var item = new BatchTextDrawItem(null,null,text,pt,font,clr,horAlign,verAlign,0,ref outRect);
            DrawRotatedString(item);            
        }

        public void DrawRotatedString(BatchTextDrawItem item)
        {
            // Wraps the single item in an array, so single and batched text both go through the
            // one batch routine in the device.
            var items = new BatchTextDrawItem[]{item};
            m_Device.DrawTextBatch(items);
        }

		public void DrawRotatedString(
			string strText, PointFloat xyTextPointP,
			PointFloat xyPivotPointInPixelsP,
			SharedFont fntFont,
			ColorRD colorResultP, double dStartAngleP,
			ref RectangleRD rectTextBoundingBoxP)
		{
			// The bounding box is passed by ref, so the device receives the caller's variable
			// itself.
			m_Device.DrawTextRotated(strText,
				xyTextPointP,
				xyPivotPointInPixelsP, fntFont,
				colorResultP, dStartAngleP,
				ref rectTextBoundingBoxP);
        }

        public void DrawRotatedStringBatch(List<BatchTextDrawItem> items, bool yield = false)
        {
            // The yield flag is not passed to the device.
            m_Device.DrawTextBatch(items);
        }

        public void DrawRotatedContourStringBatch(List<BatchTextDrawItem> items, bool yield = false)
        {
            // Contour text uses the same batch routine as plain rotated text.
            m_Device.DrawTextBatch(items);
        }

		public bool DrawRotatedTexturedRect(PointFloat pfLocationTopLeft, PointFloat pfPivotRotationXY,
		SizeFloat pfSize, int texID, BitmapFillLayout bitmapFillLayout, int patternRepeatWidth, int patternRepeatHeight,
		ColorRD colorToBlend, double rotationAngleDegrees, float tiledPhase)
		{
			return false;
		}

        public bool DrawRotatedTexturedRect(RectangleRD rectPixelCoord, RectangleRD rectTexCoord, int texID, BitmapFillLayout bitmapFillLayout, int patternRepeatWidth, int patternRepeatHeight,
        ColorRD colorToBlend, double rotationAngleDegrees, float tiledPhase)
        {
            return false;
        }

        public void DrawTexture(int texID, int top, int right, int bottom, int left)
        {
            
        }

        public void DrawTexture(int texID, int top, int right, int bottom, int left, bool flipHorizontally, bool flipVertically)
        {
            
        }

        public bool DrawMapTexture(int texID, int top, int right, int bottom, int left, ref RectangleRD texturedRect)
        {
            return false;
        }

        public void DrawVolume(VolumeData volumeData, bool bIsometricView)
        {

        }

        public void DrawWith3DDrawData(DrawData patdataIn)
        {
            
        }

        public void DrawWithDrawDataList(object drawDataIn)
        {
            // A List<GdiDrawData> is drawn item by item through this same method. Anything else is
            // cast to DrawData; a value that is not DrawData becomes null and draws nothing.
            if (drawDataIn is List<GdiDrawData> list)
            {
                foreach (object item in list)
                {
                    DrawWithDrawDataList(item);
                }
                return;
            }
            DrawWithDrawData(drawDataIn as DrawData);
        }

        public void DrawWithDrawData(DrawData patdataIn)
        {
            var patdata = patdataIn as GdiDrawData;
            // Null input returns silently, while a DrawData of another type throws
            // ArgumentException.
            if (patdata == null)
            {
				if (patdataIn == null) { return; }
				throw new ArgumentException(GdiStrings.Get(16922));
			}
            m_Device.DrawDataRendering(patdata, false);
        }

        public void UpdatePaletteBuffers(float[] palettevalues, int[] palettecolors)
        {
            
        }

        public bool DrawWithVertexAndIndexBufferData(object vbdata, object indexBufferData, int dwStartVertex, int totalVertexInstancesToDraw)
        {
            return false;
        }

        public bool DrawWithVertexAndIndexBufferData3D(DrawData patVertexBufferData)
        {
            return false;
        }

        public bool DrawWithVertexBufferData(object vbdata, DrawData drawData, int dwStartVertex)
        {
            return false;
        }

        public bool DrawWithVertexBufferData3D(object vbdata, DrawDataType3D eVertexData3DType)
        {
            return false;
        }

        public void SetAntiAliasFactor(ref uint rgbAntiAliasLvl)
        {
            
        }
        
        public void SetClipPlane(int index, RawVector4 plane)
        {
            
        }

        public void SetClipRect(RectangleRD rectClip)
        {
            // The device keeps the clip rectangle, and GetClipRect reads it back from there.
            m_Device.SetClipRect(rectClip);
        }

        public void SetDepthStencilSurface(object surfaceHandle)
        {
            
        }

        public void SetFontsQuality(FontsRenderingQuality eFontsQuality)
        {
            
        }

        public void SetForceRecreateDeviceOnResize(bool bForceRecreatingTheDeviceOnResize)
        {
            
        }

        public void SetLighting(IList<Light3D> lights, Vector3 vEyePosition)
        {

        }

        public void SetMaterial(RenderingEngineBase.Material material)
        {

        }

        public void SetRemoteDeskTopVendorId(int id)
        {

        }

        public void SetRenderState(RenderState eRenderState, bool bValue)
        {
            
        }

        public void SetRenderState(RenderState eRenderState, int iValue)
        {
            
        }

        public void SetRenderState(RenderState eRenderState, float fValue)
        {
            
        }

        public void SetRenderState<T>(RenderState eRenderState, T value) where T : struct, IConvertible
        {
            
        }
        
        public void SetRenderTarget(int texID, ref int surfaceID, bool bForceSizeChangedToTrue = false)
        {
            
        }

        public void SetSamplerState(int iSamplerParam, SamplerState enumSamplerState, TextureAddress enumTextureAddress)
        {
            
        }
        public void SetSamplerState(int iSamplerParam, SamplerState enumSamplerState, TextureFilter enumTextureFilter)
        {
            
        }
        public void SetSamplerState(int iSamplerParam, SamplerState enumSamplerState, int iValue)
        {
        }

        public void SetSizeChanged(bool bSizeChanged)
        {
            
        }

        public void SetTexture(int iSamplerParam, int texID)
        {
            
        }

        public void SetTextureBytes(int iSamplerParam, byte[] bytSrc, int iSrcWidth, int iSrcHeight)
        {
            
        }

        public void SetTransform(TransformState eTransformState, Matrix m)
        {
            
        }

        public void SetToCompatibleLevel(object surfaceHandle)
        {
            
        }

        public void SetViewAndProjectionMatrix(Matrix matView)
        {
            
        }

        public void SetWPFImage(object img)
        {

        }

        public void SetVSync(bool bVSync)
        {
           
        }

        public bool IsReadyForDrawing()
        {
            // Always true; there is no device state to wait for.
            return true;
        }

        public string DebugInfo
        {
            get { return ""; }
        }

        public uint FrameCount
        {
            get { return m_uiFrameCount; }
        } 

        public bool AntiAliasActive()
        {
            return false;
        }

        public uint AntiAliasFactor()
        {
            return 0;
        }

        public void BeginRenderWPF(int width, int height)
        {
            
        }

        public RectangleRD CalcRotatedRectBoundsRect(
            SizeFloat size, double angle, PointFloat topLeft, PointFloat center)
        {
            return RenderingEngineBase.CalcRotatedRectBoundsRectStatic(size, angle, topLeft, center);
        }

        public float CalculateWallDistance(DrawData patDrawData, ref Vector3 posFirstTri, ref float normFirstTri)
        {            
            return 0;
        }
        
        public IBitmapData CaptureRenderTargetToBitmap(int surfaceID = -1)
        {
            return null;
        }

        public IBitmapData CaptureToBitmap(BitmapAntialiasOptions antialias)
        {
            return null;
        }

        public byte[] CaptureToByteArray(out int iWidth, out int iHeight, out PixelFormat iPixelFormat)
        {
            // Capture is not available: both sizes come back as -1 and the data as null.
            iWidth = -1;
            iHeight = -1;
            iPixelFormat = default(PixelFormat);
            return null;
        }

        public bool CaptureToFile(string fileName, System.Drawing.Imaging.ImageFormat eFileFormat, BitmapAntialiasOptions eMultisampleAntialias)
        {
            return false;
        }

        /// <summary>
        /// Recolors 2D GDI data: the pen is replaced with a new one in the given ARGB color, and
        /// every per-vertex brush color is overwritten. It returns the previous pen color as ARGB,
        /// or 0 when the input is null or not GDI data.
        /// </summary>
        public int ChangeVerticeColors2D(DrawData patdataIn, int Argb)
        {
            var patdata = patdataIn as GdiDrawData;
            if (patdata == null) { return 0; }

            // The old color is read before the pen is replaced, so that it can be returned.
            int iColor32 = patdata.m_Pen.Color.ToArgb();           
            // The Pen(Color) constructor used here gives a pen of width 1 with default style.
            patdata.m_Pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(Argb));

            // Only some draw data carries per-vertex colors; when present, every entry is set to
            // the new color.
            if (patdata.m_BrushVerticesColors != null)
            {
                for (int vertIndex = 0; vertIndex < patdata.m_BrushVerticesColors.Count; vertIndex++)
                {
                    patdata.m_BrushVerticesColors[vertIndex] = (ColorRD)Argb;
                }
            }

            return iColor32;
        }

        public int ChangeVerticeColors3D(object meshIn, ColorRD clr)
        {            
            return 0;
        }

        public object CloneMesh(object meshHandle)
        {
            return null;
        }

		/// <summary>
		/// Merges by appending the vertices of the second and later entries to the first entry,
		/// which is modified and returned; the other entries are not modified here. Null or empty
		/// input returns null.
		/// </summary>
		public DrawData CombineDrawData(List<DrawData> patDrawData, bool bIndexBuffer = false, bool staticPersistent = true)
        {
            if (patDrawData == null || patDrawData.Count < 1) { return null; } 

            // Entry 0 is the merge target. It and every later entry must be GdiDrawData for the
            // appends below to work.
            GdiDrawData patdataMain = patDrawData[0] as GdiDrawData;

            // Starts at 1 because entry 0 is the target.
            for (int i = 1; i < patDrawData.Count; i++)
            {
                GdiDrawData thisData = patDrawData[i] as GdiDrawData;
                patdataMain.AddRange(thisData.Vertices);

                // Colors separately
                if (thisData.m_BrushVerticesColors != null && 0 < thisData.m_BrushVerticesColors.Count)
                {
                    // Colors are appended only from entries that have some, into the target's
                    // color list. The target therefore needs a color list whenever any later entry
                    // carries colors.
                    patdataMain.m_BrushVerticesColors.AddRange(thisData.m_BrushVerticesColors);
                }
            }
            return patdataMain;
        }

		public DrawData CombineDrawData(List<GdiDrawData> patDrawData, bool bIndexBuffer = false, bool staticPersistent = true)
		{
			return null;
		}

        public DrawData CombineDrawData(List<DrawData> patDrawData, float fPlusIndexValue, bool staticPersistent = true)
        {
            return null;
		}

        public void ComputeMeshNormals(object meshHandle)
        {            
        }

        public object CreateMeshFromDrawData(DrawData drawData, bool bDisposeOld)
        {
            return null;
        }

        public object CreateMeshFromDrawData(DrawData drawData)
        {
            return null;
        }

        public bool[] CoordsToOnOffPixels(PointFloat[] coords, int iWidth, RectangleRD rect)
        {
            return null;
        }

        public System.Drawing.Bitmap GetTextureBitmap(int textureID)
        {
            return null;
        }

        public object CreateBox(float fbwidth, float fbheight, float fbdepth)
        {
           return null;
        }

        public void Create3DBoxTube(ref DrawData drawDataOutside, ref DrawData drawDataInside,
            ZoomBoxStyle zoomBoxStyle, bool bLogScaleInUse, Vector3 xyz0, Vector3 xyz1,
            int clrZoomBoxLine32, LinePattern linePattern, int iLinePatternScale,
            LineAntialias clrZoomBoxLineAntialias, int iLineAntialiasLvl,
            Plane3D orientation)
        {

        }

		public EngineMesh CreateMesh(ref byte[] memDataIn, string fileName, ref int[] matHandles,
            ref RenderingEngineBase.Material[] matDatasOut, bool quickLoadWithNoMaterial)
		{
			return null;
		}

        public EngineMesh CreateMesh(Vector3[] verticesPointsP, Vector3[] normalsP, int[] indicesPointsP, int[] indicesNormalsP, Vector2[] uVCoordsP, IBitmapData bitmapData)
        {
            return null;
        }

        public void GetMeshPoints(object renderHandle, Matrix spinMatrix, out float[] xRotated, out float[] yRotated, out float[] zRotated)
        {
			xRotated = null; yRotated = null; zRotated = null;
		}

		public void GetMeshTrianglesIndices(object renderHandle, int[] indices)
        {

        }

        public void UpdateMeshBitmap(EngineMesh engineMesh, IBitmapData bitmapData)
        {
            
        }

        public void UpdateMeshDrawData(EngineMesh ms)
        {
            
        }

        public int CreateNewRenderTarget(int width, int height)
        {
            return -1;
        }

        public int CreateRenderTargetTexture(int width, int height)
        {
            return -1;
        }

        public object CreateSphereMesh(float radius, int hDivs, int vDivs)
        {
            return null;
        }

        public object CreateCylinderMesh(float h, float r, float r2, int numSegments, int detailLvl)
        {
            return null;
        }

        public object CreateTorusMesh(float outerRadius, float innerRadius, int ringSegments, int sSegments)
        {
            return null;
        }

        public int CreateTexture(bool[] pixels, ColorRD color, RectangleRD rect)
        {
            return -1;
        }

        public int CreateTexture(byte[] bytes, int width, int height)
        {
            return -1;
        }

        public int CreateTexture(IBitmapData bitmapData, int colorKey)
        {
            // Converts the bitmap data to an image, wraps it in a TextureImage and stores it in
            // the container. The returned ID is what MakeShapeListDrawData uses to find the image
            // again. The color key argument is not used here.
            return m_TextureUVContainer.AddItem(new TextureImage(BitmapDataWinForms.GetImage(bitmapData)), true);
        }

        /// <summary>
        /// The effect members from here through the generic CurrentEffectSetValue do nothing, and
        /// CurrentEffectLoaded reports false.
        /// </summary>
        public void CurrentEffectBegin()
        {
        }

        public void CurrentEffectBeginPass(int pass)
        {
        }

        public void CurrentEffectCommitChanges()
        {
        }

        public void CurrentEffectEnd()
        {
        }

        public void CurrentEffectEndPass()
        {
        }

        public bool CurrentEffectLoaded()
        {
            return false;
        }

        public void CurrentEffectSet(object effect)
        {
        }

        public void CurrentEffectSetTechnique(string technique)
        {
        }

        public void CurrentEffectSetTexture(string name, int texID)
        {
        }

        public void CurrentEffectSetValue(string name, Matrix value)
        {
        }

        public void CurrentEffectSetValue(string name, Vector3 value)
        {
        }

        public void CurrentEffectSetValue(string name, bool value)
        {
        }

        public void CurrentEffectSetValue(string name, int value)
        {
        }

        public void CurrentEffectSetValue(string name, float value)
        {
        }

        public void CurrentEffectSetValue(string name, Color4 value)
        {
        }

        public void CurrentEffectSetValue<T>(string name, T value) where T : struct
        {
        }

        public void TransformMesh(object meshHandle, ref Matrix spin)
        {
        }

        public Lazy<uint> MaxAntiAliasLevel()
        {
            // Reports no anti-aliasing levels, through a Lazy that yields 0 when first read.
            return new Lazy<uint>(() => 0u);
        }

        public FontsRenderingQuality FontsQuality()
        {
            return default(FontsRenderingQuality);
        }

        public bool ForceRecreateDeviceOnResize()
        {
            return false;
        }

        public List<Exception> GetInitException()
        {
            // A new empty list on each call; initialization here records no exceptions or
            // warnings.
            return new List<Exception>();
        }

        public List<EngineWarning> GetInitWarnings()
        {
            return new List<EngineWarning>();
        }

        public bool ReEmitInitTimeWarnings()
        {
            return true;
        }

        public DrawDataType3D GetDrawDataType3D(DrawData drawData)
        {
            return default(DrawDataType3D);
        }

        public RectangleRD GetClipRect()
        {
            return m_Device.GetClipRect();
        }

        public object GetDepthStencilSurface()
        {
            return null;
        }

        public object GetDevice()
        {
            return null;
        }

        public Result GetDeviceState()
        {
            // Result code 0, which SharpDX treats as success.
            return new Result(0);
        }

        public int GetDirectX()
        {
            return 0;
        }

        public bool GetFirstXCoord(DrawData drawData, out float x)
        {
            x = 0;
            return false;
        }

        public RenderDeviceInfo GetRenderDeviceInfo()
        {
            // Describes a device with no hardware features and zero limits, using description
            // strings from the GdiStrings table. Of the feature flags, only non-power-of-two
            // texture sizes are reported as supported.
            return new RenderDeviceInfo()
            {
                AllGPUs = GdiStrings.Get(17105),
                AntiAliasingSupported = false,
                D2Dv11Supported = false,
                D3DImageUsed = false,
                Description = GdiStrings.Get(17119),
                FastVertexFormat = false,
                HardwareVertexProcessing = false,
                IndexBufferMaxSize = 0,
                IndexBuffers32Bit = false,
                Memory = 0,
                PureDevice = false,
                RenderDeviceFeatureLevel = default(DXFeatureLevel),
                ShaderModel3 = false,
                TextureMaxHeight = 0,
                TextureMaxWidth = 0,
                TexturesSizesNonPowerOf2 = true,
                VendorID = 0
            };
        }

        public int GetRenderTarget()
        {
            return -1;
        }

        public int GetSamplerState(int iSamplerParam, SamplerState enumSamplerState)
        {
            return 0;
        }

        public PointInt GetSurfaceSize(object surfaceHandle)
        {
            return default(PointInt);
        }

        public int IndexBufferMaxSize()
        {
            return 0;
        }

        public void Update3DAxisPosition(ref DrawData drawData, ref int iCount, ref Vector3 start, ref Vector3 end, ref Vector3 tickDirection, ref Vector3 minorTickDirection, ref Vector3 offset, bool bStreamOut)
        {
        }

        public void Update3DAxisNibPosition(ref DrawData drawData, ref int iCount, ref Vector3 start, ref Vector3 end, ref Vector3 tickDirection, ref Vector3 minorTickDirection, ref Vector3 offset, bool bStreamOut)
        {
        }

        public void Update3DDrawDataPoint(ref DrawData drawData, ref int iIndex, ref Vector3 position, int iColor)
        {
        }

        /// <summary>
        /// Rebuilds shape data for a single point at (x, y). Data of another type is disposed here,
        /// the GDI item's bitmap maps are released, and MakeShapeListDrawData then disposes the old
        /// data and builds a new one-point shape list.
        /// </summary>
        public void UpdatePointShapeDrawData(ref DrawData drawData, int x, int y, PointShapeData shapeData)
        {
            GdiDrawData patdata = drawData as GdiDrawData;
            if (patdata == null && drawData != null)
            {
                drawData.Dispose();
            }
            m_Device.DisposeBitmapMaps(patdata);
            // Integer pixel coordinates become a one-element float point array.
            PointFloat[] points = new PointFloat[] { new PointFloat(x, y) };
            MakeShapeListDrawData(ref drawData, points, shapeData, false, false, null, default(PointColoringTarget));
        }

        public void InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(DrawData drawData, int iRow, int iWidth, int iHeight, bool bPrimitiveVertices, bool bWireframe, ref float[] values)
        {
        }

        public void InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(DrawData drawData, int iRow, int iWidth, int iHeight, bool bPrimitiveVertices, bool bWireframe, int iColor, float[] newRow, ref float[] values)
        {
        }

        public bool IsAntiAliasSupported()
        {
            return false;
        }

        public bool IsDrawData3DIndexed(DrawData drawData)
        {
            return false;
        }

        public bool IsDrawDataTooBigForVertexBuffer(DrawData drawData)
        {
            return false;
        }

        public bool IsFpuPrecisionPreserved()
        {
            return false;
        }

        public float IsMouseOver3DPieSlice(bool bDonut, Vector3 center, object meshHandle, ref Ray pickRay, Vector3 slice, out Vector3 hitPoint, out float hitDistance)
        {
            hitPoint = default(Vector3);
            hitDistance = 0;
            return 0;
        }

        public bool IsMouseOverDrawData(DrawData drawData, float x, float y)
        {
            return false;
        }

        public bool IsPositionOverDrawData(DrawData drawData, float x, float y, Ray pickRay, Vector3[] points, Vector3[] normals, out float hitDistance, out Vector3 hitPoint, bool bCheckAll)
        {
            hitDistance = 0;
            hitPoint = new Vector3(float.NaN, float.NaN, float.NaN);
            return false;
        }

        public void IsMouseOverSurfaceSeries3D(DrawData drawData, int iWidth, int iHeight, Ray pickRay, int iStep, out float hitDistance, out int iColumn, out int iRow)
        {
            hitDistance = 0;
            iColumn = 0;
            iRow = 0;
        }

        public bool IsMouseOverTriangleDrawData(DrawData drawData, float x, float y, float tolerance, out int iTriangleIndex)
        {
            iTriangleIndex = 0;
            return false;
        }

        public bool IsMouseOverDrawData3D(DrawData drawData, float x, float y, Ray pickRay, Vector3[] points, Vector3[] normals, out float hitDistance, bool bCheckAll)
        {
            hitDistance = 0;
            return false;
        }

        public bool IsMouseOverEngineMesh(EngineMesh engineMesh, float x, float y, Ray pickRay, out float hitDistance, out EngineMesh hitMesh)
        {
            hitDistance = 0;
            hitMesh = null;
            return false;
        }

        public bool IsTextureDisposed(int textureID)
        {
            return false;
        }

        public bool IsUsingHardwareRendering()
        {
            return false;
        }

        public bool IsValidDevice()
        {
            return Usable;
        }

        public bool IsWPFControl()
        {
            return false;
        }

        public object LoadEffect(EffectFlags flags, params int[] values)
        {
            return null;
        }

        public DrawData Create3DBarShape2D(PointFloat xyPosCenterP, SizeFloat sizeP, BarShape3D eBarShape, ColorRD color)
        {
            return null;
        }

        public DrawData MakeBeveledBoxDrawData3D(float w, float h, float d, float rBeveledEdge, Vector3 slice, ColorRD clrBox)
        {
            return null;
        }

        public DrawData MakeBorderRectDrawData(RectangleRD rect, bool bClosed, float fLineWidth, LinePattern enumPattern, int iPatternScale,
            LineAntialias eLineAntialias, int iColor, LineJointMitering enumJoint)
        {
            // The border is drawn as a polyline along all four rectangle edges, back to the start.
            // Callers pass bClosed false for zoom rectangles too, which still need every edge.
            PointFloat[] borderPoints = new PointFloat[]
            {
                new PointFloat(rect.Left, rect.Top),
                new PointFloat(rect.Right, rect.Top),
                new PointFloat(rect.Right, rect.Bottom),
                new PointFloat(rect.Left, rect.Bottom),
                new PointFloat(rect.Left, rect.Top)
            };
            // bCurve is false and the stream-out and offset flags are off; the shared line builder
            // turns the five points into one polyline.
            return MakeLineDrawData(borderPoints, false, fLineWidth, enumPattern, iPatternScale, eLineAntialias, iColor, enumJoint, false, false);
        }

        public DrawData Create3DBoxMesh(float width, float height, float deph, Vector3 slice,
            ColorRD clrBoxColor)
        {
            return null;
        }

        /// <summary>
        /// Builds a triangle fan around centerP: each neighboring pair of points forms one triangle
        /// with the center, so n points give n-1 triangles at vertex slots 3i, 3i+1 and 3i+2. For 4
        /// points, slots 0 to 8 are filled.
        /// </summary>
        public DrawData CreateCenteredTriangleMesh(PointFloat centerP, PointFloat[] pntsP, ColorRD color, bool bOffset0duringRender)
        {
            GdiDrawData patdata = new GdiDrawData(GdiDrawData.DrawDataKind.Triangles);
            int iCount = pntsP.Length;
            patdata.Reserve(iCount);
            // The flag only swaps the two rim vertices, reversing the winding of every triangle.
            if (bOffset0duringRender)
            {
                for (int i = 0; i < iCount - 1; i++)
                {
                    patdata.SetVertex(i * 3, centerP, color);
                    patdata.SetVertex(i * 3 + 1, pntsP[i], color);
                    patdata.SetVertex(i * 3 + 2, pntsP[i + 1], color);
                }
            }
            else
            {
                for (int i = 0; i < iCount - 1; i++)
                {
                    patdata.SetVertex(i * 3, centerP, color);
                    patdata.SetVertex(i * 3 + 1, pntsP[i + 1], color);
                    patdata.SetVertex(i * 3 + 2, pntsP[i], color);
                }
            }
            return patdata;
        }

        public void MakeArcSectorDrawData(PointFloat xyPointCenter, double dStartAngleP, double dEndAngleP, double dInnerAngleInset, double dOuterAngleInset, double dRadiusP,
            ColorRD colorArc, ColorRD colorOuterRing, double dLineWidth, bool bShiftBasedOnThickness, LinePattern enumPattern, int iPatternScale,
            ref PointFloat[] vertices, ref RectangleRD rectBoundingBox, ref DrawData pptAttDataOut)
        {
			// Produces an arc outline as line data. CreateArc samples the arc using the absolute
			// radius, the old output is disposed, and the points become a polyline in colorArc
			// with the given width and pattern. The inset, outer-ring color, vertices and
			// bounding-box arguments are left as they are.
			PointFloat[] sgcbufferPointArc = CreateArc(
			   new PointFloat(xyPointCenter.X, xyPointCenter.Y), Math.Abs(dRadiusP), dStartAngleP, dEndAngleP);
			// The previous output is released before the new points are checked, so an arc that is
			// too small or too large leaves the output null.
			if (pptAttDataOut != null) { pptAttDataOut.Dispose(); pptAttDataOut = null; } 
			if (sgcbufferPointArc != null)
			{
				DrawData patdataArc = MakeLineDrawData(sgcbufferPointArc, bShiftBasedOnThickness, 
					(float)dLineWidth, enumPattern, iPatternScale, (LineAntialias)1, colorArc.ToArgb(), (LineJointMitering)1, false, false);
				pptAttDataOut = patdataArc;
				return;
			}
			pptAttDataOut = null;
        }

        /// <summary>
        /// Fills a ring sector of thickness dThickness as a triangle list with per-vertex colors,
        /// and also returns an outline polygon and a bounding box. Existing GDI triangle data is
        /// reused in place. The inner and outer edges take separate angle insets, so their start
        /// and end angles can differ.
        /// </summary>
        public void MakeCircleSectorDrawData(PointFloat xyPointCenter, double dStartAngleP, double dEndAngleP, double dInnerAngleInset, double dOuterAngleInset, double dRadiusP,
            ColorRD colorArc, ColorRD colorOuterRing, double dThickness, ref PointFloat[] vertices, ref RectangleRD rectBoundingBox, ref DrawData patdata)
        {
            GdiDrawData triangles = patdata as GdiDrawData;
            if (triangles == null)
            {
                // An object of another draw-data type throws instead of being replaced.
                if (patdata != null) { throw new ArgumentException(GdiStrings.Get(17073)); }
                triangles = new GdiDrawData(GdiDrawData.DrawDataKind.Triangles);
                patdata = triangles;
                // New data gets a solid brush in the arc color; reused data keeps the brush it
                // already has.
                triangles.SolidColorBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(colorArc.ToArgb()));
            }

			// A radius below 1 disposes the data, including data created just above, and leaves
			// the reference null; vertices and rectBoundingBox keep their old values.
			if (dRadiusP < 1d)
			{
				DrawData.DisposeAndNull(ref patdata);
				return;
			}

			float fCenterX = xyPointCenter.X;
			float fCenterY = xyPointCenter.Y;

			double dStartAngle = dStartAngleP;
			// Same normalization as CreateArc: a sweep that is near zero or a full turn becomes
			// 2π. This value only sets the point count.
			double dLeft = (dEndAngleP - dStartAngle) % m_2PI;
			if (Math.Abs(dLeft) < 0.00001 || Math.Abs(dLeft - m_2PI) < 0.00001) // check whether left equals right
				dLeft = m_2PI;
			// Limit number of points
			int iNumPoints = (int)Math.Abs(dLeft * dRadiusP / Math.Sqrt(2.0 * dRadiusP));
			// Out-of-range counts return without touching the data, the vertices or the bounding
			// box. A radius of 100 with a quarter sweep gives (int)(1.571·7.07) = 11 points.
			if (iNumPoints < 1)
				return;
			else if (iNumPoints > 20000)
				return;
			iNumPoints = Math.Min(iNumPoints, 50000);

			// The count must be even
			iNumPoints &= ~1;

			// Inner start, end and step angle
			double dInnerStart = dStartAngleP + dInnerAngleInset;
			// Clearing the low bit turns the example's 11 points into 10. Each edge runs from its
			// start angle plus its inset to its end angle minus its inset, split into iNumPoints-1
			// steps (9 in the example).
			double dInnerEnd = dEndAngleP - dInnerAngleInset;
			double dInnerDelta = (dInnerEnd - dInnerStart) / (iNumPoints - 1);

			// Outer start, end and step angle
			double dOuterStart = dStartAngleP + dOuterAngleInset;
			double dOuterEnd = dEndAngleP - dOuterAngleInset;
			// The outer edge uses its own inset. For example, an outer inset of 0.01 rad with an
			// inner inset of 0 makes the outer arc 0.02 rad shorter overall.
			double dOuterDelta = (dOuterEnd - dOuterStart) / (iNumPoints - 1);

			// Generate buffer
			int num2points = iNumPoints * 6;
			// The existing lists are reused. A longer list is emptied first, so that setting
			// Capacity below Count cannot throw; both lists are then padded with placeholder
			// entries up to six vertices per step (60 for 10 points). Vertices and
			// m_BrushVerticesColors keep equal lengths throughout.
			if (triangles.Vertices.Count > num2points)
            {
                triangles.Vertices.Clear();
                triangles.m_BrushVerticesColors.Clear();
            }
			triangles.Vertices.Capacity = num2points;
			triangles.m_BrushVerticesColors.Capacity = num2points;
			// Padding starts from the current count, so reused lists only gain the entries they
			// lack.
			for (int i = triangles.Vertices.Count; i < num2points; i++)
			{
				triangles.Vertices.Add(new PointFloat());
				triangles.m_BrushVerticesColors.Add(new ColorRD());
			}

			// Outline buffer of 2n+2 entries (22 for 10 points). Slots 0..n-1 hold inner points
			// going forward, slot n the last inner point, slots n+1..2n outer points going
			// backward, and slot 2n+1 repeats the first inner point to close the polygon.
			vertices = new PointFloat[iNumPoints * 2 + 2];

			double dOuterRadius = dRadiusP;
			// A thickness larger than the radius clamps the inner radius to 0, so the inner edge
			// collapses onto the center and the sector becomes a pie slice.
			double dInnerRadius = dOuterRadius - dThickness;
			if (dInnerRadius < 0)
				dInnerRadius = 0;
			double dInnerAngle = dInnerStart;
			double dOuterAngle = dOuterStart;

			// First coordinates
			float fOuterX = (float)(fCenterX + Math.Cos(dOuterAngle) * dOuterRadius);
			// The current points start at the inset start angles; each pass below computes the
			// next pair and then moves it into these variables.
			float fOuterY = (float)(fCenterY - Math.Sin(dOuterAngle) * dOuterRadius);
			float fInnerX = (float)(fCenterX + Math.Cos(dInnerAngle) * dInnerRadius);
			float fInnerY = (float)(fCenterY - Math.Sin(dInnerAngle) * dInnerRadius);

			// Write cursor for the backward outer half of the outline; the first pass overwrites
			// its slot with the starting outer point.
			int iOuterCoordMemoryIndex = iNumPoints * 2;

			float fNextOuterX = 0f;
			float fNextOuterY = 0f;
			float fNextInnerX = 0f;
			float fNextInnerY = 0f;

			// Min-max points
			float fMinX = float.MaxValue;
			// The bounding-box accumulators start inverted, so the first compared value replaces
			// them.
			float fMinY = float.MaxValue;
			float fMaxX = float.MinValue;
			float fMaxY = float.MinValue;

			// Each pass emits two triangles between the current and the next angle step. Inner
			// vertices get colorArc and outer vertices get colorOuterRing, so the two edges of the
			// ring can carry different colors.
			for (int index = 0; index < iNumPoints; index++)
			{
                // Last point ends exactly at the end angles
                if (index == iNumPoints - 1)
                {
                    // The final pass uses the end angles directly rather than the accumulated sum,
                    // so repeated additions cannot leave the sector short of its end or past it.
                    dInnerAngle = dInnerEnd;
                    dOuterAngle = dOuterEnd;
                }
				fNextOuterX = (float)(fCenterX + Math.Cos(dOuterAngle) * dOuterRadius);
				fNextOuterY = (float)(fCenterY - Math.Sin(dOuterAngle) * dOuterRadius);
				fNextInnerX = (float)(fCenterX + Math.Cos(dInnerAngle) * dInnerRadius);
				fNextInnerY = (float)(fCenterY - Math.Sin(dInnerAngle) * dInnerRadius);

				// Triangle one: current inner, next inner, current outer.
				triangles.Vertices[index * 6] = new PointFloat(fInnerX, fInnerY);
				triangles.m_BrushVerticesColors[index * 6] = colorArc;
				triangles.Vertices[index * 6 + 1] = new PointFloat(fNextInnerX, fNextInnerY);
				triangles.m_BrushVerticesColors[index * 6 + 1] = colorArc;
				triangles.Vertices[index * 6 + 2] = new PointFloat(fOuterX, fOuterY);
				triangles.m_BrushVerticesColors[index * 6 + 2] = colorOuterRing;
				// Triangle two: next inner, next outer, current outer. Together the two triangles
				// cover the band between the two angle steps.
				triangles.Vertices[index * 6 + 3] = new PointFloat(fNextInnerX, fNextInnerY);
				triangles.m_BrushVerticesColors[index * 6 + 3] = colorArc;
				triangles.Vertices[index * 6 + 4] = new PointFloat(fNextOuterX, fNextOuterY);
				triangles.m_BrushVerticesColors[index * 6 + 4] = colorOuterRing;
				triangles.Vertices[index * 6 + 5] = new PointFloat(fOuterX, fOuterY);
				triangles.m_BrushVerticesColors[index * 6 + 5] = colorOuterRing;

				// Outline: inner points forwards, outer points backwards
				vertices[index].X = fInnerX;
				vertices[index].Y = fInnerY;
				// Outer points are written from the back, so walking the buffer goes along the
				// inner edge and comes back along the outer edge.
				vertices[iOuterCoordMemoryIndex].X = fNextOuterX;
				vertices[iOuterCoordMemoryIndex].Y = fNextOuterY;

				// On the first pass the top two slots get the starting outer and inner points,
				// which close the outline where it began.
				if (index == 0)
				{
					vertices[iNumPoints * 2].X = fOuterX;
					vertices[iNumPoints * 2].Y = fOuterY;
					vertices[iNumPoints * 2 + 1].X = fInnerX;
					vertices[iNumPoints * 2 + 1].Y = fInnerY;
				}
				// Moves the outer write cursor one slot toward the middle of the buffer.
				iOuterCoordMemoryIndex--;

				// Update the min-max coordinates
				if (fOuterX < fMinX)
					fMinX = fOuterX;
				// All four corners of each band are compared because the sector can bulge past its
				// end points; for example, a sweep across angle 0 reaches its largest X in the
				// middle, not at either end.
				if (fOuterY < fMinY)
					fMinY = fOuterY;
				if (fNextOuterX < fMinX)
					fMinX = fNextOuterX;
				if (fNextOuterY < fMinY)
					fMinY = fNextOuterY;
				if (fInnerX < fMinX)
					fMinX = fInnerX;
				if (fInnerY < fMinY)
					fMinY = fInnerY;
				if (fNextInnerX < fMinX)
					fMinX = fNextInnerX;
				if (fNextInnerY < fMinY)
					fMinY = fNextInnerY;
				if (fMaxX < fOuterX)
					fMaxX = fOuterX;
				if (fMaxY < fOuterY)
					fMaxY = fOuterY;
				if (fMaxX < fNextOuterX)
					fMaxX = fNextOuterX;
				if (fMaxY < fNextOuterY)
					fMaxY = fNextOuterY;
				if (fMaxX < fInnerX)
					fMaxX = fInnerX;
				if (fMaxY < fInnerY)
					fMaxY = fInnerY;
				if (fMaxX < fNextInnerX)
					fMaxX = fNextInnerX;
				if (fMaxY < fNextInnerY)
					fMaxY = fNextInnerY;

				// The next points become the current ones for the following pass.
				fOuterX = fNextOuterX;
				fOuterY = fNextOuterY;
				fInnerX = fNextInnerX;
				fInnerY = fNextInnerY;
				// The angles advance by separate inner and outer steps, which differ whenever the
				// two insets differ.
				dInnerAngle += dInnerDelta;
				dOuterAngle += dOuterDelta;
			}
			// Slot n takes the last inner point, where the outline turns from the inner half to
			// the outer half.
			vertices[iNumPoints].X = fNextInnerX;
			vertices[iNumPoints].Y = fNextInnerY;

			// Width and height are max minus min. A ring spanning X 20 to 120 and Y 30 to 80 gives
			// the rectangle (20, 30, 100, 50).
			rectBoundingBox = new RectangleRD(fMinX, fMinY, fMaxX - fMinX, fMaxY - fMinY);
        }

		public DrawData CreateConeMesh(float fRadius, float fHeight, int numSegments, Vector3 slice, ColorRD color, bool bVolumeIfNotSurface)
		{
            return null;
		}

        public DrawData CreateConeMesh(float h, float r, int numSegments,
            Matrix spinMatrixToConeTop, ColorRD color)
        {
            return null;
        }

        public void MakeCylinder(PointFloat start, PointFloat end, float fRadius, float fWidth, float fHeight, ColorRD color, ColorRD colorTop, ColorRD colorBorder, ref DrawData drawData)
        {
            drawData = null;
        }

        public DrawData CreateCylinderMesh(float h, float r, int numSegments, Vector3 slice, ColorRD color)
        {
            return null;
        }

        public void MakeEllipseSectorDrawData(PointFloat xyPointCenter, double dStartAngleP, double dEndAngleP, double dAngle, float fRadiusX, float fRadiusY,
            ColorRD colorFill, ColorRD colorBorder, float fBorderWidth, ref DrawData drawData)
        {
            drawData = null;
        }

		public DrawData CreateTriangleHighlighted(DrawData drawDataIn, ColorRD clrIn, double dThickness)
        {
            // Works only on GDI data. The vertex positions are copied into a new array and passed,
            // together with the input object, to MakeTriangleDrawData. Null input returns null,
            // and any other type throws ArgumentException.
            GdiDrawData patdata = drawDataIn as GdiDrawData;
            if (patdata != null)
            {
                int iCount = patdata.Vertices.Count;
                PointFloat[] points = new PointFloat[patdata.Vertices.Count];
                for (int i = 0; i < iCount; i++)
                {
                    points[i] = new PointFloat(patdata.Vertices[i].X, patdata.Vertices[i].Y);
                }
                DrawData highlighted = patdata;
                MakeTriangleDrawData(ref highlighted, points, clrIn, true);
                return highlighted;
            }
            if (drawDataIn != null)
            {
                throw new ArgumentException(GdiStrings.Get(17220));
            }
            return null;
        }

        public void MakeHighLowAreaStencilDrawData(ref DrawData drawData, DrawColumnForArea[] columns, float fMin, float fMax, bool bHigh, bool bLow,
            ColorRD colorHigh, ColorRD colorLow, ref DrawData stencilData)
        {
            stencilData = null;
        }

        public void MakeIntensityDrawData(double dValueMin, double dValueMax, bool bFullData, int iColor, float fWidth, float fHeight, int iColumns, int iRows,
            out DrawData fillData, out DrawData wireframeData, out DrawData contourData, int iTextureWidth, int iTextureHeight, out int iTextureID,
            bool bPixelRendering, IntensitySeriesOptimization optimization, IntensityFillStyle fillStyle, ContourLineTypeXY contourLineType,
            SurfaceWireframeType wireframeType, bool bShowNodes, bool bShowContours, bool bShowWireframe, int iContourCount,
            IntensityRenderingPoint[][] points, ref object vertexBuffer, ref object indexBuffer, ref object wireframeBuffer,
            ref object contourBuffer, ref object labelBuffer, ref object nodeBuffer, ref int iVertexCount, ref bool bRebuild)
        {
            fillData = null;
            wireframeData = null;
            contourData = null;
            iTextureID = 0;
        }

        public TextureUVBase MakeIntensityPixelTexture(int iWidth, int iHeight, int iTextureID, IntensityFillStyle fillStyle, bool bRebuild, int iColor,
            ref int[][] colors, ref int[,] lut, ref float fMin, ref float fMax, out TextureUVBase texture)
        {
            texture = null;
            return null;
        }

        public void MakeLineAndArrowTips(PointFloat[] points, float fLineWidth, LinePattern enumPattern, int iPatternScale, LineAntialias eLineAntialias,
            LineJointMitering enumJoint, int iColor, ArrowStyle arrowStart, ArrowStyle arrowEnd, float fArrowSize,
            ref DrawData lineData, ref DrawData startTipData, ref DrawData endTipData)
        {
            // The device builds the line and both arrow tips from a style made by GetLineStyle.
            // The three old outputs are then disposed, and the first element of each returned list
            // is kept, or null where the device returned no list.
            Arction.Wpf.ChartingMVVM.LineStyle lineStyle = GetLineStyle(eLineAntialias, iColor, enumPattern, iPatternScale, fLineWidth);
            List<GdiDrawData> endTips, startTips, lines;
            m_Device.MakeLineAndArrowTips(points, lineStyle, arrowStart, arrowEnd, out lines, out startTips, out endTips);
            DrawData.DisposeAndNull(ref lineData);
            DrawData.DisposeAndNull(ref startTipData);
            DrawData.DisposeAndNull(ref endTipData);
            lineData = lines != null ? lines[0] : null;
            startTipData = startTips != null ? startTips[0] : null;
            endTipData = endTips != null ? endTips[0] : null;
        }

        public List<DrawData> MakeAreaLinesDrawData(DrawColumnForArea[] columns, bool bHigh, bool bLow, bool bClosed,
            float fHighWidth, LinePattern highPattern, int iHighPatternScale, LineAntialias highAntialias, LineJointMitering highJoint, int iHighColor,
            float fLowWidth, LinePattern lowPattern, int iLowPatternScale, LineAntialias lowAntialias, LineJointMitering lowJoint, int iLowColor, int iCount)
        {
            return null;
        }

        public void MakeLineDrawData(PointFloat[] points, bool bCurve, float fLineWidth, LinePattern enumPattern, int iPatternScale, LineAntialias eLineAntialias,
            int iColor, LineJointMitering enumJoint, bool bStreamout, bool bOffset0, int[] colors, ref DrawData drawData)
        {
            // The old data is disposed here, but the caller's reference is only replaced once the
            // new line exists.
            if (drawData != null)
            {
                drawData.Dispose();
            }
            // The points are copied with ToArray, so later changes to the caller's array cannot
            // reach the new line. The stream-out, offset and colors arguments are not passed on.
            PointFloat[] pointsCopy = points.ToArray();
            Arction.Wpf.ChartingMVVM.LineStyle lineStyle = GetLineStyle(eLineAntialias, iColor, enumPattern, iPatternScale, fLineWidth);
            // The joint flag is true exactly when enumJoint equals the enum's default value; the
            // overload below uses the same test.
            GdiDrawData line = m_Device.CreateLine(pointsCopy, bCurve, lineStyle, enumJoint == default(LineJointMitering));
            drawData = line;
        }

        public void MakeLineDrawData(ref DrawData drawData, PointFloat[] points, bool bCurve, float fLineWidth, LinePattern enumPattern, int iPatternScale,
            LineAntialias eLineAntialias, int iColor, LineJointMitering enumJoint, bool bStreamout, bool bOffset0)
        {
            // The old data is disposed and nulled before the shared builder runs, so if that
            // builder throws, the caller holds null rather than a disposed object.
            DrawData.DisposeAndNull(ref drawData);
            drawData = MakeLineDrawData(points, bCurve, fLineWidth, enumPattern, iPatternScale, eLineAntialias, iColor, enumJoint, bStreamout, bOffset0);
        }

        public void MakeLineDrawData(ref DrawData drawData, PointFloat[] points, bool bCurve, float fLineWidth, LinePattern enumPattern, int iPatternScale,
            LineAntialias eLineAntialias, int iColor, LineJointMitering enumJoint, bool bStreamout, bool bOffset0, float[] values)
        {
            // Same order as the previous overload; the values array is not passed on.
            DrawData.DisposeAndNull(ref drawData);
            drawData = MakeLineDrawData(points, bCurve, fLineWidth, enumPattern, iPatternScale, eLineAntialias, iColor, enumJoint, bStreamout, bOffset0);
        }

        /// <summary>
        /// Shared builder for the overloads above and for border rectangles, arcs and segment
        /// lines. Unlike the colors overload, it hands the caller's array to the device without
        /// copying it.
        /// </summary>
        public DrawData MakeLineDrawData(PointFloat[] points, bool bCurve, float fLineWidth, LinePattern enumPattern, int iPatternScale,
            LineAntialias eLineAntialias, int iColor, LineJointMitering enumJoint, bool bStreamout, bool bOffset0)
        {
            Arction.Wpf.ChartingMVVM.LineStyle lineStyle = GetLineStyle(eLineAntialias, iColor, enumPattern, iPatternScale, fLineWidth);
            return m_Device.CreateLine(points, bCurve, lineStyle, enumJoint == default(LineJointMitering));
        }

        public void MakeLineSegmentsDrawData(ref DrawData drawData, PointFloat[] points, float[] values, float fLineWidth, LinePattern enumPattern,
            int iPatternScale, LineAntialias eLineAntialias, int iColor)
        {
            // Segments are built as one curve through all points with the default joint; the
            // values array is not passed on.
            drawData = MakeLineDrawData(points, true, fLineWidth, enumPattern, iPatternScale, eLineAntialias, iColor, default(LineJointMitering), false, false);
        }

        public void ChangeGeometryShader()
        {
        }

        public DrawData CreateLineFromPoints3D(Vector3[] xyzPointsP, bool bCurve, float fLineWidth,
               LineOptimization eLineOptimization, LinePattern enumPattern, int iPatternScale, LineAntialias enumLineAntialias, ColorRD colLine,
               LineJointMitering enumLineJoint)
        {
            return null;
        }

        public void UpdateLineDrawData3D(ref DrawData drawData, Vector3[] xyzPointsP, bool bCurve, float fLineWidth,
               LineOptimization eLineOptimization, LinePattern enumPattern, int iPatternScale, LineAntialias enumLineAntialias, ColorRD colLine,
               LineJointMitering enumLineJoint)
        {
        }

        public DrawData CreateLineFromPoints3D(Vector3[] xyzPointsP, bool bCurve, float fLineWidth,
               LineOptimization eLineOptimization, LinePattern enumPattern, int iPatternScale, LineAntialias enumLineAntialias, ColorRD[] colLines,
               LineJointMitering enumLineJoint)
        {
            return null;
        }

        public void MakePointDrawData3D(ref DrawData drawData, Vector3[] points, int[] colors, Vector2[] sizes, Vector3[] rotations, PointShapeData shapeData, bool bStreamOut)
        {
        }

        public void MakeRectangleDrawData3D(double dWidth, double dHeight, int iColor, bool bFill, BitmapFillLayout bitmapFillLayout, int patternRepeatWidth, int patternRepeatHeight,
            IBitmapData bitmapData, int iTextureWidth, int iTextureHeight, RenderingEngineBase.Material material, Vector3 position, ref int textureID, ref DrawData drawData)
        {
        }

        public DrawData CreateMultiColorRectangleList(PointFloat[] cornersPixels, float x, float y, float width, float height, Shape shape, GradientFillPoint fillPoint,
            Direction gradDir, ColorRD c0, ColorRD c1, ColorRD c2, ColorRD c3, int[] indices)
        {
            return null;
        }

        public DrawData CreatePieSlice(float innerRadius, float outerRadius, float height, int segments, int precisionCircum, double startAngleDegrees, double endAngleDegrees,
            Vector3 slice, ColorRD color, out Vector3 bisectorAxis0, out Vector3 bisectorAxis1, out Vector3 bisectorForCenterPoint)
        {
            bisectorAxis0 = default(Vector3);
            bisectorAxis1 = default(Vector3);
            bisectorForCenterPoint = default(Vector3);
            return null;
        }

        public DrawData CreatePieSliceTorus(float x, float z, float innerRadius, float outerRadius, int segments, int precisionCircum, double startAngleDegrees, double endAngleDegrees,
            Vector3 slice, ColorRD color, out Vector3 bisectorAxis0, out Vector3 bisectorAxis1, out Vector3 bisectorForCenterPoint)
        {
            bisectorAxis0 = default(Vector3);
            bisectorAxis1 = default(Vector3);
            bisectorForCenterPoint = default(Vector3);
            return null;
        }

        public DrawData CreatePointColoredMesh(PointFloat[] xy, ColorRD[] colors)
        {
            return null;
        }
        
		public DrawData CreatePointColoredMesh3D(PointFloat3DWithIndex[] points, ColorRD clr, int drawingLimit)
		{
            return null;
        }

        public DrawData CreatePointColoredMesh3D(PointFloat3DWithIndex[] points, ColorRD[] clr, int drawingLimit)
		{
            return null;
        }

        public void MakeInstancedPointDrawData3D(ref DrawData drawData, PointFloat3DWithIndex[] points, object textureHandle,
            ColorRD clr, bool offset0, bool streamOut)
		{
            // Nothing is built here: any existing data is disposed and the reference is set to
            // null.
            DrawData.DisposeAndNull(ref drawData);
        }

        public object CreatePolygon3DMesh(PointDouble3D[] points, int iPolygonColor, RenderingEngineBase.Material polyMaterial, out DrawData drawDataOut)
        {
            drawDataOut = null;
            return null;
        }

        public DrawData CreatePyramidMesh(float fRadius, float fHeight, float fDepth, Vector3 myslice, ColorRD color, bool bVolumeIfNotSurface)
		{
            return null;
		}

        public void MakeRectangle(PointFloat pivot, PointFloat position, float fWidth, float fHeight, float fAngle, ColorRD colorFill, ColorRD colorBorder, ref DrawData drawData)
        {
            DrawData.DisposeAndNull(ref drawData);
            // pivot is a fraction of the size, measured from the left and from the bottom; (0.5,
            // 0.5) centers the rectangle on position. For a 40×20 rectangle at (100, 100) with
            // pivot (0, 0), the shifts are +20 and -10, giving the rectangle (100, 80, 40, 20), so
            // position becomes its bottom-left corner.
            float fPivotShiftX = (0.5f - pivot.X) * fWidth;
            float fPivotShiftY = (pivot.Y - 0.5f) * fHeight;
            float fLeftOffset = -fWidth / 2f + fPivotShiftX;
            float fTopOffset = -fHeight / 2f + fPivotShiftY;
            // The rectangle is placed before rotation; the angle and both colors then go to the
            // device's rectangle builder.
            RectangleRD rect = new RectangleRD(position.X + fLeftOffset, position.Y + fTopOffset, fWidth, fHeight);
            drawData = m_Device.CreateRectangle(rect, fAngle, colorFill, colorBorder, 0d);
        }

        public void MakeRectangle(RectangleRD rect, double dAngle, ColorRD colorFill, ColorRD colorBorder, ref DrawData drawData)
        {
            // The old data is disposed, but the reference is not nulled, before the device's new
            // rectangle replaces it.
            if (drawData != null)
            {
                drawData.Dispose();
            }
            drawData = m_Device.CreateRectangle(rect, dAngle, colorFill, colorBorder, 0d);
        }

        public DrawData CreateRectangle(StockSeriesPointCoordinates[] stockSeriesPointCoordinates,
            ColorRD clrWindow, ColorRD clrRise, ColorRD clrNone, ColorRD clrFall,
            GradientFill clrRiseFill, GradientFill clrFallFill)
        {
            return null;
        }

        public DrawData CreateRectangle(RectangleRD rectPixelCoordsP, double dAngleInDegreesP, ColorRD clrWindowP)
        {            
            return null;
        }

        public DrawData CreateRectangleTextureDrawData(ref DrawData drawData, int texID, float left, float top, float right, float bottom,
            bool textureMatrix, bool offset0, bool streamOut = false)
        {
            return null;
        }

        public DrawData CreateRectangles(RectangleRD[] rectanglesP, 
            ColorRD clrWindowIfNeededByFillP, ColorRD clrFill,
            Direction eGradinetFillDirection, float iLineWidth, ColorRD clrBorderPolygon)
        {            
            return null;
        }

        public DrawData CreateRoundedCylinder(float h, float r, float roundingRadius,
            int numSegments, int precision,
            Vector3 myslice,
            ColorRD color)
        {
            return null;
        }

        public DrawData CreateShape(PointFloat xyPosCenter, float width, float height, PointShape3D eShape, ColorRD clr)
        {
            return null;
        }

        public void MakeShapeListDrawData(ref DrawData drawData, PointFloat[] points, PointShapeData shapeData, bool bStreamOut, bool bOffset0,
            int[] colorIndices = null, PointColoringTarget coloringTarget = default(PointColoringTarget))
        {
            // Builds one style for all points from the packed shape data, converting each color to
            // a media color. For the bitmap shape, only its width, height and shape kind are read
            // below.
            Arction.Wpf.ChartingMVVM.PointShapeStyle shapeStyle = new Arction.Wpf.ChartingMVVM.PointShapeStyle((Arction.Wpf.ChartingMVVM.IChartNode)null, shapeData.shape,
                GdiConversions.ToMediaColor(shapeData.color1), GdiConversions.ToMediaColor(shapeData.color2), GdiConversions.ToMediaColor(shapeData.color3),
                GdiConversions.ToMediaColor(shapeData.colorBorder), shapeData.width, shapeData.height, shapeData.borderWidth, shapeData.angle,
                shapeData.bodyThickness, shapeData.gradientFillPoint, shapeData.gradientDirection, (System.Windows.Media.Imaging.BitmapFrame)null);
            shapeStyle.Antialiasing = shapeData.antialiasing;
            shapeStyle.BitmapImageTintColor = GdiConversions.ToMediaColor(shapeData.colorBitmapTint);
            // Old data is released before either branch builds the replacement.
            DrawData.DisposeAndNull(ref drawData);

            if (shapeStyle.m_enumShape != Arction.Wpf.ChartingMVVM.Shape.Bitmap)
            {
                // Non-bitmap shapes are built from the raw shape data, not from the style; the
                // constant arguments (no bitmap, 255, white, false, false) are the same on every
                // call.
                GdiPointShape gdiShape = new GdiPointShape(shapeData.width, shapeData.height, ColorRD.FromArgb(shapeData.color1), ColorRD.FromArgb(shapeData.color2),
                    ColorRD.FromArgb(shapeData.color3), shapeData.angle, shapeData.gradientDirection, shapeData.gradientFillPoint, shapeData.borderWidth,
                    ColorRD.FromArgb(shapeData.colorBorder), shapeData.shape, (IBitmapData)null, 255, ColorRD.White, false, false, shapeData.bodyThickness);
                // The per-point color indices and the coloring target go to the device unchanged.
                drawData = m_Device.CreateShapeList(points, gdiShape, coloringTarget, colorIndices);
                return;
            }

            // Bitmap shapes become a BitmapPoints item that holds the points, the size from the
            // style and the image to draw at each point.
            GdiDrawData bitmapPoints = new GdiDrawData(GdiDrawData.DrawDataKind.BitmapPoints);
            bitmapPoints.SetPoints(points);
            bitmapPoints.BitmapWidth = (float)shapeStyle.m_dWidth;
            bitmapPoints.BitmapHeight = (float)shapeStyle.m_dHeight;
            // The texture ID must be one returned by CreateTexture, because the image comes from
            // that same container.
            bitmapPoints.BitmapImage = m_TextureUVContainer.GetItem(shapeData.textureID).Image;
            drawData = bitmapPoints;
        }

        public void MakeSurfaceSeriesDrawData3D(ref DrawData drawData, ref DrawData wireframeData, RenderingEngineBase.SurfaceFillStyle fillStyle, int iColor,
            ColorRD wireframeColor, IBitmapData bitmapData, int iTextureID, bool bLighting, bool bPrimitiveVertices, int iWidth, int iHeight,
            ref Vector3[][] points, ref int[] colors, Vector2[][] uvCoords, int iBreakpoint, bool bComputeNormals,
            ref int iVertexCount, ref int iIndexCount, ref int iWireframeVertexCount, ref int iWireframeIndexCount,
            bool bComputeReplaced, bool bComputePersistent, bool bDataExists, bool bStreamOut, bool bRenderingLost,
            ref object vertexBuffer, ref object indexBuffer, ref DrawDataType3D vertexFormat, float[,] values)
        {
        }

        public void MakeSurfaceSeriesWireFrameDrawData3D(int iWidth, int iHeight, ref DrawData drawData, ref Vector3[][] points, ref int[] colors,
            LineOptimization eLineOptimization, int iColor, float fLineWidth, LinePattern linePattern, int iLinePatternScale, Vector3 offset,
            bool bPrimitiveVertices, bool bStreamOut, float[,] values)
        {
        }

        public void MakeSurfaceSeriesContourLineDrawData3D(ref DrawData drawData, int iColor, List<Vector3[]> lines, int iLineCount, double dLineWidth,
            Vector3 offset, double dValue = 0d)
        {
        }

        public void MakeWaterfallSeriesDrawData3D(ref DrawData drawData, ref DrawData wireframeData, ref DrawData baseData, RenderingEngineBase.SurfaceFillStyle fillStyle,
            WaterfallWireframeType wireframeType, bool bLighting, bool bPrimitiveVertices, int iColor, float fLineWidth, LinePattern linePattern,
            int iLinePatternScale, Vector3 offset, LineOptimization eLineOptimization, int iWidth, int iHeight, ref Vector3[][] points,
            ref Vector3[][] basePoints, ref PointDouble3DColored[,] coloredPoints, double dBaseLevel, ColorRD baseColor, bool bComputeReplaced,
            bool bComputePersistent, ref object vertexBuffer, ref object indexBuffer, ref DrawDataType3D vertexFormat)
        {
        }

        public void MakeTriangleDrawData(ref DrawData drawData, PointFloat[] points, ColorRD color, bool bStreamOut)
        {
            // This overload and the per-vertex color overload build nothing and set the reference
            // to null; only the int color overload below creates a triangle.
            drawData = null;
        }

        public void MakeTriangleDrawData(ref DrawData drawData, PointFloat[] points, ColorRD[] colors, bool bStreamOut)
        {
            drawData = null;
        }

        public void MakeTriangleDrawData(ref DrawData drawData, PointFloat[] points, int iColor, bool bStreamOut)
        {
            // The device creates one triangle in the given ARGB color.
            drawData = m_Device.CreateTriangle(points, ColorRD.FromArgb(iColor), true);
        }

        public void MakeTriangleListDrawData(ref DrawData drawData, PointFloat[] points, int iColor)
        {
            // Splits the points into consecutive triples, builds one triangle from each, and
            // merges them with CombineDrawData, so the result is the first triangle with the
            // others' vertices appended. 9 points give 3 triangles; 7 points throw
            // ArgumentException because 2·3 ≠ 7. An empty array passes the check and yields null.
            int iPointCount = points.Length;
            int iTriangleCount = points.Length / 3;
            if (iTriangleCount * 3 != iPointCount)
            {
                throw new ArgumentException(GdiStrings.Get(17161));
            }
            List<DrawData> triangles = new List<DrawData>(iTriangleCount);
            for (int i = 0; i < iPointCount; i += 3)
            {
                DrawData triangle = null;
                MakeTriangleDrawData(ref triangle, new PointFloat[] { points[i], points[i + 1], points[i + 2] }, iColor, true);
                triangles.Add(triangle);
            }
            drawData = CombineDrawData(triangles, false, true);
        }

        public void MakeTriangleStripDrawData(ref DrawData drawData, PointFloat[] points, int iColor)
        {
            // A strip reuses the last two points of each triangle: n points give n-2 triangles (i,
            // i+1, i+2), so 5 points give 0-1-2, 1-2-3 and 2-3-4. Fewer than 3 points throw
            // ArgumentException. The merge works as in MakeTriangleListDrawData.
            int iPointCount = points.Length;
            int iTriangleCount = points.Length - 2;
            if (iTriangleCount < 1)
            {
                throw new ArgumentException(GdiStrings.Get(17356));
            }
            List<DrawData> triangles = new List<DrawData>(iTriangleCount);
            for (int i = 0; i < iTriangleCount; i++)
            {
                DrawData triangle = null;
                MakeTriangleDrawData(ref triangle, new PointFloat[] { points[i], points[i + 1], points[i + 2] }, iColor, true);
                triangles.Add(triangle);
            }
            drawData = CombineDrawData(triangles, false, true);
        }

        public void MakeTriangleStripDrawData(ref DrawData drawData, PointFloat3D[] points, int iColor)
        {
        }

        public object CreateWallTrianglesMesh(PointFloat3DNormal[] pts, PointFloat3DNormal[] frontPnts)
        {
            return null;
        }

		#region Contour graphics

		public RectangleRD MeasureStringTight(string strText, SharedFont shFont)
        {            
            return m_Device.MeasureStringTight(strText, shFont);
        }

        public RectangleRD MeasureString(string strText, SharedFont shFont)
        {
            // Uses the same tight measurement as MeasureStringTight, so both measuring calls
            // return the same rectangle.
            return m_Device.MeasureStringTight(strText, shFont);
        }
        #endregion

        #region PLACEHOLDERS FOR MISSING DRAWDATA CONVERSIONS
        public bool MeshIntersects(object radarMesh, ref Ray pickRay, out float hitPosition)
		{
			hitPosition = 0;
			return false;
		}

		public int MaxTextureSize()
		{
			return 0;
		}

		public void PanDrawData(DrawData drawData, float zoomStartX, float zoomEndX)
		{
		}

		public void PrepareFor3D(bool nextToRender)
		{
		}

		public void PrepareRenderTargetSurfaceForSave(int chartListIndex, int wholeImageHeight)
		{
		}
		
		public DrawData MakeIntensityWireframeOuter(IntensityRenderingPoint[][] ZVisual, int width, int height,
			SurfaceWireframeType eWireframeType,
			ColorRD wireframeColor, float fWidth,
			LinePattern linePattern, int iLinePatternScale, 
			LineAntialias antialias)
		{
			return null;
		}

		public void RecreateGraphicsDevice(int width, int height, bool vsync)
		{
		}

		public PointFloat[] RemoveSubsequentDuplicatePoints(PointFloat[] pnts)
		{
			return null;
		}

		public bool ResetDevice(int iWidth, int iHeight, bool vsync)
		{
			// Tracks size changes only. When the width or height differs from the stored size, the
			// size is updated, the render targets are discarded and the map offset or clear is
			// reapplied. The result is false whether or not anything changed. For example, 800×600
			// followed by 1024×600 discards once, and a second 1024×600 call does nothing.
			bool bNOTUSED = false;
			if (m_LastSize.Width != (float)iWidth)
			{
				m_LastSize.Width = (float)iWidth;
				bNOTUSED = true;
			}
			if (m_LastSize.Height != (float)iHeight)
			{
				bNOTUSED = true;
				m_LastSize.Height = (float)iHeight;
			}
			// bNOTUSED is true when at least one dimension changed.
			if (bNOTUSED)
			{
				m_Device.DiscardRenderTargets();
				UpdateGdiPaintOverride();
			}

			return false;
		}

        public bool ReusingAATextureAsRenderTargetSupported()
        {
            return false;
        }

        public void StartDrawingFrame(bool cleanCompletely)
        {
            // Marks the frame as started; EndDrawingFrame sets the flag again.
            m_bFlushedSinceStart = false;
        }

        public bool StencilTestOnRenderTargetTextureNeedsDepthStencilSurface()
        {
            return false;
        }

        public object StoreIndexBufferDataFromIndices(object ibufferIn, DrawData patdata, bool bIsDynamic)
        {
            return null;
        }

		public object StoreVertexBufferDataFrom3DVertices(object vbufferIn, DrawData patdata, bool isDynamic)
		{
			return null;
		}

		public object StoreVertexBufferDataFromVertices(object vbufferIn, DrawData patdata, bool isDynamic, out int iVerticesCount)
		{
			iVerticesCount = 0;
			return null;
		}

		public bool SupportGettingSamplerState()
		{
			return false;
		}

		public void UpdateColorFieldsInVertexBuffer(object vbufferIn, int[][] newColor2Ds, int iOffsetStartX, int iOffsetStartY, bool bIntensityNotHeightMapSeries, int[,] intensityLut)
		{
		}

		public void UpdateIntensityGridPixelTexture(DrawData patOldTexture, out int iTextureID, int iOffsetStartX, int iOffsetStartY)
		{
			iTextureID = -1;
		}

		public void UpdateMapStencilAreaDrawData(ref DrawData[] p_DrawDataPa, ref DrawData[] p_DrawDataPP)
		{
			
		}

		public void UpdatePolygon3DMousePoints(DrawData polygon, ref Matrix p_spin, ref Vector3[] inOutReusablePointsCalcArr, ref Vector3[] inOutReusablePointsStore)
		{
		}

        public void UpdatePolygon3DMousePoints(object indexedDrawing, ref Matrix p_spin, ref Vector3[] inOutReusablePointsCalcArr, ref Vector3[] inOutReusablePointsStore)
        {
        }

        public void UpdateSurfaceGridSeries3DDrawData(ref object replacedElements, ref object fastRender, ref object persistent,
            ref object handleDepending, ref object csgBufferPrimitiveVertices, ref float[] inOutReusableFloatArrForCoordsAndValues,
            ref DrawDataType3D Vertex3DFormat, ref float[,] inOutReusableArrsForContours, int width, int height, int breakpoint,
            bool dataExistsAndScalingNormal, bool primitiveVertices, bool bComputeReplaced, bool bComputePersistent)
        {
        }
		
		public void UpdateValueFieldsInVertexBuffer(object vbdata, int iOffsetStartX, int iOffsetStartY, bool bIsMap, ref double[][] rowFloats, ref float[,] lutArray)
		{
		}

		public VolumeData CreateVolume(byte[] volData, int width, int height, int depth)
		{
			return null;
		}

		public void UpdateVolumeSmoothness(VolumeData data, float smoothness)
		{
		}

		public void UpdateVolume(VolumeData volumeData, byte[] newData, int width, int height, int depth)
		{
		}

		public void UpdateVolumeEmptySpaceSkippingSamplingRate(VolumeData data, int samplingRate)
		{
		}

		public void UpdateVolumeBrtightness(VolumeData data, float red, float green, float blue)
		{
		}

		public void UpdateVolumeDarkness(VolumeData data, float red, float green, float blue)
		{
		}

		public void UpdateVolumeSliceRange(VolumeData data, float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
		{
		}

		public void UpdateVolumeThreashold(VolumeData data, float red, float green, float blue, float alpha, float lut, float value)
		{
		}

		public void UpdateVolumeSamplingRateOptions(VolumeData data, bool preferSampleCountByX, int sampleCountX, int sampleCountY, int sampleCountZ, int sampleCountMin, int sampleCountMax)
		{
		}

		public void UpdateVolumeRayFunction(VolumeData data, RayFunction ray)
		{
		}

		public void UpdateVolumeOpacity(VolumeData data, float opacity)
		{
		}

		public DrawData MakeLegendIconLineDrawData(int lineWidthInReferenceResolution, PointFloat[] buff, bool bCurve, float fLineWidth,
			LinePattern enumPattern, LineAntialias enumLineAntialias, int iColor, LineJointMitering enumLineJoint, bool bStreamout, bool bOffset0)
		{
			return null;
		}

		public bool UseAuxSurface()
		{
			return false;
		}

		public bool UseSaveSurface()
		{
			return false;
		}

		public bool VSync()
		{
			return false;
		}
        
        public void SetMargins(int left, int top, int right, int bottom)
        {
        }

        public void UpdateTextureFromStream(int textureId, Stream imageStream)
        {
        }

        public bool ZoomRectEnabled
        {
            get { return false; }
            set { }
        }

        public void SetZoomRect(PointFloat start, PointFloat end)
        {}

        public void SetZoomRect(float left, float top, float right, float bottom)
        {
        }

        public void SetDpiFactor(float fDpiScalingX, float fDpiScalingY, bool bDpiScalingAffectsReferenceResolution)
        {            
        }

        public bool TextureSizeMatch(int textureID, int width, int height)
        {
            return false;
        }

        public bool HasRenderedImage
        {
            get { return false; }
        }

        public bool IsDisposing
        {
            get { return m_bDisposing; }
        }

        public bool HeadlessMode { get; set; }
        public bool ServiceMode
        {
            // True when the process runs in Windows session 0, the session used by services.
            get { return Process.GetCurrentProcess().SessionId == 0; }
        }

        public RectangleRD SetViewPort(RectangleRD vp)
        {
            // Returns the requested viewport unchanged.
            return vp;
        }
        public double FPS
        {
            get { return -1; }
        }

        public bool IsQLAASupported
        {
            get
            {
                return false;
            }
        }

        public bool QLAA
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
		#endregion

        /// <summary>
        /// Most of the explicit interface members from here on throw NotSupportedException. The
        /// exceptions are ShiftDrawData2D, which is implemented, a group of six members that only
        /// call Debugger.Break, and the empty blend hooks at the end.
        /// </summary>
        DrawData IRenderingEngine.CreateBox(float width, float height, float depth)
        {
            throw new NotSupportedException();
        }

        public void UpdateMeshColors(EngineMesh mesh, int[] colors)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.CreateCylinder(float h, float r, float r2, int numSegments, int detailLvl)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.CreateTorus(float outerRadius, float innerRadius, int ringSegments, int sSegments)
        {
            throw new NotSupportedException();
        }

        public void Transform3DDrawDataPositions(DrawData patdataIn, ref Matrix spin)
        {
            throw new NotSupportedException();
        }

        public float IsMouseOver3DPieSlice(bool bDonut, Vector3 center, DrawData drawData, ref Ray pickRay, Vector3 slice, out Vector3 hitPoint, out float hitDistance)
        {
            throw new NotSupportedException();
        }

        public bool IsMouseOverVolumeData(VolumeData volumeData, float x, float y, Ray pickRay, Vector3[] points, Vector3[] normals, out float hitDistance, bool bCheckAll)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeBoxDrawData3D(float width, float height, float depth, Vector3 slice, ColorRD color)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeCenteredTriangleDrawData(PointFloat centerP, PointFloat[] pntsP, ColorRD color, bool bOffset0duringRender)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeConeDrawData3D(float h, float r, int numSegments, Vector3 myslice, ColorRD color, bool bVolumeIfNotSurface)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeConeDrawData3D(float h, float r, int numSegments, Matrix spinMatrixToConeTop, ColorRD color)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeCylinderDrawData3D(float h, float r, int numSegments, Vector3 myslice, ColorRD color)
        {
            throw new NotSupportedException();
        }

        List<DrawData> IRenderingEngine.MakeLineDrawData(DrawColumnForArea[] columns, bool bHigh, bool bLow, bool bClosed,
            float fHighWidth, LinePattern highPattern, int iHighPatternScale, LineAntialias highAntialias, LineJointMitering highJoint, int iHighColor,
            float fLowWidth, LinePattern lowPattern, int iLowPatternScale, LineAntialias lowAntialias, LineJointMitering lowJoint, int iLowColor, int iCount)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeLineDrawData3D(Vector3[] xyzPointsP, bool bCurve, float fLineWidth, LineOptimization eLineOptimization, LinePattern enumPattern, int iPatternScale, LineAntialias enumLineAntialias, ColorRD colLine, LineJointMitering enumLineJoint)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeLineDrawData3D(Vector3[] xyzPointsP, bool bCurve, float fLineWidth, LineOptimization eLineOptimization, LinePattern enumPattern, int iPatternScale, LineAntialias enumLineAntialias, ColorRD[] colLines, LineJointMitering enumLineJoint)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeMultiColorRectListDrawData(PointFloat[] cornersPixels, float minX, float minY, float width, float height, Shape shape, GradientFillPoint fillPoint, Direction gradDir, ColorRD c0, ColorRD c1, ColorRD c2, ColorRD c3, int[] indices)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakePieSliceDrawData3D(float innerRadius, float outerRadius, float height, int segments, int precisionCircum, double startAngleDegrees, double endAngleDegrees, Vector3 slice, ColorRD color, out Vector3 bisectorAxis0, out Vector3 bisectorAxis1, out Vector3 bisectorForCenterPoint)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakePieSliceDrawData3DTorus(float x, float z, float innerRadius, float outerRadius, int segments, int precisionCircum, double startAngleDegrees, double endAngleDegrees, Vector3 slice, ColorRD color, out Vector3 bisectorAxis0, out Vector3 bisectorAxis1, out Vector3 bisectorForCenterPoint)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakePointDrawData(PointFloat[] xy, ColorRD[] colors)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakePointDrawData3D(PointFloat3DWithIndex[] points, ColorRD clr, int drawingLimit)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakePointDrawData3D(PointFloat3DWithIndex[] points, ColorRD[] clr, int drawingLimit)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakePyramidDrawData3D(float fRadius, float fHeight, float fDepth, Vector3 myslice, ColorRD color, bool bVolumeIfNotSurface)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeRectangleDrawData(StockSeriesPointCoordinates[] stockSeriesPointCoordinates,
            ColorRD clrWindow, ColorRD clrRise, ColorRD clrNone, ColorRD clrFall,
            GradientFill clrRiseFill, GradientFill clrFallFill)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeRectangleRotatedDrawData(RectangleRD rectPixelCoordsP, double dAngleInDegreesP, ColorRD clrWindowP)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeRectListDrawData(RectangleRD[] rectanglesP, ColorRD clrWindowIfNeededByFillP, ColorRD clrFill,
            Direction eGradinetFillDirection, float iLineWidth, ColorRD clrBorderPolygon)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeRoundedCylinderDrawData3D(float h, float r, float roundingRadius, int numSegments, int precision, Vector3 myslice, ColorRD color)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeShapeDrawData(PointFloat xyPosCenter, float width, float height, PointShape3D eShape, ColorRD clr)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeWallDrawDataFromTriangleList(PointFloat3DNormal[] pts, PointFloat3DNormal[] frontPnts)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.RebuildWireframeInner(IntensityRenderingPoint[][] pts, int width, int height,
            SurfaceWireframeType eWireframeType,
            ColorRD wireframeColor, float fWidth,
            LinePattern linePattern, int iLinePatternScale, LineAntialias antialias)
        {
            throw new NotSupportedException();
        }

        public void UpdateSurfaceGridSeries3DDrawData(ref DrawData replacedElements, ref DrawData fastRender, ref DrawData persistent, ref object handleDepending, ref object csgBufferPrimitiveVertices, ref float[] inOutReusableFloatArrForCoordsAndValues, ref DrawDataType3D Vertex3DFormat, ref float[,] inOutReusableArrsForContours, int width, int height, int breakpoint, bool dataExistsAndScalingNormal, bool primitiveVertices, bool bComputeReplaced, bool bComputePersistent)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeHighlightedTriangleDrawData(DrawData drawDataIn, ColorRD clrIn, double dThickness)
        {
            throw new NotSupportedException();
        }

        object IRenderingEngine.StoreIndexBufferDataFromIndices(object ibufferIn, DrawData patdata, bool bVolumeNotSurface)
        {
            throw new NotSupportedException();
        }

		DrawData IRenderingEngine.ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData patdataIn, bool bDisposeOld)
        {
            throw new NotSupportedException();
        }

		DrawData IRenderingEngine.ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData patdataIn)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakePolygon3DDrawData(PointDouble3D[] points, int iPolygonColor, RenderingEngineBase.Material polyMaterial, out DrawData drawDataOut)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.ShiftDataX(List<DrawData> drawDataList, float xAxisShiftAmout)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.ShiftDrawData2D(DrawData drawData, float xAxisShift, float yAxisShift)
        {
			// Returns a shifted copy: each vertex is moved by the two offsets, and only the object
			// that Copy returns is changed. Zero offsets give an unshifted copy; null input or
			// input of another type returns null.
			GdiDrawData source = drawData as GdiDrawData;
			GdiDrawData patdataNew = source != null ? source.Copy() as GdiDrawData : null;

			if (patdataNew != null)
			{
				if (xAxisShift != 0 || yAxisShift != 0)
				{
					for (int i = 0; i < patdataNew.Vertices.Count; i++)
					{
						patdataNew.Vertices[i] = new PointFloat(patdataNew.Vertices[i].X + xAxisShift, patdataNew.Vertices[i].Y + yAxisShift);
					}
				}
			}

            return patdataNew;
        }

        public DrawDataType3D Get3DDDType(object vbdata)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.MakeRectangleTextureDrawData(ref DrawData drawData, int texID, float left, float top, float right, float bottom,
            bool textureMatrix, bool offset0, bool streamOut)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.CreateSphere(float radius, int hDivs, int vDivs)
        {
            throw new NotSupportedException();
        }

        DrawData IRenderingEngine.Make3DBarShape2DDrawData(PointFloat xyPosCenterP, SizeFloat sizeP, BarShape3D eBarShape, ColorRD color)
        {
            throw new NotSupportedException();
        }
        
        public void UpdateColorToClip(VolumeData data, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax, bool enabled)
        {
            throw new NotSupportedException();
        }

        void IRenderingEngine.UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] factor)
        {
            // Calls Debugger.Break and does nothing else; the five members after it behave the
            // same way.
            Debugger.Break();
        }

        void IRenderingEngine.UpdateMultiSeriesDrawData(ref DrawData drawData, double[][,] vertexX, float[][][] vertexY, double[][][,] stackedVertexX, MultiSeriesCommonProperties multiSeriesCommonProperties)
        {
            Debugger.Break();
        }

        void IRenderingEngine.RenderMultiSeriesDrawData(DrawData drawData, MultiSeriesCommonProperties multiSeriesCommonProperties, int firstInstanceIndex)
        {
            Debugger.Break();
        }

        void IRenderingEngine.PrepareRenderRectangles()
        {
            Debugger.Break();
        }

        void IRenderingEngine.RenderRectangles(List<double[,]> rows, List<ColorRD> rowColors, List<double[]> relLeft, List<RectType[]> types, List<RectangleRD> axisAreas, List<DrawData> toRender, ColorRD borderColor, DrawData mouseTarget, ref DrawData mouseHit, int firstInstanceIndex)
        {
            Debugger.Break();
        }

        void IRenderingEngine.Order3DTriangles(DrawData data, Vector3 view)
        {
            Debugger.Break();
        }

        /// <summary>
        /// The blend hooks accept their arguments and do nothing.
        /// </summary>
        void IRenderingEngine.PrepareRenderWithBlendOIT(RectangleRD vp, bool clearAll)
        {
            
        }

        void IRenderingEngine.RenderWithBlendOIT(RectangleRD viewport)
        {
            
        }

        void IRenderingEngine.RestoreFromBlendOITRendering()
        {
            
        }
	}
}
//! \endcond
