/*
 * Binds a list of play-time editable settings to a block settings object by property name.
 * LoadSettings copies values out of the parent and SaveSettings writes them back, both through
 * reflection on the parent's runtime type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Zalbezo.CoreUtils.Interfaces;

namespace Zalbezo.CascadeProcessing
{
	public abstract class ProcessingBlockPlayTimeSettings
	{
		private ProcessingBlockSettingsBase parent;

		public List<IPlayTimeEditableBlockSetting> PlayTimeEditableSettings { get; set; }

		public ProcessingBlockPlayTimeSettings(ProcessingBlockSettingsBase parent)
		{
			this.parent = parent;
			PlayTimeEditableSettings = new List<IPlayTimeEditableBlockSetting>();
		}

		public Type GetBlockSettingsType()
		{
			return parent.GetType();
		}

		public int GetBlockId()
		{
			return parent.Id;
		}

		public void SaveSettings()
		{
			foreach (var setting in PlayTimeEditableSettings)
			{
				var prop = parent.GetType().GetProperty(setting.PropertyName);
				// A setting is written back only if the parent's runtime type has a public
				// property of that name with a setter and the setting's value is not null;
				// otherwise it is skipped without error.
				if (prop != null && setting.Value != null && prop.SetMethod != null)
				{
					prop.SetValue(parent, setting.Value);
				}
			}
		}

		public void LoadSettings()
		{
			foreach (var setting in PlayTimeEditableSettings)
			{
				var prop = parent.GetType().GetProperty(setting.PropertyName);
				if (prop != null)
				{
					setting.Value = prop.GetValue(parent);
				}
			}
		}
	}

}
