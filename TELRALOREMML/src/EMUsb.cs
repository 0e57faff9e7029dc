/*
 * Imports a device data file into the SQLite tables for one monitor, then recalculates derived
 * zone and monthly figures. GetDataFromEMonitor passes a UsbParam to ReadDataFromFile.
 * ReadDataFromFile opens a write connection and one transaction, reads the Shift-JIS file line by
 * line, and hands the shared reader to a Set method whenever a line equals a known section header.
 * Each Set method reads its own lines and inserts or updates rows keyed by this monitor's _no. The
 * header section checks that the file belongs to this monitor, rejects data not newer than
 * LastDataTime, and sets dataTime, which bounds the recalculation window. All writes commit
 * together, or the transaction is rolled back when any exception occurs.
 */
using System;

namespace TELRALOR.EMML
{

public class EMUsb : EMonitor
{
    /// <summary>
    /// Read-only holder for the arguments of GetDataFromEMonitor: the path of the file to import,
    /// and whether data not newer than the last import is still accepted.
    /// </summary>
    public class UsbParam
    {
        private bool _enableOldData;
        private string _filename;

        public UsbParam(bool enableOldData, string filename)
        {
            _enableOldData = enableOldData;
            _filename = filename;
        }

        public bool OldDataEnabled
        {
            get { return _enableOldData; }
        }
        public string FileName
        {
            get { return _filename; }
        }
    }

    /// <summary>
    /// Date and time read from the file's header section. It is set only by SetEmonitorTable and
    /// used as the end of the recalculation window in ReadDataFromFile, so it keeps its value from
    /// an earlier import until a new header is read.
    /// </summary>
    private System.DateTime dataTime;

    /// <summary>
    /// Passes the same "U" type code that the Type property returns, so both stay consistent.
    /// </summary>
    public EMUsb(string name, string address, EMML.EMNode parent)
        : base("U", name, address, parent)
    {
    }

    public EMUsb()
    {
    }

    public override string Type
    {
        get { return "U"; }
    }

    /// <summary>
    /// The parameter must be a UsbParam; any other object becomes null through the as cast, and the
    /// later file-name access fails inside ReadDataFromFile.
    /// </summary>
    public override void GetDataFromEMonitor(object parameter)
    {
        UsbParam param = parameter as UsbParam;

        // OnUpdate is raised only when the import committed. A file rejected as not newer returns
        // false and raises nothing, while exceptions propagate to the caller without an event.
        if (ReadDataFromFile(param))
        {
            OnUpdate(new TELRALOR.EMML.Node.NodeEventArgs(Parent, (string)null));
        }
    }

