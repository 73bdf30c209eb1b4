using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.Wpf.ChartingMVVM;
using PointFloat = Arction.RenderingDefinitions.PointFloat;
using LinePattern = Arction.Wpf.ChartingMVVM.LinePattern;
using Direction = Arction.Wpf.ChartingMVVM.Direction;
using Shape = Arction.Wpf.ChartingMVVM.Shape;
using GradientFillPoint = Arction.Wpf.ChartingMVVM.GradientFillPoint;
using PointColoringTarget = Arction.RenderingDefinitions.PointColoringTarget;

internal class ryehk : IDisposable
{
    /// <summary>
    /// Clamp limits for rectangle corners added to clip paths in AddGeometryToPath. A corner at x =
    /// -5e6 is moved to -1e6, so a pair spanning -5e6..20 yields a rectangle 1000020 wide.
    /// </summary>
    private const float CoordinateMin = -1e6f;
    private const float CoordinateMax = 1e6f;

    /// <summary>
    /// Supplies the target type (txfpf), the output file name (txfph) and the object txfpg whose
    /// rdxkc and rdxkb are passed as width and height whenever a bitmap is created; all of these
    /// are read again on every tdbpl call.
    /// </summary>
    private ryehg m_renderTarget;

    /// <summary>
    /// GDI+ surface for the target types other than yfydq. Drawing, clipping and measuring methods
    /// test this field first and turn to xegxb only when it is null. tdbpl, tdbpm and Dispose
    /// replace or dispose it according to m_ownsGraphics and the target type.
    /// </summary>
    internal Graphics xegxa;
    /// <summary>
    /// Drawing sink that tdbpl creates for the yfydq target, sized from the chart's rdxkc and
    /// rdxkb. tdbpm writes its cupls text to m_fileName and then drops it, so tdbpl has to run
    /// again before this target can be drawn a second time.
    /// </summary>
    internal ryees xegxb;
    /// <summary>
    /// Graphics over a helper bitmap whose device context is held open as the reference context of
    /// the metafile targets. ReleaseHdc is called on it before Dispose, which is the order used in
    /// Dispose, tdbpl and tdbpm.
    /// </summary>
    private Graphics m_hdcGraphics;
    /// <summary>
    /// Metafile being recorded for the yfydp and yfydr targets; its content is completed when tdbpm
    /// disposes it.
    /// </summary>
    private Metafile m_metafile;
    /// <summary>
    /// Backing bitmap of the yfydo target, saved and disposed in tdbpm. For the metafile targets it
    /// only provides the device context behind m_hdcGraphics.
    /// </summary>
    private Bitmap m_bitmap;

    /// <summary>
    /// Output path copied from the render target in tdbpl. Each file-based target throws there when
    /// it is null, and tdbpm writes the frame to it.
    /// </summary>
    private string m_fileName;
    /// <summary>
    /// Last rectangle passed to tdbqn; tdbqm returns it and tdbpw applies it again.
    /// </summary>
    [NonSerialized] private RectangleRD m_clipRect;

    /// <summary>
    /// Target kind read from the render target in tdbpl. It decides which surface is built, whether
    /// drawing goes to xegxa or xegxb, and what tdbpm does at the end of a frame.
    /// </summary>
    private ryeba m_targetType;

