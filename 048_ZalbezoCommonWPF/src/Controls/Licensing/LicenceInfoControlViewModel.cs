/*
 * Builds a readable licence summary by reflecting over the public properties of a licence object
 * and listing the ones marked for display, one "label: value" line each. Each value is formatted
 * according to the format type on its property's attribute, and the finished text is published
 * through LicenceInformation.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Text;
using Zalbezo.Common.Services.Licensing.Enums;
using Zalbezo.Common.Services.Licensing.Models;
using Zalbezo.Common.ViewModels.Base;

namespace Zalbezo.Common.WPF.Controls.Licensing;

public class LicenceInfoControlViewModel : BaseViewModel
{
	#region Format Types

	private string DateFormat { get; }

	private string DateTimeFormat { get; }

	#endregion

	#region Properties

	private string _licenceInformation;

	public string LicenceInformation
	{
		get => _licenceInformation;
		set
		{
			if (string.Equals(_licenceInformation, value, StringComparison.Ordinal))
				return;
			_licenceInformation = value;
			OnPropertyChanged();
		}
	}

	#endregion

	#region Methods

	public void ShowLicenceInfo(LicenseEntity license)
	{
		// Passes an empty extra text, so nothing is appended after the property lines.
		ShowLicenceInfo(license, string.Empty);
	}

	private void ShowLicenceInfo(LicenseEntity license, string additionalInfo)
	{
		try
		{
			var licenceInformationBuilder = new StringBuilder(512);

			// Uses the runtime type of license, so properties declared on a derived licence type
			// are included as well.
			var licenceAttributes = license.GetType().GetProperties();
			foreach (var licenceAttribute in licenceAttributes)
				try
				{
					// Skips properties that lack the attribute or have ShowInLicenceInfo set to
					// false; attributeInfo is used only after this check passes.
					if (!(Attribute.GetCustomAttribute(licenceAttribute,
						    typeof(ShowInLicenceInfoAttribute)) is ShowInLicenceInfoAttribute
					    attributeInfo &&
					    attributeInfo.ShowInLicenceInfo))
						continue;

					var value = licenceAttribute.GetValue(license);
					licenceInformationBuilder.Append(attributeInfo.DisplayAs);
					licenceInformationBuilder.Append(": ");
					// A null value still produces the label, ": " and the line break, with no
					// value text between them.
					if (value != null)
					{
						var text = value.ToString();
						switch (attributeInfo.DataFormatType)
						{

							case FormatType.DateFormat:
								// Applies only when the property type is exactly DateTime and a
								// format is set; in every other case the plain ToString text is
								// kept.
								if (licenceAttribute.PropertyType == typeof(DateTime) && !string.IsNullOrWhiteSpace(DateFormat))
									text = ((DateTime)value).ToString(DateFormat);
								break;

							case FormatType.DateTimeFormat:
								if (licenceAttribute.PropertyType == typeof(DateTime) && !string.IsNullOrWhiteSpace(DateTimeFormat))
									text = ((DateTime)value).ToString(DateTimeFormat);
								break;

							case FormatType.EnumDescription:
								// Example: an enum value whose field carries [Description("Full")]
								// is shown as Full; without that attribute its ToString text is
								// used, and a value with no matching name (GetName returns null)
								// keeps ToString as well.
								var enumDescription = Enum.GetName(licenceAttribute.PropertyType, value);
								if (enumDescription != null)
								{
									var fieldInfo = licenceAttribute.PropertyType.GetField(enumDescription);

									var descAttribute = Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;
									text = descAttribute != null ? descAttribute.Description : value.ToString();
								}
								break;

							case FormatType.Integer:
								if (licenceAttribute.PropertyType == typeof(int) && !string.IsNullOrWhiteSpace(DateTimeFormat))
									text = ((int)value).ToString(DateTimeFormat);
								break;

							// ReSharper disable once RedundantCaseLabel
							case FormatType.Undefined:
								break;

							default:
								// The inner catch swallows this exception, so the entry is left as
								// its label and ": " with no line break after it.
								throw new ArgumentOutOfRangeException();
						}
						licenceInformationBuilder.Append(text);
					}

					licenceInformationBuilder.Append("\r\n");
				}
				catch
				{
					// ignored
				}

			if (!string.IsNullOrWhiteSpace(additionalInfo))
				licenceInformationBuilder.Append(additionalInfo.Trim());

			LicenceInformation = licenceInformationBuilder.ToString();
		}
		catch (Exception e)
		{
			// Failures outside the per-property catch, such as GetType on a null license, replace
			// the whole text with the exception message.
			LicenceInformation = e.Message;
		}
	}

	#endregion
}
