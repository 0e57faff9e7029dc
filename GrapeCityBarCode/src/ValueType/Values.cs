using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.BarCode.ValueType
{
	/// <summary>
	/// 2つの文字列からなる値の共通部分です。文字列形式は "a,b" で、両方空の場合は Empty の文字列です。
	/// </summary>
	public abstract class PairValue : ValueBase
	{
		internal string m_A, m_B;

		internal PairValue(string a, string b)
		{
			m_A = a == null ? "" : a.Trim();
			m_B = b == null ? "" : b.Trim();
		}

		internal abstract string Empty { get; }

		public override string ToString()
		{
			if (m_A == "" && m_B == "")
				return Empty;
			return m_B == "" ? m_A : m_A + "," + m_B;
		}

		public override bool Equals(object val)
		{
			return val != null && val.GetType() == GetType() && val.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		/// <summary>
		/// 文字列から2つの値を取り出します。
		/// </summary>
		internal static string[] Split(object value)
		{
			string[] parts = (value == null ? "" : value.ToString()).Split(',');
			return new string[] { parts[0], parts.Length > 1 ? parts[1] : "" };
		}

		/// <summary>
		/// 文字列との変換を行うコンバータです。
		/// </summary>
		public abstract class PairConvert : TypeConverterBase
		{
			protected abstract object Create(string[] parts);

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
					return Create(Split(value));
				return base.ConvertFrom(context, culture, value);
			}

			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				return TypeDescriptor.GetProperties(value, attributes);
			}
		}
	}

	/// <summary>
	/// クワイエットゾーン(左右の余白)のサイズです。
	/// </summary>
	[TypeConverter(typeof(Quiet.QuietConvert))]
	public class Quiet : PairValue
	{
		public Quiet(string left, string right) : base(left, right) { }

		internal override string Empty { get { return DimensionType.Default; } }

		[NotifyParentProperty(true)]
		public string Left
		{
			get { return m_A; }
			set { m_A = value; NotifyChangeValue(); }
		}

		[NotifyParentProperty(true)]
		public string Right
		{
			get { return m_B; }
			set { m_B = value; NotifyChangeValue(); }
		}

		public class QuietConvert : PairConvert
		{
			protected override object Create(string[] p)
			{
				return new Quiet(p[0] == DimensionType.Default ? "" : p[0], p[1]);
			}
		}
	}

	/// <summary>
	/// バーコード全体のサイズです。
	/// </summary>
	[TypeConverter(typeof(BarSize.BarSizeConvert))]
	public class BarSize : PairValue
	{
		public BarSize(string width, string height) : base(width, height) { }

		internal override string Empty { get { return ""; } }

		[NotifyParentProperty(true)]
		public string Width
		{
			get { return m_A; }
			set { m_A = value; NotifyChangeValue(); }
		}

		[NotifyParentProperty(true)]
		public string Height
		{
			get { return m_B; }
			set { m_B = value; NotifyChangeValue(); }
		}

		public class BarSizeConvert : PairConvert
		{
			protected override object Create(string[] p)
			{
				return new BarSize(p[0], p[1]);
			}
		}
	}

	/// <summary>
	/// モジュール(狭いバーと広いバー)のサイズです。
	/// </summary>
	[TypeConverter(typeof(ModuleSize.ModuleSizeConvert))]
	public class ModuleSize : PairValue
	{
		public ModuleSize(string narrow, string broad) : base(narrow, broad) { }

		internal override string Empty { get { return DimensionType.Default; } }

		[NotifyParentProperty(true)]
		public string Narrow
		{
			get { return m_A; }
			set { m_A = value; NotifyChangeValue(); }
		}

		[NotifyParentProperty(true)]
		public string Broad
		{
			get { return m_B; }
			set { m_B = value; NotifyChangeValue(); }
		}

		public class ModuleSizeConvert : PairConvert
		{
			protected override object Create(string[] p)
			{
				return new ModuleSize(p[0] == DimensionType.Default ? "" : p[0], p[1]);
			}
		}
	}

	/// <summary>
	/// 出力解像度(横,縦)です。縦を省略すると横と同じです。
	/// </summary>
	[TypeConverter(typeof(Dpi.DpiConvert))]
	public class Dpi : PairValue
	{
		internal const string NotSet = "(指定なし)";

		public Dpi(string x, string y) : base(x, y) { }

		internal override string Empty { get { return NotSet; } }

		[NotifyParentProperty(true)]
		public string X
		{
			get { return m_A; }
			set { m_A = value; NotifyChangeValue(); }
		}

		[NotifyParentProperty(true)]
		public string Y
		{
			get { return m_B; }
			set { m_B = value; NotifyChangeValue(); }
		}

		/// <summary>
		/// 解像度を点で返します。指定がなければ (-1,-1) です。
		/// </summary>
		public static implicit operator Point(Dpi dpi)
		{
			int x = dpi.m_A == "" ? -1 : int.Parse(dpi.m_A, CultureInfo.InvariantCulture);
			int y = dpi.m_B == "" ? x : int.Parse(dpi.m_B, CultureInfo.InvariantCulture);
			return new Point(x, y);
		}

		public class DpiConvert : PairConvert
		{
			protected override object Create(string[] p)
			{
				return new Dpi(p[0] == NotSet ? "" : p[0], p[1]);
			}
		}
	}
}