    /// <summary>
    /// Shapes whose union is intersected with the current clip when tdbpu runs. Winding fill mode
    /// makes overlapping shapes add up instead of cancelling each other out. The path is emptied
    /// only by tdbpt.
    /// </summary>
    [NonSerialized] private GraphicsPath m_includePath = new GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
    /// <summary>
    /// Shapes that tdbpu removes from the clip after the include path has been applied.
    /// </summary>
    [NonSerialized] private GraphicsPath m_excludePath = new GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);

    internal bool xegxj = true;
    internal bool xegxk;
    /// <summary>
    /// True when xegxa was created here and may be disposed. tdbpl sets it false only for yfydm,
    /// whose Graphics belongs to the render target.
    /// </summary>
    private bool m_ownsGraphics = true;

    /// <summary>
    /// Set to true as soon as Dispose runs, before any resource is released.
    /// </summary>
    internal bool xegxn;
    internal bool xegxo = true;

    /// <summary>
    /// Color table stored by tdbrj together with m_values.
    /// </summary>
    private ColorRD[] m_colors;
    private float[][] m_values;

    /// <summary>
    /// The surface is built right away, so a file-based target with a null file name makes
    /// construction throw, and the yfydn target always throws.
    /// </summary>
    public ryehk(ryehg renderTarget, LightningChart chart)
    {
        this.m_renderTarget = renderTarget;
        this.m_chart = chart;
        this.Initialize();
    }

    /// <summary>
    /// Chart used to report drawing errors through cslvn, to size xegxb and, in tdbrq and the line
    /// helpers, to reach the XY view's sample series and coordinate conversion.
    /// </summary>
    private LightningChart m_chart;

    /// <summary>
    /// Standard dispose pattern; the finalizer call is suppressed because the resources are
    /// released here.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases what this instance created and nulls the surface fields whether disposing is true
    /// or not. A Graphics borrowed from the render target (yfydm, or whenever m_ownsGraphics is
    /// false) is left to its owner. The View2D form bitmap is never disposed here, only the
    /// Graphics drawn onto it.
    /// </summary>
    private void Dispose(bool disposing)
    {
        this.xegxn = true;
        if (disposing)
        {
            if (this.xegxa != null)
            {
                if (this.m_targetType != ryeba.yfydm && this.m_ownsGraphics)
                {
                    this.xegxa.Dispose();
                }
            }
            if (this.m_hdcGraphics != null)
            {
                // The device context taken with GetHdc in tdbpl is released before the Graphics
                // that holds it is disposed.
                this.m_hdcGraphics.ReleaseHdc();
                this.m_hdcGraphics.Dispose();
            }
            if (this.m_metafile != null)
            {
                this.m_metafile.Dispose();
            }
            if (this.m_bitmap != null)
            {
                this.m_bitmap.Dispose();
            }
            if (m_includePath != null)
            {
                m_includePath.Dispose();
            }
            if (m_excludePath != null)
            {
                m_excludePath.Dispose();
            }
        }
        this.xegxa = null;
        this.m_hdcGraphics = null;
        this.m_metafile = null;
        this.m_bitmap = null;
    }

    /// <summary>
    /// Temporary file that receives the EMF-only metafile of the yfydr target; tdbpm converts it
    /// into m_fileName and then deletes it.
    /// </summary>
    private string m_tempFileName;

    /// <summary>
    /// Builds the first drawing surface; tdbpl can also be called again later to rebuild it from
    /// the render target.
    /// </summary>
    private void Initialize()
    {
        this.tdbpl();
    }

    /// <summary>
    /// Creates the drawing surface for the current target of m_renderTarget. An owned Graphics and
    /// any bitmap from an earlier call are disposed first. The target type and file name are then
    /// read again, and the switch builds the new surface. Most cases either return with a surface
    /// or throw when a required file name is missing.
    /// </summary>
    public void tdbpl()
    {
        if (this.xegxa != null)
        {
            if (this.m_ownsGraphics)
            {
                this.xegxa.Dispose();
                this.xegxa = null;
            }
        }
        if (this.m_bitmap != null)
        {
            this.m_bitmap.Dispose();
            this.m_bitmap = null;
        }

        this.m_targetType = this.m_renderTarget.txfpf;
        this.m_fileName = this.m_renderTarget.txfph;

        // The previous ownership flag is kept so that a target type not listed in the switch
        // leaves ownership as it was; the listed types that build a surface set the flag
        // themselves.
        bool flag = this.m_ownsGraphics;
        this.m_ownsGraphics = true;

        switch (this.m_targetType)
        {
            // Bitmap target: drawing goes into an in-memory bitmap of the target size, which tdbpm
            // saves in a format picked from the file name.
            case ryeba.yfydo:
                if (this.m_fileName != null)
                {
                    if (this.m_bitmap != null)
                    {
                        this.m_bitmap.Dispose();
                    }
                    this.m_bitmap = new Bitmap(this.m_renderTarget.txfpg.rdxkc, this.m_renderTarget.txfpg.rdxkb);
                    this.xegxa = Graphics.FromImage(this.m_bitmap);
                    return;
                }
                else
                    throw new Exception(ryehn.relyo(47434));

            // This target type is not supported and always throws.
            case ryeba.yfydn:
                throw new NotImplementedException(ryehn.relyo(47394));

            // EMF+ dual metafile recorded straight into m_fileName. The metafile needs a reference
            // device context, which is taken from a Graphics over a helper bitmap of the target
            // size; xegxa then records into the metafile.
            case ryeba.yfydp:
                if (this.m_fileName != null)
                {
                    if (this.m_bitmap != null)
                    {
                        this.m_bitmap.Dispose();
                    }
                    this.m_bitmap = new Bitmap(this.m_renderTarget.txfpg.rdxkc, this.m_renderTarget.txfpg.rdxkb);
                    if (this.m_hdcGraphics != null)
                    {
                        this.m_hdcGraphics.ReleaseHdc();
                        this.m_hdcGraphics.Dispose();
                    }
                    this.m_hdcGraphics = Graphics.FromImage(this.m_bitmap);
                    if (this.m_metafile != null)
                    {
                        this.m_metafile.Dispose();
                    }
                    // GetHdc locks the helper Graphics until ReleaseHdc; tdbpm and Dispose release
                    // it once the metafile is finished.
                    this.m_metafile = new Metafile(this.m_fileName, this.m_hdcGraphics.GetHdc(), System.Drawing.Imaging.EmfType.EmfPlusDual);
                    this.xegxa = Graphics.FromImage(this.m_metafile);
                    return;
                }
                else
                    throw new Exception(ryehn.relyo(47560));

            // EMF-only metafile recorded into a temporary file instead of m_fileName. tdbpm passes
            // the temporary and final paths to ryehf.yoakg and then deletes the temporary file.
            case ryeba.yfydr:
                if (this.m_fileName != null)
                {
                    if (this.m_bitmap != null)
                    {
                        this.m_bitmap.Dispose();
                    }
                    this.m_bitmap = new Bitmap(this.m_renderTarget.txfpg.rdxkc, this.m_renderTarget.txfpg.rdxkb);
                    if (this.m_hdcGraphics != null)
                    {
                        this.m_hdcGraphics.ReleaseHdc();
                        this.m_hdcGraphics.Dispose();
                    }
                    this.m_hdcGraphics = System.Drawing.Graphics.FromImage(this.m_bitmap);
                    if (this.m_metafile != null)
                    {
                        this.m_metafile.Dispose();
                    }
                    // GetTempFileName creates an empty file with a unique name, which the Metafile
                    // constructor then writes into.
                    this.m_tempFileName = Path.GetTempFileName();
                    this.m_metafile = new Metafile(this.m_tempFileName, this.m_hdcGraphics.GetHdc(), EmfType.EmfOnly);
                    this.xegxa = Graphics.FromImage(this.m_metafile);
                    return;
                }
                throw new Exception(ryehn.relyo(47526));

            // No GDI+ surface here: drawing goes to an ryees sized from the chart. The file name
            // is checked now but used only when tdbpm writes the result.
            case ryeba.yfydq:
                if (this.m_fileName != null)
                {
                    this.xegxb = new ryees(this.m_chart.rdxkc, this.m_chart.rdxkb);
                    return;
                }
                else
                    throw new Exception(ryehn.relyo(47540));

            // Draws into the View2D's own form bitmap, so the picture stays with the view. When
            // rdxiy is not a View2D, no surface is created here.
            case ryeba.yfydl:
                if (this.m_renderTarget.txfpg.rdxiy != null && this.m_renderTarget.txfpg.rdxiy is Arction.Wpf.ChartingMVVM.Views.View2D)
                {
                    var view = this.m_renderTarget.txfpg.rdxiy as Arction.Wpf.ChartingMVVM.Views.View2D;

                    // m_bResizing is read before the form bitmap is touched and written back
                    // afterwards, so the view's flag reads the same after this block as before it.
                    bool resizing = view.m_bResizing;

                    // The form bitmap is reused while its size matches the target, for example
                    // 800x600 against an 800x600 target. It is replaced otherwise, for example
                    // when the target grows to 801 wide.
                    if (view.m_bitmapForm == null || view.m_bitmapForm.Width != m_renderTarget.txfpg.rdxkc || view.m_bitmapForm.Height != m_renderTarget.txfpg.rdxkb)
                    {
                        if (view.m_bitmapForm != null)
                        {
                            view.m_bitmapForm.Dispose();
                            view.m_bitmapForm = null;
                        }
                        view.m_bitmapForm = new Bitmap(this.m_renderTarget.txfpg.rdxkc, this.m_renderTarget.txfpg.rdxkb);
                    }

                    // The Graphics is owned here (m_ownsGraphics stays true) while the bitmap
                    // stays with the view. tdbpm keeps this Graphics, but Dispose and the next
                    // tdbpl call dispose it.
                    xegxa = Graphics.FromImage(view.m_bitmapForm);

                    view.m_bResizing = resizing;

                    return;
                }
                else
                    break;

            // Borrowed Graphics from the render target; marking it as not owned keeps tdbpl, tdbpm
            // and Dispose from disposing it.
            case ryeba.yfydm:
                this.xegxa = this.m_renderTarget.txfpg.rdxjq;
                this.m_ownsGraphics = false;
                return;
            // Unlisted target types create no surface and restore the earlier ownership flag.
            default:
                this.m_ownsGraphics = flag;
                break;
        }
    }

    /// <summary>
    /// Finishes the current frame. Owned Graphics of the file-based targets are disposed first,
    /// which ends recording into a metafile before the metafile itself is disposed. Each target
    /// then writes or converts its output, while the screen targets yfydl and yfydm keep their
    /// surface for later frames.
    /// </summary>
    public void tdbpm()
    {
        if (this.xegxa != null)
        {
            // Only yfydm and yfydl keep their Graphics across frames.
            if ((this.m_targetType != ryeba.yfydm) && (this.m_targetType != ryeba.yfydl) && (this.m_ownsGraphics))
            {
                this.xegxa.Dispose();
                this.xegxa = null;
            }
        }
        switch (this.m_targetType)
        {
            // Unsupported target type; it throws here just as it does in tdbpl.
            case ryeba.yfydn:
                throw new NotImplementedException(ryehn.relyo(47490));

            // Writes the text returned by xegxb.cupls to m_fileName, creating or overwriting the
            // file. xegxb is then dropped, so later drawing calls find no surface until tdbpl runs
            // again.
            case ryeba.yfydq:
                string content = this.xegxb.cupls();
                StreamWriter writer = File.CreateText(this.m_fileName);
                writer.Write(content);
                writer.Close();
                this.xegxb = null;
                return;

            // Disposing the metafile completes the file already being written at m_fileName; the
            // helper device context is then released and its Graphics disposed.
            case ryeba.yfydp:
                if (this.m_metafile != null)
                {
                    this.m_metafile.Dispose();
                    this.m_metafile = null;
                }
                if (this.m_hdcGraphics != null)
                {
                    this.m_hdcGraphics.ReleaseHdc();
                    this.m_hdcGraphics.Dispose();
                    this.m_hdcGraphics = null;
                }
                return;

            // The helper context and the metafile are released first, so the temporary file is
            // complete before it is passed to ryehf.yoakg together with the render target's window
            // handle and the final path.
            case ryeba.yfydr:
                if (this.m_hdcGraphics != null)
                {
                    this.m_hdcGraphics.ReleaseHdc();
                    this.m_hdcGraphics.Dispose();
                    this.m_hdcGraphics = null;
                }
                if (this.m_metafile != null)
                {
                    this.m_metafile.Dispose();
                    this.m_metafile = null;
                }

                ryehf.yoakg(this.m_renderTarget.txfpg.Handle, this.m_tempFileName, this.m_fileName);
                // Deleted once the conversion call has returned; if that call throws, this line is
                // not reached and the temporary file stays.
                System.IO.File.Delete(this.m_tempFileName);
                return;

            // Picks the image format by searching m_fileName for four strings from ryehn.relyo, in
            // order: the first two select JPEG, the third GIF, the fourth BMP, and anything else
            // gives PNG. Contains matches anywhere in the path, so the first match in this order
            // wins.
            case ryeba.yfydo:
                if (this.m_fileName.Contains(ryehn.relyo(48680)) || this.m_fileName.Contains(ryehn.relyo(48691)))
                {
                    this.m_bitmap.Save(this.m_fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
                else if (this.m_fileName.Contains(ryehn.relyo(48701)))
                {
                    this.m_bitmap.Save(this.m_fileName, System.Drawing.Imaging.ImageFormat.Gif);
                }
                else if (this.m_fileName.Contains(ryehn.relyo(48696)))
                {
                    this.m_bitmap.Save(this.m_fileName, System.Drawing.Imaging.ImageFormat.Bmp);
                }
                else
                {
                    this.m_bitmap.Save(this.m_fileName, System.Drawing.Imaging.ImageFormat.Png);
                }
                // The bitmap is released after saving, so another tdbpl call is needed before
                // drawing to this target again.
                this.m_bitmap.Dispose();
                this.m_bitmap = null;
                return;

            // Nothing is written for the view and borrowed-Graphics targets; their surface stays
            // valid.
            case ryeba.yfydl:
                return;

            case ryeba.yfydm:
                return;
        }
    }

    /// <summary>
    /// Draws each geometry with tdbpz and its default dispose=true, so every geometry in the list
    /// has its pen and brush disposed afterwards while the list and the points stay in place.
    /// </summary>
    internal void tdbpn(List<ryehh> geometries)
    {
        foreach (ryehh geometry in geometries)
            tdbpz(geometry);
    }

    /// <summary>
    /// Adds a rectangle to the include clip path; AddRectangleToPath skips empty rectangles and
    /// truncates coordinates to integers.
    /// </summary>
    internal void tdbpo(RectangleRD rect)
    {
        AddRectangleToPath(m_includePath, rect);
    }

    /// <summary>
    /// Adds several geometries to the include clip path; AddGeometryToPath skips null entries.
    /// </summary>
    internal void tdbpp(List<ryehh> geometries)
    {
        foreach (ryehh geometry in geometries)
            AddGeometryToPath(this.m_includePath, geometry);
    }

    /// <summary>
    /// Same as tdbps: adds one geometry to the include clip path.
    /// </summary>
    internal void tdbpq(ryehh geometry)
    {
        tdbps(geometry);
    }

    /// <summary>
    /// Same as tdbpo: adds a rectangle to the include clip path.
    /// </summary>
    internal void tdbpr(RectangleRD rect)
    {
        tdbpo(rect);
    }

    /// <summary>
    /// Adds one geometry to the include path; only the polygon, rectangle and triangle kinds
    /// contribute shapes.
    /// </summary>
    internal void tdbps(ryehh geometry)
    {
        if (geometry == null)
            return;

        AddGeometryToPath(m_includePath, geometry);
    }

    /// <summary>
    /// Empties both clip paths by disposing them and putting new Winding paths in their place.
    /// Without this call the paths keep growing across calls, which is why tdbro and tdbrp run it
    /// before collecting a fresh clip.
    /// </summary>
    internal void tdbpt()
    {
        if (m_includePath != null)
            m_includePath.Dispose();
        if (m_excludePath != null)
            m_excludePath.Dispose();

        m_includePath = new GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
        m_excludePath = new GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
    }

    /// <summary>
    /// Applies the collected clip paths to whichever surface exists, preferring xegxa. The include
    /// path is intersected first and the exclude path subtracted second. An empty path is skipped,
    /// so an empty include path leaves the clip unchanged instead of clipping everything away.
    /// </summary>
    internal void tdbpu()
    {
        if (this.xegxa != null)
        {
            if (m_includePath != null && 0 < m_includePath.PointCount)
                xegxa.SetClip(m_includePath, System.Drawing.Drawing2D.CombineMode.Intersect);

            if (m_excludePath != null && 0 < m_excludePath.PointCount)
                xegxa.SetClip(m_excludePath, System.Drawing.Drawing2D.CombineMode.Exclude);
        }
        else if(xegxb != null)
        {
            if (m_includePath != null && 0 < m_includePath.PointCount)
                this.xegxb.qeiii(m_includePath, System.Drawing.Drawing2D.CombineMode.Intersect);

            if (m_excludePath != null && 0 < m_excludePath.PointCount)
                this.xegxb.qeiii(m_excludePath, System.Drawing.Drawing2D.CombineMode.Exclude);

        }
    }

    /// <summary>
    /// Adds one geometry to the exclude path, which tdbpu subtracts from the clip.
    /// </summary>
    internal void tdbpv(ryehh geometry)
    {
        if (geometry == null)
            return;

        AddGeometryToPath(m_excludePath, geometry);
    }

    /// <summary>
    /// Applies the stored clip rectangle again through tdbqn, then calls cuplr on xegxb when that
    /// sink exists.
    /// </summary>
    internal void tdbpw()
    {
        this.tdbqn(this.m_clipRect);
        if (xegxb != null)
            this.xegxb.cuplr();
    }


    /// <summary>
    /// Adds a rectangle with each coordinate truncated toward zero, so X 10.7 and Width 5.9 become
    /// X 10 and Width 5. An empty rectangle adds nothing.
    /// </summary>
    private static void AddRectangleToPath(GraphicsPath path, RectangleRD rect)
    {
        if (rect.IsEmpty)
            return;

        System.Drawing.Rectangle pathRect = new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        path.AddRectangle(pathRect);
    }

    /// <summary>
    /// Turns a geometry into clip-path shapes by its kind kgskw, reading the points from kgskt;
    /// other kinds add nothing. Polygons need at least three points, rectangles take the points in
    /// pairs of opposite corners, and triangles take them in groups of three.
    /// </summary>
    private static void AddGeometryToPath(GraphicsPath path, ryehh geometry)
    {
        if (geometry == null)
            return;

        int pointCount = geometry.kgskt.Count;
        switch (geometry.kgskw)
        {
            case ryehh.rtnby.ftjnp: //Polygon
                // Fewer than three points enclose no area, so such polygons are left out.
                if (3 <= pointCount)
                {
                    System.Drawing.PointF[] p = new System.Drawing.PointF[geometry.kgskt.Count];
                    for (int n = 0; n < p.Length; ++n)
                        p[n] = new System.Drawing.PointF(geometry.kgskt[n].X, geometry.kgskt[n].Y);

                    path.AddPolygon(p);
                }
                break;

            case ryehh.rtnby.ftjno: //Rectangles
                // Each pair index, index+1 holds two opposite corners in any order. The loop reads
                // index+1, so an even point count is expected. Example: (30,40) and (10,5) give
                // min X 10, max X 30, min Y 5 and max Y 40, a 20 by 35 rectangle at (10,5).
                for (int index = 0; index < pointCount; index += 2)
                {
                    //Get minimum and maximum points
                    float width, height;
                    float maxPnX, minPnX, maxPnY, minPnY;
                    if (geometry.kgskt[index + 1].X < geometry.kgskt[index].X)
                    {
                        minPnX = geometry.kgskt[index + 1].X;
                        maxPnX = geometry.kgskt[index].X;
                    }
                    else
                    {
                        minPnX = geometry.kgskt[index].X;
                        maxPnX = geometry.kgskt[index + 1].X;
                    }
                    // Corners are clamped to CoordinateMin..CoordinateMax before the size is
                    // taken, so a width never exceeds 2e6.
                    if (minPnX < CoordinateMin)
                        minPnX = CoordinateMin;
                    if (CoordinateMax < maxPnX)
                        maxPnX = CoordinateMax;
                    width = maxPnX - minPnX;

                    if (geometry.kgskt[index + 1].Y < geometry.kgskt[index].Y)
                    {
                        minPnY = geometry.kgskt[index + 1].Y;
                        maxPnY = geometry.kgskt[index].Y;
                    }
                    else
                    {
                        minPnY = geometry.kgskt[index].Y;
                        maxPnY = geometry.kgskt[index + 1].Y;
                    }

                    if (minPnY < CoordinateMin)
                        minPnY = CoordinateMin;
                    if (CoordinateMax < maxPnY)
                        maxPnY = CoordinateMax;
                    height = maxPnY - minPnY;

                    System.Drawing.RectangleF pnDataRect = new System.Drawing.RectangleF(minPnX, minPnY, width, height);
                    path.AddRectangle(pnDataRect);
                }
                break;

            case ryehh.rtnby.ftjnn: //Triangles
                System.Drawing.PointF[] pl = new System.Drawing.PointF[3];
                // Each argument list reads X at j and then Y at j before j++ takes effect, because
                // C# evaluates arguments left to right. Each line therefore uses exactly one
                // point, and the point count is expected to be a multiple of three.
                for (int j = 0; j < pointCount; )
                {
                    pl[0] = new System.Drawing.PointF(geometry.kgskt[j].X, geometry.kgskt[j++].Y);
                    pl[1] = new System.Drawing.PointF(geometry.kgskt[j].X, geometry.kgskt[j++].Y);
                    pl[2] = new System.Drawing.PointF(geometry.kgskt[j].X, geometry.kgskt[j++].Y);
                    path.AddPolygon(pl);
                }
                break;
        }
    }

    /// <summary>
    /// Draws one geometry on the active surface according to its kind kgskw, then frees its brush
    /// and pen through tdbqa when dispose is true. A null geometry, or one without points, returns
    /// from inside the try, and nothing is disposed in that case. Drawing errors are caught; only
    /// those with the invalid-operation or fail HRESULT are reported to the chart, and all others
    /// are dropped.
    /// </summary>
    internal void tdbpz(ryehh geometry, bool dispose = true)
    {
        try
        {
            if ((geometry == null) || geometry.kgskt.Count < 1)
                return;

            // At most one flag can be true, since they test opposite target conditions. When
            // neither surface fits, the loops below run without drawing anything.
            bool drawToGraphics = (xegxa != null && m_targetType != ryeba.yfydq);
            bool drawToMem = (xegxb != null && m_targetType == ryeba.yfydq);

            int genericNum = geometry.kgskt.Count;
            Brush brushWrap;
            SolidBrush brushImplement;

            //Switch shape
            switch (geometry.kgskw)
            {
                // Bitmap markers: for each point, only the translation of the current transform is
                // kept. The image is rotated by -kgsla around its own centre and drawn kgslb by
                // kgslc. Example: a transform offset of (100,50) and a point at (10,20) centre the
                // image at (110,70).
                case ryehh.rtnby.ftjnr: //Draw points by drawing image

                    for (int i = 0; i < genericNum; i++)
                    {
                        //Draw image
                        if (drawToGraphics)
                        {
                            System.Drawing.Drawing2D.Matrix matTempOld = xegxa.Transform;
                            float dblTempXOffset = matTempOld.OffsetX;
                            float dblTempYOffset = matTempOld.OffsetY;

                            // The transform is reset to identity so any rotation or scale of the
                            // old transform does not affect the marker. Append makes the
                            // translation happen after the rotation, so the image turns around its
                            // centre.
                            xegxa.Transform = new System.Drawing.Drawing2D.Matrix();

                            xegxa.RotateTransform(-geometry.kgsla);
                            xegxa.TranslateTransform(geometry.kgskt[i].X + dblTempXOffset, geometry.kgskt[i].Y + dblTempYOffset, System.Drawing.Drawing2D.MatrixOrder.Append);
                            xegxa.DrawImage(geometry.kgskz, -geometry.kgslb / (float)2, -geometry.kgslc / (float)2, geometry.kgslb, geometry.kgslc);
                            // The saved transform is restored after each point so later drawing is
                            // unaffected.
                            xegxa.Transform = matTempOld;
                        }
                        else if (drawToMem)
                        {
                            // Same placement for xegxb, except that the image is shifted by half
                            // its own pixel size and drawn at that size by cupmd, rather than
                            // kgslb by kgslc.
                            System.Drawing.Drawing2D.Matrix matTempOld = xegxb.srbgy;
                            float dblTempXOffset = matTempOld.OffsetX;
                            float dblTempYOffset = matTempOld.OffsetY;

                            xegxb.srbgy = new System.Drawing.Drawing2D.Matrix();

                            xegxb.qeido(-geometry.kgsla);
                            xegxb.qeidk(geometry.kgskt[i].X + dblTempXOffset - ((Bitmap)geometry.kgskz).Width / 2, geometry.kgskt[i].Y + dblTempYOffset - ((Bitmap)geometry.kgskz).Height / 2, System.Drawing.Drawing2D.MatrixOrder.Append);
                            xegxb.cupmd((Bitmap)geometry.kgskz);
                            xegxb.srbgy = matTempOld;
                        }
                    }

                    break;

                // Ellipse markers of size kgslb by kgslc, centred on each point. When kgsku holds
                // exactly one color per point, a single SolidBrush is recoloured for each point;
                // otherwise kgsky fills them all. Example: point (50,50) with size 10 by 6 gives
                // the box (45,47,10,6).
                case ryehh.rtnby.ftjni: //Draw points by drawing colored ellipses
                    bool useOwnBrushForPoints = (geometry.kgsku.Count == geometry.kgskt.Count);

                    brushWrap = geometry.kgsky;
                    // The red color is a placeholder that is overwritten before each use when
                    // per-point colors apply.
                    brushImplement = new SolidBrush(System.Drawing.Color.Red);

                    if (useOwnBrushForPoints) brushWrap = brushImplement;

                    for (int j = 0; j < genericNum; j++)
                    {
                        if (useOwnBrushForPoints) brushImplement.Color = geometry.kgsku[j].ToWinFormsColor();

                        if (drawToGraphics)
                        {
                            xegxa.FillEllipse(brushWrap, geometry.kgskt[j].X - geometry.kgslb / 2, geometry.kgskt[j].Y - geometry.kgslc / 2, geometry.kgslb, geometry.kgslc);
                        }
                        else if (drawToMem)
                        {
                            xegxb.qeifw(brushWrap, geometry.kgskt[j].X - geometry.kgslb / 2, geometry.kgskt[j].Y - geometry.kgslc / 2, geometry.kgslb, geometry.kgslc);
                        }
                    }

                    break;

                // Thick lines as a chain of filled ellipses, one per point, each in its own color
                // from kgsku, so kgsku needs at least as many entries as there are points.
                case ryehh.rtnby.ftjnk: //Thick lines
                    brushImplement = new SolidBrush(geometry.kgsku[0].ToWinFormsColor());

                    for (int j = 0; j < genericNum; j++)
                    {
                        brushImplement.Color = geometry.kgsku[j].ToWinFormsColor();

                        if (drawToGraphics)
                            xegxa.FillEllipse(brushImplement, geometry.kgskt[j].X - geometry.kgslb / 2, geometry.kgskt[j].Y - geometry.kgslc / 2, geometry.kgslb, geometry.kgslc);
                        else if(drawToMem)
                            xegxb.qeifw(brushImplement, geometry.kgskt[j].X - geometry.kgslb / 2, geometry.kgskt[j].Y - geometry.kgslc / 2, geometry.kgslb, geometry.kgslc);
                    }
                    break;

                // Segments between point pairs, each coloured from kgskv. colorStep is the whole
                // number of colors per point, and segment j uses color j*colorStep. Example: 8
                // points with 8 colors give step 1 and colors 0, 2, 4, 6; 8 points with 4 colors
                // give step 0, so every segment takes color 0.
                case ryehh.rtnby.ftjnj: //Draw lines with point coloring option
                    int colorStep = geometry.kgskv.Count / genericNum;
                    PointFloat[] linePoints = geometry.kgskt.ToArray();
                    genericNum = linePoints.Length;
                    for (int j = 0; j < genericNum; j += 2)
                    {
                        // The geometry's own pen is recoloured for each segment, so after drawing
                        // it keeps the last segment's color.
                        geometry.kgskx.Color = geometry.kgskv[j * colorStep].ToWinFormsColor();

                        if (drawToGraphics)
                            xegxa.DrawLine(geometry.kgskx, new System.Drawing.PointF(linePoints[j].X, linePoints[j].Y), new System.Drawing.PointF(linePoints[j + 1].X, linePoints[j + 1].Y));
                        else if (drawToMem)
                            xegxb.qeidv(geometry.kgskx, new System.Drawing.PointF(linePoints[j].X, linePoints[j].Y), new System.Drawing.PointF(linePoints[j + 1].X, linePoints[j + 1].Y));
                    }
                    break;

                // Independent segments from point pairs j, j+1. When kgsku has colors, each
                // segment takes the color of its first point, and the pen keeps the last color
                // used.
                case ryehh.rtnby.ftjnl: //Lines / Line cursor
                    genericNum = geometry.kgskt.Count;
                    bool useColorMap = geometry.kgsku.Count > 0;
                    System.Drawing.Pen pjvb;

                    for (int j = 0; j < genericNum; j += 2)
                    {
                        pjvb = geometry.kgskx;

                        if (useColorMap) pjvb.Color = geometry.kgsku[j].ToWinFormsColor();

                        if (drawToGraphics)
                            xegxa.DrawLine(pjvb, new System.Drawing.PointF(geometry.kgskt[j].X, geometry.kgskt[j].Y), new System.Drawing.PointF(geometry.kgskt[j + 1].X, geometry.kgskt[j + 1].Y));
                        else if (drawToMem)
                            xegxb.qeidv(pjvb, new System.Drawing.PointF(geometry.kgskt[j].X, geometry.kgskt[j].Y), new System.Drawing.PointF(geometry.kgskt[j + 1].X, geometry.kgskt[j + 1].Y));
                    }
                    break;

                // Connected polyline through all points, drawn with the geometry's pen.
                case ryehh.rtnby.ftjnm: //Lines - faster version

                    // Long lists are drawn in chunks of at most 8000 points that start 7999 apart,
                    // so neighbouring chunks share one point and the line stays connected.
                    // Example: 20000 points give chunks starting at 0, 7999 and 15998, holding
                    // 8000, 8000 and 4002 points.
                    if (8000 < genericNum)
                    {
                        //Multiple passes required
                        //Take 7999 points from each time

                        int startIndex = 0;

                        PointFloat[] allPoints;
                        System.Drawing.PointF[] passPoints;

                        allPoints = geometry.kgskt.ToArray();
                        genericNum = allPoints.Length;

                        int numOfPoints;

                        for (startIndex = 0; startIndex < genericNum; startIndex += 7999)
                        {
                            numOfPoints = 8000;
                            if (geometry.kgskt.Count - startIndex < 8000)
                                numOfPoints = geometry.kgskt.Count - startIndex;

                            passPoints = new System.Drawing.PointF[numOfPoints];

                            for (int j = 0; j < numOfPoints; j++)
                            {
                                passPoints[j].X = allPoints[j + startIndex].X;
                                passPoints[j].Y = allPoints[j + startIndex].Y;
                            }

                            if (drawToGraphics)
                                xegxa.DrawLines(geometry.kgskx, passPoints);
                            else if (drawToMem)
                                xegxb.qeidx(geometry.kgskx, passPoints);
                        }
                    }
                    else
                    {
                        // DrawLines needs at least two points, so a shorter list draws nothing.
                        if (2 <= genericNum)
                        {
                            System.Drawing.PointF[] p = new System.Drawing.PointF[genericNum];
                            for (int ij = 0; ij < p.Length; ij++)
                            {
                                p[ij].X = geometry.kgskt[ij].X;
                                p[ij].Y = geometry.kgskt[ij].Y;
                            }

                            if (drawToGraphics)
                                xegxa.DrawLines(geometry.kgskx, p);
                            else if (drawToMem)
                                xegxb.qeidx(geometry.kgskx, p);
                        }
                    }
                    break;

                // Filled rectangles from point pairs: the first point of each pair is the
                // rectangle's X and Y, and the size is the absolute difference to the second
                // point. A size that is infinite or NaN fails the MaxValue test, and that pair is
                // skipped.
                case ryehh.rtnby.ftjno: //Rectangles
                    float dblWidth;
                    float dblHeight;
                    for (int i = 0; i < genericNum; i += 2)
                    {
                        dblWidth = (float)Math.Abs(geometry.kgskt[i + 1].X - geometry.kgskt[i].X);
                        dblHeight = (float)Math.Abs(geometry.kgskt[i + 1].Y - geometry.kgskt[i].Y);

                        if (dblWidth <= Single.MaxValue && dblHeight <= Single.MaxValue)
                        {
                            System.Drawing.RectangleF pnDataRect = new System.Drawing.RectangleF(geometry.kgskt[i].X, geometry.kgskt[i].Y, dblWidth, dblHeight);

                            // With colors present, each rectangle gets a new SolidBrush in the
                            // color at its first point's index; otherwise kgsky fills every
                            // rectangle.
                            if (0 < geometry.kgsku.Count)
                            {
                                brushImplement = new SolidBrush(geometry.kgsku[i].ToWinFormsColor());

                                if (drawToGraphics)
                                    xegxa.FillRectangle(brushImplement, pnDataRect);
                                else if (drawToMem)
                                    xegxb.qeifm(brushImplement, pnDataRect);
                            }
                            else
                            {
                                if (drawToGraphics)
                                    xegxa.FillRectangle(geometry.kgsky, pnDataRect);
                                else if (drawToMem)
                                    xegxb.qeifm(geometry.kgsky, pnDataRect);
                            }
                        }
                    }
                    break;

                // Filled triangles from consecutive point triples. After the three increments, j3
                // points just past the triangle, so j3 - 1 is its last vertex and that vertex's
                // color from kgsku fills it. Example: points 0, 1, 2 leave j3 = 3, which selects
                // color 2.
                case ryehh.rtnby.ftjnn: //Triangles
                    System.Drawing.PointF[] p3;
                    p3 = new System.Drawing.PointF[3];

                    int j3;
                    for (j3 = 0; j3 < genericNum; )
                    {
                        //Get 3 points
                        p3[0] = new System.Drawing.PointF(geometry.kgskt[j3].X, geometry.kgskt[j3++].Y);
                        p3[1] = new System.Drawing.PointF(geometry.kgskt[j3].X, geometry.kgskt[j3++].Y);
                        p3[2] = new System.Drawing.PointF(geometry.kgskt[j3].X, geometry.kgskt[j3++].Y);

                        SolidBrush b3 = null;

                        //Color triangle if color array given
                        if (0 < geometry.kgsku.Count)
                        {
                            b3 = new SolidBrush(geometry.kgsku[j3 - 1].ToWinFormsColor());
                            if (drawToGraphics)
                                xegxa.FillPolygon(b3, p3);
                            else if (drawToMem)
                                xegxb.qeifs(b3, p3);
                        }
                        else
                        {
                            if (drawToGraphics)
                                xegxa.FillPolygon(geometry.kgsky, p3);
                            else if (drawToMem)
                                xegxb.qeifs(geometry.kgsky, p3);
                        }
                    }
                    break;

                // One filled polygon through all points, converted to PointF by
                // ExtensionsClass.jdpcx and filled with kgsky.
                case ryehh.rtnby.ftjnp: //Polygon

                    if (drawToGraphics)
                        xegxa.FillPolygon(geometry.kgsky, ExtensionsClass.jdpcx<System.Drawing.PointF>(geometry.kgskt));
                    else if (drawToMem)
                        xegxb.qeifs(geometry.kgsky, ExtensionsClass.jdpcx<System.Drawing.PointF>(geometry.kgskt));
                    break;

                // Polygons of kgsld vertices each. The point count is divided by kgsld and
                // leftover points are ignored, so 10 points with kgsld 4 give two polygons and
                // points 8 and 9 are not drawn. Each polygon takes the color of its first vertex,
                // and a new brush is made only when that color differs from the previous
                // polygon's.
                case ryehh.rtnby.ftjnq: //Polygons based on vertex count in data
                    int numOfPolygons = geometry.kgskt.Count / geometry.kgsld;
                    int nextIndex = 0;
                    System.Drawing.PointF[] polygon = new System.Drawing.PointF[geometry.kgsld];
                    System.Drawing.PointF[] points = ExtensionsClass.jdpcx<System.Drawing.PointF>(geometry.kgskt);
                    SolidBrush brush = null;
                    System.Drawing.Color prevColor = System.Drawing.Color.Black;
                    for (int i = 0; i < numOfPolygons; i++)
                    {
                        //Copy vertices to new array
                        Array.Copy(points, nextIndex, polygon, 0, geometry.kgsld);


                        //Color polygon
                        if (0 < geometry.kgsku.Count)
                        {
                            if (null == brush || prevColor != geometry.kgsku[nextIndex].ToWinFormsColor())
                            {
                                prevColor = geometry.kgsku[nextIndex].ToWinFormsColor();
                                brush = new SolidBrush(prevColor);
                            }

                            if (drawToGraphics)
                                xegxa.FillPolygon(brush, polygon);
                            else if (drawToMem)
                                xegxb.qeifs(brush, polygon);
                        }
                        else
                        {
                            if (drawToGraphics)
                                xegxa.FillPolygon(geometry.kgsky, polygon);
                            else if (drawToMem)
                                xegxb.qeifs(geometry.kgsky, polygon);
                        }

                        nextIndex += geometry.kgsld;
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            // These two codes are compared with the HRESULT of the caught exception. A match with
            // either is reported to the chart as an information message with the exception's stack
            // trace; any other exception is discarded.
            int hResultInvalidOperation = -2146233066;
            int hResultFail = -2147467259;
            if (Marshal.GetHRForException(ex).Equals(hResultInvalidOperation) ||
                 Marshal.GetHRForException(ex).Equals(hResultFail))
            {
                m_chart.cslvn(MessageSeverity.Information, MessageType.DrawingOfImageFailed, this, ryehn.relyo(48643), ex.StackTrace, false, ex);
            }
        }

        // Runs after the try/catch, so pen and brush are freed even when drawing failed. Setting
        // the parameter to null affects only this method's copy, not the caller's reference.
        if (dispose)
        {
            tdbqa(geometry);
            geometry = null;
        }
    }

    /// <summary>
    /// Disposes and clears the geometry's brush kgsky and pen kgskx, leaving its points, colors and
    /// any bitmap in place. A second call finds both fields null and does nothing.
    /// </summary>
    public static void tdbqa(ryehh geometry)
    {
        if (geometry != null)
        {
            if (geometry.kgsky != null)
            {
                geometry.kgsky.Dispose();
                geometry.kgsky = null;
            }
            if (geometry.kgskx != null)
            {
                geometry.kgskx.Dispose();
                geometry.kgskx = null;
            }
        }
    }

    /// <summary>
    /// Instance wrapper around tdbqa.
    /// </summary>
    public void tdbqb(ryehh geometry)
    {
        tdbqa(geometry);
    }

    /// <summary>
    /// Builds a line geometry styled from a LineStyle. segments true makes independent segments
    /// from point pairs (ftjnl); false makes a connected polyline (ftjnm). Returns null for fewer
    /// than two points.
    /// </summary>
    public ryehh tdbqd(PointFloat[] points, bool segments, LineStyle lineStyle, bool roundCaps)
    {
        if (points == null || points.Length < 2) //Must have at least two points
            return null;

        var lineMemory = new ryehh(segments ? ryehh.rtnby.ftjnl : ryehh.rtnby.ftjnm);

        lineMemory.kgskx = new System.Drawing.Pen(lineStyle.xmhzk.ToWinFormsColor());

        lineMemory.kgskx.Width = (float)lineStyle.m_dWidth;
        // Custom dash style is set first, so the pattern cases below only set DashPattern. The
        // Solid case switches back to a solid style, and an unlisted pattern keeps Custom without
        // a pattern being set here.
        lineMemory.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

        // Round caps and joins when roundCaps is set; otherwise flat caps with clipped miter
        // joins.
        if (roundCaps)
        {
            lineMemory.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            lineMemory.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            lineMemory.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
        }
        else
        {
            lineMemory.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
            lineMemory.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
            lineMemory.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
        }


        // GDI+ measures DashPattern entries in multiples of the pen width. Example with scale 3
        // and width 2: DashDot {6,3,3,3} gives a 12 px dash, a 6 px gap, a 6 px dot and a 6 px
        // gap. Dot {2,6} gives 4 px dots 12 px apart.
        switch (lineStyle.m_enumPattern)
        {
            case LinePattern.DashDot:
                lineMemory.kgskx.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                break;

            case LinePattern.Dot:
                lineMemory.kgskx.DashPattern = new float[] { (float)lineStyle.m_dWidth, (float)lineStyle.m_dWidth * lineStyle.m_iPatternScale };
                break;

            case LinePattern.Solid:
                lineMemory.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                break;

            case LinePattern.Dash:
                lineMemory.kgskx.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale * 2 };
                break;

            case LinePattern.SmallDot:
                lineMemory.kgskx.DashPattern = new float[] { lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                break;
        }

        if (points != null)
        {
            // hxshq hands the points to the geometry, which is returned ready for tdbpz.
            lineMemory.hxshq(points);
            return lineMemory;
        }
        return null;
    }

    /// <summary>
    /// Same construction as tdbqd, with width, color as ARGB and pattern passed directly rather
    /// than through a LineStyle.
    /// </summary>
    public ryehh tdbqe(PointFloat[] points, bool segments, float width, Arction.RenderingDefinitions.LinePattern pattern, int patternScale, Arction.RenderingDefinitions.LineAntialias antialias, int argb, Arction.RenderingDefinitions.LineJointMitering mitering, bool miterJoins, bool roundCaps)
    {
        if (points == null || points.Length < 2) //Must have at least two points
            return null;

        var lineMemory = new ryehh(segments ? ryehh.rtnby.ftjnl : ryehh.rtnby.ftjnm);

        // Color.FromArgb with a single int takes alpha from the top byte, so an argb of 0x00RRGGBB
        // gives a fully transparent pen.
        lineMemory.kgskx = new System.Drawing.Pen(System.Drawing.Color.FromArgb(argb));

        lineMemory.kgskx.Width = width;
        lineMemory.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

        if (roundCaps)
        {
            lineMemory.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            lineMemory.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            lineMemory.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
        }
        else
        {
            lineMemory.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
            lineMemory.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
            lineMemory.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
        }

        {
            switch (pattern)
            {
                case Arction.RenderingDefinitions.LinePattern.DashDot:
                    // Dash lengths are in multiples of the pen width, as in tdbqd; for example,
                    // patternScale 2 gives DashDot {4,2,2,2}.
                    lineMemory.kgskx.DashPattern = new float[] { patternScale * 2, patternScale, patternScale, patternScale };
                    break;

                case Arction.RenderingDefinitions.LinePattern.Dot:
                    lineMemory.kgskx.DashPattern = new float[] { width, width * patternScale };
                    break;

                case Arction.RenderingDefinitions.LinePattern.Solid:
                    lineMemory.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;

                case Arction.RenderingDefinitions.LinePattern.Dash:
                    lineMemory.kgskx.DashPattern = new float[] { patternScale * 2, patternScale * 2 };
                    break;

                case Arction.RenderingDefinitions.LinePattern.SmallDot:
                    lineMemory.kgskx.DashPattern = new float[] { patternScale, patternScale };
                    break;
            }
        }

        if (points != null)
        {
            lineMemory.hxshq(points);
            return lineMemory;
        }
        return null;
    }

    /// <summary>
    /// Builds a line with per-point colors and returns it through the geometry reference, which is
    /// left unchanged when there are fewer than two points. The pen is styled as in tdbqd. The kind
    /// is then switched to ftjnj whatever segments says, so tdbpz draws point pairs and picks
    /// colors with its colorStep rule.
    /// </summary>
    internal void tdbqf(PointFloat[] points, bool segments, float width, Arction.RenderingDefinitions.LinePattern pattern, int patternScale, Arction.RenderingDefinitions.LineAntialias antialias, int argb, Arction.RenderingDefinitions.LineJointMitering mitering, bool roundCaps, bool miterJoins, int[] colors, ref ryehh geometry)
    {
        if (points == null || points.Length < 2) //Must have at least two points
            return;

        geometry = new ryehh(segments ? ryehh.rtnby.ftjnl : ryehh.rtnby.ftjnm);

        geometry.kgskx.Width = width;
        geometry.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

        if (roundCaps)
        {
            geometry.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            geometry.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            geometry.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
        }
        else
        {
            geometry.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
            geometry.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
            geometry.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
        }

        {
            switch (pattern)
            {
                case Arction.RenderingDefinitions.LinePattern.DashDot:
                    geometry.kgskx.DashPattern = new float[] { patternScale * 2, patternScale, patternScale, patternScale };
                    break;

                case Arction.RenderingDefinitions.LinePattern.Dot:
                    geometry.kgskx.DashPattern = new float[] { width, width * patternScale };
                    break;

                case Arction.RenderingDefinitions.LinePattern.Solid:
                    geometry.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;

                case Arction.RenderingDefinitions.LinePattern.Dash:
                    geometry.kgskx.DashPattern = new float[] { patternScale * 2, patternScale * 2 };
                    break;

                case Arction.RenderingDefinitions.LinePattern.SmallDot:
                    geometry.kgskx.DashPattern = new float[] { patternScale, patternScale };
                    break;
            }
        }

        // colors must not be null. Each ARGB int becomes a ColorRD in kgskv, the list tdbpz reads
        // for ftjnj.
        int colorCount = colors.Length;

        geometry.kgskw = ryehh.rtnby.ftjnj;
        geometry.kgskv = new List<ColorRD>(colorCount);
        for (int ij = 0; ij < colorCount; ij++)
            geometry.kgskv.Add(ColorRD.FromArgb(colors[ij]));

        if (points != null)
            geometry.hxsho(points, geometry.kgskv);
    }

    /// <summary>
    /// LineStyle form of tdbqf that returns the geometry. With colors, the kind becomes ftjnj and
    /// kgskv is filled; without colors, the pen is replaced by a new pen in the style's color. The
    /// geometry is returned only when kgskv is non-null afterwards, which the colored path always
    /// ensures.
    /// </summary>
    internal ryehh tdbqg(PointFloat[] points, bool segments, LineStyle lineStyle, bool roundCaps, int[] colors)
    {
        if (points == null || points.Length < 2) //Must have at least two points
            return null;

        var lineGeometry = new ryehh(segments ? ryehh.rtnby.ftjnl : ryehh.rtnby.ftjnm);

        lineGeometry.kgskx.Width = (float)lineStyle.m_dWidth;
        lineGeometry.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

        if (roundCaps)
        {
            lineGeometry.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            lineGeometry.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            lineGeometry.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
        }
        else
        {
            lineGeometry.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
            lineGeometry.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
            lineGeometry.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
        }


        switch (lineStyle.m_enumPattern)
        {
            case LinePattern.DashDot:
                lineGeometry.kgskx.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                break;

            case LinePattern.Dot:
                lineGeometry.kgskx.DashPattern = new float[] { (float)lineStyle.m_dWidth, (float)lineStyle.m_dWidth * lineStyle.m_iPatternScale };
                break;

            case LinePattern.Solid:
                lineGeometry.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                break;

            case LinePattern.Dash:
                lineGeometry.kgskx.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale * 2 };
                break;

            case LinePattern.SmallDot:
                lineGeometry.kgskx.DashPattern = new float[] { lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                break;
        }

        if (colors != null && colors.Length > 0)
        {
            int colorCount = colors.Length;

            lineGeometry.kgskw = ryehh.rtnby.ftjnj;
            lineGeometry.kgskv = new List<ColorRD>(colorCount);
            {
                for (int i = 0; i < colorCount; i++)
                {
                    ColorRD c = ColorRD.FromArgb(colors[i]);
                    lineGeometry.kgskv.Add(c);
                }
            }
        }
        else
        {
            lineGeometry.kgskx = new System.Drawing.Pen(lineStyle.xmhzk.ToWinFormsColor());
        }

        if (points != null && lineGeometry.kgskv != null)
        {
            lineGeometry.hxsho(points, lineGeometry.kgskv);
            return lineGeometry;
        }
        return null;
    }

    /// <summary>
    /// Clears every surface that exists to one ARGB color; when both are present, both are cleared.
    /// </summary>
    internal void tdbqh(int argb)
    {
        if (this.xegxa != null)
            this.xegxa.Clear(System.Drawing.Color.FromArgb(argb));
        if (this.xegxb != null)
            xegxb.qeifi(System.Drawing.Color.FromArgb(argb));
    }

    /// <summary>
    /// Builds the area geometry of tdbqj with a gradient angle of 0 and returns it through data.
    /// </summary>
    internal void tdbqi(RectangleRD rect, double angle, ColorRD color1, ColorRD color2, ref DrawData data)
    {
        data = tdbqj(rect, angle, color1, color2, 0);
    }

    /// <summary>
    /// Builds a filled rectangle area, optionally rotated by angle degrees. The brush is solid when
    /// both colors match and a two-color linear gradient otherwise. Returns null for a zero or
    /// negative width or height. No pen is set, so the area has no outline.
    /// </summary>
    internal ryehh tdbqj(RectangleRD rect, double angle, ColorRD color1, ColorRD color2, double gradientAngle)
    {
        if (rect.Width <= 0 || rect.Height <= 0)
            return null;

        RectangleRD dataRect = rect;

        var areaGeometry = new ryehh(ryehh.rtnby.ftjnp);
        //No caps to lines
        areaGeometry.kgskx = null;

        // The C# remainder keeps the sign, so -90 stays -90 and 450 becomes 90. Any multiple of
        // 360 takes the axis-aligned branch.
        angle = angle % 360;

        Arction.Wpf.ChartingMVVM.PointFloat[] dblTempPoints;

        if (angle % 360 == 0)
        {
            // Axis-aligned case: the rectangle kind stores just two opposite corners, and the
            // gradient runs over the rectangle at -gradientAngle degrees.
            dblTempPoints = new Arction.Wpf.ChartingMVVM.PointFloat[2];
            areaGeometry.kgskw = ryehh.rtnby.ftjno; //draw rectangles

            dblTempPoints[0] = new Arction.Wpf.ChartingMVVM.PointFloat(rect.X, rect.Y);
            dblTempPoints[1] = new Arction.Wpf.ChartingMVVM.PointFloat(rect.Right, rect.Bottom);

            //Create gdi brush for drawing the area background
            if (color1 != color2)
            {

                LinearGradientBrush brushLinear = new LinearGradientBrush(ExtensionsClass.jdoyy(new RectangleRD(dataRect.X, dataRect.Y, dataRect.Width, dataRect.Height)), color1.ToWinFormsColor(), color2.ToWinFormsColor(), (float)-gradientAngle);
                // An explicit two-stop blend, color1 at 0 and color2 at 1, makes the gradient run
                // straight between the two colors.
                brushLinear.InterpolationColors = new ColorBlend(2) { Colors = new[] { color1.ToWinFormsColor(), color2.ToWinFormsColor() }, Positions = new[] { 0f, 1f } };

                areaGeometry.kgsky = brushLinear;
            }
            else
            {
                areaGeometry.kgsky = new System.Drawing.SolidBrush(color1.ToWinFormsColor());
            }
        }
        else
        {
            // Rotated case: the four corners are built around the origin, rotated by -angle in
            // radians and moved to the rectangle centre, giving a polygon geometry.
            dblTempPoints = new Arction.Wpf.ChartingMVVM.PointFloat[4];

            float tempLeft = -rect.Width / 2;
            float tempTop = -rect.Height / 2;
            float tempRight = rect.Width / 2;
            float tempBottom = rect.Height / 2;


            angle = -MathRoutines.DegreesAsRadians(angle);

            dblTempPoints[0] = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(tempLeft, tempTop), angle);
            dblTempPoints[1] = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(tempRight, tempTop), angle);
            dblTempPoints[2] = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(tempRight, tempBottom), angle);
            dblTempPoints[3] = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(tempLeft, tempBottom), angle);


            // Centre of the unrotated rectangle, which is the pivot of the rotation.
            var tempOriginX = dataRect.Left + dataRect.Width / 2;
            var tempOriginY = dataRect.Top + dataRect.Height / 2;

            dblTempPoints[0].X += tempOriginX;
            dblTempPoints[0].Y += tempOriginY;

            dblTempPoints[1].X += tempOriginX;
            dblTempPoints[1].Y += tempOriginY;

            dblTempPoints[2].X += tempOriginX;
            dblTempPoints[2].Y += tempOriginY;

            dblTempPoints[3].X += tempOriginX;
            dblTempPoints[3].Y += tempOriginY;

            //Create gdi brush for drawing the area background
            if (color1 != color2)
            {
                // The gradient brush spans the axis-aligned bounding box of the rotated corners.
                // Example: a 100 by 50 rectangle at (0,0) rotated 90 degrees keeps its centre at
                // (50,25), giving the box (25,-25,50,100).
                float tempXMin = Math.Min(dblTempPoints[0].X, dblTempPoints[1].X);
                tempXMin = Math.Min(tempXMin, dblTempPoints[2].X);
                tempXMin = Math.Min(tempXMin, dblTempPoints[3].X);

                float tempXMax = Math.Max(Math.Max(Math.Max(dblTempPoints[0].X, dblTempPoints[1].X), dblTempPoints[2].X), dblTempPoints[3].X);
                float tempWidth = tempXMax - tempXMin;

                float tempYMin = Math.Min(dblTempPoints[0].Y, dblTempPoints[1].Y);
                tempYMin = Math.Min(tempYMin, dblTempPoints[2].Y);
                tempYMin = Math.Min(tempYMin, dblTempPoints[3].Y);

                float tempYMax = Math.Max(Math.Max(Math.Max(dblTempPoints[0].Y, dblTempPoints[1].Y), dblTempPoints[2].Y), dblTempPoints[3].Y);
                float tempHeight = tempYMax - tempYMin;

                System.Drawing.RectangleF gdiRectangle = new System.Drawing.RectangleF(tempXMin, tempYMin, tempWidth, tempHeight);

                // angle already holds -angle in radians, so the brush angle is the negated input,
                // in degrees.
                float brushAngle = (float)MathRoutines.RadiansAsDegrees(angle);
                LinearGradientBrush brushLinear;

                brushLinear = new LinearGradientBrush(gdiRectangle, color1.ToWinFormsColor(), color2.ToWinFormsColor(), brushAngle);

                brushLinear.InterpolationColors = new ColorBlend(2) { Colors = new[] { color1.ToWinFormsColor(), color2.ToWinFormsColor() }, Positions = new[] { 0f, 1f } };

                areaGeometry.kgsky = brushLinear;
            }
            else
            {
                areaGeometry.kgsky = new System.Drawing.SolidBrush(color1.ToWinFormsColor());
            }
        }

        // hxshp stores the two or four corners in the geometry.
        areaGeometry.hxshp(dblTempPoints);

        return areaGeometry;

    }

    /// <summary>
    /// Positions a width by height rectangle so that origin, given as a fraction of its size, sits
    /// at location, then builds it with tdbqj, using angle both as rotation and as gradient angle.
    /// Example with width 40, height 20 and location (100,100): origin (0.5,0.5) gives
    /// (80,90,40,20), centred on the location. Origin (0,0) gives (100,80,40,20), putting the left
    /// and bottom edges on the location.
    /// </summary>
    internal ryehh tdbqk(PointFloat origin, PointFloat location, float width, float height, float angle, ColorRD color1, ColorRD color2)
    {
        float div2fixedPnx = (0.5f - origin.X) * width;
        float div2fixedPny = (origin.Y - 0.5f) * height;

        float fixedLeft = -width / 2 + div2fixedPnx;
        float fixedTop = -height / 2 + div2fixedPny;

        return tdbqj(new RectangleRD(fixedLeft + location.X, fixedTop + location.Y, width, height), angle, color1, color2, angle);
    }

    /// <summary>
    /// Draws a batch of text items. Each is measured with tdbqz, rotated by its angle around its
    /// location, and aligned using the bounding box of the rotated text. A null list draws nothing.
    /// </summary>
    internal void tdbql(IEnumerable<BatchTextDrawItem> items)
    {
        if (items == null)
            return;
        foreach (BatchTextDrawItem item in items)
        {
            Brush brush = new SolidBrush(item.m_color.ToWinFormsColor());
            RectangleRD rect = tdbqz(item.m_strText, item.m_font);
            float textWidth = rect.Width;
            float textHeight = rect.Height;

            double dblRadAngle = MathRoutines.DegreesAsRadians(item.m_dAngle);

            Arction.Wpf.ChartingMVVM.PointFloat[] rectOrigAndTransformed = new Arction.Wpf.ChartingMVVM.PointFloat[4];
            // The text's corners around its centre are rotated to find how far the turned text
            // reaches on each side.
            rectOrigAndTransformed[0] = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-textWidth / 2, -textHeight / 2), dblRadAngle);
            rectOrigAndTransformed[1] = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(textWidth / 2, -textHeight / 2), dblRadAngle);
            rectOrigAndTransformed[2] = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(textWidth / 2, textHeight / 2), dblRadAngle);
            rectOrigAndTransformed[3] = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-textWidth / 2, textHeight / 2), dblRadAngle);

            //Bounding rectangle
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;
            int cornerCount = rectOrigAndTransformed.Length;
            for (int j = 0; j < cornerCount; j++)
            {
                if (rectOrigAndTransformed[j].X > maxX)
                    maxX = rectOrigAndTransformed[j].X;
                if (rectOrigAndTransformed[j].X < minX)
                    minX = rectOrigAndTransformed[j].X;

                if (rectOrigAndTransformed[j].Y > maxY)
                    maxY = rectOrigAndTransformed[j].Y;
                if (rectOrigAndTransformed[j].Y < minY)
                    minY = rectOrigAndTransformed[j].Y;
            }

            //Alignment translation
            float dblAlignX = 0;
            float dblAlignY = 0;
            // Far shifts by -maxX so the text ends at the location; Near shifts by -minX so it
            // starts there; any other alignment leaves the text centred. Example: unrotated text
            // 60 wide has minX -30, so Near shifts it by +30 and its left edge lands on the
            // location.
            if (item.m_enumHorizontalAlign == Arction.RenderingDefinitions.Alignment.Far)
            {
                dblAlignX = -maxX;
            }
            else if (item.m_enumHorizontalAlign == Arction.RenderingDefinitions.Alignment.Near)
            {
                dblAlignX = -minX;
            }


            if (item.m_enumVerticalAlign == Arction.RenderingDefinitions.Alignment.Far)
            {
                dblAlignY = -maxY;
            }
            else if (item.m_enumVerticalAlign == Arction.RenderingDefinitions.Alignment.Near)
            {
                dblAlignY = -minY;
            }

            var sharedFont = item.m_font;

            // For the yfydq sink, the font is enlarged by the DPI factor vuvhs.Y when that factor
            // is not 1, and the text is moved down by its cell ascent; the screen path below does
            // neither.
            if (m_targetType == ryeba.yfydq)
            {
                System.Drawing.Drawing2D.Matrix oldTransform = this.xegxb.srbgy;
                // qeidg is called on xegxb before the rotation and translation are added, and the
                // saved transform is put back after drawing.
                this.xegxb.qeidg();

                this.xegxb.qeido((float)(-item.m_dAngle));
                this.xegxb.qeidk(item.m_pnLocation.X + dblAlignX, item.m_pnLocation.Y + dblAlignY, System.Drawing.Drawing2D.MatrixOrder.Append);

                SharedFont fontd = sharedFont;

                if (DpiHelper.vuvhs.Y != 1)
                    fontd = new SharedFont(sharedFont, sharedFont.Size * DpiHelper.vuvhs.Y);

                Font font = ExtensionsClass.jdpdy(fontd);

                // Cell ascent in pixels: the design-unit ascent times the line height at the
                // vuvhv.Y resolution, divided by the design-unit line spacing and then by the DPI
                // factor. Example: ascent 800, line spacing 1000, height 20 px and factor 1 give
                // 16 px.
                float dblCellAscent = font.FontFamily.GetCellAscent(font.Style) * font.GetHeight(DpiHelper.vuvhv.Y) / font.FontFamily.GetLineSpacing(font.Style) / DpiHelper.vuvhs.Y;

                // Typographic format with trailing spaces counted, the same format tdbqz measures
                // with, so the drawn text matches its measured size.
                var sf = StringFormat.GenericTypographic;
                sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                this.xegxb.qeign(item.m_strText, font, brush, new System.Drawing.PointF(-textWidth / 2, -textHeight / 2 + dblCellAscent), sf);
                this.xegxb.srbgy = oldTransform;

                // The font made by jdpdy is freed once the text is drawn.
                if (font != null)
                    font.Dispose();
            }
            else
            {
                //Render text on screen
                System.Drawing.Drawing2D.Matrix oldTransform = this.xegxa.Transform;
                // Rotation first, then a translation appended after it, so the text turns around
                // its own centre before it is moved to the aligned location.
                this.xegxa.RotateTransform((float)(-item.m_dAngle));
                this.xegxa.TranslateTransform(item.m_pnLocation.X + dblAlignX, item.m_pnLocation.Y + dblAlignY, System.Drawing.Drawing2D.MatrixOrder.Append);
                var sf = StringFormat.GenericTypographic;
                sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                this.xegxa.DrawString(item.m_strText, ExtensionsClass.jdpdy(sharedFont), brush, new System.Drawing.PointF(-textWidth / 2, -textHeight / 2), sf);


                // The previous transform is restored so that later drawing is not rotated.
                this.xegxa.Transform = oldTransform;
            }
        }
    }

    /// <summary>
    /// Returns the rectangle last stored by tdbqn.
    /// </summary>
    internal RectangleRD tdbqm()
    {
        return this.m_clipRect;
    }

    /// <summary>
    /// Sets the clip rectangle on whichever surface exists. An empty rectangle clears both clip
    /// paths and removes all clipping. A non-empty one replaces the whole current clip, including
    /// any path clip applied before, so a path clip is combined with it only when tdbpu runs after
    /// this call.
    /// </summary>
    internal void tdbqn(RectangleRD rect)
    { 
        m_clipRect = rect;

        if (xegxa != null)
        {
            if (m_clipRect.IsEmpty)
            {
                // tdbpt empties the paths, so tdbpu applies nothing here; ResetClip then drops
                // every clip.
                tdbpt();
                tdbpu();
                this.xegxa.ResetClip();
            }
            else
                this.xegxa.SetClip(new System.Drawing.RectangleF(m_clipRect.X, m_clipRect.Y, m_clipRect.Width, m_clipRect.Height));
        }
        else if(xegxb != null)
        {
            if (m_clipRect.IsEmpty)
            {
                tdbpt();
                tdbpu();
                xegxb.qeiio();
            }
            else
                xegxb.qeiii(new System.Drawing.RectangleF(m_clipRect.X, m_clipRect.Y, m_clipRect.Width, m_clipRect.Height));
        }
    }
    
    /// <summary>
    /// Fills an axis-aligned rectangle with one color. tdbqj with angle 0 builds a rectangle
    /// geometry, and tdbpz draws it and frees its brush. A rectangle without positive size draws
    /// nothing.
    /// </summary>
    internal void tdbqo(RectangleRD rect, ColorRD color)
    {
        tdbpz(this.tdbqj(rect, 0, color, color, 0));
    }
    
    /// <summary>
    /// Draws the border band around a rectangle as eight triangles, rotated by -angle degrees about
    /// the rectangle centre, and returns RectangleRD.Empty in every case. Nothing is drawn when
    /// there is no surface, when the border type is neither Inner nor Outer, or when the border
    /// width is zero or less.
    /// </summary>
    internal RectangleRD tdbqp(RectangleRD rect, PointFloat origin, double angle, BorderType borderType, float borderWidth, ColorRD color1, ColorRD color2)
    {
        RectangleRD er = RectangleRD.Empty;

        if (this.xegxa == null && this.xegxb == null)
            return er;

        //get render rectangle
        float width = rect.Width;
        float height = rect.Height;

        // Rectangle centre: the shape is built around (0,0), and the transform moves it here.
        System.Drawing.PointF pnMiddleTransformedCoordinates = new System.Drawing.PointF(rect.X + width / 2, rect.Y + height / 2);
        System.Drawing.PointF pnMiddle = new System.Drawing.PointF(pnMiddleTransformedCoordinates.X, pnMiddleTransformedCoordinates.Y);

        const int rectVertexCount = 4;

        System.Drawing.PointF[] rectOrig = new System.Drawing.PointF[rectVertexCount];

        // Corners relative to the pivot, with origin giving the pivot as a fraction of the size.
        // Origin (0,0) spans (0,0) to (width,height), so the top-left corner lands on the
        // rectangle centre. The else branch gives the same centred corners as origin (0.5,0.5).
        if ((origin.X != 0.5f || origin.Y != 0.5f) || (angle % 90) != 0)
        {
            //Make origo to be at origin.X% and origin.Y% from
            //the left and up corners. 
            //Create rectangle.
            rectOrig[0].X = -origin.X * width;
            rectOrig[0].Y = -origin.Y * height;
            rectOrig[1].X = (1 - origin.X) * width;
            rectOrig[1].Y = -origin.Y * height;
            rectOrig[2].X = (1 - origin.X) * width;
            rectOrig[2].Y = (1 - origin.Y) * height;
            rectOrig[3].X = -origin.X * width;
            rectOrig[3].Y = (1 - origin.Y) * height;
        }
        else
        {
            rectOrig[0].X = -width / 2;
            rectOrig[0].Y = -height / 2;
            rectOrig[1].X = width / 2;
            rectOrig[1].Y = -height / 2;
            rectOrig[2].X = width / 2;
            rectOrig[2].Y = height / 2;
            rectOrig[3].X = -width / 2;
            rectOrig[3].Y = height / 2;
        }

        System.Drawing.PointF[] rectInner = null;
        System.Drawing.PointF[] rectOuter = null;

        // Inner border: a second rectangle inset by borderWidth on every side; the band between it
        // and the original is filled.
        if (borderType == BorderType.Inner && borderWidth > 0)
        {
            //Create inner rect
            rectInner = new System.Drawing.PointF[rectVertexCount];
            rectInner[0].X = rectOrig[0].X + borderWidth;
            rectInner[0].Y = rectOrig[0].Y + borderWidth;
            rectInner[1].X = rectOrig[1].X - borderWidth;
            rectInner[1].Y = rectOrig[1].Y + borderWidth;
            rectInner[2].X = rectOrig[2].X - borderWidth;
            rectInner[2].Y = rectOrig[2].Y - borderWidth;
            rectInner[3].X = rectOrig[3].X + borderWidth;
            rectInner[3].Y = rectOrig[3].Y - borderWidth;
        }
        else if (borderType == BorderType.Outer && borderWidth > 0)
        {
            //Create outer rect
            rectOuter = new System.Drawing.PointF[rectVertexCount];
            // Outer border: a second rectangle grown by borderWidth on every side; the band
            // between the original and it is filled.
            rectOuter[0].X = rectOrig[0].X - borderWidth;
            rectOuter[0].Y = rectOrig[0].Y - borderWidth;
            rectOuter[1].X = rectOrig[1].X + borderWidth;
            rectOuter[1].Y = rectOrig[1].Y - borderWidth;
            rectOuter[2].X = rectOrig[2].X + borderWidth;
            rectOuter[2].Y = rectOrig[2].Y + borderWidth;
            rectOuter[3].X = rectOrig[3].X - borderWidth;
            rectOuter[3].Y = rectOrig[3].Y + borderWidth;
        }

        // Two triangles per side, eight per band, three points each: 24 points for one band, and
        // none when no band was built.
        int triangleCount = 0;
        if (null != rectOuter)
            triangleCount += 2 * 4;
        if (null != rectInner)
            triangleCount += 2 * 4;

        PointFloat[] boxPoints = new PointFloat[triangleCount * 3];

        int n = 0;

        System.Drawing.PointF[] innerEdge = null;
        System.Drawing.PointF[] outerEdge = null;

        if (borderType == BorderType.Inner && borderWidth > 0)
        {
            innerEdge = rectInner;
            outerEdge = rectOrig;
        }
        else if (borderType == BorderType.Outer)
        {
            innerEdge = rectOrig;
            outerEdge = rectOuter;
        }
        else
        {
            innerEdge = rectOrig;
        }

        // Two triangles per side, walking top, right, bottom and left. Each pair joins two corners
        // of the outer edge with the matching corners of the inner edge.
        if (null != outerEdge)
        {
            boxPoints[n].X = outerEdge[0].X;
            boxPoints[n++].Y = outerEdge[0].Y;
            boxPoints[n].X = innerEdge[1].X;
            boxPoints[n++].Y = innerEdge[1].Y;
            boxPoints[n].X = innerEdge[0].X;
            boxPoints[n++].Y = innerEdge[0].Y;
            boxPoints[n].X = outerEdge[0].X;
            boxPoints[n++].Y = outerEdge[0].Y;
            boxPoints[n].X = outerEdge[1].X;
            boxPoints[n++].Y = outerEdge[1].Y;
            boxPoints[n].X = innerEdge[1].X;
            boxPoints[n++].Y = innerEdge[1].Y;
            boxPoints[n].X = innerEdge[1].X;
            boxPoints[n++].Y = innerEdge[1].Y;
            boxPoints[n].X = outerEdge[1].X;
            boxPoints[n++].Y = outerEdge[1].Y;
            boxPoints[n].X = innerEdge[2].X;
            boxPoints[n++].Y = innerEdge[2].Y;
            boxPoints[n].X = outerEdge[1].X;
            boxPoints[n++].Y = outerEdge[1].Y;
            boxPoints[n].X = outerEdge[2].X;
            boxPoints[n++].Y = outerEdge[2].Y;
            boxPoints[n].X = innerEdge[2].X;
            boxPoints[n++].Y = innerEdge[2].Y;
            boxPoints[n].X = outerEdge[2].X;
            boxPoints[n++].Y = outerEdge[2].Y;
            boxPoints[n].X = innerEdge[3].X;
            boxPoints[n++].Y = innerEdge[3].Y;
            boxPoints[n].X = innerEdge[2].X;
            boxPoints[n++].Y = innerEdge[2].Y;
            boxPoints[n].X = outerEdge[2].X;
            boxPoints[n++].Y = outerEdge[2].Y;
            boxPoints[n].X = outerEdge[3].X;
            boxPoints[n++].Y = outerEdge[3].Y;
            boxPoints[n].X = innerEdge[3].X;
            boxPoints[n++].Y = innerEdge[3].Y;
            boxPoints[n].X = outerEdge[0].X;
            boxPoints[n++].Y = outerEdge[0].Y;
            boxPoints[n].X = innerEdge[0].X;
            boxPoints[n++].Y = innerEdge[0].Y;
            boxPoints[n].X = outerEdge[3].X;
            boxPoints[n++].Y = outerEdge[3].Y;
            boxPoints[n].X = innerEdge[0].X;
            boxPoints[n++].Y = innerEdge[0].Y;
            boxPoints[n].X = innerEdge[3].X;
            boxPoints[n++].Y = innerEdge[3].Y;
            boxPoints[n].X = outerEdge[3].X;
            boxPoints[n++].Y = outerEdge[3].Y;

        }

        // With no band the point array is empty, and the method returns without drawing.
        if (boxPoints.Length == 0)
            return er;
        // The rotation is applied first and the translation to the centre appended. The triangles
        // are then drawn in color1 and freed, and the previous transform is restored.
        if (this.m_targetType == ryeba.yfydq)
        {
            System.Drawing.Drawing2D.Matrix oldTransform = this.xegxb.srbgy;
            this.xegxb.qeido((float)(-angle));
            this.xegxb.qeidk(pnMiddle.X, pnMiddle.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
            tdbpz(tdbqw(boxPoints, color1, true), true);
            this.xegxb.srbgy = oldTransform;
        }
        else
        {
            //Render
            System.Drawing.Drawing2D.Matrix oldTransform = this.xegxa.Transform;
            this.xegxa.RotateTransform((float)(-angle));
            this.xegxa.TranslateTransform(pnMiddle.X, pnMiddle.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
            tdbpz(tdbqw(boxPoints, color1, true), true);
            this.xegxa.Transform = oldTransform;
        }

        return er;
    }
    
    /// <summary>
    /// Builds the marker geometry for a set of points from the style ryecu. The four color arrays
    /// start from the style. Per-point ARGB colors, when given with a non-zero coloringTarget,
    /// replace the one array that target names. The shape xqgbx then picks the construction:
    /// circles, rectangles, triangles, engine-triangulated crosses and flags, cursor outlines,
    /// bitmaps, or plain ellipses.
    /// </summary>
    internal ryehh tdbqq(PointFloat[] points, ryecu style, PointColoringTarget coloringTarget = 0, int[] pointColorArgb = null)
    {
        // Starts as an ellipse geometry with a solid brush in the style's xqgbl color; later
        // branches change the kind as needed.
        var geometry = new ryehh(ryehh.rtnby.ftjni);

        geometry.kgsky = new System.Drawing.SolidBrush(style.xqgbl.ToWinFormsColor());

        SingleItemArrayConverter<ColorRD> tsea = style.xqgbl;

        SingleItemArrayConverter<ColorRD> tseb = style.xqgbm;

        SingleItemArrayConverter<ColorRD> tsec = style.xqgbn;

        SingleItemArrayConverter<ColorRD> arrayB = style.xqgbv;

        bool cursorShape = false;
        // Per-point colors apply only with a non-zero target and a non-empty color array.
        bool pointColors = coloringTarget != 0 && pointColorArgb != null && pointColorArgb.Length != 0;

        if (pointColors)
        {
            ColorRD[] convertedColors = new ColorRD[pointColorArgb.Length];
            // Each index writes only its own slot, so the parallel conversion needs no locking;
            // ryedd.jsskx supplies the parallel options.
            Parallel.For(0, pointColorArgb.Length, ryedd.jsskx, i => convertedColors[i] = ColorRD.FromArgb(pointColorArgb[i]));
            {
                switch (coloringTarget)
                {
                    case PointColoringTarget.OutlineColor:
                        tsea = convertedColors;
                        break;

                    case PointColoringTarget.FillColor:
                        tseb = convertedColors;
                        break;

                    case PointColoringTarget.GradientTopColor:
                        tsec = convertedColors;
                        break;

                    case PointColoringTarget.BorderColor:
                        arrayB = convertedColors;
                        break;
                }
            }
        }

        if (style.xqgbx == Shape.Circle)
        {
            // Circle without a border: plain ellipses of xqgbj by xqgbk in the tsea colors. Circle
            // with a border: filled triangles from the engine's sector triangulation, then a ring
            // from its circle triangulation.
            float dblBorderSize = (float)style.xqgbu;

            //Check if border is needed
            if (dblBorderSize <= 0)
            {
                geometry.kgslb = (float)style.xqgbj;
                geometry.kgslc = (float)style.xqgbk;
                geometry.hxshr(points, (ColorRD[])tsea);
            }
            else
            {
                geometry.kgskw = ryehh.rtnby.ftjnn;

                //Copy values to new list, to avoid changes to user inputs
                int pointCount = points.Length;
                PointFloat[] dataPoints = new PointFloat[pointCount];
                for (int j = 0; j < pointCount; j++)
                {
                    dataPoints[j].X = points[j].X;
                    dataPoints[j].Y = points[j].Y;
                }

                SharpDX.Vector2[] sectorVertices;
                // TriangulateSector also returns sectorVertices, which the ring triangulation
                // below reuses.
                PointFloat[] tempModPoints = Arction.RenderingEngine.Tools.TriangulateSector(dataPoints, (float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, tsea[0].ToArgb(), dblBorderSize, out sectorVertices);
                int vertexCount = tempModPoints.Length;
                PointFloat[] trianglePts = new PointFloat[3];

                // Triangles per point: all triangles divided by the point count. A new point
                // starts every tess triangles, and the color switches to that point's entry.
                // Example: 2 points and 48 vertices give 16 triangles and tess 8, so triangles 0
                // to 7 use tsea[0] and triangles 8 to 15 use tsea[1].
                int tess = vertexCount / pointCount / 3;

                ColorRD[] triangleColorPts = new ColorRD[3];

                for (int j = 0; j < vertexCount / 3; j++)
                {
                    if (j % tess == 0)
                    {
                        triangleColorPts[2] = triangleColorPts[1] = triangleColorPts[0] = tsea[j / tess];
                    }
                    trianglePts[0].X = tempModPoints[j * 3 + 0].X;
                    trianglePts[0].Y = tempModPoints[j * 3 + 0].Y;
                    trianglePts[1].X = tempModPoints[j * 3 + 1].X;
                    trianglePts[1].Y = tempModPoints[j * 3 + 1].Y;
                    trianglePts[2].X = tempModPoints[j * 3 + 2].X;
                    trianglePts[2].Y = tempModPoints[j * 3 + 2].Y;
                    //Draw triangle
                    geometry.hxshr(trianglePts, triangleColorPts);
                }

                //Draw ring
                PointFloatColored[] tempModPointsB = Arction.RenderingEngine.Tools.TriangulateCircleList(dataPoints, (float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, style.xqgbl.ToArgb(), style.xqgbm.ToArgb(), dblBorderSize, style.xqgbt, sectorVertices);

                // The ring has its own vertex count, and therefore its own tess, and is coloured
                // from tsec.
                vertexCount = tempModPointsB.Length;
                tess = vertexCount / pointCount / 3;
                for (int j = 0; j < vertexCount / 3; j++)
                {
                    if (j % tess == 0)
                    {
                        triangleColorPts[2] = triangleColorPts[1] = triangleColorPts[0] = tsec[j / tess];
                    }
                    trianglePts[0].X = tempModPointsB[j * 3 + 0].X;
                    trianglePts[0].Y = tempModPointsB[j * 3 + 0].Y;
                    trianglePts[1].X = tempModPointsB[j * 3 + 1].X;
                    trianglePts[1].Y = tempModPointsB[j * 3 + 1].Y;
                    trianglePts[2].X = tempModPointsB[j * 3 + 2].X;
                    trianglePts[2].Y = tempModPointsB[j * 3 + 2].Y;
                    //Draw triangle
                    geometry.hxshr(trianglePts, triangleColorPts);
                }
            }
        }
        else if (style.xqgbx == Shape.Rectangle)
        {
            //Check if angle is zero, to draw only rectangle(s) not quadrangle(s)
            if ((style.xqgbr % 360) == 0)
            {
                // Rotation that is a multiple of 360 degrees: axis-aligned rectangles on whole
                // pixels. Each marker gets an inner fill rectangle in tsea and, with a border,
                // four border strips in arrayB.
                geometry.kgskw = ryehh.rtnby.ftjno; //draw rectangles
                int pointCount = points.Length;

                float xOffset = (float)(style.xqgbj / 2);
                float yOffset = (float)(style.xqgbk / 2);
                int border = (int)(style.xqgbu);

                for (int j = 0; j < pointCount; j++)
                {
                    // Outer box of marker plus border, truncated to whole pixels. Example: point
                    // (50.7,20), size 10 by 6 and border 2 give l 43, t 15, r 57 and b 25, so w 14
                    // and h 10; the inner rectangle is (45,17,10,6).
                    int l = (int)(points[j].X - xOffset - border);
                    int t = (int)(points[j].Y - yOffset - border);
                    int r = (int)(l + xOffset * 2 + border * 2);
                    int b = (int)(t + yOffset * 2 + border * 2);

                    int w = r - l;
                    int h = b - t;

                    //Add inner rect
                    RectangleRD rect = new RectangleRD(l + border, t + border, r - l - (border * 2), b - t - (border * 2));

                    PointFloat[] gr = new PointFloat[] { new PointFloat(rect.Left, rect.Top), new PointFloat(rect.Right, rect.Bottom) };

                    ColorRD[] colorArray = new ColorRD[] { tsea[j], tsea[j] };

                    geometry.hxshr(gr, colorArray);


                    // Border strips for the example above: top (43,15,14,2), right (55,17,2,6),
                    // bottom (43,23,14,2) and left (43,17,2,6). Top and bottom span the full
                    // width, and the sides fit between them.
                    if (0 < border)
                    {
                        //Add border
                        colorArray[0] = arrayB[j];
                        colorArray[1] = arrayB[j];

                        //Top part of the border
                        rect.X = l;
                        rect.Y = t;
                        rect.Width = w;
                        rect.Height = border;

                        gr = new PointFloat[] { new PointFloat(rect.Left, rect.Top), new PointFloat(rect.Right, rect.Bottom) };

                        geometry.hxshr(gr, colorArray);

                        //Right part of the border
                        rect.X = r - border;
                        rect.Y = t + border;
                        rect.Width = border;
                        rect.Height = h - border * 2;

                        gr = new PointFloat[] { new PointFloat(rect.Left, rect.Top), new PointFloat(rect.Right, rect.Bottom) };

                        geometry.hxshr(gr, colorArray);

                        //Bottom part of the border
                        rect.X = l;
                        rect.Y = b - border;
                        rect.Width = w;
                        rect.Height = border;

                        gr = new PointFloat[] { new PointFloat(rect.Left, rect.Top), new PointFloat(rect.Right, rect.Bottom) };

                        geometry.hxshr(gr, colorArray);

                        //Left part of the border
                        rect.X = l;
                        rect.Y = t + border;
                        rect.Width = border;
                        rect.Height = h - (border * 2);

                        gr = new PointFloat[] { new PointFloat(rect.Left, rect.Top), new PointFloat(rect.Right, rect.Bottom) };

                        geometry.hxshr(gr, colorArray);
                    }


                }
            }
            else
            {
                // Rotated rectangles, drawn as quads of four vertices (kgsld 4). ccPoints holds
                // the rotated offsets of the inner corners (0 to 3), the outer corners (4 to 7),
                // and middle points at the outer X but the inner Y (8 to 11).
                geometry.kgskw = ryehh.rtnby.ftjnq; //draw quads

                int pointCount = points.Length;

                float xOffset = (float)(style.xqgbj / 2);
                float yOffset = (float)(style.xqgbk / 2);
                float border = (float)style.xqgbu;

                double angleRad = MathRoutines.DegreesAsRadians(-style.xqgbr);

                Arction.Wpf.ChartingMVVM.PointFloat[] ccPoints = new Arction.Wpf.ChartingMVVM.PointFloat[]
                                                         {
                                                             //Inner outline
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-xOffset, -yOffset), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(+xOffset, -yOffset), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(+xOffset, +yOffset), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-xOffset, +yOffset), angleRad),

                                                             //Outer outline
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-xOffset - border, -yOffset - border), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(+xOffset + border, -yOffset - border), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(+xOffset + border, +yOffset + border), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-xOffset - border, +yOffset + border), angleRad),

                                                             //Middle outline
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-xOffset - border, -yOffset), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(+xOffset + border, -yOffset), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(+xOffset + border, +yOffset), angleRad),
                                                             MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-xOffset - border, +yOffset), angleRad)
                                                         };

                PointFloat[] pquadLines = new PointFloat[16];
                ColorRD[] qCol = new ColorRD[16];
                ColorRD[] insideColor = new ColorRD[4];
                geometry.kgsld = 4;
                PointFloat[] pquad = new PointFloat[4];

                int index00 = 0;
                int index01 = 1;
                int index02 = 2;
                int index03 = 3;

                int index04 = 4;
                int index05 = 5;
                int index06 = 6;
                int index07 = 7;

                int index08 = 8;
                int index09 = 9;
                int index10 = 10;
                int index11 = 11;

                for (int j = 0; j < pointCount; j++)
                {
                    // Colors are refreshed per point only when per-point colors are present;
                    // otherwise the first point's colors serve every marker.
                    if (pointColors || 0 == j)
                    {
                        insideColor = new[] { tsea[j], tsea[j], tsea[j], tsea[j] };
                        for (int i = 0; i < 16; i++)
                        {
                            qCol[i] = tseb[j];
                        }
                    }
                    //Add inner rect
                    for (int i = 0; i < 4; i++)
                    {
                        pquad[i].X = points[j].X + ccPoints[i].X;
                        pquad[i].Y = points[j].Y + ccPoints[i].Y;
                    }

                    // Without a border only the plain inner quad is added. With a border, the
                    // inner quad is coloured from tsea and four border quads from tseb.
                    if (border <= 0)
                    {
                        //If border not visible, don't create the border quads
                        geometry.hxshq(pquad);
                    }
                    else
                    {

                        //Draw inner square
                        geometry.hxshr(pquad, insideColor);
                        //quad 0
                        pquadLines[0].X = points[j].X + ccPoints[index04].X;
                        pquadLines[0].Y = points[j].Y + ccPoints[index04].Y;
                        pquadLines[1].X = points[j].X + ccPoints[index05].X;
                        pquadLines[1].Y = points[j].Y + ccPoints[index05].Y;
                        pquadLines[2].X = points[j].X + ccPoints[index09].X;
                        pquadLines[2].Y = points[j].Y + ccPoints[index09].Y;
                        pquadLines[3].X = points[j].X + ccPoints[index08].X;
                        pquadLines[3].Y = points[j].Y + ccPoints[index08].Y;
                        //quad 1
                        pquadLines[4].X = points[j].X + ccPoints[index01].X;
                        pquadLines[4].Y = points[j].Y + ccPoints[index01].Y;
                        pquadLines[5].X = points[j].X + ccPoints[index09].X;
                        pquadLines[5].Y = points[j].Y + ccPoints[index09].Y;
                        pquadLines[6].X = points[j].X + ccPoints[index10].X;
                        pquadLines[6].Y = points[j].Y + ccPoints[index10].Y;
                        pquadLines[7].X = points[j].X + ccPoints[index02].X;
                        pquadLines[7].Y = points[j].Y + ccPoints[index02].Y;
                        //quad 2
                        pquadLines[8].X = points[j].X + ccPoints[index11].X;
                        pquadLines[8].Y = points[j].Y + ccPoints[index11].Y;
                        pquadLines[9].X = points[j].X + ccPoints[index10].X;
                        pquadLines[9].Y = points[j].Y + ccPoints[index10].Y;
                        pquadLines[10].X = points[j].X + ccPoints[index06].X;
                        pquadLines[10].Y = points[j].Y + ccPoints[index06].Y;
                        pquadLines[11].X = points[j].X + ccPoints[index07].X;
                        pquadLines[11].Y = points[j].Y + ccPoints[index07].Y;
                        //quad 3
                        pquadLines[12].X = points[j].X + ccPoints[index08].X;
                        pquadLines[12].Y = points[j].Y + ccPoints[index08].Y;
                        pquadLines[13].X = points[j].X + ccPoints[index00].X;
                        pquadLines[13].Y = points[j].Y + ccPoints[index00].Y;
                        pquadLines[14].X = points[j].X + ccPoints[index03].X;
                        pquadLines[14].Y = points[j].Y + ccPoints[index03].Y;
                        pquadLines[15].X = points[j].X + ccPoints[index11].X;
                        pquadLines[15].Y = points[j].Y + ccPoints[index11].Y;

                        // Four border quads. Quad 0 is the top band between outer corners 4, 5 and
                        // middle points 9, 8; quad 1 is the right band between inner corners 1, 2
                        // and middle points 9, 10; quad 2 is the bottom band and quad 3 the left
                        // band. Together they frame the inner quad without overlapping it.
                        geometry.hxshr(pquadLines, qCol);
                    }

                }//end for all items
            }//end else do not rotate

        }//end if shape is rect
        else if (style.xqgbx == Shape.Triangle)
        {
            // Triangle markers are drawn as filled triangles: one triangle per point without a
            // border, or with a border a filled triangle plus a band of six triangles around it.
            geometry.kgskw = ryehh.rtnby.ftjnn;
            int pointCount = points.Length;

            if (style.xqgbu <= 0)
            {
                float xOffset = (float)(style.xqgbj / 2);
                float yOffset = (float)(style.xqgbk / 2);

                double angleRad = MathRoutines.DegreesAsRadians(-style.xqgbr);

                // Unrotated, the apex sits at (0,-h/2) and the base corners at (±w/2, h/2), so
                // with GDI+ Y growing downward the apex points up.
                Arction.Wpf.ChartingMVVM.PointFloat t1 = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(-xOffset, yOffset), angleRad);
                Arction.Wpf.ChartingMVVM.PointFloat t2 = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(0.0f, -yOffset), angleRad);
                Arction.Wpf.ChartingMVVM.PointFloat t3 = MathRoutines.Rotate(new Arction.Wpf.ChartingMVVM.PointFloat(xOffset, yOffset), angleRad);
                for (int j = 0; j < pointCount; j++)
                {
                    PointFloat[] triPoints = new PointFloat[]
                                                                        {
                                                                            new PointFloat(points[j].X + t1.X, points[j].Y + t1.Y),
                                                                        new PointFloat(points[j].X + t2.X, points[j].Y + t2.Y),
                                                                        new PointFloat(points[j].X + t3.X, points[j].Y + t3.Y),
                                                                        };


                    ColorRD[] colorArray = new ColorRD[] { tsea[j], tsea[j], tsea[j] };

                    geometry.hxshr(triPoints, colorArray);
                }
            }
            else
            {
                //Outline supported

                int vertexCount = 3;

                //Calculate rotation
                SharpDX.Vector2 vecStart = new SharpDX.Vector2(0, -1);

                // vecStart (0,-1) turned by (i+1) times 120 degrees gives three unit directions.
                // These are scaled to the marker size and rotated by -xqgbr; originScale is a
                // fixed factor applied to both sizes.
                double border = style.xqgbu;
                float originScale = 0.63661975f;

                // SharpDX multiplies row vectors, so scale * rotate scales first and rotates
                // second.
                SharpDX.Matrix matScaleLarge = SharpDX.Matrix.Scaling((float)((style.xqgbj + border * 2) * originScale), (float)((style.xqgbk + border * 2) * originScale), 0);
                SharpDX.Matrix matScale = SharpDX.Matrix.Scaling((float)(style.xqgbj * originScale), (float)(style.xqgbk * originScale), 0);

                SharpDX.Matrix matRotate = SharpDX.Matrix.RotationZ((float)((-style.xqgbr * System.Math.PI / 180)));

                SharpDX.Vector2[] inner = new SharpDX.Vector2[vertexCount];
                SharpDX.Vector2[] outer = new SharpDX.Vector2[vertexCount];

                for (int i = 0; i < vertexCount; i++)
                {
                    SharpDX.Matrix matTalStep = SharpDX.Matrix.RotationZ((float)((i + 1) * 2 * System.Math.PI / vertexCount));

                    // inner[] takes the size enlarged by twice the border, and outer[] takes the
                    // plain size. The filled triangle uses outer[], and inner[] marks the outer
                    // edge of the border band.
                    inner[i] = SharpDX.Vector2.TransformCoordinate(vecStart, matTalStep);
                    inner[i] = SharpDX.Vector2.TransformCoordinate(inner[i], matScaleLarge * matRotate);

                    outer[i] = SharpDX.Vector2.TransformCoordinate(vecStart, matTalStep);
                    outer[i] = SharpDX.Vector2.TransformCoordinate(outer[i], matScale * matRotate);
                }

                ColorRD[] triColors = new ColorRD[3];
                ColorRD[] crossColors = new ColorRD[18];


                PointFloat[] triPoints = new PointFloat[3];
                PointFloat[] fillPts = new PointFloat[18];
                for (int i = 0; i < pointCount; i++)
                {
                    // As with rectangles, colors are refreshed per point only when per-point
                    // colors are present.
                    if (pointColors || 0 == i)
                    {
                        triColors[2] = triColors[1] = triColors[0] = tsea[i]; //Center color
                        for (int n = 0; n < 18; n++)
                            crossColors[n] = tseb[i]; //Border color doesn't have to change
                    }

                    //Draw inner triangle
                    triPoints[0].X = points[i].X + outer[0].X;
                    triPoints[0].Y = points[i].Y + outer[0].Y;
                    triPoints[1].X = points[i].X + outer[1].X;
                    triPoints[1].Y = points[i].Y + outer[1].Y;
                    triPoints[2].X = points[i].X + outer[2].X;
                    triPoints[2].Y = points[i].Y + outer[2].Y;

                    if (border <= 0)
                    {
                        geometry.hxshq(triPoints);
                    }
                    else
                    {
                        // The filled triangle is drawn in tsea. Six triangles (18 points) then
                        // fill the band between the small triangle outer[] and the large one
                        // inner[] in tseb.
                        geometry.hxshr(triPoints, triColors);

                        fillPts[0].X = points[i].X + inner[0].X;
                        fillPts[0].Y = points[i].Y + inner[0].Y;

                        fillPts[1].X = points[i].X + outer[1].X;
                        fillPts[1].Y = points[i].Y + outer[1].Y;

                        fillPts[2].X = points[i].X + outer[0].X;
                        fillPts[2].Y = points[i].Y + outer[0].Y;

                        fillPts[3].X = points[i].X + inner[0].X;
                        fillPts[3].Y = points[i].Y + inner[0].Y;

                        fillPts[4].X = points[i].X + inner[1].X;
                        fillPts[4].Y = points[i].Y + inner[1].Y;

                        fillPts[5].X = points[i].X + outer[1].X;
                        fillPts[5].Y = points[i].Y + outer[1].Y;


                        fillPts[6].X = points[i].X + inner[0].X;
                        fillPts[6].Y = points[i].Y + inner[0].Y;

                        fillPts[7].X = points[i].X + outer[0].X;
                        fillPts[7].Y = points[i].Y + outer[0].Y;

                        fillPts[8].X = points[i].X + outer[2].X;
                        fillPts[8].Y = points[i].Y + outer[2].Y;

                        fillPts[9].X = points[i].X + inner[0].X;
                        fillPts[9].Y = points[i].Y + inner[0].Y;

                        fillPts[10].X = points[i].X + outer[2].X;
                        fillPts[10].Y = points[i].Y + outer[2].Y;

                        fillPts[11].X = points[i].X + inner[2].X;
                        fillPts[11].Y = points[i].Y + inner[2].Y;

                        fillPts[12].X = points[i].X + outer[2].X;
                        fillPts[12].Y = points[i].Y + outer[2].Y;

                        fillPts[13].X = points[i].X + outer[1].X;
                        fillPts[13].Y = points[i].Y + outer[1].Y;

                        fillPts[14].X = points[i].X + inner[1].X;
                        fillPts[14].Y = points[i].Y + inner[1].Y;

                        fillPts[15].X = points[i].X + outer[2].X;
                        fillPts[15].Y = points[i].Y + outer[2].Y;

                        fillPts[16].X = points[i].X + inner[1].X;
                        fillPts[16].Y = points[i].Y + inner[1].Y;

                        fillPts[17].X = points[i].X + inner[2].X;
                        fillPts[17].Y = points[i].Y + inner[2].Y;

                        geometry.hxshr(fillPts, crossColors);
                    }
                }
            } //end else Outline supported
        }//end if shape is tri
        else
        {
            // A single, non-array outline color replaces the starting brush with a brush of that
            // color.
            if (!tsea.IsArray)
            {
                geometry.kgsky = new System.Drawing.SolidBrush(((ColorRD)tsea).ToWinFormsColor());
            }

            PointFloatColored[] shapePoints = null;

            //Copy values to new list, to avoid changes to user inputs
            int pointCount = points.Length;

            PointFloat[] pnMatrixFloat = new PointFloat[pointCount];
            for (int j = 0; j < pointCount; j++)
            {
                pnMatrixFloat[j].X = points[j].X;
                pnMatrixFloat[j].Y = points[j].Y;
            }



            // ARGB forms of the four style colors for the engine triangulators; per-point colors
            // replace the one that the coloring target names.
            var argba = (ArgbColorArray)style.xqgbl.ToArgb();
            var argbb = (ArgbColorArray)style.xqgbm.ToArgb();
            var argbc = (ArgbColorArray)style.xqgbn.ToArgb();
            var argbd = (ArgbColorArray)style.xqgbv.ToArgb();

            if (pointColors)
            {
                switch (coloringTarget)
                {
                    case PointColoringTarget.OutlineColor:
                        argba = (ArgbColorArray)pointColorArgb;
                        break;

                    case PointColoringTarget.FillColor:
                        argbb = (ArgbColorArray)pointColorArgb;
                        break;

                    case PointColoringTarget.GradientTopColor:
                        argbc = (ArgbColorArray)pointColorArgb;
                        break;

                    case PointColoringTarget.BorderColor:
                        argbd = (ArgbColorArray)pointColorArgb;
                        break;
                }
            }

            // Crosses, cross-aims and flags come back from the engine as coloured triangle
            // vertices in shapePoints. Cursor shapes fill the geometry themselves. Bitmap and the
            // default case finish the geometry here.
            switch (style.xqgbx)
            {
                case Shape.Cross:
                    shapePoints = Arction.RenderingEngine.Tools.TriangulateCrossList(pnMatrixFloat, (float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, argba, argbb, argbd, (float)style.xqgbu, style.xqgbt);
                    break;

                case Shape.CrossAim:
                    shapePoints = Arction.RenderingEngine.Tools.TriangulateCrossAimList(pnMatrixFloat, (float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, argba, argbb, argbd, (float)style.xqgbu, style.xqgbt);
                    break;

                case Shape.Flag:
                case Shape.FlagLightning:
                    shapePoints = Arction.RenderingEngine.Tools.TriangulateFlagList(pnMatrixFloat, (float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, argba, argbb, argbc, argbd, (float)style.xqgbu, (float)style.xqgce, style.xqgbx, style.xqgbt);
                    break;

                case Shape.None:
                    // Shape.None draws the basic active cursor.
                    CreateBasicActiveCursor(points, style, geometry);
                    cursorShape = true;
                    break;

                case Shape.HollowBasic:
                    CreateBasicCursor(points, style, geometry);
                    cursorShape = true;
                    break;

                case Shape.HollowHarmonic:
                    CreateHarmonicCursor(points, style, geometry);
                    cursorShape = true;
                    break;
                case Shape.HollowActiveSideband:
                    CreateActiveSidebandCursor(points, style, geometry);
                    cursorShape = true;
                    break;
                case Shape.HollowSideband:
                    CreateSidebandCursor(points, style, geometry);
                    cursorShape = true;
                    break;
                case Shape.HollowTailedActive:
                    CreateTailedActiveCursor(points, style, geometry);
                    cursorShape = true;
                    break;

                case Shape.HollowTailed:
                    CreateTailedCursor(points, style, geometry);
                    cursorShape = true;
                    break;

                case Shape.Bitmap:
                    // Without an image, a warning is reported when a chart is attached, and the
                    // geometry is returned as it stands: an ellipse kind with no points added by
                    // this method.
                    if (style.xqgby == null) //Image not yet provided
                    {
                        if (null != this.m_chart)
                            this.m_chart.cslvn(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, ryehn.relyo(48895), new System.Diagnostics.StackTrace().ToString(), false, null);
                        return geometry;
                    }

                    geometry.kgskw = ryehh.rtnby.ftjnr; //Draw points by drawing images

                    // The image is converted to 32 bpp ARGB, and its rotation and size are stored
                    // for tdbpz's bitmap drawing.
                    geometry.kgskz = ChartTools.ConvertImageToFormat32bppArgb(ExtensionsClass.jdpdu(style.xqgby));
                    geometry.kgsla = (float)style.xqgbr;
                    geometry.kgslb = (float)style.xqgbj;
                    geometry.kgslc = (float)style.xqgbk;

                    geometry.hxshq(points);
                    break;

                // Other shapes become ellipses of xqgbj by xqgbk, with per-point colors when tsea
                // is an array. This case returns before the cursor coloring and triangle steps
                // below.
                default:
                    geometry.kgskw = ryehh.rtnby.ftjni;
                    geometry.kgslb = (float)style.xqgbj;
                    geometry.kgslc = (float)style.xqgbk;

                    if (tsea.IsArray)
                        geometry.hxshr(points, (ColorRD[])tsea);
                    else
                        geometry.hxshq(points);

                    return geometry;
            }

            // Cursor outlines get per-vertex colors only when the per-point colors target the
            // outline.
            if (null != geometry && cursorShape && pointColors && coloringTarget == PointColoringTarget.OutlineColor
                && pointColorArgb != null && pointColorArgb.Length != 0)
            {
                ApplyPointColors(ref geometry, pointCount, argba);
            }

            // Engine output is copied into points and per-vertex colors, and the kind becomes
            // triangles.
            if (null != shapePoints)
            {
                geometry.kgskw = ryehh.rtnby.ftjnn; //draw triangles
                int pointCountAlt = shapePoints.Length;
                PointFloat[] dataPoints = new PointFloat[pointCountAlt];
                ColorRD[] dataColors = new ColorRD[pointCountAlt];
                for (int j = 0; j < pointCountAlt; j++)
                {
                    dataPoints[j].X = shapePoints[j].X;
                    dataPoints[j].Y = shapePoints[j].Y;
                    dataColors[j] = ColorRD.FromArgb(shapePoints[j].Color);
                }
                geometry.hxshr(dataPoints, dataColors);
            }
        }

        return geometry;
    }

    /// <summary>
    /// Spreads one color per original point over the cursor vertices: each point produced tess
    /// vertices, and vertex i takes color i / tess. Example: 3 points and 12 vertices give tess 4,
    /// so vertices 0 to 3 take colors[0], 4 to 7 take colors[1] and 8 to 11 take colors[2]. The
    /// list goes to kgsku, which tdbpz reads per segment.
    /// </summary>
    private void ApplyPointColors(ref ryehh geometry, int pointCount, ArgbColorArray colors)
    {
        int vc = geometry.kgskt.Count;

        int tess = vc / pointCount;

        List<ColorRD> l = new List<ColorRD>(vc);
        for (int i = 0; i < vc; i++)
            l.Add(ColorRD.FromArgb(colors[(int)(i / tess)]));

        geometry.kgsku = l;
    }

    /// <summary>
    /// Builds one rectangle geometry from several rectangles, each stored as its top-left and
    /// bottom-right corners and filled with a solid brush of color.
    /// </summary>
    internal ryehh tdbqs(RectangleRD[] rects, ColorRD color, ColorRD color2, Arction.RenderingDefinitions.Direction direction, float borderWidth, ColorRD borderColor)
    {
        var rectGeometry = new ryehh(ryehh.rtnby.ftjno);
        rectGeometry.kgsky = new System.Drawing.SolidBrush(color.ToWinFormsColor());
        var rectCount = rects.Length;
        for (int i = 0; i < rectCount; i++)
        {
            RectangleRD rect = rects[i];
            Arction.Wpf.ChartingMVVM.PointFloat[] gr = new Arction.Wpf.ChartingMVVM.PointFloat[] { new Arction.Wpf.ChartingMVVM.PointFloat(rect.Left, rect.Top), new Arction.Wpf.ChartingMVVM.PointFloat(rect.Right, rect.Bottom) };
            rectGeometry.hxshp(gr);
        }
        return rectGeometry;
    }

    /// <summary>
    /// Measures and draws one text at location, rotated by -angle degrees around it, with origin
    /// giving the pivot as a fraction of the measured size. Example: origin (0.5,1) with text 60 by
    /// 20 puts the text at (-30,-20) relative to the pivot, so its bottom centre sits on the
    /// location.
    /// </summary>
    internal void tdbqt(string text, PointFloat location, PointFloat origin, SharedFont sharedFontIn, ColorRD color, double angle, ref RectangleRD bounds)
    {
        var rect = tdbqz(text, sharedFontIn);

        float left = location.X;
        float top = location.Y;
        float width = rect.Width;
        float height = rect.Height;

        System.Drawing.PointF pnOrigin = new System.Drawing.PointF(MathRoutines.RoundToInt(-origin.X * (float)width), MathRoutines.RoundToInt(-origin.Y * (float)height));

        System.Drawing.Brush fontBrush = new System.Drawing.SolidBrush(color.ToWinFormsColor());

        var sharedFont = sharedFontIn;
        // yfydq path: a DPI-scaled font and the cell-ascent shift as in tdbql, with the font freed
        // after drawing.
        if (m_targetType == ryeba.yfydq)
        {
            System.Drawing.Drawing2D.Matrix oldTransform = this.xegxb.srbgy;
            this.xegxb.qeido((float)(-angle));

            this.xegxb.qeidk(left, top, System.Drawing.Drawing2D.MatrixOrder.Append);

            SharedFont fonta = sharedFont;
            if (DpiHelper.vuvhs.Y != 1)
                fonta = new SharedFont(sharedFont, sharedFont.Size * DpiHelper.vuvhs.Y);
            Font font = ExtensionsClass.jdpdy(fonta);
            //when DPI scale is not 1, result needs to be divided by the scale
            float cellAscend = font.FontFamily.GetCellAscent(font.Style) * font.GetHeight(DpiHelper.vuvhv.Y) / font.FontFamily.GetLineSpacing(font.Style) / DpiHelper.vuvhs.Y;

            pnOrigin.Y += cellAscend;

            var sf = StringFormat.GenericTypographic;
            sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            this.xegxb.qeign(text, font, fontBrush, pnOrigin, sf);
            this.xegxb.srbgy = oldTransform;

            font.Dispose();
        }
        else
        {
            //Render text on screen
            System.Drawing.Drawing2D.Matrix oldTransform = this.xegxa.Transform;
            this.xegxa.RotateTransform((float)(-angle));
            this.xegxa.TranslateTransform(left, top, System.Drawing.Drawing2D.MatrixOrder.Append);
            var sf = System.Drawing.StringFormat.GenericTypographic;
            sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            this.xegxa.DrawString(text, ExtensionsClass.jdpdy(sharedFont), fontBrush, pnOrigin, sf);

            this.xegxa.Transform = oldTransform;
        }
    }

    /// <summary>
    /// Splits the area between adjacent columns into pieces, coloured by comparing each column's
    /// truncated fHighMinY and fLowMinY. Low pieces are returned and high pieces come out through
    /// highGeometry. Both lists are empty for a single column, and an empty column array returns
    /// null with an empty highGeometry.
    /// </summary>
    internal List<ryehh> tdbqu(DrawColumnForArea[] columns, float minY, float maxY, bool reversed, bool monochrome, ColorRD lowColor, ColorRD highColor, out List<ryehh> highGeometry)
    {
        highGeometry = new List<ryehh>();
        if (columns.Length < 1)
            return null;

        var lowGeometry = new List<ryehh>(2 * (columns.Length - 1));
        var outRenderBucketGeometry = new List<ryehh>(2 * (columns.Length - 1));
        // Reused buffers: six points for a quad made of two triangles, and three for a single
        // triangle.
        PointFloat[] inBuff = new PointFloat[6];
        PointFloat[] outBuff = new PointFloat[3];

        PointFloat pt1, pt2, pt3, pt4, ip;

        int numOfIntervals = columns.Length - 1;

        // Monochrome draws both kinds in white.
        if (monochrome)
            lowColor = highColor = ColorRD.White;

        //Create Area
        for (int index = 0; index < numOfIntervals; index++)
        {
            //Order data points
            float tempHighMinY = columns[index].fHighMinY;
            float tempHighMaxY = columns[index].fHighMaxY;
            float tempLowMinY = columns[index].fLowMinY;
            float tempLowMaxY = columns[index].fLowMaxY;
            float tempHighMinY2 = columns[index + 1].fHighMinY;
            float tempHighMaxY2 = columns[index + 1].fHighMaxY;
            float tempLowMinY2 = columns[index + 1].fLowMinY;
            float tempLowMaxY2 = columns[index + 1].fLowMaxY;



            // Reversed order swaps the two columns' values here; further down it also swaps their
            // X values and widens them by half a pixel.
            if (reversed)
            {
                float tempSwap1 = tempHighMinY;
                tempHighMinY = tempHighMinY2;
                tempHighMinY2 = tempSwap1;

                float tempSwap2 = tempHighMaxY;
                tempHighMaxY = tempHighMaxY2;
                tempHighMaxY2 = tempSwap2;

                float tempSwap3 = tempLowMinY;
                tempLowMinY = tempLowMinY2;
                tempLowMinY2 = tempSwap3;

                float tempSwap4 = tempLowMaxY;
                tempLowMaxY = tempLowMaxY2;
                tempLowMaxY2 = tempSwap4;
            }

            // tempMinY1 and tempMaxY1 become the smallest and largest of the left column's four
            // values, and tempMinY2 and tempMaxY2 the same for the right column.
            float tempMinY1 = tempLowMinY;
            float tempMaxY1 = tempLowMaxY;
            float tempMinY2 = tempHighMinY2;
            float tempMaxY2 = tempHighMaxY2;

            if (tempLowMaxY < tempMinY1)
                tempMinY1 = tempLowMaxY;
            if (tempHighMinY < tempMinY1)
                tempMinY1 = tempHighMinY;
            if (tempHighMaxY < tempMinY1)
                tempMinY1 = tempHighMaxY;

            if (tempMaxY1 < tempLowMinY)
                tempMaxY1 = tempLowMinY;
            if (tempMaxY1 < tempHighMinY)
                tempMaxY1 = tempHighMinY;
            if (tempMaxY1 < tempHighMaxY)
                tempMaxY1 = tempHighMaxY;

            if (tempLowMaxY2 < tempMinY2)
                tempMinY2 = tempLowMaxY2;
            if (tempLowMinY2 < tempMinY2)
                tempMinY2 = tempLowMinY2;
            if (tempHighMaxY2 < tempMinY2)
                tempMinY2 = tempHighMaxY2;

            if (tempMaxY2 < tempLowMaxY2)
                tempMaxY2 = tempLowMaxY2;
            if (tempMaxY2 < tempLowMinY2)
                tempMaxY2 = tempLowMinY2;
            if (tempMaxY2 < tempHighMinY2)
                tempMaxY2 = tempHighMinY2;

            //Find X-values
            float tempXMin = columns[index].iX;
            float tempXMax = columns[index + 1].iX;

            // Example: columns at X 10 and 11, reversed, give tempXMin 10.5 and tempXMax 10.5,
            // which the next check widens to 11.
            if (reversed)
            {
                float tempSwap1 = tempXMin;
                tempXMin = tempXMax - 0.5f;
                tempXMax = tempSwap1 + 0.5f;
            }


            // Equal X values would give zero width, so the right side moves by half a pixel.
            if (tempXMin == tempXMax)
                tempXMax += 0.5f;

            // Only the min values used in the comparisons are truncated to whole pixels, so
            // differences within the same pixel count as equal.
            tempHighMinY = (int)tempHighMinY;
            tempLowMinY = (int)tempLowMinY;
            tempLowMinY2 = (int)tempLowMinY2;
            tempHighMinY2 = (int)tempHighMinY2;

            //Create triangles
            if (tempHighMinY <= tempLowMinY && tempHighMinY2 <= tempLowMinY2) // (#1)
            {
                // Case 1, high min not below low min at both columns: the quad between the column
                // ranges, as two triangles, goes to the low list. Example: left high 10 and low
                // 12, right high 9 and low 14.
                inBuff[0] = new PointFloat(tempXMin, tempMinY1);
                inBuff[1] = new PointFloat(tempXMin, tempMaxY1);
                inBuff[2] = new PointFloat(tempXMax, tempMaxY2);
                inBuff[3] = new PointFloat(tempXMin, tempMinY1);
                inBuff[4] = new PointFloat(tempXMax, tempMaxY2);
                inBuff[5] = new PointFloat(tempXMax, tempMinY2);

                lowGeometry.Add(this.tdbqw(inBuff, lowColor, false));
            }
            else if (tempLowMinY < tempHighMinY && tempLowMinY2 < tempHighMinY2) // (#2)
            {
                // Case 2, low min below high min at both columns: the same quad goes to the high
                // list.
                inBuff[0] = new PointFloat(tempXMin, tempMinY1);
                inBuff[1] = new PointFloat(tempXMin, tempMaxY1);
                inBuff[2] = new PointFloat(tempXMax, tempMaxY2);
                inBuff[3] = new PointFloat(tempXMin, tempMinY1);
                inBuff[4] = new PointFloat(tempXMax, tempMaxY2);
                inBuff[5] = new PointFloat(tempXMax, tempMinY2);

                outRenderBucketGeometry.Add(tdbqw(inBuff, highColor, false));


            }//(#2)
            else if (tempHighMinY < tempLowMinY && tempLowMinY2 < tempHighMinY2) // (#3)
            {
                //line part
                pt1 = new PointFloat(tempXMin, tempMinY1);
                // Case 3, where the order flips from left to right: the quad is split where its
                // diagonals pt1-pt4 and pt2-pt3 cross, with the left triangle going low and the
                // right one high. Example: left high 10 and low 12, right high 15 and low 14.
                pt2 = new PointFloat(tempXMin, tempMaxY1);
                pt3 = new PointFloat(tempXMax, tempMinY2);
                pt4 = new PointFloat(tempXMax, tempMaxY2);

                // Without an intersection, the split point falls back to the average of the four
                // range ends, at the left X.
                if (!MathRoutines.inggs(pt1, pt4, pt2, pt3, out ip))
                {
                    float avgY = (tempMinY1 + tempMaxY1 + tempMinY2 + tempMaxY2) / 4;
                    ip = new PointFloat(tempXMin, avgY);
                }

                outBuff[0] = pt1;
                outBuff[1] = pt2;
                outBuff[2] = ip;
                lowGeometry.Add(this.tdbqw(outBuff, lowColor, false));

                outBuff[0] = ip;
                outBuff[1] = pt4;
                outBuff[2] = pt3;
                outRenderBucketGeometry.Add(this.tdbqw(outBuff, highColor, false));
            }//(#3)
            else if (tempHighMinY == tempLowMinY)
            {
                // Equal at the left column: a triangle from the left column's minimum to both ends
                // of the right range, whose list follows the right column's order.
                pt1.X = tempXMin;
                pt1.Y = tempMinY1;
                pt3.X = tempXMax;
                pt3.Y = tempMinY2;
                pt4.X = tempXMax;
                pt4.Y = tempMaxY2;

                outBuff[0] = pt1;
                outBuff[1] = pt4;
                outBuff[2] = pt3;

                if (tempLowMinY2 < tempHighMinY2)
                {
                    outRenderBucketGeometry.Add(this.tdbqw(outBuff, highColor, false));
                }
                else
                {
                    lowGeometry.Add(this.tdbqw(outBuff, lowColor, false));
                }
            }
            else if (tempLowMinY2 == tempHighMinY2)
            {
                // Equal at the right column: a triangle from both ends of the left range to the
                // right minimum, whose list follows the left column's order.
                pt1.X = tempXMin;
                pt1.Y = tempMinY1;
                pt2.X = tempXMin;
                pt2.Y = tempMaxY1;
                pt3.X = tempXMax;
                pt3.Y = tempMinY2;

                outBuff[0] = pt1;
                outBuff[1] = pt2;
                outBuff[2] = pt3;

                if (tempHighMinY < tempLowMinY)
                {
                    lowGeometry.Add(this.tdbqw(outBuff, lowColor, false));
                }
                else
                {
                    outRenderBucketGeometry.Add(this.tdbqw(outBuff, highColor, false));
                }
            }
            else
            {
                //Find intersection point of lines
                pt1 = new PointFloat(tempXMin, tempMinY1);
                // Remaining case, low below high at the left and high below low at the right:
                // splitting at the diagonal crossing puts the left triangle high and the right one
                // low. Without a crossing, a single triangle goes high.
                pt2 = new PointFloat(tempXMin, tempMaxY1);
                pt3 = new PointFloat(tempXMax, tempMinY2);
                pt4 = new PointFloat(tempXMax, tempMaxY2);

                if (MathRoutines.inggs(pt1, pt4, pt2, pt3, out ip))
                {
                    //Create first triangle
                    outBuff[0] = pt1;
                    outBuff[1] = pt2;
                    outBuff[2] = ip;
                    outRenderBucketGeometry.Add(this.tdbqw(outBuff, highColor, false));

                    //Create second triangle
                    outBuff[0] = ip;
                    outBuff[1] = pt4;
                    outBuff[2] = pt3;
                    lowGeometry.Add(this.tdbqw(outBuff, lowColor, false));
                }
                else
                {
                    //Create triangle
                    outBuff[0] = pt1;
                    outBuff[1] = pt2;
                    outBuff[2] = pt3;
                    outRenderBucketGeometry.Add(this.tdbqw(outBuff, highColor, false));
                }

            }


        }

        // highGeometry receives the filled list, or stays as the empty list created at the start.
        if (outRenderBucketGeometry.Count > 0)
            highGeometry = outRenderBucketGeometry;
        else
            highGeometry.Clear();

        return lowGeometry;
    }

    /// <summary>
    /// Wraps points into a filled triangle geometry with a solid brush and no pen, returned through
    /// data; tdbpz draws every three points as one triangle.
    /// </summary>
    internal void tdbqv(ref DrawData data, PointFloat[] points, ColorRD color, bool unused)
    {
        var triangles = new ryehh(ryehh.rtnby.ftjnn);
        triangles.kgsky = new System.Drawing.SolidBrush(color.ToWinFormsColor());
        //No caps to lines
        triangles.kgskx = null;

        triangles.hxshq(points);

        data = triangles;
    }

    /// <summary>
    /// Same as tdbqv but returns the geometry directly.
    /// </summary>
    internal ryehh tdbqw(PointFloat[] points, ColorRD color, bool unused)
    {
        DrawData data = null;

        tdbqv(ref data, points, color, unused);
        return data as ryehh;
    }

    /// <summary>
    /// Builds line geometries that trace each column's low and high values. Returns null when
    /// neither side is requested or neither has a style with positive width. Otherwise it returns a
    /// two-entry list, low first and high second, with null for a side that is not drawn.
    /// </summary>
    internal List<ryehh> tdbqx(DrawColumnForArea[] columns, bool drawLow, bool drawHigh, LineStyle lowStyle, LineStyle highStyle)
    {
        if (!(drawLow || drawHigh)) return null;

        int capacity = columns.Length * 2;

        List<PointFloat> lowPoints = null;
        List<PointFloat> highPoints = null;

        if (drawLow && lowStyle != null && 0 < lowStyle.m_dWidth)
            lowPoints = new List<PointFloat>(capacity * 2);

        if (drawHigh && highStyle != null && 0 < highStyle.m_dWidth)
            highPoints = new List<PointFloat>(capacity * 2);

        if (lowPoints == null && highPoints == null)
            return null;

        int columnCount = columns.Length;
        for (int i = 0; i < columnCount; i++)
        {
            // Per column: the first value, then the min and max when they are at least 2 pixels
            // apart, then the last value when it differs from the first. Example: x 5 with first
            // 10, min 8, max 20 and last 12 adds (5,10), (5,8), (5,20) and (5,12). A range of 1.5
            // pixels leaves out min and max.
            int x = columns[i].iX;

            if (lowPoints != null)
            {
                //Low lines
                lowPoints.Add(new PointFloat(x, columns[i].fFirstLowY));
                if (2.0f <= (columns[i].fLowMaxY - columns[i].fLowMinY))
                {
                    lowPoints.Add(new PointFloat(x, columns[i].fLowMinY));
                    lowPoints.Add(new PointFloat(x, columns[i].fLowMaxY));
                }
                if (columns[i].fLastLowY != columns[i].fFirstLowY)
                    lowPoints.Add(new PointFloat(x, columns[i].fLastLowY));
            }

            if (highPoints != null)
            {
                //High lines
                highPoints.Add(new PointFloat(x, columns[i].fFirstHighY));
                if (2.0f <= (columns[i].fHighMaxY - columns[i].fHighMinY))
                {
                    highPoints.Add(new PointFloat(x, columns[i].fHighMinY));
                    // The high side extends its max by one pixel.
                    highPoints.Add(new PointFloat(x, columns[i].fHighMaxY + 1f));
                }
                if (columns[i].fLastHighY != columns[i].fFirstHighY)
                    highPoints.Add(new PointFloat(x, columns[i].fLastHighY));
            }
        }

        List<ryehh> l = new List<ryehh>();
        
        // Connected polyline with round caps; tdbqd returns null when a side collected fewer than
        // two points.
        if (lowPoints != null)
            l.Add(tdbqd(lowPoints.ToArray(), false, lowStyle, true));
        else
            l.Add(null);

        if (highPoints != null)
            l.Add(tdbqd(highPoints.ToArray(), false, highStyle, true));
        else
            l.Add(null);

        return l;
    }

    /// <summary>
    /// Draws a square frame of side width whose bars are height thick, as eight triangles in color.
    /// When paused, it adds four more triangles at fixed fractions of width in pauseColor. Example:
    /// x 0, y 0, width 20 and height 3 give a top bar from y 0 to 3, a bottom bar from y 17 to 20,
    /// and side bars 3 wide between them.
    /// </summary>
    internal void tdbqy(int x, int y, int width, int height, bool paused, ColorRD color, ColorRD pauseColor)
    {
        int circleSegmentsByMarkerSize = 24;
        int pauseIconSegments = 12;

        float dblx = (float)x;
        float dbly = (float)y;
        float dblWidth = (float)width;
        float dblHeight = (float)height;

        PointFloat[] points = new PointFloat[circleSegmentsByMarkerSize];
        int index = 0;

        //Draw marker frame
        points[index].X = dblx; points[index++].Y = dbly;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx; points[index++].Y = dbly;
        // Bottom bar from y+width-height to y+width; the side bars that follow fill the space
        // between the top and bottom bars.
        points[index].X = dblx; points[index++].Y = dbly + dblWidth - dblHeight;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly + dblWidth;
        points[index].X = dblx; points[index++].Y = dbly + dblWidth;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly + dblWidth - dblHeight;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly + dblWidth;
        points[index].X = dblx; points[index++].Y = dbly + dblWidth - dblHeight;
        points[index].X = dblx; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx + dblHeight; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx; points[index++].Y = dbly + dblWidth - dblHeight;
        points[index].X = dblx + dblHeight; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx + dblHeight; points[index++].Y = dbly + dblWidth - dblHeight;
        points[index].X = dblx; points[index++].Y = dbly + dblWidth - dblHeight;
        points[index].X = dblx + dblWidth - dblHeight; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx + dblWidth - dblHeight; points[index++].Y = dbly + dblWidth - dblHeight;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly + dblHeight;
        points[index].X = dblx + dblWidth; points[index++].Y = dbly + dblWidth - dblHeight;
        points[index].X = dblx + dblWidth - dblHeight; points[index++].Y = dbly + dblWidth - dblHeight;

        // The frame is drawn and its brush freed right away.
        tdbpz(tdbqw(points, color, true), true);

        //Draw pause sign
        if (paused)
        {
            // Twelve points form four triangles scaled by width only, so the icon grows with the
            // marker.
            points = new PointFloat[pauseIconSegments];
            index = 0;
            points[index].X = dblx + dblWidth * 0.15f; points[index++].Y = dbly + dblWidth * 0.25f;
            points[index].X = dblx + dblWidth * 0.45f; points[index++].Y = dbly + dblWidth * 0.55f;
            points[index].X = dblx + dblWidth * 0.45f; points[index++].Y = dbly + dblWidth * 0.85f;
            points[index].X = dblx + dblWidth * 0.15f; points[index++].Y = dbly + dblWidth * 0.25f;
            points[index].X = dblx + dblWidth * 0.45f; points[index++].Y = dbly + dblWidth * 0.85f;
            points[index].X = dblx + dblWidth * 0.15f; points[index++].Y = dbly + dblWidth * 0.55f;
            points[index].X = dblx + dblWidth * 0.45f; points[index++].Y = dbly + dblWidth * 0.55f;
            points[index].X = dblx + dblWidth * 0.85f; points[index++].Y = dbly + dblWidth * 0.1f;
            points[index].X = dblx + dblWidth * 0.45f; points[index++].Y = dbly + dblWidth * 0.85f;
            points[index].X = dblx + dblWidth * 0.45f; points[index++].Y = dbly + dblWidth * 0.85f;
            points[index].X = dblx + dblWidth * 0.85f; points[index++].Y = dbly + dblWidth * 0.1f;
            points[index].X = dblx + dblWidth * 0.85f; points[index++].Y = dbly + dblWidth * 0.4f;

            tdbpz(tdbqw(points, pauseColor, true), true);
        }
    }

    /// <summary>
    /// Measures text on whichever surface exists, with a typographic format that counts trailing
    /// spaces, and returns a rectangle at (0,0). Null or empty text gives an empty rectangle; with
    /// no surface at all it throws.
    /// </summary>
    internal RectangleRD tdbqz(string text, SharedFont sharedFont)
    {
        RectangleRD r = default(RectangleRD);
        if (text == null || 0 >= text.Length) return r;

        Font font = ExtensionsClass.jdpdy(sharedFont);
        StringFormat fmt = StringFormat.GenericTypographic;
        fmt.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;



        if (null != xegxa)
        {
            SizeF sfi = this.xegxa.MeasureString(text, font, new System.Drawing.PointF(0, 0), fmt);
            r = new RectangleRD(0, 0, sfi.Width, sfi.Height);
        }
        else if (xegxb != null)
        {
            SizeF sfi = this.xegxb.qeigu(text, font, new System.Drawing.PointF(0, 0), fmt);
            r = new RectangleRD(0, 0, sfi.Width, sfi.Height);
        }
        else
        {
            throw new Exception(ryehn.relyo(48810));
        }
        return r;
    }

    /// <summary>
    /// Draws one marker at (x,y). Bitmap markers go straight onto xegxa: rotated by -xqgbr, kept at
    /// the current translation, with the image's top-left on the point and a size of xqgcf by
    /// xqgcg. Every other shape goes through tdbqq and tdbpz.
    /// </summary>
    internal void tdbra(ryecu style, int x, int y)
    {
        if (style.xqgbx == Shape.Bitmap)
        {
            System.Drawing.Drawing2D.Matrix oldTransform = this.xegxa.Transform;
            float dblXOffset = this.xegxa.Transform.OffsetX;
            float dblYOffset = this.xegxa.Transform.OffsetY;

            this.xegxa.Transform = new System.Drawing.Drawing2D.Matrix();
            this.xegxa.RotateTransform((float)(-style.xqgbr));
            this.xegxa.TranslateTransform(x + dblXOffset, y + dblYOffset, System.Drawing.Drawing2D.MatrixOrder.Append);
            this.xegxa.DrawImage((System.Drawing.Image)Arction.RenderingEngine.BitmapDataWinForms.GetImage(style.xqgby), 0, 0, style.xqgcf, style.xqgcg);
            this.xegxa.Transform = oldTransform;
        }
        else
        {
            ryehh gdot = tdbqq(new PointFloat[] { new PointFloat(x, y) }, style);
            tdbpz(gdot);
        }
    }

    /// <summary>
    /// Builds a line with optional start and end decorations from points and lineStyle. Arrow and
    /// caliper ends move the line's end point to the offset computed by ChartTools.xjare; circle
    /// and square ends add markers three line widths across. The caller's points array is modified
    /// in place at its first and last entries. Nothing is built for null or too-short input or a
    /// null style.
    /// </summary>
    internal void tdbrb(PointFloat[] points, LineStyle lineStyle, ArrowStyle startStyle, ArrowStyle endStyle, out List<ryehh> lines, out List<ryehh> startGeometry, out List<ryehh> endGeometry)
    {
        lines = null;
        startGeometry = null;
        endGeometry = null;
        if (points == null || points.Length < 2 || lineStyle == null) return;

        int pointCount = points.Length;

        PointFloat arrowStart = new PointFloat(points[0].X, points[0].Y);
        PointFloat arrowEnd = new PointFloat(points[pointCount - 1].X, points[pointCount - 1].Y);

        var tempDColor = lineStyle.xmhzk;

        if (startStyle == ArrowStyle.Arrow || startStyle == ArrowStyle.Caliper)
        {
            // Arrowhead side ar is three line widths, and br = sqrt(ar² - (ar/2)²) is its height
            // as an equilateral triangle. A width of 2 gives ar 6 and br about 5.196.
            float ar = (float)(lineStyle.m_dWidth * 3);
            float br = (float)Math.Sqrt((ar * ar) - ((ar / 2.0) * (ar / 2.0)));
            PointFloat startOffset;

            PointFloat origSegStart = new PointFloat(points[0].X, points[0].Y);
            PointFloat origSegEnd = new PointFloat(points[1].X, points[1].Y);

            bool lines_cross;
            // When xjare returns false, no head is made and the line start stays where it was.
            lines_cross = ChartTools.xjare(origSegStart, origSegEnd, (br), out startOffset);
            if (lines_cross)
            {
                arrowStart = startOffset;

                Arction.Wpf.ChartingMVVM.PointFloat[] vertices1 = new Arction.Wpf.ChartingMVVM.PointFloat[3];

                vertices1[0].X = 0;
                vertices1[0].Y = 0;

                float tempRadiansAngle = MathRoutines.inghg(origSegStart, origSegEnd);

                // The head is built with its tip at (0,0) and its base at (±ar/2, br). It is
                // rotated by the segment angle minus 90 degrees and moved to the original first
                // point, so the tip sits at the line's start.
                System.Drawing.Drawing2D.Matrix matC = new System.Drawing.Drawing2D.Matrix();

                matC.Rotate((float)(MathRoutines.RadiansAsDegrees(tempRadiansAngle) - 90));
                matC.Translate((float)points[0].X, (float)points[0].Y, System.Drawing.Drawing2D.MatrixOrder.Append);

                vertices1[1].X = ar / 2f;
                vertices1[1].Y = (br);

                vertices1[2].X = -ar / 2f;
                vertices1[2].Y = (br);

                System.Drawing.PointF[] vertices2 = new System.Drawing.PointF[3];
                vertices2[0].X = vertices1[0].X;
                vertices2[0].Y = vertices1[0].X;
                vertices2[1].X = vertices1[1].X;
                vertices2[1].Y = vertices1[1].Y;
                vertices2[2].X = vertices1[2].X;
                vertices2[2].Y = vertices1[2].Y;

                matC.TransformPoints(vertices2);

                PointFloat[] wrapperVertices1 = new PointFloat[3];

                wrapperVertices1[0].X = vertices2[0].X;
                wrapperVertices1[0].Y = vertices2[0].Y;
                wrapperVertices1[1].X = vertices2[1].X;
                wrapperVertices1[1].Y = vertices2[1].Y;
                wrapperVertices1[2].X = vertices2[2].X;
                wrapperVertices1[2].Y = vertices2[2].Y;


                startGeometry = new List<ryehh>();

                startGeometry.Add(tdbqw(wrapperVertices1, tempDColor, false));

                // Caliper adds a thin rectangle, 1 wide and ar tall, at the line end, rotated by
                // the negated segment angle.
                if (startStyle == ArrowStyle.Caliper)
                {
                    ryecu s2 = new ryecu();
                    s2.xqgcd = false;
                    s2.xqgby = null;
                    s2.xqgbz = 255;
                    s2.xqgcc = false;
                    s2.xqgbl = lineStyle.xmhzk;
                    s2.xqgbm = lineStyle.xmhzk;
                    s2.xqgbn = lineStyle.xmhzk;
                    s2.xqgbv = lineStyle.xmhzk;
                    s2.xqgbt = GradientFillPoint.Solid;
                    s2.xqgbs = Direction.None;
                    s2.xqgbx = Shape.Rectangle;
                    s2.xqgbr = (float)(MathRoutines.RadiansAsDegrees(-tempRadiansAngle));
                    s2.xqgce = 1;
                    s2.xqgbu = 0;
                    s2.xqgbk = ar;
                    s2.xqgbj = 1;

                    startGeometry.Add(tdbqq(new PointFloat[] { points[0] }, s2));
                }
            }
        }
        else if (startStyle == ArrowStyle.Circle)
        {
            // Circle start: a filled circle marker three line widths across, in the line color,
            // centred on the first point.
            ryecu s = new ryecu();
            s.xqgcd = false;
            s.xqgby = null;
            s.xqgbz = 255;
            s.xqgcc = false;
            s.xqgbl = lineStyle.xmhzk;
            s.xqgbm = lineStyle.xmhzk;
            s.xqgbn = lineStyle.xmhzk;
            s.xqgbv = lineStyle.xmhzk;
            s.xqgbt = GradientFillPoint.Solid;
            s.xqgbs = Direction.None;
            s.xqgbx = Shape.Circle;
            s.xqgbr = 0;
            s.xqgce = 1;
            s.xqgbu = 0;
            s.xqgbk = lineStyle.m_dWidth * 3;
            s.xqgbj = lineStyle.m_dWidth * 3;

            startGeometry = new List<ryehh>();
            startGeometry.Add(tdbqq(new PointFloat[] { points[0] }, s));
        }
        else if (startStyle == ArrowStyle.Square)
        {
            ryecu s = new ryecu();
            s.xqgcd = false;
            s.xqgby = null;
            s.xqgbz = 255;
            s.xqgcc = false;
            s.xqgbl = lineStyle.xmhzk;
            s.xqgbm = lineStyle.xmhzk;
            s.xqgbn = lineStyle.xmhzk;
            s.xqgbv = lineStyle.xmhzk;
            s.xqgbt = GradientFillPoint.Solid;
            s.xqgbs = Direction.None;
            s.xqgbx = Shape.Rectangle;
            s.xqgbr = 0;
            s.xqgce = 1;
            s.xqgbu = 0;
            s.xqgbk = lineStyle.m_dWidth * 3;
            s.xqgbj = lineStyle.m_dWidth * 3;

            startGeometry = new List<ryehh>();
            startGeometry.Add(tdbqq(new PointFloat[] { points[0] }, s));
        }


        // End decorations mirror the start, using the last segment taken backward, from the last
        // point toward the one before it.
        if (endStyle == ArrowStyle.Arrow || endStyle == ArrowStyle.Caliper)
        {
            float ar = (float)(lineStyle.m_dWidth * 3);
            float br = (float)Math.Sqrt((ar * ar) - ((ar / 2.0) * (ar / 2.0)));

            PointFloat endOffset;

            PointFloat origSegStart = new PointFloat(points[pointCount - 1].X, points[pointCount - 1].Y);
            PointFloat origSegEnd = new PointFloat(points[pointCount - 2].X, points[pointCount - 2].Y);

            bool lines_cross;
            lines_cross = ChartTools.xjare(origSegStart, origSegEnd, (br), out endOffset);
            if (lines_cross)
            {
                arrowEnd = new PointFloat(endOffset.X, endOffset.Y);

                Arction.Wpf.ChartingMVVM.PointFloat[] vertices1 = new Arction.Wpf.ChartingMVVM.PointFloat[3];

                vertices1[0].X = 0;
                vertices1[0].Y = 0;

                float tempRadiansAngle = MathRoutines.inghg(origSegStart, origSegEnd);

                System.Drawing.Drawing2D.Matrix matC = new System.Drawing.Drawing2D.Matrix();

                matC.Rotate((float)(MathRoutines.RadiansAsDegrees(tempRadiansAngle) - 90));
                matC.Translate((float)points[pointCount - 1].X, (float)points[pointCount - 1].Y, System.Drawing.Drawing2D.MatrixOrder.Append);

                vertices1[1].X = ar / 2f;
                vertices1[1].Y = (br);

                vertices1[2].X = -ar / 2f;
                vertices1[2].Y = (br);

                System.Drawing.PointF[] vertices2 = new System.Drawing.PointF[3];
                vertices2[0].X = vertices1[0].X;
                vertices2[0].Y = vertices1[0].X;
                vertices2[1].X = vertices1[1].X;
                vertices2[1].Y = vertices1[1].Y;
                vertices2[2].X = vertices1[2].X;
                vertices2[2].Y = vertices1[2].Y;

                matC.TransformPoints(vertices2);

                PointFloat[] wrapperVertices1 = new PointFloat[3];

                wrapperVertices1[0].X = vertices2[0].X;
                wrapperVertices1[0].Y = vertices2[0].Y;
                wrapperVertices1[1].X = vertices2[1].X;
                wrapperVertices1[1].Y = vertices2[1].Y;
                wrapperVertices1[2].X = vertices2[2].X;
                wrapperVertices1[2].Y = vertices2[2].Y;


                endGeometry = new List<ryehh>();
                endGeometry.Add(tdbqw(wrapperVertices1, tempDColor, false));

                if (endStyle == ArrowStyle.Caliper)
                {
                    ryecu s2 = new ryecu();
                    s2.xqgcd = false;
                    s2.xqgby = null;
                    s2.xqgbz = 255;
                    s2.xqgcc = false;
                    s2.xqgbl = lineStyle.xmhzk;
                    s2.xqgbm = lineStyle.xmhzk;
                    s2.xqgbn = lineStyle.xmhzk;
                    s2.xqgbv = lineStyle.xmhzk;
                    s2.xqgbt = GradientFillPoint.Solid;
                    s2.xqgbs = Direction.None;
                    s2.xqgbx = Shape.Rectangle;
                    // The end caliper adds 180 degrees to its rotation.
                    s2.xqgbr = (MathRoutines.RadiansAsDegrees(-tempRadiansAngle) + 180);
                    s2.xqgce = 1;
                    s2.xqgbu = 0;
                    s2.xqgbk = ar;
                    s2.xqgbj = 1;

                    endGeometry.Add(tdbqq(new PointFloat[] { points[pointCount - 1] }, s2));
                }
            }
        }
        else if (endStyle == ArrowStyle.Circle)
        {
            // Marker style built with the ryecu constructor from the line color, a solid fill, the
            // shape, and a size of three line widths.
            var s = new ryecu(lineStyle.xmhzk, GradientFillPoint.Solid, Shape.Circle, lineStyle.m_dWidth * 3, lineStyle.m_dWidth * 3);
            endGeometry = new List<ryehh>();
            endGeometry.Add(tdbqq(new PointFloat[] { points[pointCount - 1] }, s));
        }
        else if (endStyle == ArrowStyle.Square)
        {
            var s = new ryecu(lineStyle.xmhzk, GradientFillPoint.Solid, Shape.Rectangle, lineStyle.m_dWidth * 3, lineStyle.m_dWidth * 3);
            endGeometry = new List<ryehh>();
            endGeometry.Add(tdbqq(new PointFloat[] { points[pointCount - 1] }, s));
        }

        // The possibly moved ends are written back into the caller's array before the line is
        // built from it.
        points[0].X = arrowStart.X;
        points[0].Y = arrowStart.Y;
        points[pointCount - 1].X = arrowEnd.X;
        points[pointCount - 1].Y = arrowEnd.Y;

        //Render line
        lines = new List<ryehh>();
        // The line itself is a connected polyline with round caps.
        lines.Add(tdbqd(points, false, lineStyle, true));
    }

    /// <summary>
    /// Draws a bitmap fill of the given size at location, rotated by -angle degrees around it, in
    /// one of four layouts. Nothing happens without an image, a render target or a chart, nor for
    /// the yfydq target unless the chart's rdxmg is set. A negative margin counts as zero.
    /// </summary>
    internal void tdbrc(PointFloat anchor, PointFloat location, SizeFloat size, BitmapFill fill, double angle, float margin)
    {
        if (fill.m_image == null || this.m_renderTarget == null || this.m_chart == null)
            return;
        if (this.m_renderTarget.txfpf == ryeba.yfydq && !m_chart.rdxmg)
            return;

        float dblWidth = size.Width;
        float dblHeight = size.Height;

        float dblImageWidth = fill.m_image.PixelWidth;
        float dblImageHeight = fill.m_image.PixelHeight;

        int dblImageMemoryNew = 0;

        if (margin < 0) margin = 0;

        switch (fill.m_enumLayout)
        {
            // Center: the image keeps its pixel size, cut to the area size, and is placed by
            // anchor and margin.
            case BitmapFillLayout.Center:
                //Keep image size
                float dblImageWidthTemp = Math.Min(dblImageWidth, dblWidth);
                float dblImageHeightTemp = Math.Min(dblImageHeight, dblHeight);

                float left = -anchor.X * dblImageWidthTemp + margin;
                float top = -anchor.Y * dblImageHeightTemp + margin;

                //Render image
                if (m_targetType == ryeba.yfydq)
                {
                    // Only the translation of the current transform survives, so the rotation
                    // turns around location; the old transform is restored afterwards.
                    System.Drawing.Drawing2D.Matrix oldTransform = this.xegxb.srbgy;
                    float offsetX = this.xegxb.srbgy.OffsetX;
                    float offsetY = this.xegxb.srbgy.OffsetY;

                    this.xegxb.srbgy = new System.Drawing.Drawing2D.Matrix();
                    this.xegxb.qeido((float)(-angle));
                    this.xegxb.qeidk(location.X + offsetX, location.Y + offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);
                    this.xegxb.qeihv(ConversionRoutines.wlexj(fill.m_image), left, top, dblImageWidthTemp, dblImageHeightTemp);

                    this.xegxb.srbgy = oldTransform;
                }
                else
                {
                    //Render image
                    System.Drawing.Drawing2D.Matrix oldTransform = this.xegxa.Transform;
                    float offsetX = this.xegxa.Transform.OffsetX;
                    float offsetY = this.xegxa.Transform.OffsetY;

                    this.xegxa.Transform = new System.Drawing.Drawing2D.Matrix();
                    this.xegxa.RotateTransform((float)(-angle));
                    this.xegxa.TranslateTransform(location.X + offsetX, location.Y + offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);
                    this.xegxa.DrawImage(ConversionRoutines.wlexj(fill.m_image), left, top, dblImageWidthTemp, dblImageHeightTemp);

                    this.xegxa.Transform = oldTransform;
                }

                break;

            // Stretch: when the image is smaller than the area in either direction, a scale of
            // area size over image size is applied and the image is drawn at its own size.
            // Example: area 200 by 100 and image 50 by 50 scale by (4,2), so the 50 by 50 image
            // covers 200 by 100.
            case BitmapFillLayout.Stretch:
                //Scale image 
                dblImageWidthTemp = Math.Min(dblImageWidth, dblWidth);
                dblImageHeightTemp = Math.Min(dblImageHeight, dblHeight);

                left = -anchor.X * dblImageWidthTemp + margin;
                top = -anchor.Y * dblImageHeightTemp + margin;

                //Render image
                if (m_targetType == ryeba.yfydq)
                {
                    System.Drawing.Drawing2D.Matrix oldTransform = this.xegxb.srbgy;
                    float offsetX = this.xegxb.srbgy.OffsetX;
                    float offsetY = this.xegxb.srbgy.OffsetY;

                    this.xegxb.srbgy = new System.Drawing.Drawing2D.Matrix();

                    this.xegxb.qeido((float)(-angle));
                    this.xegxb.qeidk(location.X + offsetX, location.Y + offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);

                    if (dblImageHeight < dblHeight || dblImageWidth < dblWidth)
                    {
                        this.xegxb.qeidm(dblWidth / dblImageWidth, dblHeight / dblImageHeight);
                        this.xegxb.qeihv(ConversionRoutines.wlexj(fill.m_image), left, top, dblImageWidth, dblImageHeight);
                    }
                    else
                    {
                        this.xegxb.qeihv(ConversionRoutines.wlexj(fill.m_image), left, top, dblWidth, dblHeight);
                    }

                    this.xegxb.srbgy = oldTransform;
                }
                else
                {

                    //Render image
                    System.Drawing.Drawing2D.Matrix oldTransform = this.xegxa.Transform;
                    float offsetX = this.xegxa.Transform.OffsetX;
                    float offsetY = this.xegxa.Transform.OffsetY;

                    this.xegxa.Transform = new System.Drawing.Drawing2D.Matrix();

                    this.xegxa.RotateTransform((float)(-angle));
                    this.xegxa.TranslateTransform(location.X + offsetX, location.Y + offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);

                    if (dblImageHeight < dblHeight || dblImageWidth < dblWidth)
                    {
                        this.xegxa.ScaleTransform(dblWidth / dblImageWidth, dblHeight / dblImageHeight);
                        this.xegxa.DrawImage(ConversionRoutines.wlexj(fill.m_image), left, top, dblImageWidth, dblImageHeight);
                    }
                    else
                    {
                        this.xegxa.DrawImage(ConversionRoutines.wlexj(fill.m_image), left, top, dblWidth, dblHeight);
                    }

                    this.xegxa.Transform = oldTransform;
                }
                break;

            // Tile: the image repeats at its own size, with columns and rows rounded up so the
            // tiles cover the area. With a rotation, tiles step half a pixel less and are drawn
            // half a pixel larger, so neighbours overlap by one pixel. Example: area 200 wide,
            // image 64 and angle 10 give a step of 63.5, 4 columns, and tiles drawn 64.5 wide.
            case BitmapFillLayout.Tile:
                //Image keeps it's original size
                int columns = 1;
                if (0 != angle)
                {
                    dblImageWidth -= 0.5f;
                    dblImageHeight -= 0.5f;
                }
                if (0 < dblImageWidth)
                    columns = (int)Math.Ceiling((double)dblWidth / dblImageWidth);

                int rows = 1;
                if (0 < dblImageHeight)
                    rows = (int)Math.Ceiling((double)dblHeight / dblImageHeight);

                // Non-zero whenever rows and columns are; an area of zero width or height gives
                // zero columns or rows, and nothing is drawn.
                dblImageMemoryNew += rows * columns * 2;

                //Create columns
                int pointCount = columns * rows;
                System.Drawing.PointF[] tileOrigins = new System.Drawing.PointF[pointCount];
                int pointCounter = 0;
                left = -anchor.X * dblWidth;
                top = -anchor.Y * dblHeight;

                if (dblImageMemoryNew > 0)
                {
                    // Origins are stored column by column, starting at -anchor times the area
                    // size.
                    for (int i = 0; i < columns; i++)
                    {
                        for (int j = 0; j < rows; j++)
                        {
                            float originX = left + dblImageWidth * i;
                            float originY = top + dblImageHeight * j;

                            //Save to table
                            tileOrigins[pointCounter].X = originX;
                            tileOrigins[pointCounter++].Y = originY;
                        }
                    }

                    if (0 != angle)
                    {
                        dblImageWidth += 1;
                        dblImageHeight += 1;
                    }

                    //Render image
                    if (m_targetType == ryeba.yfydq)
                    {
                        System.Drawing.Drawing2D.Matrix oldTransform = this.xegxb.srbgy;
                        float offsetX = this.xegxb.srbgy.OffsetX;
                        float offsetY = this.xegxb.srbgy.OffsetY;

                        this.xegxb.srbgy = new System.Drawing.Drawing2D.Matrix();

                        this.xegxb.qeido((float)(-angle));
                        this.xegxb.qeidk(location.X + offsetX, location.Y + offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);

                        for (int i = 0; i < pointCount; i++)
                        {
                            //Get position
                            float originX = tileOrigins[i].X;
                            float originY = tileOrigins[i].Y;

                            this.xegxb.qeihv(ConversionRoutines.wlexj(fill.m_image), originX, originY, dblImageWidth, dblImageHeight);
                        }

                        this.xegxb.srbgy = oldTransform;
                    }
                    else
                    {
                        //Render image
                        System.Drawing.Drawing2D.Matrix oldTransform = this.xegxa.Transform;
                        float offsetX = this.xegxa.Transform.OffsetX;
                        float offsetY = this.xegxa.Transform.OffsetY;

                        this.xegxa.Transform = new System.Drawing.Drawing2D.Matrix();

                        this.xegxa.RotateTransform((float)(-angle));
                        this.xegxa.TranslateTransform(location.X + offsetX, location.Y + offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);

                        for (int i = 0; i < pointCount; i++)
                        {
                            //Get position
                            float originX = tileOrigins[i].X;
                            float originY = tileOrigins[i].Y;

                            this.xegxa.DrawImage(ConversionRoutines.wlexj(fill.m_image), originX, originY, dblImageWidth, dblImageHeight);
                        }

                        this.xegxa.Transform = oldTransform;
                    }
                }

                break;

            // Fit: tdbrd picks the part of the image that has the area's aspect ratio, and that
            // part is drawn into the area. When the image is smaller than the area, the transform
            // is scaled and the source rectangle is scaled with it.
            case BitmapFillLayout.Fit:
                //Stretch and center image
                dblImageWidthTemp = Math.Min(dblImageWidth, dblWidth);
                dblImageHeightTemp = Math.Min(dblImageHeight, dblHeight);

                left = -anchor.X * dblImageWidthTemp + margin;
                top = -anchor.Y * dblImageHeightTemp + margin;

                //Perform fitting
                float cellWidth = 0;
                float cellHeight = 0;
                float cellWidthRight = 1;
                float cellHeightBottom = 1;
                tdbrd(dblWidth, dblHeight, ref cellWidth, ref cellHeight, ref cellWidthRight, ref cellHeightBottom, dblImageWidth, dblImageHeight);

                // Source rectangle in image pixels from the fractions returned by tdbrd; left 0.25
                // and right 0.75 on a 400-pixel-wide image give X 100 and width 200.
                System.Drawing.RectangleF cellRect = new System.Drawing.RectangleF(cellWidth * dblImageWidth, cellHeight * dblImageHeight, (cellWidthRight - cellWidth) * dblImageWidth, (cellHeightBottom - cellHeight) * dblImageHeight);

                System.Drawing.Image gdiImage = ConversionRoutines.wlexj(fill.m_image);


                //Render image
                if (m_targetType == ryeba.yfydq)
                {
                    System.Drawing.Drawing2D.Matrix oldTransform = this.xegxb.srbgy;
                    float offsetX = this.xegxb.srbgy.OffsetX;
                    float offsetY = this.xegxb.srbgy.OffsetY;

                    this.xegxb.srbgy = new System.Drawing.Drawing2D.Matrix();

                    this.xegxb.qeido((float)(-angle));
                    this.xegxb.qeidk(location.X + offsetX, location.Y + offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);

                    // Scaling is applied only along the axes where the image is smaller than the
                    // area, and the source rectangle grows by the same factor along those axes.
                    if (dblImageHeight < dblHeight && dblImageWidth < dblWidth)
                    {
                        this.xegxb.qeidm(dblWidth / dblImageWidth, dblHeight / dblImageHeight);
                        cellRect.Width *= (dblWidth / dblImageWidth);
                        cellRect.Height *= (dblHeight / dblImageHeight);
                        this.xegxb.qeihv(gdiImage, new System.Drawing.RectangleF(left, top, dblWidth, dblHeight), cellRect, GraphicsUnit.Pixel);
                    }
                    else if (dblImageHeight < dblHeight)
                    {
                        this.xegxb.qeidm(1, dblHeight / dblImageHeight);
                        cellRect.Height *= (dblHeight / dblImageHeight);
                        this.xegxb.qeihv(gdiImage, new System.Drawing.RectangleF(left, top, dblWidth, dblHeight), cellRect, GraphicsUnit.Pixel);
                    }
                    else if (dblImageWidth < dblWidth)
                    {
                        this.xegxb.qeidm(dblWidth / dblImageWidth, 1);
                        cellRect.Width *= (dblWidth / dblImageWidth);
                        this.xegxb.qeihv(gdiImage, new System.Drawing.RectangleF(left, top, dblWidth, dblHeight), cellRect, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        this.xegxb.qeihv(gdiImage, new System.Drawing.RectangleF(left, top, dblWidth, dblHeight), cellRect, GraphicsUnit.Pixel);
                    }

                    this.xegxb.srbgy = oldTransform;
                }
                else
                {

                    //Render image
                    System.Drawing.Drawing2D.Matrix oldTransform = this.xegxa.Transform;
                    float offsetX = this.xegxa.Transform.OffsetX;
                    float offsetY = this.xegxa.Transform.OffsetY;

                    this.xegxa.Transform = new System.Drawing.Drawing2D.Matrix();

                    this.xegxa.RotateTransform((float)(-angle));
                    this.xegxa.TranslateTransform(location.X + offsetX, location.Y + offsetY, System.Drawing.Drawing2D.MatrixOrder.Append);

                    if (dblImageHeight < dblHeight && dblImageWidth < dblWidth)
                    {
                        this.xegxa.ScaleTransform(dblWidth / dblImageWidth, dblHeight / dblImageHeight);
                        cellRect.Width *= (dblWidth / dblImageWidth);
                        cellRect.Height *= (dblHeight / dblImageHeight);
                        this.xegxa.DrawImage(gdiImage, new System.Drawing.RectangleF(left, top, dblWidth, dblHeight), cellRect, GraphicsUnit.Pixel);
                    }
                    else if (dblImageHeight < dblHeight)
                    {
                        this.xegxa.ScaleTransform(1, dblHeight / dblImageHeight);
                        cellRect.Height *= (dblHeight / dblImageHeight);
                        this.xegxa.DrawImage(gdiImage, new System.Drawing.RectangleF(left, top, dblWidth, dblHeight), cellRect, GraphicsUnit.Pixel);
                    }
                    else if (dblImageWidth < dblWidth)
                    {
                        this.xegxa.ScaleTransform(dblWidth / dblImageWidth, 1);
                        cellRect.Width *= (dblWidth / dblImageWidth);
                        this.xegxa.DrawImage(gdiImage, new System.Drawing.RectangleF(left, top, dblWidth, dblHeight), cellRect, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        this.xegxa.DrawImage(gdiImage, new System.Drawing.RectangleF(left, top, dblWidth, dblHeight), cellRect, GraphicsUnit.Pixel);
                    }

                    this.xegxa.Transform = oldTransform;
                }

                //Dispose graphics image
                gdiImage.Dispose();

                break;
        }
    }

    /// <summary>
    /// Computes the fractions of the image to keep, centred, so that the kept part matches the
    /// area's aspect ratio. Only the pair along the cropped axis is written; the other pair keeps
    /// the caller's values. Example: image 400 by 200 into 100 by 100 gives a scaled width of 200,
    /// so left 0.25 and right 0.75. Image 100 by 400 into 200 by 100 gives a scaled height of 800,
    /// so top 0.4375 and bottom 0.5625.
    /// </summary>
    protected static void tdbrd(float width, float height, ref float cellLeft, ref float cellTop, ref float cellRight, ref float cellBottom, float imageWidth, float imageHeight)
    {
        float dblGeometryRectAspect = imageWidth / imageHeight;
        float dblRectAspect = width / height;

        float scaledHeight, cellOffset;

        //If aspect ratio of the image is smaller than the rectangle aspect ratio, the rectangle is wider
        if (dblGeometryRectAspect < dblRectAspect)
        {
            scaledHeight = (float)width / dblGeometryRectAspect;

            cellOffset = (scaledHeight - height) / scaledHeight / 2.0f;

            cellTop = cellOffset;
            cellBottom = 1 - cellOffset;
        }
        else
        {
            float geometryRectWidthNew = (float)height * dblGeometryRectAspect;

            float geometryRectTallness = (geometryRectWidthNew - width) / geometryRectWidthNew / 2.0f;

            cellLeft = geometryRectTallness;
            cellRight = 1 - geometryRectTallness;
        }
    }

    /// <summary>
    /// Builds rectangle point shapes as filled triangles: the four corners of a width by height box
    /// are turned by -m_dAngle through inghp and placed at each point. A linear gradient, the
    /// default fill value or equal colors give two triangles per point (6 vertices). Other
    /// gradients give four triangles fanned from the centre (12 vertices).
    /// </summary>
    internal ryehh tdbre(PointFloat[] points, PointShapeStyle style, int[] colors)
    {
        PointFloat[] size = null;

        int pointCount = points.Length;
        int vertexCount = 4;

        var brushObj = new ryehh(ryehh.rtnby.ftjnn);

        PointFloat[] fillRectPts = new PointFloat[vertexCount];
        float fillTri1 = (float)(style.m_dWidth / 2);
        float fillTri2 = (float)(style.m_dHeight / 2);
        fillRectPts[0].X = fillTri1;
        fillRectPts[0].Y = -fillTri2;
        fillRectPts[1].X = fillTri1;
        fillRectPts[1].Y = fillTri2;
        fillRectPts[2].X = -fillTri1;
        fillRectPts[2].Y = fillTri2;
        fillRectPts[3].X = -fillTri1;
        fillRectPts[3].Y = -fillTri2;
        for (int i = 0; i < vertexCount; i++)
        {
            fillRectPts[i] = MathRoutines.inghp(fillRectPts[i], -style.m_dAngle);
        }



        // Triangles 3-0-2 and 0-1-2 split the box along the diagonal from corner 0 to corner 2.
        if (style.m_enumGradientFill == GradientFillPoint.Linear || style.m_enumGradientFill == 0 || style.xmhze == style.xmhzf)
        {
            //3-0-2
            float lt1 = fillRectPts[3].X;
            float lt2 = fillRectPts[0].X;
            float lt3 = fillRectPts[2].X;
            float tt1 = fillRectPts[3].Y;
            float tt2 = fillRectPts[0].Y;
            float tt3 = fillRectPts[2].Y;
            //0-1-2
            float t2t1 = fillRectPts[0].X;
            float t2t2 = fillRectPts[1].X;
            float t2t3 = fillRectPts[2].X;
            float t1t1 = fillRectPts[0].Y;
            float t1t2 = fillRectPts[1].Y;
            float t1t3 = fillRectPts[2].Y;

            //Create triangles
            int trianglesPerPoint = 2;
            int verticesPerTriangle = 3;

            size = new PointFloat[points.Length * trianglesPerPoint * verticesPerTriangle];
            int index = 0;
            for (int i = 0; i < pointCount; i++)
            {
                //Triangle 1
                size[index].X = points[i].X + lt1;
                size[index].Y = points[i].Y + tt1;
                index++;
                size[index].X = points[i].X + lt2;
                size[index].Y = points[i].Y + tt2;
                index++;
                size[index].X = points[i].X + lt3;
                size[index].Y = points[i].Y + tt3;
                index++;
                //Triangle 2
                size[index].X = points[i].X + t2t1;
                size[index].Y = points[i].Y + t1t1;
                index++;
                size[index].X = points[i].X + t2t2;
                size[index].Y = points[i].Y + t1t2;
                index++;
                size[index].X = points[i].X + t2t3;
                size[index].Y = points[i].Y + t1t3;
                index++;
            }

        }
        else
        {
            //Create triangles around the center point
            size = new PointFloat[pointCount * vertexCount * 3];
            int index = 0;
            for (int i = 0; i < pointCount; i++)
            {
                // Each triangle joins the centre to corner j and to the next corner, with corner 3
                // wrapping back to corner 0.
                for (int j = 0; j < vertexCount; j++)
                {
                    size[index].X = points[i].X;
                    size[index].Y = points[i].Y;
                    index++;
                    size[index].X = points[i].X + fillRectPts[j].X;
                    size[index].Y = points[i].Y + fillRectPts[j].Y;
                    index++;
                    int tempJ = j + 1;
                    if (j == (vertexCount - 1))
                        tempJ = 0; //Close square
                    size[index].X = points[i].X + fillRectPts[tempJ].X;
                    size[index].Y = points[i].Y + fillRectPts[tempJ].Y;
                    index++;
                }
            }
        }

        brushObj.hxshq(size);

        return brushObj;
    }

    /// <summary>
    /// Wraps points and per-point colors into a thick-line geometry, which tdbpz draws as one
    /// filled ellipse per point; colors needs an entry for every point.
    /// </summary>
    internal ryehh tdbrf(PointFloat[] points, ColorRD[] colors)
    {
        var tri = new ryehh(ryehh.rtnby.ftjnk);
        if (points != null)
            tri.hxshr(points, colors);

        return tri;
    }

    /// <summary>
    /// Builds a polyline with a 2-pixel pen whose dash lengths follow length, in pen-width units.
    /// Example with length 60: Dash {10,10}, Dot {6,6}, SmallDot {4,4}, and DashDot {12,12,1,12},
    /// since Math.Round sends 12.5 to the even value 12.
    /// </summary>
    internal ryehh tdbrg(int length, PointFloat[] points, LineStyle lineStyle)
    {
        if (points == null || points.Length < 2) //Must have at least two points
            return null;

        var linePts = new ryehh(ryehh.rtnby.ftjnm);

        linePts.kgskx = new System.Drawing.Pen(lineStyle.xmhzk.ToWinFormsColor());

        //No caps to lines
        linePts.kgskx.Width = 2;
        linePts.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
        linePts.kgskx.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
        linePts.kgskx.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
        linePts.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;

        int dashWithScale = 0;

        switch (lineStyle.m_enumPattern)
        {
            case LinePattern.DashDot:
                dashWithScale = (int)System.Math.Round((length / 2.4) / linePts.kgskx.Width);
                linePts.kgskx.DashPattern = new float[] { dashWithScale, dashWithScale, 2 * (1f / linePts.kgskx.Width), dashWithScale };

                break;

            case LinePattern.Dot:
                dashWithScale = (int)System.Math.Round(length / 5.0 / linePts.kgskx.Width);
                linePts.kgskx.DashPattern = new float[] { dashWithScale, dashWithScale };

                break;

            case LinePattern.Solid:
                linePts.kgskx.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

                break;

            case LinePattern.Dash:
                dashWithScale = (int)System.Math.Round(length / 3.0 / linePts.kgskx.Width);
                linePts.kgskx.DashPattern = new float[] { dashWithScale, dashWithScale };

                break;

            case LinePattern.SmallDot:
                dashWithScale = (int)System.Math.Round(length / 7.0 / linePts.kgskx.Width);
                linePts.kgskx.DashPattern = new float[] { dashWithScale, dashWithScale };

                break;
        }

        if (points != null)
        {
            linePts.hxshq(points);
            return linePts;
        }
        return null;
    }

    /// <summary>
    /// Returns false in every case.
    /// </summary>
    internal bool tdbrh()
    {
        return false;
    }

    /// <summary>
    /// Has no effect in this renderer.
    /// </summary>
    internal void tdbri(bool value)
    {
    }

    /// <summary>
    /// Stores colors and values in m_colors and m_values.
    /// </summary>
    internal void tdbrj(ColorRD[] colors, float[][] values)
    {
        m_colors = colors;
        m_values = values;
    }

    /// <summary>
    /// Has no effect in this renderer.
    /// </summary>
    internal void tdbrk()
    {
    }

    /// <summary>
    /// Has no effect in this renderer; tdbro calls it with the stencil clear color before
    /// rebuilding its clip paths.
    /// </summary>
    internal void tdbrl(ColorRD color)
    {
    }

    /// <summary>
    /// Adds data to the exclude clip path; data that is not an ryehh adds nothing.
    /// </summary>
    internal void tdbrm(DrawData data)
    {
        if (data == null)
            return;
        AddGeometryToPath(m_excludePath, data as ryehh);
    }

    /// <summary>
    /// Has no effect in this renderer.
    /// </summary>
    internal void tdbrn(RenderState state, Cull cull)
    {
    }

    /// <summary>
    /// Draws the series lines held in an ryehi: all of them, or only seriesIndex when it is zero or
    /// more. Each line gets its own clip rectangle and, when it has a clip area, a path clip of the
    /// fill minus that area. clipFirst decides whether the rectangle is set before or after the
    /// path clip; tdbqn sets the rectangle with a clip that replaces the current one, so this order
    /// changes the result.
    /// </summary>
    internal void tdbro(DrawData data, MultiSeriesCommonProperties properties, bool clipFirst, int seriesIndex)
    {
        var ry = data as ryehi;
        if (ry == null)
            return;

        int seriesCount = properties.Color.Length;

        int start = 0;
        int end = seriesCount - 1;

        //Draw only requested index
        if (0 <= seriesIndex)
        {
            start = seriesIndex;
            end = start;
        }

        for (int i = start; i <= end; i++)
        {
            RectangleRD clipRect = properties.ClipRects[i];

            if (clipFirst)
                tdbqn(clipRect);

            if (properties.ClipAreas != null && properties.ClipAreas[i] != null)
            {
                tdbrl(properties.StencilClearColor);
                tdbpt();
                tdbpq(properties.Fill as ryehh);
                tdbpv(properties.ClipAreas[i] as ryehh);
                tdbpu();
            }

            if (!clipFirst)
                tdbqn(clipRect);
            // tdbpz runs with dispose true, so the stored line loses its pen and brush after
            // drawing; tdbrq builds new lines when RequireRefresh is set.
            tdbpz(ry.kgsli[i]);
        }

    }

    /// <summary>
    /// Fills one rectangle for each item of each series' ring buffer of coordinate rows. Data
    /// values are mapped to pixels with the series parameters, and each rectangle is filled in the
    /// series color. Before tdbqo fills a rectangle, it gets the clip rectangle and, when the
    /// series has a clip area, the fill-minus-area path clip.
    /// </summary>
    internal void tdbrp(List<double[,]> rectLists, List<ColorRD> colors, List<double[]> parameters, List<RectType[]> rectTypes, List<RectangleRD> clipRects, List<DrawData> clipAreas, ColorRD stencilColor, DrawData fill, ref DrawData stencil, bool clipFirst, int seriesIndex)
    {
        //General checks
        if (rectLists == null || rectLists.Count < 1) return;

        int start = 0;
        int end = rectLists.Count - 1;

        //Draw only requested index
        if (0 <= seriesIndex)
        {
            start = seriesIndex;
            end = start;
        }

        for (int series = start; series <= end; series++)
        {
            RectangleRD clipRect = clipRects[series];
            double[,] pnt = rectLists[series];
            int rectCount = pnt.GetLength(0);
            var tc = colors[series];

            //access some parameters
            double dblParam1 = parameters[series][0];
            double dblParam2 = parameters[series][1];
            double dblParam3 = parameters[series][2];
            double dblParam4 = parameters[series][3];
            double dblParam5 = parameters[series][4];
            double dblParam6 = parameters[series][5];
            float fWnd = (float)parameters[series][8];

            //Get parameters required for calculation cycle
            int tempStart = (int)parameters[series][6];
            int tempCount = (int)parameters[series][7];

            RectangleRD r = new RectangleRD();
            for (int i = 0; i < tempCount; i++)
            {
                // The ring buffer index wraps once past the end. Example: 10 rows, start 8 and
                // count 4 visit rows 8, 9, 0 and 1.
                int paramIndex = i + tempStart;
                if (rectCount <= paramIndex)
                {
                    paramIndex -= rectCount;
                }


                double x1 = pnt[paramIndex, 0];
                double y1 = pnt[paramIndex, 1];
                double x2 = pnt[paramIndex, 2];
                double y2 = pnt[paramIndex, 3];
                RectType rectType = rectTypes[series][paramIndex];

                float left, right, bottom, top;
                switch (rectType)
                {
                    // EraseToTop: a band fWnd high that starts at y1's pixel when the Y scale is
                    // positive, or ends at y2's pixel otherwise.
                    case RectType.EraseToTop:
                        {
                            left = (float)((x1 - dblParam1) * dblParam2 + dblParam3);
                            right = (float)((x2 - dblParam1) * dblParam2 + dblParam3);

                            if (0d < dblParam5)
                            {
                                top = (float)(dblParam6 + (y1 - dblParam4) * dblParam5);
                                bottom = top + fWnd;
                            }
                            else
                            {
                                bottom = (float)(dblParam6 + (y2 - dblParam4) * dblParam5);
                                top = bottom - fWnd;
                            }

                            break;
                        }
                    // EraseToBottom: the band ends at y2's pixel when the Y scale is positive, and
                    // starts at y1's pixel otherwise.
                    case RectType.EraseToBottom:
                        {
                            left = (float)((x1 - dblParam1) * dblParam2 + dblParam3);
                            right = (float)((x2 - dblParam1) * dblParam2 + dblParam3);

                            if (0d < dblParam5)
                            {
                                bottom = (float)(dblParam6 + (y2 - dblParam4) * dblParam5);
                                top = bottom - fWnd;
                            }
                            else
                            {
                                top = (float)(dblParam6 + (y1 - dblParam4) * dblParam5);
                                bottom = top + fWnd;
                            }

                            break;
                        }
                    // Segments span y1 to y2; a vertical one, with x1 equal to x2, gets a width of
                    // fWnd centred on x1.
                    case RectType.DotSegment:
                    default:
                        {
                            top = (float)(dblParam6 + (y1 - dblParam4) * dblParam5);
                            bottom = (float)(dblParam6 + (y2 - dblParam4) * dblParam5);

                            left = (float)((x1 - dblParam1) * dblParam2 + dblParam3);

                            if (x1 == x2)
                            {
                                left -= fWnd / 2;
                                right = left + fWnd;
                            }
                            else
                            {
                                left = (float)((x1 - dblParam1) * dblParam2 + dblParam3);
                                right = (float)((x2 - dblParam1) * dblParam2 + dblParam3);
                            }

                            break;
                        }
                }//end switch( render area rectangle position )

                r.X = left;
                r.Y = top;
                r.Width = right - left;
                r.Height = bottom - top;

                // A reversed or zero width is flipped so the rectangle stays positive. Left 50 and
                // right 40 give X 40 and width 10; equal sides give width 1.
                if (r.Width <= 0f)
                {
                    r.X = r.Right;

                    if (left == right)
                        r.Width = 1;
                    else
                        r.Width = left - right;

                }

                if (r.Height <= 0f)
                {
                    r.Y = r.Bottom;

                    if (top == bottom)
                        r.Height = 1;
                    else
                        r.Height = top - bottom;
                }

                // The clip is applied again for every rectangle, in the order clipFirst selects,
                // as in tdbro.
                if (clipFirst)
                    tdbqn(clipRect);

                if (clipAreas[series] != null)
                {
                    tdbpt();
                    tdbpq(fill as ryehh);
                    tdbpv(clipAreas[series] as ryehh);
                    tdbpu();
                }

                if (!clipFirst)
                    tdbqn(clipRect);
                this.tdbqo(r, tc);

            }
        }
    }

    /// <summary>
    /// Creates or updates the ryehi held in data; any other DrawData there is disposed and
    /// replaced. When RequireRefresh is set, every series line is rebuilt from sample blocks, point
    /// arrays or point blocks, taken in that order of priority.
    /// </summary>
    internal void tdbrq(ref DrawData data, double[][,] pointArrays, float[][][] sampleBlocks, double[][][,] pointBlocks, MultiSeriesCommonProperties properties, ryecw axisInfo)
    {
        var seriesData = data as ryehi;
        if (seriesData == null)
        {
            if (data != null)
                data.Dispose();

            seriesData = new ryehi(pointArrays, sampleBlocks, pointBlocks, properties);
            data = seriesData;
        }
        else
        {
            seriesData.eepfn(pointArrays, sampleBlocks, pointBlocks, properties);
        }

        int seriesCount = properties.Color.Length;

        if (properties.RequireRefresh)
        {
            for (int i = 0; i < seriesCount; i++)
            {
                ryehh line = new ryehh(ryehh.rtnby.ftjnm);

                //Add converted points to render bucket
                if (sampleBlocks[i] != null)
                {
                    // Sample blocks form a ring starting at AllStartIndex.
                    // CalculateCountBetweenIndexes gives how many blocks reach NewEndIndex, and a
                    // null block ends the walk early.
                    var samplePoints = new Arction.Wpf.ChartingMVVM.PointFloat[properties.PointCount[i]];

                    int j = 0;
                    int olddrawIndex = properties.AllStartIndex[i];

                    int blockCount = sampleBlocks[i].GetLength(0);

                    //Calculate no of elements on the cyclic buffer between the indexes
                    int hajonta = Arction.RenderingEngine.Tools.CalculateCountBetweenIndexes(olddrawIndex, properties.NewEndIndex[i], blockCount);

                    double dblFirstSampleTimeStamp = m_chart.m_viewXY.m_listSampleDataBlockSeries[i].m_dFirstSampleTimeStamp;
                    double dblSamplingFrequency = m_chart.m_viewXY.m_listSampleDataBlockSeries[i].m_dSamplingFrequency;

                    for (int n = 0; n < hajonta; n++)
                    {
                        if (sampleBlocks[i][olddrawIndex] == null)
                            break;

                        for (int eby = 0; eby < sampleBlocks[i][olddrawIndex].Length; eby++)
                        {
                            // X is the first time stamp plus the running sample number divided by
                            // the sampling frequency; first stamp 2.0, 1000 Hz and sample 1500
                            // give 3.5.
                            samplePoints[j].X = (float)(dblFirstSampleTimeStamp + (j / dblSamplingFrequency));
                            samplePoints[j].Y = sampleBlocks[i][olddrawIndex][eby];
                            ++j;
                        }

                        ++olddrawIndex;

                        //Wrap around on the cyclic buffer index
                        if (blockCount <= olddrawIndex)
                            olddrawIndex = 0;
                    }

                    CreateSampleLine(properties, axisInfo, seriesData, seriesCount, i, line, samplePoints);
                }
                else if (pointArrays[i] != null)
                {
                    //point array of linear segment
                    int tsel = properties.RenderCount[i] / 2;

                    // Point arrays: RenderCount / 2 rows are taken, so RenderCount 10 gives 5
                    // vertices from rows 0 to 4.
                    Arction.Wpf.ChartingMVVM.PointDouble2D[] vertices = new Arction.Wpf.ChartingMVVM.PointDouble2D[tsel];

                    for (int n = 0; n < tsel; n++)
                    {
                        vertices[n].X = pointArrays[i][n, 0];
                        vertices[n].Y = pointArrays[i][n, 1];
                    }

                    CreatePointLine(properties, axisInfo, seriesData, seriesCount, i, line, vertices);
                }
                else if (pointBlocks[i] != null)
                {
                    // Point blocks follow the same ring walk as the sample blocks, and the array
                    // is trimmed to the points actually filled.
                    var blockPoints = new Arction.Wpf.ChartingMVVM.PointDouble2D[properties.PointCount[i]];

                    int j = 0;

                    int olddrawIndex = properties.AllStartIndex[i];
                    int blockCount = pointBlocks[i].GetLength(0);

                    //Calculate no of elements on the cyclic buffer between the indexes
                    int hajonta = Arction.RenderingEngine.Tools.CalculateCountBetweenIndexes(olddrawIndex, properties.NewEndIndex[i], blockCount);

                    for (int n = 0; n < hajonta; n++)
                    {
                        if (pointBlocks[i][olddrawIndex] == null)
                            break;

                        for (int eby = 0; eby < pointBlocks[i][olddrawIndex].GetLength(0); eby++)
                        {
                            blockPoints[j].X = pointBlocks[i][olddrawIndex][eby, 0];
                            blockPoints[j].Y = pointBlocks[i][olddrawIndex][eby, 1];
                            ++j;
                        }

                        ++olddrawIndex;

                        //Wrap around on the cyclic buffer index
                        if (blockCount <= olddrawIndex)
                            olddrawIndex = 0;
                    }

                    //Resize to remove empty array index
                    Array.Resize(ref blockPoints, j);
                    CreatePointLine(properties, axisInfo, seriesData, seriesCount, i, line, blockPoints);
                }
            }
        }
    }

    /// <summary>
    /// Converts samples to pixels through the XY view's bkiyq with this series' axis data,
    /// optionally clamps Y to the segment, and stores a polyline at kgsli[seriesIndex]. The
    /// polyline has round joins and uses the series color and line width.
    /// </summary>
    private void CreateSampleLine(MultiSeriesCommonProperties properties, ryecw axisInfo, ryehi seriesData, int seriesCount, int seriesIndex, ryehh line, Arction.Wpf.ChartingMVVM.PointFloat[] samplePoints)
    {
        float samp = axisInfo.akjip[seriesIndex];
        float bsamp = axisInfo.akjiq[seriesIndex];

        var tempPnts = m_chart.m_viewXY.bkiyq(samplePoints, samp, bsamp, axisInfo.akjir[seriesIndex], axisInfo.akjis[seriesIndex], axisInfo.akjit[seriesIndex], axisInfo.akjiu[seriesIndex]);

        // Clamping keeps Y between samp and samp + bsamp; with 100 and 200, a Y of 350 becomes 300
        // and a Y of 40 becomes 100.
        if (axisInfo.akjiv[seriesIndex] == LimitYToSegment.ClampToSegment)
        {
            float range = samp + bsamp;
            for (int i = 0; i < tempPnts.Length; i++)
            {
                if (tempPnts[i].Y < samp)
                    tempPnts[i].Y = samp;
                else if (range < tempPnts[i].Y)
                    tempPnts[i].Y = range;
            }
        }

        line.hxshq(tempPnts);
        line.kgskx = new System.Drawing.Pen(System.Drawing.Color.FromArgb(properties.Color[seriesIndex].Color), (float)properties.LineWidth[seriesIndex]);
        line.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
        seriesData.kgsli[seriesIndex] = line;
    }

    /// <summary>
    /// Same as CreateSampleLine, for double-precision vertices that bkiys converts into a
    /// preallocated array starting at index 0.
    /// </summary>
    private void CreatePointLine(MultiSeriesCommonProperties properties, ryecw axisInfo, ryehi seriesData, int seriesCount, int seriesIndex, ryehh line, Arction.Wpf.ChartingMVVM.PointDouble2D[] vertices)
    {
        //Samples of curve transformed to screen coords

        float samp = axisInfo.akjip[seriesIndex];
        float bsamp = axisInfo.akjiq[seriesIndex];
        var tempPnts = new PointFloat[vertices.Length];
        m_chart.m_viewXY.bkiys(0, vertices, samp, bsamp, axisInfo.akjir[seriesIndex], axisInfo.akjis[seriesIndex], axisInfo.akjit[seriesIndex], axisInfo.akjiu[seriesIndex], ref tempPnts);

        if (axisInfo.akjiv[seriesIndex] == LimitYToSegment.ClampToSegment)
        {
            float range = samp + bsamp;
            for (int i = 0; i < tempPnts.Length; i++)
            {
                if (tempPnts[i].Y < samp)
                    tempPnts[i].Y = samp;
                else if (range < tempPnts[i].Y)
                    tempPnts[i].Y = range;
            }
        }

        line.hxshq(tempPnts);
        line.kgskx = new System.Drawing.Pen(System.Drawing.Color.FromArgb(properties.Color[seriesIndex].Color), (float)properties.LineWidth[seriesIndex]);
        line.kgskx.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
        seriesData.kgsli[seriesIndex] = line;
    }

    /// <summary>
    /// Sideband cursor: the engine's common routine returns template vertices and a visibility flag
    /// per vertex for the style's width, height and rotation. The visible vertices are placed at
    /// every point and drawn as segment pairs (ftjnl), with a pen and brush in the style's xqgbl
    /// color.
    /// </summary>
    private static void CreateSidebandCursor(PointFloat[] points, ryecu style, ryehh geometry)
    {
        geometry.kgsky = new System.Drawing.SolidBrush(style.xqgbl.ToWinFormsColor());
        {
            geometry.kgskx = new System.Drawing.Pen(style.xqgbl.ToWinFormsColor());
        }

        geometry.kgskw = ryehh.rtnby.ftjnl;

        SharpDX.Vector2[] s;
        bool[] d;
        Arction.RenderingEngine.RenderingEngineBase.CreateSidebandCursorCommon((float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, out s, out d);
        Arction.Wpf.ChartingMVVM.PointFloat[] vertices = OffsetCursorVertices(points, s, d);
        geometry.hxshp(vertices);
    }

    /// <summary>
    /// Active sideband cursor, built the same way as the sideband cursor from its own engine
    /// routine.
    /// </summary>
    private static void CreateActiveSidebandCursor(PointFloat[] points, ryecu style, ryehh geometry)
    {
        geometry.kgsky = new System.Drawing.SolidBrush(style.xqgbl.ToWinFormsColor());
        {
            geometry.kgskx = new System.Drawing.Pen(style.xqgbl.ToWinFormsColor());
        }

        geometry.kgskw = ryehh.rtnby.ftjnl;

        SharpDX.Vector2[] s;
        bool[] d;
        Arction.RenderingEngine.RenderingEngineBase.CreateActiveSidebandCursorCommon((float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, out s, out d);
        Arction.Wpf.ChartingMVVM.PointFloat[] vertices = OffsetCursorVertices(points, s, d);
        geometry.hxshp(vertices);
    }

    /// <summary>
    /// Harmonic cursor, built like the other cursors from the engine's harmonic routine.
    /// </summary>
    private void CreateHarmonicCursor(PointFloat[] points, ryecu style, ryehh geometry)
    {
        geometry.kgsky = new System.Drawing.SolidBrush(style.xqgbl.ToWinFormsColor());
        {
            geometry.kgskx = new System.Drawing.Pen(style.xqgbl.ToWinFormsColor());
        }

        geometry.kgskw = ryehh.rtnby.ftjnl;

        //Same calculations as in engine
        SharpDX.Vector2[] s;
        bool[] d;
        Arction.RenderingEngine.RenderingEngineBase.CreateHarmonicCursorCommon((float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, out s, out d);
        var vertices = OffsetCursorVertices(points, s, d);


        geometry.hxshp(vertices.ToArray());
    }

    /// <summary>
    /// Basic cursor from the engine's basic routine, placed at every point as segment pairs.
    /// </summary>
    private static void CreateBasicCursor(PointFloat[] points, ryecu style, ryehh geometry)
    {
        geometry.kgsky = new System.Drawing.SolidBrush(style.xqgbl.ToWinFormsColor());
        {
            geometry.kgskx = new System.Drawing.Pen(style.xqgbl.ToWinFormsColor());
        }

        geometry.kgskw = ryehh.rtnby.ftjnl;

        SharpDX.Vector2[] s;
        bool[] d;
        Arction.RenderingEngine.RenderingEngineBase.CreateBasicCursorCommon((float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, out s, out d);
        Arction.Wpf.ChartingMVVM.PointFloat[] vertices = OffsetCursorVertices(points, s, d);
        geometry.hxshp(vertices);
    }

    /// <summary>
    /// Tailed cursor from the engine's tailed routine.
    /// </summary>
    private static void CreateTailedCursor(PointFloat[] points, ryecu style, ryehh geometry)
    {
        geometry.kgsky = new System.Drawing.SolidBrush(style.xqgbl.ToWinFormsColor());
        {
            geometry.kgskx = new System.Drawing.Pen(style.xqgbl.ToWinFormsColor());
        }

        geometry.kgskw = ryehh.rtnby.ftjnl;

        SharpDX.Vector2[] s;
        bool[] d;
        Arction.RenderingEngine.RenderingEngineBase.CreateTailedCursorCommon((float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, out s, out d);
        Arction.Wpf.ChartingMVVM.PointFloat[] vertices = OffsetCursorVertices(points, s, d);
        geometry.hxshp(vertices);
    }

    /// <summary>
    /// Tailed active cursor from the engine's tailed active routine.
    /// </summary>
    private static void CreateTailedActiveCursor(PointFloat[] points, ryecu style, ryehh geometry)
    {
        geometry.kgsky = new System.Drawing.SolidBrush(style.xqgbl.ToWinFormsColor());
        {
            geometry.kgskx = new System.Drawing.Pen(style.xqgbl.ToWinFormsColor());
        }

        geometry.kgskw = ryehh.rtnby.ftjnl;

        SharpDX.Vector2[] s;
        bool[] d;
        Arction.RenderingEngine.RenderingEngineBase.CreateTailedActiveCursorCommon((float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, out s, out d);
        Arction.Wpf.ChartingMVVM.PointFloat[] vertices = OffsetCursorVertices(points, s, d);
        geometry.hxshp(vertices);
    }

    /// <summary>
    /// Basic active cursor, the one used for Shape.None.
    /// </summary>
    private static void CreateBasicActiveCursor(PointFloat[] points, ryecu style, ryehh geometry)
    {
        geometry.kgsky = new System.Drawing.SolidBrush(style.xqgbl.ToWinFormsColor());
        {
            geometry.kgskx = new System.Drawing.Pen(style.xqgbl.ToWinFormsColor());
        }

        geometry.kgskw = ryehh.rtnby.ftjnl;

        SharpDX.Vector2[] s;
        bool[] d;
        Arction.RenderingEngine.RenderingEngineBase.CreateBasicActiveCursorCommon((float)style.xqgbj, (float)style.xqgbk, (float)style.xqgbr, out s, out d);
        Arction.Wpf.ChartingMVVM.PointFloat[] vertices = OffsetCursorVertices(points, s, d);
        geometry.hxshp(vertices);
    }

    /// <summary>
    /// Places the visible template vertices at every point, in order: all of point 0 first, then
    /// point 1, and so on; the result is trimmed to the vertices kept. Example: 2 points and a
    /// 6-vertex template with 4 visible give 12 slots, 8 filled, resized to 8. Visibility is the
    /// same for every point, so each point contributes the same count, which ApplyPointColors
    /// relies on.
    /// </summary>
    private static Arction.Wpf.ChartingMVVM.PointFloat[] OffsetCursorVertices(PointFloat[] points, SharpDX.Vector2[] shape, bool[] visible)
    {
        int pointCount = points.Length;
        int shapeCount = shape.Length;

        Arction.Wpf.ChartingMVVM.PointFloat[] result = new Arction.Wpf.ChartingMVVM.PointFloat[pointCount * shapeCount];

        //Create vertices for all point items
        int count = 0;
        for (int p = 0; p < pointCount; p++)
        {
            for (int v = 0; v < shapeCount; v++)
            {
                //skip if not visible
                if (!visible[v]) continue;

                var tempX = points[p].X + shape[v].X;
                var tempY = points[p].Y + shape[v].Y;

                result[count].X = tempX;
                result[count].Y = tempY;


                count++;
            }
        }
        System.Array.Resize<Arction.Wpf.ChartingMVVM.PointFloat>(ref result, count);
        return result;
    }
}
