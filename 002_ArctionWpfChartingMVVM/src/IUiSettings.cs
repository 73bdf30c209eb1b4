/*
 * Pairs applying a UiSettingsState with checking whether that state differs.
 */
namespace Arction.Wpf.ChartingMVVM
{
	internal interface IUiSettings
	{
		void ApplySettings(UiSettingsState settings);
		bool SettingsChanged(UiSettingsState settings);
	}
}
