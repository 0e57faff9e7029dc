/*
 * Turns rows of a local SQLite database into report tables and CSV-style log lines for one node of
 * a metering tree. Each report getter asks the subclass for a WHERE fragment and places it inside
 * a fixed SELECT over a period table (monthly, daily, hourly or halfhourly) with a time range. It
 * returns a Hashtable keyed by DateTime, or by DateTime plus zone, and skips any row that fails to
 * convert. The root's end-day settings decide whether monthly queries read energy or energy2, and
 * which conversion month daily and hourly charge and CO2 rows join to. Each Write*LogFile method
 * calls one getter, writes this node's row, then recurses into every child. Static fields, shared
 * by all nodes, record whether the database file was checked and cache the data folder path.
 */
using System;
using System.Text;
using System.Collections;
using TELRALOR.EMML.Node;
using Finisar.SQLite;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Xml.Serialization;
using System.Configuration;

namespace TELRALOR.EMML
{
    /// <summary>
    /// XmlInclude tells XmlSerializer about EMGroup, EMLan and EMUsb, so instances of those types
    /// can be written and read where an EMNode is declared; XmlSerializer rejects derived types it
    /// was not told about.
    /// </summary>
    [XmlInclude(typeof(EMGroup))]
    [XmlInclude(typeof(EMLan))]
    [XmlInclude(typeof(EMUsb))]
    public abstract class EMNode : EMNodeBase
    {
        #region フィールド

        /// <summary>
        /// Static, so one flag serves every node in the process. It is set only after the probe or
        /// the creation finishes without throwing, so a failed creation is tried again on the next
        /// parameterless construction.
        /// </summary>
        private static bool _databaseInitialized = false; // データベース初期化判定フラグ
        /// <summary>
        /// Null means the path has not been computed yet; the first read of ApplicationDataPath
        /// fills it and it is never reset.
        /// </summary>
        private static String _applicationDataPath = null; // アプリケーションパスキャッシュ
        /// <summary>
        /// Guards only the first computation of the cached data path; the database flag above is
        /// not taken under this lock.
        /// </summary>
        private static object syncObject = new object();

        #endregion

        #region データベース抽出条件

        // データベース抽出条件文を返す
        internal abstract String GetWherePhrase();

        // 料金を配分する
        public abstract void DivideCharge(IDbConnection conn, DateTime time, decimal energy, decimal charge);

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Passes the node's identity and parent to EMNodeBase. Unlike the parameterless
        /// constructor, this one does not probe or create the database file.
        /// </summary>
        public EMNode(
            String tag,
            String name,
            String type,
            String address,
            EMNodeBase parent) : base(tag, name, type, address, parent)
        { }

        /// <summary>
        /// Only the parameterless constructor runs the one-time database check. It formats the
        /// "ConnectionString" setting with the data folder path and tries Open, and treats any
        /// exception from Open as a missing or unusable file.
        /// </summary>
        protected EMNode()
        {
            if (!_databaseInitialized)
            {
                using (SQLiteConnection sqlconn = new SQLiteConnection())
                {
                    // データベースファイルにつないでみる
                    // エラーが発生したら、データベースを作成する

                    sqlconn.ConnectionString = string.Format(ConfigurationSettings.AppSettings["ConnectionString"], ApplicationDataPath);
                    // The connection is only a probe: nothing is read, and the using block closes
                    // it right away whether Open succeeds or not.
                    try
                    {
                        sqlconn.Open();
                    }
                    catch (Exception)
                    {
                        // CreateDatabase opens its own connection from the separate
                        // "ConnectionString2" setting. If it throws, the exception leaves the
                        // constructor and the flag below stays false.
                        CreateDatabase();
                    }
                }
                // Reached only when the probe or the creation succeeded, so later instances skip
                // both.
                _databaseInitialized = true;
            }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// END DAY設定を取得/設定
        /// </summary>
        [XmlIgnore]
        public override EndDaySettings EndDaySettings
        {
            // Every node reads and writes the root's settings, so assigning EndDaySettings on any
            // node changes it for the whole tree. XmlIgnore keeps it from being serialized again
            // with each node.
            get { return Root.EndDaySettings; }
            set { Root.EndDaySettings = value; }
        }

        /// <summary>
        /// アプリケーションデータパスを取得
        /// </summary>
        [XmlIgnore]
        public static string ApplicationDataPath
        {
            get
            {
                // The first caller builds the path and creates the folder while concurrent callers
                // wait, so the directory step runs once. Later calls still take the lock but find
                // the cache already set.
                lock (syncObject)
                {
                    // 初回だけパス文字列取得を行う
                    // それ以後はキャッシュを戻す
                    if (_applicationDataPath == null)
                    {
                        // コンフィグディレクトリパスを取得
                        _applicationDataPath = Environment.GetFolderPath(
                            Environment.SpecialFolder.ApplicationData);
                        // A fixed subfolder and then the running WinForms application's product
                        // name are appended to the per-user roaming application data folder.
                        _applicationDataPath += "\\RALMETRO\\";
                        _applicationDataPath += Application.ProductName;
                        // The folder must exist before the database file named by the connection
                        // strings can be created inside it on first use.
                        if (!Directory.Exists(_applicationDataPath))
                        {
                            Directory.CreateDirectory(_applicationDataPath);
                        }
                    }
                }
                // Read after the lock is released; once set, the field never changes, so the value
                // is stable.
                return _applicationDataPath;
            }
        }
        
        #endregion

        /// <summary>
        /// ステートをオンラインにセット
        /// </summary>
        [XmlIgnore]
        public override int State
        {
            // Every instance reports the constant 64 whatever its device. The setter discards any
            // assigned value, so State cannot be changed through this property.
            get { return 64; }
            set { }
        }

        // 月集計時間別データを取得する積算月報
        public override Hashtable GetIntegralityMonthlyData(DateTime from, DateTime to)
        {
            // Sums the integrality column of the monthly table for all rows that match this node's
            // WHERE fragment, one total per time value in the inclusive range. A null or empty
            // fragment skips the query and returns an empty table.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                // The subclass fragment sits inside parentheses, so an OR inside it cannot escape
                // the AND that applies the time bounds.
                StringBuilder cmdtext = new StringBuilder("SELECT time,sum(integrality) FROM monthly WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                // Only the command is disposed here; the connection returned by GetConnection is
                // left open.
                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    // Bounds are bound as fixed-width "yyyy-MM-dd HH:mm:ss" text. Such strings
                    // sort in the same order as the instants they stand for, so if the time column
                    // holds the same format, >= and <= select the range inclusive at both ends.
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                // A row whose time or sum cannot be read as DateTime or decimal
                                // throws here and is skipped, so that period is missing from the
                                // table rather than stored as zero.
                                ret[reader.GetDateTime(0)] = reader.GetDecimal(1);
                            }
                            catch (Exception)
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 月集計時間別データを取得する電力量月報
        public override Hashtable GetEnergyMonthlyData(DateTime from, DateTime to)
        {
            // Returns monthly energy per time value. All rows matched by the fragment that share a
            // time are summed, so a fragment covering several meters gives one combined figure per
            // month.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                // EndDay 0 reads energy; any other end day reads energy2. Root must be an
                // EMRootGroup, or the cast throws InvalidCastException before any query runs.
                if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                {
                    cmdtext.Append("SELECT time,sum(energy) FROM monthly WHERE (");
                }
                else
                {
                    cmdtext.Append("SELECT time,sum(energy2) FROM monthly WHERE (");
                }
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                DateTime dt = reader.GetDateTime(0);
                                // GROUP BY time yields one row per time, so each key is assigned
                                // once.
                                ret[dt] = reader.GetDecimal(1);

                            }
                            catch
                            {
                                // Nothing to do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 月集計時間別データを取得する電力量日平均
        public override Hashtable GetEnergyAverageByDaysData(DateTime from, DateTime to)
        {
            // Reuses GetEnergyMonthlyData, so the same energy or energy2 choice applies. Each
            // monthly total is then divided by the number of calendar days in its key's month.
            Hashtable tmp = GetEnergyMonthlyData(from, to);
            Hashtable ret = new Hashtable();
            foreach (DateTime dt in tmp.Keys)
            {
                double doubleValue;
                decimal decimalValue;
                // Example: 3100 over a 31-day month gives 100.0; 1000 over a 30-day month gives
                // 33.333…, which the next line rounds to 33.3.
                doubleValue = (double)(decimal)tmp[dt] / DateTime.DaysInMonth(dt.Year, dt.Month);
                // Rounds to one decimal by flooring value×10+0.5: 12.25 gives floor(123.0)=123, so
                // 12.3. For a negative half such as -12.25 this gives floor(-122.0), so -12.2,
                // which differs from ToHalfAjust's -12.3.
                decimalValue = (decimal)(Math.Floor(doubleValue * 10.0 + 0.5) * 0.1);
                ret[dt] = decimalValue;
            }
            return ret;
        }

        // 月集計時間別データを取得する電力量稼動日平均
        public override Hashtable GetEnergyAverageByWorkdaysData(DateTime from, DateTime to)
        {
            // Marker stored instead of a number when a month's workday sum is zero. It is copied
            // into the result unchanged, so callers get a string in place of an average for that
            // month.
            String divideByZero = "----"; // 0で割ったときの戻り値

            // Holds, for each time, either a decimal quotient or the marker string, before the
            // final rounding pass.
            Hashtable tmp = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                {
                    // Joins monthly to monthly_target on no and month, so each row's workday count
                    // comes from the target row of the same meter and month.
                    cmdtext.Append("SELECT time,sum(energy),sum(workday) FROM monthly,monthly_target ");
                }
                else
                {
                    cmdtext.Append("SELECT time,sum(energy2),sum(workday) FROM monthly,monthly_target ");
                }
                cmdtext.Append("USING(no,month) WHERE (");
                cmdtext.Append(where);
                // For Type "G" the query groups by time and meter number, giving one row per meter
                // per month. The loop then adds each meter's own energy/workday quotient, so the
                // group value is a sum of per-meter averages. Example: 200/20 and 90/10 give 10 +
                // 9 = 19, not 290/30.
                if (Type == "G")
                {
                    cmdtext.Append(") AND time>=? AND time<=? GROUP BY time,no;");
                }
                else
                {
                    cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");
                }

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Read outside the try so both catch blocks can use dt. A failure to
                            // read the time here is not caught and ends the whole method instead
                            // of skipping the row.
                            DateTime dt = reader.GetDateTime(0);

                            try
                            {
                                // Adds to the slot only when a number is already stored for this
                                // time. When the slot is empty or holds the marker, the new
                                // quotient overwrites it.
                                if (Type == "G"
                                    && tmp.Contains(dt)
                                    && !tmp[dt].Equals(divideByZero))
                                {
                                    tmp[dt] = (Convert.ToDecimal(tmp[dt])
                                        + (reader.GetDecimal(1) / reader.GetDecimal(2)));
                                }
                                else
                                {
                                    tmp[dt] = (reader.GetDecimal(1) / reader.GetDecimal(2));
                                }
                            }
                            catch (ArithmeticException)
                            {
                                // Dividing a decimal by zero throws DivideByZeroException, which
                                // is an ArithmeticException. The marker is written only into an
                                // empty slot, so an earlier good quotient survives. Example for a
                                // group: 200/20 then 90/0 leaves 10; in the opposite order the
                                // marker is written first and then replaced by 10.
                                if (!tmp.Contains(dt))
                                {
                                    tmp[dt] = divideByZero;
                                }
                            }
                            catch (Exception)
                            {
                                // Nothing to do
                            }
                        }
                    }
                }
            }