    /// <summary>
    /// Returns true after a commit, and false when SetEmonitorTable rejects the file as not newer.
    /// The early return leaves the using blocks without calling Commit, so writes made before the
    /// header section are not committed here.
    /// </summary>
    private bool ReadDataFromFile(UsbParam param)
    {
        using (EMDBConnection conn = EMWriteConnection.GetConnection())
        using (System.Data.IDbTransaction transaction = conn.BeginTransaction())
        {
            // Holds the last line read, so a failure inside a section handler still shows that
            // section's header in the catch block. It stays empty if the failure happens before
            // the first line is read.
            string section = string.Empty;
            try
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(param.FileName,
                    System.Text.Encoding.GetEncoding("Shift-JIS")))
                {
                    // Lines that match no header are skipped. This also discards any trailing
                    // lines, such as blank separators, that a section handler did not read.
                    while ((section = reader.ReadLine()) != null)
                    {
                        if (section == "品番,アドレス,日付,記録開始時刻")
                        {
                            // The header section is the only one whose result can stop the import.
                            // The boolean results of the other handlers, except the time-zone one,
                            // are ignored.
                            if (!SetEmonitorTable(conn, reader, param.OldDataEnabled))
                                return false;
                        }
                        else if (section == "PT比,CT比")
                        {
                            SetVtCtRatio(conn, reader);
                        }
                        else if (section == "デマンド目標設定値")
                        {
                            SetDemandTarget(conn, reader);
                        }
                        else if (section == "月目標設定値")
                        {
                            SetMonthlyTarget(conn, reader);
                        }
                        else if (section == "稼働日設定値")
                        {
                            SetMonthlyWorkday(conn, reader);
                        }
                        else if (section == "時間帯設定値")
                        {
                            if (!SetTimezone(conn, reader))
                            {
                                OnNotify(
                                    new TELRALOR.EMML.Node.NodeEventArgs(Parent,
                                        string.Format("時間帯設定が異なっています、ファイル:{0}",
                                            param.FileName)));
                            }
                        }
                        else if (section == "時間毎電力量")
                        {
                            SetHoulyData(conn, reader);
                        }
                        else if (section == "日電力量")
                        {
                            SetDailyData(conn, reader);
                        }
                        else if (section == "月電力量")
                        {
                            SetMonthlyData(conn, reader);
                        }
                        else if (section == "月積算電力量")
                        {
                            SetIntegralityData(conn, reader);
                        }
                        else if (section == "瞬時電力最大値記録")
                        {
                            SetInstantanousData(conn, reader);
                        }
                        else if (section == "デマンド過去記録")
                        {
                            SetDemandPeekData(conn, reader);
                        }
                    }

                    // -1.5 * 24 * 10 is -360 hours, so each recalculation covers the 15 days up to
                    // dataTime. dataTime comes from the header section, so these calls rely on
                    // that section having been read.
                    CalcDailyZoneData(conn, this.dataTime.AddHours(-1.5 * 24 * 10), this.dataTime);
                    CalcMonthlyZoneData(conn, this.dataTime.AddHours(-1.5 * 24 * 10), this.dataTime);
                    CalcMonthlyData(conn, this.dataTime.AddHours(-1.5 * 24 * 10), this.dataTime);

                    // Commit runs only after all sections and recalculations succeed, so a failure
                    // anywhere leaves none of this file's writes committed.
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("EMUsb::ReadDataFromFile(): {0}", e.Message);
                transaction.Rollback();
                // An empty section means nothing was read yet, for example because the file could
                // not be opened, so the original exception is rethrown. Otherwise the message is
                // wrapped with the section header for context, and the original exception type is
                // not kept.
                if (section.Equals(String.Empty)) throw;
                else throw new Exception(string.Format("セクション[{0}]: {1}", section, e.Message));
            }
        }
        return true;
    }

