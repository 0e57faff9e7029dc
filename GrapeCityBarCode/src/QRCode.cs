using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.BarCode
{
	/// <summary>
	/// QRコードのバージョン別データ(型番情報、総コード語数、誤り訂正レベル別のブロック構成、位置合わせパターンの中心座標)です。
	/// </summary>
	internal class VersionInfo
	{
		//型番情報(BCH符号化済み18ビット、型番7未満は0)
		public int VersionData;
		//総コード語数
		public int AllCount;
		//誤り訂正レベル別のブロック構成(EnumErrorLevelの値 M=0, L=1, H=2, Q=3 で引く)
		public ErrorInfo[] Errors;
		//位置合わせパターンの中心座標
		public int[] Alignments;

		/// <summary>
		/// 表はL, M, Q, Hの順に並んでいるため、EnumErrorLevelの値の順(M, L, H, Q)に並べ替えて持ちます。
		/// </summary>
		public VersionInfo(int versionData, int allCount, ErrorInfo e1, ErrorInfo e2, ErrorInfo e3, ErrorInfo e4, byte[] alignments)
		{
			VersionData = versionData;
			AllCount = allCount;
			Errors = new ErrorInfo[] { e2, e1, e4, e3 };
			Alignments = new int[alignments.Length];
			for (int i = 0; i < alignments.Length; i++)
			{
				Alignments[i] = alignments[i];
			}
		}

		/// <summary>
		/// 誤り訂正のブロック構成です。BlockCount1個の(BlockSize1, DataCount1)ブロックに続いて、
		/// BlockCount2個の1コード語ずつ大きい(BlockSize1+1, DataCount1+1)ブロックが並びます。
		/// </summary>
		internal class ErrorInfo
		{
			public int BlockCount1;
			public int BlockSize1;
			public int DataCount1;
			public int BlockCount2;

			public ErrorInfo(int blockCount1, int blockSize1, int dataCount1)
				: this(blockCount1, blockSize1, dataCount1, 0)
			{
			}

			public ErrorInfo(int blockCount1, int blockSize1, int dataCount1, int blockCount2)
			{
				BlockCount1 = blockCount1;
				BlockSize1 = blockSize1;
				DataCount1 = dataCount1;
				BlockCount2 = blockCount2;
			}

			//データコード語数
			public int DataCount
			{
				get { return BlockCount1 * DataCount1 + BlockCount2 * (DataCount1 + 1); }
			}

			//誤り訂正コード語数(全ブロック同数)
			public int EccCount
			{
				get { return (BlockCount1 + BlockCount2) * (BlockSize1 - DataCount1); }
			}

			//ブロックが覆うコード語数
			public int AllCount
			{
				get { return BlockCount1 * BlockSize1 + BlockCount2 * (BlockSize1 + 1); }
			}
		}
	}

	/// <summary>
	/// QRコードの共通処理(モード分割、型番選択、リード・ソロモン符号、マスク、形式・型番情報、描画、連結)です。
	/// 型ごとの表と配置はQRCodeMode1/QRCodeMode2が持ちます。
	/// </summary>
	internal abstract class QRCode : BarCodeBase
	{
		//型番(-1は自動)
		public int Version = -1;
		//誤り訂正レベル
		public Options.QRCode.EnumErrorLevel ErrorLevel = Options.QRCode.EnumErrorLevel.L;
		//マスクパターン
		public Options.QRCode.EnumMask Mask = Options.QRCode.EnumMask.Auto;
		//連結(構造的連接)するかどうか
		public bool Connection;
		//連結したときに描画するシンボルの番号(0から)
		public int ConnectionNo;

		//型番別のデータ
		protected VersionInfo[] m_VersionInfoDatas;
		//形式情報のマスク
		protected int m_FormatMask;
		//選ばれた型番のデータ
		protected VersionInfo m_VersionInfo;
		//データコード語
		protected byte[] m_Code;
		//m_Codeに書き込んだビット数
		protected int PutBitsCount;

		//このシンボルが持つデータ
		private byte[] m_Part;
		//連結ヘッダ(シンボル位置、シンボル数、パリティ)
		private int m_PartNo, m_PartCount, m_Parity;
		//出来上がったシンボルのモジュール([x,y]、1は暗)
		private byte[,] m_Modules;
		private int m_ModuleCount;

		//モード: 数字、英数字、8ビットバイト、漢字
		private const int ModeNumeric = 0, ModeAlpha = 1, ModeByte = 2, ModeKanji = 3;
		private static readonly int[] ModeIndicator = { 1, 2, 4, 8 };
		//1文字あたりのビット数 x 6 (数字10/3、英数字11/2、バイト8、漢字13)
		private static readonly int[] CharCost = { 20, 33, 48, 78 };
		//文字数指示子のビット数(型番1～9、10～26、27～40)
		private static readonly int[,] CountBitsTable = { { 10, 9, 8, 8 }, { 12, 11, 16, 10 }, { 14, 13, 16, 12 } };
		private const string AlphaChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ $%*+-./:";

		//GF(256)の指数表と対数表(原始多項式 x^8+x^4+x^3+x^2+1)
		private static readonly byte[] Exp = new byte[256];
		private static readonly int[] Log = new int[256];

		static QRCode()
		{
			int v = 1;
			for (int i = 0; i < 255; i++)
			{
				Exp[i] = (byte)v;
				Log[v] = i;
				v <<= 1;
				if (v >= 0x100)
				{
					v ^= 0x11D;
				}
			}
			Exp[255] = Exp[0];
		}

		/// <summary>
		/// 最大の型番を返します。
		/// </summary>
		protected abstract int GetMaxVersion();

		/// <summary>
		/// 機能パターン(位置検出、タイミング、位置合わせ)をBaseに描き、データを置けない所をinvalidに印します。
		/// </summary>
		protected abstract void SetBaseBits(int ModuleCount, byte[,] Base, byte[,] invalid);

		/// <summary>
		/// m_Codeの先頭からPutBitsCountビット目以降へvalueの下位bitCountビットを上位から書き込みます。
		/// </summary>
		protected void PutBits(int value, int bitCount)
		{
			for (int i = bitCount - 1; i >= 0; i--)
			{
				if (PutBitsCount / 8 >= m_Code.Length)
				{
					Array.Resize(ref m_Code, m_Code.Length * 2 + 1);
				}
				if (((value >> i) & 1) != 0)
				{
					m_Code[PutBitsCount / 8] |= (byte)(0x80 >> (PutBitsCount % 8));
				}
				PutBitsCount++;
			}
		}

		/// <summary>
		/// 連結ヘッダとモード別のデータビット(モード指示子、文字数指示子、データ)をm_Codeに書き込みます。
		/// 終端パターンと埋め草は派生クラスが加えます。
		/// </summary>
		protected virtual void MakeCode()
		{
			if (Connection)
			{
				PutBits(3, 4);
				PutBits(m_PartNo, 4);
				PutBits(m_PartCount - 1, 4);
				PutBits(m_Parity, 8);
			}
			byte[] d = m_Part;
			foreach (int[] seg in Segment(d, Version))
			{
				int pos = seg[0], len = seg[1], mode = seg[2];
				int count = (mode == ModeKanji) ? len / 2 : len;
				int countBits = CountBits(mode, Version);
				if (count >= (1 << countBits))
				{
					throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
				}
				PutBits(ModeIndicator[mode], 4);
				PutBits(count, countBits);
				int i = pos, end = pos + len;
				switch (mode)
				{
					case ModeNumeric:
						for (; i + 3 <= end; i += 3)
						{
							PutBits((d[i] - '0') * 100 + (d[i + 1] - '0') * 10 + (d[i + 2] - '0'), 10);
						}
						if (end - i == 2)
						{
							PutBits((d[i] - '0') * 10 + (d[i + 1] - '0'), 7);
						}
						else if (end - i == 1)
						{
							PutBits(d[i] - '0', 4);
						}
						break;
					case ModeAlpha:
						for (; i + 2 <= end; i += 2)
						{
							PutBits(AlphaChars.IndexOf((char)d[i]) * 45 + AlphaChars.IndexOf((char)d[i + 1]), 11);
						}
						if (i < end)
						{
							PutBits(AlphaChars.IndexOf((char)d[i]), 6);
						}
						break;
					case ModeByte:
						for (; i < end; i++)
						{
							PutBits(d[i], 8);
						}
						break;
					case ModeKanji:
						for (; i < end; i += 2)
						{
							int c = (d[i] << 8) | d[i + 1];
							c -= (c <= 0x9FFC) ? 0x8140 : 0xC140;
							PutBits((c >> 8) * 0xC0 + (c & 0xFF), 13);
						}
						break;
				}
			}
		}

		private static int CountBits(int mode, int version)
		{
			return CountBitsTable[version < 10 ? 0 : (version < 27 ? 1 : 2), mode];
		}

		//シフトJISの漢字(0x8140～0x9FFC, 0xE040～0xEBBF)の1バイト目かどうか
		private static bool IsKanji(byte[] d, int i)
		{
			if (i + 1 >= d.Length)
			{
				return false;
			}
			int c = (d[i] << 8) | d[i + 1];
			int lo = d[i + 1];
			return ((c >= 0x8140 && c <= 0x9FFC) || (c >= 0xE040 && c <= 0xEBBF)) && lo >= 0x40 && lo <= 0xFC && lo != 0x7F;
		}

		private static bool CanEncode(byte[] d, int i, int mode)
		{
			switch (mode)
			{
				case ModeNumeric:
					return d[i] >= '0' && d[i] <= '9';
				case ModeAlpha:
					return d[i] < 0x80 && AlphaChars.IndexOf((char)d[i]) >= 0;
				case ModeKanji:
					return IsKanji(d, i);
			}
			return true;
		}

		/// <summary>
		/// データをビット数が最少になるモードの区間(開始位置、長さ、モード)に分けます(動的計画法)。
		/// </summary>
		private static List<int[]> Segment(byte[] d, int version)
		{
			int n = d.Length;
			//cost[i,m]: d[0..i)を最後の区間がモードmで符号化したときのビット数x6
			int[,] cost = new int[n + 1, 4];
			int[,] from = new int[n + 1, 4];
			for (int i = 0; i <= n; i++)
			{
				for (int m = 0; m < 4; m++)
				{
					cost[i, m] = int.MaxValue;
				}
			}
			for (int i = 0; i < n; i++)
			{
				for (int m = 0; m < 4; m++)
				{
					if (!CanEncode(d, i, m))
					{
						continue;
					}
					int best = int.MaxValue, bestFrom = -1;
					int head = (4 + CountBits(m, version)) * 6;
					if (i == 0)
					{
						best = head;
					}
					else
					{
						for (int pm = 0; pm < 4; pm++)
						{
							if (cost[i, pm] != int.MaxValue && cost[i, pm] + (pm == m ? 0 : head) < best)
							{
								best = cost[i, pm] + (pm == m ? 0 : head);
								bestFrom = pm;
							}
						}
					}
					if (best == int.MaxValue)
					{
						continue;
					}
					int next = i + (m == ModeKanji ? 2 : 1);
					if (best + CharCost[m] < cost[next, m])
					{
						cost[next, m] = best + CharCost[m];
						from[next, m] = bestFrom;
					}
				}
			}
			int mode = 0;
			for (int m = 1; m < 4; m++)
			{
				if (cost[n, m] < cost[n, mode])
				{
					mode = m;
				}
			}
			List<int[]> segs = new List<int[]>();
			int pos = n, end = n;
			while (pos > 0)
			{
				int pm = from[pos, mode];
				pos -= (mode == ModeKanji) ? 2 : 1;
				if (pm != mode)
				{
					segs.Insert(0, new int[] { pos, end - pos, mode });
					end = pos;
					mode = pm;
				}
			}
			return segs;
		}

		/// <summary>
		/// 型番versionでm_Partを符号化します。収まらなければfalseを返します。
		/// </summary>
		private bool TryMakeCode(int version)
		{
			Version = version;
			m_VersionInfo = m_VersionInfoDatas[version - 1];
			m_Code = new byte[m_VersionInfo.AllCount];
			PutBitsCount = 0;
			try
			{
				MakeCode();
			}
			catch (BarCodeException e) when (e.ErrorCode == BarCodeException.EnumErrorCode.TooBigValue)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// コード変換: 型番を決めてコード語を作り、誤り訂正符号を付けてモジュールに配置し、マスクをかけます。
		/// </summary>
		protected override void OnCodeConv()
		{
			base.OnCodeConv();
			if (Connection)
			{
				ConnectionConv();
			}
			else
			{
				m_Part = m_Symbol;
				bool fit = false;
				if (Version != -1)
				{
					fit = TryMakeCode(Version);
				}
				else
				{
					for (int v = 1; v <= GetMaxVersion() && !fit; v++)
					{
						fit = TryMakeCode(v);
					}
				}
				if (!fit)
				{
					throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
				}
			}
			MakeModules();
		}

		/// <summary>
		/// 連結: 型番は固定のまま、データを前から順に収まるだけずつシンボルに分け、ConnectionNo番目を符号化します。
		/// </summary>
		private void ConnectionConv()
		{
			if (Version == -1)
			{
				Version = 1;
			}
			int version = Version;
			byte[] d = m_Symbol;
			m_Parity = 0;
			foreach (byte b in d)
			{
				m_Parity ^= b;
			}
			//漢字の2バイトを分けない区切り位置
			bool[] cut = new bool[d.Length + 1];
			for (int i = 0; i < d.Length; i += IsKanji(d, i) ? 2 : 1)
			{
				cut[i] = true;
			}
			cut[d.Length] = true;
			List<byte[]> parts = new List<byte[]>();
			int pos = 0;
			while (pos < d.Length)
			{
				if (parts.Count == 16)
				{
					throw new BarCodeException(BarCodeException.EnumErrorCode.NoMoreConnection);
				}
				//収まる最長の長さを二分探索
				int lo = 0, hi = d.Length - pos;
				while (lo < hi)
				{
					int mid = (lo + hi + 1) / 2;
					m_Part = new byte[mid];
					Array.Copy(d, pos, m_Part, 0, mid);
					if (TryMakeCode(version))
					{
						lo = mid;
					}
					else
					{
						hi = mid - 1;
					}
				}
				while (lo > 0 && !cut[pos + lo])
				{
					lo--;
				}
				if (lo == 0)
				{
					throw new BarCodeException(BarCodeException.EnumErrorCode.TooBigValue);
				}
				byte[] part = new byte[lo];
				Array.Copy(d, pos, part, 0, lo);
				parts.Add(part);
				pos += lo;
			}
			if (ConnectionNo >= parts.Count)
			{
				throw new BarCodeException(BarCodeException.EnumErrorCode.OverConnection);
			}
			m_PartCount = parts.Count;
			m_PartNo = ConnectionNo;
			m_Part = parts[ConnectionNo];
			TryMakeCode(version);
		}

		/// <summary>
		/// dataのoffsetからcount個のコード語に対するeccCount個の誤り訂正コード語を求めます。
		/// </summary>
		private static byte[] ReedSolomon(byte[] data, int offset, int count, int eccCount)
		{
			//生成多項式 (x - α^0)(x - α^1)...(x - α^(eccCount-1)) の係数(最高次を除く、高次から)
			byte[] gen = new byte[eccCount];
			gen[eccCount - 1] = 1;
			for (int i = 0; i < eccCount; i++)
			{
				for (int j = 0; j < eccCount; j++)
				{
					gen[j] = (byte)(Mul(gen[j], Exp[i]) ^ (j + 1 < eccCount ? gen[j + 1] : 0));
				}
			}
			byte[] rem = new byte[eccCount];
			for (int i = 0; i < count; i++)
			{
				byte factor = (byte)(data[offset + i] ^ rem[0]);
				Array.Copy(rem, 1, rem, 0, eccCount - 1);
				rem[eccCount - 1] = 0;
				for (int j = 0; j < eccCount; j++)
				{
					rem[j] ^= Mul(gen[j], factor);
				}
			}
			return rem;
		}

		private static byte Mul(byte a, byte b)
		{
			if (a == 0 || b == 0)
			{
				return 0;
			}
			return Exp[(Log[a] + Log[b]) % 255];
		}

		/// <summary>
		/// データ(codes: ブロックごとにデータ、誤り訂正の順、blocks: ブロックごとのデータコード語数)をdataBitsに配置します。
		/// ブロックをコード語ごとに交互に並べ、右下から2列ずつ上下に折り返して置きます(タイミングパターンの列6は飛ばす)。
		/// </summary>
		protected virtual void SetDataBits(int ModuleCount, byte[] codes, int[] blocks, byte[,] invalid, byte[,] dataBits)
		{
			int nb = blocks.Length, dataAll = 0;
			foreach (int b in blocks)
			{
				dataAll += b;
			}
			int ecc = (codes.Length - dataAll) / nb;
			int[] start = new int[nb];
			for (int b = 1; b < nb; b++)
			{
				start[b] = start[b - 1] + blocks[b - 1] + ecc;
			}
			byte[] seq = new byte[codes.Length];
			int n = 0;
			for (int i = 0; i < blocks[nb - 1]; i++)
			{
				for (int b = 0; b < nb; b++)
				{
					if (i < blocks[b])
					{
						seq[n++] = codes[start[b] + i];
					}
				}
			}
			for (int i = 0; i < ecc; i++)
			{
				for (int b = 0; b < nb; b++)
				{
					seq[n++] = codes[start[b] + blocks[b] + i];
				}
			}
			int bit = 0;
			for (int right = ModuleCount - 1; right >= 1; right -= 2)
			{
				if (right == 6)
				{
					right = 5;
				}
				bool upward = ((right + 1) & 2) == 0;
				for (int v = 0; v < ModuleCount; v++)
				{
					int y = upward ? ModuleCount - 1 - v : v;
					for (int j = 0; j < 2; j++)
					{
						int x = right - j;
						if (invalid[x, y] == 0 && bit < seq.Length * 8)
						{
							dataBits[x, y] = (byte)((seq[bit >> 3] >> (7 - (bit & 7))) & 1);
							bit++;
						}
					}
				}
			}
		}

		/// <summary>
		/// 誤り訂正符号を付けて配置し、マスクを選んで形式情報と型番情報を加えます。
		/// </summary>
		private void MakeModules()
		{
			VersionInfo.ErrorInfo ei = m_VersionInfo.Errors[(int)ErrorLevel];
			int ecc = ei.BlockSize1 - ei.DataCount1;
			int nb = ei.BlockCount1 + ei.BlockCount2;
			int[] blocks = new int[nb];
			byte[] codes = new byte[ei.AllCount];
			int src = 0, dst = 0;
			for (int b = 0; b < nb; b++)
			{
				int dc = ei.DataCount1 + (b < ei.BlockCount1 ? 0 : 1);
				blocks[b] = dc;
				Array.Copy(m_Code, src, codes, dst, dc);
				Array.Copy(ReedSolomon(m_Code, src, dc, ecc), 0, codes, dst + dc, ecc);
				src += dc;
				dst += dc + ecc;
			}
			int mc = 17 + 4 * Version;
			byte[,] bas = new byte[mc, mc], invalid = new byte[mc, mc], data = new byte[mc, mc];
			SetBaseBits(mc, bas, invalid);
			SetDataBits(mc, codes, blocks, invalid, data);
			int mask = (int)Mask;
			if (Mask == Options.QRCode.EnumMask.Auto)
			{
				int best = int.MaxValue;
				for (int k = 0; k < 8; k++)
				{
					int p = Penalty(Compose(mc, bas, invalid, data, k), mc);
					if (p < best)
					{
						best = p;
						mask = k;
					}
				}
			}
			m_Modules = Compose(mc, bas, invalid, data, mask);
			m_ModuleCount = mc;
		}

		private static bool MaskBit(int mask, int x, int y)
		{
			switch (mask)
			{
				case 0: return (x + y) % 2 == 0;
				case 1: return y % 2 == 0;
				case 2: return x % 3 == 0;
				case 3: return (x + y) % 3 == 0;
				case 4: return (y / 2 + x / 3) % 2 == 0;
				case 5: return (x * y) % 2 + (x * y) % 3 == 0;
				case 6: return ((x * y) % 2 + (x * y) % 3) % 2 == 0;
				default: return ((x + y) % 2 + (x * y) % 3) % 2 == 0;
			}
		}

		/// <summary>
		/// 機能パターンとマスクしたデータを合わせ、形式情報と型番情報を書き込みます。
		/// </summary>
		private byte[,] Compose(int mc, byte[,] bas, byte[,] invalid, byte[,] data, int mask)
		{
			byte[,] m = new byte[mc, mc];
			for (int x = 0; x < mc; x++)
			{
				for (int y = 0; y < mc; y++)
				{
					m[x, y] = invalid[x, y] != 0 ? bas[x, y] : (byte)(data[x, y] ^ (MaskBit(mask, x, y) ? 1 : 0));
				}
			}
			//形式情報: 誤り訂正レベル2ビット+マスク3ビット、BCH(15,5)、型ごとのマスク
			int fd = ((int)ErrorLevel << 3) | mask;
			int rem = fd;
			for (int i = 0; i < 10; i++)
			{
				rem = (rem << 1) ^ ((rem >> 9) * 0x537);
			}
			int bits = ((fd << 10) | rem) ^ m_FormatMask;
			for (int i = 0; i < 15; i++)
			{
				byte bit = (byte)((bits >> i) & 1);
				//左上(ビット0～7は列8を上から、8～14は行8を右から)
				if (i < 6)
				{
					m[8, i] = bit;
				}
				else if (i < 8)
				{
					m[8, i + 1] = bit;
				}
				else if (i == 8)
				{
					m[7, 8] = bit;
				}
				else
				{
					m[14 - i, 8] = bit;
				}
				//右上(ビット0～7)と左下(ビット8～14)
				if (i < 8)
				{
					m[mc - 1 - i, 8] = bit;
				}
				else
				{
					m[8, mc - 15 + i] = bit;
				}
			}
			m[8, mc - 8] = 1;
			//型番情報(型番7以上)
			int vd = m_VersionInfo.VersionData;
			if (vd != 0)
			{
				for (int i = 0; i < 18; i++)
				{
					byte bit = (byte)((vd >> i) & 1);
					m[mc - 11 + i % 3, i / 3] = bit;
					m[i / 3, mc - 11 + i % 3] = bit;
				}
			}
			return m;
		}

		/// <summary>
		/// マスクの失点(同色の連続、2x2の同色、1:1:3:1:1のパターン、暗モジュールの比率)を数えます。
		/// </summary>
		private static int Penalty(byte[,] m, int n)
		{
			int p = 0;
			for (int a = 0; a < n; a++)
			{
				for (int dir = 0; dir < 2; dir++)
				{
					int run = 0, last = -1;
					for (int b = 0; b < n; b++)
					{
						int v = dir == 0 ? m[b, a] : m[a, b];
						if (v == last)
						{
							run++;
							p += (run == 5) ? 3 : (run > 5 ? 1 : 0);
						}
						else
						{
							last = v;
							run = 1;
						}
					}
					for (int b = 0; b + 7 <= n; b++)
					{
						bool hit = true;
						for (int k = 0; k < 7 && hit; k++)
						{
							int v = dir == 0 ? m[b + k, a] : m[a, b + k];
							hit = v == ((k == 1 || k == 5) ? 0 : 1);
						}
						if (hit && (Light(m, n, a, dir, b - 4) || Light(m, n, a, dir, b + 7)))
						{
							p += 40;
						}
					}
				}
			}
			int dark = 0;
			for (int x = 0; x < n; x++)
			{
				for (int y = 0; y < n; y++)
				{
					dark += m[x, y];
					if (x + 1 < n && y + 1 < n && m[x, y] == m[x + 1, y] && m[x, y] == m[x, y + 1] && m[x, y] == m[x + 1, y + 1])
					{
						p += 3;
					}
				}
			}
			p += Math.Abs(dark * 20 - n * n * 10) / (n * n) * 10;
			return p;
		}

		//行(dir=0)または列aのfromから4モジュールが明(シンボルの外は明)かどうか
		private static bool Light(byte[,] m, int n, int a, int dir, int from)
		{
			for (int b = from; b < from + 4; b++)
			{
				if (b >= 0 && b < n && (dir == 0 ? m[b, a] : m[a, b]) != 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 位置検出パターン(7x7)をx,yを左上として描きます。
		/// </summary>
		protected void SetPosMark(byte[,] Base, int x, int y)
		{
			SetRect(Base, x, y, 7, 7, 1);
			SetRect(Base, x + 1, y + 1, 5, 5, 0);
			SetRect(Base, x + 2, y + 2, 3, 3, 1);
		}

		/// <summary>
		/// 位置合わせパターン(5x5)をx,yを左上として描きます。
		/// </summary>
		protected void SetAlignmentMark(byte[,] Base, int x, int y)
		{
			SetRect(Base, x, y, 5, 5, 1);
			SetRect(Base, x + 1, y + 1, 3, 3, 0);
			Base[x + 2, y + 2] = 1;
		}

		/// <summary>
		/// x,yを左上とする幅w、高さhの範囲をvにします。
		/// </summary>
		protected void SetRect(byte[,] Base, int x, int y, int w, int h, byte v)
		{
			for (int i = x; i < x + w; i++)
			{
				for (int j = y; j < y + h; j++)
				{
					Base[i, j] = v;
				}
			}
		}

		/// <summary>
		/// 画像サイズ調整: モジュールは正方形、周囲に4モジュールの余白を取ります。
		/// </summary>
		protected override Size OnAdjustSize()
		{
			int mc = m_ModuleCount;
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
				//指定サイズの狭い方に余白ごと収まる大きさ(ただしModuleSize以上)
				int w = ClipSize.Width - (quiet ? 0 : LeftQuiet + RightQuiet);
				int l = Math.Min(w / (mc + (quiet ? 8 : 0)), ClipSize.Height / (mc + 8));
				if (l > ModuleSize)
				{
					ModuleSize = l;
				}
			}
			if (quiet)
			{
				LeftQuiet = RightQuiet = ModuleSize * 4;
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
			m_DataWidth = mc * ModuleSize;
			Size size = new Size(LeftQuiet + m_DataWidth + RightQuiet, (mc + 8) * m_yModule);
			if (ClipSize.Width != -1 && size.Height < ClipSize.Height)
			{
				size.Height = ClipSize.Height;
			}
			return size;
		}

		/// <summary>
		/// 画像生成: 暗モジュールを行ごとにまとめて塗ります。
		/// </summary>
		protected override void OnDrawImage()
		{
			int mc = m_ModuleCount;
			int top = 4 * m_yModule;
			for (int y = 0; y < mc; y++)
			{
				for (int x = 0; x < mc; x++)
				{
					if (m_Modules[x, y] == 0)
					{
						continue;
					}
					int x2 = x;
					while (x2 + 1 < mc && m_Modules[x2 + 1, y] != 0)
					{
						x2++;
					}
					DrawBar(LeftQuiet + x * ModuleSize, top + y * m_yModule, LeftQuiet + (x2 + 1) * ModuleSize, top + (y + 1) * m_yModule);
					x = x2;
				}
			}
		}
	}
}
