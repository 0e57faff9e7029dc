/*
 * Draws a 24-hour clock face and shades each one-hour slice by which of three groups claims that
 * hour. OnPaint and paintReturn both start with makePaintRange, which copies start and end hours
 * for six entries from the TimeZoneConfig in _config into startHour and endHour. It then folds
 * them into the shared groupBelong table, one row per hour and one column per pair of entries.
 * Each hour row then picks a colour code and DrawGroup fills a 15-degree pie slice for it. Setting
 * Value invalidates the control, which triggers a full repaint from the new configuration.
 */
namespace TELRALOR.EMML.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using TELRALOR.EMML.Node;
	/// <summary>
	/// 円グラフで時間帯を設定するコントロールです。
	/// </summary>	
	public class CircleGraphControl : System.Windows.Forms.Control
	{
		/// <summary>
		/// Offset in pixels of the circle's bounding box from the control's top-left corner. With
		/// circleSize 200, the centre works out to (200+6)/2+20 = 123 on both axes.
		/// </summary>
		private const int cirlceStartingPoint = 20;
		/// <summary>
		/// 設計に必要なコンポーネント変数
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary> 表示用円のサイズ </summary>
		private	int	circleSize	= 200;
		/// <summary>
		/// Holds each entry's start and end hours. makePaintRange reads indices 0 through 5 from
		/// it, so it must answer for each of those.
		/// </summary>
		private TimeZoneConfig _config = new TimeZoneConfig();
		/// <summary> 表示しないグループを判定するための数 </summary>
		private int d = 300;
		/// <summary> 時間帯が含まれるかのテーブル(一時間ごとに、グループ番号の配列)</summary>
		private byte[] groupBelongAsHour = new byte[25];
		/// <summary> 開始時間のテーブル(グループ数の配列) </summary>
		private int[] startHour = new int[6];
		/// <summary> 終了時間のテーブル(グループ数の配列) </summary>
		private int[] endHour = new int[6];
		/// <summary> 時間帯が含まれるかのテーブル(一時間ごとに、グループ番号の配列) </summary>
		private int[,] groupBelong = new int[25,3];

		public CircleGraphControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 使用しているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// ディポーザルの実行状況
			if( disposing )
			{
				// コンポーネントがNULLではない
				if (components != null)
				{
					// ディポーザルの実行
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region コンポーネント デザイナー生成コード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			// コンポーネントの生成
			this.components = new System.ComponentModel.Container();
			// 表示サイズの設定
			this.Size = new System.Drawing.Size(200,200);
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 円グラフ情報を取得/設定します。
		/// </summary>
		/// <remarks>
		///		<para>【処理概要】</para>
		///		<list type="number">
		///			<item>データが設定されたら再描画します。</item>
		///		</list>
		/// </remarks>
		/// <returns>
		///		<para>取得した時間帯数設定値</para>
		/// </returns>
		/// <exception cref="なし"></exception>
		public TELRALOR.EMML.Node.TimeZoneConfig Value
		{
			get {return _config;}
			// Invalidate queues a repaint, so OnPaint rebuilds the hour tables from the new
			// configuration without the caller doing it.
			set {_config = value;
				this.Invalidate();}
		}
		#endregion

		#region 描画関連
		/// <summary>
		/// 円グラフ枠を描画します。
		/// </summary>
		/// <param name="g">グラフィックオブジェクト</param>
		/// <remarks>
		///		<para>【処理概要】</para>
		///		<list type="number">
		///			<item>ブラシ、ペンオブジェクト生成</item>
		///			<item>外枠楕円描画</item>
		///			<item>目盛り設定</item>
		///			<item>フォント設定</item>
		///			<item>時間値設定(0～24+)</item>
		///		</list>
		/// </remarks>
		/// <returns>
		///		<para>なし</para>
		/// </returns>
		/// <exception cref="なし"></exception>
		private void DrawFrame(Graphics g)
		{
			// ブラシを生成する
			SolidBrush bru = new SolidBrush(Color.Black);
			// ペンを生成する
			Pen pen = new Pen(Color.Black,3);
			// 楕円を描画する
			g.DrawEllipse(pen,21,21,circleSize + 4,circleSize + 4);
			// 目盛りの角度を定義する
			double q = 0;
			double sin = 0;
			double cos = 0;
			// Radius for tick labels. Integer division gives 206/2 = 103, matching the 204-pixel
			// ellipse drawn at 21,21 whose centre is 123.
			double piyo = (circleSize + 6) / 2;
			// X、Yを定義し、初期化する
			double x = (circleSize + 6) / 2 + cirlceStartingPoint;
			double y = (circleSize + 6) / 2 + cirlceStartingPoint;
			// 円の中心を定義し、初期化する
			double px = (circleSize + 6) / 2 + cirlceStartingPoint;
			double py = (circleSize + 6) / 2 + cirlceStartingPoint;
			// 目盛りの長さを定義し、初期化する
			int scaleSize = 5;
			// ブラシ、フォントを設定する
			SolidBrush sb = new SolidBrush(SystemColors.WindowText);
			Font f = new Font("MS ｺﾞｼｯｸ",10, FontStyle.Bold);
			const int namiSize = 8;
			// 24時間分描画する
			for(int i = 1; i <= 24; i ++)
			{
				// 角度を作る
				q = 180/((double)(i)*15)					;
				// 三角関数を算出する
				sin = Math.Sin(Math.PI / q - (Math.PI / 2));
				// Since q = 180/(i*15), π/q is i*15 degrees in radians. Subtracting π/2 puts hour
				// 0 at the top and runs clockwise in screen coordinates. For i = 6 the angle is 0,
				// so cos = 1 and sin = 0.
				cos = Math.Cos(Math.PI / q - (Math.PI / 2));
				// 6で割り切れる場合？
				if(i % 6 == 0)
					// 目盛りの長さを設定する
					scaleSize = 6;
				// 6で割り切れない場合
				else
					// 目盛りの長さを設定する
					scaleSize = 4;
				// 位置を算出する
				x = px + piyo * cos - 5;
				// For i = 6: x = 123 + 103·1 − 5 = 221 and y = 123 + 0 − 5 = 118, which is the
				// right edge of the ring.
				y = py + piyo * sin - 5;
				int textX=0, textY=0;
				// The unit offsets push each ordinary label outward by quadrant: hours 1–5 right
				// and up, 7–11 right and down, 13–17 left and down, 19–23 left and up.
				if (i>=1 && i<=5)
				{
					textX = 1;
					textY = -1;
				}
				else if (7<=i && i<=11)
				{
					textX = 1;
					textY = 1;
				}
				else if (13<=i && i<=17)
				{
					textX = -1;
					textY = 1;
				}
				else if (19<=i && i<=23)
				{
					textX = -1;
					textY = -1;
				}
				// Hours 6, 12, 18 and 24 use the bold font with their own offsets. Hour 24 is
				// labelled "0" because it sits at the same point as midnight.
				switch(i)
				{
					// 6時間の場合
					case 6:
						g.DrawString(i.ToString(),f,Brushes.Black,(int)x+namiSize-1,(int)y-2);
						break;
					case 12:
						g.DrawString(i.ToString(),f,Brushes.Black,(int)x-3,(int)y+namiSize+1);
						break;
					case 18:
						g.DrawString(i.ToString(),f,Brushes.Black,(int)x-namiSize-5,(int)y-2);
						break;
					// 24時間の場合
					case 24:
						g.DrawString("0",f,Brushes.Black,(int)x+1,(int)y-10);
						break;
						// 上記の場合ではない場合
					default:
						break;
				}
				if (i%6!=0)
				{
					// Hours that are not multiples of 6 use the control's own Font rather than the
					// bold one.
					g.DrawString(i.ToString(),Font,Brushes.Black,(int)x+textX*(namiSize-1),(int)y+textY*(namiSize-1));
				}
			}
		}


		/// <summary>
		/// 描画範囲の設定を行います。
		/// </summary>		
		/// <param name="startHour">開始時</param>		
		/// <param name="endHour">終了時</param>		
		/// <param name="group">グループ番号(0～5)</param>
		/// <remarks>
		///		<para>【処理概要】</para>
		///		<list type="number">
		///			<item>開始時間…外枠からの角度をラジアンで指定します。</item>
		///			<item>終了時間…外枠からの角度をラジアンで指定します。</item>
		///		</list>
		/// </remarks>
		/// <returns>
		///		<para>なし</para>
		/// </returns>
		/// <exception cref="なし"></exception>
		private void DrawGroup(int startHour, int endHour, int group)
		{
			// 使用するグラフィック等の初期化
			Graphics g = CreateGraphics();
			double q = 0;
			double x = (circleSize + 6) / 4;/*	円の直径			*/
			double piyo = (circleSize + 6) / 2;
			double py = (circleSize + 6) / 2;
			// 描画開始(度)
			float sta = startHour * 15 - 90;
			// 描画終了(度)
			float end = endHour * 15 - 90;
			// FillPie measures angles clockwise from the positive x axis, so hour*15 − 90 puts
			// hour 0 at the top. For example, hours 3 to 4 give a start of −45 and a sweep of 15
			// degrees.
			double sin, cos;
			SolidBrush bru = new SolidBrush(Color.Black);
			string s = "A";
			// Codes 0–2 colour a single group A–C. Code 3 marks an hour claimed by more than one
			// group, and code 4 paints an unclaimed hour white.
			if(group == 0){ bru.Color = Color.PaleGreen; s = "A";}
			else if(group == 1){ bru.Color = Color.FromArgb(255, 192, 192); s = "B";}
			else if(group == 2){ bru.Color = Color.Lavender; s = "C";}
			else if(group == 3){ bru.Color = Color.Silver; s = "重複";}
			else if(group == 4){ bru.Color = Color.FromArgb(255, 255, 255);}
			// 円を描画する
			g.FillPie(bru,cirlceStartingPoint + 2,cirlceStartingPoint + 2,circleSize + 1 + 1,circleSize + 1 + 1,sta,end - sta);
			bru.Dispose();
			// Each call gets its own Graphics from CreateGraphics, so that object and the brush
			// are released here, once per hour slice.
			g.Dispose();
			// 開始時間 ＜＞ 終了時間
			if(startHour != endHour)
			{
				q = 180/((double)(end - (end - sta) / 2 * 1))																;				
				sin = Math.Sin(Math.PI / q);
				cos = Math.Cos(Math.PI / q);		
			}
		}


		/// <summary>
		/// 表示範囲を作成します。
		/// </summary>
		/// <remarks>
		///		<para>【処理概要】</para>
		///		<list type="number">
		///			<item>描画範囲テーブルのクリア</item>
		///		</list>
		/// </remarks>
		/// <returns>
		///		<para>なし</para>
		/// </returns>
		/// <exception cref="なし"></exception>
		private void makePaintRange()
		{
			// グループ数分繰り返す
			for(int i = 0; i < 6; i ++)
			{
				// テーブルのクリア
				startHour[i] = 0;
				// d is 300, so the test below holds for every i from 0 to 5 and all six entries
				// are read.
				endHour[i] = 0;
				// d以外の場合
				if (i!=d)
				{
					// 設定されている開始時間
					startHour[i] = _config[i].StartHour;
					// 設定されている終了時間
					endHour[i] = _config[i].EndHour;
				}
			}

			for(int j = 0;j < 6;j ++)
			{
				// 24時間分繰り返す	
				for(int k = 0;k < 24 ; k++)
				{
					// j/2 maps the six entries onto three columns (0,1 → 0; 2,3 → 1; 4,5 → 2), so
					// each column is cleared twice. Only rows 0–23 are reset.
					groupBelong[k,j/2] = 0;
				}
			}
			// Hours are marked half-open, from start through end−1. For example, entry 2 with
			// hours 8 and 12 sets rows 8–11 of column 1. A start at or after the end marks
			// nothing, and an end above 25 would run past the 25-row table.
			for(int j = 0; j < 6; j ++)
			{
				// 開始時間から終了時間分繰り返す
				for(int k = startHour[j]; k < endHour[j]; k ++)
				{
					// テーブルに時間帯を落とし込む
					groupBelong[k,j/2] = 1;
				}
			}
		}
		/// <summary>
		/// Redraws only the hour sectors and the midnight line through CreateGraphics, outside the
		/// paint cycle, and leaves the frame and labels untouched.
		/// </summary>
		public void paintReturn()
		{
			makePaintRange();
			int	i;
			// 全時間分繰り返す
			for(i = 0; i < 24; i ++)
			{
				// A群
				if(groupBelong[i,0] == 1 && groupBelong[i,1] == 0 && groupBelong[i,2] == 0)
				{
					DrawGroup(i,i+1,0);
				}
				// B群
				else if(groupBelong[i,0] == 0 && groupBelong[i,1] == 1 && groupBelong[i,2] == 0)
				{
					DrawGroup(i,i+1,1);
				}
				// C群
				else if(groupBelong[i,0] == 0 && groupBelong[i,1] == 0 && groupBelong[i,2] == 1)
				{
					DrawGroup(i,i+1,2);
				}
				// 時間帯が重複
				else if(groupBelong[i,0] + groupBelong[i,1] + groupBelong[i,2] > 1)
				{
					// A sum above 1 means two or more columns claim the hour, so it shows as
					// overlap no matter which groups they are.
					DrawGroup(i,i+1,3);
				}
				else if(groupBelong[i,0] == 0 && groupBelong[i,1] == 0 && groupBelong[i,2] == 0)
				{
					DrawGroup(i,i+1,4);
				}
			}
			Graphics g = CreateGraphics();
			Pen pen = new Pen(Color.Black,3);
			// Draws a vertical line at x = 20+100+5−2 = 123 from y = 23 down to 124. This runs
			// from the top of the ring to the centre, marking hour 0.
			g.DrawLine(pen,20+circleSize/2+5-2,20+3,20+circleSize/2+5	-2,20+circleSize/2+5-1);
			pen.Dispose();
			g.Dispose();
		}
		/// <summary>
		///  表示範囲がのグラフィック情報
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs args)
		{
			base.OnPaint (args);
			// The frame is drawn on the paint surface first. The sectors follow through
			// DrawGroup's own Graphics, and the midnight line comes last so it sits on top.
			DrawFrame(args.Graphics);
			makePaintRange();
			int	i;
			// 全時間分繰り返す
			for(i = 0; i < 24; i ++)
			{
				// A群
				if(groupBelong[i,0] == 1 && groupBelong[i,1] == 0 && groupBelong[i,2] == 0)
				{
					DrawGroup(i,i+1,0);
				}
				// B群
				else if(groupBelong[i,0] == 0 && groupBelong[i,1] == 1 && groupBelong[i,2] == 0)
				{
					DrawGroup(i,i+1,1);
				}
				// C群
				else if(groupBelong[i,0] == 0 && groupBelong[i,1] == 0 && groupBelong[i,2] == 1)
				{
					DrawGroup(i,i+1,2);
				}
				// 時間帯が重複
				else if(groupBelong[i,0] + groupBelong[i,1] + groupBelong[i,2] > 1)
				{
					DrawGroup(i,i+1,3);
				}
				else
				{
					// Reached only when no column claims the hour, which matches the explicit
					// all-zero test in paintReturn.
					DrawGroup(i,i+1,4);
				}
			}
			Graphics g = args.Graphics;
			Pen pen = new Pen(Color.Black,3);
			g.DrawLine(pen,20+circleSize/2+5-2,20+3,20+circleSize/2+5	-2,20+circleSize/2+5-1);
			pen.Dispose();
		}
		#endregion

	}
}