    /// <summary>
    /// Reads the one data line of the header section as device code, address, date and time. It
    /// throws if the code or address does not match, returns false when the data is too old, and
    /// otherwise records the new time and code on this monitor's emonitor row.
    /// </summary>
    private bool SetEmonitorTable(System.Data.IDbConnection conn, System.IO.StreamReader reader, bool OldDataEnabled)
    {
        string header = reader.ReadLine();
        string[] items = header.Split(',');
        if (string.Compare(items[0], "D-callⅢ") != 0)
        {
            throw new Exception("D-callⅢのデータファイルではありません");
        }

        // The comparison is numeric, so leading zeros do not matter: a file address of "007"
        // matches an Address of "7". A non-numeric value on either side throws FormatException.
        if (int.Parse(items[1]) != int.Parse(this.Address))
        {
            throw new Exception("アドレスが拡張子と一致しません");
        }
        this.dataTime = DateTime.Parse(items[2] + " " + items[3]);

        Console.WriteLine("dataTime = {0}, LastDataTime = {1}", dataTime, LastDataTime);
        // 前回取得時刻以前のデータは受け入れない
        if (!OldDataEnabled && this.dataTime <= this.LastDataTime)
        {
            return false;
        }

        // Stores dataTime in the same yyyy-MM-dd HH:mm:ss text form that the other tables use, so
        // that text comparisons on time columns line up.
        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "UPDATE emonitor SET lastdatetime=?,code=? WHERE no=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this.dataTime.ToString("yyyy-MM-dd HH:mm:ss");
            command.Parameters[1].Value = items[0];
            command.Parameters[2].Value = this._no;
            command.ExecuteNonQuery();
        }
        return true;
    }

    /// <summary>
    /// Reads one line of two integers into the pt and ct1 columns of this monitor's config row. It
    /// selects first to decide between INSERT and UPDATE, since the row may not exist yet.
    /// </summary>
    private bool SetVtCtRatio(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string line = reader.ReadLine();
        string[] items = line.Split(',');
        bool insertMode = true;
        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM config WHERE no=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;
            using (var dataReader = command.ExecuteReader())
            {
                if (dataReader.Read())
                {
                    insertMode = false;
                }
            }
        }

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            if (insertMode)
            {
                command.CommandText = "INSERT INTO config(no,pt,ct1) VALUES(?,?,?)";
                command.CreateAndAddUnnamedParameters();
                command.Parameters[0].Value = this._no;
                command.Parameters[1].Value = int.Parse(items[0]);
                command.Parameters[2].Value = int.Parse(items[1]);
            }
            else
            {
                command.CommandText = "UPDATE config SET pt=?,ct1=? WHERE no=?";
                command.CreateAndAddUnnamedParameters();
                command.Parameters[0].Value = int.Parse(items[0]);
                command.Parameters[1].Value = int.Parse(items[1]);
                command.Parameters[2].Value = this._no;
            }
            command.ExecuteNonQuery();
        }
        return true;
    }

    /// <summary>
    /// Writes the single kW value on the line after the label into the demandtarget column of this
    /// monitor's instantaneous row. The same row also holds the peak-power columns written by
    /// SetInstantanousData.
    /// </summary>
    private bool SetDemandTarget(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        // On a label mismatch, only the label line has been read. The caller ignores the false
        // result and skips the remaining lines because they match no header.
        if (label != "電力(kW)") return false;

        bool insertMode = true;
        string line = reader.ReadLine();
        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM instantaneous WHERE no=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = _no;
            using (var dataReader = command.ExecuteReader())
            {
                if (dataReader.Read())
                {
                    insertMode = false;
                }
            }
        }

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            if (insertMode)
            {
                command.CommandText = "INSERT INTO instantaneous(no,demandtarget) VALUES(?,?)";
                command.CreateAndAddUnnamedParameters();
                command.Parameters[0].Value = this._no;
                command.Parameters[1].Value = decimal.Parse(line);
            }
            else
            {
                command.CommandText = "UPDATE instantaneous SET demandtarget=? WHERE no=?";
                command.CreateAndAddUnnamedParameters();
                command.Parameters[0].Value = decimal.Parse(line);
                command.Parameters[1].Value = this._no;
            }
            command.ExecuteNonQuery();
        }

        return true;
    }

    /// <summary>
    /// Reads month,value rows until an empty line and inserts or updates target for each (no,
    /// month) in monthly_target. SetMonthlyWorkday writes the workday column of the same rows, so
    /// whichever section comes first creates the row.
    /// </summary>
    private bool SetMonthlyTarget(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "月,電力量(kWh)") return false;

        // The three commands are prepared once with _no fixed, and only the month and value
        // parameters change per row. The parameter positions follow each statement's placeholders;
        // in UPDATE, _no is the second parameter.
        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var insert = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var update = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM monthly_target WHERE no=? AND month=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;

            insert.CommandText = "INSERT INTO monthly_target(no,month,target) VALUES(?,?,?)";
            insert.CreateAndAddUnnamedParameters();
            insert.Parameters[0].Value = this._no;

            update.CommandText = "UPDATE monthly_target SET target=? WHERE no=? AND month=?";
            update.CreateAndAddUnnamedParameters();
            update.Parameters[1].Value = this._no;

            while (true)
            {
                string line = reader.ReadLine();
                // The block must end with an empty line before end of file. At end of file
                // ReadLine returns null, line.Length throws, and the caller rolls back the whole
                // import.
                if (line.Length == 0) break;

                string[] items = line.Split(',');

                int month = int.Parse(items[0]);
                bool insertMode = true;

                command.Parameters[1].Value = month;
                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.Read())
                    {
                        insertMode = false;
                    }
                }

                if (insertMode)
                {
                    insert.Parameters[1].Value = month;
                    insert.Parameters[2].Value = decimal.Parse(items[1]);
                    insert.ExecuteNonQuery();
                }
                else
                {
                    update.Parameters[0].Value = decimal.Parse(items[1]);
                    update.Parameters[2].Value = month;
                    update.ExecuteNonQuery();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Reads month,days rows until an empty line into the workday column of monthly_target. The
    /// lookup and key are the same as in SetMonthlyTarget, so both sections share one row per
    /// month.
    /// </summary>
    private bool SetMonthlyWorkday(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "月,日数") return false;

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var insert = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var update = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM monthly_target WHERE no=? AND month=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;

            insert.CommandText = "INSERT INTO monthly_target(no,month,workday) VALUES(?,?,?)";
            insert.CreateAndAddUnnamedParameters();
            insert.Parameters[0].Value = this._no;

            update.CommandText = "UPDATE monthly_target SET workday=? WHERE no=? AND month=?";
            update.CreateAndAddUnnamedParameters();
            update.Parameters[1].Value = this._no;

            while (true)
            {
                string line = reader.ReadLine();
                if (line.Length == 0) break;

                string[] items = line.Split(',');

                int month = int.Parse(items[0]);
                bool insertMode = true;

                command.Parameters[1].Value = month;
                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.Read())
                    {
                        insertMode = false;
                    }
                }

                if (insertMode)
                {
                    insert.Parameters[1].Value = month;
                    insert.Parameters[2].Value = int.Parse(items[1]);
                    insert.ExecuteNonQuery();
                }
                else
                {
                    update.Parameters[0].Value = int.Parse(items[1]);
                    update.Parameters[2].Value = month;
                    update.ExecuteNonQuery();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Builds 24 hourly flags for three zone columns from up to three records, each holding two
    /// half-open hour ranges. It returns true even when the label differs, so the caller's
    /// notification is not triggered by a missing label.
    /// </summary>
    private bool SetTimezone(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "記録,時間帯1(h),時間帯2(h)") return true;

        string line;
        // Row index is the record number minus one (0 to 2). Columns are start1, end1, start2 and
        // end2. Records that are not present stay all zeros, so their column is 0 for every hour.
        int[,] zones = new int[3, 4];

        while (true)
        {
            line = reader.ReadLine();
            if (line.Length == 0) break;

            // Splits on both ',' and '^', so the record number is followed by exactly four numbers
            // whichever separator the file uses. A record number outside 1 to 3 throws
            // IndexOutOfRangeException.
            string[] items = line.Split(",^".ToCharArray());
            int index = int.Parse(items[0]) - 1;

            for (int i = 0; i < 4; i++) zones[index, i] = int.Parse(items[i + 1]);
        }

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            // Only UPDATE is issued, so the 24 timezone rows for this no must already exist.
            // Otherwise nothing is written.
            command.CommandText = "UPDATE timezone SET zoneA=?,zoneB=?,zoneC=? WHERE no=? AND hour=?;";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[3].Value = this._no;

            // Each range includes its start and excludes its end. For example, with zones[0] = {8,
            // 22, 0, 0}, zoneA is 1 for hours 8 to 21, and the second range 0 to 0 matches no
            // hour.
            for (int hour = 0; hour < 24; hour++)
            {
                command.Parameters[0].Value = ((zones[0, 0] <= hour && hour < zones[0, 1]) ||
                    (zones[0, 2] <= hour && hour < zones[0, 3])) ? 1 : 0;
                command.Parameters[1].Value = ((zones[1, 0] <= hour && hour < zones[1, 1]) ||
                    (zones[1, 2] <= hour && hour < zones[1, 3])) ? 1 : 0;
                command.Parameters[2].Value = ((zones[2, 0] <= hour && hour < zones[2, 1]) ||
                    (zones[2, 2] <= hour && hour < zones[2, 3])) ? 1 : 0;
                command.Parameters[4].Value = hour;
                command.ExecuteNonQuery();
            }
        }
        return true;
    }

    /// <summary>
    /// Imports the hourly energy rows until an empty line. INSERT OR REPLACE lets SQLite replace an
    /// existing row when a uniqueness constraint on the table conflicts, so re-importing
    /// overlapping hours does not require a separate lookup.
    /// </summary>
    private bool SetHoulyData(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "年月日,時刻,電力量(kWh)") return false;

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "INSERT OR REPLACE INTO hourly(no,time,energy) VALUES(?,?,?)";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;

            // Despite its name, this keeps the most recent non-blank date field, because rows that
            // leave the date blank belong to the last date given above them.
            string empty = null;
            while (true)
            {
                string line = reader.ReadLine();
                if (line.Length == 0) break;

                string[] items = line.Split(',');
                if (items[0].Trim().Length != 0) empty = items[0];
                // A "-" value means no reading and is skipped, after its date is remembered.
                if (items[2].Trim() == "-") continue;

                // The stored date is joined with the time field plus "00" before parsing, so the
                // result depends on the file's time text forming a parseable time once "00" is
                // appended.
                DateTime timestamp = DateTime.Parse(empty + " " + items[1] + "00");

                command.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                command.Parameters[2].Value = decimal.Parse(items[2]);
                command.ExecuteNonQuery();
            }
        }
        return true;
    }

    /// <summary>
    /// Imports date,energy rows until an empty line into the daily table, one row per (no, day) at
    /// midnight.
    /// </summary>
    private bool SetDailyData(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "年月日,電力量(kWh)") return false;

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var insert = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var update = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM daily WHERE no=? AND time=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;

            insert.CommandText = "INSERT INTO daily(no,time,energy) VALUES(?,?,?)";
            insert.CreateAndAddUnnamedParameters();
            insert.Parameters[0].Value = this._no;

            update.CommandText = "UPDATE daily SET energy=? WHERE no=? AND time=?";
            update.CreateAndAddUnnamedParameters();
            update.Parameters[1].Value = this._no;

            while (true)
            {
                string line = reader.ReadLine();
                if (line.Length == 0) break;

                string[] items = line.Split(',');
                // A date without a time parses to midnight, so each day is keyed as its date
                // followed by 00:00:00.
                DateTime timestamp = DateTime.Parse(items[0]);
                command.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");

                // The variable is true when a matching row exists, and that case takes the UPDATE
                // branch; the INSERT branch runs only when no row was found.
                bool insertMode = false;
                using (var dataReader = command.ExecuteReader())
                {
                    insertMode = dataReader.Read();
                }

                if (insertMode)
                {
                    update.Parameters[2].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                    update.Parameters[0].Value = decimal.Parse(items[1]);
                    update.ExecuteNonQuery();
                }
                else
                {
                    insert.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                    insert.Parameters[2].Value = decimal.Parse(items[1]);
                    insert.ExecuteNonQuery();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Imports year/month,energy rows until an empty line into the energy column of monthly. Rows
    /// are keyed by the first day of the month, which SetIntegralityData and SetDemandPeekData also
    /// use for their own columns.
    /// </summary>
    private bool SetMonthlyData(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "年月,電力量(kWh)") return false;

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var insert = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var update = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM monthly WHERE no=? and time=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;

            insert.CommandText = "INSERT INTO monthly(no,time,energy) VALUES(?,?,?)";
            insert.CreateAndAddUnnamedParameters();
            insert.Parameters[0].Value = this._no;

            update.CommandText = "UPDATE monthly SET energy=? WHERE no=? AND time=?";
            update.CreateAndAddUnnamedParameters();
            update.Parameters[1].Value = this._no;

            while (true)
            {
                string line = reader.ReadLine();
                if (line.Length == 0) break;

                string[] items = line.Split(',');
                // The year/month field is split on '/' and turned into midnight on the first of
                // that month. A value such as Y/4 gives the key Y-04-01 00:00:00.
                string[] yyyymm = items[0].Split('/');

                DateTime timestamp = new DateTime(int.Parse(yyyymm[0]), int.Parse(yyyymm[1]), 1);
                decimal energy = decimal.Parse(items[1]);

                bool insertMode = true;
                command.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.Read()) insertMode = false;
                }

                if (insertMode)
                {
                    insert.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                    insert.Parameters[2].Value = energy;
                    insert.ExecuteNonQuery();
                }
                else
                {
                    update.Parameters[0].Value = energy;
                    update.Parameters[2].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                    update.ExecuteNonQuery();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Uses the same label and row layout as SetMonthlyData but writes the integrality column of
    /// the same monthly rows.
    /// </summary>
    private bool SetIntegralityData(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "年月,電力量(kWh)") return false;

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var insert = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var update = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM monthly WHERE no=? and time=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;

            insert.CommandText = "INSERT INTO monthly(no,time,integrality) VALUES(?,?,?)";
            insert.CreateAndAddUnnamedParameters();
            insert.Parameters[0].Value = this._no;

            update.CommandText = "UPDATE monthly SET integrality=? WHERE no=? AND time=?";
            update.CreateAndAddUnnamedParameters();
            update.Parameters[1].Value = this._no;

            while (true)
            {
                string line = reader.ReadLine();
                if (line.Length == 0) break;

                string[] items = line.Split(',');
                string[] yyyymm = items[0].Split('/');

                DateTime timestamp = new DateTime(int.Parse(yyyymm[0]), int.Parse(yyyymm[1]), 1);
                decimal energy = decimal.Parse(items[1]);

                bool insertMode = true;
                command.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                using (var dataReader = command.ExecuteReader())
                {
                    if (dataReader.Read()) insertMode = false;
                }

                if (insertMode)
                {
                    insert.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                    insert.Parameters[2].Value = energy;
                    insert.ExecuteNonQuery();
                }
                else
                {
                    update.Parameters[0].Value = energy;
                    update.Parameters[2].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                    update.ExecuteNonQuery();
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Reads one date,time,kW line and stores the peak value and its time in this monitor's
    /// instantaneous row, next to the demandtarget column written by SetDemandTarget.
    /// </summary>
    private bool SetInstantanousData(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "年月日,時刻,電力(kW)") return false;

        string line = reader.ReadLine();
        string[] items = line.Split(',');
        DateTime timestamp = DateTime.Parse(items[0] + " " + items[1]);

        // True when the row already exists, which selects the UPDATE branch below.
        bool insertMode = false;
        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM instantaneous WHERE no=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;
            using (var dataReader = command.ExecuteReader())
            {
                insertMode = dataReader.Read();
            }
        }

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            if (insertMode)
            {
                command.CommandText = "UPDATE instantaneous SET powerpeek=?,powertime=? WHERE no=?";
                command.CreateAndAddUnnamedParameters();
                command.Parameters[0].Value = decimal.Parse(items[2]);
                command.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                command.Parameters[2].Value = this._no;
            }
            else
            {
                command.CommandText = "INSERT INTO instantaneous(no,powerpeek,powertime) VALUES(?,?,?)";
                command.CreateAndAddUnnamedParameters();
                command.Parameters[0].Value = this._no;
                command.Parameters[1].Value = decimal.Parse(items[2]);
                command.Parameters[2].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
            }
            command.ExecuteNonQuery();
        }
        return true;
    }

    /// <summary>
    /// Reads date,time,kW rows until an empty line and stores each one as the demand peak of the
    /// month it falls in, on the monthly rows keyed by the first of the month.
    /// </summary>
    private bool SetDemandPeekData(System.Data.IDbConnection conn, System.IO.StreamReader reader)
    {
        string label = reader.ReadLine();
        if (label != "年月日,時刻,電力(kW)") return false;

        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var insert = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        using (var update = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT * FROM monthly WHERE no=? AND time=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;

            insert.CommandText = "INSERT INTO monthly(no,time,demandpeek,demandtime) VALUES(?,?,?,?)";
            insert.CreateAndAddUnnamedParameters();
            insert.Parameters[0].Value = this._no;

            update.CommandText = "UPDATE monthly SET demandpeek=?,demandtime=? WHERE no=? AND time=?";
            update.CreateAndAddUnnamedParameters();
            update.Parameters[2].Value = this._no;

            while (true)
            {
                string line = reader.ReadLine();
                if (line.Length == 0) break;

                string[] items = line.Split(',');
                // Rows whose time field does not split into exactly two parts on ':' are skipped
                // entirely and write nothing.
                string[] hhmm = items[1].Split(':');

                if (hhmm.Length == 2)
                {
                    DateTime timestamp = new DateTime();
                    bool valid = true;
                    DateTime _month = new DateTime();

                    try
                    {
                        // The value "24:00" is turned into midnight at the start of the next day,
                        // because DateTime.Parse does not accept hour 24.
                        if (items[1] == "24:00")
                        {
                            timestamp = DateTime.Parse(items[0] + " 00:00");
                            timestamp += new TimeSpan(1, 0, 0, 0);
                        }
                        else
                        {
                            timestamp = DateTime.Parse(items[0] + " " + items[1]);
                        }
                        // Subtracting 30 minutes moves a time that marks the end of an interval
                        // back into that interval. For example, "24:00" on the last day of a month
                        // becomes 23:30 of that day and stays in that month instead of moving to
                        // the next one.
                        timestamp = timestamp - new TimeSpan(0, 30, 0);
                        _month = new DateTime(timestamp.Year, timestamp.Month, 1);
                    }
                    catch
                    {
                        // A parse failure does not abort the import. _month keeps its default
                        // DateTime.MinValue, and the row keyed by that value receives NULL peak
                        // and time. decimal.Parse of the kW field is outside this try block, so a
                        // bad value there still throws.
                        valid = false;
                    }

                    // Runs for every row that has two time parts, valid or not, so each such row
                    // ends in exactly one INSERT or UPDATE.
                    command.Parameters[1].Value = _month.ToString("yyyy-MM-dd HH:mm:ss");
                    bool insertMode = false;
                    using (var dataReader = command.ExecuteReader())
                    {
                        insertMode = dataReader.Read();
                    }

                    if (insertMode)
                    {
                        if (valid)
                        {
                            update.Parameters[0].Value = decimal.Parse(items[2]);
                            update.Parameters[1].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            update.Parameters[0].Value = DBNull.Value;
                            update.Parameters[1].Value = DBNull.Value;
                        }
                        update.Parameters[3].Value = _month.ToString("yyyy-MM-dd HH:mm:ss");
                        update.ExecuteNonQuery();
                    }
                    else
                    {
                        insert.Parameters[1].Value = _month.ToString("yyyy-MM-dd HH:mm:ss");

                        if (valid)
                        {
                            insert.Parameters[2].Value = decimal.Parse(items[2]);
                            insert.Parameters[3].Value = timestamp.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        else
                        {
                            insert.Parameters[2].Value = DBNull.Value;
                            insert.Parameters[3].Value = DBNull.Value;
                        }

                        insert.ExecuteNonQuery();
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The device operations from here to SetPriceDataForEMonitor have empty bodies, so calling
    /// them on this monitor type changes nothing.
    /// </summary>
    public override void SetChargeForEMonitor(DateTime time)
    {
    }

    public override void ResetChargeForEMonitor(DateTime time)
    {
    }

    public override void ResetIntegralityForEMonitor(int dummy)
    {
    }

    public override void SendTimeForEMonitor(DateTime time)
    {
    }

    public override void SetPriceDataForEMonitor(
        decimal price,
        decimal priceA,
        decimal priceB,
        decimal priceC,
        decimal co2)
    {
    }

    /// <summary>
    /// Loads this monitor's PT, CT and pulse settings from config into the dialog, then shows it
    /// modally. If no config row exists, the dialog keeps its own initial values.
    /// </summary>
    public override void ConfigureBasicConfig()
    {
        var dialog = new EMML.UsbBasicConfigDialog();
        dialog.Text = string.Format("{0}の基本設定", this.Name);

        // The read connection is used here, not the write connection that the import opens inside
        // its own using block.
        var conn = EMReadConnection.GetConnection();
        using (var command = conn.CreateCommand() as Finisar.SQLite.SQLiteCommand)
        {
            command.CommandText = "SELECT pt,ct1,puls FROM config WHERE no=?";
            command.CreateAndAddUnnamedParameters();
            command.Parameters[0].Value = this._no;
            using (var reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    dialog.PT = reader.GetInt32(0);
                    dialog.CT = reader.GetInt32(1);
                    dialog.Puls = reader.GetInt32(2);
                }
            }
        }
        dialog.ShowDialog();
    }

    public override void SetLockConfig()
    {
    }

    /// <summary>
    /// Returns a placeholder entry "----" for every 30-minute step from from to to, both ends
    /// included. For example, 10:00 to 11:00 gives three keys: 10:00, 10:30 and 11:00. If from is
    /// later than to, the table is empty.
    /// </summary>
    public override System.Collections.Hashtable
        GetEnergyHalfHourlyData(System.DateTime from, System.DateTime to)
    {
        var data = new System.Collections.Hashtable();
        for (DateTime timestamp = from; timestamp <= to; timestamp = timestamp.AddMinutes(30))
        {
            data[timestamp] = "----";
        }
        return data;
    }

    /// <summary>
    /// Same placeholder table as the half-hourly one, but to is excluded. For example, 10:00 to
    /// 11:00 gives only 10:00 and 10:30.
    /// </summary>
    public override System.Collections.Hashtable
        GetDemandData(System.DateTime from, System.DateTime to)
    {
        var data = new System.Collections.Hashtable();
        for (DateTime timestamp = from; timestamp < to; timestamp = timestamp.AddMinutes(30))
        {
            data[timestamp] = "----";
        }
        return data;
    }

    /// <summary>
    /// Places one placeholder per hour with to excluded. For example, 10:00 to 11:00 gives the
    /// single key 10:00.
    /// </summary>
    public override System.Collections.Hashtable
        GetHourlyTargetRatioData(System.DateTime from, System.DateTime to)
    {
        var data = new System.Collections.Hashtable();
        for (DateTime timestamp = from; timestamp < to; timestamp = timestamp.AddHours(1))
        {
            data[timestamp] = "----";
        }
        return data;
    }
}

}
