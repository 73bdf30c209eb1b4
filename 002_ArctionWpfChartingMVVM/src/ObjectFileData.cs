/*
 * Exposes the rendering engine's ObjectFileDataBase in this namespace, passing the count straight
 * to its constructor.
 */
namespace Arction.Wpf.ChartingMVVM
{
    public class ObjectFileData : Arction.RenderingEngine.ObjectFileDataBase
    {
        public ObjectFileData(int count) : base(count)
        {
        }

    }    
}
