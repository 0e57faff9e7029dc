using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Web.UI;
using System.Windows.Forms;
using GrapeCity.BarCode;
using GrapeCity.BarCode.ValueType;
using Xunit;
using ZXing;
using ZXing.Common;

namespace EMML.Tests
{
	/// <summary>
	/// The barcode library (GrapeCityBarCode): each symbology rendered through BarCode and decoded again,
	/// error texts, the evaluation band (the licence stand-in refuses) and the Windows control.
	/// </summary>
	public class BarCodeTests
	{
		static BarCode Make(BarType type, string option, string value)
		{
			BarCode bc = new BarCode();
			bc.Type = type;
			if (type == BarType.UPC)
				bc.UPC = new GrapeCity.BarCode.Options.UPC(option);
			if (type == BarType.Code39 && option != null)
				bc.Code39 = new GrapeCity.BarCode.Options.Code39(option);
			bc.Value = value;
			return bc;
		}

		static Result Decode(Bitmap bmp, BarcodeFormat format)
		{
			BarcodeReader reader = new BarcodeReader();
			reader.Options = new DecodingOptions
			{
				TryHarder = true,
				PossibleFormats = new[] { format },
				AssumeCode39CheckDigit = true,
				UseCode39ExtendedMode = true,
				ReturnCodabarStartEnd = true,
			};
			return reader.Decode(bmp);
		}

		[Theory]
		[InlineData(BarType.JAN13, null, "490123456789", BarcodeFormat.EAN_13, "4901234567894")]
		[InlineData(BarType.JAN8, null, "4901234", BarcodeFormat.EAN_8, "49012347")]
		[InlineData(BarType.UPC, "UPC_A", "03600029145", BarcodeFormat.UPC_A, "036000291452")]
		[InlineData(BarType.UPC, "UPC_E", "0123456", BarcodeFormat.UPC_E, "01234565")]
		[InlineData(BarType.UPC, "UPC_E", "1123456", BarcodeFormat.UPC_E, "11234562")]
		[InlineData(BarType.NW7, null, "a12345b", BarcodeFormat.CODABAR, "A123450B")]
		[InlineData(BarType.Code39, null, "ABC-123", BarcodeFormat.CODE_39, "ABC-123")]
		[InlineData(BarType.Code39, "Full Ascii", "Code39 ok", BarcodeFormat.CODE_39, "Code39 ok")]
		[InlineData(BarType.Code93, null, "Hello93", BarcodeFormat.CODE_93, "Hello93")]
		[InlineData(BarType.Code93, null, "CODE93CODE93CODE93CODE93", BarcodeFormat.CODE_93, "CODE93CODE93CODE93CODE93")]
		[InlineData(BarType.Code128, null, "Hello128", BarcodeFormat.CODE_128, "Hello128")]
		[InlineData(BarType.Code128, null, "12345678", BarcodeFormat.CODE_128, "12345678")]
		[InlineData(BarType.EAN128, null, "0112345678901231", BarcodeFormat.CODE_128, "0112345678901231")]
		public void Symbology_DecodesToItsValue(BarType type, string option, string value, BarcodeFormat format, string expected)
		{
			Bitmap bmp = (Bitmap)Make(type, option, value).CreateBitmap(300);
			Result r = Decode(bmp, format);
			Assert.NotNull(r);
			Assert.Equal(expected, r.Text);
			if (type == BarType.EAN128)
				Assert.Equal("]C1", r.ResultMetadata[ResultMetadataType.SYMBOLOGY_IDENTIFIER]);
			// the human-readable text under the bars keeps its strokes at the screen's and the web page's
			// resolutions too (the 1-bit image once kept only a pixel or two of the anti-aliased text)
			foreach (int dpi in new[] { 96, 100 })
				Assert.True(TextInk((Bitmap)Make(type, option, value).CreateBitmap(dpi)) > 4 * value.Length, dpi + " dpi");
		}

		// Binary Code128: one extended character (FNC4 + its low bits) between runs of the other code set
		// latches to its set, since a SHIFT would cover only the FNC4 and the character would be read in
		// the wrong set.
		[Theory]
		[InlineData("\u0001\u00E1\u0002")]
		[InlineData("a\u0081b")]
		public void Code128_BinaryExtendedCharacterBetweenCodeSetsDecodes(string value)
		{
			BarCode bc = new BarCode();
			bc.Type = BarType.Code128;
			bc.ValueBinary = Array.ConvertAll(value.ToCharArray(), c => (byte)c);
			Assert.Equal(value, Decode((Bitmap)bc.CreateBitmap(300), BarcodeFormat.CODE_128).Text);
		}

