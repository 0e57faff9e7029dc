using System;

namespace TELRALOR.EMML
{
	/// <summary>
	/// サーバ設定。EMRootGroup holds one and hands it to OptionDialog; it carries no values.
	/// </summary>
	public class ServerSettings
	{
		public ServerSettings()
		{
		}
	}
}
