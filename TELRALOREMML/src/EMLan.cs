/*
 * Talks to one metering device over TCP with a fixed binary frame: five 0xFF lead-in bytes, two
 * address bytes, a command byte, a request/response byte, a two-byte big-endian data length, the
 * data, and a final XOR check byte taken over everything from byte 5 to the end of the data.
 * ReadFromEmonitor opens one connection and runs a fixed series of read commands. Each one writes
 * a request, polls the stream until a frame of the expected length arrives, validates it and
 * upserts the decoded values into SQLite, all inside one transaction that is committed only if no
 * step throws. The send methods and property setters each open their own connection, write one
 * frame and expect a short reply whose single data byte is 0x06. They all share the tcpC,
 * netStream, netstream_open and lastDateTime fields, so every exchange replaces the previous
 * connection and lastDateTime must be read before the commands that use it. Errors are reported
 * through OnError after ExceptionToString shortens known socket messages.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;
using TELRALOR.EMML.Node;
using Finisar.SQLite;

namespace TELRALOR.EMML {
	public partial class EMLan : EMonitor {
		//イーサネットパケットレイアウト
		//[0]-[4]			STX(0xff)
		//[5][6]			予備アドレス
		//[7]				コマンド
		//[8]				応答区分
		//[9][10]			ﾃﾞｰﾀ長
		//[11]				ﾃﾞｰﾀ１
		//[12]				ﾃﾞｰﾀ２

		//externメソッド宣言
		[DllImport("sqlite3", EntryPoint="sqlite3_set_flags")]
		private static extern void sqlite3_set_flags(int flags);

		//リアルタイムデータ時間帯データ
		private int[] tz=new int[24]; 

		/// <summary>
		/// Client of the exchange in progress. ReadFromEmonitor, GetLockStatus and each method that
		/// sends to the device replace it with a new TcpClient and close it in a finally block;
		/// some of those blocks close it only when no download is running.
		/// </summary>
		private TcpClient tcpC;
		/// <summary>
		/// Stream of tcpC used by every frame read and write. It is closed after a completed
		/// exchange, and on failure by the catch blocks while netstream_open is set.
		/// </summary>
		private NetworkStream netStream;

		//受信日時
		private DateTime dateTime;
		/// <summary>
		/// Device clock as read by GetLastDateTime. GetMonthData, GetMonthTotalData,
		/// GetMonthTimeZone, GetHolidayData and GetPriceData build requests or keys from it,
		/// ReadFromEmonitor uses it as the end of the half-hour requests and GetRealData stores it,
		/// so GetLastDateTime has to run first on each connection.
		/// </summary>
		private DateTime lastDateTime;

		/// <summary>
		/// Set to true before every validation throw and after a frame passes its check byte. Catch
		/// blocks close netStream only while it is true and then clear it, so one failure does not
		/// close the same stream twice.
		/// </summary>
		private bool netstream_open=false;

		private int retry_cnt = 0;

		/// <summary>
		/// Backing store for State, starting at 64, which is bit 0x40 alone. GetRealData replaces
		/// the whole value with the device alarm byte, and successful setting transfers OR 0x40
		/// back in.
		/// </summary>
		private int _state = 64;
		/// <summary>
		/// Lock flag from the last successful GetLockStatus: true when the reply's data byte is
		/// 0x01. SetLockConfig reads it immediately after calling GetLockStatus to preset its
		/// dialog.
		/// </summary>
		private bool lock_status = false;

		/// <summary>
		/// Passes the fixed type code "L", the same value the Type property returns, to the
		/// EMonitor base together with the name, address and parent node.
		/// </summary>
		public EMLan( string name, string address, EMNode parent ) : base( "L", name, address, parent ) {}
		public EMLan() : base() {}

		// EMLanの型(固定)
		public override String Type {
			get { return "L"; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public override int State {
			get {
				return _state;
			}
			// Every assignment raises OnChangeState, even when the value is unchanged. Compound
			// forms such as State|=0x40 read through the getter and then write through this
			// setter, so they raise it as well.
			set {
				_state = value;
				OnChangeState( new NodeEventArgs( Parent, null ) );
			}
		}

		//デマンド警報の通報（DemandAlarmListener から）
		public void NotifyDemandAlarm(byte data) {
			// The alarm byte appears in decimal inside the notification text; for example, a byte
			// of 5 gives a message ending in (5).
			OnNotify( new NodeEventArgs( Parent, String.Format("デマンド警報 ({0})", data) ) );
		}

		//ダウンロードコマンド
		//ダウンロード時にスレッドから呼び出される処理
		public override void GetDataFromEMonitor( Object parameter ) {
			// Entry point for the download thread. The parameter must be a boxed bool: true for a
			// full history read, false to fetch only what is newer than the stored time.
			// ReadFromEmonitor either returns true or throws, so a failed read propagates out of
			// here without an OnUpdate event.
			Console.WriteLine( "GetDataFroMEMonitor(): type:{0}, address:{1}", Type, this.Address );

			if( ReadFromEmonitor( (bool)parameter) ) {
				OnUpdate( new NodeEventArgs( Parent, null ) );
			}
		}

		//データ読み込み
		private bool ReadFromEmonitor( bool flag) {	//LAN取得

			// Root must be an EMRootGroup; its PortSetting supplies the TCP port for every
			// connection this class makes.
			EMRootGroup rootg = (EMRootGroup)Root;

			// One write connection and one transaction cover every read command below. A failure
			// anywhere rolls back all tables written during this download, including rows already
			// upserted by earlier commands.
			using (EMDBConnection conn = EMWriteConnection.GetConnection()) {//EMDBConnection

				SQLiteTransaction tns = conn.BeginTransaction() as SQLiteTransaction;
				try {

					// IPAddress.Parse needs Address to be a literal IP address and throws
					// FormatException for a host name. Connect throws for a refused or unreachable
					// device. Both land in the catch below, which rolls back and rethrows.
					tcpC = new TcpClient();	//TcpClient tcpC;
					Console.WriteLine("{0}",rootg.PortSetting.Port);
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream( );

					// Order matters here. GetLastDateTime sets lastDateTime, which the later
					// commands put into their requests. It is also the only read command in this
					// sequence that first discards bytes already waiting on the stream.
					GetLastDateTime();
					GetBasicConfig(conn);
					GetDemandTarget(conn);
					GetMonthTarget(conn);
					GetWorkDay(conn);
					GetTimeZone(conn);
					GetHolidayData(conn);
					// Incremental read: the stored time is compared with the device clock and only
					// the missing span is requested. The else branch at the end always requests
					// the maximum span.
					if(!flag){ //継続読み込み"もっと読み込む"

						DateTime lastDatetime;

						using (SQLiteCommand comm = conn.CreateCommand() as SQLiteCommand) {
							comm.CommandText = "SELECT * FROM emonitor WHERE no=?";
							comm.CreateAndAddUnnamedParameters();
							comm.Parameters[0].Value = this._no;

							using (SQLiteDataReader reader = comm.ExecuteReader()) {
								if (reader.Read()) {
									// Reads column ordinal 6 of SELECT *, so the result depends on
									// the column order of the emonitor table.
									lastDatetime = reader.GetDateTime(6);
								}else{
									// With no stored row the gap from MinValue is hundreds of
									// thousands of days, which selects the largest request set
									// below.
									lastDatetime = DateTime.MinValue;
								}
							}
						}

						//最新日付が帰って来てないなら取りに行く
						if(lastDateTime.CompareTo(lastDatetime)>=0){
							// Reached only when the device clock (field lastDateTime) is not
							// earlier than the stored time (local lastDatetime); otherwise no
							// history command runs at all. ts.Days is the whole number of days in
							// the gap.
							TimeSpan ts=lastDateTime-lastDatetime;

							// The gap in days falls into one of four tiers: under 14, 14 to 25, 26
							// to 33, and 34 or more. One half-hour request covers at most 20 days,
							// so longer gaps need a second call ending 20 days before the device
							// date.
							if((int)ts.Days>=14){

								if((int)ts.Days>=26){ //＞26

									if((int)ts.Days>=34){ //＞=34

										// For 34 days or more: 20 days ending at the device date
										// plus 15 days ending 20 days earlier, 35 days in all. The
										// month commands ask for 27 and 15 months, the sizes of
										// the arrays those methods decode into.
										GetHalfHourData(conn,lastDateTime,20);
										GetHalfHourData(conn,lastDateTime.AddDays(-20),15);

										GetMonthData(conn,27);
										GetMonthTotalData(conn,15);
										GetMonthTimeZone(conn,15);
									}else{//26<=ts<34

										GetHalfHourData(conn,lastDateTime,20);
										// For 26 to 33 days, the second call covers the rest. A
										// 30-day gap asks for 20 days, then 30-19 = 11 days ending
										// 20 days earlier, 31 days in all, which includes the
										// current day.
										GetHalfHourData(conn,lastDateTime.AddDays(-20),(int)ts.Days-19);

										GetMonthData(conn,27);
										GetMonthTotalData(conn,15);
										GetMonthTimeZone(conn,15);
									}
								}else{//14<=ts<26

									// For 14 to 25 days, only a gap over 19 needs the split: 22
									// gives 20 days plus 3. Otherwise a single call of ts.Days+1
									// is made, so 16 gives 17 days.
									if((int)ts.Days>19) {

										GetHalfHourData(conn,lastDateTime,20);
										GetHalfHourData(conn,lastDateTime.AddDays(-20),(int)ts.Days-19);
									}else{

										GetHalfHourData(conn,lastDateTime,(int)ts.Days+1);
									}

									// The monthly energy count follows the day gap here, so 22
									// gives 23. That stays within the 27 entries GetMonthData can
									// hold, because this branch ends at 25 days.
									GetMonthData(conn,(int)ts.Days+1);
									GetMonthTotalData(conn,15);
									GetMonthTimeZone(conn,15);
								}//else
							}else{//ts<14

								// Under 14 days, every command gets ts.Days+1. A gap of 0, meaning
								// the same day, still asks for one day and one month.
								GetHalfHourData(conn,lastDateTime,(int)ts.Days+1);
								GetMonthData(conn,(int)ts.Days+1);
								GetMonthTotalData(conn,(int)ts.Days+1);
								GetMonthTimeZone(conn,(int)ts.Days+1);
							}
						}
					}else {//update時は以下は必ず無し=最初から登録

						// Full read: the same request set as a gap of 34 days or more, whatever
						// time is stored.
						GetHalfHourData(conn,lastDateTime,20);
						GetHalfHourData(conn,lastDateTime.AddDays(-20),15);
				    
						GetMonthData(conn,27);
						GetMonthTotalData(conn,15);
						GetMonthTimeZone(conn,15);
					}

					// GetRealData runs last, so emonitor.lastdatetime and State are written only
					// after every earlier read command has succeeded on this connection.
					GetPriceData(conn);
					GetPeakData(conn);
					GetRealData(conn);

					// All table writes of this download become visible together at this point;
					// before it, a failure discards every one of them.
					tns.Commit();

					netStream.Close();

				}catch(Exception e){
					OnError(new NodeEventArgs(Parent, ExceptionToString(e) ));
					tns.Rollback();
            
					// Closes the stream only when a receive routine marked it open, then clears
					// the flag so a later catch does not close it again.
					if(netstream_open){	netStream.Close(); netstream_open=false; }

					// The error is both reported through OnError and rethrown, so the caller of
					// GetDataFromEMonitor also sees the exception.
					throw;
				}finally{
	        
					// Runs on success and failure alike. tcpC is assigned first thing in the try,
					// so here it refers to this download's client.
					tcpC.Close();
				}
			}//using
	    
			return true;
		}

		private void wait(int out_count,int in_count){
			// Spins out_count times in_count empty iterations without sleeping, so the delay
			// depends on processor speed rather than on a clock.
			int i,j;

			for(i=0;i<out_count;i++){
				for(j=0;j<in_count;j++){
				}
			}
		}

		//最終日時読み込みコマンド送信
		private bool GetLastDateTime() {
			// Sends the read-time command (byte 7 = 0x32) and waits for a reply with exactly 7
			// data bytes. It checks the header, length and check byte, then sets lastDateTime. It
			// returns true or throws TcpIpException, and the other read commands repeat the same
			// receive and validation steps.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;

			int cnt=0;
			byte[] rdummy_buf = new byte[128];

			// Polls DataAvailable up to 51 times without sleeping and discards at most one read of
			// up to 128 bytes. Only bytes that are already buffered get cleared; anything arriving
			// later remains.
			do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
				if (netStream.DataAvailable) {
					recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
					cnt=0;
					break;
				}
				cnt++;
			}while(cnt<=50);
			cnt=0;

			// Read requests carry no data, so length bytes 9 and 10 are zero. The last byte is the
			// XOR of bytes 5 to 10: 0x30^0x30^0x32^0x30^0x00^0x00 = 0x02.
			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x32,
				0x30,0x00,0x00,0x02}; 

			//"最終日時の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			// Holds the whole reply; with 7 data bytes a valid frame is 19 bytes long.
			byte[] buf = new byte[128];    //受信バッファ
			buff_point=0;
			flag=false;

			// Each pass either appends what has arrived or, when nothing is waiting, sleeps 200
			// ms. Only idle passes are counted, so the loop gives up after 26 idle passes, about
			// 5.2 seconds of silence, however long a slowly arriving reply takes overall.
			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					// At least 12 bytes must be present before the header, including both length
					// bytes, can be checked.
					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						// Once 12 bytes are present, the header is checked again after every new
						// chunk. Each mismatch throws a TcpIpException with its own message, which
						// ExceptionToString passes on unchanged.
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x32)||(buf[8]!=0x31)){ //異常レスポンス
						// A good reply echoes the command byte with 0x31 in byte 8. The pair 0x47,
						// 0x30 in bytes 7 and 8 gets the general communication-abort message; any
						// other pair gets the command-specific error.
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("時刻読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x07)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					// The length is big-endian, buf[9]*256+buf[10]. A full frame is 11 header
					// bytes, len data bytes and one check byte, hence len+12: a length of 7 gives
					// 19 bytes.
					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					// The check byte is the last byte received. It is compared below with the XOR
					// of bytes 5 through the end of the data.
					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			// Reached after 26 idle polls without a complete frame.
			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<18;i++){
				// Covers bytes 5 to 17: the address, command, response and length bytes plus the 7
				// data bytes.
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			// Data bytes: a two-byte big-endian year, then month, day, hour, minute and second at
			// one byte each.
			int year=buf[11]*256+buf[12];
			int month=buf[13];
			int day=buf[14];
			int hour=buf[15];
			int minute=buf[16];
			int second=buf[17];
			Console.WriteLine("{0}/{1}/{2} {3}:{4}:{5}", year, month, day, hour, minute, second);

			// DateTime.Parse uses the current culture and throws FormatException for out-of-range
			// fields such as month 0. That aborts and rolls back the whole download.
			lastDateTime=DateTime.Parse(year.ToString()+"/"+month.ToString()+"/"+day.ToString()+" "+hour.ToString()+":"+minute.ToString()+":"+second.ToString());

			return true;
		}

		//基本設定読み込みコマンド送信
		private bool GetBasicConfig(IDbConnection conn) {
			// Reads the device's product code, version and metering constants. Code and version
			// are written to emonitor, and the constants are upserted into config keyed by
			// this._no.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			// Request with command byte 0x31 and no data. The reply must carry 16 data bytes.
			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x31,
				0x30,0x00,0x00,0x01}; 
			byte[] buf = new byte[128];    //受信バッファ

			//"基本設定の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			// Same receive loop as GetLastDateTime. This command does not discard waiting bytes
			// first, so the previous reply must have been read completely.
			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x31)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("基本設定読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x10)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					// 16 data bytes: 7 ASCII product code, 5 ASCII version, then one byte each for
					// PT, CT1, CT2 and the pulse setting.
					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<27;i++){
				// The XOR runs over bytes 5 to 26: six header bytes after the lead-in and the 16
				// data bytes.
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			byte[] transferData1 = new byte[7];   // 品番コード用の配列
			byte[] transferData2 = new byte[5];   // ヴァージョン用の配列

			for(i=0;i<7;i++){
				transferData1[i]=buf[11+i];         // 品番コード取得
			}
			// ASCII decoding turns each byte into one character, so the code string always has 7
			// characters and the version 5.
			string code = System.Text.Encoding.ASCII.GetString(transferData1);
			Console.WriteLine("品番コード {0} ", code);

			for(i=0;i<5;i++){
				transferData2[i]=buf[18+i];         // ヴァージョン取得
			}
			string version = System.Text.Encoding.ASCII.GetString(transferData2);
			Console.WriteLine("Ver {0} ", version);

			// These are single raw bytes, stored as read. ConfigureBasicConfig is where the pulse
			// byte gets interpreted.
			int pt=buf[23]; //VT番号
			Console.WriteLine("VT番号 {0} ", pt); 
			int ct1=buf[24]; //Ct番号1
			Console.WriteLine("Ct番号1 {0} ", ct1); 
			int ct2=buf[25]; //Ct番号2
			Console.WriteLine("Ct番号2 {0} ", ct2);
			int puls=buf[26]; //パルス定数
			Console.WriteLine("パルス定数 {0} [kWh]", puls);

			using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="UPDATE emonitor SET code=?,version=? WHERE no=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=code;
				comm.Parameters[1].Value=version;
				comm.Parameters[2].Value=this._no;
				comm.ExecuteNonQuery();
			}//using 

			// This is the select-then-write upsert used throughout the class. A row for this._no
			// is looked up first, then INSERT runs when none exists and UPDATE when one does.
			bool insert=true;
			using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="SELECT * FROM config WHERE no=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=this._no;
				using(SQLiteDataReader reader=comm.ExecuteReader()) {
					if(reader.Read()) insert=false;
				}//using
			}//using

			using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				if(insert){
					comm.CommandText="INSERT INTO config(no,pt,ct1,ct2,puls) VALUES(?,?,?,?,?)";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;
					comm.Parameters[1].Value=pt;
					comm.Parameters[2].Value=ct1;
					comm.Parameters[3].Value=ct2;
					comm.Parameters[4].Value=puls;
				}else{
					comm.CommandText="UPDATE config SET pt=?,ct1=?,ct2=?,puls=? WHERE no=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=pt;
					comm.Parameters[1].Value=ct1;
					comm.Parameters[2].Value=ct2;
					comm.Parameters[3].Value=puls;
					comm.Parameters[4].Value=this._no;
				}
				comm.ExecuteNonQuery();
			}//using

			return true;
		}

		//デマンド目標読み込みコマンド送信
		private bool GetDemandTarget(IDbConnection conn) {
			// Reads the demand target, the alarm report byte and 24 hourly targets. The first two
			// are upserted into instantaneous and the hourly values into hourly_target.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x33,
				0x30,0x00,0x00,0x03}; 
			byte[] buf = new byte[128];    //受信バッファ

			//"デマンド目標の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x33)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("デマンド目標読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x33)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					// 51 data bytes: 2 for the demand target, 1 report byte, and 24 hours of 2
					// bytes each.
					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<62;i++){
				// The XOR covers bytes 5 to 61, ending with the last hourly byte; the check byte
				// is byte 62.
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			// Two-byte values are in tenths: raw 1234 becomes 123.4.
			decimal target=(decimal)(buf[11]*256+buf[12])/10.0M; //デマンド目標値
			Console.WriteLine("デマンド目標 {0:f1} [kW]", target);

			int report=buf[13]; //警報出力報告値
			Console.WriteLine("デマンド警報出力報告 {0} ", report); 

			decimal[] time =new decimal[24];
			for(i=0;i<24;i++){ //時間別目標値
				// Hour i is the pair at bytes 14+2i and 15+2i, so hour 23 ends at byte 61.
				time[i]=(decimal)(buf[14+i*2]*256+buf[15+i*2])/10.0M;
				Console.WriteLine("{0}:00台 {1:f1} [kWh]", i,time[i]);
			}//各時間別目標値 

			// instantaneous holds one row per device, shared by this method, GetPeakData and
			// GetRealData. Each writes only its own columns, so an INSERT here leaves the other
			// columns at their table defaults.
			bool insert=true;
			using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="SELECT * FROM instantaneous WHERE no=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=this._no;
				using(SQLiteDataReader reader=comm.ExecuteReader()) {
					if(reader.Read()) insert=false;
				}//using
			}//using

			using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				if(insert){
					comm.CommandText="INSERT INTO instantaneous(no,demandtarget,demandreport) VALUES(?,?,?)";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;
					comm.Parameters[1].Value=target;
					comm.Parameters[2].Value=report;
				}else{
					comm.CommandText="UPDATE instantaneous SET demandtarget=?,demandreport=? WHERE no=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=target;
					comm.Parameters[1].Value=report;
					comm.Parameters[2].Value=this._no;
				}
				comm.ExecuteNonQuery();
			}//using

			// Three commands are prepared once and reused for all 24 hours; only the hour and
			// value parameters change per row. comm3 takes its parameters in the order target, no,
			// hour.
			using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				using(SQLiteCommand comm2=conn.CreateCommand() as SQLiteCommand) {
					using(SQLiteCommand comm3=conn.CreateCommand() as SQLiteCommand) {

					comm.CommandText="SELECT * FROM hourly_target WHERE no=? AND hour=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;

					comm2.CommandText="INSERT INTO hourly_target(no,hour,target) VALUES(?,?,?)";
					comm2.CreateAndAddUnnamedParameters();
					comm2.Parameters[0].Value=this._no;

					comm3.CommandText="UPDATE hourly_target SET target=? WHERE no=? AND hour=?";
					comm3.CreateAndAddUnnamedParameters();
					comm3.Parameters[1].Value=this._no;

					for(i=0;i<24;i++){
						insert=true;
						comm.Parameters[1].Value=i;
						using(SQLiteDataReader reader=comm.ExecuteReader()) {
							if(reader.Read()) insert=false;
						}//using

						if(insert){
							comm2.Parameters[1].Value=i;
							comm2.Parameters[2].Value=time[i];
							comm2.ExecuteNonQuery();
						}else{
							comm3.Parameters[0].Value=time[i];
							comm3.Parameters[2].Value=i;
							comm3.ExecuteNonQuery();
						}
					}
					}//using
				}//using
			}//using

			return true;			  
		}

		//月目標読み込みコマンド送信
		private bool GetMonthTarget(IDbConnection conn) {
			// Reads 12 monthly targets and upserts them into monthly_target, keyed by this._no and
			// the calendar month 1 to 12.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x34,
				0x30,0x00,0x00,0x04}; 
			byte[] buf = new byte[128];    //受信バッファ

			//"月目標の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x34)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("月別目標読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					// 48 data bytes: 12 months of 4 bytes each.
					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<59;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			decimal[] month =new decimal[12];
			for(i=0;i<12;i++){ //月別目標
				// Each value is four bytes big-endian and kept as whole units, not tenths. The
				// MonthlyTargetData setter encodes targets the same way.
				month[i]=(decimal)(((buf[11+i*4]*256+buf[12+i*4])*256+buf[13+i*4])*256+buf[14+i*4]);
				Console.WriteLine("{0}月 {1:f1} [kWh]", i+1,month[i]);		    
			}

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				using (SQLiteCommand comm2=conn.CreateCommand() as SQLiteCommand) {
					using (SQLiteCommand comm3=conn.CreateCommand() as SQLiteCommand) {

					comm.CommandText="SELECT * FROM monthly_target WHERE no=? AND month=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;

					comm2.CommandText="INSERT INTO monthly_target(no,month,target) VALUES(?,?,?)";
					comm2.CreateAndAddUnnamedParameters();
					comm2.Parameters[0].Value=this._no;

					comm3.CommandText="UPDATE monthly_target SET target=? WHERE no=? AND month=?";
					comm3.CreateAndAddUnnamedParameters();
					comm3.Parameters[1].Value=this._no;

					// Months here are the calendar numbers 1 to 12, not dated rows, so each device
					// has at most 12 monthly_target rows.
					for(i=0;i<12;i++){
						int m=i+1;
						bool insert=true;

						comm.Parameters[1].Value=m;
						using(SQLiteDataReader reader=comm.ExecuteReader()) {
							if(reader.Read()) insert=false;
						}//using

						if(insert){
							comm2.Parameters[1].Value=m;
							comm2.Parameters[2].Value=month[i];
							comm2.ExecuteNonQuery();
						}else{
							comm3.Parameters[0].Value=month[i];
							comm3.Parameters[2].Value=m;
							comm3.ExecuteNonQuery();
						}
					}

					}//using
				}//using
			}//using

			return true;
		}//月目標読み込みコマンド送信


		//稼動日数読み込みコマンド送信
		private bool GetWorkDay(IDbConnection conn) {
			// Reads 12 one-byte working-day counts into the workday column of the same
			// monthly_target rows that GetMonthTarget fills. Since that method runs first during a
			// download, the UPDATE path is the usual one.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x35,
				0x30,0x00,0x00,0x05}; 
			byte[] buf = new byte[128];    //受信バッファ

			//"稼動日数の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x35)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("稼働日読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x0C)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					// 12 data bytes, one per month.
					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<23;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			int[] workday=new int[12];
			for(i=0;i<12;i++){
				workday[i]=buf[11+i]; //稼動日[日]
				Console.WriteLine("{0}月 {1} [日]", i+1,workday[i]);
			}

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				using (SQLiteCommand comm2=conn.CreateCommand() as SQLiteCommand) {
					using(SQLiteCommand comm3=conn.CreateCommand() as SQLiteCommand) {

					comm.CommandText="SELECT * FROM monthly_target WHERE no=? AND month=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;

					// An INSERT here sets only workday, leaving target at its table default.
					comm2.CommandText="INSERT INTO monthly_target(no,month,workday) VALUES(?,?,?)";
					comm2.CreateAndAddUnnamedParameters();
					comm2.Parameters[0].Value=this._no;

					comm3.CommandText="UPDATE monthly_target SET workday=? WHERE no=? AND month=?";
					comm3.CreateAndAddUnnamedParameters();
					comm3.Parameters[1].Value=this._no;

					for(i=0;i<12;i++){
						int m=i+1;
						bool insert=true;

						comm.Parameters[1].Value=m;
						using(SQLiteDataReader reader=comm.ExecuteReader()) {
							if(reader.Read()) insert=false;
						}//using

						if(insert){
							comm2.Parameters[1].Value=m;
							comm2.Parameters[2].Value=workday[i];
							comm2.ExecuteNonQuery();
						}else{
							comm3.Parameters[0].Value=workday[i];
							comm3.Parameters[2].Value=m;
							comm3.ExecuteNonQuery();
						}
					}
					}//using
				}//using
			}//using

			return true;
		}//稼動日数読み込みコマンド送信

		//30分ごとデータ読み込みコマンド送信
		private bool GetHalfHourData(IDbConnection conn,DateTime dateTime,int demandDay) {
			// Requests demandDay days of 48 half-hour readings ending at dateTime and stores them
			// in halfhourly. It then rebuilds the hourly and daily totals and calls
			// CalcDailyZoneData and CalcMonthlyData for the same span. demandDay must be 1 to 21,
			// the first dimension of data.
			int i;
			int k=0;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			int year=0;
			int month=0;
			int day=0;

			decimal[,] data=new decimal[21,48];

			// A 17-byte request with 5 data bytes: year high and low, month, day and the day
			// count, followed by the XOR of bytes 5 to 15.
			byte[] eth_cmd=new byte[17]; //コマンド
			//ヘッダ
			for(i=0;i<5;i++){
				eth_cmd[i]=0xff;
			}
			eth_cmd[5]=0x30; eth_cmd[6]=0x30; eth_cmd[7]=0x37; eth_cmd[8]=0x30;
			eth_cmd[9]=0x00; eth_cmd[10]=0x05;
			//日付
			eth_cmd[11] = (byte)(dateTime.Year  /0x100);
			eth_cmd[12] = (byte)(dateTime.Year  %0x100);
			eth_cmd[13] = (byte)(dateTime.Month);
			eth_cmd[14] = (byte)(dateTime.Day);
			eth_cmd[15] = (byte)(demandDay);
			byte demandcmd = 0x00; 
			for(i=5;i<16;i++){
				demandcmd^=eth_cmd[i];
			}
			eth_cmd[16]=demandcmd;

			// Big enough for 20 days: 96*20+4 = 1924 data bytes, or 1936 bytes with header and
			// check byte.
			byte[] buf = new byte[2560];    //受信バッファ

			//"30分別データの読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			// Same idle-only timeout as the other reads. A multi-day reply arrives in many chunks
			// of up to 128 bytes, and passes that receive a chunk are not counted.
			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x37)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("30分別データ読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					len=96*demandDay+4;
					// The expected length is 96 bytes per day (48 slots of 2 bytes) plus 4
					// trailing date bytes. For 20 days that is 1924, so byte 9 must be 7 and byte
					// 10 must be 132.
					if((buf[9]!=(byte)(len/256))||(buf[10]!=(byte)(len%256))){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<len+11;i++){
				// The XOR covers bytes 5 to len+10: the whole frame after the lead-in, except the
				// check byte.
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			for(i=0;i<demandDay;i++){
				for(k=0;k<48;k++){
					// Day i, slot k is the big-endian pair at 11+96i+2k, in tenths.
					data[i,k]=(decimal)(buf[11+96*i+k*2]*256+buf[12+96*i+k*2])/10.0M;
					Console.WriteLine("{0}日 {1:f1}時 {2:f1}[kWh]", i, (k-1)/2, data[i,k]);
				}
			}

			// The last 4 data bytes, at len+7 to len+10, hold the date the reply ends on: a
			// two-byte year, then month and day.
			year=buf[len+7]*256+buf[len+8]; //年
			month=buf[len+9]; //月
			day=buf[len+10]; //日
			Console.WriteLine("{0}/{1}/{2} ", year, month, day);

			DateTime datetime;
			DateTime currenttime=DateTime.Now;

			System.Console.WriteLine("halfhourlyテーブル更新中");

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
			// INSERT OR REPLACE lets a repeated download overwrite any stored row that conflicts
			// with the new one on a unique key, instead of failing.
			comm.CommandText="INSERT OR REPLACE INTO halfhourly(no,time,energy) VALUES(?,?,?)";
			comm.CreateAndAddUnnamedParameters();
			comm.Parameters[0].Value=this._no;

			// Starts at midnight of the returned date; day 0 of the reply belongs to that date.
			datetime=DateTime.Parse((year.ToString()+"/"+month.ToString()+"/"+day.ToString()+" 00:00"));

			// After a day's last slot, datetime is 23:30. Adding 30 minutes and then subtracting 2
			// days moves it to midnight of the previous day. With reply date D, day 0 fills D
			// 00:00 to 23:30 and day 1 fills D-1 00:00 to 23:30.
			for(i=0;i<demandDay;i++){
				if(i>0){
					datetime+=new TimeSpan(0,30,0); //半時間足す
					datetime-=new TimeSpan(2,0,0,0);
				}
				
				for(k=0;k<48;k++){
					if(k>0){
						datetime+=new TimeSpan(0,30,0); //半時間足す
					}
					comm.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
					comm.Parameters[2].Value=data[i,k];
					// A slot is written only if its value is not 6527.8 and its time is earlier
					// than the moment captured before the loop. Slots later in the current day are
					// therefore left out.
					if((data[i,k]!=6527.8M)&&(currenttime>datetime)){ 
						comm.ExecuteNonQuery();
					}
				}
			}

			}//using
			
			System.Console.WriteLine("hourlyテーブル更新中");
			// new DateTime throws for an impossible returned date, such as month 0, which aborts
			// the download.
			datetime=new DateTime(year,month,day,0,0,0);
			datetime=datetime.AddDays(-demandDay);
			
			using(SQLiteCommand comm_hourly=conn.CreateCommand() as SQLiteCommand) {
				// Rebuilds hourly rows from halfhourly, from midnight demandDay days before the
				// reply date up to the start of the current hour. Each hour's slots are summed
				// under the first 13 characters of time plus :00:00, so 10:00 and 10:30 both go to
				// 10:00:00.
				comm_hourly.CommandText="INSERT OR REPLACE INTO hourly(no,time,energy) SELECT no,substr(time,1,13)||':00:00',sum(energy) FROM halfhourly WHERE no=? AND time>=? AND time <=?GROUP BY no,jday,hour;";
				comm_hourly.CreateAndAddUnnamedParameters();
				comm_hourly.Parameters[0].Value=this._no;
				comm_hourly.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
				comm_hourly.Parameters[2].Value=DateTime.Now.ToString("yyyy-MM-dd HH:00:00");
				comm_hourly.ExecuteNonQuery();
			}

			System.Console.WriteLine("dailyテーブル更新中");					
			using(SQLiteCommand comm_daily=conn.CreateCommand() as SQLiteCommand) {
				// The upper bound is moved one more day ahead and to the start of that day. With
				// reply date D and 20 days, rows from D-20 00:00 up to, but not including, D+2
				// 00:00 are summed per day.
				comm_daily.CommandText="INSERT OR REPLACE INTO daily(no,time,energy) SELECT no,datetime(time,'start of day'),sum(energy) FROM hourly WHERE no=? AND time>=? AND time<datetime(?,'+1 days','start of day') GROUP BY no,year,month,day;";
				comm_daily.CreateAndAddUnnamedParameters();
				comm_daily.Parameters[0].Value=this._no;
				comm_daily.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
				comm_daily.Parameters[2].Value=datetime.AddDays(demandDay+1).ToString("yyyy-MM-dd HH:mm:ss");
				comm_daily.ExecuteNonQuery();
			}
			
			// Both calls get the same span, from D-demandDay to D+1.
			CalcDailyZoneData(conn,datetime,datetime.AddDays(demandDay+1));
			CalcMonthlyData(conn,datetime,datetime.AddDays(demandDay+1));

			return true;			  
		}//30分別データ読み込みコマンド送信


		private EndDayEnergy GetMonthlyEnergy(IDbConnection conn,DateTime from,DateTime to){
			// Sums energy and the A, B and C columns over this device's daily rows between from
			// and to, inclusive. If a value cannot be read as decimal, that row stops adding at
			// that column: a failure on energyA keeps the row's energy but skips its A, B and C.
			decimal Energy=0M;
			decimal EnergyA=0M;
			decimal EnergyB=0M;
			decimal EnergyC=0M;

			EndDayEnergy energy=new EndDayEnergy();

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="SELECT energy,energyA,energyB,energyC " +
					"FROM daily WHERE no=? AND time>=? AND time<=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=this._no;
				comm.Parameters[1].Value=from.ToString("yyyy-MM-dd HH:mm:ss");
				comm.Parameters[2].Value=to.ToString("yyyy-MM-dd HH:mm:ss");

				using (SQLiteDataReader reader=comm.ExecuteReader()) {
					while(reader.Read()){
						try{
							Energy+=reader.GetDecimal(0);
							EnergyA+=reader.GetDecimal(1);
							EnergyB+=reader.GetDecimal(2);
							EnergyC+=reader.GetDecimal(3);
						}catch(Exception){
							// スルー
						}
					}
				}
			}

			energy.Energy=Energy;
			energy.EnergyA=EnergyA;
			energy.EnergyB=EnergyB;
			energy.EnergyC=EnergyC;

			return energy;
		}

		//月ごとの消費電力量読み出しコマンド送信
		private bool GetMonthData(IDbConnection conn,int demandMonth) {
			// Requests demandMonth monthly energy totals, counted back from lastDateTime's month,
			// and upserts them into monthly.energy. demandMonth must be at most 27, the size of
			// data.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			int year;
			int month;

			// A 16-byte request with 4 data bytes: lastDateTime's year high and low, its month,
			// and the month count.
			byte[] eth_cmd=new byte[16]; //コマンド
			for(i=0;i<5;i++){
				eth_cmd[i]=0xff;
			}
			eth_cmd[5]=0x30; eth_cmd[6]=0x30; eth_cmd[7]=0x38; eth_cmd[8]=0x30;
			eth_cmd[9]=0x00; eth_cmd[10]=0x04;
			eth_cmd[11] = (byte)(lastDateTime.Year/256);
			eth_cmd[12] = (byte)(lastDateTime.Year%256);
			eth_cmd[13] = (byte)(lastDateTime.Month);
			eth_cmd[14] = (byte)demandMonth;

			byte bccp = 0x00;
			for(i=5;i<15;i++){
				bccp^=eth_cmd[i];
			}
			eth_cmd[15]=bccp;

			byte[] buf = new byte[256];    //受信バッファ

			//"月ごとの消費電力量の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x38)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("月別データ読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					len=4*demandMonth+3;
					// The length is 4 bytes per month plus a 3-byte trailer holding a two-byte
					// year and a month; 27 months give 111.
					if((buf[9]!=(byte)(len/256))||(buf[10]!=(byte)(len%256))){ //可変レングス対応
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<len+11;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			uint[] data=new uint[27];
			for(i=0;i<demandMonth;i++){ //月ごとの消費電力量
				// The 256u factors make this arithmetic unsigned, so a top byte of 0x80 or more
				// does not produce a negative value.
				data[i]=((buf[11+4*i]*256u+buf[12+4*i])*256u+buf[13+4*i])*256u+buf[14+4*i];
				Console.WriteLine("{0}月 {1:x}[kWh]", i, data[i]);
			}

			//年
			year=buf[len+8]*256+buf[len+9];
			//月
			month=buf[len+10];
			// The trailer sits at len+8 to len+10, after the last month's four bytes. Its year and
			// month are the month of entry 0.
			Console.WriteLine("{0}/{1} ",year,month );

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				using (SQLiteCommand comm2=conn.CreateCommand() as SQLiteCommand) {
					using (SQLiteCommand comm3=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="SELECT * FROM monthly WHERE no=? and time=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=this._no;

				comm2.CommandText="INSERT INTO monthly(no,time,energy) VALUES(?,?,?)";
				comm2.CreateAndAddUnnamedParameters();
				comm2.Parameters[0].Value=this._no;

				comm3.CommandText="UPDATE monthly SET energy=? WHERE no=? AND time=?";
				comm3.CreateAndAddUnnamedParameters();
				comm3.Parameters[1].Value=this._no;

				// Entry i is i months before the trailer month. When m drops below 1 it wraps to
				// 12 and the year goes down by one: month 2 gives entries 2 and 1, then 12 and 11
				// of the previous year.
				int m=month;
				int n=year;
				for(i=0;i<demandMonth;i++){ //月ごとの消費電力量
					if(m<1){
						m=12;
						n=n-1;
					}
					DateTime datetime=new DateTime(n,m,1);

					bool insert=true;
					comm.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
					using(SQLiteDataReader reader=comm.ExecuteReader()) {
						if(reader.Read()) insert=false;
					}//using

					// Entries equal to 0xfefefefe are neither inserted nor updated. m still steps
					// back for them, so the following entries stay on their own months.
					if(data[i]!=0xfefefefe){
						if(insert){
							comm2.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
							// Stored in tenths: raw 12345 becomes 1234.5.
							comm2.Parameters[2].Value=(decimal)(data[i])/10.0M;
							comm2.ExecuteNonQuery();
						}else{
							comm3.Parameters[0].Value=(decimal)(data[i])/10.0M;
							comm3.Parameters[2].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
							comm3.ExecuteNonQuery();
						}
					}
					m--;
				}
					}//using
				}//using
			}//using

			return true;
		}

		//月ごとの積算電力量読み出しコマンド送信
		private bool GetMonthTotalData(IDbConnection conn,int demandMonth) {
			// Uses the same request and backward month walk as GetMonthData, but with command byte
			// 0x39 and 6 bytes per month forming a cumulative total, stored in
			// monthly.integrality. demandMonth must be at most 15, the size of its arrays.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			byte[] eth_cmd=new byte[16]; //コマンド
			for(i=0;i<5;i++){
				eth_cmd[i]=0xff;
			}
			eth_cmd[5]=0x30; eth_cmd[6]=0x30; eth_cmd[7]=0x39; eth_cmd[8]=0x30;
			eth_cmd[9]=0x00; eth_cmd[10]=0x04;
			eth_cmd[11] = (byte)(lastDateTime.Year/256);
			eth_cmd[12] = (byte)(lastDateTime.Year%256);
			eth_cmd[13] = (byte)(lastDateTime.Month);
			eth_cmd[14] = (byte)demandMonth;

			byte bccp = 0x00;
			for(i=5;i<15;i++){
				bccp^=eth_cmd[i];
			}
			eth_cmd[15]=bccp;

			byte[] buf = new byte[256];    //受信バッファ

			//"月ごとの積算電力量の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						retry_cnt=0;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x39)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							throw new TcpIpException("月別積算データ読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					len=6*demandMonth+3;
					// The length is 6 bytes per month plus the 3-byte trailer; 15 months give 93.
					if((buf[9]!=(byte)(len/256))||(buf[10]!=(byte)(len%256))){ //可変レングス対応
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<len+11;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			long[] f2_Data=new long[15];
			int[] f8_Data=new int[15];
			long[] data=new long[15];
			for(i=0;i<demandMonth;i++){ //月ごとの積算電力量
				// The first 4 bytes of a month are the low part and the next 2 the high part. The
				// total is low + high*100000000: high 1 and low 5 give 100000005, stored as
				// 10000000.5.
				f2_Data[i]=((buf[11+6*i]*256+buf[12+6*i])*256+buf[13+6*i])*256L+buf[14+6*i];
				f8_Data[i]=buf[15+6*i]*256+buf[16+6*i];

				data[i]=f2_Data[i]+f8_Data[i]*100000000L; //下位と上位を合わせて復帰

				Console.WriteLine("{0}月 {1:x}[kWh]", i, data[i]);
			}

			//年
			int year=buf[len+8]*256+buf[len+9];
			//月
			int month=buf[len+10];
			Console.WriteLine("{0}/{1} ",year,month );

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				using (SQLiteCommand comm2=conn.CreateCommand() as SQLiteCommand) {
					using (SQLiteCommand comm3=conn.CreateCommand() as SQLiteCommand) {

				comm.CommandText="SELECT * FROM monthly WHERE no=? and time=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=this._no;

				comm2.CommandText="INSERT INTO monthly(no,time,integrality) VALUES(?,?,?)";
				comm2.CreateAndAddUnnamedParameters();
				comm2.Parameters[0].Value=this._no;

				comm3.CommandText="UPDATE monthly SET integrality=? WHERE no=? AND time=?";
				comm3.CreateAndAddUnnamedParameters();
				comm3.Parameters[1].Value=this._no;

				int m=month;
				int n=year;
				for(i=0;i<demandMonth;i++){ //月ごとの積算
					if(m<1){
						m=12;
						n=n-1;
					}
					DateTime datetime=new DateTime(n,m,1);

					bool insert=true;
					comm.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
					using(SQLiteDataReader reader=comm.ExecuteReader()) {
						if(reader.Read()) insert=false;
					}//using

					// A month is skipped when its low part equals 0xfefefefe or its high part
					// equals 0xfefe.
					if((f2_Data[i]!=0xfefefefeL)&&(f8_Data[i]!=0xfefe)){
						if(insert){
							comm2.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
							comm2.Parameters[2].Value=(decimal)(data[i])/10.0M;
							comm2.ExecuteNonQuery();
						}else{
							comm3.Parameters[0].Value=(decimal)(data[i])/10.0M;
							comm3.Parameters[2].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
							comm3.ExecuteNonQuery();
						}
					}
					m--;
				}
					}//using
				}//using
			}//using

			return true;
		}


		//月ごとの時間帯ごとの電力量読み出しコマンド送信
		private bool GetMonthTimeZone(System.Data.IDbConnection conn,int demandMonth) {
			// Reads three 4-byte values per month and stores them in tenths as energyA, energyB
			// and energyC of monthly, using the same backward month walk as GetMonthData.
			// demandMonth must be at most 15, the size of the three arrays.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			decimal[] Aenergy=new decimal[15];
			decimal[] Benergy=new decimal[15];
			decimal[] Cenergy=new decimal[15];

			byte[] eth_cmd=new byte[16]; //コマンド
			for(i=0;i<5;i++){
				eth_cmd[i]=0xff;
			}
			eth_cmd[5]=0x30; eth_cmd[6]=0x30; eth_cmd[7]=0x41; eth_cmd[8]=0x30;
			eth_cmd[9]=0x00; eth_cmd[10]=0x04;
			eth_cmd[11] = (byte)(lastDateTime.Year/256);
			eth_cmd[12] = (byte)(lastDateTime.Year%256);
			eth_cmd[13] = (byte)(lastDateTime.Month);
			eth_cmd[14] = (byte)demandMonth;

			byte bccp = 0x00;
			for(i=5;i<15;i++){
				bccp^=eth_cmd[i];
			}
			eth_cmd[15]=bccp;

			byte[] buf = new byte[256];    //受信バッファ

			//"月ごとの時間帯ごとの電力量の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x41)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("月別時間帯データ読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					len=12*demandMonth+3;
					// The length is 12 bytes per month plus the 3-byte trailer; 15 months give
					// 183.
					if((buf[9]!=(byte)(len/256))||(buf[10]!=(byte)(len%256))){ //可変レングス対応
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<len+11;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			for(i=0;i<demandMonth;i++){ //月ごとの時間帯ごとの電力
				// Month i starts at byte 11+12i, where A, B and C follow as consecutive 4-byte
				// big-endian values.
				Aenergy[i]=(decimal)(((buf[11+12*i]*256+buf[12+12*i])*256+buf[13+12*i])*256+buf[14+12*i])/10.0M;
				Benergy[i]=(decimal)(((buf[15+12*i]*256+buf[16+12*i])*256+buf[17+12*i])*256+buf[18+12*i])/10.0M;
				Cenergy[i]=(decimal)(((buf[19+12*i]*256+buf[20+12*i])*256+buf[21+12*i])*256+buf[22+12*i])/10.0M;

				Console.WriteLine("{0}月 A帯 {1:f1}[kWh]", i, Aenergy[i]);
				Console.WriteLine("{0}月 B帯 {1:f1}[kWh]", i, Benergy[i]);
				Console.WriteLine("{0}月 C帯 {1:f1}[kWh]", i, Cenergy[i]);
			}

			//年
			int year=buf[len+8]*256+buf[len+9];
			//月
			int month=buf[len+10];
			Console.WriteLine("{0}/{1} ",year,month );

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				using (SQLiteCommand comm2=conn.CreateCommand() as SQLiteCommand) {
					using(SQLiteCommand comm3=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="SELECT * FROM monthly WHERE no=? and time=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=this._no;

				comm2.CommandText="INSERT INTO monthly(no,time,energyA,energyB,energyC) VALUES(?,?,?,?,?)";
				comm2.CreateAndAddUnnamedParameters();
				comm2.Parameters[0].Value=this._no;

				comm3.CommandText="UPDATE monthly SET energyA=?,energyB=?,energyC=? WHERE no=? AND time=?";
				comm3.CreateAndAddUnnamedParameters();
				// comm3 takes its parameters as A, B, C, no, time, so no goes in slot 3 and the
				// month time in slot 4.
				comm3.Parameters[3].Value=this._no;

				int m=month;
				int n=year;
				for(i=0;i<demandMonth;i++){ //月ごとの時間帯別電力量
					if(m<1){
						m=12;
						n=n-1;
					}
					DateTime datetime=new DateTime(n,m,1);

					bool insert=true;
					comm.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
					using(SQLiteDataReader reader=comm.ExecuteReader()) {
						if(reader.Read()) insert=false;
					}//using

					// Unlike the energy and total readers, this method skips nothing; every month
					// in the reply is written.
					if(insert) {
						comm2.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
						comm2.Parameters[2].Value=Aenergy[i];
						comm2.Parameters[3].Value=Benergy[i];
						comm2.Parameters[4].Value=Cenergy[i];
						comm2.ExecuteNonQuery();
					}else{
						comm3.Parameters[0].Value=Aenergy[i];
						comm3.Parameters[1].Value=Benergy[i];
						comm3.Parameters[2].Value=Cenergy[i];			
						comm3.Parameters[4].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
						comm3.ExecuteNonQuery();
					}
					m--;
				}
					}//using
				}//using
			}//using

			return true;
		}

		//ピークデータ読み込みコマンド送信
		private bool GetPeakData(IDbConnection conn) {

			// Reads the instantaneous peak with its time, plus 13 demand peak records. The
			// instantaneous peak goes into instantaneous and each record into the monthly row of
			// its own month.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x42,
				0x30,0x00,0x00,0x72}; 
			byte[] buf = new byte[256];    //受信バッファ

			//"ピークデータの読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x42)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							retry_cnt=0;
							netstream_open=true;
							throw new TcpIpException("ピークデータ読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x70)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					// The reply must hold 112 data bytes: 2 for the peak, 6 for its time (two-byte
					// year, then month, day, hour, minute), and 13 records of 8 bytes.
					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<123;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			// In tenths, like the other two-byte readings.
			decimal peak_time=(decimal)(buf[11]*256+buf[12])/10.0M; //瞬時ピーク
			Console.WriteLine("瞬時ピーク {0:f1} [kWh]", peak_time);

			int year=buf[13]*256+buf[14]; //瞬時最大年
			int month=buf[15]; //月
			int day=buf[16]; //日
			int hour=buf[17]; //時
			int minute=buf[18]; //分

			Console.WriteLine("{0}/{1}/{2} {3}:{4}", year, month, day, hour, minute);

			decimal[] demand_time=new decimal[13];
			int[] year_data=new int[13];
			int[] month_data=new int[13];
			int[] day_data=new int[13];
			int[] hour_data=new int[13];
			int[] minute_data=new int[13];
			for(i=0;i<13;i++){
				// Record i occupies bytes 19+8i to 26+8i: the value, a two-byte year, then month,
				// day, hour and minute.
				demand_time[i]=(decimal)(buf[19+8*i]*256+buf[20+8*i])/10.0M; //デマンドタイム値
				Console.WriteLine("デマンドピーク {0:f1} [kWh]", demand_time[i]);
				year_data[i]=buf[21+8*i]*256+buf[22+8*i];
				month_data[i]=buf[23+8*i];
				day_data[i]=buf[24+8*i];
				hour_data[i]=buf[25+8*i];
				minute_data[i]=buf[26+8*i];
				Console.WriteLine("{0}/{1}/{2} {3}:{4}", year_data[i], month_data[i], day_data[i], hour_data[i], minute_data[i]);
			}//デマンド最大値

			// A peak whose year, month or day is zero is ignored, leaving instantaneous unchanged.
			if((year!=0)&&(month!=0)&&(day!=0)){
				bool insert=true;
				using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
					comm.CommandText="SELECT * FROM instantaneous WHERE no=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;
					using(SQLiteDataReader reader=comm.ExecuteReader()) {
						if(reader.Read()) insert=false;
					}//using
				}//using

				using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
					if(insert){
						comm.CommandText="INSERT INTO instantaneous(no,powerpeek,powertime) VALUES(?,?,?)";
						// Parsed without seconds and using the current culture; the same text is
						// built on both branches.
						dateTime=DateTime.Parse(year.ToString()+"/"+month.ToString()+"/"+day.ToString()+" "+hour.ToString()+":"+minute.ToString() );
						comm.CreateAndAddUnnamedParameters();
						comm.Parameters[0].Value=this._no;
						comm.Parameters[1].Value=peak_time;
						comm.Parameters[2].Value=dateTime.ToString("yyyy-MM-dd HH:mm:ss");
					}else{
						comm.CommandText="UPDATE instantaneous SET powerpeek=?,powertime=? WHERE no=?";
						dateTime=DateTime.Parse(year.ToString()+"/"+month.ToString()+"/"+day.ToString()+" "+hour.ToString()+":"+minute.ToString() );
						comm.CreateAndAddUnnamedParameters();
						comm.Parameters[0].Value=peak_time;
						comm.Parameters[1].Value=dateTime.ToString("yyyy-MM-dd HH:mm:ss");
						comm.Parameters[2].Value=this._no;
					}
					comm.ExecuteNonQuery();
				}
			}

			using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				using(SQLiteCommand comm2=conn.CreateCommand() as SQLiteCommand) {
					using(SQLiteCommand comm3=conn.CreateCommand() as SQLiteCommand) {
			
			comm.CommandText="SELECT * FROM monthly WHERE no=? AND time=?";
			comm.CreateAndAddUnnamedParameters();
			comm.Parameters[0].Value=this._no;

			comm2.CommandText="INSERT INTO monthly(no,time,demandpeek,demandtime) VALUES(?,?,?,?)";
			comm2.CreateAndAddUnnamedParameters();
			comm2.Parameters[0].Value=this._no;

			comm3.CommandText="UPDATE monthly SET demandpeek=?,demandtime=? WHERE no=? AND time=?";
			comm3.CreateAndAddUnnamedParameters();
			comm3.Parameters[2].Value=this._no;

			for(i=0;i<13;i++){
				if((year_data[i]!=0)&&(month_data[i]!=0)&&(day_data[i]!=0)){//瞬時以下のDのﾋﾟｰｸﾃﾞｰﾀがｵｰﾙｾﾞﾛを除外

					DateTime demandtime;
					if((hour_data[i]==24)&&(minute_data[i]==0)){ //メーカーの時間ズレ対応

						// DateTime.Parse rejects hour 24, so 24:00 is built as that day's midnight
						// plus 24 hours, which is 00:00 of the next day.
						demandtime=DateTime.Parse(year_data[i].ToString()+"/"+month_data[i].ToString() +"/"+day_data[i].ToString()+" 00:00");
						demandtime+=new TimeSpan(24,0,0);

					}else{
						demandtime=DateTime.Parse(year_data[i].ToString()+"/"+month_data[i].ToString() +"/"+day_data[i].ToString()+" "+hour_data[i].ToString()+":"+minute_data[i].ToString());
					}

					// Every record time moves 30 minutes earlier. 24:00 of a day becomes 23:30 of
					// that same day, and 10:30 becomes 10:00.
					demandtime-=new TimeSpan(0,30,0);

					// The monthly row used is the first day of the record's own month. Records are
					// handled in order, so when two share a month the later one's values remain.
					DateTime monthtime=new DateTime(year_data[i],month_data[i],1);

					bool insert=true;
					comm.Parameters[1].Value=monthtime.ToString("yyyy-MM-dd HH:mm:ss");
					using(SQLiteDataReader reader=comm.ExecuteReader()) {
						if(reader.Read()) insert=false;
					}//using
					if(insert){
						comm2.Parameters[1].Value=monthtime.ToString("yyyy-MM-dd HH:mm:ss");
						comm2.Parameters[2].Value=demand_time[i];
						comm2.Parameters[3].Value=demandtime.ToString("yyyy-MM-dd HH:mm:ss");
						comm2.ExecuteNonQuery();
					}else{
						comm3.Parameters[0].Value=demand_time[i];
						comm3.Parameters[1].Value=demandtime.ToString("yyyy-MM-dd HH:mm:ss");
						comm3.Parameters[3].Value=monthtime.ToString("yyyy-MM-dd HH:mm:ss");
						comm3.ExecuteNonQuery();
					}
				}

			}
					}//using
				}//using
			}//using

			return true;
		}

		//リアルタイムデータ読み込みコマンド送信
		private bool GetRealData(System.Data.IDbConnection conn) {
			// Reads current power, demand, predicted demand, 30-minute energy, monthly energy, the
			// cumulative total and the alarm byte. Power, demand, predicted demand and alarm are
			// upserted into instantaneous; the method also stamps emonitor.lastdatetime and sets
			// State to the alarm byte.
			int i;
			byte bcc = 0;
			int recive_size;
			int len = 0;
			int buff_point = 0;
			bool flag = false;
			byte rec = 0;
			int cnt = 0;

			byte[] eth_cmd = new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x43,
				0x30,0x00,0x00,0x73}; 

			byte[] buf = new byte[128];    //受信バッファ

			//リアルタイムデータの読み込み（通信コマンド送信）
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x43)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							retry_cnt=0;
							netstream_open=true;
							throw new TcpIpException("リアルデータ読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x13)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					// 19 data bytes: four 2-byte values, two 4-byte values, the 2-byte high part
					// of the total, and the alarm byte.
					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<30;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			decimal power;
			decimal demand;
			decimal guessed;
			decimal min;
			decimal energy;
			decimal kWhTotal;
			int alarm;

			power=(decimal)(buf[11]*256+buf[12])/10.0M; //瞬時電力
			Console.WriteLine("瞬時電力 {0:f1} [kWh]", power);

			demand=(decimal)(buf[13]*256+buf[14])/10.0M; //デマンド現在電力
			Console.WriteLine("デマンド現在 {0:f1} [kWh]", demand);

			guessed=(decimal)(buf[15]*256+buf[16])/10.0M; //デマンド推測電力
			Console.WriteLine("デマンド推測 {0:f1} [kWh]", guessed);

			min=(decimal)(buf[17]*256+buf[18])/10.0M; //30分電力量
			Console.WriteLine("30分電力量 {0:f1} [kWh]", min);

			energy=(decimal)(((buf[19]*256+buf[20])*256+buf[21])*256+buf[22])/10.0M; //月電力量
			Console.WriteLine("月電力量 {0:f1} [kWh]", energy);

			// The low 4 bytes are in tenths, and the 2-byte high part is multiplied by 10000000,
			// the same split GetMonthTotalData uses: high 1 and low 5 give 10000000.5.
			kWhTotal=(decimal)(((buf[23]*256+buf[24])*256+buf[25])*256+buf[26])/10.0M; //下位積算電力量
			kWhTotal+=(decimal)(buf[27]*256+buf[28])*10000000M; //上位積算電力量
			Console.WriteLine("積算電力量 {0:f1} [kWh]", kWhTotal);

			alarm=buf[29]; //ｱﾗｰﾑ
			Console.WriteLine("アラーム {0} ", alarm);

			bool insert=true;
			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="SELECT * FROM instantaneous WHERE no=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=this._no;
				using(SQLiteDataReader reader=comm.ExecuteReader()) {
					if(reader.Read()) insert=false;
				}//using
			}//using

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				if(insert){
					comm.CommandText="INSERT INTO instantaneous(no,power,demand,guessed,flags) VALUES(?,?,?,?,?)";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;
					comm.Parameters[1].Value=power;
					comm.Parameters[2].Value=demand;
					comm.Parameters[3].Value=guessed;
					comm.Parameters[4].Value=alarm;
				}else{
					comm.CommandText="UPDATE instantaneous SET power=?,demand=?,guessed=?,flags=? WHERE no=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=power;
					comm.Parameters[1].Value=demand;
					comm.Parameters[2].Value=guessed;
					comm.Parameters[3].Value=alarm;
					comm.Parameters[4].Value=this._no;
				}
				comm.ExecuteNonQuery();
			}

			// Stores the device clock read at the start of this download as this device's last
			// data time.
			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="UPDATE emonitor SET lastdatetime=? WHERE no=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=lastDateTime.ToString("yyyy-MM-dd HH:mm:ss");
				comm.Parameters[1].Value=this._no;
				comm.ExecuteNonQuery();
			}

			// Replaces the whole State, including any 0x40 bit set by earlier transfers, and
			// raises OnChangeState.
			State=alarm;

			return true;
		}//リアルタイムデータ読み込みコマンド送信


		//休日設定の読み込みコマンド送信
		private bool GetHolidayData(System.Data.IDbConnection conn) {
			// Reads 13 rows of 6 holiday slots and upserts them into holiday, keyed by this._no,
			// the first day of the row's month and the slot number.
			int i;
			int k;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			int[,] data=new int[13,6];

			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x48,
				0x30,0x00,0x00,0x78};

			byte[] buf = new byte[128];    //受信バッファ

			//"休日設定の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x48)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("休日読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x4E)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					// 78 data bytes: 13 rows of 6 slots.
					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<89;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			for(i=0;i<13;i++){
				for(k=0;k<6;k++){
					// Row i, slot k is the single byte at 11+k+6i.
					data[i,k]=buf[11+k+6*i];
					Console.WriteLine("{0}月-休日{1} {2}",i,k,data[i,k]);
				}
				// Slot 0 comes back with 1 and 2 swapped, as SetHolidayData sends it.
				if(data[i,0]==1||data[i,0]==2) data[i,0]=3-data[i,0];
			}

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				using (SQLiteCommand comm2=conn.CreateCommand() as SQLiteCommand) {
					using(SQLiteCommand comm3=conn.CreateCommand() as SQLiteCommand) {
					comm.CommandText="SELECT * FROM holiday WHERE no=? AND time=? AND hno=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;

					comm2.CommandText="INSERT INTO holiday(no,time,hno,day) VALUES(?,?,?,?)";
					comm2.CreateAndAddUnnamedParameters();
					comm2.Parameters[0].Value=this._no;

					comm3.CommandText="UPDATE holiday SET day=? WHERE no=? AND time=? AND hno=?";
					comm3.CreateAndAddUnnamedParameters();
					comm3.Parameters[1].Value=this._no;

					// Row 0 is lastDateTime's month and each later row is one month after the
					// previous one. m advances once per row, and the wrap to January of the next
					// year is checked inside the slot loop. Starting in November gives rows 11 and
					// 12, then 1 to 11 of the next year.
					int m=lastDateTime.Month;
					int n=lastDateTime.Year;
					for(i=0;i<13;i++){
						if(i!=0)m++;
						for(k=0;k<6;k++){
							if(m>12){
								m=1;
								n++;
							}
							DateTime datetime=new DateTime(n,m,1);

							bool insert=true;
							comm.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
							comm.Parameters[2].Value=k;
							using(SQLiteDataReader reader=comm.ExecuteReader()) {
								if(reader.Read()) insert=false;
							}//using

							if(insert){
								comm2.Parameters[1].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
								comm2.Parameters[2].Value=k;
								comm2.Parameters[3].Value=data[i,k];
								comm2.ExecuteNonQuery();
							}else{
								comm3.Parameters[0].Value=data[i,k];
								comm3.Parameters[2].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");
								comm3.Parameters[3].Value=k;
								comm3.ExecuteNonQuery();
							}
						}
					}
					}//using
				}//using
			}//using

			return true;
		}

		//現在単価読み込みコマンド送信
		private bool GetPriceData(System.Data.IDbConnection conn) {
			// Reads the base price, the A, B and C prices and the CO2 factor, and compares them
			// with the conversion row for the first day of lastDateTime's month. Nothing is
			// written; OnNotify is raised once for each value that differs.
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x49,
				0x30,0x00,0x00,0x79}; 
			byte[] buf = new byte[128];    //受信バッファ

			//"現在単価の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

			//受信バッファ初期化
			bcc=0;
			buff_point=0;
			flag=false;

			while(true){
				byte[] rbf = new byte[128];
				if (netStream.DataAvailable) {

					//バッファーを使って受信
					recive_size=netStream.Read(rbf, 0, rbf.Length);

					//受信データをメンババッファに保存
					for(i=0;i<recive_size;i++){
						buf[buff_point+i]=rbf[i];
					}
					buff_point+=recive_size;

					if(buff_point<=11) continue; //ヘッダ未受信

					//STX
					for(i=0;i<5;i++){
						if(buf[i]!=0xff){
							netstream_open=true;
							throw new TcpIpException("STXエラー");
						}
					}

					//予備アドレス
					if((buf[5]!=0x30)||(buf[6]!=0x30)){
						netstream_open=true;
						throw new TcpIpException("予備アドレスエラー");
					}

					//会話コード
					if((buf[7]!=0x49)||(buf[8]!=0x31)){ //異常レスポンス
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("単価読み出しコマンドエラー");
						}
						//設定データエラー
						netstream_open=true;
						throw new TcpIpException("通信異常発生。通信中断");
					}

					//ﾌﾚｰﾑ長
					if((buf[9]!=0x00)||(buf[10]!=0x0A)){
						netstream_open=true;
						throw new TcpIpException("データ長エラー");
					}

					len=buf[9]*256+buf[10];
					if(buff_point!=len+12) continue;

					rec=buf[buff_point-1];
					flag=true;
					break;
				}

				Thread.Sleep(200);
				cnt++;
				if(cnt>25) break;
			}

			if(!flag){
				netstream_open=true;
				throw new TcpIpException("通信タイムアウト");
			}

			//BCC計算
			for(i=5;i<21;i++){
				bcc^=buf[i];
			}

			if(rec!=bcc){
				netstream_open=true;
				throw new TcpIpException("BCCエラー");
			}

			netstream_open=true;

			// Prices are in hundredths (raw 2450 gives 24.50) and the CO2 factor is in
			// thousandths. SetPriceDataForEMonitor encodes values with the same scales.
			decimal price=(decimal)(buf[11]*256+buf[12])/100.0M; //基本単価
			Console.WriteLine("基本単価 {0} [円/kWh]", price);

			decimal priceA=(decimal)(buf[13]*256+buf[14])/100.0M; //A帯単価
			Console.WriteLine("A帯単価 {0} [円/kWh]", priceA);

			decimal priceB=(decimal)(buf[15]*256+buf[16])/100.0M; //B帯単価
			Console.WriteLine("B帯単価 {0} [円/kWh]", priceB);

			decimal priceC=(decimal)(buf[17]*256+buf[18])/100.0M; //C帯単価
			Console.WriteLine("C帯単価 {0} [円/kWh]", priceC);

			decimal CO2=(decimal)(buf[19]*256+buf[20])/1000.0M; //CO2係数
			Console.WriteLine("CO2係数 {0} [kg/kWh]", CO2);

			int year=lastDateTime.Year;
			int month=lastDateTime.Month;

			DateTime datetime=new DateTime(year,month,1);

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="SELECT * FROM conversion WHERE time=?";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=datetime.ToString("yyyy-MM-dd HH:mm:ss");

				// Columns are read by ordinal: 1 is the base price, 2 the CO2 factor, and 3 to 5
				// the A, B and C prices. When that month has no row, nothing is compared.
				using(SQLiteDataReader reader=comm.ExecuteReader()) {
					if(reader.Read()){
						if((decimal)reader.GetValue(1) != price){
							OnNotify(  new NodeEventArgs( Parent, String.Format("単価が異なっています") ) );
						}
						if((decimal)reader.GetValue(2) != CO2){
							OnNotify(  new NodeEventArgs( Parent, String.Format("CO2係数が異なっています") ) );
						}
						if((decimal)reader.GetValue(3) != priceA){
							OnNotify(  new NodeEventArgs( Parent, String.Format("記録A単価が異なっています") ) );
						}
						if((decimal)reader.GetValue(4) != priceB){
							OnNotify(  new NodeEventArgs( Parent, String.Format("記録B単価が異なっています") ) );
						}
						if((decimal)reader.GetValue(5) != priceC){
							OnNotify(  new NodeEventArgs( Parent, String.Format("記録C単価が異なっています") ) );
						}
					}
				}//using
			}//using

			return true;
		}

		//設定ロック確認
		public bool GetLockStatus() {
			// Opens its own connection, sends the lock-status command (byte 7 = 0x46, no data) and
			// stores the answer in lock_status. It returns true only when a valid reply was read;
			// errors go to OnError instead of being thrown.
			bool status=false;

			ProgressDialog progress=new ProgressDialog();
			try{
				progress.Title="設定ロック状態の読み出し";
				progress.Msg="設定ロックの状態を読み出し中です";
				progress.Max=10;
				progress.Min=0;
				progress.Show();
				progress.Val=0;
				progress.Update();

				// This return happens before tcpC is replaced. The finally block skips tcpC.Close
				// while a download runs, so the download's client is left open.
				if(MainWindow.OnDownload){
					OnError(  new NodeEventArgs( Parent, "設定ロック状態を読み出せませんでした" ) );
					return false;
				}
				EMRootGroup rootg = (EMRootGroup)Root;
				tcpC = new TcpClient();	//TcpClient
				tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
				Console.WriteLine("ｅモニター {0} と接続しました", Address);
				netStream = tcpC.GetStream( );
				progress.Val=2;

				int i;
				int recive_size;
				int len=0;
				byte bcc=0;
				int buff_point;
				bool flag;
				byte rec=0;
				int cnt=0;

				byte[] eth_cmd = new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x46,0x30,0x00,0x00,0x76};

				//"ロック状態確認（通信コマンド送信）"
				netStream.Write(eth_cmd,0,eth_cmd.Length);
				netStream.Flush();

				//受信バッファ初期化
				bcc=0;
				byte[] buf = new byte[128];    //受信バッファ
				buff_point=0;
				flag=false;

				while(true){
					byte[] rbf = new byte[128];
					if (netStream.DataAvailable) {

						//バッファーを使って受信
						recive_size=netStream.Read(rbf, 0, rbf.Length);

						//受信データをメンババッファに保存
						for(i=0;i<recive_size;i++){
							buf[buff_point+i]=rbf[i];
						}
						buff_point+=recive_size;

						if(buff_point<=11) continue; //ヘッダ未受信

						//STX
						for(i=0;i<5;i++){
							if(buf[i]!=0xff){
								netstream_open=true;
								throw new TcpIpException("STXエラー");
							}
						}

						//予備アドレス
						if((buf[5]!=0x30)||(buf[6]!=0x30)){
							netstream_open=true;
							throw new TcpIpException("予備アドレスエラー");
						}

						//会話コード
						if((buf[7]!=0x46)||(buf[8]!=0x31)){ //異常レスポンス
							if((buf[7]!=0x47)||(buf[8]!=0x30)){
								netstream_open=true;
								retry_cnt=0;
								throw new TcpIpException("ロック状態読み出しコマンドエラー");
							}
							//設定データエラー
							netstream_open=true;
							throw new TcpIpException("通信異常発生。通信中断");
						}

						//ﾌﾚｰﾑ長
						if((buf[9]!=0x00)||(buf[10]!=0x01)){
							netstream_open=true;
							throw new TcpIpException("データ長エラー");
						}

						// One data byte, where 0x01 means locked.
						len=buf[9]*256+buf[10];
						if(buff_point!=len+12) continue;

						rec=buf[buff_point-1];
						flag=true;
						break;
					}

					Thread.Sleep(200);
					cnt++;
					if(cnt>25) break;
				}

				if(!flag){
					netstream_open=true;
					throw new TcpIpException("通信タイムアウト");
				}

				//BCC計算
				for(i=5;i<12;i++){
					bcc^=buf[i];
				}

				if(rec!=bcc){
					netstream_open=true;
					throw new TcpIpException("BCCエラー");
				}

				lock_status = buf[11]==0x01 ? true : false;

				status=true;

				progress.Val=10;

				netStream.Close();
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				progress.Close();
				if(!MainWindow.OnDownload){
					tcpC.Close();
				}
			}
			return status;
		}

		//基本設定
		public override void ConfigureBasicConfig() {
			// Shows the basic-setting dialog, preset from the stored configuration. On OK it
			// assigns BasicConfig, whose setter sends the values to the device.
			BasicConfigData data=new BasicConfigData();
			LanBasicConfigDialog dlg=new LanBasicConfigDialog();
			dlg.Text=String.Format("{0}の基本設定",Name);
			dlg.ProductCode=ProductCode;
			dlg.Version=ProductVersion;
			dlg.PT=(int)BasicConfig.PT;
			dlg.CT1=(int)BasicConfig.CT1;
			dlg.CT2=(int)BasicConfig.CT2;
			// Pulse byte encoding: 0xfe means no pulse output. Otherwise bit 0x10 selects pulse
			// width 1 and the low 4 bits hold the constant, so 0x13 gives width 1 and constant 3,
			// while 0x05 gives width 0 and constant 5.
			if(BasicConfig.Puls==0xfe){
				dlg.Out=0;
			}else{
				dlg.Out=1;
				if((BasicConfig.Puls & 0x10)==0x10){
					dlg.PulsWidth=1;
					dlg.Puls=(int)(BasicConfig.Puls&0x0f);
				}else{
					dlg.PulsWidth=0;
					dlg.Puls=(int)BasicConfig.Puls;
				}
			}

			if(dlg.ShowDialog()==DialogResult.OK){ 
				data.PT=dlg.PT;
				data.CT1=dlg.CT1;
				data.CT2=dlg.CT2;
				if(dlg.Out==0){
					data.Puls=0xfe;
				}else{ //外部出力パルスの時
					if(dlg.PulsWidth==1){
						// Re-encodes the same way: width 1 with constant 3 becomes 0x13.
						data.Puls=0x10 + dlg.Puls;
					}else{
						data.Puls=dlg.Puls;
					}
				}

				if(!MainWindow.OnDownload){
					// This assignment runs the overridden BasicConfig setter, which is a full
					// network exchange. The time, when requested, is sent afterwards on a separate
					// connection, whatever the outcome of that exchange.
					BasicConfig=data;

					if(dlg.timeSend){ ///日時同時送信
						DateTime T = DateTime.Now;
						SendTimeForEMonitor(T);
					}
				}else{
					OnError(  new NodeEventArgs( Parent, "基本設定を正常に送信できませんでした" ) );
				}				
			}
		}

		//確定(按分)電気代送信
		// _charge=確定電気代 _time=按分計算対象月
		public bool SetChargeDataForEMonitor( decimal _charge,DateTime _time ) {
			// Sends a charge value for one month (command byte 0x44) and returns true only when
			// the device acknowledges with 0x06. Errors, and a download in progress, produce
			// OnError and a false result.
			bool status=false;
			try{
				if(!MainWindow.OnDownload){
					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];

					byte[] check_cmd = new byte[19];//確定按分電気代押下後機器に送るコマンド

					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					for(i=0;i<5;i++){check_cmd[i]=0xff;} 
					check_cmd[5]=0x30;
					check_cmd[6]=0x30;
					check_cmd[7]=0x44;
					check_cmd[8]=0x30;
					check_cmd[9]=0x00;
					check_cmd[10]=0x07;

					// The charge is split into bytes by decimal division, and the byte casts
					// truncate. 70000 gives pcharge 273.4375 and ppcharge about 1.07, so the bytes
					// are 0, 1, 17 and 112, which recombine as 65536+4352+112 = 70000. Any
					// fraction of the charge is dropped.
					decimal pcharge =_charge/256;
					decimal ppcharge = pcharge/256;
			
					check_cmd[11]=(byte)(ppcharge/256);
					check_cmd[12]=(byte)(ppcharge%256);
					check_cmd[13]=(byte)(pcharge%256);
					check_cmd[14]=(byte)(_charge%256);

					// The charge is followed by the two-byte year and the month of _time: 7 data
					// bytes in all, with the check byte at index 18.
					check_cmd[15]=(byte)(_time.Year/256);
					check_cmd[16]=(byte)(_time.Year%256);
					check_cmd[17]=(byte)(_time.Month);

					bcc=0;
					for(i=5;i<18;i++){bcc^=check_cmd[i];}
					check_cmd[18]=bcc;

					//"按分計算対象月の確定電気代（通信コマンド送信）"
					netStream.Write(check_cmd,0,check_cmd.Length);
					netStream.Flush();

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x44)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("確定電気代設定確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					// 0x06 in the single data byte is the acknowledgement. Any other value is
					// reported as an error, but the stream is still closed normally.
					if(buf[11]==0x06){
						Console.WriteLine("確定(按分)電気代を正常に送信しました");
						status=true;
					}else{
						OnError(  new NodeEventArgs( Parent, "確定電気代を正常に送信できませんでした" ) );
					}
					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "確定電気代を正常に送信できませんでした" ) );
				}
				return status;
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
				return false;
			}finally{
				tcpC.Close();
			}	
		}

		//確定電気代の取消(該当データにFEを代入)
		public override void ResetChargeForEMonitor(DateTime time){
			// Sends the cancel value for the given month. Only if the device acknowledges it is
			// bit 0 of that month's monthly.flags set, in a separate transaction, followed by
			// OnUpdate.
			using(EMDBConnection conn=EMWriteConnection.GetConnection()) {
			
				decimal _charge=4278124286;
				Console.WriteLine("確定電気代のキャンセル");
				if(SetChargeDataForEMonitor(_charge,time)){ //確定電気代の設定解除を送信に成功したら

					// flags stays 0 when the month has no row, and the UPDATE below then matches
					// nothing.
					int flags=0;
					IDbTransaction txn=conn.BeginTransaction();
					try{
						using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
							comm.CommandText="SELECT flags FROM monthly WHERE no=? AND time=?";
							comm.CreateAndAddUnnamedParameters();
							comm.Parameters[0].Value=this._no;
							comm.Parameters[1].Value=time.ToString("yyyy-MM-dd HH:mm:ss");
							using(SQLiteDataReader reader=comm.ExecuteReader()) {
								if(reader.Read()){
									flags=reader.GetInt32(0);
								}
							}

							flags |=(1<<0);
						}

						using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
							comm.CommandText="UPDATE monthly SET flags=? WHERE no=? AND time=?";
							comm.CreateAndAddUnnamedParameters();
							comm.Parameters[0].Value=flags;
							comm.Parameters[1].Value=this._no;
							comm.Parameters[2].Value=time.ToString("yyyy-MM-dd HH:mm:ss");
							comm.ExecuteNonQuery();
						}

						txn.Commit();
						this.OnUpdate(new NodeEventArgs(base.Parent,null));

					}catch{
						// Database errors are rolled back without any OnError report; at this
						// point the device has already accepted the cancel.
						txn.Rollback();
					}
				}
			}
		}

		//確定電気代の送信
		public override void SetChargeForEMonitor(DateTime time){
			using(EMDBConnection conn=EMWriteConnection.GetConnection()) {
				// Sends the stored charge for the given month. Nothing is sent when the month has
				// no row or its charge cannot be read as decimal. After an acknowledgement, bit 0
				// of that month's flags is cleared.
				bool sendable=false;
				decimal _charge=0;
				Console.WriteLine("確定電気代の送信");
				using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
					comm.CommandText="SELECT charge FROM monthly WHERE no=? AND time=?";
					comm.CreateAndAddUnnamedParameters();
					comm.Parameters[0].Value=this._no;
					comm.Parameters[1].Value=time.ToString("yyyy-MM-dd HH:mm:ss");
					using(SQLiteDataReader reader=comm.ExecuteReader()) {
						try{
							if(reader.Read()){
								_charge=reader.GetDecimal(0);
								sendable=true;
							}
						}catch{}
					}
				}

				if(sendable && SetChargeDataForEMonitor(_charge,time)){

					int flags=0;
					IDbTransaction txn=conn.BeginTransaction();
					try{
						using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
							comm.CommandText="SELECT flags FROM monthly WHERE no=? AND time=?";
							comm.CreateAndAddUnnamedParameters();
							comm.Parameters[0].Value=this._no;
							comm.Parameters[1].Value=time.ToString("yyyy-MM-dd HH:mm:ss");
							using(SQLiteDataReader reader=comm.ExecuteReader()) {
								if(reader.Read()){
									flags=reader.GetInt32(0);
								}
							}
							// Masking with 0xfe clears bit 0 and keeps only bits 1 to 7: 0x13
							// becomes 0x12.
							flags &= 0xfe;
						}
						using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
							comm.CommandText="UPDATE monthly SET flags=? WHERE no=? AND time=?";
							comm.CreateAndAddUnnamedParameters();
							comm.Parameters[0].Value=flags;
							comm.Parameters[1].Value=this._no;
							comm.Parameters[2].Value=time.ToString("yyyy-MM-dd HH:mm:ss");
							comm.ExecuteNonQuery();
						}
						txn.Commit();
						this.OnUpdate(new NodeEventArgs(base.Parent,null));

					}catch{
						txn.Rollback();
					}
				}
			}
		}

		//積算リセット送信
		public override void ResetIntegralityForEMonitor(int dummy) {

			// Sends the cumulative-total reset command (byte 7 = 0x45, no data, check byte 0x75)
			// and reports a missing acknowledgement through OnError. No table is changed here.
			try{
				if(!MainWindow.OnDownload){
					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();

					int i;
					int recive_size;
					int len=0;
					byte bcc=0;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];
              
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					byte[] data = new byte[12];
					for(i=0;i<5;i++){data[i]=0xff;} 
					data[5]=0x30;
					data[6]=0x30;
					data[7]=0x45;
					data[8]=0x30;
					data[9]=0x00;
					data[10]=0x00;
					data[11]=0x75;

					//"積算リセットの送信（通信コマンド送信）"
					netStream.Write(data,0,data.Length);
					netStream.Flush();

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x45)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("積算リセット確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}

					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("積算リセットを正常に送信しました");
					}else{
						OnError(  new NodeEventArgs( Parent, "積算リセットを正常に送信できませんでした" ) );
					}

					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "積算リセットを正常に送信できませんでした" ) );
				}


			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				tcpC.Close();
			}
		}

		//設定ロック設定
		public override void SetLockConfig() {
			// Reads the current lock state first and shows the dialog only if that read succeeded,
			// preset to the device's state. After OK it sends the choice and then sets or clears
			// bit 0x40 of State according to the choice.
			SetLockDialog dlg=new SetLockDialog();

			bool status=GetLockStatus();
			if(status){
				dlg.lockSW = lock_status ? 1 : 0;

				if(dlg.ShowDialog()==DialogResult.OK){
					SendLockForEMonitor(dlg.lockSW);

					if(dlg.lockSW == 1){
						State|=0x40;	
					}else{
						// Masking with 0xbf clears bit 0x40 together with any bits above bit 7:
						// State 0x41 becomes 0x01.
						State&=0xbf;
					}
					OnUpdate( new NodeEventArgs( Parent, null ) );
				}
			}
		}

		//設定ロック送信
		public void SendLockForEMonitor(int sw) {
			// Sends the lock switch (byte 7 = 0x46 with one data byte) and expects an
			// acknowledgement. The progress bar moves to 2 after connecting, 6 after sending and
			// 10 after the reply.
			ProgressDialog progress=new ProgressDialog();

			try{
				if (!MainWindow.OnDownload) {
					progress.Title="設定ロック設定・解除の送信";
					progress.Msg="設定ロック設定・解除を送信します";
					progress.Max=10;
					progress.Min=0;
					progress.Show();
					progress.Val=0;
					progress.Update();

					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();
					progress.Val=2;

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];
              
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					byte[] eth_cmd = new byte[13];
					for(i=0;i<5;i++){
						eth_cmd[i]=0xff;
					}
					
					//ヘッダ
					eth_cmd[5]=0x30;
					eth_cmd[6]=0x30;
					eth_cmd[7]=0x46;
					eth_cmd[8]=0x30;
					eth_cmd[9]=0x00;
					eth_cmd[10]=0x01;

					// sw is cast to a byte and sent as the single data byte; the check byte
					// follows at index 12.
					eth_cmd[11]=(byte)sw;

					bcc=0;
					for(i=5;i<12;i++){
						bcc^=eth_cmd[i];
					}

					eth_cmd[12]=bcc;

					//"設定ロック設定・解除の送信（通信コマンド送信）"
					netStream.Write(eth_cmd,0,eth_cmd.Length);
					netStream.Flush();
					progress.Val=6;

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x46)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("設定ロック設定･解除設定確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("設定ロック設定･解除を正常に送信しました");
					}else{
						OnError(  new NodeEventArgs( Parent, "設定ロック設定･解除を正常に送信できませんでした" ) );
					}

					progress.Val=10;

					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "設定ロック設定･解除を正常に送信できませんでした" ) );
				}
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				progress.Close();
				tcpC.Close();
			}
		}

		//時刻の送信
		public override void SendTimeForEMonitor(DateTime time) {
			// Sends the PC clock using the same 7-byte layout GetLastDateTime reads: a two-byte
			// year, then month, day, hour, minute and second.
			ProgressDialog progress = new ProgressDialog();

			try{
				if (!MainWindow.OnDownload) {
					progress.Title="時刻の送信";
					progress.Msg="時刻の送信中です";
					progress.Max=10;
					progress.Min=0;
					progress.Show();
					progress.Val=0;
					progress.Update();

					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();
					progress.Val=2;

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];
              
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					byte[] data = new byte[19];
					for(i=0;i<5;i++){data[i]=0xff;} 
					data[5]=0x30;
					data[6]=0x30;
					data[7]=0x32;
					data[8]=0x30;
					data[9]=0x00;
					data[10]=0x07;
					// The time argument is replaced by DateTime.Now here, so the value sent is the
					// clock at this moment, whatever the caller passed.
					time = DateTime.Now;
					data[11]=(byte)(time.Year/256);
					data[12]=(byte)(time.Year%256);
					data[13]=(byte)(time.Month);
					data[14]=(byte)time.Day;
					data[15]=(byte)time.Hour;
					data[16]=(byte)time.Minute;
					data[17]=(byte)time.Second;
					bcc=0;
					for(i=5;i<18;i++){bcc^=data[i];}
					data[18]=bcc;

					//"時刻の送信（通信コマンド送信）"
					netStream.Write(data,0,data.Length);
					netStream.Flush();
					progress.Val=6;

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x32)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("時刻設定確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x07)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("時刻設定を正常に送信しました");
					}else{
						OnError(  new NodeEventArgs( Parent, "時刻を正常に送信できませんでした" ) );
					}

					progress.Val=10;

					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "時刻を正常に送信できませんでした" ) );
				}
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				progress.Close();
				tcpC.Close();
			}
		}

		//基本係数送信
		public override void SetPriceDataForEMonitor(decimal price,decimal priceA,decimal priceB,decimal priceC,decimal co2) {

			// Sends the base, A, B and C prices in hundredths and the CO2 factor in thousandths,
			// each as two big-endian bytes. No table is written here.
			try{
				if (!MainWindow.OnDownload) {
					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
                  
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;
					int cnt =0;
					byte[] rdummy_buf = new byte[128];
              
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					byte[] data = new byte[22];
					for(i=0;i<5;i++){data[i]=0xff;} 
					data[5]=0x30;
					data[6]=0x30;
					data[7]=0x49;
					data[8]=0x30;
					data[9]=0x00;
					data[10]=0x0A;
					// A price of 24.5 gives 2450, sent as 9 and 146. A value of 655.36 or more
					// pushes the high byte past 255, and the decimal-to-byte conversion throws
					// OverflowException, which is reported through OnError.
					data[11]=(byte)(price*100 /256);
					data[12]=(byte)(price*100 %256);
					data[13]=(byte)(priceA*100 /256);
					data[14]=(byte)(priceA*100 %256);
					data[15]=(byte)(priceB*100 /256);
					data[16]=(byte)(priceB*100 %256);
					data[17]=(byte)(priceC*100 /256);
					data[18]=(byte)(priceC*100 %256);
					data[19]=(byte)(co2*1000 /256);
					data[20]=(byte)(co2*1000 %256);
					bcc=0;
					for(i=5;i<21;i++){bcc^=data[i];}
					data[21]=bcc;

					//"基本係数の送信（通信コマンド送信）"
					netStream.Write(data,0,data.Length);
					netStream.Flush();

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x49)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("基本係数設定確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("基本係数を正常に送信しました");
					}else{
						OnError(  new NodeEventArgs( Parent, "基本係数を正常に送信できませんでした" ) );
					}
					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "基本係数を正常に送信できませんでした" ) );
				}
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
					tcpC.Close();
			}
		}

		//基本設定送信
		[System.Xml.Serialization.XmlIgnore]
		public override BasicConfigData BasicConfig {
			get {
				return base.BasicConfig;
			}
			set {
				ProgressDialog progress=new ProgressDialog();
				// Sends PT, CT1, CT2 and the pulse byte together with the product code and
				// version, and stores value in the base class only after the device acknowledges.
				// This setter does not check MainWindow.OnDownload itself.
				try{
					progress.Title="基本設定の送信";
					progress.Msg="基本設定の送信中です";
					progress.Max=10;
					progress.Min=0;
					progress.Show();
					progress.Val=0;
					progress.Update();

					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();
					progress.Val=2;

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];
			  
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					byte[] data = new byte[28];
					for(i=0;i<5;i++){data[i]=0xff;}
					data[5]=0x30;
					data[6]=0x30;
					data[7]=0x31;
					data[8]=0x30;
					data[9]=0x00;
					data[10]=0x10;

					// Product code and version are sent as exactly 7 and 5 ASCII bytes. An empty
					// one is replaced by a fixed default; a shorter non-empty one throws
					// IndexOutOfRangeException, which is reported through OnError.
					if(ProductCode != ""){
						byte[] str1_ = System.Text.Encoding.ASCII.GetBytes(ProductCode);
						for(i=0;i<7;i++){
							data[i+11] = str1_[i];
						}
					}else{
						byte[] str1_ = System.Text.Encoding.ASCII.GetBytes("EWM 1LN");
						for(i=0;i<7;i++){
							data[i+11] = str1_[i];
						}
					}
					if(ProductVersion != ""){
						byte[] str2_ = System.Text.Encoding.ASCII.GetBytes(ProductVersion);
						for(i=0;i<5;i++){
							data[i+18] = str2_[i];
						}
					}else{
						byte[] str2_ = System.Text.Encoding.ASCII.GetBytes("00.96");
						for(i=0;i<5;i++){
							data[i+18] = str2_[i];
						}
					}

					data[23]=(byte)value.PT;
					data[24]=(byte)value.CT1;
					data[25]=(byte)value.CT2;
					data[26]=(byte)value.Puls;
					bcc=0;
					for(i=5;i<27;i++){
						bcc^=data[i];
					}
					data[27]=bcc;

					//"基本設定の送信（通信コマンド送信）"
					netStream.Write(data,0,data.Length);
					netStream.Flush();
					progress.Val=6;

					byte[] buf = new byte[128];    //受信バッファ
		  
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x31)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("基本設定確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("基本設定を正常に送信しました");
						// Only an acknowledged transfer updates the stored configuration and sets
						// bit 0x40 of State.
						base.BasicConfig = value;
						State|=0x40;	
						OnUpdate( new NodeEventArgs( Parent, null ) );
					}else{
						OnError(  new NodeEventArgs( Parent, "基本設定を正常に送信できませんでした" ) );
					}
					progress.Val=10;
					netStream.Close();
				}catch(Exception e) {
					OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
					if(netstream_open){ netStream.Close(); netstream_open=false;}
				}finally{
					progress.Close();
					// Pumps pending window messages after the progress dialog closes and before
					// the client is closed.
					Application.DoEvents();
					tcpC.Close();
				}
			}
		}

		//休日設定送信
		public override void SetHolidayData(DateTime from,DateTime to, System.Collections.Hashtable data) {

			// Rows are filled from 12 down, latest month first; more than 13 entries would run
			// past row 0.
			int cnt = 12;
			// Sorts the months by YearMonth with Array.Sort(keys, items), then writes them into
			// holiday from row 12 downward, with the latest month in row 12. Three months fill
			// rows 12, 11 and 10, and rows 0 to 9 stay 0.
			int[,] holiday=new int[13,6];
			HolidayConfig[] configs=new HolidayConfig[data.Count];
			DateTime[] months=new DateTime[data.Count];
			int n=0;
			// Each value must be a HolidayConfig; otherwise the as cast yields null and reading
			// YearMonth throws outside the try, so the exception reaches the caller.
			foreach(object key in data.Keys) {
				configs[n]=data[key] as HolidayConfig;
				months[n]=configs[n].YearMonth;
				n++;
			}
			Array.Sort(months,configs);
			for(int idx=configs.Length-1;idx>=0;idx--) {
				HolidayConfig holidays = configs[idx];
				for(int i=0;i<6;i++){
					// Slot 0 values 1 and 2 are exchanged for the device; GetHolidayData swaps
					// them back when reading.
					if(i==0){
						if(holidays[i]==1){
							holiday[cnt,i]=2;
						}else if(holidays[i]==2){
							holiday[cnt,i]=1;
						}else{
							holiday[cnt,i]=(int)holidays[i];						
						}
					}else{
						holiday[cnt,i]=(int)holidays[i];
					}
				}
				cnt--;
			}

			// The frame data is prepared before this check; while a download runs nothing is sent
			// and no client is created.
			if(MainWindow.OnDownload){
				OnError(  new NodeEventArgs( Parent, "休日設定を正常に送信できませんでした" ) );
				return;
			}

			try{
				EMRootGroup rootg = (EMRootGroup)Root;
				tcpC = new TcpClient();	//TcpClient
				tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
				Console.WriteLine("ｅモニター {0} と接続しました", Address);
				netStream = tcpC.GetStream();

				int i;
				int j;
				int recive_size;
				int len=0;
				byte bcc;
				int buff_point;
				bool flag;
				byte rec=0;

				// cnt2 is the poll counter here because cnt already indexes the holiday rows.
				int cnt2=0;
				byte[] rdummy_buf = new byte[128];
          
				do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
					if (netStream.DataAvailable) {
						recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
						cnt2=0;
						break;
					}				           	
					cnt2++;
				}while(cnt2<=50);
				cnt2=0;

				byte[] eth_cmd=new byte[90]; //コマンド
				for(i=0;i<5;i++)eth_cmd[i]=0xff;
				eth_cmd[5]=0x30;eth_cmd[6]=0x30;eth_cmd[7]=0x48;eth_cmd[8]=0x30;
				eth_cmd[9]=0x00;eth_cmd[10]=0x4e;
				for(i=0;i<13;i++){
					for(j=0;j<6;j++){
						// Row i, slot j goes to byte 11+j+6i, giving 78 data bytes in the same
						// layout GetHolidayData reads.
						eth_cmd[11+j+6*i]=(byte)holiday[i,j];
					}
				}

				bcc=0;
				for(i=5;i<89;i++){bcc^=eth_cmd[i];}
				eth_cmd[89]=bcc;

				//"休日設定の送信（通信コマンド送信）"
				netStream.Write(eth_cmd,0,eth_cmd.Length);
				netStream.Flush();

				byte[] buf = new byte[128];    //受信バッファ
          
				buff_point=0;
				flag=false;

				while(true){
					byte[] rbf = new byte[128];
					if (netStream.DataAvailable) {

						//バッファーを使って受信
						recive_size=netStream.Read(rbf, 0, rbf.Length);

						//受信データをメンババッファに保存
						for(i=0;i<recive_size;i++){
							buf[buff_point+i]=rbf[i];
						}
						buff_point+=recive_size;

						if(buff_point<=11) continue; //ヘッダ未受信

						//STX
						for(i=0;i<5;i++){
							if(buf[i]!=0xff){
								netstream_open=true;
								throw new TcpIpException("STXエラー");
							}
						}

						//予備アドレス
						if((buf[5]!=0x30)||(buf[6]!=0x30)){
							netstream_open=true;
							throw new TcpIpException("予備アドレスエラー");
						}

						//会話コード
						if((buf[7]!=0x48)||(buf[8]!=0x31)){ //異常レスポンス
							netstream_open=true;
							throw new TcpIpException("休日設定確認応答コマンドエラー");
						}

						//ﾌﾚｰﾑ長
						if((buf[9]!=0x00)&&(buf[10]!=0x01)){
							netstream_open=true;
							throw new TcpIpException("データ長エラー");
						}

						len=buf[9]*256+buf[10];
						if(buff_point!=len+12) continue;

						rec=buf[buff_point-1];
						flag=true;
						break;
					}

					Thread.Sleep(200);
					cnt2++;
					if(cnt2>25) break;
				}

				if(!flag){
					netstream_open=true;
					throw new TcpIpException("通信タイムアウト");
				}

				//BCC計算
				bcc=0;
				for(i=5;i<12;i++){
					bcc^=buf[i];
				}
				if(rec!=bcc){
					netstream_open=true;
					throw new TcpIpException("BCCエラー");
				}

				if(buf[11]==0x06){
					Console.WriteLine("休日設定を正常に送信しました");
					// After an acknowledgement, each month's six slots are saved with INSERT OR
					// REPLACE from the caller's configs, that is, with the values from before the
					// slot-0 swap.
					using(EMDBConnection conn=EMWriteConnection.GetConnection()) {
						IDbTransaction txn = conn.BeginTransaction();
						using(SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
							comm.CommandText="INSERT OR REPLACE INTO holiday" +
								"(no,time,hno,day) VALUES(?,?,?,?);";
							comm.CreateAndAddUnnamedParameters();
							comm.Parameters[0].Value=this._no;
							foreach(object key in data.Keys){
								HolidayConfig config=data[key] as HolidayConfig;
								comm.Parameters[1].Value=config.YearMonth.ToString("yyyy-MM-dd HH:mm:ss");
								for(int k=0;k<6;k++){
									comm.Parameters[2].Value=k;
									comm.Parameters[3].Value=config[k];
									comm.ExecuteNonQuery();
								}
							}
						}
						txn.Commit();
					}
					State|=0x40;	
					OnUpdate( new NodeEventArgs( Parent, null ) );
				}else{
					OnError(  new NodeEventArgs( Parent, "休日設定を正常に送信できませんでした" ) );
				}
				netStream.Close();
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				tcpC.Close();
			}
		}


		//デマンド、時間別目標送信
		[System.Xml.Serialization.XmlIgnore]
		public override Hashtable HourlyTargetData {
			get {
				return base.HourlyTargetData;
			}
			set {
				// value is indexed by integer keys: 1 is the demand target, 2 a bool report flag,
				// and 3 to 26 the 24 hourly targets. Numbers may be decimals or any value whose
				// text decimal.Parse accepts. A missing key or a non-bool at key 2 throws, which
				// is reported through OnError.
				try{
					if (!MainWindow.OnDownload) {
					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];
              
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					decimal dm_target;
					decimal target2;

					byte[] data = new byte[63];
					for(i=0;i<5;i++){data[i]=0xff;}
					data[5]=0x30;
					data[6]=0x30;
					data[7]=0x33;
					data[8]=0x30;
					data[9]=0x00;
					data[10]=0x33;
					if(value[1].GetType() == typeof(decimal)){
						dm_target = (decimal)value[1];
					}else{
						dm_target = decimal.Parse(value[1].ToString());
					}

					// Tenths in two big-endian bytes: 123.4 gives 1234, sent as 4 and 210,
					// matching GetDemandTarget's decoding.
					data[11]=(byte)(dm_target*10 /256);
					data[12]=(byte)(dm_target*10 %256);
					data[13]=(byte)(((bool)value[2])==true ? 1 : 0);
					for(i=3;i<27;i++){
						if(value[i].GetType() == typeof(decimal)){
							target2 = (decimal)value[i];
						}else{
							target2 = decimal.Parse(value[i].ToString());
						}
						// Key i lands at bytes 14+2(i-3) and 15+2(i-3), so key 26 ends at byte 61
						// and the check byte is byte 62.
						data[14+(i-3)*2]=(byte)(target2*10 /256);
						data[15+(i-3)*2]=(byte)(target2*10 %256);
					}
					bcc=0;
					for(i=5;i<62;i++){bcc^=data[i];}
					data[62]=bcc;

					//"デマンド、時間別目標の送信（通信コマンド送信）"
					netStream.Write(data,0,data.Length);
					netStream.Flush();

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x33)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("デマンド、時間別目標確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("デマンド、時間別目標設定を正常に送信しました");
						// The base copy is replaced only after the device acknowledges.
						base.HourlyTargetData=value;
						State|=0x40;	
						OnUpdate( new NodeEventArgs( Parent, null ) );
					}else{
						OnError(  new NodeEventArgs( Parent, "デマンド、時間別目標設定を正常に送信できませんでした" ) );
					}
					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "デマンド、時間別目標設定を正常に送信できませんでした" ) );
				}
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				// During a download no client was created here, so tcpC still belongs to the
				// download and is left open.
				if (!MainWindow.OnDownload) {
					tcpC.Close();
				}
			}
			}
		}

		//月別目標送信
		[System.Xml.Serialization.XmlIgnore]
		public override Hashtable MonthlyTargetData {
			get {
				return base.MonthlyTargetData;
			}
			set {
				// Keys 1 to 12 hold the monthly targets, sent as 4-byte big-endian whole numbers
				// in the layout GetMonthTarget reads.
				try{
					if (!MainWindow.OnDownload) {
					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];
              
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					decimal temp;
					int dtemp;
					int ddtemp;

					byte[] data = new byte[63];
					for(i=0;i<5;i++){data[i]=0xff;}
					data[5]=0x30;
					data[6]=0x30;
					data[7]=0x34;
					data[8]=0x30;
					data[9]=0x00;
					data[10]=0x30;
					for(i=1;i<13;i++){
						if(value[i].GetType() == typeof(decimal)){
							temp = (decimal)value[i];
						}else{
							temp = decimal.Parse(value[i].ToString());
						}

						// The (int) cast applies to temp before the division. For 70000.7, dtemp
						// is 273 and ddtemp is 1, giving bytes 0, 1, 17 and 112, since 70000.7 mod
						// 256 is 112.7 and is truncated.
						dtemp = (int)temp/256;
						ddtemp=dtemp/256;
					
						data[11+(i-1)*4]=(byte)(ddtemp/256);
						data[12+(i-1)*4]=(byte)(ddtemp%256);
						data[13+(i-1)*4]=(byte)(dtemp%256);
						data[14+(i-1)*4]=(byte)(temp%256);
					}
					bcc=0;
					for(i=5;i<59;i++){bcc^=data[i];}
					data[59]=bcc;

					//"月別目標の送信（通信コマンド送信）"
					netStream.Write(data,0,data.Length);
					netStream.Flush();

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x34)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("月別目標確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("月目標値設定を正常に送信しました");
						base.MonthlyTargetData=value;
						State|=0x40;	
						OnUpdate( new NodeEventArgs( Parent, null ) );
					}else{
						OnError(  new NodeEventArgs( Parent, "月別目標設定を正常に送信できませんでした" ) );
					}
					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "月別目標設定を正常に送信できませんでした" ) );
				}
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				if (!MainWindow.OnDownload) {
					tcpC.Close();
				}
			}
			}
		}

		//時間帯送信
		[System.Xml.Serialization.XmlIgnore]
		public override TimeZoneConfig TimeZoneData {
			get {
				return base.TimeZoneData;
			}
			set {
				// Sends the time-zone table as 12 bytes taken from ToZoneDataLan: three rows of
				// four values, with row i at bytes 11+4i to 14+4i.
				try{
					if (!MainWindow.OnDownload) {
					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];
              
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					byte[] data = new byte[24];
					for(i=0;i<5;i++){data[i]=0xff;} 
					data[5]=0x30;
					data[6]=0x30;
					data[7]=0x36;
					data[8]=0x30;
					data[9]=0x00;
					data[10]=0x0c;

					int[,] zone=value.ToZoneDataLan();
					for(i=0;i<3;i++){
						data[11+i*4]=(byte)zone[i,0];
						data[12+i*4]=(byte)zone[i,1];
						data[13+i*4]=(byte)zone[i,2];
						data[14+i*4]=(byte)zone[i,3];
					}

					bcc=0;
					for(i=5;i<23;i++){bcc^=data[i];}
					data[23]=bcc;

					//"時間帯の送信（通信コマンド送信）"
					netStream.Write(data,0,data.Length);
					netStream.Flush();

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x36)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("時間帯確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("時間帯設定を正常に送信しました");
						base.TimeZoneData=value;
						State|=0x40;	
						OnUpdate( new NodeEventArgs( Parent, null ) );
					}else{
						OnError(  new NodeEventArgs( Parent, "時間帯設定を正常に送信できませんでした" ) );
					}
					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "時間帯設定を正常に送信できませんでした" ) );
				}
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				if (!MainWindow.OnDownload) {
					tcpC.Close();
				}
			}
			}
		}

		//稼働日送信
		[System.Xml.Serialization.XmlIgnore]
		public override Hashtable WorkdayData {
			get {
				return base.WorkdayData;
			}
			set {
				// Keys 1 to 12 are sent as one byte per month at bytes 11 to 22. Decimals are
				// converted directly; other values are parsed from their text as int.
				try{
					if (!MainWindow.OnDownload) {
					EMRootGroup rootg = (EMRootGroup)Root;
					tcpC = new TcpClient();	//TcpClient
					tcpC.Connect(System.Net.IPAddress.Parse(Address),rootg.PortSetting.Port);
					Console.WriteLine("ｅモニター {0} と接続しました", Address);
					netStream = tcpC.GetStream();

					int i;
					int recive_size;
					int len=0;
					byte bcc;
					int buff_point;
					bool flag;
					byte rec=0;

					int cnt=0;
					byte[] rdummy_buf = new byte[128];
              
					do{ //1ｼｮｯﾄ分空読みして残りかすを消す(前には別のｺﾏﾝﾄﾞがのこってるから)
						if (netStream.DataAvailable) {
							recive_size=netStream.Read(rdummy_buf, 0, rdummy_buf.Length);
							cnt=0;
							break;
						}				           	
						cnt++;
					}while(cnt<=50);
					cnt=0;

					byte[] data = new byte[24];
					for(i=0;i<5;i++){data[i]=0xff;} 
					data[5]=0x30;
					data[6]=0x30;
					data[7]=0x35;
					data[8]=0x30;
					data[9]=0x00;
					data[10]=0x0c;
					for(i=1;i<13;i++){
						if(value[i].GetType() == typeof(decimal)){
							// A decimal above 255 makes the byte conversion throw
							// OverflowException, which is reported through OnError.
							data[10+i]=(byte)(decimal)value[i];
						}else{
							data[10+i]=(byte)int.Parse(value[i].ToString());
						}
					}
					bcc=0;
					for(i=5;i<23;i++){bcc^=data[i];}
					data[23]=bcc;

					//"稼働日の送信（通信コマンド送信）"
					netStream.Write(data,0,data.Length);
					netStream.Flush();

					byte[] buf = new byte[128];    //受信バッファ
              
					buff_point=0;
					flag=false;

					while(true){
						byte[] rbf = new byte[128];
						if (netStream.DataAvailable) {

							//バッファーを使って受信
							recive_size=netStream.Read(rbf, 0, rbf.Length);

							//受信データをメンババッファに保存
							for(i=0;i<recive_size;i++){
								buf[buff_point+i]=rbf[i];
							}
							buff_point+=recive_size;

							if(buff_point<=11) continue; //ヘッダ未受信

							//STX
							for(i=0;i<5;i++){
								if(buf[i]!=0xff){
									netstream_open=true;
									throw new TcpIpException("STXエラー");
								}
							}

							//予備アドレス
							if((buf[5]!=0x30)||(buf[6]!=0x30)){
								netstream_open=true;
								throw new TcpIpException("予備アドレスエラー");
							}

							//会話コード
							if((buf[7]!=0x35)||(buf[8]!=0x31)){ //異常レスポンス
								netstream_open=true;
								throw new TcpIpException("稼働日確認応答コマンドエラー");
							}

							//ﾌﾚｰﾑ長
							if((buf[9]!=0x00)&&(buf[10]!=0x01)){
								netstream_open=true;
								throw new TcpIpException("データ長エラー");
							}

							len=buf[9]*256+buf[10];
							if(buff_point!=len+12) continue;

							rec=buf[buff_point-1];
							flag=true;
							break;
						}

						Thread.Sleep(200);
						cnt++;
						if(cnt>25) break;
					}

					if(!flag){
						netstream_open=true;
						throw new TcpIpException("通信タイムアウト");
					}

					//BCC計算
					bcc=0;
					for(i=5;i<12;i++){
						bcc^=buf[i];
					}
					if(rec!=bcc){
						netstream_open=true;
						throw new TcpIpException("BCCエラー");
					}

					if(buf[11]==0x06){
						Console.WriteLine("稼働日設定を正常に送信しました");
						base.WorkdayData=value;
						State|=0x40;	
						OnUpdate( new NodeEventArgs( Parent, null ) );
					}else{
						OnError(  new NodeEventArgs( Parent, "稼働日設定を正常に送信できませんでした" ) );
					}
					netStream.Close();
				}else{
					OnError(  new NodeEventArgs( Parent, "稼働日設定を正常に送信できませんでした" ) );
				}
			}catch(Exception e) {
				OnError( new NodeEventArgs( Parent, ExceptionToString(e) ) );
				if(netstream_open){ netStream.Close(); netstream_open=false;}
			}finally{
				if (!MainWindow.OnDownload) {
					tcpC.Close();
				}
			}
			}
		}

		//例外送信処理
		private String ExceptionToString( Exception e ) {
			// Maps six exact localized socket error messages to short numbered texts; any other
			// message is returned unchanged. The whole message string has to match, so when these
			// errors are reported in another language the raw message comes through.
			string s=null;
			if(e.Message=="対象のコンピュータによって拒否されたため、接続できませんでした。") {
				 s="通信接続エラー6です。";
			}else if(e.Message=="接続済みの呼び出し先が一定の時間を過ぎても正しく応答しなかったため、接続できませんでした。または接続済みのホストが応答しなかったため、確立された接続は失敗しました。") {
				 s="通信接続エラー2です。";
			}else if(e.Message=="到達できないネットワークでソケット操作を実行しようとしました。") { 
				s="通信接続エラー1です。";
			}else if(e.Message=="到達できないホストに対してソケット操作を実行しようとしました。") { 
				s="通信接続エラー3です。";
			}else if(e.Message=="確立された接続がホストコンピュータのソウトウェアによって中止されました。") { 
				s="通信接続エラー4です。";
			}else if(e.Message=="既存の接続はリモートホストに強制的に切断されました。") { 
				s="通信接続エラー5です。";
			}else {
				// Exceptions other than TcpIpException are also written to the trace listeners
				// with a timestamp and stack trace; the protocol errors raised by this class are
				// not traced.
				if(e.GetType()!=typeof(TcpIpException)){
					System.Diagnostics.Trace.Write(DateTime.Now);
					System.Diagnostics.Trace.Write(": ");
					System.Diagnostics.Trace.WriteLine(e.Message);
					System.Diagnostics.Trace.WriteLine(e.StackTrace);
					System.Diagnostics.Trace.Flush();
				}
				s=e.Message;
			}
			return s;
		}
	}
}
