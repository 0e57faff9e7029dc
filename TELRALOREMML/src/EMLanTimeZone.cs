using System;
using System.Data;
using System.Threading;
using TELRALOR.EMML.Node;
using Finisar.SQLite;

namespace TELRALOR.EMML {
	public partial class EMLan : EMonitor {

		//時間帯読み込みコマンド送信
		// Reply data: zones A, B, C, each as start1, end1, start2, end2 in hours, the end
		// excluded (the layout the TimeZoneData setter sends). Each hour's row is flagged per zone.
		private bool GetTimeZone(IDbConnection conn) {
			int i;
			byte bcc=0;
			int recive_size;
			int len=0;
			int buff_point=0;
			bool flag=false;
			byte rec=0;
			int cnt=0;

			byte[] eth_cmd= new byte[]{0xff,0xff,0xff,0xff,0xff,0x30,0x30,0x36,
				0x30,0x00,0x00,0x06};
			byte[] buf = new byte[128];    //受信バッファ

			//"時間帯の読み込み（通信コマンド送信）"
			netStream.Write(eth_cmd,0,eth_cmd.Length);
			netStream.Flush();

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
						if((buf[7]!=0x47)||(buf[8]!=0x30)){
							netstream_open=true;
							retry_cnt=0;
							throw new TcpIpException("時間帯読み出しコマンドエラー");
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

			int[,] zones=new int[3,4];
			for(i=0;i<3;i++){
				for(int j=0;j<4;j++){
					zones[i,j]=buf[11+i*4+j];
				}
				Console.WriteLine("時間帯{0} {1}-{2}, {3}-{4} [時]", (char)('A'+i), zones[i,0], zones[i,1], zones[i,2], zones[i,3]);
			}

			using (SQLiteCommand comm=conn.CreateCommand() as SQLiteCommand) {
				comm.CommandText="INSERT OR REPLACE INTO timezone(no,hour,zoneA,zoneB,zoneC) VALUES(?,?,?,?,?)";
				comm.CreateAndAddUnnamedParameters();
				comm.Parameters[0].Value=this._no;

				for(int hour=0;hour<24;hour++){
					comm.Parameters[1].Value=hour;
					for(i=0;i<3;i++){
						comm.Parameters[2+i].Value=((zones[i,0]<=hour && hour<zones[i,1]) || (zones[i,2]<=hour && hour<zones[i,3])) ? 1 : 0;
					}
					comm.ExecuteNonQuery();
				}
			}//using

			return true;
		}//時間帯読み込みコマンド送信
	}
}
