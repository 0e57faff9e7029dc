using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using GrapeCity.BarCode.ValueType;

namespace GrapeCity.BarCode.Options
{
	/// <summary>
	/// ITF固有のオプションです。文字列形式はカンマ区切りで、"bearer bar"(大文字小文字は問わない)で
	/// BearerBar がオンになります。
	/// </summary>
	[TypeConverter(typeof(ITF.ITFConvert)),Serializable]
	public class ITF : ValueBase,ISerializable
	{
		public class ITFConvert : TypeConverterBase
		{
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
				{
					return new ITF(value.ToString());
				}
				return base.ConvertFrom(context, culture, value);
			}
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				PropertyDescriptorCollection ps = TypeDescriptor.GetProperties(value);
				return ps.Sort(new string[]{"BearerBar"});
			}
			public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
			{
				return true;
			}
			public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
			{
				ITF option = new ITF();
				option.BearerBar = (bool)propertyValues["BearerBar"];
				return (option);
			}
		}

		internal const string Default = "";
		private bool m_BearerBar = false;

		public ITF()
		{
		}
		public ITF(string str)
		{
			m_BearerBar = false;
			foreach(string s in str.Split(new char[]{','}))
				if(s.Trim().ToLower() == "bearer bar")
					m_BearerBar = true;
		}
		public override bool Equals(object val)
		{
			return val != null && val.ToString() == this.ToString();
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override string ToString()
		{
			return m_BearerBar ? "Bearer Bar" : "";
		}

		[ResDescription("ITF.BearerBar")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool BearerBar
		{
			get {return m_BearerBar;}
			set
			{
				m_BearerBar = value;
				NotifyChangeValue();
			}
		}
#region Serializable

		public ITF(SerializationInfo info,StreamingContext context)
		{
			this.BearerBar = (bool)info.GetValue("BearerBar",typeof(bool));
		}
		void System.Runtime.Serialization.ISerializable.GetObjectData(SerializationInfo info,StreamingContext context)
		{
			info.AddValue("BearerBar",this.m_BearerBar);
		}
#endregion
	}
}
