using Arction.RenderingEngine;
using Arction.RenderingDefinitions;
namespace Arction.Wpf.ChartingMVVM
{
}
