/*
 * Color mapping schemes for images, numbered 0 to 3.
 */
namespace Zalbezo.Common.DataTypes.Graphics
{
    public enum ImageMappingType
    {
        Rainbow = 0,
        Terrain = 1,
        Natural = 2,
        GreenAreas = 3
    }
}
