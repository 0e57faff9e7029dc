/*
 * Holds the option values for a UPC barcode: a variant from EnumType and an add-on number that
 * only the two add-on variants keep. The values travel three ways. Binary serialization stores
 * them under "Type" and "AddValue". A comma-separated text form is written by ToString and read
 * back by the string constructor. The nested UPCConvert builds an instance from that text or from
 * the two property values. Both property setters call NotifyChangeValue, while the string
 * constructor writes the fields directly.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;

namespace GrapeCity.BarCode.Options
{
	/// <summary>
	/// UPCバーコードのオプションクラスです。
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(UPC.UPCConvert))]
	public class UPC : GrapeCity.BarCode.ValueType.ValueBase, ISerializable
	{
		#region デフォルト値

		/// <summary>
		/// Equals the text ToString gives for a UPC_A instance, which writes nothing.
		/// </summary>
		internal const string Default = "";

		#endregion

		private EnumType m_Type;
		private int m_AddValue;

		public enum EnumType : int
		{
			UPC_A = 1,
			UPC_E,
			UPC_Add2,
			UPC_Add5,
		}

		/// <summary>
		/// 逆シリアライズを行います
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public UPC(SerializationInfo info, StreamingContext context)
		{
			// Type is restored before AddValue because the AddValue setter keeps the value only
			// when Type is already UPC_Add2 or UPC_Add5.
			this.Type = (EnumType)info.GetValue("Type", typeof(EnumType));
			this.AddValue = (int)info.GetValue("AddValue", typeof(int));
		}

		/// <summary>
		/// シリアライズを行います
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Type", this.m_Type);
			info.AddValue("AddValue", this.m_AddValue);
		}

		public UPC()
		{
		}

		public UPC(string str)
		{
			// *** 初期化 ***

			this.m_Type = EnumType.UPC_A;
			this.m_AddValue = 0;

			// *** 各値を代入 ***

			int i = 0;
			// The first item is read as an EnumType name, and later items count only when they
			// start with "value=" in any case. For example, "UPC_Add2,Value=12" gives UPC_Add2 and
			// 12, and a name the converter rejects leaves UPC_A.
			foreach(string subval in str.Split(','))
			{
				if(i == 0)
				{
					try
					{
						this.m_Type = (EnumType)System.ComponentModel.TypeDescriptor.GetConverter(typeof(EnumType)).ConvertFrom(subval);
					}
					#region エラー処理
					catch(Exception)
					{
						m_Type = EnumType.UPC_A;
					}
					#endregion
				}
				else if(subval.Length > 6 && subval.Substring(0, 6).ToLower() == "value=")
				{
					// Writes the field directly, so the setter's sign check and change
					// notification don't run here; a non-numeric value makes int.Parse throw.
					this.m_AddValue = int.Parse(subval.Substring(6));
				}

				i++;
			}
		}

		public override bool Equals(object val)
		{
			// Compares text forms, so two UPC_A instances are equal whatever their AddValue, since
			// ToString omits it.
			return val.ToString() == this.ToString();
		}

		public override System.Int32 GetHashCode()
		{
			// Hashテーブルを使用するため、これをオーバーライドしておかないと警告が表示される
			return base.GetHashCode();
		}

		public override string ToString()
		{
			string str = "";

			// Items are joined with a leading comma that is stripped at the end. UPC_E gives
			// "UPC_E" and UPC_Add5 with 12345 gives "UPC_Add5,Value=12345", which the string
			// constructor reads back.
			if(this.m_Type != EnumType.UPC_A)
			{
				str += "," + this.m_Type.ToString();

				if(this.m_Type == EnumType.UPC_Add2 || this.m_Type == EnumType.UPC_Add5)
				{
					str += ",Value=" + this.m_AddValue;
				}
			}

			if(str == "")
				return "";
			else
				return str.Substring(1);
		}

		#region プロパティ
		[DefaultValue(EnumType.UPC_A), ResDescription("UPC.Type"), NotifyParentProperty(true)]
		public EnumType Type
		{
			get{return this.m_Type;}
			set
			{
				this.m_Type = value;
				this.NotifyChangeValue();
			}
		}

		[DefaultValue(0), ResDescription("UPC.AddValue"), NotifyParentProperty(true)]
		public int AddValue
		{
			get{return this.m_AddValue;}
			set
			{
				// For UPC_A and UPC_E the value is discarded, but the change is still notified.
				if(this.m_Type == EnumType.UPC_Add2 || this.m_Type == EnumType.UPC_Add5)
				{
					if(value < 0)
					{
						throw new BarCodeException(BarCodeException.EnumErrorCode.ParameterError, "マイナス値は指定できません");
					}

					this.m_AddValue = value;
				}

				this.NotifyChangeValue();
			}
		}
		#endregion

		#region 型コンバージョンクラス

		public class UPCConvert : GrapeCity.BarCode.ValueType.TypeConverterBase
		{
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if(value is string)
				{
					return new UPC(value.ToString());
				}

				return base.ConvertFrom(context, culture, value);
			}

			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				return TypeDescriptor.GetProperties(value).Sort(new string[]{"Type", "AddValue"});
			}

			public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
			{
				UPC val = new UPC();
				// Type is set before AddValue for the same reason as in deserialization.
				val.Type		= (EnumType)propertyValues["Type"];
				val.AddValue	= (int)propertyValues["AddValue"];

				return val;
			}
		}
		#endregion
	}
}
