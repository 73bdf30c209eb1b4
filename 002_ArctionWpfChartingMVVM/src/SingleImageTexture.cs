using Arction.RenderingEngine;
using System;
using System.Drawing;

namespace Arction.Wpf.ChartingMVVM
{
  /// <summary>
  /// Utility texture class for single image
  /// </summary>
  class SingleImageTexture : TextureUVBase
  {
    internal Image SourceImage;
    public SingleImageTexture(Image image) { SourceImage = image; }

    public override TextureUVBase ShallowCopy()
    {
      // Copying is refused outright, so any caller that shallow-copies textures must not be given
      // this type.
      throw new NotSupportedException();
    }
  }
}