		// bar-coloured pixels above the evaluation band in the columns that hold no bar at the top: the text
		static int TextInk(Bitmap bmp)
		{
			int n = 0;
			for (int y = 0; y < bmp.Height && BlackIn(bmp, y) <= bmp.Width * 3 / 4; y++)
				for (int x = 0; x < bmp.Width; x++)
					if (bmp.GetPixel(x, y).R == 0 && bmp.GetPixel(x, 0).R != 0) n++;
			return n;
		}

		[Theory]
		[InlineData("UPC_Add2,Value=12", "12")]
		[InlineData("UPC_Add5,Value=12345", "12345")]
		public void UpcAddOn_DecodesWithItsExtension(string option, string addOn)
		{
			Bitmap bmp = (Bitmap)Make(BarType.UPC, option, "03600029145").CreateBitmap(300);
			Result r = Decode(bmp, BarcodeFormat.UPC_A);
			Assert.Equal("036000291452", r.Text);
			Assert.Equal(addOn, r.ResultMetadata[ResultMetadataType.UPC_EAN_EXTENSION]);
		}

		[Fact]
		public void PostNet_BarsFollowTheStandard()
		{
			// No FixLength: the value's own length plus the check digit (1+2+3+4+5 = 15 -> 5).
			Bitmap bmp = (Bitmap)Make(BarType.PostNet, null, "12345").CreateBitmap(300);
			int x0 = 0;
			while (bmp.GetPixel(x0, 0).R != 0) x0++;
			int bottom = 0;
			while (bmp.GetPixel(x0, bottom + 1).R == 0) bottom++;
			StringBuilder bars = new StringBuilder();
			for (int x = 0; x < bmp.Width; x++)
			{
				if (bmp.GetPixel(x, bottom).R != 0) continue;
				bars.Append(bmp.GetPixel(x, 0).R == 0 ? '1' : '0');
				while (x < bmp.Width && bmp.GetPixel(x, bottom).R == 0) x++;
			}
			// frame, 1 2 3 4 5, check 5, frame (weights 7 4 2 1 0, 0 = 11000)
			Assert.Equal("1" + "00011" + "00101" + "00110" + "01001" + "01010" + "01010" + "1", bars.ToString());
		}

		[Theory]
		[InlineData(BarType.JAN13, "12AB", BarCodeException.EnumErrorCode.BadValue, "使用できない文字があります。")]
		[InlineData(BarType.JAN13, "1234567890123", BarCodeException.EnumErrorCode.TooBigValue, "データが大きすぎます。")]
		[InlineData(BarType.Code39, "", BarCodeException.EnumErrorCode.NotHaveValue, "データがありません。")]
		[InlineData(BarType.Code39, "AB#", BarCodeException.EnumErrorCode.BadValue, "使用できない文字があります。")]
		public void BadInput_RaisesItsError(BarType type, string value, BarCodeException.EnumErrorCode code, string text)
		{
			BarCodeException e = Assert.Throws<BarCodeException>(() => Make(type, null, value).CreateBitmap(300));
			Assert.Equal(code, e.ErrorCode);
			Assert.Equal(text, e.Message);
		}

		[Fact]
		public void BadSize_RaisesValueError()
		{
			BarCodeException e = Assert.Throws<BarCodeException>(() => new BarCode().Quiet = new Quiet("wide", ""));
			Assert.Equal("フィールドの値が違います。", e.Message);
		}

		static int BlackIn(Bitmap bmp, int y)
		{
			int n = 0;
			for (int x = 0; x < bmp.Width; x++)
				if (bmp.GetPixel(x, y).R == 0) n++;
			return n;
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void Unlicensed_DrawsTheEvaluationBand(bool viaWebParameters)
		{
			BarCode bc;
			if (viaWebParameters)
			{
				// ";221" in the image page's query claimed a valid licence; it must not.
				string prm = "0001;0100;02" + Convert.ToBase64String(Encoding.Default.GetBytes("490123456789")) + ";03-1;221";
				ConstructorInfo ctor = typeof(BarCode).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null);
				bc = (BarCode)ctor.Invoke(new object[] { Convert.ToBase64String(Encoding.Default.GetBytes(prm)) });
			}
			else
				bc = Make(BarType.JAN13, null, "490123456789");
			Bitmap bmp = (Bitmap)bc.CreateBitmap(300);
			// 4 mm at 300 dpi = 47 rows, the top fifth blank, the rest filled in the bar colour
			Assert.True(BlackIn(bmp, bmp.Height - 10) > bmp.Width * 3 / 4);
			Assert.Equal(0, BlackIn(bmp, bmp.Height - 47 + 3));
			Assert.Equal("4901234567894", Decode(bmp, BarcodeFormat.EAN_13).Text);
		}

