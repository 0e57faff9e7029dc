using System;

namespace TELRALOR.EMML
{
	/// <summary>
	/// ｅモニターと通信するポート番号。Every LAN operation connects to Port.
	/// </summary>
	public class PortSetting
	{
		private int _port = 10001;

		public PortSetting()
		{
		}

		public int Port
		{
			get { return _port; }
			set { _port = value; }
		}
	}
}
