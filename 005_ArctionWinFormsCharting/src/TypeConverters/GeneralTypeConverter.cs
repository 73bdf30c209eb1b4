/*
 * Type converter that exposes an object's properties sorted by name and converts objects to and
 * from byte arrays. Byte array conversion goes through TreeBinarySerializer. SerializeToBytes
 * writes the object's item data set into a memory stream and copies it out. DeserializeFromBytes
 * reads an item data set back from the bytes and rebuilds an object from it. Other conversions
 * fall back to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Globalization;
using System.Reflection;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Serialization;

namespace Arction.WinForms.Charting.TypeConverters
{
	/// <summary>
	/// General type converter.
	/// </summary>
	/// <noexclude/>
	[Serializable]
	[Description("General type converter.")]
	public class GeneralTypeConverter : TypeConverter
	{
		/// <summary /> 
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
		   Attribute[] attributes)
		{
			// The runtime type of value is read here, so value must not be null.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value.GetType(), attributes);
			// Sorting with an empty name list orders every property alphabetically by name.
			return properties.Sort(new string[0]);
		}

		/// <summary /> 
		public override Boolean GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary /> 
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value == null)
				return null;

			// Only byte arrays are handled here; the result is the object rebuilt by
			// DeserializeFromBytes.
			if (value is Byte[])
			{
				return DeserializeFromBytes(context, culture, value, typeof(object));
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary /> 
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Serialization must yield at least one byte; a null or empty result throws
			// NotSupportedException.
			if (destinationType == typeof(Byte[]))
			{
				Byte[] data = SerializeToBytes(context, culture, value, destinationType);
				if (data == null || data.Length == 0)
				{
					throw new NotSupportedException(eexkz.snhnm(62687));
				}
				return data;
			}
			// A byte array value is deserialized whatever the destination type, and the rebuilt
			// object is returned as is.
			if (value is Byte[])
			{
				return DeserializeFromBytes(context, culture, value, destinationType);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		object DeserializeFromBytes(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			TreeBinarySerializer treeBinarySerializer = new TreeBinarySerializer();
			treeBinarySerializer.SerializationSelection = TreeBinarySerializer.eeymf.lrwrq;
			MemoryStream memoryStream = new MemoryStream(value as Byte[]);
			object ret = TreeBinarySerializer.argha(TreeBinarySerializer.ItemDataSet.hpwmp(memoryStream));
			memoryStream.Dispose();
			treeBinarySerializer.Dispose();
			return ret;
		}

		Byte[] SerializeToBytes(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			TreeBinarySerializer treeBinarySerializer = new TreeBinarySerializer();
			treeBinarySerializer.SerializationSelection = TreeBinarySerializer.eeymf.lrwrq;
			TreeBinarySerializer.ItemDataSet itemDataSet = treeBinarySerializer.arggx(value);
			MemoryStream ms = new MemoryStream();
			itemDataSet.hpwmo(ms);
			// Rewind before copying, because writing leaves the stream position at the end.
			ms.Position = 0;
			Byte[] xmlArray = new Byte[ms.Length];
			// One Read is enough, since a MemoryStream returns all of the requested bytes it
			// holds.
			ms.Read(xmlArray, 0, (int)ms.Length);
			ms.Dispose();
			treeBinarySerializer.Dispose();
			return xmlArray;
		}

		/// <summary /> 
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			bool baseRet = base.CanConvertFrom(context, sourceType);

			// Byte arrays are accepted in addition to whatever the base converter supports.
			if (sourceType == typeof(Byte[])) return true;

			return baseRet;
		}

		/// <summary /> 
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			bool baseRet = base.CanConvertTo(context, destinationType);

			if (destinationType == typeof(Byte[])) return true;

			return baseRet;
		}

		/// <summary>
		/// Calls to this method are kept only where DEBUG_LAUNCH_ON_CASES is defined, and then they
		/// launch the debugger.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG_LAUNCH_ON_CASES")]
		void CONDITIONAL_REMOVE_CASES()
		{
			System.Diagnostics.Debugger.Launch();
		}
	}
}
