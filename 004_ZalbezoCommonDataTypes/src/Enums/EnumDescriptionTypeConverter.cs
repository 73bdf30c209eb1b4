/*
 * Converts enum values to strings using the field's Description attribute when its text is
 * nonempty, otherwise the enum name. Other target types go to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Zalbezo.Common.DataTypes.Enums
{
	/// <summary>
	/// Converts enum values to the text of their Description attribute
	/// </summary>
	public class EnumDescriptionTypeConverter : EnumConverter
	{
		public EnumDescriptionTypeConverter( Type type ) : base( type )
		{
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if ( destinationType == typeof( String ) )
			{
				if ( value != null )
				{
					// The field is found by the value's name. A null value, or a value whose name
					// is no field (such as an undefined number), gives an empty string.
					var fieldInfo = value.GetType().GetField( value.ToString() );
					if ( fieldInfo != null )
					{
						var attributes = ( DescriptionAttribute[] ) fieldInfo.GetCustomAttributes( typeof( DescriptionAttribute ), false );
						if ( attributes.Length > 0 && !String.IsNullOrEmpty( attributes[ 0 ].Description ) )
							return attributes[ 0 ].Description;
						return value.ToString();
					}
				}
				return String.Empty;
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}
	}
}
