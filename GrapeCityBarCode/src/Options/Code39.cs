/*
 * Option object for Code 39 whose one setting, FullAscii, round-trips through a comma-separated
 * string. The string constructor sets it when any part equals "full ascii" ignoring case, and
 * ToString writes "Full Ascii" or an empty string. The nested converter builds the option from
 * that string or from property values. Changes to FullAscii are reported to the owner through
 * ValueBase.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using GrapeCity.BarCode.ValueType;

namespace GrapeCity.BarCode.Options
{
	[TypeConverter(typeof(Code39.Code39Convert)),Serializable]
	public class Code39 : ValueBase,ISerializable
	{
		public class Code39Convert : TypeConverterBase
		{
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string) 
			{
				// Parsing goes through the string constructor.
				return new Code39(value.ToString());
			}
			return base.ConvertFrom(context, culture, value);
		}
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptorCollection ps = TypeDescriptor.GetProperties(value);
			// Lists FullAscii first.
			return ps.Sort(new string[]{"FullAscii"});
		}
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			Code39 option = new Code39();
			option.FullAscii = (bool)propertyValues["FullAscii"];
			return (option);
		}
		}
 
		internal const string Default = "";
		private bool m_FullAscii = false;

		public Code39()
		{
		}
		public Code39(string str)
		{
			m_FullAscii = false;
			// Parts are compared untrimmed, so " full ascii" after a comma does not match.
			string[] strs = str.Split(new char[]{','});
			foreach(string s in strs)
				if(s.ToLower() == "full ascii")
					m_FullAscii = true;
		}
		public override bool Equals(object val)
		{
			// Equality compares string forms, so any object with a matching ToString counts as
			// equal.
			return val != null && val.ToString() == this.ToString();
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override string ToString()
		{
			// Each set option is prefixed with a comma and the first comma is dropped, giving
			// "Full Ascii" or "".
			string str = "";
			if(m_FullAscii)
				str += ",Full Ascii";
			if(str == "")
				return "";
			return str.Substring(1) ;
		}

		[ResDescription("Code39.FullAscii")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool FullAscii
		{
			get {return m_FullAscii;}
			set
			{
				m_FullAscii = value;
				NotifyChangeValue();
			}
		}
#region Serializable

		public Code39(SerializationInfo info,StreamingContext context)
		{
			// Goes through the setter; no notify target is attached yet, so nothing is reported.
			this.FullAscii = (bool)info.GetValue("FullAscii",typeof(bool));
		}
		void System.Runtime.Serialization.ISerializable.GetObjectData(SerializationInfo info,StreamingContext context)
		{
			info.AddValue("FullAscii",this.m_FullAscii);
		}
#endregion
	}

}
