/*
 * Resolves a dynamic background choice to an image, and copies palette steps. GetDynamicBackgound
 * maps each built-in background kind to a resource-name fragment fetched from StringResources by
 * number. It then hands that fragment to DynamicBackgroundImages, which scans the executing
 * assembly's embedded resources for the first name containing it and loads that resource as an
 * image. The Custom kind instead returns the image held by m_CustomDynamicTheme. CopyChart builds
 * a fresh PaletteStep from an existing one.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.LineSeries;
using Arction.WinForms.Charting.PointLineSeries;
using Arction.WinForms.Charting.Views;
using System.Windows.Media.Media3D;
using System.Windows.Forms.VisualStyles;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Maps;
using System.Reflection;
using System.IO;
using System.Linq;
using Arction.WinForms.Charting.Markers;

namespace Arction.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Dynamic Theme Methods
        /// <summary>
        /// Use a Background Image.
        /// </summary>
        /// <param name="cMaterial">Background image kind.</param>
        /// <returns>Background image, or null if none.</returns>
        private Image GetDynamicBackgound(DynamicBackgroundImage cMaterial)
        {
            // Each built-in kind is tested in turn and at most one branch runs; the number passed
            // to GetString selects that kind's resource-name fragment.
            if (cMaterial == DynamicBackgroundImage.BrickWall)
            {
                return DynamicBackgroundImages(StringResources.GetString(49030));
            }
            else if (cMaterial == DynamicBackgroundImage.Magma)
            {
                return DynamicBackgroundImages(StringResources.GetString(49072));
            }
            else if (cMaterial == DynamicBackgroundImage.TurquoiseHexagon)
            {
                return DynamicBackgroundImages(StringResources.GetString(49078));
            }
            else if (cMaterial == DynamicBackgroundImage.Auroras)
            {
                return DynamicBackgroundImages(StringResources.GetString(49063));
            }
            else if (cMaterial == DynamicBackgroundImage.BrushedMetal)
            {
                return DynamicBackgroundImages(StringResources.GetString(49107));
            }
            else if (cMaterial == DynamicBackgroundImage.Paper)
            {
                return DynamicBackgroundImages(StringResources.GetString(49089));
            }
            else if (cMaterial == DynamicBackgroundImage.RedCarbon)
            {
                return DynamicBackgroundImages(StringResources.GetString(49095));
            }
            else if (cMaterial == DynamicBackgroundImage.WorldCyberSpace)
            {
                return DynamicBackgroundImages(StringResources.GetString(49138));
            }
            else if (cMaterial == DynamicBackgroundImage.Custom)
            {
                // Custom reads no embedded resource; the stored image is returned without loading
                // anything from the assembly.
                return m_CustomDynamicTheme.CustomDynamicBackgroundImage;
            }
            // Any kind not handled above yields null, so callers must allow for having no image.
            return null;
        }

        /// <summary>
        /// Dynamic Background Images get from Resources.
        /// </summary>
        /// <param name="pattern1">Part of the resource name to look for.</param>
        /// <returns>Image from the first matching resource, or null.</returns>
        private Image DynamicBackgroundImages(string pattern1)
        {
            string pattern = "";
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string[] resources = myAssembly.GetManifestResourceNames();
            // The test is a case-sensitive substring match, and the loop stops at the first hit,
            // so a fragment shared by several names picks whichever name is listed first.
            foreach (string resource in resources)
            {
                if (resource.Contains(pattern1))
                {
                    pattern = resource;
                    break;
                }
            }
            Stream stream = myAssembly.GetManifestResourceStream(pattern);
            if (stream != null)
            {
                // The stream is left open here, because GDI+ needs the source stream to stay open
                // for as long as the returned Image is in use.
                return Image.FromStream(stream);
            }
            return null;
        }

        /// <summary>
        /// Copy a palette step.
        /// </summary>
        /// <param name="palitra">Palette step to copy.</param>
        /// <returns>New palette step.</returns>
        private PaletteStep CopyChart(PaletteStep palitra)
        {
            PaletteStep obj = new PaletteStep();
            obj.m_dMaxValue = palitra.m_dMaxValue;
            // Fill and m_colorUI are set by ChartTools.ChartToStruct through ref arguments, with
            // palitra.Fill as the source, while m_dMaxValue is copied directly above.
            ChartTools.ChartToStruct(ref obj.Fill, palitra.Fill, ref obj.m_colorUI);
            return obj;
        }
        #endregion

    }
}
