/*
 * Handler signature for events carrying a ReplaceRangeEventArgs and sender.
 */
namespace Zalbezo.Common.DataTypes.Graphics
{
    public delegate void ReplaceRangEventHandler(object sender, ReplaceRangeEventArgs e);
}
