using System.Windows;

namespace Zalbezo.Common.WPF.Helpers
{
	public static class WindowHelper
	{
		/// <summary>
		/// Делает окно поверх всех и фокусквает на нем
		/// Также убирается свойство свернутость окна, чтобы оно появилось на рабочем столе в случае, если пользователь оставил
		/// окно свернутыи
		/// </summary>
		/// <param name="wnd"></param>
		public static void BringToForeground(this Window wnd)
		{
			// A minimised or hidden window is shown and restored first, because Activate alone
			// does not bring it back on screen.
			if (wnd.WindowState == WindowState.Minimized
				|| wnd.Visibility == Visibility.Hidden)
			{
				wnd.Show();
				wnd.WindowState = WindowState.Normal;
			}
			wnd.Activate();
			// Setting Topmost on and then off brings the window above the others without leaving
			// it pinned on top.
			wnd.Topmost = true;
			wnd.Topmost = false;
			wnd.Focus();
		}
	}
}
