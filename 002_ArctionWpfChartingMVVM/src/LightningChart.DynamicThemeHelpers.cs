/*
 * Supplies chart background images and palette-step copies. Built-in dynamic backgrounds are
 * loaded as bitmaps from the executing assembly's embedded resources, while the custom choice
 * returns the custom theme's image. A new palette step keeps the source's maximum value and takes
 * its colour through a shared chart tool.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Arction.Wpf.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Each built-in value supplies a resource-name fragment. Custom returns the custom theme's
		/// image, and any other value yields null.
		/// </summary>
		BitmapFrame GetDynamicBackgroundImage(DynamicBackgroundImage img)
		{
			if (img == DynamicBackgroundImage.BrickWall)
			{
				return GetBitmapFrame(StringTable.Get(27798));
			}
			if (img == DynamicBackgroundImage.Magma)
			{
				return GetBitmapFrame(StringTable.Get(27804));
			}
			if (img == DynamicBackgroundImage.TurquoiseHexagon)
			{
				return GetBitmapFrame(StringTable.Get(28006));
			}
			if (img == DynamicBackgroundImage.Auroras)
			{
				return GetBitmapFrame(StringTable.Get(28021));
			}
			if (img == DynamicBackgroundImage.BrushedMetal)
			{
				return GetBitmapFrame(StringTable.Get(28025));
			}
			if (img == DynamicBackgroundImage.Paper)
			{
				return GetBitmapFrame(StringTable.Get(27979));
			}
			if (img == DynamicBackgroundImage.RedCarbon)
			{
				return GetBitmapFrame(StringTable.Get(27989));
			}
			if (img == DynamicBackgroundImage.WorldCyberSpace)
			{
				return GetBitmapFrame(StringTable.Get(27994));
			}

			if (img == DynamicBackgroundImage.Custom)
			{
				return m_CustomDynamicTheme.CustomDynamicBackgroundImage;
			}

			return null;
		}
	
		BitmapFrame GetBitmapFrame(string picture)
		{
			string path = "";
			Assembly assembly = Assembly.GetExecutingAssembly();
			// The first name containing the fragment wins, so a fragment shared by several names
			// picks whichever the assembly lists first.
			foreach(string x in assembly.GetManifestResourceNames())
			{
				if (x.Contains(picture))
				{
					path = x;
					break;
				}
			}

			using (Stream stream = assembly.GetManifestResourceStream(path))
			{
				// OnLoad decodes the whole image before the stream is disposed, so the returned
				// frame does not depend on the closed stream.
				return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);	
			}
		}
	
		PaletteStep CopyStep(PaletteStep from)
		{
			PaletteStep Step = new PaletteStep();
			Step.m_dMaxValue = from.m_dMaxValue;
			// The source's Kfxyz goes to the chart tool, which receives the new step's Kfxyz and
			// m_colorUI by reference.
			ChartTools.CalcColorXYZ(ref Step.Kfxyz, from.Kfxyz, ref Step.m_colorUI);
			return Step;
		}
	}
}
