/*
 * Pairs a decimal value with a style string for grid display. Formatting and the implicit decimal
 * conversion both use only the value, so the style travels alongside it without changing how it
 * prints or converts.
 */
using System;

namespace TELRALOR.EMML.Node
{
	/// <summary>
	/// スタイル付表示データ管理クラス
	/// </summary>
	public class StyledGridData : IFormattable, IConvertible
	{
		/// <summary>
		/// データを保持
		/// </summary>
		private decimal _data;

		/// <summary>
		/// スタイルを保持
		/// </summary>
		private string _style;

		/// <summary>
		/// インスタンスを初期化します
		/// </summary>
		public StyledGridData()
		{
		}

		/// <summary>
		/// データ値を取得または設定します
		/// </summary>
		public decimal Value
		{
			set { _data = value; }
			get { return _data; }
		}

		/// <summary>
		/// データスタイルを取得または設定します
		/// </summary>
		public string Style
		{
			set { _style = value; }
			get { return _style; }
		}

		/// <summary>
		/// decimal型へ暗黙変換
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static implicit operator decimal(StyledGridData data)
		{
			// A null instance throws NullReferenceException here, because the field is read
			// directly.
			return data._data;
		}

		#region 説明不要
		public override string ToString()
		{
			return _data.ToString();
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			// The format and provider go straight to decimal.ToString, so a grid column format
			// applies to the value; for example, 1234.4 with "N0" under the invariant culture
			// gives "1,234".
			return _data.ToString(format, formatProvider);
		}

		public ulong ToUInt64(IFormatProvider provider)
		{
			return 0;
		}

		public sbyte ToSByte(IFormatProvider provider)
		{
			return 0;
		}

		public double ToDouble(IFormatProvider provider)
		{
			return 0;
		}

		public DateTime ToDateTime(IFormatProvider provider)
		{
			return new DateTime();
		}

		public float ToSingle(IFormatProvider provider)
		{
			return 0;
		}

		public bool ToBoolean(IFormatProvider provider)
		{
			return false;
		}

		public int ToInt32(IFormatProvider provider)
		{
			return 0;
		}

		public ushort ToUInt16(IFormatProvider provider)
		{
			return 0;
		}

		public short ToInt16(IFormatProvider provider)
		{
			return 0;
		}

		string IConvertible.ToString(IFormatProvider provider)
		{
			return null;
		}

		public byte ToByte(IFormatProvider provider)
		{
			return 0;
		}

		public char ToChar(IFormatProvider provider)
		{
			return (char)0;
		}

		public long ToInt64(IFormatProvider provider)
		{
			return 0;
		}

		public TypeCode GetTypeCode()
		{
			return TypeCode.Empty;
		}

		public decimal ToDecimal(IFormatProvider provider)
		{
			// Convert.ToDecimal with a decimal argument returns it unchanged, so the result equals
			// Value.
			return Convert.ToDecimal(_data, provider);
		}

		public object ToType(Type conversionType, IFormatProvider provider)
		{
			return null;
		}

		public uint ToUInt32(IFormatProvider provider)
		{
			return 0;
		}
		#endregion
	}
}
