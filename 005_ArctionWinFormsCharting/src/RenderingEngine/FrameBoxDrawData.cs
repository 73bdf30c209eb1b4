using Arction.RenderingEngine;
using Arction.WinForms.Charting.Views.View3D;
using System;

namespace Arction.WinForms.Charting.RenderingEngine
{
    /// <summary>
    /// Drawdata class for drawing the user settable framebox of the view. 
    /// </summary>
    class FrameBoxDrawData : RenderingEngineWrapper
    {
        /// <summary>
        /// The framebox lines drawdata. 
        /// </summary>
        Arction.RenderingEngine.DrawData FrameBoxDrawDataInt;

        /// <summary>
        /// Constructor. 
        /// </summary>
        public FrameBoxDrawData()
            :this(null, null)
        {
        }

        /// <summary>
        /// Both arguments may be null through the parameterless constructor; CreateFrameBoxDrawData
        /// later requires a View3D owner and FrameBox settings.
        /// </summary>
        public FrameBoxDrawData(IChartNode owner, Arction.WinForms.Charting.Views.View3D.FrameBox ui)
            : base(owner, ui)
        {
        }

        override protected void Dispose(bool disposing)
        {
            // Managed draw data is released only when disposing explicitly; the reference is
            // cleared in either case.
            if (disposing && FrameBoxDrawDataInt != null)
            {
                FrameBoxDrawDataInt.Dispose();
            }
            FrameBoxDrawDataInt = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Draw. 
        /// </summary>
        /// <param name="rendEngine"></param>
        internal override void Draw(IRenderingEngine rendEngine)
        {
            // Rebuilt on any settings change or when no draw data exists, so with Style Off it is
            // rebuilt on every Draw call.
            if (HasChanges || FrameBoxDrawDataInt == null)
            {
                CreateFrameBoxDrawData(rendEngine);
            }

            //draws framebox drawdata
            if (FrameBoxDrawDataInt != null)
            {
                rendEngine.DrawWithDrawData(FrameBoxDrawDataInt);
            }
        }

        internal override void FreeDrawData()
        {
            // Releases GPU-side data without disposing the wrapper; the next Draw recreates it.
            DrawData.Dispose(FrameBoxDrawDataInt);
            FrameBoxDrawDataInt = null;
        }

        /// <summary>
        /// Returns a string that represents the DrawData object.
        /// </summary>
        /// <returns>A string that represents the DrawData object.</returns>
        public override string ToString()
        {
            return "";
        }

        //Creates the framebox lines drawdata object for drawing
        void CreateFrameBoxDrawData(IRenderingEngine rendEngine)
        {
            // Throws rather than drawing; the box dimensions come from the View3D owner only.
            if (!(GetOwnerView() is Views.View3D.View3D))
                throw new ArgumentException("View must be of type View3D!");

            //Get rid of the old
            if (FrameBoxDrawDataInt != null)
            {
                // The old draw data is released before any early return, so switching Style to Off
                // removes the drawn box.
                FrameBoxDrawDataInt.Dispose();
            }
            FrameBoxDrawDataInt = null;

            Views.View3D.FrameBox frameBox = (GetUiSettings() as Views.View3D.FrameBox);
            if( frameBox == null )
                throw new ArgumentException("UI settings must be of type FrameBox!");

            //If Framebox is disabled, release
            if (frameBox.StyleInt == Views.View3D.FrameBox.FrameBoxStyle.Off)
            {
                // Clears the change flag even though nothing is drawn, leaving FrameBoxDrawDataInt
                // null.
                HasChanges = false;
                return;
            }

            Views.View3D.View3D view3D = GetOwnerView() as Views.View3D.View3D;

            Arction.RenderingDefinitions.PointFloat3D boxStartCorner = new Arction.RenderingDefinitions.PointFloat3D(0, 0, 0);
            // The box spans from the origin to the view dimensions, e.g. width 100, height 50,
            // depth 80 gives a box from (0,0,0) to (100,50,80).
            Arction.RenderingDefinitions.SizeFloat3D boxSize = new Arction.RenderingDefinitions.SizeFloat3D(
                (float)view3D.m_dimensions.m_dWidth, (float)view3D.m_dimensions.m_dHeight, (float)view3D.m_dimensions.m_dDepth);
            Arction.RenderingDefinitions.RectFloat3D boxRect = new Arction.RenderingDefinitions.RectFloat3D(boxStartCorner, boxSize);

            //Create box
            FrameBoxDrawDataInt = view3D.MakeBoxBordersDrawData(boxRect, frameBox.LineColorInt);

            // Cleared only after the new draw data exists; an exception above leaves the flag set
            // so the next Draw retries.
            HasChanges = false;
        }
    }
}
