/*
 * Converts Int32 property values for display, showing -1 as the "(自動)" label and turning that
 * label or an empty string back into -1. Other text goes through Int32.Parse with the current
 * culture, whose exceptions reach the caller.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.BarCode.ValueType
{
	/// <summary>
	/// 型コンバートを行います。「-1」を「(自動)」に変更します。
	/// </summary>
	public	class	NumberConverterAuto : Int32Converter
	{
		private const string Auto = "(自動)";
		
		/// <summary>
		/// 自動の場合は"(自動)"を返却します。
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Only the exact value -1 gets the label; other numbers use their plain ToString
				// form.
				if ((int)value == -1)
				{
					return Auto;
				}
				else
				{
					return value.ToString();
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		
		/// <summary>
		/// "(自動)"が入力された場合は「-1」を、それ以外はInt32型に変換して返却します。
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if ((value.ToString() == Auto) || (value.ToString() == ""))
			{
				return -1;
			}
			else
			{
				return Int32.Parse(value.ToString(), System.Globalization.CultureInfo.CurrentCulture);
			}
		}
	}
}
