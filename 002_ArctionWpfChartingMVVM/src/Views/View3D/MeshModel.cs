/*
 * Holds one 3D mesh model for a View3D chart and turns its geometry into rendering-engine meshes.
 * Geometry arrives either as raw bytes (LoadFromFile, LoadFromResource, LoadFromStream) or as
 * arrays (Create, CreateFromTriangles) and is kept in non-serialized fields until UpdateResources
 * builds an EngineMesh, preferring bytes over arrays. The Size, Rotation and Position dependency
 * properties feed a world matrix built as scale, then yaw/pitch/roll in degrees, then translation
 * through the bound axes; SetAxes caches it in m_modelMatrix, and ResolveWireframePosition, the
 * hit tests and triangle tracing rebuild it. Property callbacks either call an m_on handler or set
 * a field and call PropertyHasChanged, whose override runs UpdateResources before passing the
 * change upward. The wireframe is a clone of the fill mesh, recolored either per vertex or with
 * one constant color, and m_bForceUpdate is the shared "needs rebuild" flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using SharpDX;
using B = SharpDX;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    #region MeshModel

    /// <summary>
    /// Mesh model.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Mesh model.")]
    public class MeshModel : HighlightingItemBase, IDataCursor<PointDouble3D>
    {
        #region Methods

        /// <summary>
        /// Stores the new size and reparents it to this model so its own edits notify here. A null
        /// value is replaced by a fresh 2×2×2 size through m_init_size, so this path never leaves
        /// m_size null. m_init_size writes SizeProperty again, but m_DP_onSizeChanged then finds
        /// m_size already equal and returns, which stops the re-entry.
        /// </summary>
        private void m_onSizeChanged(SizeDoubleXYZ newValue)
        {
            m_size = newValue;
            if (m_size != null) m_size.m_setParent(this);
            else
            {
                m_init_size();
            }

            // The override of PropertyHasChanged runs UpdateResources first, so with a parent and
            // engine present the model matrix is rebuilt from the new size before listeners hear
            // of the change.
            PropertyHasChanged(this, this, 0, "");
        }

        /// <summary>
        /// Same pattern as the size handler. A null rotation is replaced by a new 0,0,0 rotation
        /// that is parented to this model and pushed back into RotationProperty.
        /// </summary>
        private void m_onRotationChanged(PointDoubleXYZ newValue)
        {
            m_rotation = newValue;
            if (m_rotation != null) m_rotation.m_setParent(this);
            else
            {
                m_init_rotation();
            }

            PropertyHasChanged(this, this, 0, "");
        }

        /// <summary>
        /// Same pattern again. A null position falls back to the default 75, 25, 30, given in axis
        /// values rather than world units.
        /// </summary>
        private void m_onPositionChanged(PointDoubleXYZ newValue)
        {
            m_position = newValue;
            if (m_position != null) m_position.m_setParent(this);
            else
            {
                m_init_position();
            }

            PropertyHasChanged(this, this, 0, "");
        }

        /// <summary>
        /// Only records the binding and, when possible, the axis object. The model matrix that
        /// depends on the axis is rebuilt through PropertyHasChanged and UpdateResources.
        /// </summary>
        private void m_onXAxisBindingChanged(Axis3DBinding newValue)
        {
            m_xAxisBinding = newValue;
            // Axes are picked only when the parent is a View3D; otherwise m_setParent picks them later.
            View3D viewport = m_parent as View3D;
            if (viewport != null)
            {
                // Axis3DBinding.Primary selects the viewport's primary X axis, and every other
                // binding value selects the secondary one.
                if (m_xAxisBinding == Axis3DBinding.Primary)
                {
                    m_XAxis = viewport.m_XAxisPrimary3D;
                }
                else
                {
                    m_XAxis = viewport.m_XAxisSecondary3D;
                }
            }

            // The change code is passed unchanged to base.PropertyHasChanged. UpdateResources
            // still runs first, so SetAxes sees the new axis.
            PropertyHasChanged(this, this, 96, "");
        }

        /// <summary>
        /// Y counterpart of the X binding handler, with its own change code. When the parent is not
        /// a View3D, m_YAxis keeps its old object until m_setParent calls m_init_for_3DPlot.
        /// </summary>
        private void m_onYAxisBindingChanged(Axis3DBinding newValue)
        {
            m_yAxisBinding = newValue;
            View3D viewport = m_parent as View3D;
            if (viewport != null)
            {
                if (m_yAxisBinding == Axis3DBinding.Primary)
                {
                    m_YAxis = viewport.m_YAxisPrimary3D;
                }
                else
                {
                    m_YAxis = viewport.m_YAxisSecondary3D;
                }
            }

            PropertyHasChanged(this, this, 4192, "");
        }

        /// <summary>
        /// Z counterpart of the X binding handler. It passes the same change code as the X handler.
        /// </summary>
        private void m_onZAxisBindingChanged(Axis3DBinding newValue)
        {
            m_zAxisBinding = newValue;
            View3D viewport = m_parent as View3D;
            if (viewport != null)
            {
                if (m_zAxisBinding == Axis3DBinding.Primary)
                {
                    m_ZAxis = viewport.m_ZAxisPrimary3D;
                }
                else
                {
                    m_ZAxis = viewport.m_ZAxisSecondary3D;
                }
            }

            PropertyHasChanged(this, this, 96, "");
        }

        /// <summary>
        /// Only stores the name. The file itself is loaded by m_DP_onModelFileChanged after this
        /// returns, and only for a non-empty name.
        /// </summary>
        private void m_onModelFileChanged(string newValue)
        {
            m_strModelFileName = newValue;
        }

        /// <summary>
        /// Load mesh model from file.
        /// </summary>
        /// <param name="fileName">
        /// data file.
        /// </param>
        public void LoadFromFile(string fileName)
        {
            // The name is stored before the file is opened, so it stays set even when
            // FileMode.Open throws because the file is missing. The later CreateMesh call receives
            // this name together with the bytes.
            m_strModelFileName = fileName;
            // The using block closes the file right after LoadFromStream has copied its whole
            // content into m_dataBytes. Nothing keeps a reference to the stream afterwards.
            using (FileStream objStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                LoadFromStream(objStream);
            }
        }

        /// <summary>
        /// Load mesh model from embedded resource.
        /// </summary>
        /// <param name="resourceName">
        /// embeded resource name.
        /// </param>
        public void LoadFromResource(string resourceName)
        {
            m_strModelFileName = resourceName;
            // The assembly name is the text before the first dot of the resource name; for example
            // "Demo.Models.cube.obj" loads assembly "Demo" and asks it for that full resource
            // name. A missing resource gives a null stream, which LoadFromStream ignores, while a
            // missing assembly makes Assembly.Load throw.
            using (Stream objStream = Assembly.Load((resourceName.Split('.'))[0]).GetManifestResourceStream(resourceName))
            {
                LoadFromStream(objStream);
            }
        }

        /// <summary>
        /// Load mesh model from memory stream.
        /// </summary>
        /// <param name="objStream">memory stream.</param>
        public void LoadFromStream(Stream objStream)
        {
            // A null stream changes nothing here. Any name the caller already stored in
            // m_strModelFileName stays, though.
            if (objStream == null)
            {
                return;
            }

            // The buffer is sized from Length, so the stream must support it (seekable). The cast
            // to int limits a model to int.MaxValue bytes.
            int nDataLen = (int)objStream.Length;
            m_dataBytes = new byte[nDataLen];

            // A single Read call fills the buffer from the stream's current position.
            objStream.Read(m_dataBytes, 0, nDataLen);

            // UpdateResources checks m_dataBytes before m_verticesFromData when it creates a mesh,
            // so loaded bytes win over any arrays set earlier by Create.
            m_bForceUpdate = true;
            // Notifying runs UpdateResources at once. A mesh is built from the bytes only when
            // m_mesh is null at that point.
            PropertyHasChanged(this, this, 1024, "");
        }

        /// <summary>
        /// Model creating return code.
        /// </summary>
        [Description("Return value of various Create() methods.")]
        public enum CreateReturnCode
        {
            /// <summary>
            /// OK.
            /// </summary>
            [Description("OK.")]
            OK = 0,
            /// <summary>
            /// No vertexes.
            /// </summary>
            [Description("No vertexes.")]
            NoVertices = 1,
            /// <summary>
            /// Normal count does not match vertex count.
            /// </summary>
            [Description("Normal count does not match vertex count.")]
            NormalCountMismatchVertexCount = 2,
            /// <summary>
            /// Texture coordinate count does not match vertex count.
            /// </summary>
            [Description("Texture coordinate count does not match vertex count.")]
            TextureCoordinateCountMismatchVertexCount = 3,
            /// <summary>
            /// Color count does not match vertx count.
            /// </summary>
            [Description("Color count does not match vertex count.")]
            ColorCountMismatchVertexCount = 4,
            /// <summary>
            /// No colors.
            /// </summary>
            [Description("No colors.")]
            NoColors = 5,
            /// <summary>
            /// Normal and color count did not match.
            /// </summary>
            [Description("Normal and color count do not match.")]
            NormalCountMismatchColorCount = 6
        }

        /// <summary>
        /// Set model vertices.
        /// </summary>
        /// <param name="positions">
        /// All vertices. Model is rendered when at least 3 coordinates in this array.
        /// </param>
        /// <param name="normals">
        /// Optional vertex normals. Length must equal vertices array length.
        /// </param>
        /// <param name="textureCoordinates">
        /// Optional texture coordinates. Length must equal vertices array length.
        /// </param>
        /// <param name="bitmap">
        /// Optional texture.
        /// </param>
        /// <param name="indices">
        /// Optional to optimize colors array size.
        /// </param>
        /// <returns>
        /// 0 if succeeded, or error code.
        /// </returns>
        public CreateReturnCode Create(PointFloat3D[] positions, PointFloat3D[] normals, PointFloat[] textureCoordinates, BitmapFrame bitmap, TextureWrapMode textureWrapMode, int[] indices = null)
        {
            // File bytes are dropped before validation, so even a call that returns an error code
            // leaves the model with no byte source.
            m_dataBytes = null;

            // At least three positions are required. Two positions or a null array return
            // NoVertices, while null normals and null texture coordinates are accepted as "not
            // supplied".
            if (positions == null || positions.Length < 3)
            {
                return CreateReturnCode.NoVertices;
            }
            // Per-vertex arrays must match the position count exactly; for example 8 positions
            // with 6 normals return NormalCountMismatchVertexCount before any field other than
            // m_dataBytes is touched.
            if (normals != null && normals.Length != positions.Length)
            {
                return CreateReturnCode.NormalCountMismatchVertexCount;
            }
            if (textureCoordinates != null && textureCoordinates.Length != positions.Length)
            {
                return CreateReturnCode.TextureCoordinateCountMismatchVertexCount;
            }

            // Positions are converted into a new SharpDX Vector3 array, so later edits to the
            // caller's array do not reach the model.
            if (positions != null && positions.Length != 0)
            {
                m_verticesFromData = new Vector3[positions.Length];
                for (int i = 0; i < positions.Length; i += 1)
                {
                    m_verticesFromData[i] = positions[i].ToVector3();
                }
            }
            
            // Passing null normals clears normals from an earlier Create, so the engine receives
            // none.
            if (normals != null)
            {
                m_normalsFromData = new Vector3[normals.Length];
                for (int i = 0; i < normals.Length; ++i)
                {
                    m_normalsFromData[i] = normals[i].ToVector3();
                }
            }
            else
            {
                m_normalsFromData = null;
            }

            // Texture coordinates are copied component by component into Vector2 values, keeping
            // the caller's array separate.
            if (textureCoordinates != null)
            {
                m_textureCoordinates = new Vector2[textureCoordinates.Length];
                for (int i = 0; i < textureCoordinates.Length; ++i)
                {
                    m_textureCoordinates[i].X = textureCoordinates[i].X;
                    m_textureCoordinates[i].Y = textureCoordinates[i].Y;
                }
            }
            else
            {
                m_textureCoordinates = null;
            }

            // The WPF frame is wrapped in BitmapData_WPF for the engine. A null bitmap removes any
            // earlier texture.
            if (bitmap != null)
            {
                m_bitmapData = new BitmapData_WPF(bitmap);
            }
            else
            {
                m_bitmapData = null;
            }
            // The wrap mode is stored even when no bitmap was given.
            m_textureWrapMode = textureWrapMode;
            // Indices are copied with Array.Copy into a new array, so the caller may reuse its
            // array.
            if (indices != null)
            {
                m_indicesFromData = new int[indices.Length];
                Array.Copy(indices, m_indicesFromData, indices.Length);
            }
            else
            {
                m_indicesFromData = null;
            }

            // This overload always clears vertex colors. The color overload of Create sets them
            // after this returns.
            m_colorsFromData = null;

            // No notification is raised here. The arrays become an engine mesh only when
            // UpdateResources runs while m_mesh is null or has no draw data.
            m_bForceUpdate = true;
            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Set model vertices.
        /// </summary>
        /// <param name="positions">
        /// All vertices. Model is rendered when at least 3 coordinates in this array.
        /// </param>
        /// <param name="textureCoordinates">
        /// Optional texture coordinates. Length must equal vertices array length.
        /// </param>
        /// <param name="bitmap">
        /// Optional texture.
        /// </param>
        /// <param name="indices">
        /// Optional to optimize colors array size.
        /// </param>
        /// <returns>
        /// 0 if succeeded, or error code.
        /// </returns>
        public CreateReturnCode Create(PointFloat3D[] positions, PointFloat[] textureCoordinates, BitmapFrame bitmap, TextureWrapMode textureWrapMode, int[] indices = null)
        {
            // Texture-only form: forwards with null normals, so normals from an earlier call are
            // cleared.
            return Create(positions, null, textureCoordinates, bitmap, textureWrapMode, indices);
        }

        /// <summary>
        /// Set model vertices. Use vertex coloring.
        /// </summary>
        /// <param name="positions">
        /// All vertices. Model is rendered when at least 3 coordinates in this array.
        /// </param>
        /// <param name="colors">
        /// Optional colors (one for each vertice). If colors should be optimized by using indices array, then pass all indexed colors here in colors array.
        /// </param>
        /// <param name="normals">
        /// Optional vertex normals.
        /// </param>
        /// <param name="indices">
        /// Optional to optimize colors array size.
        /// </param>
        /// <returns>
        /// 0 if succeeded, or error code.
        /// </returns>
        public CreateReturnCode Create(PointFloat3D[] positions, int[] colors, PointFloat3D[] normals, int[] indices = null)
        {
            // Geometry is validated and stored first with Border wrapping and no texture. Any
            // error from that step is returned before colors are looked at.
            CreateReturnCode rc = Create(positions, normals, null, null, TextureWrapMode.Border, indices);
            if (rc != CreateReturnCode.OK)
            {
                return rc;
            }

            if (colors != null)
            {
                // The color count must equal the position count even when indices are given; for
                // example 8 positions need exactly 8 colors. On a mismatch the geometry is already
                // stored and m_colorsFromData stays null from the call above.
                if (positions.Length != colors.Length)
                {
                    return CreateReturnCode.ColorCountMismatchVertexCount;
                }

                // Colors are copied into a new array, so later changes by the caller do not affect
                // the model.
                m_colorsFromData = new int[colors.Length];
                Array.Copy(colors, m_colorsFromData, colors.Length);

            }
            else
            {

                m_colorsFromData = null;
            }
            // The same force-update flag set by the forwarded call covers the new colors.
            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Set model vertices. Use vertex coloring.
        /// </summary>
        /// <param name="positions">
        /// All vertices. Model is rendered when at least 3 coordinates in this array.
        /// </param>
        /// <param name="colors">
        /// Optional colors (one for each vertice).
        /// </param>
        /// <returns>
        /// 0 if succeeded, or error code.
        /// </returns>
        public CreateReturnCode Create(PointFloat3D[] positions, int[] colors = null)
        {
            // Simplest vertex-colored form: no normals and no indices.
            return Create(positions, colors, null, null);
        }

        /// <summary>
        /// Set model vertices. Use face coloring.
        /// </summary>
        /// <param name="positions">
        /// All vertices. Model is rendered when at least 3 coordinates in this array.
        /// </param>
        /// <param name="colors">
        /// colors (one per each cube face).
        /// </param>
        /// <param name="normals">
        /// Optional vertex normals.
        /// </param>
        /// <returns>
        /// 0 if succeeded, or error code.
        /// </returns>
        public CreateReturnCode CreateFromTriangles(PointFloat3D[] positions, System.Windows.Media.Color[] colors, PointFloat3D[] normals = null)
        {
            // Treats positions as a flat triangle list with three corners per face, and takes one
            // color and optionally one normal per face. A null array is rejected, but an empty
            // positions array with an empty colors array passes the checks and yields an empty
            // model.
            if (positions == null)
            {
                return CreateReturnCode.NoVertices;
            }
            if (colors == null)
            {
                return CreateReturnCode.NoColors;
            }
            // For example 12 positions need 4 colors, since 4 × 3 = 12. A position count that is
            // not a multiple of three can never pass, which keeps the i + 2 reads in the loop
            // inside the array.
            if (colors.Length * 3 != positions.Length)
            {
                return CreateReturnCode.ColorCountMismatchVertexCount;
            }
            // Normals are counted per face, so they are checked against the color count rather
            // than the position count.
            if (normals != null && normals.Length != colors.Length)
            {
                return CreateReturnCode.NormalCountMismatchColorCount;
            }

            // Unlike Create, this leaves m_bitmapData unchanged and does not set m_bForceUpdate;
            // the indices are cleared, as the triangle form carries none.
            m_dataBytes = null;
            m_textureCoordinates = null;
            m_indicesFromData = null;

            // Output arrays are per vertex; each face value is copied into all three of its
            // corners.
            m_verticesFromData = new Vector3[positions.Length];
            if (normals != null)
            {
                m_normalsFromData = new Vector3[m_verticesFromData.Length];
            }
            else
            {
                m_normalsFromData = null;
            }
            m_colorsFromData = new int[positions.Length];

            // Steps one face at a time; for example i = 6 is face 2, whose color and normal go to
            // vertices 6, 7 and 8.
            for (int i = 0; i < positions.Length; i += 3)
            {
                m_verticesFromData[i] = positions[i].ToVector3();
                m_verticesFromData[i + 1] = positions[i + 1].ToVector3();
                m_verticesFromData[i + 2] = positions[i + 2].ToVector3();

                if (normals != null)
                {
                    // The three corners share one normal, so each triangle is lit as a flat face.
                    m_normalsFromData[i] = normals[i / 3].ToVector3();
                    m_normalsFromData[i + 1] = m_normalsFromData[i];
                    m_normalsFromData[i + 2] = m_normalsFromData[i];
                }

                // The WPF color is converted once per face to the integer form the engine uses,
                // then copied to the other two corners.
                m_colorsFromData[i] = colors[i / 3].ColorToDirectX();
                m_colorsFromData[i + 1] = m_colorsFromData[i];
                m_colorsFromData[i + 2] = m_colorsFromData[i];
            }

            // Success here means only that the arrays are stored; the engine mesh is built later
            // by UpdateResources.
            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Set model vertices. Use face coloring.
        /// </summary>
        /// <param name="positions">
        /// All vertices. Model is rendered when at least 3 coordinates in this array.
        /// </param>
        /// <param name="colors">
        /// colors (one per each cube face).
        /// </param>
        /// <param name="normals">
        /// Optional vertex normals.
        /// </param>
        /// <returns>
        /// 0 if succeeded, or error code.
        /// </returns>
        public CreateReturnCode CreateFromTriangles(PointFloat3D[] positions, int[] colors, PointFloat3D[] normals = null)
        {
            // Same layout and checks as the Color-based overload, except that colors already
            // arrive as engine integers and are stored without conversion.
            if (positions == null)
            {
                return CreateReturnCode.NoVertices;
            }
            if (colors == null)
            {
                return CreateReturnCode.NoColors;
            }
            if (colors.Length * 3 != positions.Length)
            {
                return CreateReturnCode.ColorCountMismatchVertexCount;
            }
            if (normals != null && normals.Length != colors.Length)
            {
                return CreateReturnCode.NormalCountMismatchColorCount;
            }

            // The byte source, texture coordinates and indices are cleared as in the other
            // overload, and m_bitmapData is likewise left unchanged.
            m_dataBytes = null;
            m_textureCoordinates = null;
            m_indicesFromData = null;

            m_verticesFromData = new Vector3[positions.Length];
            if (normals != null)
            {
                m_normalsFromData = new Vector3[m_verticesFromData.Length];
            }
            else
            {
                m_normalsFromData = null;
            }
            m_colorsFromData = new int[positions.Length];

            for (int i = 0; i < positions.Length; i += 3)
            {
                m_verticesFromData[i] = positions[i].ToVector3();
                m_verticesFromData[i + 1] = positions[i + 1].ToVector3();
                m_verticesFromData[i + 2] = positions[i + 2].ToVector3();

                if (normals != null)
                {
                    m_normalsFromData[i] = normals[i / 3].ToVector3();
                    m_normalsFromData[i + 1] = m_normalsFromData[i];
                    m_normalsFromData[i + 2] = m_normalsFromData[i];
                }

                // The chained assignment gives all three corners of face i / 3 the same color; for
                // example i = 3 copies colors[1] into entries 3, 4 and 5.
                m_colorsFromData[i + 2] = m_colorsFromData[i + 1] = m_colorsFromData[i] = colors[i / 3];
            }

            return CreateReturnCode.OK;
        }
        #endregion Methods

        #region Variables

        /// <summary>
        /// Name of the last loaded file or resource. It is passed to CreateMesh with the bytes, and
        /// the ModelFile callback compares against it to skip reloads.
        /// </summary>
        internal string m_strModelFileName = "";

        /// <summary>
        /// When false, UpdateResources does not push m_fillColors to the mesh, and
        /// m_bUpdateMeshFill stays set until fill is enabled again.
        /// </summary>
        internal bool m_bRenderFill = true;

        /// <summary>
        /// Culling mode kept here for rendering; its callback only stores the value and notifies.
        /// </summary>
        internal Cull m_cull = Cull.Clockwise;

        /// <summary>
        /// Shading mode
        /// </summary>
        internal ShadeMode m_shadeMode = ShadeMode.Gouraud;

        /// <summary>
        /// wireframe color in rendering format.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorWireframe = ColorRD.Black;

        /// <summary>
        /// Size of mesh model.
        /// </summary>
        internal SizeDoubleXYZ m_size;

        /// <summary>
        /// Rotation angle for drawing mesh model.
        /// </summary>
        internal PointDoubleXYZ m_rotation;

        /// <summary>
        /// translation values drawing mesh model.
        /// </summary>
        internal PointDoubleXYZ m_position;

        /// <summary>
        /// X Axis.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;

        /// <summary>
        /// Y Axis.
        /// </summary>
        internal Axis3DBinding m_yAxisBinding;

        /// <summary>
        /// Z Axis.
        /// </summary>
        internal Axis3DBinding m_zAxisBinding;

        /// <summary>
        /// Draw wireframe.
        /// </summary>
        internal bool m_bRenderWireframe;

        /// <summary>
        /// wireframe color.
        /// </summary>
        internal System.Windows.Media.Color m_colorWireframeUI;

        /// <summary>
        /// true to track mouse triangle along with moves.
        /// </summary>
        internal bool m_bTrackMouseTriangle;

        /// <summary>
        /// Determines MeshModel's rendering order in relation to other series.
        /// </summary>
        internal MeshModelRenderingOrder m_meshModelRenderingOrder;

        /// <summary>
        /// Chooses how the wireframe is colored: CreateNecessary paints every vertex with
        /// m_colorWireframe, and UpdateRequired applies the per-vertex m_colorsWireframe.
        /// </summary>
        [NonSerialized]
        private ModelWireframeStatus m_modelWireframeStatus = ModelWireframeStatus.CreateNecessary;

        /// <summary>
        /// Raw model file bytes. When present they take precedence over the vertex arrays in
        /// UpdateResources, and every Create overload clears them.
        /// </summary>
        [NonSerialized]
        internal byte[] m_dataBytes = null;

        /// <summary>
        /// fill colors
        /// </summary>
        [NonSerialized]
        private int[] m_fillColors;

        /// <summary>
        /// wireframe colors
        /// </summary>
        [NonSerialized]
        private int[] m_colorsWireframe;

        /// <summary>
        /// vertices
        /// </summary>
        [NonSerialized]
        private Vector3[] m_verticesFromData;

        /// <summary>
        /// normals
        /// </summary>
        [NonSerialized]
        private Vector3[] m_normalsFromData;

        /// <summary>
        /// texture coordinates
        /// </summary>
        [NonSerialized]
        private Vector2[] m_textureCoordinates;

        /// <summary>
        /// indices
        /// </summary>
        [NonSerialized]
        private int[] m_indicesFromData;

        /// <summary>
        /// vertex colors
        /// </summary>
        [NonSerialized]
        private int[] m_colorsFromData;

        /// <summary>
        /// Texture addressing mode passed along with the Create geometry. Deserialization resets it
        /// to Border.
        /// </summary>
        [NonSerialized]
        internal TextureWrapMode m_textureWrapMode = TextureWrapMode.Border;

        /// <summary>
        /// Texture for meshes built from arrays. UpdateFillBitmap may swap it only for an image of
        /// the same pixel size.
        /// </summary>
        [NonSerialized]
        internal IBitmapData m_bitmapData;

        /// <summary>
        /// Last mouse ray given to a hit test. The public IsPositionOver overload reuses it because
        /// that overload has no ray parameter.
        /// </summary>
        [NonSerialized]
        private Ray m_mouseRayModelSpace;

        /// <summary>
        /// x
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_XAxis;

        /// <summary>
        /// y
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_YAxis;

        /// <summary>
        /// z
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_ZAxis;

        /// <summary>
        /// mesh
        /// </summary>
        [NonSerialized]
        internal EngineMesh m_mesh;

        /// <summary>
        /// mesh
        /// </summary>
        [NonSerialized]
        internal EngineMesh m_meshWireframe;

        /// <summary>
        /// Mesh hit by the mouse ray.
        /// </summary>
        [NonSerialized]
        internal EngineMesh m_meshOverStatus;

        /// <summary>
        /// Filled by reference when CreateMesh builds a mesh from file bytes.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.Material[] m_materials;

        /// <summary>
        /// Texture handles filled by CreateMesh. DestroyTriangleTraceMeshes unloads each handle of
        /// zero or more and then drops the array.
        /// </summary>
        [NonSerialized]
        internal int[] m_textures;

        /// <summary>
        /// Scale, rotation and translation matrix written by SetAxes. IsPositionOver inverts a copy
        /// of it to bring mouse rays into mesh space.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_modelMatrix;

        /// <summary>
        /// m_rx through m_sz cache the rotation, translation and size last reported through
        /// GeometryConstructed. double.MinValue differs from any real setting, so the first
        /// eligible UpdateResources always reports.
        /// </summary>
        [NonSerialized]
        private double m_rx = double.MinValue;

        [NonSerialized]
        private double m_ry = double.MinValue;

        [NonSerialized]
        private double m_rz = double.MinValue;

        /// <summary>
        /// Translation part of the cache, compared with m_position in ResolveWireframePosition.
        /// </summary>
        [NonSerialized]
        private double m_tx = double.MinValue;

        [NonSerialized]
        private double m_ty = double.MinValue;

        [NonSerialized]
        private double m_tz = double.MinValue;

        /// <summary>
        /// Size part of the cache, compared with m_size width, height and depth.
        /// </summary>
        [NonSerialized]
        private double m_sx = double.MinValue;

        [NonSerialized]
        private double m_sy = double.MinValue;

        [NonSerialized]
        private double m_sz = double.MinValue;

        /// <summary>
        /// Mesh wireframe colors have to be updated.
        /// </summary>
        [NonSerialized]
        private bool m_bUpdateMeshWireframe = true;

        /// <summary>
        /// Mesh fill colors have to be updated.
        /// </summary>
        [NonSerialized]
        private bool m_bUpdateMeshFill = true;

        /// <summary>
        /// Backing delegate for GeometryConstructed. ResolveWireframePosition only computes points
        /// when it is non-null.
        /// </summary>
        [NonSerialized]
        private GeometryConstructedEventHandler m_GeometryConstructed_Event;

        /// <summary>
        /// Backing delegate for TriangleTraced, raised from the interaction hit test while the
        /// mouse moves.
        /// </summary>
        [NonSerialized]
        private TriangleTracedEventHandler m_TriangleTraced_Event;

        /// <summary>
        /// Shared rebuild flag. Most setters, loaders and teardown paths set it, but
        /// UpdateResources clears it only when a parent is present.
        /// </summary>
        [NonSerialized]
        internal bool m_bForceUpdate = true;
        
        #endregion Variables

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MeshModel()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">
        /// Owner.
        /// </param>
        public MeshModel(View3D owner)
            : this(owner, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">
        /// Owner View3D.
        /// </param>
        public MeshModel(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            // Bindings are written into fields before Construct, so m_init_for_3DPlot picks the
            // requested primary or secondary axes.
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;
            // The UI color starts from the engine default (black) so the two representations
            // agree.
            m_colorWireframeUI = m_colorWireframe.ColorDXToColor();
            // Construct creates the default size, rotation and position objects and binds axes
            // when an owner is given.
            Construct(); //Init

            // The field values are pushed into the dependency properties. Each callback finds the
            // field already equal and returns, so no handler runs a second time.
            this.SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            this.SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            this.SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);
            this.SetCurrentValue(WireframeLineColorProperty, m_colorWireframeUI);
        }

        /// <summary>
        /// Order matters: the size, rotation and position objects exist before axes are bound, and
        /// each m_init call also writes its dependency property.
        /// </summary>
        protected void Construct()
        {
            m_bForceUpdate = true;

            m_init_size();
            m_init_rotation();
            m_init_position();
            m_init_for_3DPlot();
        }

        /// <summary>
        /// Set selfcontaining SizeDoubleXYZ object and event handlers to get notified on changes.
        /// </summary>
        private void m_init_size()
        {
            // Default scale is 2 on each axis, with this model as parent so that edits to the size
            // notify it.
            m_size = new SizeDoubleXYZ(this, 2, 2, 2);
            this.SetCurrentValue(SizeProperty, m_size);
        }

        /// <summary>
        /// Set selfcontaining PointDoubleXYZ object and event handlers to get notified on changes.
        /// </summary>
        private void m_init_rotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0.0, 0.0, 0.0);
            this.SetCurrentValue(RotationProperty, m_rotation);
        }

        /// <summary>
        /// Set selfcontaining PointDoubleXYZ object and event handlers to get notified on changes.
        /// </summary>
        private void m_init_position()
        {
            // Default offset in axis values; SetAxes converts it to world coordinates through each
            // bound axis.
            m_position = new PointDoubleXYZ(this, 75, 25, 30);
            this.SetCurrentValue(PositionProperty, m_position);
        }

        #endregion Constructor

        #region Dispose

        /// <summary>
        /// With disposing true, the engine meshes and the size, rotation and position objects are
        /// disposed and textures are unloaded. The fields are nulled in either case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // remove chart drawing objects (textures, vertex buffers etc.)
                if (m_mesh != null) m_mesh.Dispose();
                if (m_meshWireframe != null) m_meshWireframe.Dispose();
                if (m_position != null) m_position.Dispose();
                if (m_rotation != null) m_rotation.Dispose();
                if (m_size != null) m_size.Dispose();
                // Also unloads every engine texture handle and sets the force-update flag.
                DestroyTriangleTraceMeshes();
            }


            // Dropping the references means a later UpdateResources would treat the model as
            // having no mesh; the geometry arrays are not cleared here, but m_dataBytes is.
            m_mesh = null;
            m_meshWireframe = null;
            m_dataBytes = null;
            m_materials = null;

            m_position = null;
            m_rotation = null;
            m_size = null;

            m_textures = null;

            m_XAxis = null;
            m_YAxis = null;
            m_ZAxis = null;
            // Marks the model for rebuilding in case it is used again after disposal.
            m_bForceUpdate = true;

            m_fillColors = null;
            m_colorsWireframe = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Values for m_modelWireframeStatus: constant-color wireframe versus per-vertex wireframe
        /// colors.
        /// </summary>
        internal enum ModelWireframeStatus
        {
            CreateNecessary = 0,
            UpdateRequired = 1
        }

        /// <summary>
        /// Releases the engine-side objects but keeps the source data, so the next UpdateResources
        /// rebuilds m_mesh from m_dataBytes or the vertex arrays.
        /// </summary>
        internal void DestroyTriangleTraceMeshes()
        {
            if (m_mesh != null)
            {
                m_mesh.Dispose();
                m_mesh = null;
            }
            if (m_meshWireframe != null)
            {
                m_meshWireframe.Dispose();
                m_meshWireframe = null;
            }
            if (m_textures != null)
            {
                for (int i = 0, n = m_textures.Length; i < n; i++)
                {
                    int tex = m_textures[i];
                    // Only handles of zero or more are unloaded. The call takes the handle by
                    // reference, and its returned value is written back before the array is
                    // dropped.
                    if (0 <= tex)
                    {
                        m_iReManager.ExtensionUnloadTexture(ref tex);
                    }
                    m_textures[i] = tex;
                }
                m_textures = null;
            }
            m_bForceUpdate = true;
        }

        /// <summary>
        /// Only sets the flag. The rebuild itself happens on the next UpdateResources.
        /// </summary>
        internal void NotifyGeometryUpdateRequired()
        {
            m_bForceUpdate = true;            
        }

        #endregion Dispose

        #region RenderingEngine interfacing methods.

        /// <summary>
        /// Doublechecks/fixes 3D axis internal references. Creates models if necessary.
        /// </summary>
        internal void UpdateResources()
        {
            // With a parent, axes are rebound if missing and m_modelMatrix is rebuilt. The flag is
            // cleared even when SetAxes returns early for lack of an engine.
            if (m_parent != null)
            {
                SetAxes();
                m_bForceUpdate = false;
            }

            // create mesh if not done if RE has been set successfully for usage.
            if (ExtensionsClass.IsAssigned(m_iReManager, false) && m_iReManager.m_rd != null)
            {
                IRenderingEngine re = m_iReManager.m_rd;

                // Bytes are tried first, then vertex arrays. With neither, m_mesh stays null and
                // the later steps work on a null mesh.
                if (m_mesh == null)
                {
                    if (m_dataBytes != null)
                    {
                        // File bytes are parsed by the engine, which also fills m_textures and
                        // m_materials through the ref parameters.
                        m_mesh = re.CreateMesh(ref m_dataBytes, m_strModelFileName, ref m_textures, ref m_materials, false);
                    }
                    else if (m_verticesFromData != null)
                    {
                        //Creating mesh.
                        m_mesh = re.CreateMesh(m_verticesFromData, m_normalsFromData, m_colorsFromData,
                                                            m_indicesFromData, m_textureCoordinates,
                                                            m_bitmapData);
                    }

                    // A freshly built mesh has none of the custom fill colors, so they must be
                    // pushed again.
                    m_bUpdateMeshFill = true;
                }
                else if (m_mesh.DrawData == null)
                {
                    if (m_dataBytes != null)
                    {
                        re.UpdateMeshDrawData(m_mesh);
                    }
                    else if (m_verticesFromData != null)
                    {
                        m_mesh = re.CreateMesh(m_verticesFromData, m_normalsFromData, m_colorsFromData,
                                                        m_indicesFromData, m_textureCoordinates,
                                                        m_bitmapData);
                    }
                }
                // Fill colors are pushed once per change and only when fill rendering is on and
                // the array is non-empty.
                if (m_bRenderFill && m_bUpdateMeshFill && m_fillColors != null && m_fillColors.Length > 0)
                {
                    if (m_iReManager != null && m_iReManager.m_rd != null)
                    {
                        m_iReManager.m_rd.UpdateMeshColors(m_mesh, m_fillColors);
                    }
                    m_bUpdateMeshFill = false;
                }
                // Wireframe cloning and coloring happen only while the wireframe is shown; until
                // then m_meshWireframe may stay null.
                if (m_bRenderWireframe)
                {
                    ApplyMeshObservationColors();
                }

                // Runs on every UpdateResources with an engine, and reports the geometry only when
                // the transform has changed.
                ResolveWireframePosition(re);
            }
        }

        /// <summary>
        /// Actualizes textures so that each mesh get new Material object with BitmapData injected when mesh is loaded from files
        /// but material texture has not been injected.
        /// </summary>
        /// <param name="mesh">mesh which materials should be updated.</param>
        private void FixObjFileLoadedMaterialBitmaps(EngineMesh mesh)
        {
            // Walks the mesh chain through Next and gives each material the texture named by its
            // BitmapInfo. The texture becomes null where the image cannot be found or read.
            for (; mesh != null; mesh = mesh.Next)
            {
                mesh.Material.texture = DefinemTexture(mesh.Material.BitmapInfo);
            }
        }

        /// <summary>
        /// Loads BitmapInfo to memory from file or embedded resource.
        /// </summary>
        /// <param name="bitmapInfo">
        /// object which describes bitmap that should be loaded.
        /// </param>
        /// <returns>
        /// Bitmap data, or null if it cannot be loaded.
        /// </returns>
        private IBitmapData DefinemTexture(BitmapInfo bitmapInfo)
        {
            // Resolves a texture reference from a model file: LineSet holds the split path text
            // and Filename the model's own path, which gives the base directory for relative
            // paths.
            string mapPath = bitmapInfo.Filename;
            string[] mapsLineSet = bitmapInfo.LineSet;
            if (mapPath != null)
            {
                string sPath = "";
                // Entry 0 of LineSet is skipped; the remaining entries are joined, each followed
                // by the ObjectFileDataBase separator.
                for (int i = 1; i < mapsLineSet.Length; i++)
                {
                    sPath += mapsLineSet[i] + ObjectFileDataBase.separator;
                }
                // For a relative path, the model file's directory is rebuilt from every segment of
                // Filename except the last, the listed substrings are stripped or replaced, and
                // spaces are removed from the combined path.
                if (!Path.IsPathRooted(sPath))
                {
                    string[] dirs = mapPath.Split(ObjectFileDataBase.doubleBSlash);
                    string sStartPath = dirs[0] + ObjectFileDataBase.BSlash;
                    for (int i = 1; i < dirs.Length - 1; i++)
                    {
                        sStartPath += dirs[i] + ObjectFileDataBase.BSlash;
                    }
                    sStartPath = sStartPath.Replace(ObjectFileDataBase.cmdS + ObjectFileDataBase.BSlash, "").Replace(ObjectFileDataBase.doubleBSlash.ToString(), "").Replace(ObjectFileDataBase.SSlash, "").Replace(ObjectFileDataBase.slash, ObjectFileDataBase.BSlash);
                    sPath = ObjectFileDataBase.RemoveSpaces(sStartPath + sPath);
                }
                BitmapFrame frame = null;
                // An existing file is loaded from disk, and any failure while decoding it yields
                // no texture instead of an exception.
                if (File.Exists(sPath))
                {
                    try
                    {
                        // Load texture from file system.
                        using (FileStream objStream = new FileStream(sPath, FileMode.Open, FileAccess.Read))
                        {
                            // BitmapCacheOption.OnLoad decodes the whole image before the stream
                            // closes, so the frame stays usable after the using block.
                            frame = BitmapFrame.Create(objStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        }
                    }
                    catch
                    {
                        frame = null;
                    }
                }
                else
                {
                    // Load texture from resource.
                    Assembly myAssembly = Assembly.Load((mapPath.Split(ObjectFileDataBase.dot))[0]);

                    // The resource name is that assembly's name, a dot and the last LineSet entry,
                    // with separators removed on the next line.
                    string sResname = myAssembly.GetName().Name + ObjectFileDataBase.dot + mapsLineSet[mapsLineSet.Length - 1];
                    using (Stream objStream = myAssembly.GetManifestResourceStream(sResname.Replace(ObjectFileDataBase.separator, "")))
                    {
                        // A missing resource gives a null stream and therefore no texture.
                        if (objStream != null)
                        {
                            frame = BitmapFrame.Create(objStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                        }
                    }
                }

                // Callers receive null when neither the file nor the resource produced an image.
                if (frame == null)
                {
                    return null;
                }

                return new BitmapData_WPF(frame);
            }

            // A BitmapInfo without a file name has no texture.
            return null;
        }

        /// <summary>
        /// Resolves and informs mesh wireframe positions to client if necessary.
        /// </summary>
        private void ResolveWireframePosition(IRenderingEngine re)
        {
            // Any of the nine cached values differing from the current size, rotation or position
            // counts as a change.
            bool valuesChanged = (m_sx != m_size.m_dWidth || m_sy != m_size.m_dHeight ||
                    m_sz != m_size.m_dDepth || m_rx != m_rotation.m_dX ||
                    m_ry != m_rotation.m_dY || m_rz != m_rotation.m_dZ ||
                    m_tx != m_position.m_dX || m_ty != m_position.m_dY ||
                    m_tz != m_position.m_dZ);
            // When a condition is missing, for example no subscriber or no axes, the cache is not
            // updated, so the report happens on a later call once everything is present.
            if (m_XAxis != null && m_YAxis != null && m_ZAxis != null && m_mesh != null && m_GeometryConstructed_Event != null && valuesChanged)
            {
                var e = new GeometryConstructedEventArgs();
                e.Mesh = this;

                float[] x;
                float[] y;
                float[] z;

                // Rotation is in degrees: Y drives yaw, X pitch and Z roll, so Rotation.Y = 90
                // yaws by π/2. Position uses the one-argument ValueTo3DWorldCoord, while SetAxes
                // passes the viewport dimension.
                B.Matrix worldMatrix = B.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth) *
                                        B.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0)) *
                                        B.Matrix.Translation(m_XAxis.ValueTo3DWorldCoord(m_position.m_dX), m_YAxis.ValueTo3DWorldCoord(m_position.m_dY), m_ZAxis.ValueTo3DWorldCoord(m_position.m_dZ));

                if (m_mesh != null)
                {
                    // Receives the mesh vertices transformed by the world matrix as separate X, Y
                    // and Z arrays, which go into the event arguments.
                    RenderingEngineBase.GetEngineMeshPoints(m_mesh, worldMatrix, out x, out y, out z);
                }
                else
                {
                    re.GetMeshPoints(m_mesh, worldMatrix, out x, out y, out z);
                }

                e.X = x;
                e.Y = y;
                e.Z = z;

                // The handler runs synchronously. The cache is written only after it returns, so
                // an exception in the handler leaves the old values and the next call reports
                // again.
                m_GeometryConstructed_Event(this, e);
                // The reported transform becomes the new baseline for change detection.
                m_rx = m_rotation.m_dX;
                m_ry = m_rotation.m_dY;
                m_rz = m_rotation.m_dZ;
                m_tx = m_position.m_dX;
                m_ty = m_position.m_dY;
                m_tz = m_position.m_dZ;
                m_sx = m_size.m_dWidth;
                m_sy = m_size.m_dHeight;
                m_sz = m_size.m_dDepth;
            }
        }

        #endregion RenderingEngine interfacing methods.

        #region Public methods

        /// <summary>
        /// Replaces the texture only when the new image has the same pixel height and width as the
        /// current one; for example a 512×256 image over a 256×256 texture is ignored. A null
        /// bitmap or a model without a texture is also ignored.
        /// </summary>
        public void UpdateFillBitmap(BitmapFrame bitmap)
        {
            IBitmapData newMeshDataItem = null;
            if (bitmap != null)
            {
                newMeshDataItem = new BitmapData_WPF(bitmap);
            }

            if (m_bitmapData != null &&
                newMeshDataItem != null &&
                newMeshDataItem.GetSize().Height == m_bitmapData.GetSize().Height &&
                newMeshDataItem.GetSize().Width == m_bitmapData.GetSize().Width)
            {
                m_bitmapData = newMeshDataItem;
            }
            else
            {
                // Unchangeable...
                return;
            }
            // With a live mesh the engine gets the bitmap at once; otherwise it is only stored for
            // the next mesh built from arrays.
            if (m_iReManager != null && m_iReManager.m_rd != null && m_mesh != null)
            {
                m_iReManager.m_rd.UpdateMeshBitmap(m_mesh, m_bitmapData);
            }
            m_bForceUpdate = true;
        }

        /// <summary>
        /// With a live mesh the colors go straight to the engine; otherwise m_bUpdateMeshFill tells
        /// UpdateResources to push the stored copy later.
        /// </summary>
        public void UpdateFillColors(int[] colors)
        {
            if (m_iReManager != null && m_iReManager.m_rd != null && m_mesh != null)
            {
                m_iReManager.m_rd.UpdateMeshColors(m_mesh, colors);
            }
            else {
                m_bUpdateMeshFill = true;
            }
                      
            // The copy reuses the existing array when the length matches. A null or empty input
            // clears m_fillColors, so UpdateResources has nothing to push.
            if (colors != null && colors.Length > 0)
            {
                if (m_fillColors == null || m_fillColors.Length != colors.Length)
                {
                    m_fillColors = new int[colors.Length];
                }

                Array.Copy(colors, m_fillColors, colors.Length);
            }
            else
            {
                m_fillColors = null;
            }

            // Marks the model for rebuilding even when the colors were already pushed directly.
            m_bForceUpdate = true;
        }

        /// <summary>
        /// Keeps a private copy of per-vertex wireframe colors, reusing the array when the length
        /// matches. A null or empty input returns the wireframe to constant coloring.
        /// </summary>
        public void UpdateWireframeColors(int[] colors)
        {
            if (colors != null && colors.Length > 0)
            {
                if (m_colorsWireframe == null || m_colorsWireframe.Length != colors.Length)
                {
                    m_colorsWireframe = new int[colors.Length];
                }

                Array.Copy(colors, m_colorsWireframe, colors.Length);
            }
            else
            {
                m_colorsWireframe = null;
            }
            // No colors means CreateNecessary, which paints with the constant wireframe color; any
            // colors mean UpdateRequired, which applies them per vertex.
            m_modelWireframeStatus = (m_colorsWireframe == null || m_colorsWireframe.Length == 0) ? ModelWireframeStatus.CreateNecessary : ModelWireframeStatus.UpdateRequired;
            m_bUpdateMeshWireframe = true;

            // Applied at once when an engine exists; otherwise the flag keeps the update pending
            // for UpdateResources.
            ApplyMeshObservationColors();
            m_bForceUpdate = true;
        }

        /// <summary>
        /// Create mesh colors and update mesh item.
        /// </summary>
        internal void ApplyMeshObservationColors()
        {
            // Without an engine nothing happens, and m_bUpdateMeshWireframe stays set for a later
            // call.
            if (m_iReManager == null || m_iReManager.m_rd == null) return;

            // The wireframe mesh is cloned lazily from the fill mesh, and a fresh clone always
            // needs its colors applied.
            if (m_meshWireframe == null)
            {
                m_meshWireframe = (EngineMesh)m_iReManager.m_rd.CloneMesh(m_mesh);
                this.m_bUpdateMeshWireframe = true;
            }
            if (this.m_bUpdateMeshWireframe)
            {
                // The status decides between the stored per-vertex colors and one constant color
                // for every vertex.
                if (m_modelWireframeStatus == ModelWireframeStatus.UpdateRequired)
                {
                    m_iReManager.m_rd.UpdateMeshColors(m_meshWireframe, m_colorsWireframe);
                }
                else if(m_modelWireframeStatus == ModelWireframeStatus.CreateNecessary)
                {
                    UpdateWireframeColorToConstant();
                }
                m_bUpdateMeshWireframe = false;
            }
        }

        internal void UpdateWireframeColorToConstant()
        {
            // The early return below skips work only when a wireframe mesh exists and no update is
            // pending; callers set m_bUpdateMeshWireframe first to force a recolor.
            if (m_iReManager == null || m_iReManager.m_rd == null) return;

            if (m_meshWireframe != null && !this.m_bUpdateMeshWireframe) return;
            // Creates the clone itself when called directly, for example from the color-change
            // callback before any wireframe was shown.
            if (m_meshWireframe == null)
            {
                m_meshWireframe = (EngineMesh)m_iReManager.m_rd.CloneMesh(m_mesh);
            }
            // Every vertex of the clone gets the same engine color taken from WireframeLineColor.
            m_iReManager.m_rd.ChangeVerticeColors3D(m_meshWireframe, m_colorWireframe);
            this.m_bUpdateMeshWireframe = false;
        }

        /// <summary>
        /// Rebinds missing axes, then rebuilds m_modelMatrix. The matrix keeps its previous value
        /// whenever a required object or the engine is missing.
        /// </summary>
        private void SetAxes()
        {
            // Axes can be null when the model was created without an owner and has since been
            // parented.
            if (this.m_XAxis == null || this.m_YAxis == null || this.m_ZAxis == null)
            {
                m_init_for_3DPlot();
            }

            // create model matrix
            if (this.m_rotation == null || this.m_position == null || this.m_parent == null || m_XAxis == null || m_YAxis == null || m_ZAxis == null || this.m_iReManager == null || this.m_iReManager.m_rd == null)
            {
                return;
            }

            // Rotation angles are converted from degrees; for example Rotation.X = 180 gives a
            // pitch of π.
            B.Matrix pt3 = B.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0));
            View3D viewport = m_parent as View3D;
            // Axis values are mapped to world coordinates using the viewport dimension along the
            // same axis.
            float posX = m_XAxis.ValueTo3DWorldCoord(m_position.X, viewport.m_dimensions.m_dWidth);
            float posY = m_YAxis.ValueTo3DWorldCoord(m_position.Y, viewport.m_dimensions.m_dHeight);
            float posZ = m_ZAxis.ValueTo3DWorldCoord(m_position.Z, viewport.m_dimensions.m_dDepth);

            // set model position and scaling
            B.Matrix scale = B.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth);
            // SharpDX multiplies row vectors from the left, so vertices are scaled first, then
            // rotated, then moved to the position.
            m_modelMatrix = scale * pt3 * B.Matrix.Translation(posX, posY, posZ);
        }

        private void m_init_for_3DPlot()
        {
            // Without a parent the axis fields keep whatever they held before.
            if (m_parent == null) return;

            View3D viewport = m_parent as View3D;
            // axes
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_XAxis = viewport.m_XAxisPrimary3D;
            }
            else
            {
                m_XAxis = viewport.m_XAxisSecondary3D;
            }
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_YAxis = viewport.m_YAxisPrimary3D;
            }
            else
            {
                m_YAxis = viewport.m_YAxisSecondary3D;
            }
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_ZAxis = viewport.m_ZAxisPrimary3D;
            }
            else
            {
                m_ZAxis = viewport.m_ZAxisSecondary3D;
            }
        }

        /// <summary>
        /// The NaN position and float.MaxValue distance are the "no hit" results, so a data cursor
        /// comparing items ranks this model last.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat position, DataCursor.DataCursor cursor, out PointFloat nearestPixelPosition, out float nearestDistanceSquare)
        {
            nearestPixelPosition = PointFloat.NaN;
            nearestDistanceSquare = float.MaxValue;
            // A hidden model or one with cursor tracking off never reports a point.
            if (!this.m_bVisible || !this.m_bEnableCursorTracking) return PointDouble3D.NaN;
            // The pixel is unprojected into a ray; the hit test below then moves it into this
            // mesh's local space through the inverse model matrix.
            var ray = m_iReManager.m_engine.UnprojectPixelWorldToModel(position.PointFloatToPointF());
            float rayScale;
            if (IsPositionOver((int)position.X, (int)position.Y, ray, out rayScale))
            {
                nearestPixelPosition = position;
                // The squared ray parameter serves as the distance, so hits nearer the ray origin
                // rank ahead of farther ones.
                nearestDistanceSquare = rayScale * rayScale;
                B.Matrix worldMatrix = B.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth) *
                                        B.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0)) *
                                        B.Matrix.Translation(m_XAxis.ValueTo3DWorldCoord(m_position.m_dX), m_YAxis.ValueTo3DWorldCoord(m_position.m_dY), m_ZAxis.ValueTo3DWorldCoord(m_position.m_dZ));

                // The intersection point is in mesh space; the world matrix moves it into world
                // space, and each axis converts the result back to data values.
                B.Vector4 p = B.Vector3.Transform(m_meshOverStatus.IntersectionPoint, worldMatrix);
                return new PointDouble3D(m_XAxis.World3DCoordToValue(p.X), m_YAxis.World3DCoordToValue(p.Y), m_ZAxis.World3DCoordToValue(p.Z));
            }
            return PointDouble3D.NaN;
        }

        /// <summary>
        /// Pixel coordinates are expected; with useDIP they are converted from device-independent
        /// units first. The hit test reuses the last stored ray, and a hit counts only while user
        /// interaction is enabled.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
            {
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }
            float _unused_rayScale;
            return this.IsPositionOver(x, y, m_mouseRayModelSpace, out _unused_rayScale) && m_bUserInteraction;
        }

        internal bool IsPositionOver(int x, int y, B.Ray ray, out float rayScale)
        {
            
            // The ray is stored before any early return, so the public overload always works with
            // the latest ray.
            m_mouseRayModelSpace = ray;

            rayScale = -1.0f;
            // The previous hit is cleared, so triangle and intersection data from an older test
            // are never read after a miss.
            m_meshOverStatus = null;

            if (m_mesh == null)
            {
                return false;
            }

            // A model with neither interaction nor cursor tracking enabled is never hit.
            if (!this.m_bUserInteraction && !this.m_bEnableCursorTracking)
            {
                return false;
            }

            //transform selection ray to world matrix inverse view space
            // transform ray direction. set it to local space
            B.Matrix imWorldMatrix = this.m_modelMatrix;
            // The inverse of the model matrix takes world-space rays into the mesh's own
            // coordinates, where the engine tests its vertices.
            imWorldMatrix.Invert();

            var pointer3D = new B.Vector3(ray.Direction.X, ray.Direction.Y, ray.Direction.Z);
            // The direction goes through TransformNormal, so only the inverse rotation and scale
            // apply to it, not the translation.
            B.Vector3.TransformNormal(ref pointer3D, ref imWorldMatrix, out pointer3D);

            var origin = new B.Vector3(ray.Position.X, ray.Position.Y, ray.Position.Z);
            // The origin is transformed as a point, so the inverse translation applies to it as
            // well.
            B.Vector3.TransformCoordinate(ref origin, ref imWorldMatrix, out origin);

            var transRay = new B.Ray(origin, pointer3D);

            float scale = 0;
            // On a hit the engine fills m_meshOverStatus with the intersection and
            // nearest-triangle data used by the cursor and trace code.
            if (m_iReManager.m_rd.IsMouseOverEngineMesh(m_mesh, (float)x, (float)y, transRay, out scale, out m_meshOverStatus))
            {
                rayScale = scale;

                // With mouse highlighting enabled, a hit marks the model for redraw.
                if (m_mouseHighlight != MouseHighlightType.None)
                {
                    m_bForceUpdate = true;
                }

                // Also true when only cursor tracking is enabled; the public overload additionally
                // requires user interaction.
                return (m_bUserInteraction || m_bEnableCursorTracking);
            }

            return false;
        }

        /// <summary>
        /// Returns vectors which constructs mesh geometry.
        /// </summary>
        /// <typeparam name="c">container, such as List of Vector3, which stores mesh vertice points.</typeparam>
        /// <param name="points">List of points which represents mesh vertices.</param>
        internal void m_constructGeometry<c>(ref c points)
            where c : IList<Vector3>
        {
            // Adds world positions of all vertices of every mesh in the chain to points without
            // clearing it first, so callers may gather several models into one list.
            for (EngineMesh mesh = m_mesh; mesh != null; mesh = mesh.Next)
            {
                B.Matrix rotationMatrix = B.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0));

                View3D viewport = m_parent as View3D;
                // The position is converted with the viewport dimensions, as in SetAxes, and is
                // added after the matrix product instead of being part of it.
                Vector3 position = new Vector3(m_XAxis.ValueTo3DWorldCoord(m_position.m_dX, viewport.m_dimensions.m_dWidth), m_YAxis.ValueTo3DWorldCoord(m_position.m_dY, viewport.m_dimensions.m_dHeight), m_ZAxis.ValueTo3DWorldCoord(m_position.m_dZ, viewport.m_dimensions.m_dDepth));

                // set model position and scaling
                B.Matrix worldMatrix = B.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth) *
                                        rotationMatrix;

                for (int i = 0; i < mesh.Vertices.Count; ++i)
                {
                    // Each vertex is scaled and rotated by the matrix and then shifted by the
                    // world-space position.
                    points.Add(Vector3.TransformCoordinate(mesh.Vertices[i], worldMatrix) + position);
                }
            }
        }
        #endregion Public methods

        #region Serialization related methods

        /// <summary>
        /// Fills in missing fields after serialization/deserialization.
        /// </summary>
        /// <param name="context">StreamingContext provided for serialization.</param>
        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserializedMeshModel(System.Runtime.Serialization.StreamingContext context)
        {
            // Engine-side objects are not serialized, so after loading the wireframe must be
            // recolored and the mesh rebuilt.
            m_modelWireframeStatus = ModelWireframeStatus.CreateNecessary; //Wireframe needs to be recreated for new mesh.
            m_bForceUpdate = true; //Needs updating constructed mesh.
            // Resetting the cache to double.MinValue makes the next eligible UpdateResources raise
            // GeometryConstructed again.
            m_rx = m_ry = m_rz = m_tx = m_ty = m_tz = m_sx = m_sy = m_sz = double.MinValue;

            m_textureWrapMode = TextureWrapMode.Border;
            m_bUpdateMeshWireframe = true;
            m_bUpdateMeshFill = true;
            // m_colorWireframe is not serialized, so the engine color is rebuilt from the
            // serialized UI color.
            m_colorWireframe = ExtensionsClass.ColorARGBToDirectX(m_colorWireframeUI);
        }
        #endregion Serialization related methods

        #region Custom methods

        /// <summary>
        /// Always returns an empty string, whatever the model holds.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion Custom methods

        #region NotifyXYZDimensionsChanged

        /// <summary>
        /// UpdateResources runs before the base call, so engine meshes and the model matrix reflect
        /// the change by the time listeners are notified.
        /// </summary>
        internal override void PropertyHasChanged(object sender, object source, uint changeCode, string propertyName)
        {
            UpdateResources();
            base.PropertyHasChanged(this, source, changeCode, propertyName);
        }

        /// <summary>
        /// The base result is ORed into the rebuild flag, axes are rebound for the new parent, and
        /// size, rotation and position are reparented to this model. The result is true if any of
        /// these calls reported one.
        /// </summary>
        internal override bool m_setParent(IChartNodeInt newParent)
        {
            bool init = base.m_setParent(newParent);
            this.m_bForceUpdate |= init;
            m_init_for_3DPlot();

            if (m_size != null) init |= m_size.m_setParent(this);

            if (m_rotation != null) init |= m_rotation.m_setParent(this);

            if (m_position != null) init |= m_position.m_setParent(this);

            return init;
        }

        #endregion NotifyXYZDimensionsChanged

        #region Events

        /// <summary>
        /// The delegate to use for handlers that receive the GeometryConstructed event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the GeometryConstructed event.")]
        public delegate void GeometryConstructedEventHandler(object sender, GeometryConstructedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the TriangleTraced event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TriangleTraced event.")]
        public delegate void TriangleTracedEventHandler(object sender, MeshModelTriangleTracedEventArgs e);

        /// <summary>
        /// Geometry has been constructed
        /// </summary>
        [Description("Geometry has been constructed.")]
        public event GeometryConstructedEventHandler GeometryConstructed
        {
            // Lock-free subscribe: combine with the current delegate, then swap it in only if the
            // field still holds the value that was read. A concurrent change makes the loop retry
            // with the newer value.
            add
            {
                GeometryConstructedEventHandler x = this.m_GeometryConstructed_Event;
                GeometryConstructedEventHandler y;
                do
                {
                    y = x;
                    GeometryConstructedEventHandler z = (GeometryConstructedEventHandler)Delegate.Combine(y, value);
                    x = System.Threading.Interlocked.CompareExchange(ref this.m_GeometryConstructed_Event, z, y);
                }
                while (x != y);
            }
            // Lock-free unsubscribe using the same compare-and-retry loop; removing a handler that
            // is not subscribed leaves the delegate unchanged.
            remove
            {
                GeometryConstructedEventHandler x = this.m_GeometryConstructed_Event;
                GeometryConstructedEventHandler y;
                do
                {
                    y = x;
                    GeometryConstructedEventHandler z = (GeometryConstructedEventHandler)Delegate.Remove(y, value);
                    x = System.Threading.Interlocked.CompareExchange<GeometryConstructedEventHandler>(ref this.m_GeometryConstructed_Event, z, y);
                }
                while (x != y);
            }
        }

        /// <summary>
        /// User has traced a triangle of mesh with user interactive device.
        /// </summary>
        [Description("User has traced a triangle of mesh with user interactive device.")]
        public event TriangleTracedEventHandler TriangleTraced
        {
            // Same lock-free subscribe pattern as GeometryConstructed, applied to the
            // TriangleTraced backing field.
            add
            {
                TriangleTracedEventHandler x = this.m_TriangleTraced_Event;
                TriangleTracedEventHandler y;
                do
                {
                    y = x;
                    TriangleTracedEventHandler z = (TriangleTracedEventHandler)Delegate.Combine(y, value);
                    x = System.Threading.Interlocked.CompareExchange(ref this.m_TriangleTraced_Event, z, y);
                }
                while (x != y);
            }
            // Same compare-and-retry unsubscribe for TriangleTraced.
            remove
            {
                TriangleTracedEventHandler x = this.m_TriangleTraced_Event;
                TriangleTracedEventHandler y;
                do
                {
                    y = x;
                    TriangleTracedEventHandler z = (TriangleTracedEventHandler)Delegate.Remove(y, value);
                    x = System.Threading.Interlocked.CompareExchange<TriangleTracedEventHandler>(ref this.m_TriangleTraced_Event, z, y);
                }
                while (x != y);
            }
        }

        #endregion Events        

        #region DependencyProperties and callbacks

        /// <summary>
        /// Size, Rotation and Position default to null in metadata; the constructor sets the real
        /// objects through SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(nameof(Size), typeof(SizeDoubleXYZ), typeof(MeshModel), new PropertyMetadata(null, new PropertyChangedCallback(m_DP_onSizeChanged)));
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(nameof(Rotation), typeof(PointDoubleXYZ), typeof(MeshModel), new PropertyMetadata(null, new PropertyChangedCallback(m_DP_onRotationChanged)));
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(nameof(Position), typeof(PointDoubleXYZ), typeof(MeshModel), new PropertyMetadata(null, new PropertyChangedCallback(m_DP_onPositionChanged)));
        /// <summary>
        /// Axis bindings default to Primary, matching the constructor defaults, so the initial
        /// SetCurrentValue calls leave the fields unchanged.
        /// </summary>
        public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register(nameof(XAxisBinding), typeof(Axis3DBinding), typeof(MeshModel), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(m_DP_onXAxisBindingChanged)));
        public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register(nameof(YAxisBinding), typeof(Axis3DBinding), typeof(MeshModel), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(m_DP_onYAxisBindingChanged)));
        public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register(nameof(ZAxisBinding), typeof(Axis3DBinding), typeof(MeshModel), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(m_DP_onZAxisBindingChanged)));
        /// <summary>
        /// The ModelFile callback loads the named file whenever the name changes to a non-empty
        /// value.
        /// </summary>
        public static readonly DependencyProperty ModelFileProperty = DependencyProperty.Register(nameof(ModelFile), typeof(string), typeof(MeshModel), new PropertyMetadata("", new PropertyChangedCallback(m_DP_onModelFileChanged)));
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(nameof(Visible), typeof(bool), typeof(MeshModel), new PropertyMetadata(true, new PropertyChangedCallback(m_DP_onvisibleChanged)));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(bool), typeof(MeshModel), new PropertyMetadata(true, new PropertyChangedCallback(m_DP_onfillChanged)));
        public static readonly DependencyProperty WireframeProperty = DependencyProperty.Register(nameof(Wireframe), typeof(bool), typeof(MeshModel), new PropertyMetadata(false, new PropertyChangedCallback(m_DP_onwireframeChanged)));
        public static readonly DependencyProperty WireframeLineColorProperty = DependencyProperty.Register(nameof(WireframeLineColor), typeof(System.Windows.Media.Color), typeof(MeshModel), new PropertyMetadata(System.Windows.Media.Colors.Black, new PropertyChangedCallback(m_DP_onwireframeLineColorChanged)));
        public static readonly DependencyProperty CullingProperty = DependencyProperty.Register(nameof(Cull), typeof(Cull), typeof(MeshModel), new PropertyMetadata(Cull.Clockwise, new PropertyChangedCallback(m_DP_oncullChanged)));
        public static readonly DependencyProperty TrackTriangleProperty = DependencyProperty.Register(nameof(TrackTriangle), typeof(bool), typeof(MeshModel), new PropertyMetadata(false, new PropertyChangedCallback(m_DP_ontrackTriangleChanged)));
        public static readonly DependencyProperty MeshModelRenderingOrderProperty = DependencyProperty.Register(nameof(RenderingOrder), typeof(MeshModelRenderingOrder), typeof(MeshModel), new PropertyMetadata(MeshModelRenderingOrder.BeforeSeries, new PropertyChangedCallback(m_DP_onRenderingOrderChanged)));
        /// <summary>
        /// ShadeMode and CursorTrackEnabled are registered through the ChartNode helper; cursor
        /// tracking changes go to the shared UserInteractiveObject handler.
        /// </summary>
        public static readonly DependencyProperty ShadeModeProperty = ChartNode.RegisterProperty<ShadeMode, MeshModel>(nameof(ShadeMode), ShadeMode.Gouraud, new PropertyChangedCallback(m_DP_onShadeModeChanged), null, null);
        public static readonly DependencyProperty CursorTrackEnabledProperty = ChartNode.RegisterProperty<bool, MeshModel>(nameof(CursorTrackEnabled), true, new PropertyChangedCallback(UserInteractiveObject.OnCursorTrackEnabledChanged), null, null);

        internal static void m_DP_onSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (MeshModel)d;
            SizeDoubleXYZ newValue = (SizeDoubleXYZ)e.NewValue;
            // The equality guard skips work when the model already holds this object, which also
            // ends the re-entry caused by m_init_size.
            if (p.m_size == newValue) return;
            p.m_onSizeChanged(newValue);
        }

        internal static void m_DP_onRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (MeshModel)d;
            PointDoubleXYZ newValue = (PointDoubleXYZ)e.NewValue;
            // Same guard as for size, stopping the re-entry from m_init_rotation.
            if (p.m_rotation == newValue) return;
            p.m_onRotationChanged(newValue);
        }

        internal static void m_DP_onPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (MeshModel)d;
            PointDoubleXYZ newValue = (PointDoubleXYZ)e.NewValue;
            // Same guard as for size, stopping the re-entry from m_init_position.
            if (p.m_position == newValue) return;
            p.m_onPositionChanged(newValue);
        }

        internal static void m_DP_onXAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
            // Skips when the binding is unchanged, which is the case for the constructor's
            // SetCurrentValue calls.
            if (p.m_xAxisBinding == newValue) return;
            p.m_onXAxisBindingChanged(newValue);
        }

        internal static void m_DP_onYAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
            if (p.m_yAxisBinding == newValue) return;
            p.m_onYAxisBindingChanged(newValue);
        }

        internal static void m_DP_onZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
            if (p.m_zAxisBinding == newValue) return;
            p.m_onZAxisBindingChanged(newValue);
        }

        internal static void m_DP_onModelFileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            string newValue = (string)e.NewValue;
            // An unchanged name does not reload. Because LoadFromFile and LoadFromResource also
            // set m_strModelFileName, setting ModelFile to a name loaded that way does nothing.
            if (p.m_strModelFileName == newValue) return;

            p.m_onModelFileChanged(newValue);
            // An empty or null name keeps the current geometry; only a non-empty name opens a
            // file, which throws if the file does not exist.
            if (!string.IsNullOrEmpty(p.m_strModelFileName))
            {
                p.LoadFromFile(p.m_strModelFileName);
            }
        }

        internal static void m_DP_onvisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            bool newValue = (bool)e.NewValue;
            if (p.m_bVisible == newValue) return;
            p.m_bVisible = newValue;
            // Visibility only changes a field here; the notification runs UpdateResources through
            // the override.
            p.PropertyHasChanged(0, null);
        }

        internal static void m_DP_onfillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            bool newValue = (bool)e.NewValue;
            if (p.m_bRenderFill == newValue) return;
            p.m_bRenderFill = newValue;
            // Turning fill back on lets the next UpdateResources push any fill colors still
            // pending.
            p.PropertyHasChanged(0, null);
        }

        internal static void m_DP_onwireframeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            bool newValue = (bool)e.NewValue;
            if (p.m_bRenderWireframe == newValue) return;
            p.m_bRenderWireframe = newValue;
            // Turning the wireframe on makes the following UpdateResources clone and color the
            // wireframe mesh.
            p.PropertyHasChanged(0, null);
        }

        internal static void m_DP_onwireframeLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
            if (p.m_colorWireframeUI == newValue) return;
            // Both color fields are passed by reference to ChartTools.SetColor, so the UI color
            // and the engine color change together.
            ChartTools.SetColor(ref p.m_colorWireframeUI, newValue, ref p.m_colorWireframe);

            p.m_bUpdateMeshWireframe = true;
            // A new line color switches the wireframe to constant coloring; any per-vertex
            // wireframe colors stay stored but are no longer used until UpdateWireframeColors runs
            // again.
            p.m_modelWireframeStatus = ModelWireframeStatus.CreateNecessary;
            // The pending flag set just above lets the constant recolor run even when a wireframe
            // mesh already exists.
            p.UpdateWireframeColorToConstant();
            p.PropertyHasChanged(0, null);
        }

        internal static void m_DP_oncullChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            Cull newValue = (Cull)e.NewValue;
            if (p.m_cull == newValue) return;
            p.m_cull = newValue;
            p.PropertyHasChanged(0, null);
        }

        internal static void m_DP_ontrackTriangleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            bool newValue = (bool)e.NewValue;
            if (p.m_bTrackMouseTriangle == newValue) return;
            // Only stored, with no notification. The interaction hit test reads it to decide
            // whether to raise TriangleTraced.
            p.m_bTrackMouseTriangle = newValue;
        }

        internal static void m_DP_onRenderingOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            MeshModelRenderingOrder newValue = (MeshModelRenderingOrder)e.NewValue;
            if (p.m_meshModelRenderingOrder == newValue) return;
            // Only stored, with no notification; the order is read wherever the chart decides when
            // to draw the model.
            p.m_meshModelRenderingOrder = newValue;
        }

        internal static void m_DP_onShadeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel p = (MeshModel)d;
            ShadeMode newValue = (ShadeMode)e.NewValue;
            if (p.m_shadeMode == newValue) return;
            p.m_shadeMode = newValue;
            // The shade mode is stored and then passed on through PropertyHasChanged.
            p.PropertyHasChanged(0, null);
        }        

        #endregion DependencyProperties and callbacks        

        #region Public properties

        /// <summary>
        /// Size of mesh model. This is a dependency property.
        /// </summary>
        [Description("Gets or sets scaling factor. This is a dependency property.")]
        public SizeDoubleXYZ Size
        {
            // Reads and writes go through the dependency property, so every set runs
            // m_DP_onSizeChanged and its equality guard.
            get { return (SizeDoubleXYZ)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// Rotation angle for drawing mesh model. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotating angles, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation
        {
            get { return (PointDoubleXYZ)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        /// <summary>
        /// translation values drawing mesh model. This is a dependency property.
        /// </summary>
        [Description("Gets or sets position (offset), in axis values. This is a dependency property.")]
        public PointDoubleXYZ Position
        {
            get { return (PointDoubleXYZ)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// X Axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets X axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            get { return (Axis3DBinding)GetValue(XAxisBindingProperty); }
            set { SetValue(XAxisBindingProperty, value); }
        }

        /// <summary>
        /// Y Axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            get { return (Axis3DBinding)GetValue(YAxisBindingProperty); }
            set { SetValue(YAxisBindingProperty, value); }
        }

        /// <summary>
        /// Z Axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Z axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); }
            set { SetValue(ZAxisBindingProperty, value); }
        }

        /// <summary>
        /// model file. This is a dependency property.
        /// </summary>
        [Description("Gets or sets model file name. This is a dependency property.")]
        [DefaultValue("")]
        public string ModelFile
        {
            get { return (string)GetValue(ModelFileProperty); }
            set
            {
                // Setting the property runs m_DP_onModelFileChanged, which may read a file
                // synchronously.
                SetValue(ModelFileProperty, value);
            }
        }

        /// <summary>
        /// show/hide model. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if model is visible. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Draw using fill color. This is a dependency property.
        /// </summary>
        [Description("Render as filled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Fill
        {
            get { return (bool)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Draw wireframe. This is a dependency property.
        /// </summary>
        [Description("Render as wireframe. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Wireframe
        {
            get { return (bool)GetValue(WireframeProperty); }
            set { SetValue(WireframeProperty, value); }
        }

        /// <summary>
        /// wireframe color. This is a dependency property.
        /// </summary>
        [Description("Wireframe color. This is a dependency property.")]
        [DefaultValue(typeof(System.Windows.Media.Color), "Black")]
        public System.Windows.Media.Color WireframeLineColor
        {
            get { return (System.Windows.Media.Color)GetValue(WireframeLineColorProperty); }
            set { SetValue(WireframeLineColorProperty, value); }
        }

        /// <summary>
        /// Controls whether to render the back or front faces or both, by selecting the side from which a mesh is not rendered.
        /// Facies are culled (not rendered) based on their winding order. If a mesh looks wrong, this is often an issue with culling. This is a dependency property.
        /// </summary>
        [Description("Face culling determines which faces are not rendered based on their winding order. If model show wrong faces, culling may be an issue. This is a dependency property.")]
        [DefaultValue(Cull.Clockwise)]
        public Cull Cull
        {
            get { return (Cull)GetValue(CullingProperty); }
            set { SetValue(CullingProperty, value); }
        }

        /// <summary>
        /// Enable sending events of model face tracking. This is a dependency property. Default false.
        /// </summary>
        [Description("Enable sending events of model face tracking. This is a dependency property.")]
        [DefaultValue(false)]
        public bool TrackTriangle
        {
            get { return (bool)GetValue(TrackTriangleProperty); }
            set { SetValue(TrackTriangleProperty, value); }
        }

        /// <summary>
        /// Sets MeshModel's rendering order in relation to other series. This is a dependency property.
        /// </summary>
        [Description("Sets MeshModel's rendering order in relation to other series.")]
        [DefaultValue(MeshModelRenderingOrder.BeforeSeries)]
        public MeshModelRenderingOrder RenderingOrder
        {
            get { return (MeshModelRenderingOrder)GetValue(MeshModelRenderingOrderProperty); }
            set { SetValue(MeshModelRenderingOrderProperty, value); }
        }

        /// <summary>
        /// MeshModel shading mode. This is a dependency property.
        /// </summary>
        [Description("MeshModel shading mode. This is a dependency property.")]
        [DefaultValue(ShadeMode.Gouraud)]
        public ShadeMode ShadeMode
        {
            get { return (ShadeMode)GetValue(ShadeModeProperty); }
            set { SetValue(ShadeModeProperty, value); }
        }

        /// <summary>
        /// Cursor tracking enabled. This is a dependency property. Default true
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }        
        #endregion Public properties

        #region Freezable

        /// <summary>
        /// Determines the ability for Resource to create instance of itself. Required by Freezable class.
        /// </summary>
        /// <returns>New instance of this class.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // The Freezable copy starts as an ownerless default model; its axes are bound when a
            // parent is set.
            return new MeshModel();
        }

        #endregion Freezable

        #region MeshModelItem overrides

        internal bool IsPositionOver(UserInteractiveDeviceEventArgs locationInfo, UserInteractiveDeviceEventType eventType, Ray mouseRayModelSpace, PickedItems pickedItems)
        {
            // The ray is stored first so later hit tests through the public overload use it.
            m_mouseRayModelSpace = mouseRayModelSpace;
            // test on picked items. that will make sure this model is frontmost of picked models.
            var modelSpaceMouseRayIntersection = base.IsPositionOver(locationInfo, eventType, pickedItems, true, false, false);

            // Triangle tracing runs only on mouse moves, and only while user interaction and the
            // traced-triangle feature are enabled.
            if (eventType == UserInteractiveDeviceEventType.Moved &&
                this.m_bUserInteraction && m_triangleTraceEnabled)
            {
                // Events are raised only while the pointer is idle over the model or the model is
                // selected.
                if ((this.m_state == UserInteractiveObject.InteractionState.IdleOver || this.m_state == UserInteractiveObject.InteractionState.Selected))
                {
                    // Requires TrackTriangle, at least one subscriber and an assigned rendering
                    // manager.
                    if (m_bTrackMouseTriangle &&
                        m_TriangleTraced_Event != null && 
                        ExtensionsClass.IsAssigned(m_iReManager, false))
                    {
                        MeshModelTriangleTracedEventArgs e = new MeshModelTriangleTracedEventArgs();
                        e.MeshModel = this;
                        // The nearest corner index and triangle corners come from
                        // m_meshOverStatus, which the hit test fills.
                        e.NearestCoordinateIndex = m_meshOverStatus.NearestTriangleCoordinateIndex;
                        // Corners are copied in mesh space, the coordinates in which the engine
                        // tested the ray.
                        e.ModelSpaceTriangleCoordinates = new[] { 
                               new PointFloat3D(m_meshOverStatus.NearestTriangleCoordinates[0].X, m_meshOverStatus.NearestTriangleCoordinates[0].Y,m_meshOverStatus.NearestTriangleCoordinates[0].Z), 
                               new PointFloat3D(m_meshOverStatus.NearestTriangleCoordinates[1].X, m_meshOverStatus.NearestTriangleCoordinates[1].Y,m_meshOverStatus.NearestTriangleCoordinates[1].Z), 
                               new PointFloat3D(m_meshOverStatus.NearestTriangleCoordinates[2].X, m_meshOverStatus.NearestTriangleCoordinates[2].Y,m_meshOverStatus.NearestTriangleCoordinates[2].Z)};
                        e.WorldSpaceTriangleCoordinates = new PointFloat3D[3];

                        // Same scale, rotation and translation form as ResolveWireframePosition,
                        // with the one-argument axis conversion.
                        B.Matrix worldMatrix = B.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth) *
                                                B.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0)) *
                                                B.Matrix.Translation(m_XAxis.ValueTo3DWorldCoord(m_position.m_dX), m_YAxis.ValueTo3DWorldCoord(m_position.m_dY), m_ZAxis.ValueTo3DWorldCoord(m_position.m_dZ));
                        // Each corner is transformed by the world matrix, and only X, Y and Z of
                        // the result are kept.
                        B.Vector4 p = B.Vector3.Transform(e.ModelSpaceTriangleCoordinates[0].ToVector3(), worldMatrix);
                        e.WorldSpaceTriangleCoordinates[0] = new PointFloat3D(p.X, p.Y, p.Z);

                        p = B.Vector3.Transform(e.ModelSpaceTriangleCoordinates[1].ToVector3(), worldMatrix);
                        e.WorldSpaceTriangleCoordinates[1] = new PointFloat3D(p.X, p.Y, p.Z);

                        p = B.Vector3.Transform(e.ModelSpaceTriangleCoordinates[2].ToVector3(), worldMatrix);
                        e.WorldSpaceTriangleCoordinates[2] = new PointFloat3D(p.X, p.Y, p.Z);

                        // The intersection point is reported in axis values: mesh space to world
                        // space by the matrix, then back through each bound axis.
                        p = B.Vector3.Transform(m_meshOverStatus.IntersectionPoint, worldMatrix);
                        e.IntersectionPointAxisValues = new PointDouble3D(m_XAxis.World3DCoordToValue(p.X), m_YAxis.World3DCoordToValue(p.Y), m_ZAxis.World3DCoordToValue(p.Z));

                        // The handler is invoked through the manager's SafelyCallMethod with the
                        // sender and the arguments as its parameters.
                        m_iReManager.SafelyCallMethod(m_TriangleTraced_Event, new object[] { this, e });
                    }

                }
            }
            // The result of the base hit test is returned whether or not a trace event was raised.
            return modelSpaceMouseRayIntersection;
        }

        #endregion MeshModelItem overrides

    }

    #endregion MeshModel

}
