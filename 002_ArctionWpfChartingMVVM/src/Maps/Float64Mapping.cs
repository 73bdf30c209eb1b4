namespace Arction.Wpf.ChartingMVVM.Maps
{
}
