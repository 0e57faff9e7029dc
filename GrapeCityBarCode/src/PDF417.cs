using System;
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// PDF417バーコードクラス。符号化(高水準符号化、誤り訂正、行列の組み立て)はZXing.NetのPDF417エンコーダが行います。
	/// </summary>
	internal class PDF417 : BarCodeBase
	{
		//列数(1～30、-1は自動)
		public int Col = -1;
		//行数(3～90、-1は自動)
		public int Row = -1;
		//誤り訂正レベル(0～8、-1は自動)
		public int ErrorLevel = -1;
		//通常または簡易型(Truncated PDF417)
		public Options.PDF417.EnumType Type = Options.PDF417.EnumType.Normal;

		//シンボルのモジュール(1行を4画素の高さで持つ)
		private BitMatrix m_Matrix;
		private int m_Rows;

		protected override void OnCodeConv()
		{
			base.OnCodeConv();
			//バイト列はISO-8859-1の文字としてそのまま渡す(エンコーダの既定の文字集合)
			char[] text = new char[m_Symbol.Length];
			for (int i = 0; i < m_Symbol.Length; i++)
			{
				text[i] = (char)m_Symbol[i];
			}
			int level = ErrorLevel;
			if (level == -1)
			{
				//データ量に応じた推奨レベル
				int n = m_Symbol.Length;
				level = n <= 40 ? 2 : (n <= 160 ? 3 : (n <= 320 ? 4 : 5));
			}
			Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
			hints[EncodeHintType.ERROR_CORRECTION] = level;
			hints[EncodeHintType.PDF417_COMPACT] = (Type == Options.PDF417.EnumType.Simple);
			hints[EncodeHintType.MARGIN] = 0;
			if (Col != -1 || Row != -1)
			{
				hints[EncodeHintType.PDF417_DIMENSIONS] = new ZXing.PDF417.Internal.Dimensions(
					Col == -1 ? 1 : Col, Col == -1 ? 30 : Col, Row == -1 ? 3 : Row, Row == -1 ? 90 : Row);
			}
			try
			{
				ZXing.PDF417.PDF417Writer writer = new ZXing.PDF417.PDF417Writer();
				m_Matrix = writer.encode(new string(text), BarcodeFormat.PDF_417, 0, 0, hints);
				//縦長のシンボルは90度回して返されるので、回さない向きで作り直す(行頭の開始パターンは8モジュール目が明)
				if (m_Matrix[8, 0])
				{
					m_Matrix = writer.encode(new string(text), BarcodeFormat.PDF_417, 0, 1, hints);
				}
			}
			catch (WriterException)
			{
				throw new BarCodeException(BarCodeException.EnumErrorCode.InternalErrorPDF417CodeConv);
			}
			m_Rows = m_Matrix.Height / 4;
		}

		/// <summary>
		/// 画像サイズ調整: 行の高さはモジュール幅の3倍、周囲に2モジュールの余白を取ります。
		/// </summary>
		protected override Size OnAdjustSize()
		{
			int w = m_Matrix.Width;
			bool quiet = (LeftQuiet == -1);
			if (ModuleSize == -1)
			{
				ModuleSize = (ClipSize.Width == -1 ? 250 : 191);
			}
			if (DpiX != -1)
			{
				DpiConv();
			}
			if (ClipSize.Width != -1)
			{
				int l = (ClipSize.Width - (quiet ? 0 : LeftQuiet + RightQuiet)) / (w + (quiet ? 4 : 0));
				if (l > ModuleSize)
				{
					ModuleSize = l;
				}
			}
			if (quiet)
			{
				LeftQuiet = RightQuiet = ModuleSize * 2;
			}
			m_yModule = ModuleSize;
			if (DpiX != -1)
			{
				m_yModule = m_yModule * DpiY / DpiX;
			}
			if (m_yModule < 1)
			{
				m_yModule = 1;
			}
			m_DataWidth = w * ModuleSize;
			Size size = new Size(LeftQuiet + m_DataWidth + RightQuiet, (m_Rows * 3 + 4) * m_yModule);
			if (ClipSize.Width != -1 && size.Height < ClipSize.Height)
			{
				size.Height = ClipSize.Height;
			}
			return size;
		}

		/// <summary>
		/// 画像生成: 各行のバーを描きます。
		/// </summary>
		protected override void OnDrawImage()
		{
			int w = m_Matrix.Width;
			int top = 2 * m_yModule;
			int rh = 3 * m_yModule;
			for (int r = 0; r < m_Rows; r++)
			{
				for (int x = 0; x < w; x++)
				{
					if (!m_Matrix[x, r * 4])
					{
						continue;
					}
					int x2 = x;
					while (x2 + 1 < w && m_Matrix[x2 + 1, r * 4])
					{
						x2++;
					}
					DrawBar(LeftQuiet + x * ModuleSize, top + r * rh, LeftQuiet + (x2 + 1) * ModuleSize, top + (r + 1) * rh);
					x = x2;
				}
			}
		}
	}
}
