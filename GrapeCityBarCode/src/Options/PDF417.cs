/*
 * Holds the PDF417 column count, row count, error level and Normal/Simple type, where -1 in the
 * three numbers means automatic. Values come in through range-checked setters, through a
 * comma-separated "key=value" string, or through serialization. ToString writes the same string
 * form back, and the nested converter uses both directions for designer editing.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Globalization;

namespace GrapeCity.BarCode.Options
{
	/// <summary>
	/// 二次元バーコードで使用するオプション値を格納するクラスです。
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(PDF417Convert))]
	public class PDF417 : GrapeCity.BarCode.ValueType.ValueBase, IBarCodeOptions, ISerializable
	{
		private const string Auto = "(自動)";
		internal const string Default = "";
		private int m_ErrorLevel;
		private int m_Col;
		private int	m_Row;
		private EnumType m_Type;

		void IBarCodeOptions.Dummy()
		{
		}

		/// <summary>
		/// Restores through the property setters, so stored values are range-checked and
		/// NotifyChangeValue runs; the key names must match GetObjectData.
		/// </summary>
		protected PDF417(SerializationInfo info, StreamingContext context)
		{
			ErrorLevel = (Int32)info.GetValue("ErrorLevel", typeof(Int32));
			Col = (Int32)info.GetValue("Col", typeof(Int32));
			Row = (Int32)info.GetValue("Row", typeof(Int32));
			Type = (EnumType)info.GetValue("Type", typeof(EnumType));
		}

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ErrorLevel", m_ErrorLevel);
			info.AddValue("Col", m_Col);
			info.AddValue("Row", m_Row);
			info.AddValue("Type", m_Type);
		}

		/// <summary>
		/// 新しいPDF417クラスのインスタンスを生成します。
		/// </summary>
		public PDF417()
		{
			// -1 marks automatic and leaves that part out of ToString.
			m_Col = m_Row = m_ErrorLevel = -1;
			m_Type = EnumType.Normal;
		}

		/// <summary>
		/// Row=2, Col=15 のように指定した値で新しいPDF417クラスのインスタンスを生成します。
		/// </summary>
		/// <param name="str">PDF-417用文字列</param>
		/// <exception cref="GrapeCity.BarCode.BarCodeException">
		/// プロパティに対して無効な値が指定されました。
		/// </exception>
		public PDF417(string str)
		{
			if (str.Length == 0) 
				str = "";
			m_ErrorLevel = m_Row = m_Col = -1;
			m_Type = EnumType.Normal;
			// Each part needs a three-letter key, one separator and at least one digit, hence the
			// minimum length of five; "Col=15,Err=3" sets m_Col to 15 and m_ErrorLevel to 3 and
			// keeps m_Row at -1. Keys match case-insensitively, unknown parts are ignored, and a
			// non-numeric value makes int.Parse throw.
			foreach (string opt in str.Split(','))
			{
				if (opt.Length >= 5)
				{
					string s = opt.Substring(0,3).ToLower(CultureInfo.CurrentCulture);
					if (s == "col")
						m_Col = int.Parse(opt.Substring(4), CultureInfo.CurrentCulture);
					else if (s == "row")
						m_Row = int.Parse(opt.Substring(4), CultureInfo.CurrentCulture);
					else if (s == "err")
						m_ErrorLevel = int.Parse(opt.Substring(4), CultureInfo.CurrentCulture);
					else if (opt.ToLower(CultureInfo.CurrentCulture) == "simple")
						m_Type = EnumType.Simple;
				}
			}
		}

		public override bool Equals(object obj)
		{
			// ToString emits parts in a fixed order, so "Err=3,Col=15" and "Col=15,Err=3" compare
			// equal.
			return obj.ToString() == ToString();
		}

		public override int  GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// Each set part gets a leading comma and the first is cut off, so Row=5 with Simple
			// gives "Row=5,Simple"; all defaults give the empty string.
			string buf = "";
			if (m_Col != -1)
				buf += ",Col=" + m_Col;
			if (m_Row != -1)
				buf += ",Row=" + m_Row;
			if (m_ErrorLevel != -1)
				buf += ",Err=" + m_ErrorLevel;
			if (m_Type != EnumType.Normal)
				buf += ",Simple";
			if (buf.Length == 0)
				return "";
			return buf.Substring(1);
		}

		[NotifyParentProperty(true)]
		[DefaultValue(-1)]
		[TypeConverter(typeof(GrapeCity.BarCode.ValueType.NumberConverterAuto))]
		[ResDescription("PDF417.ErrorLevel")]
		public Int32 ErrorLevel
		{
			get { return m_ErrorLevel; }
			set {
				m_ErrorLevel = value;
				// -1 skips the check; other values outside 0 to 8 throw before NotifyChangeValue.
				if (m_ErrorLevel != -1)
					if (m_ErrorLevel < 0 || m_ErrorLevel > 8)
						throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError, "0～8の値を指定して下さい");
				NotifyChangeValue();
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(-1)]
		[TypeConverter(typeof(GrapeCity.BarCode.ValueType.NumberConverterAuto))]
		[ResDescription("PDF417.Col")]
		public Int32 Col
		{
			get { return m_Col; }
			set {
				m_Col = value;
				// -1 or 1 to 30 is accepted.
				if (m_Col != -1)
					if (m_Col < 1 || m_Col > 30)
						throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError, "1～30の値を指定して下さい");
				NotifyChangeValue();
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(-1)]
		[TypeConverter(typeof(GrapeCity.BarCode.ValueType.NumberConverterAuto))]
		[ResDescription("PDF417.Row")]
		public Int32 Row
		{
			get { return m_Row; }
			set {
				m_Row = value;
				// -1 or 3 to 90 is accepted.
				if (m_Row != -1)
					if (m_Row < 3 || m_Row > 90)
						throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError, "3～90の値を指定して下さい");
				NotifyChangeValue();
			}
		}
		
		[NotifyParentProperty(true)]
		[DefaultValue(EnumType.Normal)]
		[ResDescription("PDF417.Type")]
		public EnumType Type
		{
			get { return m_Type; }
			// Any EnumType value is stored; ToString writes "Simple" for anything but Normal.
			set { m_Type = value;
				NotifyChangeValue(); }
		}

		/// <summary>
		/// PDF417クラスの型コンバータを提供します。
		/// </summary>
		public class PDF417Convert : GrapeCity.BarCode.ValueType.TypeConverterBase
		{
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
				{
					// Accepts exactly the text ToString produces.
					return new PDF417(value.ToString());
				}
				else
					return base.ConvertFrom(context, culture, value);
			}

			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				PropertyDescriptorCollection coll = (PropertyDescriptorCollection)TypeDescriptor.GetProperties(value);
				// Sets the order the properties are listed in.
				return coll.Sort(new string[]{"Col", "Row", "ErrorLevel", "Type"});
			}

			public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
			{
				return true;
			}
			public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
			{
				// Goes through the setters, so out-of-range values throw; all four keys must be
				// present or the casts fail.
				PDF417 ret = new PDF417();
				ret.ErrorLevel = (int)propertyValues["ErrorLevel"];
				ret.Col = (int)propertyValues["Col"];
				ret.Row = (int)propertyValues["Row"];
				ret.Type = (PDF417.EnumType)propertyValues["Type"];
				return ret;
			}
		}
		public enum EnumType
		{
			Normal,
			Simple
		}
	}
}
