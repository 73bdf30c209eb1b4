/*
 * Wraps a System.Drawing Image as a rendering-engine texture object, storing the image reference
 * for later use.
 */
using System.Drawing;

namespace Arction.WinForms.Charting.__Internal
{
    internal class WICScalablePicture : Arction.RenderingEngine.TextureUVBase
    {
        internal Image Image;

        public WICScalablePicture(Image image)
        {
            Image = image;
        }
    }
}
