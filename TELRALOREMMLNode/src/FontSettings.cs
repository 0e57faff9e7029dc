using System.Xml.Serialization;
using System.Drawing;

namespace TELRALOR.EMML.Node
{
	/// <summary>
	/// 印刷時のフォント設定を行うクラスです
	/// </summary>
	[XmlRoot("Font")]
	public class FontSettings
	{
		/// <summary>
		/// 印刷時に使用するフォント名を保持するフィールド
		/// </summary>
		private string _family = "MS UI Gothic";

		/// <summary>
		/// 印刷時に使用する文字の大きさ(ポイント)を保持するフィールド
		/// </summary>
		private float _size = 9f;

		/// <summary>
		/// 印刷時に使用するフォントを保持するフィールド
		/// </summary>
		private Font _font;

		/// <summary>
		/// インスタンスを初期化します
		/// </summary>
		public FontSettings()
		{
			// The font is built eagerly so Font is never null after construction.
			_font = new Font(_family, _size);
		}

		/// <summary>
		/// 印刷時に使用するフォント名を取得または設定します
		/// </summary>
		public string Family
		{
			get { return _family; }
			set
			{
				_family = value;
				// Each change builds a new Font; the previous one is replaced without Dispose.
				_font = new Font(_family, _size);
			}
		}

		/// <summary>
		/// 印刷時に使用する文字の大きさ(ポイント)を取得または設定します
		/// </summary>
		public float Size
		{
			get { return _size; }
			set
			{
				_size = value;
				// Size must be positive or the Font constructor throws, leaving _size already
				// changed.
				_font = new Font(_family, _size);
			}
		}

		/// <summary>
		/// 印刷時に使用するフォントを取得します
		/// </summary>
		[XmlIgnore]
		public Font Font
		{
			// Excluded from XML; it is rebuilt from Family and Size on deserialisation.
			get { return _font; }
		}
	}
}
