/*
 * Adds a generic ToString extension that returns the Description attribute text of an enum value.
 * Input that is not an enum, or a value whose member has no such attribute, yields an empty
 * string.
 */
using System;
using System.Linq;

namespace Arction.WinForms.Charting
{
   public static class SharedExtensions
   {
		/// <summary>
		/// Get description of an enum value.
		/// </summary>
		public static string ToString<T>(this T e) where T : IConvertible
		{
			if (e is Enum)
			{
				Type type = e.GetType();
				foreach (object obj in Enum.GetValues(type))
				{
					int val = Convert.ToInt32(obj, System.Globalization.CultureInfo.InvariantCulture);
					// Both sides are compared as Int32 using the invariant culture.
					if (val == e.ToInt32(System.Globalization.CultureInfo.InvariantCulture))
					{
						var memInfo = type.GetMember(type.GetEnumName(val));
						var descriptionAttribute = memInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false).FirstOrDefault() as System.ComponentModel.DescriptionAttribute;
						if (descriptionAttribute != null)
							return descriptionAttribute.Description;
					}
				}
			}
			// A matching member without a DescriptionAttribute also ends up here.
			return "";
		}
	}
}
