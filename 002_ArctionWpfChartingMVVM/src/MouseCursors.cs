/*
 * Supplies the mouse cursors used by the chart. Twelve custom cursors are loaded from resources
 * embedded in the executing assembly, and the other properties pass WPF's stock `Cursors` through
 * or return null. The static constructor builds each custom cursor once, through `MakeCursor`,
 * when the type is first touched, and stores it in a static readonly field. The matching property
 * then returns that same instance to every caller. A resource that is absent or fails to load
 * leaves its field null, so that property returns null too.
 */
namespace Arction.Wpf.ChartingMVVM
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Input;

    /// <summary>
    /// LightningChart specific mouse cursors.
    /// </summary>
    [Description("LightningChart specific mouse cursors.")]
    public class MouseCursors
    {
        #region Data, private

        /// <summary>
        /// These twelve fields are assigned only in the static constructor and cannot change
        /// afterwards. Each holds either a loaded cursor or null when its resource could not be
        /// found or read.
        /// </summary>
        private static readonly System.Windows.Input.Cursor m_cursorDragDrop;
        private static readonly System.Windows.Input.Cursor m_cursorDragDropAdd;
        private static readonly System.Windows.Input.Cursor m_cursorZoomX;
        private static readonly System.Windows.Input.Cursor m_cursorZoomY;
        private static readonly System.Windows.Input.Cursor m_cursorZoomXY;
        private static readonly System.Windows.Input.Cursor m_cursorPan;
        private static readonly System.Windows.Input.Cursor m_cursorPanX;
        private static readonly System.Windows.Input.Cursor m_cursorPanY;
        private static readonly System.Windows.Input.Cursor m_cursorRotate;
        private static readonly System.Windows.Input.Cursor m_cursorVSplit;
        private static readonly System.Windows.Input.Cursor m_cursorHSplit;
        /// <summary>
        /// Unlike the drag, zoom, pan, rotate and split fields above, this one backs a property
        /// named for 3D scrolling, but it is loaded in the same way.
        /// </summary>
        private static readonly System.Windows.Input.Cursor m_cursorScroll3D;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes the <see cref="MouseCursors"/> class.
        /// </summary>
        static MouseCursors()
        {
            // Each manifest resource name is built as this namespace followed by a suffix.
            // `GetManifestResourceStream` matches names exactly, so the cursor files have to be
            // embedded under this namespace prefix or the lookup yields null.
            string strPrefix = typeof(LightningChart).Namespace;

            // The suffix for each cursor comes from `ryehn.relyo` with the number shown. Each load
            // is independent: `MakeCursor` catches its own exceptions, so one bad resource leaves
            // only its own field null and the remaining cursors still load.
            m_cursorDragDrop = MakeCursor(strPrefix + ryehn.relyo(4343));
            m_cursorDragDropAdd = MakeCursor(strPrefix + ryehn.relyo(4303));
            m_cursorZoomX = MakeCursor(strPrefix + ryehn.relyo(4260));
            m_cursorZoomY = MakeCursor(strPrefix + ryehn.relyo(4287));
            m_cursorZoomXY = MakeCursor(strPrefix + ryehn.relyo(4234));
            m_cursorPan = MakeCursor(strPrefix + ryehn.relyo(4452));
            m_cursorPanX = MakeCursor(strPrefix + ryehn.relyo(4465));
            m_cursorPanY = MakeCursor(strPrefix + ryehn.relyo(4429));
            m_cursorRotate = MakeCursor(strPrefix + ryehn.relyo(4441));
            m_cursorVSplit = MakeCursor(strPrefix + ryehn.relyo(4401));
            m_cursorHSplit = MakeCursor(strPrefix + ryehn.relyo(4363));
            // This is the last custom cursor; once the constructor finishes, the set of cursor
            // instances never changes for the life of the process.
            m_cursorScroll3D = MakeCursor(strPrefix + ryehn.relyo(4581));
        }
        #endregion


        #region DragDrop

        /// <summary>
        /// Drag'n'drop cursor.
        /// </summary>
        [Description("Drag'n'drop cursor.")]
        public static System.Windows.Input.Cursor DragDrop
        {
            get
            {
                // Returns the cached field, so all callers share one `Cursor` object rather than
                // each getting a new one.
                return m_cursorDragDrop;
            }
        }
        #endregion

        #region DragDropAdd

        /// <summary>
        /// Drag'n'drop cursor with plus sign.
        /// </summary>
        [Description("Drag'n'drop cursor with plus sign.")]
        public static System.Windows.Input.Cursor DragDropAdd
        {
            get
            {
                return m_cursorDragDropAdd;
            }
        }
        #endregion

        #region Cross

        /// <summary>
        /// Cross.
        /// </summary>
        [Description("Cross.")]
        public static System.Windows.Input.Cursor Cross
        {
            get
            {
                // Not a custom resource; it passes through WPF's built-in cross cursor.
                return Cursors.Cross;
            }
        }
        #endregion

        #region ScrNS

        /// <summary>
        /// ScrollNS.
        /// </summary>
        [Description("ScrollNS.")]
        public static System.Windows.Input.Cursor ScrollNS
        {
            get
            {
                // Returns WPF's `SizeNS`, the same cursor the `SizeNS` property returns, so both
                // names give an identical object.
                return Cursors.SizeNS;
            }
        }
        #endregion

        #region SizeWE

        /// <summary>
        /// SizeWE.
        /// </summary>
        [Description("SizeWE.")]
        public static System.Windows.Input.Cursor SizeWE
        {
            get
            {
                // WPF's horizontal two-way resize cursor.
                return Cursors.SizeWE;
            }
        }
        #endregion

        #region SizeNS

        /// <summary>
        /// SizeNS.
        /// </summary>
        [Description("SizeNS.")]
        public static System.Windows.Input.Cursor SizeNS
        {
            get
            {
                return Cursors.SizeNS;
            }
        }
        #endregion

        #region SizeNESW

        /// <summary>
        /// SizeNESW.
        /// </summary>
        [Description("SizeNESW.")]
        public static System.Windows.Input.Cursor SizeNESW
        {
            get
            {
                // WPF's diagonal resize cursor running from north-east to south-west.
                return Cursors.SizeNESW;
            }
        }
        #endregion

        #region SizeNWSE

        /// <summary>
        /// SizeNWSE.
        /// </summary>
        [Description("SizeNWSE.")]
        public static Cursor SizeNWSE
        {
            get
            {
                // WPF's diagonal resize cursor running from north-west to south-east.
                return Cursors.SizeNWSE;
            }
        }
        #endregion

        #region NoMoveHoriz

        /// <summary>
        /// NoMoveHoriz.
        /// </summary>
        [Description("NoMoveHoriz.")]
        public static System.Windows.Input.Cursor NoMoveHoriz
        {
            get
            {
                // Maps to WPF's `ScrollWE`, not to a size cursor.
                return Cursors.ScrollWE;
            }
        }
        #endregion

        #region No

        /// <summary>
        /// No.
        /// </summary>
        [Description("No.")]
        public static System.Windows.Input.Cursor No
        {
            get
            {
                // WPF's "not allowed" cursor.
                return Cursors.No;
            }
        }
        #endregion

        #region VSplit

        /// <summary>
        /// VSplit cursor.
        /// </summary>
        [Description("VSplit cursor.")]
        public static System.Windows.Input.Cursor VSplit
        {
            get
            {
                // Custom cursor loaded from the embedded resource; null if that resource did not
                // load.
                return m_cursorVSplit;
            }
        }
        #endregion

        #region HSplit

        /// <summary>
        /// HSplit cursor.
        /// </summary>
        [Description("HSplit cursor.")]
        public static System.Windows.Input.Cursor HSplit
        {
            get
            {
                return m_cursorHSplit;
            }
        }
        #endregion

        #region Default

        /// <summary>
        /// Default cursor.
        /// </summary>
        [Description("Default cursor.")]
        public static System.Windows.Input.Cursor Default
        {
            get
            {
                // Returns null rather than a `Cursor` instance. In WPF a null `Cursor` value sets
                // no override of its own, so the cursor falls back to whatever applies from the
                // parent or the system.
                return null;
            }
        }
        #endregion

        #region Hand

        /// <summary>
        /// Hand.
        /// </summary>
        [Description("Hand.")]
        public static Cursor Hand
        {
            get
            {
                // WPF's hand cursor.
                return Cursors.Hand;
            }
        }
        #endregion

        #region ZoomX

        /// <summary>
        /// Zoom in X dimension.
        /// </summary>
        [Description("Zoom in X dimension.")]
        public static System.Windows.Input.Cursor ZoomX
        {
            get
            {
                // Custom zoom cursor for the X dimension; null if its resource was not loaded.
                return m_cursorZoomX;
            }
        }
        #endregion

        #region ZoomY

        /// <summary>
        /// Zoom in Y dimension.
        /// </summary>
        [Description("Zoom in Y dimension.")]
        public static Cursor ZoomY
        {
            get
            {
                return m_cursorZoomY;
            }
        }
        #endregion

        #region ZoomXY

        /// <summary>
        /// Zoom in bot X and Y dimension.
        /// </summary>
        [Description("Zoom in bot X and Y dimension.")]
        public static System.Windows.Input.Cursor ZoomXY
        {
            get
            {
                return m_cursorZoomXY;
            }
        }
        #endregion

        #region Pan

        /// <summary>
        /// Pan cursor.
        /// </summary>
        [Description("Pan cursor.")]
        public static System.Windows.Input.Cursor Pan
        {
            get
            {
                // Custom pan cursor for both directions; `PanX` and `PanY` below hold the
                // single-axis variants.
                return m_cursorPan;
            }
        }
        #endregion

        #region PanX

        /// <summary>
        /// Pan X cursor.
        /// </summary>
        [Description("Pan Y cursor.")]
        public static System.Windows.Input.Cursor PanX
        {
            get
            {
                return m_cursorPanX;
            }
        }
        #endregion

        #region PanY

        /// <summary>
        /// Pan Y cursor.
        /// </summary>
        [Description("Pan Y cursor.")]
        public static System.Windows.Input.Cursor PanY
        {
            get
            {
                return m_cursorPanY;
            }
        }
        #endregion

        #region Rotate

        /// <summary>
        /// Rotation cursor.
        /// </summary>
        [Description("Rotation cursor.")]
        public static System.Windows.Input.Cursor Rotate
        {
            get
            {
                // Custom rotation cursor; null if its resource was not loaded.
                return m_cursorRotate;
            }
        }
        #endregion

        #region Scroll3D

        /// <summary>
        /// 3D scrolling cursor.
        /// </summary>
        [Description("3D scrolling cursor.")]
        public static System.Windows.Input.Cursor Scroll3D
        {
            get
            {
                // Custom cursor, cached like the others.
                return m_cursorScroll3D;
            }
        }
        #endregion

        #region SizeAll

        /// <summary>
        /// SizeAll cursor. Used for round view angle dragging.
        /// </summary>
        [Description("SizeAll cursor. Used for round view angle dragging.")]
        public static System.Windows.Input.Cursor SizeAll
        {
            get
            {
                // WPF's four-way `SizeAll` cursor, not a custom resource.
                return Cursors.SizeAll;
            }
        }
        #endregion

        #region MakeCursor

        /// <summary>
        /// Makes WPF cursor.
        /// </summary>
        /// <param name="strResource">Resource name for the cursor.</param>
        /// <returns>WPF cursor.</returns>
        private static System.Windows.Input.Cursor MakeCursor(string strResource)
        {
            // Stays null unless a stream is found and a `Cursor` is built from it, so every
            // failure path ends in a null return.
            Cursor cursorReturnCursor = null;

            // Resources are read from the assembly that contains this code, not from the calling
            // application, so the cursor files must be embedded in this library.
            System.Reflection.Assembly wholeAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            string[] resources = null;
            // Any exception thrown during lookup or cursor construction is caught and ignored. The
            // result then stays null, and the static constructor goes on to load the remaining
            // cursors.
            try
            {
                resources = wholeAssembly.GetManifestResourceNames();
                // Returns null without throwing when no resource has exactly this name, which is
                // the usual outcome of a wrong prefix or suffix.
                Stream fs = wholeAssembly.GetManifestResourceStream(strResource);

                // A missing resource skips construction and falls through to return null.
                if (fs != null)
                {
                    // WPF's `Cursor(Stream)` constructor reads the cursor data from the stream.
                    // The stream is closed only after that construction has run.
                    cursorReturnCursor = new Cursor(fs);
                    fs.Close();
                }
            }
            catch (Exception)
            { }

            // The caller receives either a usable cursor or null, never an exception; the static
            // constructor stores this value as is.
            return cursorReturnCursor;
        }
        #endregion
    }
}
