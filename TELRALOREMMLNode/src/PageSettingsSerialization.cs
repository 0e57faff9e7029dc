/*
 * Wraps one PageSettings instance so that its margins, orientation, paper, printer and color
 * setting can be written and read as plain XML properties. Each property reads or writes that same
 * instance. The implicit conversion hands back the instance itself, so the values loaded through
 * the setters are the ones the caller prints with.
 */
using System;
using System.Drawing.Printing;
using System.Xml.Serialization;

namespace TELRALOR.EMML.Node
{
	/// <summary>
	/// System.Drawing.Printing.PageSettingsのシリアライズ化を補佐します
	/// </summary>
	[XmlRoot("PageSettings")]
	public class PageSettingsSerialization
	{
		/// <summary>
		/// PageSettingsのインスタンスを保持
		/// </summary>
		PageSettings pageSettings = new PageSettings();

		/// <summary>
		/// インスタンスを初期化します
		/// </summary>
		public PageSettingsSerialization()
		{
		}

		/// <summary>
		/// マージンを取得または設定します
		/// </summary>
		public Margins Margins
		{
			get { return pageSettings.Margins; }
			set { pageSettings.Margins = value; }
		}

		/// <summary>
		/// 印刷方向を横にするかを指定する値を取得または設定します
		/// </summary>
		public bool Landscape
		{
			set { pageSettings.Landscape = value; }
			get { return pageSettings.Landscape; }
		}

		/// <summary>
		/// 使用する用紙の名前を取得または設定します
		/// </summary>
		public string PapaerName
		{
			set {
				// The name is matched against the paper sizes of the printer set on pageSettings
				// when this setter runs. The first exact match is used, and a name with no match
				// leaves the paper size as it was.
				foreach (PaperSize ps in pageSettings.PrinterSettings.PaperSizes)
				{
					if (ps.PaperName == value)
					{
						pageSettings.PaperSize = ps;
						break;
					}

				}
			}

			get {
				string name = "";
				// Any exception while reading the paper size is swallowed, so the getter still
				// returns a value: the empty string.
				try {
					name = pageSettings.PaperSize.PaperName;
				}
				catch (Exception) {}

				return name;
			}
		}

		/// <summary>
		/// 使用するプリンタの名前を取得または設定します
		/// </summary>
		public string PrinterName
		{
			set { pageSettings.PrinterSettings.PrinterName = value; }
			get { return pageSettings.PrinterSettings.PrinterName; }
		}

        public bool Color
        {
            set { pageSettings.Color = value; }
            get { return pageSettings.Color; }
        }

		/// <summary>
		/// PageSettingsをキャストして返す
		/// </summary>
		/// <param name="pss">PageSettingsSerializationのインスタンスを指定</param>
		/// <returns></returns>
		public static implicit operator PageSettings(PageSettingsSerialization pss)
		{
			return pss.pageSettings;
		}
	}
}
