/*
 * Puts a GDI+ metafile on the Windows clipboard as an enhanced metafile through Win32 calls.
 * CopyMetafileToClipboard takes the metafile's EMF handle, makes a separate copy and gives that
 * copy to the clipboard under the owner window passed in. It reports success only when the
 * clipboard stores that exact handle. The clipboard steps must run in the order open, empty, set
 * data, close.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Arction.WinForms.Charting
{
	/// <summary>
	/// Class for copying metafile to clipboard.
	/// </summary>
	internal class MetafileClipboard
	{
        #region Pinvoke stuff for clipboard operations

        //
        // Windows API calls
        //

        [DllImport("User32.dll")]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);

        [DllImport("User32.dll")]
        private static extern bool EmptyClipboard();

        [DllImport("User32.dll")]
        private static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

        [DllImport("User32.dll")]
        private static extern bool CloseClipboard();

        [DllImport("gdi32.dll")]
        private static extern IntPtr CopyEnhMetaFile(IntPtr iHandle, IntPtr hemfNew);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr hemf);

        //
        // GDI+ dll imports.
        //

        [DllImport("gdiplus.dll")]
        private static extern uint GdipEmfToWmfBits(IntPtr hemf, uint cbData16, byte[] pData16, int iMapMode, EmfToWmfBitsFlags eFlags);

        #endregion 

        /// <summary>
        /// Copies meta file to clipboard.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="mf"></param>
        /// <returns></returns>
        public static bool CopyMetafileToClipboard(IntPtr hWnd, Metafile mf)
		{
			bool success = false;

			// After this call the Metafile object can no longer be used for drawing, and the
			// returned handle has to be deleted, which happens below.
			IntPtr h      = mf.GetHenhmetafile();

			if (!h.Equals(new IntPtr(0))) // Meta file handle was created
			{
                // On success the clipboard takes ownership of the handle passed to
                // SetClipboardData, so a copy is passed and the original handle is freed here.
                IntPtr hEmfToClipboard = CopyEnhMetaFile(h, new IntPtr(0));
	
				if (!hEmfToClipboard.Equals(new IntPtr(0)))
				{
					if (OpenClipboard(hWnd))
					{
						// EmptyClipboard also makes the window that opened the clipboard its owner
						// before the new data is set.
						if (EmptyClipboard())
						{
							IntPtr hRes = SetClipboardData(CF_ENHMETAFILE, hEmfToClipboard);

							// SetClipboardData returns the handle it stored, so equality with the
							// copy confirms that the clipboard accepted it.
							success = hRes.Equals(hEmfToClipboard);
						}

						// The clipboard is closed even when emptying fails, so other applications
						// can open it again.
						CloseClipboard();
					}
				}

                // Frees the handle taken from the Metafile on every path where that handle was
                // non-zero.
                DeleteEnhMetaFile(h);
			}
			return success;
		}

        //
        // Mapping modes
        //
        private static int MM_TEXT = 1;
        private static int MM_LOMETRIC = 2;
        private static int MM_HIMETRIC = 3;
        private static int MM_LOENGLISH = 4;
        private static int MM_HIENGLISH = 5;
        private static int MM_TWIPS = 6;
        private static int MM_ISOTROPIC = 7;
        private static int MM_ANISOTROPIC = 8;

        //
        // Clipboard formats
        //
        private static uint CF_TEXT = 1u;
        private static uint CF_BITMAP = 2u;
        private static uint CF_METAFILEPICT = 3u;
        private static uint CF_SYLK = 4u;
        private static uint CF_DIF = 5u;
        private static uint CF_TIFF = 6u;
        private static uint CF_OEMTEXT = 7u;
        private static uint CF_DIB = 8u;
        private static uint CF_PALETTE = 9u;
        private static uint CF_PENDATA = 10u;
        private static uint CF_RIFF = 11u;
        private static uint CF_WAVE = 12u;
        private static uint CF_UNICODETEXT = 13u;
        /// <summary>
        /// The standard Win32 identifier for the enhanced metafile format, and the format passed to
        /// SetClipboardData.
        /// </summary>
        private static uint CF_ENHMETAFILE = 14u;

        /// <summary>
        /// Flag values for GdipEmfToWmfBits, which converts EMF records into WMF bits.
        /// </summary>
        private enum EmfToWmfBitsFlags : int
        {
            EmfToWmfBitsFlagsDefault = 0,
            EmfToWmfBitsFlagsEmbedEmf = 1,
            EmfToWmfBitsFlagsIncludePlaceable = 2,
            EmfToWmfBitsFlagsNoXORClip = 4
        }
    }
}
