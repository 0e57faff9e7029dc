/*
 * Base converter for option objects. It accepts strings as a source, converts to string with the
 * value's ToString, and reports properties as supported so a property grid can expand the object.
 * Subclasses supply ConvertFrom.
 */
using System;
using System.ComponentModel;
using System.Globalization;


namespace GrapeCity.BarCode.ValueType
{
	public class TypeConverterBase: TypeConverter 
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{
			if (destinationType == typeof(string)) 
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string)) 
			{
				// The result is the form the option's string constructor parses.
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}

}