		[Fact]
		public void Control_ShowsTheBarcodeAndKeepsItsSize()
		{
			using (Form form = new Form())
			{
				BarCodeWin win = new BarCodeWin();
				form.ClientSize = new Size(400, 200);
				form.Controls.Add(win);
				form.Show();
				win.Value = "490123456789";
				Application.DoEvents();
				Size first = win.Size;
				// a rebuild keeps the size (the band is part of it)
				win.Value = "490123456780";
				win.Value = "490123456789";
				Application.DoEvents();
				Assert.Equal(first, win.Size);
				Assert.Equal(new Size(113, 57), first);

				Bitmap shot = new Bitmap(win.Width * 4, win.Height * 4);
				using (Bitmap screen = new Bitmap(win.Width, win.Height))
				using (Graphics g = Graphics.FromImage(shot))
				{
					win.DrawToBitmap(screen, new Rectangle(Point.Empty, win.Size));
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
					g.DrawImage(screen, new Rectangle(Point.Empty, shot.Size));
				}
				Assert.Equal("4901234567894", Decode(shot, BarcodeFormat.EAN_13).Text);
			}
		}

		static void RenderControls()
		{
			BarCodeWeb text = new BarCodeWeb();
			text.Type = BarType.Code128;
			text.Value = "ABC";
			text.Dpi = new Dpi("300", "");
			BarCodeWeb binary = new BarCodeWeb();
			binary.Type = BarType.Code128;
			binary.ValueBinary = Encoding.ASCII.GetBytes("BINARY");
			binary.Dpi = new Dpi("300", "");
			AppDomain.CurrentDomain.SetData("src", new[] { ImageSrc(text), ImageSrc(binary) });
		}

		static string ImageSrc(BarCodeWeb web)
		{
			StringWriter html = new StringWriter();
			web.RenderControl(new HtmlTextWriter(html));
			return ImageSrc(html.ToString());
		}

		static string ImageSrc(string s)
		{
			int i = s.IndexOf("src=\"") + 5;
			return WebUtility.HtmlDecode(s.Substring(i, s.IndexOf('"', i) - i));
		}

		[Fact]
		public void WebControl_ImagePageDrawsTheControlsValue()
		{
			// System.Web replaces the configuration of the domain it runs in, so the controls render in one of their own
			AppDomain web = AppDomain.CreateDomain("web", null, AppDomain.CurrentDomain.SetupInformation);
			web.DoCallBack(RenderControls);
			string[] sources = (string[])web.GetData("src");
			AppDomain.Unload(web);
			string src = sources[0];
			Assert.StartsWith("/_BarCode.aspx?", src);
			// the same with a Japanese font name, as Windows reports it: its bytes give a '+'
			string prm = "001;016;02" + Convert.ToBase64String(Encoding.Default.GetBytes("ABC")) + ";03-1;10IPAゴシック\u000112\u00010;12300;13";
			string plusSrc = "/_BarCode.aspx?" + Convert.ToBase64String(Encoding.Default.GetBytes(prm));
			Assert.Contains("+", plusSrc);

			// the example host serves its page (examples/BarCodeWebHost/Default.aspx) at / and
			// GrapeCityBarCode/web/_BarCode.aspx through System.Web
			string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(root, "examples/BarCodeWebHost/bin/Debug/net48/BarCodeWebHost.exe") + "\" \"" + Path.Combine(root, "GrapeCityBarCode/web") + "\" " + port);
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			using (Process host = Process.Start(psi))
			{
				try
				{
					Assert.StartsWith("listening", host.StandardOutput.ReadLine());
					WebClient client = new WebClient();
					// the page holds the control: a Code128 of EMML-2026
					string pageSrc = ImageSrc(client.DownloadString("http://127.0.0.1:" + port + "/"));
					Assert.StartsWith("/_BarCode.aspx?", pageSrc);
					foreach (var c in new[] { Tuple.Create(pageSrc, "EMML-2026"), Tuple.Create(src, "ABC"), Tuple.Create(plusSrc, "ABC"), Tuple.Create(sources[1], "BINARY") })
					{
						byte[] png = client.DownloadData("http://127.0.0.1:" + port + c.Item1);
						using (Bitmap bmp = new Bitmap(new MemoryStream(png)))
							Assert.Equal(c.Item2, Decode(bmp, BarcodeFormat.CODE_128).Text);
					}
				}
				finally
				{
					host.Kill();
				}
			}
		}
	}
}
