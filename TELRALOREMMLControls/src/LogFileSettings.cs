using System;

namespace TELRALOR.EMML.Controls
{
	/// <summary>
	/// ログファイル一つの設定(ファイル名と出力の有無)
	/// </summary>
	public class LogFileSettings
	{
		private string fileName = string.Empty;
		private bool enabled = false;

		/// <summary>
		/// XmlSerializer 用
		/// </summary>
		public LogFileSettings()
		{
		}

		public LogFileSettings(string fileName, bool enabled)
		{
			this.fileName = fileName;
			this.enabled = enabled;
		}

		/// <summary>
		/// ログファイル名(フォルダと接尾辞を除く)
		/// </summary>
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		/// <summary>
		/// ログを出力するなら true
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
	}
}
