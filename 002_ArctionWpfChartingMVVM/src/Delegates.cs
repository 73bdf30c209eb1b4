/*
 * SenderEventHandler has EventHandler's signature but is a distinct type, so an EventHandler
 * instance can't be assigned to it directly.
 */
using System;
using SharpDX;

namespace Arction.Wpf.ChartingMVVM
{
    internal delegate void VoidHandler();
    internal delegate void SenderEventHandler(object sender, EventArgs e);
}
