using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Resources;
using System.Reflection;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// リソースファイルのテキスト値を返す Description 属性。
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	class ResDescriptionAttribute : DescriptionAttribute    //属性に基づいて(リソースファイルから文字列を取り出しstringを返す)を定義します。
	{
		/// <summary>
		/// BarCodeで使用するリソースファイルです。
		/// </summary>
		private static ResourceManager m_ResourceManager = null;

		//コンストラクタ
		/// <summary>
		/// ResDescriptionAttribute クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="resID">リソース ID</param>
		public ResDescriptionAttribute(string resID) : base(resID) {
		}

		/// <summary>
		/// 記述を取得します。
		/// </summary>
		/// <returns>記述テキスト</returns>
		public override string Description {
			get {
				// The ResourceManager is created lazily and shared. Its base name is this class's
				// namespace, so the resources must sit under that name.
				if (m_ResourceManager == null) {
					Type type = GetType();
					m_ResourceManager = new ResourceManager(type.Namespace, type.Assembly);
				}

				string result = m_ResourceManager.GetString(base.Description, CultureInfo.CurrentCulture);   //指定された CultureInfo を使用して、keyword パラメーターで指定された文字列リソースのローカライズ値を、現在の ResourceSet オブジェクトから見つけます。
				// A missing key gives an empty string rather than null.
				return (result == null ? "" : result);
			}
		}
	}
}
