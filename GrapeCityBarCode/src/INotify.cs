using System;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// 値オブジェクトの変更を持ち主(BarCode, BarCodeWin)に伝えます。
	/// </summary>
	interface INotify
	{
		void ChangeValue(string propName, object sender);
	}

	/// <summary>
	/// バーコード固有オプションの目印です。
	/// </summary>
	interface IBarCodeOptions
	{
		void Dummy();
	}
}
