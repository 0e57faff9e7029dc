/*
 * Listens on a TCP port for framed packets from remote units, raises DemandAlarmEvent for alarm
 * packets and writes a reply frame back on the same connection. Start runs a blocking accept loop
 * that serves one connection at a time. End sets a shared stop signal that the loop polls every
 * 100 ms. Each frame is five 0xFF bytes, a two-byte ASCII address, a two-byte command, a two-byte
 * big-endian length, the data, and one XOR check byte over everything after the 0xFF run. CommData
 * both parses and builds this frame.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// EmonitorからのLAN経由の信号を受け取るクラス。
	/// </summary>
	public class DemandAlarmListener
	{
		/// <summary>
		/// 停止シグナル
		/// </summary>
		static private System.Threading.AutoResetEvent endEvent = new AutoResetEvent(false);

		/// <summary>
		/// Emonitorからの受信データを解釈して保持するためのクラス。
		/// </summary>
		class CommData
		{
			byte[] data;
			string command;
			string address;
			/// <summary>
			/// Address, command and length start empty and are accumulated by Receive, so each
			/// instance parses a single frame.
			/// </summary>
			int length = 0;
			byte bcc;

			public CommData()
			{
			}
			
			/// <summary>
			/// 受信
			/// </summary>
			/// <param name="stream">ネットワークストリーム</param>
			/// <returns></returns>
			public bool Receive(NetworkStream stream)
			{
				byte[] tmp = new byte[2];
				int cont = 0;
				byte bcct = 0;
                
				// 0xFFを5回受信するまで無限ループ(タイムアウト付き)
				while(cont < 5)
				{
					// Any byte other than 0xFF resets the count, so the sync run must be five
					// consecutive 0xFF bytes.
					if( ReceiveFromStream(stream, tmp, 1) == false )
						return false;
					if( tmp[0] == 0xFF )
						cont++;
					else
						cont = 0;
				}

				// ２バイトのアドレスを受信
				if( ReceiveFromStream(stream, tmp) == false )
					return false;
				for(int i=0; i < 2; i++)
				{
					address += System.Text.Encoding.ASCII.GetString(tmp, i, 1);
					bcct ^= tmp[i];
				}

				// ２バイトのコマンドを受信
				if( ReceiveFromStream(stream, tmp) == false ) 
					return false;
				for(int i=0; i < 2; i++)
				{
					command += System.Text.Encoding.ASCII.GetString(tmp, i, 1);
					bcct ^= tmp[i];
				}

				if( ReceiveFromStream(stream, tmp) == false )
					return false;
				for(int i=0; i < 2; i++)
				{
					// The length is big-endian: bytes 0x01 then 0x02 give 1*256+2 = 258.
					length = length * 256 + Convert.ToInt32(tmp[i]);
					bcct ^= tmp[i];
				}

				// データ部分
				data = new byte[length];
				if( ReceiveFromStream(stream, data) == false )
					return false;
				for(int i=0; i<length; i++)
					bcct ^= data[i];

				// BCC
				if( ReceiveFromStream(stream, tmp, 1) == false )
					return false;
				// The frame is rejected unless this byte equals the XOR of the address, command,
				// length and data bytes.
				bcc = Convert.ToByte(tmp[0]);
				if( bcc != bcct )
					return false;

				return true;
			}

			/// <summary>
			/// データを送信
			/// </summary>
			/// <param name="stream">ネットワークストリーム</param>
			/// <returns></returns>
			public bool Send(NetworkStream stream)
			{
				int len = 0;
				// The buffer holds 5 sync + 2 address + 2 command + 2 length + data + 1 check
				// byte. Address and Command need at least two ASCII characters and Data must be
				// set, or the indexing below throws.
				byte[] bytSend = new byte[5+2+2+2+data.Length+1];
				byte[] tmp = new byte[2];

				// 5バイトの0xFFを送信
				for(int i = 0; i < 5; i++)
					bytSend[len++] = 0xFF;

				tmp = System.Text.Encoding.ASCII.GetBytes(address.ToCharArray());
				bytSend[len++] = tmp[0];
				bytSend[len++] = tmp[1];

				// ２バイトのコマンドを送信
				tmp = System.Text.Encoding.ASCII.GetBytes(command.ToCharArray());
				bytSend[len++] = tmp[0];
				bytSend[len++] = tmp[1];

				// ２バイトのデータ長を送信
				bytSend[len++] = Convert.ToByte((data.Length >> 8) & 0xFF);
				bytSend[len++] = Convert.ToByte((data.Length) & 0xFF);

				// ユーザデータを送信
				for(int i = 0; i < data.Length; i++)
					bytSend[len++] = data[i]; 

				// BCCの算出
				bcc = bytSend[5];
				// The XOR starts at index 5, the first address byte, so the check byte covers the
				// same range that Receive checks.
				for(int i = 6; i < len; i++) bcc = (byte)(bcc ^ bytSend[i]);

				// BCCを送信
				bytSend[len++] = bcc;
		
				// データの送信処理
				stream.Write(bytSend, 0, bytSend.Length);

				return true;
			}

			/// <summary>
			/// ストリームから指定サイズのデータを受信
			/// </summary>
			/// <param name="stream">ネットワークストリーム</param>
			/// <param name="data">受信バイト列</param>
			/// <param name="size">受信サイズ</param>
			/// <returns></returns>
			private bool ReceiveFromStream(NetworkStream stream, byte[] data, int size)
			{
				int offset = 0;
				int remainSize = size;
				// The wait counter is never reset when data arrives. A call therefore gives up
				// after 21 idle 100 ms checks in total, about 2.1 s, counted across the whole call
				// rather than per gap.
				int timeout = 0;

				// ストリームから充分な長さの文字列を受信するまでループ
				while(remainSize > 0)
				{
					// 受信データは残っているかな？
					if( stream.DataAvailable == false ){
						// 100msづつ待って、20回チェック
						if(timeout > 20) return false;	// 規定時間を過ぎたら異常終了
						timeout++;
						Thread.Sleep(100);
						continue;
					}

					int readSize = stream.Read(data, offset, remainSize);

					offset += readSize;
					remainSize -= readSize;
				}
				return true;
			}
			
			private bool ReceiveFromStream(NetworkStream stream, byte[] data)
			{
				return ReceiveFromStream(stream, data, data.Length);
			}
            
			public string Command
			{
				get { return command; }
				set { command = value; }
			}
            
			public string Address
			{
				get { return address; }
				set { address = value; }
			}

			public int Length
			{
				get { return length; }
			}
            
			public byte[] Data
			{
				get { return data; }
				set { data = value; }
			}
		}

		public class DemandAlarmEventArgs : EventArgs
		{
			private IPAddress _address;
			private byte _data;

			public DemandAlarmEventArgs(IPAddress ip, byte data)
			{
				_address = ip;
				_data = data;
			}

			public IPAddress Address
			{
				get { return _address; }
			}

			public byte Data
			{
				get { return _data; }
			}
		}
		public delegate void DemandAlarmEventHandler(object sender, DemandAlarmEventArgs args);
		static public event DemandAlarmEventHandler DemandAlarmEvent;

		static public void Start()
		{
			try
			{
				// The port comes from MainWindow._emonitorPort converted to an int. A
				// SocketException not caught per connection, for example from binding, ends Start
				// after a message box.
				TcpListener listener = new TcpListener(IPAddress.Any, System.Convert.ToInt32(MainWindow._emonitorPort));
				listener.Start();

				while(true)
				{
					if( listener.Pending() )
					{
						using (Socket clientSock = listener.AcceptSocket())
						{
							NetworkStream stream = new NetworkStream(clientSock);

							CommData packet = new CommData();
							try
							{
							if( packet.Receive(stream) )
							{
								// Only a G0 command with at least one data byte raises the event,
								// which carries the sender's IP and the first data byte. Every
								// frame that passes its check is answered.
								if( packet.Command == "G0" && packet.Data.Length > 0 )
								{
									OnDemandAlarmEvent( new DemandAlarmEventArgs(IPAddress.Parse(new System.Net.IPEndPoint(((IPEndPoint)(clientSock.RemoteEndPoint)).Address, 0).Address.ToString()), packet.Data[0]) );
								}

								CommData sendPacket = new CommData();

								sendPacket.Address = packet.Address;
								// The reply reuses the received address and data under command G1.
								sendPacket.Command = "G1";
								sendPacket.Data = packet.Data;
								sendPacket.Send(stream);
							}
							}
							catch(System.IO.IOException)
							{
								// 通信が途中で切断された場合はこの接続を破棄して待ち受けを続ける
							}
							catch(SocketException)
							{
								// リセットされた接続でソケットが直接投げる例外も同じ
							}

							// The stop signal is an AutoResetEvent, so this wait consumes one End
							// call. Returning here still closes the socket through the using
							// block.
							if( endEvent.WaitOne(100, false) )
							{
								listener.Stop();
								return;
							}

							clientSock.Close();
						}
					}
					else
					{
						if( endEvent.WaitOne(100, false) )
						{
							break;
						}
					}

				}

				listener.Stop();
			}
			catch(SocketException e)
			{
				MessageBox.Show(e.Message, 
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		static public void End()
		{
			endEvent.Set();
		}

		static private void OnDemandAlarmEvent(DemandAlarmEventArgs args)
		{
			// Handlers run on the listener's thread with a null sender.
			Console.WriteLine("OnDemandAlarmEvent(): address={0}, data={1}", args.Address, args.Data);
			if(DemandAlarmEvent != null) 
				DemandAlarmEvent(null, args);
		}
	}
}
