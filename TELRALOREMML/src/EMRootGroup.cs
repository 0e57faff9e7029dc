/*
 * Holds the application settings that XmlSerializer writes under a Group root, and runs the work
 * that reads and rewrites the SQLite tables: the latest and earliest data times, the
 * conversion-rate table, the monthly energy2 figures and period deletions. WriteLogFile takes its
 * end point from LastDataTime, then calls a family of period writers. Each writer opens one CSV
 * per year, month or day, writes a header row, and hands the writer to a WriteDataMethod that
 * fills the rows. _endDaySettings is shared by the log writers, CalculateMonthlyData and
 * DeleteData, and decides where each period starts and how its file is named. _logSettings
 * supplies the output folder and the enabled flag and file name for each log.
 */
using System;
using System.Data;
using System.IO;
using System.Data.Common;
using Finisar.SQLite;
using System.Windows.Forms;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Configuration;

namespace TELRALOR.EMML
{
	/// <summary>
	/// アプリケーション設定情報を保持するクラス
	/// </summary>
	[XmlRoot("Group")]
	public sealed class EMRootGroup : EMGroup
	{
		public EMRootGroup()
		{
			// The root group always starts with this fixed name.
			Name = "合計";
		}

		#region プロパティ

		/// <summary>
		/// 最終計測日時
		/// </summary>
		[XmlIgnore]
		public override DateTime LastDataTime
		{
			get
			{
				// Starts as DateTime.Now, and the catch below keeps that value when the max can't
				// be read as a date, for example when emonitor has no rows and max returns NULL.
				DateTime lastDatetime = DateTime.Now;
				EMDBConnection con = EMReadConnection.GetConnection();
				using (SQLiteCommand cmd = con.CreateCommand() as SQLiteCommand)
				{
					cmd.CommandText = "SELECT max(lastdatetime) FROM emonitor;";
					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read()) 
						{
							try
							{
								lastDatetime = reader.GetDateTime(0);
							}
							catch{}
						}
					}
				}
				return lastDatetime;
			}
		}

		public DateTime FirstDateTime
		{
			get
			{
				// Falls back to DateTime.Now in the same way when min(time) over monthly can't be
				// read as a date.
				DateTime firstDatetime = DateTime.Now;
				EMDBConnection con = EMReadConnection.GetConnection();
				using (SQLiteCommand cmd = con.CreateCommand() as SQLiteCommand)
				{
					cmd.CommandText = "SELECT min(time) FROM monthly;";
					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read()) 
						{
							try
							{
								firstDatetime = reader.GetDateTime(0);
							}
							catch{}
						}
					}
					return firstDatetime;
				}
			}
		}

		#endregion

		#region 保存されるデータ

		Node.PageSettingsSerialization _gridPageSettings = new Node.PageSettingsSerialization();
		/// <summary>
		/// グリッドの印刷ページ設定
		/// </summary>
		public Node.PageSettingsSerialization GridPageSettings
		{
			get
			{
				return _gridPageSettings;
			}
			set
			{
				_gridPageSettings = value;
			}
		}

		Node.PageSettingsSerialization _chartPageSettings = new Node.PageSettingsSerialization();
		/// <summary>
		/// グラフの印刷ページ設定
		/// </summary>
		public Node.PageSettingsSerialization ChartPageSettings
		{
			get
			{
				return _chartPageSettings;
			}
			set
			{
				_chartPageSettings = value;
			}
		}

		LogSettings _logSettings = new LogSettings();
		/// <summary>
		/// ログファイルの設定
		/// </summary>
		[XmlElement("Log")]
		public LogSettings LogSettings
		{
			get
			{
				return _logSettings;
			}
			set
			{
				_logSettings = value;
			}
		}

		/// <summary>
		/// Because of XmlIgnore this hourly cycle with argument 1 is never read from XML, so it is
		/// the value after every deserialization until code assigns another.
		/// </summary>
		AbstractDataCycleSettings _dataCycleSettings = new HourlyDataCycleSettings(1); // 1hr
		/// <summary>
		/// データ取得サイクルの設定
		/// </summary>
		[XmlIgnore]
		public AbstractDataCycleSettings DataCycleSettings
		{
			get
			{
				return _dataCycleSettings;
			}
			set
			{
				_dataCycleSettings = value;
			}
		}

		Node.EndDaySettings _endDaySettings = new Node.EndDaySettings();
		/// <summary>
		/// 月報締め日設定
		/// </summary>
		[XmlElement("EndDay")]
		public override Node.EndDaySettings EndDaySettings
		{
			get
			{
				return _endDaySettings;
			}
			set
			{
				_endDaySettings = value;
			}
		}

		/// <summary>
		/// XmlSerializer skips any property marked XmlIgnore, so the Server element name is never
		/// written or read.
		/// </summary>
		ServerSettings _serverSettings = new ServerSettings();
		/// <summary>
		/// サーバ設定
		/// </summary>
		[XmlIgnore, XmlElement("Server")]
		public ServerSettings ServerSettings
		{
			get
			{
				return _serverSettings;
			}
			set
			{
				_serverSettings = value;
			}
		}

		/// <summary>
		/// Carries XmlIgnore as well, so it keeps false after deserialization.
		/// </summary>
		bool _enableFixedChargePage = false;
		/// <summary>
		/// 固定料金画面を利用するかどうか
		/// </summary>
		[XmlElement("EnableFixedChargePage"),XmlIgnore]
		public bool EnableFixedChargePage
		{
			get
			{
				return _enableFixedChargePage;
			}
			set
			{
				_enableFixedChargePage = value;
			}
		}

		Node.FontSettings _fontSettings = new Node.FontSettings();
		/// <summary>
		/// フォントの設定
		/// </summary>
		[XmlElement("Font")]
		public Node.FontSettings FontSettings
		{
			get
			{
				return _fontSettings;
			}
			set
			{
				_fontSettings = value;
			}
		}

		/// <summary>
		/// XmlIgnore applies here too, so the Port element name has no effect on serialization.
		/// </summary>
		PortSetting _portSetting = new PortSetting();
		/// <summary>
		/// E-Monitorと通信するためのCOMポートの番号
		/// </summary>
		[XmlIgnore, XmlElement("Port")]
		public PortSetting PortSetting
		{
			get
			{
				return _portSetting;
			}
			set
			{
				_portSetting = value;
			}
		}

		ToolBarSettings _toolBarSettings = new ToolBarSettings();
		/// <summary>
		/// ツールバーの状態を取得・設定します。
		/// </summary>
		[XmlElement("ToolBar")]
		public ToolBarSettings ToolBarSettings
		{
			get
			{
				return _toolBarSettings;
			}
			set
			{
				_toolBarSettings = value;
			}
		}

		/// <summary>
		/// 換算率のテーブルを取得/設定します。
		/// </summary>
		[XmlIgnore]
		public DataTable ConversionTable
		{
			// Each get runs the query again and returns a new table. Edits must be made on one
			// instance and that same instance assigned back, because the setter works only from
			// each row's RowState.
			get
			{
				DataSet ds = new DataSet();
				EMDBConnection connection = EMReadConnection.GetConnection();
				using(SQLiteCommand cmd = connection.CreateCommand() as SQLiteCommand)
				{
					// Only rows whose time compares greater than this text are loaded.
					cmd.CommandText = "SELECT time,price,priceA,priceB,priceC,co2 FROM conversion WHERE time>'2001-01-01 00:00:00';";
					SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
					da.Fill(ds,"conversion");
				}

				DataTable t = ds.Tables["conversion"].Clone();
				// Switches co2 to decimal so edited values keep exact precision. Changing DataType
				// is allowed here because the cloned table holds no rows yet; the rows are copied
				// in afterwards.
				t.Columns["co2"].DataType = typeof (decimal);
				foreach(DataRow r in ds.Tables["conversion"].Rows)
					t.ImportRow(r);
				// Keying on time makes two rows with the same time raise a constraint error when
				// added to the returned table.
				t.PrimaryKey = new DataColumn[]{t.Columns["time"]};
				return t;
			}
			// Added and Modified rows are written and Deleted rows are removed, and the time of
			// a Modified row serves as the key, so changing a row's time misses the original
			// database row.
			set
			{
				// The setter opens no transaction, so a failing statement leaves the earlier rows
				// already written. It does not call AcceptChanges either, so assigning the same
				// table again repeats every insert, update and delete.
				using(EMDBConnection connection = EMWriteConnection.GetConnection())
				{
					#region DBの更新
					// The three commands are prepared once and reused for every row. Unchanged
					// rows match none of the branches and are skipped.
					using(SQLiteCommand cmdi = connection.CreateCommand() as SQLiteCommand)
					using(SQLiteCommand cmdu = connection.CreateCommand() as SQLiteCommand)
					using(SQLiteCommand cmdd = connection.CreateCommand() as SQLiteCommand)
					{
						cmdd.CommandText = "DELETE FROM conversion WHERE time=?";
						cmdd.CreateAndAddUnnamedParameters();
						cmdi.CommandText = "INSERT INTO conversion(time,price,priceA,priceB,priceC,co2) VALUES(?,?,?,?,?,?);";
						cmdi.CreateAndAddUnnamedParameters();
						cmdu.CommandText = "UPDATE conversion SET price=?,priceA=?,priceB=?,priceC=?,co2=? WHERE time=?";
						cmdu.CreateAndAddUnnamedParameters();
						foreach(DataRow row in value.Rows)
						{
							if(row.RowState == DataRowState.Deleted)
							{
								// A Deleted row throws when its current values are read, so the
								// time comes from the Original version. It is formatted as
								// yyyy-MM-dd HH:mm:ss, the text form every statement here uses for
								// time.
								cmdd.Parameters[0].Value = ((DateTime)row["time", DataRowVersion.Original]).ToString("yyyy-MM-dd HH:mm:ss");
								cmdd.ExecuteNonQuery();
							}
							else if(row.RowState == DataRowState.Added)
							{
								cmdi.Parameters[0].Value = ((DateTime)row["time"]).ToString("yyyy-MM-dd HH:mm:ss");
								cmdi.Parameters[1].Value = row["price"];
								cmdi.Parameters[2].Value = row["priceA"];
								cmdi.Parameters[3].Value = row["priceB"];
								cmdi.Parameters[4].Value = row["priceC"];
								cmdi.Parameters[5].Value = row["co2"];
								cmdi.ExecuteNonQuery();
							}
							else if(row.RowState == DataRowState.Modified)
							{
								cmdu.Parameters[0].Value = row["price"];
								cmdu.Parameters[1].Value = row["priceA"];
								cmdu.Parameters[2].Value = row["priceB"];
								cmdu.Parameters[3].Value = row["priceC"];
								cmdu.Parameters[4].Value = row["co2"];
								cmdu.Parameters[5].Value = ((DateTime)row["time"]).ToString("yyyy-MM-dd HH:mm:ss");
								cmdu.ExecuteNonQuery();
							}
						}
					}
					#endregion
				}
			}
		}

		#endregion
		#region ログファイル

		/// <summary>
		/// Any exception stops the remaining files and is shown in a message box instead of being
		/// thrown to the caller.
		/// </summary>
		public void WriteLogFile()
		{
			try
			{
				DirectoryInfo dir = new DirectoryInfo(_logSettings.Folder);
				if(dir.Exists==false)
					dir.Create();

				// 月報、日報などの一括ログの出力
				DateTime to = LastDataTime;
				// Windows differ by log type, and from is reassigned before each group, so calls
				// must stay after their own reassignment. With to in June of year Y, this from is
				// March of year Y-2.
				DateTime from = to.AddMonths(-27);

				WriteMonthlyLogFile(_logSettings.energyMonthlyLogFile, from, to, new WriteDataMethod(WriteEnergyMonthlyLogFile));
				WriteMonthlyLogFile(_logSettings.energyIntegralityLogFile, from, to, new WriteDataMethod(WriteEnergyIntegralityLogFile));
				WriteMonthlyLogFile(_logSettings.energyDailyAverageLogFile, from, to, new WriteDataMethod(WriteEnergyDailyAverageLogFile));
				WriteMonthlyLogFile(_logSettings.energyWorkdayAverageLogFile, from, to, new WriteDataMethod(WriteEnergyWorkdayAverageLogFile));
				WriteMonthlyLogFile(_logSettings.energyLastYearRatioLogFile, from, to, new WriteDataMethod(WriteEnergyLastYearRatioLogFile));
				WriteMonthlyZoneLogFile(_logSettings.energyMonthlyZoneLogFile, from, to, new WriteDataMethod(WriteEnergyMonthlyZoneLogFile));
				WriteMonthlyLogFile(_logSettings.energyMonthlyTargetRatioLogFile, from, to, new WriteDataMethod(WriteEnergyMonthlyTargetRatioLogFile));

				WriteMonthlyLogFile(_logSettings.co2MonthlyLogFile, from, to, new WriteDataMethod(WriteCO2MonthlyLogFile));
				WriteMonthlyLogFile(_logSettings.co2LastYearRatioLogFile, from, to, new WriteDataMethod(WriteCO2LastYearRatioLogFile));

				WriteMonthlyLogFile(_logSettings.roughChargeMonthlyLogFile, from, to, new WriteDataMethod(WriteRoughChargeMonthlyLogFile));
				WriteMonthlyZoneLogFile(_logSettings.rouchChargeMonthlyZoneLogFile, from, to, new WriteDataMethod(WriteRoughChargeMonthlyZoneLogFile));
				WriteMonthlyLogFile(_logSettings.rouchChargeLastYearRatioLogFile, from, to, new WriteDataMethod(WriteRoughChargeLastYearRatioLogFile));

				// デマンドピークは過去13ヶ月
				from = to.AddMonths(-13);
				WriteMonthlyLogFile(_logSettings.energyDemandPeekLogFile, from, to, new WriteDataMethod(WriteEnergyDemandPeekLogFile),true);

				// 日報は過去35日
				from = to.AddDays(-35);

				WriteDailyLogFile(_logSettings.energyDailyLogFile, from, to, new WriteDataMethod(WriteEnergyDailyLogFile));
				WriteDailyZoneLogFile(_logSettings.energyDailyZoneLogFile, from, to, new WriteDataMethod(WriteEnergyDailyZoneLogFile));
				WriteDailyLogFile(_logSettings.co2DailyLogFile,from,to,new WriteDataMethod(WriteCO2DailyLogFile));
				WriteDailyLogFile(_logSettings.rouchChargeDailyLogFile,from,to,new WriteDataMethod(WriteRoughChargeDailyLogFile));
				WriteDailyZoneLogFile(_logSettings.rouchChargeDailyZoneLogFile, from, to, new WriteDataMethod(WriteRoughChargeDailyZoneLogFile));

				// 時報は最近15日
				from = to.AddDays(-15);

				WriteHourlyLogFile(_logSettings.energyHourlyLogFile, from, to, new WriteDataMethod(WriteEnergyHourlyLogFile));
				WriteHourlyLogFile(_logSettings.co2HourlyLogFile, from, to, new WriteDataMethod(WriteCO2HourlyLogFile));
				WriteHourlyLogFile(_logSettings.rouchChargeHourlyLogFile, from, to, new WriteDataMethod(WriteRoughChargeHourlyLogFile));

				// Instantaneous

				WriteInstantaneousLogFile(_logSettings.energyInstantaneousLogFile);

			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,Application.ProductName,MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The callback gets the open writer after the header line, plus the period start and that
		/// start advanced by one period.
		/// </summary>
		private delegate void WriteDataMethod(StreamWriter sw, DateTime from, DateTime to);

		// 月報ログの出力
		private void WriteMonthlyLogFile(Controls.LogFileSettings lfs, DateTime from, DateTime to, WriteDataMethod method)
		{
			WriteMonthlyLogFile(lfs, from, to, method, false);
		}
		// 月報ログの出力
		private void WriteMonthlyLogFile(Controls.LogFileSettings lfs, DateTime from, DateTime to, WriteDataMethod method, bool demand)
		{
			if(lfs.Enabled == false)
				return;
			// Finds the first month after the closing month EndMonth on or before from; EndMonth
			// must be 1 to 12 or the constructor throws. With EndMonth 3 and from in May of Y, dt
			// is March of Y, then April of Y. With from in February of Y, dt becomes April of Y-1.
			// With EndMonth 12, dt is always January of from's year.
			DateTime dt = new DateTime(from.Year - ((from.Month > _endDaySettings.EndMonth) ? 0 : 1),_endDaySettings.EndMonth,1);
			dt = dt.AddMonths(1);
			// One file per year of periods, so a 27-month window gives three or four files, each
			// overwritten in full.
			while(dt <= to)
			{
				// With AsThisYear the file is named by the following year, so the period starting
				// April of Y goes to a file ending in Y+1.
				DateTime datetime = (_endDaySettings.AsThisYear) ? dt.AddYears(1) : dt;
				// Opened with append false and the system ANSI code page.
				using(StreamWriter sw = new StreamWriter(Path.Combine(_logSettings.Folder,string.Format("{0}-{1}.csv",lfs.FileName,datetime.ToString("yyyy"))),false,Encoding.Default))
				{
					sw.Write("\"名称\",\"種別\",\"アドレス\",");
					DateTime inner = dt;
					for(int i=0;i<12;i++)
					{
						// Month headers use the current culture's year-month pattern. For the
						// demand log an empty cell follows each month header, so every month spans
						// two columns.
						sw.Write("\"{0}\",",inner.ToString("y"));
						inner = inner.AddMonths(1);
						if(demand)
							sw.Write(",");
					}
					sw.WriteLine("");
					method(sw,dt,dt.AddYears(1));

					sw.Close();
				}
				dt = dt.AddYears(1);
			}
		}
		// 日報ログの出力
		private void WriteDailyLogFile(Controls.LogFileSettings lfs, DateTime from, DateTime to,WriteDataMethod method)
		{
			if(lfs.Enabled == false)
				return;
			DateTime dt;
			// EndDay 0 starts periods on the 1st. Otherwise a period starts on EndDay+1 of the
			// previous month: with EndDay 20 and from on the 10th or the 25th of May, dt is 21
			// April. EndDay+1 must be a valid day in from's month, or the constructor throws and
			// WriteLogFile's message box reports it.
			if(_endDaySettings.EndDay == 0)
			{
				dt = new DateTime(from.Year,from.Month,1);
			}
			else
			{
				dt = new DateTime(from.Year,from.Month,_endDaySettings.EndDay+1);
				dt = dt.AddMonths(-1);
			}
			while(dt <= to)
			{
				// With a closing day and AsThisMonth, the period from 21 April to 20 May is named
				// by May.
				DateTime datetime = (_endDaySettings.EndDay!=0 && _endDaySettings.AsThisMonth) ? dt.AddMonths(1) : dt;
				using(StreamWriter sw = new StreamWriter(Path.Combine(_logSettings.Folder,string.Format("{0}-{1}.csv",lfs.FileName,datetime.ToString("yyyyMM"))),false,Encoding.Default))
				{
					sw.Write("\"名称\",\"種別\",\"アドレス\",");
					DateTime inner = dt;
					// The header count is the day count of the start month, which matches the
					// period length. For example, 21 April plus one month is 21 May, which is 30
					// days, the same as April.
					for(int i=0;i<DateTime.DaysInMonth(dt.Year,dt.Month);i++)
					{
						sw.Write("\"{0}\",",inner.ToString("d"));
						inner = inner.AddDays(1);
					}
					sw.WriteLine("");
					method(sw,dt,dt.AddMonths(1));

					sw.Close();
				}
				dt = dt.AddMonths(1);
			}
		}
		// 時報ログの出力
		private void WriteHourlyLogFile(Controls.LogFileSettings lfs, DateTime from, DateTime to,WriteDataMethod method)
		{
			if(lfs.Enabled == false)
				return;
			// Starts at the 1st of from's month rather than at from, so a 15-day window can
			// produce files back to the start of the previous month, one per day.
			for(DateTime dt = new DateTime(from.Year,from.Month,1);dt <= to;dt=dt.AddDays(1))
			{
				using(StreamWriter sw = new StreamWriter(Path.Combine(_logSettings.Folder,string.Format("{0}-{1}.csv",lfs.FileName,dt.ToString("yyyyMMdd"))),false,Encoding.Default))
				{
					sw.Write("\"名称\",\"種別\",\"アドレス\",");
					// dt is at midnight, so stepping by an hour until the day changes gives 24
					// short-time headers.
					for(DateTime inner = dt;dt.Day==inner.Day;inner=inner.AddHours(1))
					{
						sw.Write("\"{0}\",",inner.ToString("t"));
					}
					sw.WriteLine("");
					method(sw,dt,dt.AddDays(1));

					sw.Close();
				}
			}
		}

		// 半時ログの出力
		private void WriteHalfHourlyLogFile(Controls.LogFileSettings lfs, DateTime from, DateTime to,WriteDataMethod method)
		{
			if(lfs.Enabled == false)
				return;
			for(DateTime dt = new DateTime(from.Year,from.Month,1);dt <= to;dt=dt.AddDays(1))
			{
				using(StreamWriter sw = new StreamWriter(Path.Combine(_logSettings.Folder,string.Format("{0}-{1}.csv",lfs.FileName,dt.ToString("yyyyMMdd"))),false,Encoding.Default))
				{
					sw.Write("\"名称\",\"種別\",\"アドレス\",");
					// Half-hour steps give 48 headers for each day file.
					for(DateTime inner = dt;dt.Day==inner.Day;inner=inner.AddMinutes(30))
					{
						sw.Write("\"{0}\",",inner.ToString("t"));
					}
					sw.WriteLine("");
					method(sw,dt,dt.AddDays(1));

					sw.Close();
				}
			}
		}

		// 月報ゾーンログの出力
		private void WriteMonthlyZoneLogFile(Controls.LogFileSettings lfs, DateTime from, DateTime to,WriteDataMethod method)
		{
			if(lfs.Enabled == false)
				return;
			// Same year start and naming as WriteMonthlyLogFile, with four zone columns per month.
			DateTime dt = new DateTime(from.Year - ((from.Month > _endDaySettings.EndMonth) ? 0 : 1),_endDaySettings.EndMonth,1);
			dt = dt.AddMonths(1);
			while(dt <= to)
			{
				DateTime datetime = (_endDaySettings.AsThisYear) ? dt.AddYears(1) : dt;
				using(StreamWriter sw = new StreamWriter(Path.Combine(_logSettings.Folder,string.Format("{0}-{1}.csv",lfs.FileName,datetime.ToString("yyyy"))),false,Encoding.Default))
				{
					sw.Write("\"名称\",\"種別\",\"アドレス\",");
					DateTime inner = dt;
					for(int i=0;i<12;i++)
					{
						for(int j=0;j<4;j++)
							sw.Write("\"{0}:{1}\",",inner.ToString("y"),Node.DateTimeWithZone.ZoneString((Node.DateTimeWithZone.Zone)j));
						inner = inner.AddMonths(1);
					}
					sw.WriteLine("");
					method(sw,dt,dt.AddYears(1));

					sw.Close();
				}
				dt = dt.AddYears(1);
			}
		}
		// 日報ゾーンログの出力
		private void WriteDailyZoneLogFile(Controls.LogFileSettings lfs, DateTime from, DateTime to,WriteDataMethod method)
		{
			if(lfs.Enabled == false)
				return;
			DateTime dt;
			// Same period start, naming and day count as WriteDailyLogFile, with four zone columns
			// per day.
			if(_endDaySettings.EndDay == 0)
			{
				dt = new DateTime(from.Year,from.Month,1);
			}
			else
			{
				dt = new DateTime(from.Year,from.Month,_endDaySettings.EndDay+1);
				dt = dt.AddMonths(-1);
			}
			while(dt <= to)
			{
				DateTime datetime = (_endDaySettings.EndDay!=0 && _endDaySettings.AsThisMonth) ? dt.AddMonths(1) : dt;
				using(StreamWriter sw = new StreamWriter(Path.Combine(_logSettings.Folder,string.Format("{0}-{1}.csv",lfs.FileName,datetime.ToString("yyyyMM"))),false,Encoding.Default))
				{
					sw.Write("\"名称\",\"種別\",\"アドレス\",");
					DateTime inner = dt;
					for(int i=0;i<DateTime.DaysInMonth(dt.Year,dt.Month);i++)
					{
						for(int j=0;j<4;j++)
							sw.Write("\"{0}:{1}\",",inner.ToString("d"),Node.DateTimeWithZone.ZoneString((Node.DateTimeWithZone.Zone)j));
						inner = inner.AddDays(1);
					}
					sw.WriteLine("");
					method(sw,dt,dt.AddMonths(1));

					sw.Close();
				}
				dt = dt.AddMonths(1);
			}
		}
		// 瞬時ログの出力
		private void WriteInstantaneousLogFile(Controls.LogFileSettings lfs)
		{
			if(lfs.Enabled == false)
				return;
			// The date in the file name comes from another LastDataTime query. The overload that
			// takes the writer fills the rows.
			StreamWriter sw = new StreamWriter(Path.Combine(_logSettings.Folder,string.Format("{0}-{1}.csv",lfs.FileName,LastDataTime.ToString("yyyyMMdd"))),false,Encoding.Default);
			try
			{
				sw.WriteLine("\"名称\",\"種別\",\"アドレス\",\"最大値\",\"最大値時刻\"");

				WriteInstantaneousLogFile(sw);
			}
			finally
			{
				if(sw != null)
					sw.Dispose();
			}
		}
		#endregion

		#region データの付加演算

		/// <summary>
		/// Equals and GetHashCode aren't overridden, so Hashtable compares these keys by reference.
		/// Every row read becomes its own entry, even if another row has the same no and dt, and
		/// enumeration order is unrelated to query order.
		/// </summary>
		private class  CalcKeyData{
			public int no;
			public DateTime dt;
		}

		/// <summary>
		/// 月報から日報を導き出す演算
		/// </summary>
		public void CalculateMonthlyData()
		{
			using(EMDBConnection con = EMWriteConnection.GetConnection())
			{
				#region 必要なデータを取り出す
				Hashtable results = new Hashtable();
				IDbTransaction tran = con.BeginTransaction();
				using(SQLiteCommand cmd = con.CreateCommand() as SQLiteCommand)
				{
					// AsThisMonth selects which configured query runs, and the closing day is its
					// single parameter.
					if(_endDaySettings.AsThisMonth == true)
						cmd.CommandText = ConfigurationSettings.AppSettings["CalcMonthlyWithEndDay2"];
					else
						cmd.CommandText = ConfigurationSettings.AppSettings["CalcMonthlyWithEndDay1"];
					cmd.CreateAndAddUnnamedParameters();
					cmd.Parameters[0].Value = _endDaySettings.EndDay;
					using (SQLiteDataReader reader = cmd.ExecuteReader())
					{
						while (reader.Read()) 
						{
							decimal[] vals = new decimal[4];
							CalcKeyData key = new CalcKeyData();
							key.no = reader.GetInt32(0);
							key.dt = reader.GetDateTime(1);
							for(int i=0;i<4;i++)
							{
								try
								{
									// A NULL or unreadable column leaves that slot at 0.
									vals[i] = reader.GetDecimal(2+i);
								}
								catch{}
							}
							results[key] = vals;
						}
					}
				}
				#endregion	

				#region DBの更新
				using(SQLiteCommand find = con.CreateCommand() as SQLiteCommand)
				using(SQLiteCommand cmdi = con.CreateCommand() as SQLiteCommand)
				using(SQLiteCommand cmdu = con.CreateCommand() as SQLiteCommand)
				{
					find.CommandText = "SELECT * FROM monthly WHERE no=? AND time=?;";
					cmdi.CommandText = "INSERT INTO monthly(no,time,energy2,energy2A,energy2B,energy2C) VALUES(?,?,?,?,?,?)";
					cmdu.CommandText = "UPDATE monthly SET energy2=?,energy2A=?,energy2B=?,energy2C=? WHERE no=? AND time=?";
					find.CreateAndAddUnnamedParameters();
					cmdi.CreateAndAddUnnamedParameters();
					cmdu.CreateAndAddUnnamedParameters();

					foreach(CalcKeyData key in results.Keys)
					{
						find.Parameters[0].Value = key.no;
						find.Parameters[1].Value = key.dt.ToString("yyyy-MM-dd HH:mm:ss");
						decimal[] vals = results[key] as decimal[];
						// The find query returns a row only if monthly already has this no and
						// time, which chooses UPDATE over INSERT.
						bool recExists = false;
						using (SQLiteDataReader reader = find.ExecuteReader())
						{
							recExists = reader.Read();
						}
						if(recExists)
						{
							cmdu.Parameters[0].Value = vals[0];
							cmdu.Parameters[1].Value = vals[1];
							cmdu.Parameters[2].Value = vals[2];
							cmdu.Parameters[3].Value = vals[3];
							cmdu.Parameters[4].Value = key.no;
							cmdu.Parameters[5].Value = key.dt.ToString("yyyy-MM-dd HH:mm:ss");
							cmdu.ExecuteNonQuery();
						}
						else
						{
							cmdi.Parameters[0].Value = key.no;
							cmdi.Parameters[1].Value = key.dt.ToString("yyyy-MM-dd HH:mm:ss");
							cmdi.Parameters[2].Value = vals[0];
							cmdi.Parameters[3].Value = vals[1];
							cmdi.Parameters[4].Value = vals[2];
							cmdi.Parameters[5].Value = vals[3];
							cmdi.ExecuteNonQuery();
						}
					}
				}
				#endregion
				tran.Commit();
			}
		}
		#endregion

		#region 月報集計の為のデータ削除
		public void DeleteData(DateTime to)
		{
			DateTime from;
			// With EndDay 20, AsThisMonth and to on the 10th of June, from is 21 May. Without
			// AsThisMonth it is 21 June. EndDay 0 gives the 1st of to's month.
			if(_endDaySettings.EndDay == 0)
			{
				from = new DateTime(to.Year,to.Month,1);
			}
			else
			{
				from = new DateTime(to.Year,to.Month,_endDaySettings.EndDay+1);
				if(_endDaySettings.AsThisMonth)
					from = from.AddMonths(-1);
			}
			using(EMDBConnection conn = EMWriteConnection.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction();
				using(SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
				{
					//1hourlyから削除
					for(int i=1;i<=3;i++)
					{
						// Parameters are cleared before the text changes, so each statement gets a
						// fresh set.
						cmd.Parameters.Clear();
						cmd.CommandText = ConfigurationSettings.AppSettings[string.Format("DeleteData{0}",i)];
						cmd.CreateAndAddUnnamedParameters();
						cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
						cmd.ExecuteNonQuery();
					}
					//1dailyから削除
					for(int i=4;i<=6;i++)
					{
						cmd.Parameters.Clear();
						cmd.CommandText = ConfigurationSettings.AppSettings[string.Format("DeleteData{0}",i)];
						cmd.CreateAndAddUnnamedParameters();
						cmd.Parameters[0].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
						cmd.ExecuteNonQuery();
					}
				}
				tran.Commit();
			}
		}
		public void DeleteData()
		{
			using(EMDBConnection conn = EMWriteConnection.GetConnection())
			{
				IDbTransaction tran = conn.BeginTransaction();
				using(SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
				{
					DateTime to = this.LastDataTime;

					string delDate = to.ToString("yyyy-MM-dd HH:mm:ss");

					for(int i=1;i<=3;i++)
					{
						cmd.Parameters.Clear();
						// The configured EndDeleteData1 to 3 statements run with no parameter
						// values set.
						cmd.CommandText = ConfigurationSettings.AppSettings[string.Format("EndDeleteData{0}",i)];
						cmd.ExecuteNonQuery();
					}

					cmd.Parameters.Clear();
					// Every row of monthly and instantaneous is removed, inside the same
					// transaction as the statements above.
					cmd.CommandText = "DELETE FROM monthly";
					cmd.CreateAndAddUnnamedParameters();
					cmd.ExecuteNonQuery();

					cmd.Parameters.Clear();
					cmd.CommandText = "DELETE FROM instantaneous";
					cmd.ExecuteNonQuery();

				}
				tran.Commit();
			}
		}

		#endregion
	}
}