            // Second pass: each numeric entry is rounded to one decimal with ToHalfAjust and
            // stored as a boxed double, not a decimal; marker strings are copied as they are.
            Hashtable ret = new Hashtable();
            foreach (DateTime dt in tmp.Keys)
            {
                try
                {
                    if (tmp[dt].Equals(divideByZero))
                    {
                        ret[dt] = tmp[dt];
                    }
                    else
                    {
                        // Example: 11.25 becomes floor(112.5+0.5)/10 = 11.3.
                        ret[dt] = ToHalfAjust(Convert.ToDouble(tmp[dt]), 1);
                    }
                }
                catch
                { /* nothing to do */ }
            }
            return ret;
        }

        // 月集計時間別データを取得する電力量前年比
        public override Hashtable GetEnergyLastYearRatioData(DateTime from, DateTime to)
        {
            // Year-over-year energy ratio per month, as a percentage rounded to one decimal.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                {
                    // Self-join of monthly as m1 and m2 on the same no and month. Together with
                    // m1.year=m2.year+1, each m1 row pairs with the same meter's row for that
                    // month one year earlier.
                    cmdtext.Append("SELECT m1.time,sum(m1.energy),sum(m2.energy) FROM monthly as m1,monthly as m2 ");
                }
                else
                {
                    cmdtext.Append("SELECT m1.time,sum(m1.energy2),sum(m2.energy2) FROM monthly as m1,monthly as m2 ");
                }
                cmdtext.Append("USING(no,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND m1.year=m2.year+1 AND m1.time>? AND m1.time<=? GROUP BY m1.time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    // The lower bound is moved back one year and compared with a strict >, while
                    // the upper bound stays inclusive. Only m1.time is filtered.
                    cmd.Parameters[0].Value = from.AddYears(-1).ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                decimal prev = reader.GetDecimal(1);
                                decimal now = reader.GetDecimal(2);
                                // Column 1 is the later year (m1) and column 2 the earlier year
                                // (m2), so 1100 against 1000 gives 110. A zero earlier-year sum
                                // throws DivideByZeroException and the month is left out.
                                decimal ratio = prev / now * 100;

                                // 小数点以下1位の四捨五入（端数表示切り捨て）
                                decimal ratio2 =
                                          (decimal)ToHalfAjust(Convert.ToDouble(ratio), 1);
                                // Stored as decimal after rounding to one decimal through double:
                                // 104.56 becomes floor(1045.6+0.5)/10 = 104.6.
                                ret[reader.GetDateTime(0)] = (decimal)ratio2;
                            }
                            catch
                            {
                                // nothing to do.
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 日集計時間別データを取得する電力量日報
        public override Hashtable GetEnergyDailyData(DateTime from, DateTime to)
        {
            // Daily energy per day. It always sums the energy column; no end-day column switch
            // applies here.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT time,sum(energy) FROM daily WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                ret[reader.GetDateTime(0)] = reader.GetDecimal(1);

                            }
                            catch
                            {
                                // Nothing to do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 日集計時間別データを取得する電力量時間報
        public override Hashtable GetEnergyHourlyData(DateTime from, DateTime to)
        {
            // Hourly energy per hour from the hourly table, built the same way as the daily report
            // and with no end-day switch.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT time,sum(energy) FROM hourly WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                ret[reader.GetDateTime(0)] = reader.GetDecimal(1);

                            }
                            catch
                            {
                                // Nothing to do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 半時間集計時間別データを取得する電力量半時間値
        public override Hashtable GetEnergyHalfHourlyData(DateTime from, DateTime to)
        {
            // Half-hourly energy per 30-minute slot from the halfhourly table; keys are the slot
            // times stored in that table.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT time,sum(energy) FROM halfhourly WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                ret[reader.GetDateTime(0)] = reader.GetDecimal(1);
                            }
                            catch
                            {
                                // Nothing to do
                            }
                        }
                    }
                }
            }
            return ret;
        }
        
        // 月集計ゾーン別データを取得する電力量月段階
        public override Hashtable GetEnergyMonthlyTimeZoneData(DateTime from, DateTime to)
        {
            // Each month yields four entries keyed by DateTimeWithZone with zone values 0 to 3:
            // the A, B and C sums and their total.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            string energyValueString = string.Empty;
            string energy2ValueString = string.Empty;
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    // The total adds the three zone columns per row before summing. Under SQL
                    // rules NULL plus anything is NULL and sum skips NULLs, so a row with one NULL
                    // zone adds nothing to the total column.
                    energyValueString = "energyA+energyB+energyC";
                    energy2ValueString = "energy2A+energy2B+energy2C";
                    if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                    {
                        cmdtext.Append("SELECT time,sum(energyA),sum(energyB),sum(energyC),sum(" + energyValueString + ") FROM monthly WHERE (");
                    }
                    else
                    {
                        cmdtext.Append("SELECT time,sum(energy2A),sum(energy2B),sum(energy2C),sum(" + energy2ValueString + ") FROM monthly WHERE (");
                    }
                    cmdtext.Append(where);
                    cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                DateTime dt = reader.GetDateTime(0);

                                // Zone i takes reader column i+1: 0→A, 1→B, 2→C, 3→total. If one
                                // column fails partway through, the zones already stored for that
                                // month remain.
                                for (int i = 0; i < 4; i++)
                                {
                                    ret[new DateTimeWithZone(dt, (DateTimeWithZone.Zone)i)] = reader.GetDecimal(i+1);
                                }
                            }
                            catch
                            {
                                // Nothing to do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 日集計ゾーン別データを取得する電力量日段階
        public override Hashtable GetEnergyDailyTimeZoneData(DateTime from, DateTime to)
        {
            // Daily version of the zone report. It reads the A, B and C columns of the daily table
            // with no end-day switch and keys results by DateTimeWithZone in the same way.
            Hashtable ret = new Hashtable();
            String where = GetWherePhrase();
            string energyValueString = string.Empty;
            int count = _children.Count;
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmdtext.Remove(0, cmdtext.ToString().Length);
                    cmdtext.Append("SELECT time,sum(energyA),sum(energyB),sum(energyC),sum(");
                    cmdtext.Append("energyA+energyB+energyC");
                    cmdtext.Append("),sum(energy),no FROM daily WHERE (");
                    cmdtext.Append(where);
                    cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                DateTime dt = reader.GetDateTime(0);
                                
                                for (int i = 0; i < 4; i++)
                                {
                                    Console.WriteLine("{0}", reader.GetDecimal(i+1));
                                    // Same column-to-zone mapping as the monthly zone report: zone
                                    // i takes column i+1.
                                    ret[new DateTimeWithZone(dt, (DateTimeWithZone.Zone)i)] = reader.GetDecimal(i+1);
                                }
                            }
                            catch
                            {
                                // Nothing to do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 曜日指定(1:土曜日 2:日曜日 3:土日)
        /// 月の中で指定した曜日の日付を取得する
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <param name="day">曜日指定</param>
        /// <returns>指定した曜日の日付一覧を配列で返す</returns>
        private string[] MonthHoliday(int year, int month, int day)
        {
            //指定した月の１日を取得する
            DateTime dt = DateTime.Parse(year.ToString() + "/" + month.ToString() + "/01");
            // Builds a comma-joined list of day numbers of the chosen weekday, then splits it into
            // strings.
            DateTime wdt;
            StringBuilder sbReturn = new StringBuilder();
            int dayOfWeek;

            //その指定月の総日数回まわす
            for (int i = 0; i < DateTime.DaysInMonth(dt.Year, dt.Month); i++)
            {
                //指定月の１日から順番に日を足して取得日時を取得する
                wdt = dt.AddDays(i);
                //曜日ナンバーを取得する
                dayOfWeek = (int)wdt.DayOfWeek;
                // (int)DayOfWeek is 0 for Sunday and 6 for Saturday, so 1 collects Saturdays, 2
                // Sundays and 3 both. Any other value collects nothing.
                switch (day)
                {
                    case 1:    // 土曜
                        //曜日ナンバーが土曜じゃなければ何もしない
                        //曜日ナンバーが日付を格納する
                        //以下の if も同様
                        if (dayOfWeek == 6)
                            sbReturn.Append("," + wdt.Day);
                        break;
                    case 2:      // 日曜
                        if (dayOfWeek == 0)
                            sbReturn.Append("," + wdt.Day);
                        break;
                    case 3:      // 土日
                        if (dayOfWeek == 0 || dayOfWeek == 6)
                            sbReturn.Append("," + wdt.Day);
                        break;
                    default:
                        //土日曜日以外の数字が来れば何にも返さない
                        break;
                }
            }

            // Every match was appended with a leading comma, so the first character is removed
            // before splitting. With day 1, a 30-day month that starts on a Saturday returns
            // "1","8","15","22","29".
            return sbReturn.ToString().Remove(0, 1).Split(',');
        }

        /// <summary>
        /// 瞬時値データを取得する
        /// </summary>
        /// <returns></returns>
        public override Hashtable GetInstantaneousData()
        {
            // Empty in this class. With it, WriteInstantaneousLogFile finds no entries and writes
            // an empty pair for non-group nodes.
            Hashtable ret = new Hashtable();
            return ret;
        }

        // 時刻別デマンドデータを取得する
        public override Hashtable GetDemandData(DateTime from, DateTime to)
        {
            // Demand per half-hour slot. The slot's summed energy is doubled, which gives the
            // average rate per hour over that slot: 15 in half an hour becomes 30.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT time,sum(energy)*2 FROM halfhourly WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                ret[reader.GetDateTime(0)] = reader.GetDecimal(1);

                            }
                            catch
                            {
                                // Nothing to do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // デマンドピークデータを取得する
        public override Hashtable GetDemandMonthlyData(DateTime from, DateTime to)
        {
            // Empty in this class. With it, WriteEnergyDemandPeekLogFile writes an empty pair for
            // every month.
            Hashtable ret = new Hashtable();
            return ret;
        }

        // 電力量月報(時間目標入力値)
        public override Hashtable GetHourlyTargetRatioData(DateTime from, DateTime to)
        {
            // Energy as a percentage of the hourly target. Hourly rows join hourly_target on no
            // and hour, and each value is wrapped in StyledGridData with style Over or Normal.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT time,sum(energy),sum(target) FROM hourly,hourly_target ");
                cmdtext.Append("USING(no,hour) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Read before the try so the catch can still store a placeholder under
                            // this time.
                            DateTime dt = reader.GetDateTime(0);

                            try
                            {
                                StyledGridData sd = new StyledGridData();
                                decimal energy = reader.GetDecimal(1);
                                decimal target = reader.GetDecimal(2);
                                // Example: energy 105 against target 100 gives 105.0 with style
                                // Over. A zero or unreadable target throws and goes to the catch.
                                decimal ratio = (energy / target) * 100;

                                // 小数点以下1位の四捨五入（端数表示切り捨て）
                                decimal ratio2 =
                                          (decimal)ToHalfAjust(Convert.ToDouble(ratio), 1);
                                sd.Value = ratio2;
                                // The test uses the rounded value: 100.04 rounds to 100.0 and
                                // stays Normal, 100.06 rounds to 100.1 and becomes Over. Exactly
                                // 100.0 counts as Normal.
                                if (sd.Value > 100.0m)
                                {
                                    sd.Style = "Over";

                                }
                                else
                                {
                                    sd.Style = "Normal";
                                }

                                ret[dt] = sd;
                            }
                            catch
                            {
                                // Any failure stores the five-dash string instead of
                                // StyledGridData, so the same table can hold both types and
                                // readers must check which one they got.
                                ret[dt] = "-----";
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 電力量月報(月目標入力値)
        public override Hashtable GetMonthlyTargetRatioData(DateTime from, DateTime to)
        {
            // Monthly counterpart of the hourly target ratio. monthly joins monthly_target on no
            // and month, and energy or energy2 is chosen by the end day.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                {
                    cmdtext.Append("SELECT time,sum(energy),sum(target) FROM monthly,monthly_target ");
                }
                else
                {
                    cmdtext.Append("SELECT time,sum(energy2),sum(target) FROM monthly,monthly_target ");
                }
                cmdtext.Append("USING(no,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DateTime dt = reader.GetDateTime(0);

                            try
                            {
                                StyledGridData sd = new StyledGridData();
                                // A zero target sum throws DivideByZeroException; the catch below
                                // stores the dash string for that month.
                                decimal ratio = (reader.GetDecimal(1) / reader.GetDecimal(2)) * 100;
                                // 小数点以下1位の四捨五入（端数表示切り捨て）
                                decimal ratio2 = (decimal)ToHalfAjust(Convert.ToDouble(ratio), 1);
                                sd.Value = ratio2;
                                if (sd.Value > 100.0m)
                                {
                                    sd.Style = "Over";

                                }
                                else
                                {
                                    sd.Style = "Normal";
                                }

                                ret[dt] = sd;
                            }
                            catch
                            {
                                ret[dt] = "-----";
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 基本料金月報
        public override Hashtable GetMonthlyFixedChargeData(DateTime from, DateTime to)
        {
            // Style names indexed by the summed flags column: 0 Opened, 1 Unopened, 2 Calculated,
            // 3 UnopenedAndCalculated.
            String[] flags = { "Opened", "Unopened", "Calculated", 
                "UnopenedAndCalculated" };

            // 月報データハッシュテーブル
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                // flags is summed across all matched rows. When the fragment covers several
                // meters, a sum above 3 indexes past the array, throws IndexOutOfRangeException,
                // and the month is skipped.
                cmdtext.Append("SELECT time,sum(charge),sum(flags) FROM monthly WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND time>=? AND time<=? GROUP BY time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                StyledGridData sd = new StyledGridData();
                                sd.Value = reader.GetDecimal(1);
                                // Read for every node type, so an unreadable flags sum also skips
                                // the month for groups.
                                int f = reader.GetInt32(2);

                                // The exact type test means only EMGroup and EMRootGroup always
                                // get Opened. Any other type, including a subclass of those two,
                                // takes its style from the flags sum.
                                if (this.GetType() == typeof(EMGroup) || this.GetType() == typeof(EMRootGroup))
                                {
                                    sd.Style = "Opened";

                                }
                                else
                                {
                                    sd.Style = flags[f];
                                }

                                ret[reader.GetDateTime(0)] = sd;
                            }
                            catch
                            {
                                // nothing to do.
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 基本料金前年比
        public override Hashtable GetFixedChargeLastYearRatioData(DateTime from, DateTime to)
        {
            // Same year-over-year pairing as the energy ratio, but on charge. Both bounds apply to
            // m1.time as given, and the ratio is stored as an unrounded decimal, unlike the other
            // ratio reports.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT m1.time,sum(m1.charge),sum(m2.charge) FROM monthly as m1,monthly as m2 ");
                cmdtext.Append("USING(no,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND m1.year=m2.year+1");
                cmdtext.Append(" AND m1.time>=? AND m1.time<=? GROUP BY m1.time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                decimal prev = reader.GetDecimal(1);
                                decimal now = reader.GetDecimal(2);
                                // Later-year sum over earlier-year sum: 1100 and 1000 store 110. A
                                // zero earlier-year sum throws and the month is left out.
                                ret[reader.GetDateTime(0)] = prev / now * 100;

                            }
                            catch
                            {
                                // nothing to do.
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 概算料金月報
        public override Hashtable GetMonthlyRoughlyChargeData(DateTime from, DateTime to)
        {
            // Approximate monthly charge: the month's summed energy times the conversion price for
            // the same year and month, truncated to whole units.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                {
                    cmdtext.Append("SELECT monthly.time,sum(energy) as energy,price FROM monthly,conversion ");
                }
                else
                {
                    cmdtext.Append("SELECT monthly.time,sum(energy2) as energy,price FROM monthly,conversion ");
                }
                // conversion is joined on year and month, so a month with no conversion row yields
                // no result row and stays missing from the table.
                cmdtext.Append("USING(year,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND monthly.time>=? AND monthly.time<=? GROUP BY monthly.time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DateTime dt = reader.GetDateTime(0);

                            try
                            {
                                StyledGridData sd = new StyledGridData();
                                decimal energy = reader.GetDecimal(1);
                                decimal price = reader.GetDecimal(2);
                                // Example: 1234.5 × 23.4 = 28887.3; ToRoundDown with 0 digits
                                // truncates toward zero to 28887.
                                decimal rough = energy * price;

                                decimal rough1 =
                                   (decimal)ToRoundDown(Convert.ToDouble(rough), 0);
                                sd.Style = "roughcharge";
                                sd.Value = rough1;
                                

                                ret[dt] = sd;
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // ゾーン別概算料金月報
        public override Hashtable GetMonthlyZoneRoughlyChargeData(DateTime from, DateTime to)
        {
            // Four entries per month keyed by DateTimeWithZone: zones 0 to 2 are that zone's
            // energy times its price, zone 3 is their total.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            string energyValueString = string.Empty;
            string zonePriceString = string.Empty;
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                    {
                        // Columns 1 to 3 are zone energy sums and 4 to 6 are zone prices, so zone
                        // i pairs column i+1 with column i+4.
                        cmdtext.Append("SELECT monthly.time,sum(energyA),sum(energyB),sum(energyC),priceA,priceB,priceC ");
                    }
                    else
                    {
                        cmdtext.Append("SELECT monthly.time,sum(energy2A),sum(energy2B),sum(energy2C),priceA,priceB,priceC ");
                    }
                    cmdtext.Append("FROM monthly,conversion ");
                    cmdtext.Append("USING(year,month) WHERE (");
                    cmdtext.Append(where);
                    cmdtext.Append(") AND monthly.time>=? AND monthly.time<=? GROUP BY monthly.time;");

                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                DateTime dt = reader.GetDateTime(0);
                                for (int i = 0; i < 4; i++)
                                {
                                    DateTimeWithZone dtWithZone = new DateTimeWithZone(dt,
                                        (DateTimeWithZone.Zone)i);
                                    decimal rough = 0;
                                    // The total truncates each zone charge before adding, so it
                                    // always equals the sum of the three truncated zone entries.
                                    // With 31.5, 7.5 and 0.9 it gives 31+7+0 = 38, not the 39 that
                                    // truncating 39.9 would give.
                                    if (i == 3)
                                    {
                                        decimal roughA = (decimal)ToRoundDown(
                                            Convert.ToDouble(reader.GetDecimal(1)*reader.GetDecimal(4)),0);
                                        decimal roughB = (decimal)ToRoundDown(
                                            Convert.ToDouble(reader.GetDecimal(2)*reader.GetDecimal(5)),0);
                                        decimal roughC = (decimal)ToRoundDown(
                                            Convert.ToDouble(reader.GetDecimal(3)*reader.GetDecimal(6)),0);
                                        rough = roughA + roughB + roughC;
                                    }
                                    else
                                    {
                                        rough = reader.GetDecimal(i + 1) * reader.GetDecimal(i + 4);
                                    }
                                    decimal rough1 = rough;
                                    StyledGridData sd = new StyledGridData();
                                    sd.Style = "roughcharge";
                                    // Zones 0 to 2 are truncated here. For zone 3 the parts are
                                    // already whole numbers, so truncating changes nothing.
                                    sd.Value = (decimal)ToRoundDown(Convert.ToDouble(rough1), 0);
                                    ret[dtWithZone] = sd;
                                }
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }
        
        /// <summary>
        /// 桁上げ
        /// </summary>
        /// <param name="dValue">桁上げの対象となる倍精度浮動小数点数
        /// </param>
        /// <param name="iDigits">戻り値の有効桁数</param>
        /// <returns>dValue を iDigits 精度まで桁上げした数値。
        /// この場合、double.NaN, double.Infinity, double.NegativeInfinity
        /// もそのまま返却する</returns>
        public static double ToHalfAjust(double dValue, int iDigits)
        {

            // Rounds half away from zero at iDigits decimals. dCoef is 10 for one digit, so 2.25
            // gives floor(22.5+0.5)/10 = 2.3 and -2.25 gives ceiling(-22.5-0.5)/10 = -2.3. Zero
            // takes the second branch and stays zero. NaN fails the > test and passes through
            // Ceiling unchanged.
            double dCoef = System.Math.Pow(10, iDigits);

            return dValue > 0 ? System.Math.Floor(dValue * dCoef + 0.5) / dCoef :
                                System.Math.Ceiling(dValue * dCoef - 0.5) / dCoef;
        }


        // 日集計ゾーン別概略料金データを取得する
        public override Hashtable GetDailyZoneRoughlyChargeData(DateTime from, DateTime to)
        {
            // Daily zone charges. Here the end-day setting changes which conversion month prices
            // each day; it does not change which energy columns are read.
            EndDaySettings eds = Root.EndDaySettings;
            Hashtable data = new Hashtable();

            String where = GetWherePhrase();
            string energyValueString = string.Empty;
            string zonePriceString = string.Empty;
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    // The same zone pairing as the monthly version: energies in columns 1 to 3,
                    // prices in columns 4 to 6.
                    cmdtext.Append("SELECT daily.time,sum(energyA),sum(energyB),sum(energyC),priceA,priceB,priceC FROM ");
                    if (eds.EndDay == 0)
                    {
                        cmdtext.Append("daily,");
                    }
                    else
                    {
                        // For a non-zero end day, each daily row gets a computed year and month:
                        // its time moved back EndDay days, then to the start of that month. With
                        // EndDay 20, a reading on the 25th stays in its own month and one on the
                        // 15th falls into the previous month.
                        cmdtext.Append("(SELECT no,time,energyA,energyB,energyC,");
                        if(eds.AsThisMonth)
                        {
                            // AsThisMonth adds one month after the shift, so with EndDay 20 the
                            // 25th is priced with the next month and the 15th with its own month.
                            cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month','+1 months')) AS year,", eds.EndDay);
                            cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month','+1 months')) AS month", eds.EndDay);
                        }
                        else
                        {
                            cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month')) AS year,", eds.EndDay);
                            cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month')) AS month", eds.EndDay);
                        }
                        // The derived table keeps the alias daily, so daily.time and the
                        // USING(year,month) join read the same way in both branches.
                        cmdtext.Append(" FROM daily) daily,");
                    }
                    cmdtext.Append("conversion USING(year,month) WHERE (");
                    cmdtext.Append(where);
                    cmdtext.Append(") AND daily.time>=? AND daily.time<=? GROUP BY daily.time;");

                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                DateTime dt = reader.GetDateTime(0);
                                for (int i = 0; i < 4; i++)
                                {
                                    DateTimeWithZone dtWithZone = 
                                        new DateTimeWithZone(dt, (DateTimeWithZone.Zone)i);
                                    Console.WriteLine("{0}", reader.GetDecimal(i+1));
                                    StyledGridData sd = new StyledGridData();
                                    sd.Style = "roughcharge";
                                    decimal rough = 0;
                                    // Zone 3 is built from separately truncated zone charges, as
                                    // in the monthly version.
                                    if (i == 3)
                                    {
                                        decimal roughA = (decimal)ToRoundDown(
                                            Convert.ToDouble(reader.GetDecimal(1) * reader.GetDecimal(4)), 0);
                                        decimal roughB = (decimal)ToRoundDown(
                                            Convert.ToDouble(reader.GetDecimal(2) * reader.GetDecimal(5)), 0);
                                        decimal roughC = (decimal)ToRoundDown(
                                            Convert.ToDouble(reader.GetDecimal(3) * reader.GetDecimal(6)), 0);
                                        rough = roughA + roughB + roughC;
                                    }
                                    else
                                    {
                                        rough = reader.GetDecimal(i + 1) * reader.GetDecimal(i + 4);
                                    }
                                    // Truncated to whole units; for zone 3 the value is already
                                    // whole.
                                    sd.Value = (decimal)ToRoundDown(Convert.ToDouble(rough), 0);
                                    data[dtWithZone] = sd;
                                }
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return data;
        }
        
        // 日集計概略料金データを取得する
        public override Hashtable GetDailyRoughlyChargeData(DateTime from, DateTime to)
        {
            // Charge per day: summed energy times the conversion price of the month chosen by the
            // end-day rule above, truncated to whole units.
            EndDaySettings eds = Root.EndDaySettings;
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();

            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT daily.time,sum(energy),price FROM ");
                if (eds.EndDay == 0)
                {
                    cmdtext.Append("daily,");
                }
                else
                {
                    // The shifted year and month replace any stored ones, so the conversion row
                    // chosen for a day depends only on its time and the end-day settings.
                    cmdtext.Append("(SELECT no,time,energy,");
                    if (eds.AsThisMonth)
                    {
                        cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month','+1 months')) AS year,", eds.EndDay);
                        cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month','+1 months')) AS month", eds.EndDay);
                    }
                    else
                    {
                        cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month')) AS year,", eds.EndDay);
                        cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month')) AS month", eds.EndDay);
                    }
                    cmdtext.Append(" FROM daily) daily,");
                }
                cmdtext.Append("conversion USING(year,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND daily.time>=? AND daily.time<=? ");
                cmdtext.Append("GROUP BY daily.time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                decimal energy = reader.GetDecimal(1);
                                decimal price = reader.GetDecimal(2);
                                // Example: 52.5 × 20 = 1050.0 stays 1050; 52.55 × 20 = 1051.0;
                                // 10.3 × 3.3 = 33.99 becomes 33.
                                decimal rough = energy * price;

                                StyledGridData sd = new StyledGridData();
                                sd.Value = (decimal)ToRoundDown(Convert.ToDouble(rough), 0);
                                sd.Style = "roughcharge";

                                ret[reader.GetDateTime(0)] = sd;
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 日集計時間別概略料金データを取得する
        public override Hashtable GetHourlyRoughlyChargeData(DateTime from, DateTime to)
        {
            // Charge per hour, with the same end-day month derivation applied to hourly rows.
            EndDaySettings eds = Root.EndDaySettings;
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                // Multiplies energy by price on each row inside SQL before summing, then truncates
                // the sum once in C#.
                cmdtext.Append("SELECT hourly.time,sum(energy*price) FROM ");
                if (eds.EndDay == 0)
                {
                    cmdtext.Append("hourly,");
                }
                else
                {
                    cmdtext.Append("(SELECT no,time,energy,");
                    if (eds.AsThisMonth)
                    {
                        cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month','+1 months')) AS year,", eds.EndDay);
                        cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month','+1 months')) AS month", eds.EndDay);
                    }
                    else
                    {
                        cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month')) AS year,", eds.EndDay);
                        cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month')) AS month", eds.EndDay);
                    }
                    cmdtext.Append(" FROM hourly) hourly,");
                }
                cmdtext.Append("conversion USING(year,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND hourly.time>=? AND hourly.time<=? ");
                cmdtext.Append("GROUP BY hourly.time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                // Converted through double before truncation, so very large sums
                                // lose decimal precision before the fraction is dropped.
                                double rough = Convert.ToDouble(reader.GetDecimal(1));

                                StyledGridData sd = new StyledGridData();
                                sd.Value = (decimal)ToRoundDown(rough, 0);
                                sd.Style = "roughcharge";

                                ret[reader.GetDateTime(0)] = sd;
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 概略料金前年比
        public override Hashtable GetRoughlyChargeLastYearRatioData(DateTime from, DateTime to)
        {
            // Year-over-year ratio of precomputed monthly charges, as a percentage rounded to one
            // decimal.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT y1.time,sum(y1.charge),sum(y2.charge) ");
                // monthlyroughcharge is read when no end day is set and monthlyroughcharge2
                // otherwise, matching the energy and energy2 switch in the other monthly reports.
                if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                {
                    cmdtext.Append("FROM monthlyroughcharge AS y1,monthlyroughcharge AS y2 ");
                }
                else
                {
                    cmdtext.Append("FROM monthlyroughcharge2 AS y1,monthlyroughcharge2 AS y2 ");
                }
                cmdtext.Append("USING(no,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND y1.year=y2.year+1 AND y1.time>=? AND y1.time<=? ");
                cmdtext.Append("GROUP BY y1.time;");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                decimal prev = reader.GetDecimal(1);
                                decimal now = reader.GetDecimal(2);
                                // Later-year sum over earlier-year sum times 100; a zero
                                // earlier-year sum throws and that month is skipped.
                                decimal ratio = prev / now * 100;

                                // 小数点以下1位の四捨五入（端数表示切り捨て）
                                ret[reader.GetDateTime(0)] = (decimal)ToHalfAjust(Convert.ToDouble(ratio), 1);

                            }
                            catch
                            {
                                // nothing to do.
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 月集計CO2排出量データを取得する電力量月報
        public override Hashtable GetMonthlyCo2Data(DateTime from, DateTime to)
        {
            // Monthly CO2: the month's summed energy times the conversion co2 coefficient for that
            // year and month, truncated to one decimal.
            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                {
                    cmdtext.Append("SELECT monthly.time,sum(energy),co2 FROM monthly,conversion ");
                }
                else
                {
                    cmdtext.Append("SELECT monthly.time,sum(energy2),co2 FROM monthly,conversion ");
                }
                cmdtext.Append("USING(year,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND monthly.time>=? AND monthly.time<=? GROUP BY monthly.time");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                // Example: 1234 × 0.4567 = 563.5678, truncated by ToRoundDown to
                                // 563.5.
                                decimal energy = reader.GetDecimal(1) * reader.GetDecimal(2);

                                // 小数点以下1位までで切捨てする。
                                decimal ret2 =
                                          (decimal)ToRoundDown(Convert.ToDouble(energy), 1);
                                ret[reader.GetDateTime(0)] = (decimal)ret2;
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }
        
        // 指定桁数で切り捨てる
        private double ToRoundDown(double dValue, int iDigits)
        {
            // Truncates toward zero at iDigits decimals: 12.39 with one digit gives
            // floor(123.9)/10 = 12.3, and -12.39 gives ceiling(-123.9)/10 = -12.3. With 0 digits
            // only the fraction is removed.
            double dCoef = System.Math.Pow(10, iDigits);

            return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
                                System.Math.Ceiling(dValue * dCoef) / dCoef;
        }
    
        /// <summary>
        /// 日集計期時間別COの排出量を電力量を元に表示
        /// </summary>
        /// <param name="from">表示の開始日</param>
        /// <param name="to">表示の終了日</param>
        /// <returns>【key】時間：【value】Co2排出量</returns>
        public override Hashtable GetDailyCo2Data(DateTime from, DateTime to)
        {
            // CO2 per day. energy×co2 is multiplied on each row and summed, the conversion month
            // is chosen by the end-day rule, and the result is truncated to one decimal.
            EndDaySettings eds = Root.EndDaySettings;

            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                // co2 comes from the joined conversion row, so each day's energy uses its own
                // derived month's coefficient.
                cmdtext.Append("SELECT daily.time,sum(energy*co2) FROM ");
                if (eds.EndDay == 0)
                {
                    cmdtext.Append("daily");
                }
                else
                {
                    cmdtext.Append("(SELECT no,time,energy,");
                    if (eds.AsThisMonth)
                    {
                        cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month','+1 months')) AS year,", eds.EndDay);
                        cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month','+1 months')) AS month", eds.EndDay);
                    }
                    else
                    {
                        cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month')) AS year,", eds.EndDay);
                        cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month')) AS month", eds.EndDay);
                    }
                    cmdtext.Append(" FROM daily) daily");
                }
                cmdtext.Append(",conversion USING(year,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND daily.time>=? AND daily.time<=? GROUP BY daily.time");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                // Truncated to one decimal through double; for example a sum of
                                // 12.39 becomes 12.3.
                                double energy = Convert.ToDouble(reader.GetDecimal(1));
                                decimal ret2 =
                                          (decimal)ToRoundDown(energy, 1);
                                ret[reader.GetDateTime(0)] = (decimal)ret2;
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 日集計時間別CO2の排出量を電力量を元に表示
        /// </summary>
        /// <param name="from">表示開始日</param>
        /// <param name="to">表示終了日</param>
        /// <returns></returns>
        public override Hashtable GetHourlyCo2Data(DateTime from, DateTime to)
        {
            // CO2 per hour, built like the daily CO2 report but over the hourly table.
            EndDaySettings eds = Root.EndDaySettings;

            Hashtable ret = new Hashtable();

            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                cmdtext.Append("SELECT hourly.time,sum(energy*co2) FROM ");
                if (eds.EndDay == 0)
                {
                    cmdtext.Append("hourly");
                }
                else
                {
                    cmdtext.Append("(SELECT no,time,energy,");
                    if (eds.AsThisMonth)
                    {
                        cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month','+1 months')) AS year,", eds.EndDay);
                        cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month','+1 months')) AS month", eds.EndDay);
                    }
                    else
                    {
                        cmdtext.AppendFormat("strftime('%Y',datetime(time,'-{0} days','start of month')) AS year,", eds.EndDay);
                        cmdtext.AppendFormat("strftime('%m',datetime(time,'-{0} days','start of month')) AS month", eds.EndDay);
                    }
                    cmdtext.Append(" FROM hourly) hourly");
                }
                cmdtext.Append(",conversion USING(year,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND hourly.time>=? AND hourly.time<=? GROUP BY hourly.time");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                double energy = Convert.ToDouble(reader.GetDecimal(1));
                                decimal ret2 =
                                          (decimal)ToRoundDown(energy, 1);
                                ret[reader.GetDateTime(0)] = (decimal)ret2;
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // CO2排出量前年比を返す
        public override Hashtable GetCo2LastYearRatioData(DateTime from, DateTime to)
        {
            // Year-over-year CO2 ratio from monthlyco2, or monthlyco22 when an end day is set, as
            // a percentage rounded to one decimal.
            Hashtable ret = new Hashtable();


            String where = GetWherePhrase();
            if (where != null && where.Length != 0)
            {
                StringBuilder cmdtext = new StringBuilder();
                if (((EMRootGroup)Root).EndDaySettings.EndDay == 0)
                {
                    cmdtext.Append("SELECT y1.time,sum(y1.co2),sum(y2.co2) FROM monthlyco2 AS y1,monthlyco2 AS y2 ");
                }
                else
                {
                    cmdtext.Append("SELECT y1.time,sum(y1.co2),sum(y2.co2) FROM monthlyco22 AS y1,monthlyco22 AS y2 ");
                }
                cmdtext.Append("USING(no,month) WHERE (");
                cmdtext.Append(where);
                cmdtext.Append(") AND y1.year=y2.time+1 AND y1.time>=? AND y1.time<=? GROUP BY y1.time");

                EMDBConnection conn = EMReadConnection.GetConnection();
                using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
                {
                    cmd.CommandText = cmdtext.ToString();
                    cmd.CreateAndAddUnnamedParameters();
                    cmd.Parameters[0].Value = from.ToString("yyyy-MM-dd HH:mm:ss");
                    cmd.Parameters[1].Value = to.ToString("yyyy-MM-dd HH:mm:ss");
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            try
                            {
                                double energy1 = Convert.ToDouble(reader.GetDecimal(1));
                                double energy2 = Convert.ToDouble(reader.GetDecimal(2));
                                // Computed in double, so a zero earlier-year sum gives Infinity or
                                // NaN instead of throwing. Converting either to decimal throws
                                // OverflowException, and that month is skipped.
                                double ratio = energy1 / energy2 * 100.0;

                                // 小数点以下1位の四捨五入（端数表示切り捨て）
                                decimal ret2 =
                                          (decimal)ToHalfAjust(ratio, 1);

                                ret[reader.GetDateTime(0)] = ret2;
                            }
                            catch
                            {
                                // Nothing To Do
                            }
                        }
                    }
                }
            }
            return ret;
        }

        // 単価を返す
        public override decimal GetUnitPrice(DateTime time)
        {
            // Looks up the price for the given time's calendar year and month, with no end-day
            // shift. It returns 0 when no row matches; if several rows match, the last one read
            // wins.
            decimal ret = 0;
            EMDBConnection conn = EMReadConnection.GetConnection();
            using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
            {
                cmd.CommandText = "SELECT price FROM conversion WHERE year=? AND month=?";
                cmd.CreateAndAddUnnamedParameters();
                cmd.Parameters[0].Value = time.Year;
                cmd.Parameters[1].Value = time.Month;
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        try
                        {
                            ret = reader.GetDecimal(0);
                        }
                        catch
                        {
                            // Nothing To Do
                        }
                    }
                }
            }
            return ret;
        }

        // CO2係数を返す
        public override decimal GetCo2Coefficient(DateTime time)
        {
            // Same lookup as GetUnitPrice for the co2 coefficient: 0 when no row matches, and the
            // last matching row otherwise.
            decimal ret = 0;
            EMDBConnection conn = EMReadConnection.GetConnection();
            using (SQLiteCommand cmd = conn.CreateCommand() as SQLiteCommand)
            {
                cmd.CommandText = "SELECT co2 FROM conversion WHERE year=? AND month=?;";
                cmd.CreateAndAddUnnamedParameters();
                cmd.Parameters[0].Value = time.Year;
                cmd.Parameters[1].Value = time.Month;
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        try
                        {
                            ret = reader.GetDecimal(0);
                        }
                        catch
                        {
                            // Nothing To Do
                        }
                    }
                }
            }
            return ret;
        }

        // 単価、CO2排出係数、基本料の計算を行う
        public virtual void ConfigureBasicConfig()
        {
        }

        // 子ノードのロックフラグをすべて設定する
        public virtual void SetLockConfig()
        {
        }

        // データベースの作成
        private void CreateDatabase()
        {
            // Builds the schema from configuration. It runs the statements in appSettings keys
            // CreateDatabase1 to CreateDatabase44 in order, then InitConversion, all in one
            // transaction, so a failure before Commit commits nothing.
            SQLiteConnection conn = new SQLiteConnection();
            conn.ConnectionString = string.Format(ConfigurationSettings.AppSettings["ConnectionString2"],ApplicationDataPath);
            conn.Open();
            // Stops with an exception if Open returned without reaching the Open state.
            if (conn.State != ConnectionState.Open)
                throw new Exception("データファイルが開けません");
            SQLiteTransaction trans = conn.BeginTransaction();
            SQLiteCommand cmd = conn.CreateCommand();
            // create table
            for (int i = 1; i <= 44; i++)
            {
                // The key count is fixed at 44, so adding a schema statement means adding the next
                // numbered key and raising the loop bound together.
                string key = string.Format("CreateDatabase{0}",i);
                cmd.CommandText = System.Configuration.ConfigurationSettings.AppSettings[key];
                cmd.ExecuteNonQuery();
            }
            // initialize conversion with 'normal'
            cmd.Parameters.Clear();
            cmd.CommandText = ConfigurationSettings.AppSettings["InitConversion"];
            cmd.ExecuteNonQuery();
            // commit
            trans.Commit();
            conn.Close();
        }

        // 積算月報をログファイルに書き込む
        protected void WriteMonthlyLogFile(StreamWriter sw, DateTime from, DateTime to, Hashtable data)
        {
            // Writes one CSV row: quoted Name, ProductCode and Address, then one cell per month
            // from from up to but not including to. Example: from at a month's first instant and
            // to three months later gives three value cells.
            DateTime dt = from;
            sw.Write("\"{0}\",", Name);
            sw.Write("\"{0}\",", ProductCode);
            sw.Write("\"{0}\",", Address);
            while (dt < to)
            {
                // Keys are compared as exact DateTime values, so from must line up with the times
                // the getter returned, or every cell comes out empty. A missing key is written as
                // an empty cell so columns stay aligned.
                if (data[dt] == null)
                {
                    sw.Write(",");
                }
                else
                {
                    // The "#0.0" format applies to numeric values. A string such as a dash marker
                    // is written as it is.
                    sw.Write("{0:#0.0},", data[dt]);
                }
                dt = dt.AddMonths(1);
            }
            sw.WriteLine(string.Empty);
        }

        // 積算日報をログファイルに書き込む
        protected void WriteDailyLogFile(StreamWriter sw, DateTime from, DateTime to, Hashtable data)
        {
            // Same row layout as the monthly writer, with one cell per day.
            DateTime dt = from;
            sw.Write("\"{0}\",", Name);
            sw.Write("\"{0}\",", ProductCode);
            sw.Write("\"{0}\",", Address);
            while (dt < to)
            {
                if (data[dt] == null)
                {
                    sw.Write(",");
                }
                else
                {
                    sw.Write("{0:#0.0},", data[dt]);
                }
                dt = dt.AddDays(1.0);
            }
            sw.WriteLine(string.Empty);
        }

        // 積算時間報をログファイルに書き込む
        protected void WriteHourlyLogFile(StreamWriter sw, DateTime from, DateTime to, Hashtable data)
        {
            // Same row layout with one cell per hour; the keys must fall on the hour steps counted
            // from from.
            DateTime dt = from;
            sw.Write("\"{0}\",", Name);
            sw.Write("\"{0}\",", ProductCode);
            sw.Write("\"{0}\",", Address);
            while (dt < to)
            {
                if (data[dt] == null)
                {
                    sw.Write(",");
                }
                else
                {
                    sw.Write("{0:#0.0},", data[dt]);
                }
                dt = dt.AddHours(1.0);
            }
            sw.WriteLine(string.Empty);
        }

        // 積算半時間値をログファイルに書き込む
        protected void WriteHalfHourlyLogFile(StreamWriter sw, DateTime from, DateTime to, Hashtable data)
        {
            // Same row layout with one cell per 30 minutes, for both half-hourly energy and
            // demand.
            DateTime dt = from;
            sw.Write("\"{0}\",", Name);
            sw.Write("\"{0}\",", ProductCode);
            sw.Write("\"{0}\",", Address);
            while (dt < to)
            {
                if (data[dt] == null)
                {
                    sw.Write(",");
                }
                else
                {
                    sw.Write("{0:#0.0},", data[dt]);
                }
                dt = dt.AddMinutes(30.0);
            }
            sw.WriteLine(string.Empty);
        }

        // 積算月報ゾーンをログファイルに書き込む
        protected void WriteMonthlyZoneLogFile(StreamWriter sw, DateTime from, DateTime to, Hashtable data)
        {
            // ゾーン毎に実行
            DateTime dt = from;
            // Zone rows write four cells per period, zones 0 to 3 in order, so they hold four
            // times as many value cells as plain rows for the same range.
            sw.Write("\"{0}\",", Name);
            sw.Write("\"{0}\",", ProductCode);
            sw.Write("\"{0}\",", Address);
            while (dt < to)
            {
                for (int i = 0; i < 4; i++)
                {
                    DateTimeWithZone dtWithZone = new DateTimeWithZone(dt, (DateTimeWithZone.Zone)i);
                    if (data[dtWithZone] == null)
                    {
                        sw.Write(",");
                    }
                    else
                    {
                        sw.Write("{0:#0.0},", data[dtWithZone]);
                    }
                }
                dt = dt.AddMonths(1);
            }
            sw.WriteLine(string.Empty);
        }

        // 積算日報ゾーンをログファイルに書き込む
        protected void WriteDailyZoneLogFile(StreamWriter sw, DateTime from, DateTime to, Hashtable data)
        {
            // ゾーン毎に実行
            DateTime dt = from;
            // Daily zone layout: four cells per day, stepping one day at a time.
            sw.Write("\"{0}\",", Name);
            sw.Write("\"{0}\",", ProductCode);
            sw.Write("\"{0}\",", Address);
            while (dt < to)
            {
                for (int i = 0; i < 4; i++)
                {
                    DateTimeWithZone dtWithZone = new DateTimeWithZone(dt, (DateTimeWithZone.Zone)i);
                    if (data[dtWithZone] == null)
                    {
                        sw.Write(",");
                    }
                    else
                    {
                        sw.Write("{0:#0.0},", data[dtWithZone]);
                    }
                }
                dt = dt.AddDays(1.0);
            }
            sw.WriteLine(string.Empty);
        }

        // 積算電力量月報をログファイルに書き込む
        protected void WriteEnergyMonthlyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Writes this node's row first, then each child recursively, so the file lists the
            // tree depth first with every parent before its descendants. Each child must be an
            // EMNode, or the foreach cast throws InvalidCastException.
            WriteMonthlyLogFile(sw, from, to, GetEnergyMonthlyData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyMonthlyLogFile(sw, from, to);
            }
        }

        // 積算積算月報をログファイルに書き込む
        protected void WriteEnergyIntegralityLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Integrality totals with the monthly layout, recursing the same way as the energy
            // writer.
            WriteMonthlyLogFile(sw, from, to, GetIntegralityMonthlyData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyIntegralityLogFile(sw, from, to);
            }
        }

        // 電力量日平均をログファイルに書き込む
        protected void WriteEnergyDailyAverageLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Per-calendar-day averages, one cell per month.
            WriteMonthlyLogFile(sw, from, to, GetEnergyAverageByDaysData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyDailyAverageLogFile(sw, from, to);
            }
        }

        // 電力量稼動日平均をログファイルに書き込む
        protected void WriteEnergyWorkdayAverageLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Workday averages. A month with a zero workday sum shows the dash marker as it is.
            WriteMonthlyLogFile(sw, from, to, GetEnergyAverageByWorkdaysData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyWorkdayAverageLogFile(sw, from, to);
            }
        }

        // 電力量前年比をログファイルに書き込む
        protected void WriteEnergyLastYearRatioLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Year-over-year energy ratios in monthly cells.
            WriteMonthlyLogFile(sw, from, to, GetEnergyLastYearRatioData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyLastYearRatioLogFile(sw, from, to);
            }
        }

        // 電力量日報をログファイルに書き込む
        protected void WriteEnergyDailyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Daily energy, one cell per day from from up to but not including to.
            WriteDailyLogFile(sw, from, to, GetEnergyDailyData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyDailyLogFile(sw, from, to);
            }
        }

        // 電力量時間報をログファイルに書き込む
        protected void WriteEnergyHourlyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Hourly energy, one cell per hour.
            WriteHourlyLogFile(sw, from, to, GetEnergyHourlyData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyHourlyLogFile(sw, from, to);
            }
        }

        // 電力量半時間値をログファイルに書き込む
        protected void WriteEnergyHalfHourlyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Half-hourly energy, one cell per 30-minute slot.
            WriteHalfHourlyLogFile(sw, from, to, GetEnergyHalfHourlyData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyHalfHourlyLogFile(sw, from, to);
            }
        }

        // 電力量月報段階をログファイルに書き込む
        protected void WriteEnergyMonthlyZoneLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Monthly zone energy, four cells per month.
            WriteMonthlyZoneLogFile(sw, from, to, GetEnergyMonthlyTimeZoneData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyMonthlyZoneLogFile(sw, from, to);
            }
        }

        // 電力量日報段階をログファイルに書き込む
        protected void WriteEnergyDailyZoneLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Daily zone energy, four cells per day.
            WriteDailyZoneLogFile(sw, from, to, GetEnergyDailyTimeZoneData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyDailyZoneLogFile(sw, from, to);
            }
        }

        // 電力量デマンドをログファイルに書き込む
        protected void WriteEnergyDemandLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Demand uses the half-hourly layout, so its cells line up with the half-hourly energy
            // rows.
            WriteHalfHourlyLogFile(sw, from, to, GetDemandData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyDemandLogFile(sw, from, to);
            }
        }

        // 電力量デマンドピークをログファイルに書き込む
        protected void WriteEnergyDemandPeekLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Peak rows take two cells per month: the value, and its time in the current culture's
            // short "g" pattern.
            Hashtable data = GetDemandMonthlyData(from, to);

            DateTime dt = from;

            sw.Write("\"{0}\",", Name);
            sw.Write("\"{0}\",", ProductCode);
            sw.Write("\"{0}\",", Address);

            // Exact type test: only EMGroup and EMRootGroup nodes write just the three identity
            // cells; every other type gets value pairs.
            if (this.GetType() != typeof(EMGroup) && this.GetType() != typeof(EMRootGroup))
            {
                while (dt < to)
                {
                    try
                    {
                        // DateTimeWithDemand keys keep a month's peak value and its timestamp as
                        // separate entries under the same month.
                        object value = data[new DateTimeWithDemand(dt, DateTimeWithDemand.Field.Value)];
                        object time = data[new DateTimeWithDemand(dt, DateTimeWithDemand.Field.Date)];

                        if (value == null || time == null)
                        {
                            sw.Write(",,");
                        }
                        else
                        {
                            // If the time entry is not a DateTime, the cast throws and the catch
                            // writes an empty pair, so the row keeps its width.
                            sw.Write("{0:#0.0},\"{1}\",", value, ((DateTime)time).ToString("g"));
                        }
                    }
                    catch
                    {
                        sw.Write(",,");
                    }
                    dt = dt.AddMonths(1);
                }
            }
            // The line ends before recursion, so each node's row stays separate from its
            // children's rows.
            sw.WriteLine(string.Empty);
            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyDemandPeekLogFile(sw, from, to);
            }
        }

        // 電力量時間目標入力値をログファイルに書き込む
        protected void WriteEnergyHourlyTargetRatioLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Hourly target ratios. A failed hour stores the dash string, which is written as it
            // is.
            WriteHourlyLogFile(sw, from, to, GetHourlyTargetRatioData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyHourlyTargetRatioLogFile(sw, from, to);
            }
        }

        // 電力量月目標入力値をログファイルに書き込む
        protected void WriteEnergyMonthlyTargetRatioLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Monthly target ratios, one cell per month.
            WriteMonthlyLogFile(sw, from, to, GetMonthlyTargetRatioData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteEnergyMonthlyTargetRatioLogFile(sw, from, to);
            }
        }

        // CO2排出量月報をログファイルに書き込む
        protected void WriteCO2MonthlyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Monthly CO2, one cell per month.
            WriteMonthlyLogFile(sw, from, to, GetMonthlyCo2Data(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteCO2MonthlyLogFile(sw, from, to);
            }
        }

        // 電力量年月日CO2排出情報をログファイルに書き込む
        protected void WriteCO2DailyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Daily CO2, one cell per day.
            WriteDailyLogFile(sw, from, to, GetDailyCo2Data(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteCO2DailyLogFile(sw, from, to);
            }
        }

        // CO2排出量時間報をログファイルに書き込む
        protected void WriteCO2HourlyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Hourly CO2, one cell per hour.
            WriteHourlyLogFile(sw, from, to, GetHourlyCo2Data(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteCO2HourlyLogFile(sw, from, to);
            }
        }

        // CO2排出量前年比をログファイルに書き込む
        protected void WriteCO2LastYearRatioLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // CO2 year-over-year ratios, one cell per month.
            WriteMonthlyLogFile(sw, from, to, GetCo2LastYearRatioData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteCO2LastYearRatioLogFile(sw, from, to);
            }
        }

        // 概略料金月報をログファイルに書き込む
        protected void WriteRoughChargeMonthlyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Approximate monthly charge, one cell per month.
            WriteMonthlyLogFile(sw, from, to, GetMonthlyRoughlyChargeData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteRoughChargeMonthlyLogFile(sw, from, to);
            }
        }

        // 概略料金日報をログファイルに書き込む
        protected void WriteRoughChargeDailyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Approximate daily charge, one cell per day.
            WriteDailyLogFile(sw, from, to, GetDailyRoughlyChargeData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteRoughChargeDailyLogFile(sw, from, to);
            }
        }

        // 概略料金時間報をログファイルに書き込む
        protected void WriteRoughChargeHourlyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Approximate hourly charge, one cell per hour.
            WriteHourlyLogFile(sw, from, to, GetHourlyRoughlyChargeData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteRoughChargeHourlyLogFile(sw, from, to);
            }
        }

        // ゾーン別概略料金月報をログファイルに書き込む
        protected void WriteRoughChargeMonthlyZoneLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Zone charges, four cells per month.
            WriteMonthlyZoneLogFile(sw, from, to, GetMonthlyZoneRoughlyChargeData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteRoughChargeMonthlyZoneLogFile(sw, from, to);
            }
        }

        // 日集計ゾーン別概略料金をログファイルに書き込む
        protected void WriteRoughChargeDailyZoneLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Daily zone charges, four cells per day.
            WriteDailyZoneLogFile(sw, from, to, GetDailyZoneRoughlyChargeData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteRoughChargeDailyZoneLogFile(sw, from, to);
            }
        }

        // 概略料金前年比をログファイルに書き込む
        protected void WriteRoughChargeLastYearRatioLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Charge year-over-year ratios, one cell per month.
            WriteMonthlyLogFile(sw, from, to, GetRoughlyChargeLastYearRatioData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteRoughChargeLastYearRatioLogFile(sw, from, to);
            }
        }

        // 基本料金月報をログファイルに書き込む
        protected void WriteFixedChargeMonthlyLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Fixed charge values, one cell per month.
            WriteMonthlyLogFile(sw, from, to, GetMonthlyFixedChargeData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteFixedChargeMonthlyLogFile(sw, from, to);
            }
        }

        // 基本料金前年比をログファイルに書き込む
        protected void WriteFixedChargeLastYearRatioLogFile(
            StreamWriter sw, DateTime from, DateTime to)
        {
            // Fixed charge ratios. These are unrounded decimals, so the one-decimal format
            // shortens them only in the output.
            WriteMonthlyLogFile(sw, from, to, GetFixedChargeLastYearRatioData(from, to));

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                child.WriteFixedChargeLastYearRatioLogFile(sw, from, to);
            }
        }

        // 瞬時値をログファイルに書き込む
        protected void WriteInstantaneousLogFile(StreamWriter sw)
        {
            // One row per node with no time range: the identity cells, plus for non-group nodes
            // the maximum value and its time.
            sw.Write("\"{0}\",", Name);
            sw.Write("\"{0}\",", ProductCode);
            sw.Write("\"{0}\",", Address);

            // Same exact type test as the demand peak writer: groups and the root get only
            // identity cells.
            if (this.GetType() != typeof(EMGroup) && this.GetType() != typeof(EMRootGroup))
            {
                try
                {
                    Hashtable data = GetInstantaneousData();
                    // The keys are "最大値" (maximum value) and "最大値時刻" (time of the maximum). If the
                    // time entry is missing, unboxing null to DateTime throws
                    // NullReferenceException and the catch writes an empty pair; that happens with
                    // this class's empty table.
                    sw.Write("{0:#0.0},\"{1}\",", data["最大値"], ((DateTime)(data["最大値時刻"])).ToString("g"));
                }
                catch
                {
                    sw.Write(",,");
                }
            }
            sw.WriteLine(string.Empty);

            // 子ノードの処理
            foreach (EMNode child in base.Children)
            {
                // Recurses after this node's line, giving the same depth-first order as the other
                // writers.
                child.WriteInstantaneousLogFile(sw);
            }
        }


    }

}
