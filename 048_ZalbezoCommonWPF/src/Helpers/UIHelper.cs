/*
 * Builds transparent grids split into equal rows and columns. It also searches a visual tree
 * depth-first for a descendant of a given type and, optionally, a given name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalbezo.Common.WPF.Helpers
{
	public class UIHelper
	{
		public static Grid CreateDynamicGrid(int nRows, int nColumns)
		{
			var gWidth = new Grid()
			{
				Background = new SolidColorBrush(Colors.Transparent),
				HorizontalAlignment = HorizontalAlignment.Stretch,
				VerticalAlignment = VerticalAlignment.Stretch
			};

			for (var r = 0; r < nRows; r++)
			{
				// Each row gets 1/nRows of a star, so the rows share the height equally; 4 rows
				// get 0.25* each. With zero rows, the grid keeps its single implicit row.
				var rDefinition = new RowDefinition()
				{
					Height = new GridLength(1.0 / nRows, GridUnitType.Star)
				};
				gWidth.RowDefinitions.Add(rDefinition);
			}

			for (var c = 0; c < nColumns; c++)
			{
				var cDefinition = new ColumnDefinition()
				{
					Width = new GridLength(1.0 / nColumns, GridUnitType.Star)
				};
				gWidth.ColumnDefinitions.Add(cDefinition);
			}

			return gWidth;
		}

		public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
		{
			// A null parent, or no match, gives null. With an empty childName, the first T found
			// in depth-first order is returned.
			if (parent == null) return default(T);

			var foundChild = default(T);

			var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			for (var i = 0; i < childrenCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				// A child that is not a T is searched recursively, and the first match found below
				// it ends the loop.
				if (child as T is null)
				{
					foundChild = FindChild<T>(child, childName);

					if (foundChild != null) break;
				}
				else if (!string.IsNullOrEmpty(childName))
				{
					var frameworkElement = child as FrameworkElement;

					// A T child with a different name is passed over without searching its own
					// children.
					if (frameworkElement == null || frameworkElement.Name != childName) continue;
					foundChild = (T)child;
					break;
				}
				else
				{
					foundChild = (T)child;
					break;
				}
			}

			return foundChild;
		}
	}
}
