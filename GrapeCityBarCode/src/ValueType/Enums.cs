using System;

namespace GrapeCity.BarCode.ValueType
{
	/// <summary>
	/// バーコードの種類です。
	/// </summary>
	public enum BarType
	{
		JAN13,
		JAN8,
		UPC,
		NW7,
		Code39,
		Code93,
		Code128,
		EAN128,
		ITF,
		Code49,
		PDF417,
		QRCode,
		PostNet,
		JapanesePostal,
	}

	/// <summary>
	/// バーコードの回転です。
	/// </summary>
	public enum Rotate
	{
		Rotate0,
		Rotate90,
		Rotate180,
		Rotate270,
	}

	/// <summary>
	/// Web用に出力するイメージの形式です。
	/// </summary>
	public enum ImageFormat
	{
		GIF,
		PNG,
		JPEG,
	}

	/// <summary>
	/// 寸法の単位です。値は BarCodeBase.UnitNames の位置 + 1 です。
	/// </summary>
	public enum Unit
	{
		MilliMetric = 1,
		Inch = 2,
		Point = 3,
		Twips = 4,
	}

	/// <summary>
	/// 値を表示する位置です。Default は各バーコードの標準の配置で、
	/// None, Auto, Disable, LeftTop はバーコードごとに使われているその別名です。
	/// </summary>
	public enum MessagePos
	{
		Default,
		Left,
		Center,
		Right,
		Even,
		[System.ComponentModel.Browsable(false)] None = Default,
		[System.ComponentModel.Browsable(false)] Auto = Default,
		[System.ComponentModel.Browsable(false)] Disable = Default,
		[System.ComponentModel.Browsable(false)] LeftTop = Default,
	}
}
