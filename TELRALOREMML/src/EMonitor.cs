/*
 * Keeps one monitoring point in step with its row in the SQLite emonitor table, and serves that
 * point's readings, settings and derived totals from other tables keyed by the row number held in
 * _no. The full constructor inserts the row and reads back its number; every later query is
 * filtered on that number. Reads take the shared connection from EMReadConnection without
 * disposing it. Writes open an EMWriteConnection in a using block, often wrapped in a transaction.
 * The protected Calc methods run on a connection the caller supplies, rolling hourly rows into
 * daily zone sums and daily rows into monthly sums, while the two DivideCharge overloads push a
 * monthly charge down the child tree in proportion to energy.
 */
using System.Xml.Serialization;
using Finisar.SQLite;
using System.Data;
using System.Collections;
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;   // C#の正規表現

using TELRALOR.EMML.Node;

namespace TELRALOR.EMML
{
	public abstract class EMonitor : EMNode
	{
		/// <summary>
		/// Backing store for the overridden Address; ChangeName assigns it after the database row
		/// has been updated.
		/// </summary>
		private string _address = null;
		/// <summary>
		/// Row number of this monitor in emonitor, used as the key of almost every query below; it
		/// stays 0 until the constructor's lookup or the No setter assigns it.
		/// </summary>
		protected int _no;
		/// <summary>
		/// Inserts a new emonitor row, then looks up its generated number by type and address
		/// through the Type and Address properties. If several rows share that type and address,
		/// the first one the reader returns supplies _no; if none matches, _no stays 0.
		/// </summary>
		public EMonitor( string type, string name, string address, EMNode parent ) : base( "emonitor", name, type, address, parent )
		{
			using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
			using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
				// データベースに追加
				command.CommandText = "INSERT INTO emonitor(type,address,name) VALUES(?,?,?)";
				// Values are then assigned by position, so their order must follow the order of
				// the ? placeholders in the text.
				command.CreateAndAddUnnamedParameters();
				command.Parameters[ 0 ].Value = type;
				command.Parameters[ 1 ].Value = address;
				command.Parameters[ 2 ].Value = name;
				command.ExecuteNonQuery();
				
				// The old three parameters are cleared so the new parameter set matches the two
				// placeholders of the lookup query.
				command.Parameters.Clear();
				command.CommandText = "SELECT no FROM emonitor WHERE type=? and address=?";
				command.CreateAndAddUnnamedParameters();
				command.Parameters[ 0 ].Value = this.Type;
				command.Parameters[ 1 ].Value = this.Address;
				using ( SQLiteDataReader reader = command.ExecuteReader() )
				{
					// With no matching row the reader returns false and _no keeps its default of
					// 0.
					if ( reader.Read() )
					{
						_no = reader.GetInt32( 0 );
					}
				}
				
			}
		}
		/// <summary>
		/// Performs no database work, so _no is 0 until the No property is assigned.
		/// </summary>
		public EMonitor(){}
		

		public override string Address
		{
			get { return _address; }
			set{ _address = value; }
		}

		public int No
		{
			get{ return _no; }
			set{ _no = value; }
		}

		/// <summary>
		/// Reads the code column of this monitor's row on every access. Returns null when no row
		/// has number _no.
		/// </summary>
		[XmlIgnore]
		public override string ProductCode
		{
			get
			{
				string result = null;
				EMDBConnection conn = EMReadConnection.GetConnection();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					// _no is an int, so formatting it straight into the SQL text yields a plain
					// number, for example "no=12".
					command.CommandText = string.Format( "SELECT code FROM emonitor WHERE no={0}", _no );
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						if ( reader.Read() )
						{
							result = reader.GetString( 0 );
						}
					}
				}
				return result;
			}
		}
		
		/// <summary>
		/// Same pattern as ProductCode, but reads the version column; returns null when the row is
		/// absent.
		/// </summary>
		[XmlIgnore]
		public override string ProductVersion
		{
			get
			{
				string result = null;
				EMDBConnection conn = EMReadConnection.GetConnection();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = string.Format( "SELECT version FROM emonitor WHERE no={0}", _no );
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						if ( reader.Read() )
						{
							result = reader.GetString( 0 );
						}
					}
				}
				return result;
			}
		}
		
		/// <summary>
		/// Reads lastdatetime on every access. Any read failure is swallowed, and like a missing
		/// row it leaves the default DateTime value (midnight, January 1, year 1) as the result.
		/// </summary>
		[XmlIgnore]
		public override System.DateTime LastDataTime
		{
			get
			{
				DateTime result = new DateTime();
				EMDBConnection conn = EMReadConnection.GetConnection();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = string.Format( "SELECT lastdatetime FROM emonitor WHERE no={0}", _no );
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						try
						{
							if ( reader.Read() )
							{
								result = reader.GetDateTime( 0 );
							}
						}
						catch{}
					}
				}
				return result;
			}
		}
		
		/// <summary>
		/// Returns the filter used by RemoveNode's DELETE; for _no = 7 it yields "no=7".
		/// </summary>
		internal override string GetWherePhrase()
		{
			return string.Format( "no={0}", _no );
		}
		
		
		/// <summary>
		/// Updates name and address in the database first and then in memory, so the in-memory
		/// values change only after ExecuteNonQuery returns without throwing. Listeners are told
		/// about the change through OnUpdate with the parent node.
		/// </summary>
		public override void ChangeName( string name, string address )
		{
			using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
			using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
				// データベースに追加
				command.CommandText = "UPDATE emonitor SET name=?,address=? WHERE no=?";
				command.CreateAndAddUnnamedParameters();
				command.Parameters[ 0 ].Value = name;
				command.Parameters[ 1 ].Value = address;
				command.Parameters[ 2 ].Value = _no;
				command.ExecuteNonQuery();
			}
			this.Name = name;
			this.Address = address;
			OnUpdate( new NodeEventArgs( this.Parent, null ) );
		}
		
		/// <summary>
		/// Runs the base removal first, then deletes this monitor's emonitor row inside a
		/// transaction on the write connection.
		/// </summary>
		public override void RemoveNode()
		{
			base.RemoveNode();
			using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
			{
				SQLiteTransaction tran = conn.BeginTransaction() as SQLiteTransaction;
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = string.Format( "DELETE FROM emonitor WHERE {0};", this.GetWherePhrase() );
					command.ExecuteNonQuery();
				}
				tran.Commit();
			}
		}
		
		/// <summary>
		/// Returns an empty table when instantaneous has no row for this monitor. The two try
		/// blocks are independent, so the current value can be stored even when the peak columns
		/// fail to read. Inside the second block the peak value is stored before the peak time is
		/// read, so a failed time read still leaves the peak in the table.
		/// </summary>
		public override Hashtable GetInstantaneousData()
		{
			Hashtable result = new Hashtable();
			EMDBConnection conn = EMReadConnection.GetConnection();
			using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
				command.CommandText = "SELECT power,powerpeek,powertime FROM instantaneous WHERE no=?";
				command.CreateAndAddUnnamedParameters();
				command.Parameters[ 0 ].Value = _no;
				using ( SQLiteDataReader reader = command.ExecuteReader() )
				{
					if ( reader.Read() )
					{
						try { result[ "現在値" ] = reader.GetDecimal( 0 ); }
						catch{}
						try {
							result[ "最大値" ] = reader.GetDecimal( 1 );
							result[ "最大値時刻" ] = reader.GetDateTime( 2 );
						}
						catch{}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds one pair of entries per monthly row in the inclusive range from..to. The times
		/// are passed as "yyyy-MM-dd HH:mm:ss" text, which sorts the same way as the times
		/// themselves. Each entry key is a DateTimeWithDemand made from the row's month time
		/// together with either PEEK (the value is the demand peak) or TIME (the value is the time
		/// of that peak).
		/// </summary>
		public override Hashtable GetDemandMonthlyData( System.DateTime from, System.DateTime to )
		{
			Hashtable result = new Hashtable();
			EMDBConnection conn = EMReadConnection.GetConnection();
			using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
				command.CommandText = "SELECT time,demandpeek,demandtime FROM monthly WHERE no=? AND time>=? AND time<=?";
				command.CreateAndAddUnnamedParameters();
				command.Parameters[ 0 ].Value = _no;
				command.Parameters[ 1 ].Value = from.ToString( "yyyy-MM-dd HH:mm:ss" );
				command.Parameters[ 2 ].Value = to.ToString( "yyyy-MM-dd HH:mm:ss" );
				using ( SQLiteDataReader reader = command.ExecuteReader() )
				{
					while ( reader.Read() )
					{
						try
						{
							DateTime time = reader.GetDateTime( 0 );
							// If time or demandpeek cannot be read, the outer catch skips the
							// whole row, so no TIME entry is stored without its PEEK.
							result[ new DateTimeWithDemand( time, DateTimeWithDemand.Field.PEEK ) ] = reader.GetDecimal( 1 );
							try
							{
								result[ new DateTimeWithDemand( time, DateTimeWithDemand.Field.TIME ) ] = reader.GetDateTime( 2 );
							}
							catch
							{
								// Fallback when demandtime cannot be read as a DateTime: the raw
								// text has its dashes replaced by slashes and its last three
								// characters removed. For example "yyyy-MM-dd HH:mm:ss" becomes
								// "yyyy/MM/dd HH:mm".
								string str = Regex.Replace( reader.GetString( 2 ), "-", "/" );
								str = str.Remove( str.Length-3, 3 );
								result[ new DateTimeWithDemand( time, DateTimeWithDemand.Field.TIME ) ] = str;
							}
						}
						catch{}
					}
				}
			}
			return result;
		}

		
		/// <summary>
		/// Stores the charge for month time on this monitor, then splits it among the children.
		/// Flag 0 marks a type "U" monitor and flag 1 any other type. The monthly row is updated
		/// when it exists and inserted when the update touches no row. After that, this monitor's
		/// energy for the month is read and handed to each child's four-argument DivideCharge,
		/// which works on the same write connection.
		/// </summary>
		public override void DivideCharge( System.DateTime time, decimal charge )
		{
			StringBuilder sqlcmd = new StringBuilder();
			if( this.Type == "U" )
			{
				sqlcmd.Append( "UPDATE monthly SET charge=?,flags=0 WHERE no=? AND time=?" );
			}
			else
			{
				sqlcmd.Append( "UPDATE monthly SET charge=?,flags=1 WHERE no=? AND time=?" );
			}
			using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
			{
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = sqlcmd.ToString();
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = charge;
					command.Parameters[ 1 ].Value = _no;
					command.Parameters[ 2 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
					// ExecuteNonQuery returns the number of affected rows; 0 means there is no
					// monthly row for this month yet, so one is inserted instead.
					if ( command.ExecuteNonQuery() == 0 )
					{
						command.Parameters.Clear();
						
						command.CommandText = "INSERT INTO monthly(no,time,charge,flags) VALUES(?,?,?,?);";
						command.CreateAndAddUnnamedParameters();
						command.Parameters[ 0 ].Value = _no;
						command.Parameters[ 1 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
						command.Parameters[ 2 ].Value = charge;
						command.Parameters[ 3 ].Value = (this.Type == "U")?0:1;
						command.ExecuteNonQuery();
					}
				}
				{
					// Looks up this monitor's energy for the single month time; the Hashtable is
					// indexed by that same DateTime.
					Hashtable monthly = this.GetEnergyMonthlyData( time, time );
					// Children are only charged when an energy value exists for the month;
					// otherwise the charge stays on this monitor alone.
					if( monthly[ time ] != null )
					{
						foreach ( EMNode node in this.Children )
						{
							node.DivideCharge( conn, time, (decimal)monthly[ time ], charge );
						}
					}
				}
			}
			OnUpdate( new NodeEventArgs( this.Parent, null ) );
		}
		
		
		/// <summary>
		/// Child side of the split. The share is charge × (own energy ÷ parent energy), rounded by
		/// EMNode.ToHalfAjust with argument 1. For example, a parent charge of 1000 with parent
		/// energy 400 and own energy 100 gives 250. The share is written with flag 2 for type "U"
		/// and flag 3 otherwise, then passed on to this node's own children together with this
		/// node's energy. Any exception skips the write, the recursion and OnUpdate together, for
		/// example a parent energy of 0, which makes the decimal division throw.
		/// </summary>
		public override void DivideCharge( IDbConnection conn, System.DateTime time, decimal energy, decimal charge )
		{
			Hashtable monthly = this.GetEnergyMonthlyData( time, time );
			try
			{
				// Convert.ToDecimal turns a missing (null) entry into 0, so a child with no energy
				// for the month receives a share of 0.
				decimal divide = charge * ( Convert.ToDecimal( monthly[ time ] ) / energy );
				charge = (decimal)EMNode.ToHalfAjust( Convert.ToDouble( divide ), 1 );
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "SELECT flags,charge FROM monthly WHERE no=? AND time=?;";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					command.Parameters[ 1 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						// The reader is closed before the same command is given new text and
						// parameters for the update.
						reader.Close();
						command.Parameters.Clear();
						command.CommandText = "UPDATE monthly SET charge=?,flags=? WHERE no=? AND time=?;";
						command.CreateAndAddUnnamedParameters();
						command.Parameters[ 0 ].Value = charge;
						command.Parameters[ 1 ].Value = (this.Type == "U")?2:3;
						command.Parameters[ 2 ].Value = _no;
						command.Parameters[ 3 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
						// As in the top-level overload, an update that touches no row falls back
						// to inserting the monthly row.
						if ( command.ExecuteNonQuery() == 0 )
						{
							command.Parameters.Clear();
							
							command.CommandText = "INSERT INTO monthly(no,time,charge,flags) VALUES(?,?,?,?);";
							command.CreateAndAddUnnamedParameters();
							command.Parameters[ 0 ].Value = _no;
							command.Parameters[ 1 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
							command.Parameters[ 2 ].Value = charge;
							command.Parameters[ 3 ].Value = (this.Type == "U")?2:3;
							command.ExecuteNonQuery();
						}
					}
				}
				foreach ( EMNode node in _children )
				{
					// Each grandchild is split against this node's energy and this node's rounded
					// share, so rounding is applied again at every level of the tree.
					node.DivideCharge( conn, time, (decimal)monthly[ time ], charge );
				}
				OnUpdate( new NodeEventArgs( this.Parent, null, false ) );
			}
			catch( System.Exception ){}
		}

		/// <summary>
		/// 日ごとの時間帯ごとの使用料の計算・登録処理。
		/// </summary>
		protected void CalcDailyZoneData( IDbConnection conn, DateTime from, DateTime to )
		{
			Hashtable dailyData = new Hashtable();
			
			//休日リスト作成
			int num = (this._children.Count + 1);
			// Starts with room for 30 holiday entries per meter in this subtree; the array grows
			// when more entries are read.
			string[] Arrholiday = new string[num * 30];
			string[] holi;

			bool flag = false;
			int cnt = 0 ,icnt=0;
			
			using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
				// The join on (no, hour) multiplies each hour's energy by that hour's zone
				// weights. Columns 2 to 5 therefore hold the zone A, B and C sums and the plain
				// total for one day, keyed by the start of that day.
				command.CommandText = "SELECT no,datetime(time,'start of day'),sum(energy*zoneA),sum(energy*zoneB),sum(energy*zoneC),sum(energy) FROM hourly,timezone USING(no,hour) WHERE no=? AND time>=datetime(?,'start of day') AND time<datetime(?,'+1 days','start of day') GROUP BY no,year,month,day;";
				command.CreateAndAddUnnamedParameters();
				command.Parameters[ 0 ].Value = _no;
				command.Parameters[ 1 ].Value = from.ToString( "yyyy-MM-dd HH:mm:ss" );
				command.Parameters[ 2 ].Value = to.ToString( "yyyy-MM-dd HH:mm:ss" );
				using ( SQLiteDataReader reader = command.ExecuteReader() )
				{
					while ( reader.Read() )
					{
						// The array holds zone A, zone B, zone C and the total in that order; a
						// column that fails to read keeps 0.
						decimal[] data = new decimal[4];
						for ( int i=0; i<4; i++ )
						{
							try { data[ i ] = reader.GetDecimal( i+2 ); } catch( Exception ){}
						}
						if( data == null )
						{
							dailyData[ reader.GetDecimal( 1 ) ] = "";
						}
						else
						{
							dailyData[ reader.GetDateTime( 1 ) ] = data;
						}			
					}
				}
			}
			using ( SQLiteCommand Holicommand = conn.CreateCommand() as SQLiteCommand )
			{
				// Moves the holiday search back to the first of from's month. For example, from on
				// the 15th gives fday 14, and AddDays(-14) lands on the 1st.
				double fday = from.Day -1;
				if( fday <0 ) fday =0;

				StringBuilder sqlcmd = new StringBuilder();
				sqlcmd.Append( "SELECT");
				sqlcmd.Append( " no"	);
				sqlcmd.Append( ", time" );
				sqlcmd.Append( ", hno" );
				sqlcmd.Append( ", day" );
				sqlcmd.Append( ", year" );
				sqlcmd.Append( ", month" );
				sqlcmd.Append( " FROM holiday" );			// 休日情報テーブル
				// Rows with day 0 are excluded, so only holiday entries that carry a value are
				// read.
				sqlcmd.Append( " WHERE day <> 0" );
				sqlcmd.Append( "   AND no =?" );
				sqlcmd.Append( "   AND time>=? AND time<=?" );
				sqlcmd.Append( " ORDER BY no, hno" );
				Holicommand.CommandText = sqlcmd.ToString();
				Holicommand.CreateAndAddUnnamedParameters();
				Holicommand.Parameters[ 0 ].Value = _no;
				Holicommand.Parameters[ 1 ].Value = from.AddDays( -fday ).ToString( "yyyy-MM-dd HH:mm:ss" );
				Holicommand.Parameters[ 2 ].Value = to.ToString( "yyyy-MM-dd HH:mm:ss" );
				
					using ( SQLiteDataReader reader1 = Holicommand.ExecuteReader() )
					{
						int j;
						string[] Strholi;
						while ( reader1.Read() )
						{
							// An hno of 0 means day holds a weekday rule code, which MonthHoliday
							// expands into that month's matching day numbers. Any other hno means
							// day is itself the day of the month.
							if( reader1["hno"].ToString() == "0")
							{
								Strholi = this.MonthHoliday( int.Parse(reader1["year"].ToString()),int.Parse(reader1["month"].ToString()),int.Parse(reader1["day"].ToString()) );
								// Enlarges the array before writing so that the slots icnt to
								// icnt+Length-1 exist. For example, 8 days returned at icnt 0 fill
								// slots 0 to 7 and leave cnt at 8.
								Arrholiday = GrowHoliday( Arrholiday, icnt + Strholi.Length );
								for(j =0; j<Strholi.Length; j++)
								{
									// Each entry has the form "no|year/month/day", which the
									// matching loop below splits on the pipe.
									Arrholiday[ j+icnt ] = reader1["no"].ToString() + "|" + reader1["year"] + "/" + reader1["month"] + "/" +  Strholi[j];
									cnt++;
								}
							}else{
								Arrholiday = GrowHoliday( Arrholiday, cnt + 1 );
								Arrholiday[ cnt ] = reader1["no"].ToString() + "|" + reader1["year"] + "/" + reader1["month"] + "/" + reader1["day"];
                            	cnt ++;
							}
							// Keeps icnt equal to cnt, so the next row's entries are appended
							// right after the ones already stored.
							icnt = cnt;
						}
					}
				}
			using ( SQLiteCommand wcommand = conn.CreateCommand() as SQLiteCommand )
			{
				wcommand.CommandText = "UPDATE daily SET energyA=?,energyB=?,energyC=? WHERE no=? AND time=?";
				wcommand.CreateAndAddUnnamedParameters();
				// The monitor number is set once; only the zone values and the time change on each
				// pass of the loop.
				wcommand.Parameters[ 3 ].Value = _no;
				foreach ( DateTime time in dailyData.Keys )
				{
					flag = false;
					// Entries are stored contiguously from index 0, so the first null slot marks
					// the end of the list. A day counts as a holiday when an entry's number equals
					// _no and its parsed date equals the day key, which is midnight.
					for( int i=0; i<Arrholiday.Length; i++)
					{
						if( Arrholiday[i] == null) break;
						if( Arrholiday[i] != null )
						{
							holi = Arrholiday[i].Split( '|' );
							if( int.Parse(holi[0]) == _no  && DateTime.Parse(holi[1]) == time )
							{
								flag = true;
								break;
							}
						}
					}
					decimal[] data = dailyData[ time ] as decimal[];
					if( flag)
					{
						// On a holiday the whole day's total goes into energyA, and energyB and
						// energyC are set to empty strings.
						wcommand.Parameters[ 0 ].Value = data[3];
						wcommand.Parameters[ 1 ].Value = "";
						wcommand.Parameters[ 2 ].Value = "";
					}
					else
					{
						wcommand.Parameters[ 0 ].Value = data[ 0 ];
						wcommand.Parameters[ 1 ].Value = data[ 1 ];
						wcommand.Parameters[ 2 ].Value = data[ 2 ];
					}
					wcommand.Parameters[ 4 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
					wcommand.ExecuteNonQuery();
				}
				
			}
		}
		
		/// <summary>
		/// Returns arr unchanged when it already has needed slots; otherwise returns a copy with at
		/// least double the length. For example, length 60 with needed 61 gives 120, and needed 200
		/// gives 200.
		/// </summary>
		private static string[] GrowHoliday( string[] arr, int needed )
		{
			if( needed <= arr.Length ) return arr;
			string[] grown = new string[ Math.Max( needed, arr.Length * 2 ) ];
			arr.CopyTo( grown, 0 );
			return grown;
		}

		/// <summary>
		/// Lists the day numbers of one month that match a weekday rule code. Code 1 selects
		/// Saturdays, code 2 Sundays and code 3 both; any other code selects nothing. For example,
		/// in a month that starts on a Saturday, code 1 yields "1","8","15","22","29". Days are
		/// collected as ",d" pieces, and the leading comma is removed before the text is split.
		/// </summary>
		private string[] MonthHoliday( int year ,int month ,int day )
		{
			DateTime dt = DateTime.Parse( year.ToString() + "/" + month.ToString() + "/01");
			DateTime dth = new DateTime();
			StringBuilder sb = new StringBuilder();
			int num;
			int me2;
			for( me2=0 ; me2 < DateTime.DaysInMonth( dt.Year,dt.Month) ; me2++ )
			{
				dth = dt.AddDays( me2 );
				// GetHashCode on the DayOfWeek enum returns its numeric value, so Sunday is 0 and
				// Saturday is 6.
				num = dth.DayOfWeek.GetHashCode();
				switch(day)
				{
					case 1:
						if( num == 6 ) sb.Append( "," + dth.Day.ToString() );
						break;
					case 2:
						if( num == 0 ) sb.Append( "," + dth.Day.ToString() );
						break;
					case 3:
						if( num == 0 || num == 6 ) sb.Append( "," + dth.Day.ToString() );
						break;
				}
			}
			return sb.ToString().Remove(0,1).Split( ',' );
		}
	
		/// <summary>
		/// 月ごとの時間帯ごとの使用量の計算・登録処理。
		/// </summary>
		protected void CalcMonthlyZoneData( IDbConnection conn, DateTime from, DateTime to )
		{
			Hashtable result = new Hashtable();
			using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
				// The range starts at the first day of from's month and stops before the first day
				// of the month after to, so whole months are always summed.
				command.CommandText = "SELECT no,datetime(time,'start of month'),sum(energyA),sum(energyB),sum(energyC) FROM daily WHERE no=? AND time>=datetime(?,'start of month') AND time<datetime(?,'+1 months','start of month') GROUP BY no,year,month;";
				command.CreateAndAddUnnamedParameters();
				command.Parameters[ 0 ].Value = _no;
				command.Parameters[ 1 ].Value = from.ToString( "yyyy-MM-dd HH:mm:ss" );
				command.Parameters[ 2 ].Value = to.ToString( "yyyy-MM-dd HH:mm:ss" );
				using ( SQLiteDataReader reader = command.ExecuteReader() )
				{
					while ( reader.Read() )
					{
						decimal[] data = new decimal[3];
						for ( int i=0; i<3; i++ )
						{
							// A sum that cannot be read as decimal, for example a NULL when a
							// month has no values, stays 0.
							try { data[ i ] = reader.GetDecimal( i+2 ); } catch( Exception ){}
						}
						result[ reader.GetDateTime( 1 ) ] = data;
					}
				}
			}
			
			using ( SQLiteCommand wcommand = conn.CreateCommand() as SQLiteCommand )
			{
				wcommand.CommandText = "UPDATE monthly SET energyA=?,energyB=?,energyC=? WHERE no=? AND time=?;";
				wcommand.CreateAndAddUnnamedParameters();
				wcommand.Parameters[ 3 ].Value = _no;
				foreach ( DateTime time in result.Keys )
				{
					decimal[] data = result[ time ] as decimal[];
					
					wcommand.Parameters[ 0 ].Value = data[ 0 ];
					wcommand.Parameters[ 1 ].Value = data[ 1 ];
					wcommand.Parameters[ 2 ].Value = data[ 2 ];
					wcommand.Parameters[ 4 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
					wcommand.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// 月ごとのエネルギー量の計算・登録処理。
		/// </summary>
		protected void CalcMonthlyData( IDbConnection conn, DateTime from, DateTime to )
		{
			Hashtable result = new Hashtable();
			TELRALOR.EMML.Node.EndDaySettings endDaySettings = ( this.Root as EMRootGroup ).EndDaySettings;
			
			
			DateTime tor  = new DateTime();
			DateTime tof  = new DateTime();
	    	using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
					StringBuilder sqlcmd2 = new StringBuilder();			
					  // Finds the earliest and latest daily times for this monitor; they bound the
					  // aggregation query below.
					  sqlcmd2.Append("SELECT MIN(time) as mintime , MAX(time) as maxtime FROM daily WHERE no = ?" );
					  command.CommandText = sqlcmd2.ToString();
					  command.CreateAndAddUnnamedParameters();
					  command.Parameters[ 0 ].Value = _no;
					  using(  SQLiteDataReader reader = command.ExecuteReader())
					  {
						  while (reader.Read() )
						  {
						  	tor = reader.GetDateTime(0);
						  	tof = reader.GetDateTime(1);
						  }
					  }
			}
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
				StringBuilder sqlcmd = new StringBuilder();
				sqlcmd.Append( "SELECT " );
				sqlcmd.Append( "no," );
				// Rebuilds the month key as "year-MM-01 00:00:00" with a zero-padded month. For
				// month 4 the text '04' has length(month) 1, so substr from 1 for 2 gives "04".
				// For month 12 the text '012' with a start of 2 gives "12".
				sqlcmd.Append( "year||'-'||substr('0'||month,length(month),2)||'-01 00:00:00'," );
				sqlcmd.Append( "CAST(sum(energy) as REAL)," );
				sqlcmd.Append( "CAST(sum(energyA) as REAL)," );
				sqlcmd.Append( "CAST(sum(energyB) as REAL)," );
				sqlcmd.Append( "CAST(sum(energyC) as REAL) " );
				sqlcmd.Append( "FROM " );
				sqlcmd.Append( "( " );
				sqlcmd.Append( "SELECT " );
				sqlcmd.Append( "no," );
				sqlcmd.Append( "time," );
				sqlcmd.Append( "energy," );
				sqlcmd.Append( "energyA," );
				sqlcmd.Append( "energyB," );
				sqlcmd.Append( "energyC," );
				if ( endDaySettings.AsThisMonth )
				{
					// Under AsThisMonth the shifted month can reach 13, which wraps to January of
					// the next year.
					sqlcmd.Append( "			case when month=13 then year+1 else year end as year,");
					sqlcmd.Append( "			case when month=13 then 1 else month end as month");
				}
				else
				{
					// Otherwise the shifted month can reach 0, which wraps to December of the
					// previous year.
					sqlcmd.Append( "			case when month=0 then year-1 else year end as year,");
					sqlcmd.Append( "			case when month=0 then 12 else month end as month");
				}
				sqlcmd.Append( "		FROM ");
				sqlcmd.Append( "			(");
				sqlcmd.Append( "				SELECT " );
				sqlcmd.Append( "					no,");
				sqlcmd.Append( "					time,");
				sqlcmd.Append( "					energy," );
				sqlcmd.Append( "					energyA,");
				sqlcmd.Append( "					energyB,");
				sqlcmd.Append( "					energyC,");
				sqlcmd.Append( "					year,");
				if ( endDaySettings.AsThisMonth )
				{
					// Days after the end day move to the next month. With EndDay 20, the 25th of
					// March counts toward April, while the 20th stays in March.
					sqlcmd.Append( "					month+((strftime('%d',time)+0)>?+0) as month" );
				}
				else
				{
					// Days on or before the end day move back to the previous month. With EndDay
					// 20, the 10th of March counts toward February, while the 21st stays in March.
					sqlcmd.Append( "					month-((strftime('%d',time)+0)<=?+0) as month" );
				}
				sqlcmd.Append( "				FROM ");
				sqlcmd.Append( "					daily");
				sqlcmd.Append( "				WHERE");
				sqlcmd.Append( "					no=?");
				sqlcmd.Append( "				AND");
				sqlcmd.Append( "					time>=?");
				sqlcmd.Append( "				AND ");
				sqlcmd.Append( "					time<datetime(?,'+1 months','start of month')");
				sqlcmd.Append( "			)");
				sqlcmd.Append( "	)");
				sqlcmd.Append( "GROUP BY ");
				sqlcmd.Append( "	no,");
				sqlcmd.Append( "	year,");
				sqlcmd.Append( "	month;" );
				
				
				command.CommandText = sqlcmd.ToString();
				command.CreateAndAddUnnamedParameters();
				// The EndDay placeholder comes first in the SQL text because it sits in the
				// innermost select, so it takes parameter 0, followed by the monitor number and
				// the two bounds.
				command.Parameters[ 0 ].Value = endDaySettings.EndDay;
				command.Parameters[ 1 ].Value = _no;
				command.Parameters[ 2 ].Value = tor.ToString( "yyyy-MM-dd" );
				command.Parameters[ 3 ].Value = tof.ToString( "yyyy-MM-dd" );
				using ( SQLiteDataReader reader = command.ExecuteReader() )
				{
					while ( reader.Read() )
					{
						// The values are stored in column order: total, zone A, zone B, zone C.
						decimal[] data = new decimal[4];
						for ( int i=0; i<4; i++ )
						{
							try { data[ i ] = reader.GetDecimal( i+2 ); } catch( Exception ){}
						}
						result[ reader.GetDateTime( 1 ) ] = data;
					}
				}
			}
			
			using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			using ( SQLiteCommand wcommand = conn.CreateCommand() as SQLiteCommand )
			using ( SQLiteCommand rcommand = conn.CreateCommand() as SQLiteCommand )
			{
				rcommand.CommandText = "SELECT * FROM monthly WHERE no=? AND time=?";
				wcommand.CommandText = "UPDATE monthly SET energy2=?,energy2A=?,energy2B=?,energy2C=? WHERE no=? AND time=?;";
				command.CommandText = "INSERT INTO monthly(no,time,energy2,energy2A,energy2B,energy2C) VALUES(?,?,?,?,?,?)";
				rcommand.CreateAndAddUnnamedParameters();
				wcommand.CreateAndAddUnnamedParameters();
				command.CreateAndAddUnnamedParameters();
				rcommand.Parameters[ 0 ].Value = _no;
				wcommand.Parameters[ 4 ].Value = _no;
				foreach ( DateTime time in result.Keys )
				{
					// A SELECT decides for each month between updating the existing row and
					// inserting a new one.
					rcommand.Parameters[ 1 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
					bool exists;
					using ( SQLiteDataReader reader = rcommand.ExecuteReader() )
					{
						exists = reader.Read();
					}
					
					decimal[] data = result[ time ] as decimal[];
					if ( exists )
					{
						wcommand.Parameters[ 0 ].Value = data[ 0 ];
						wcommand.Parameters[ 1 ].Value = data[ 1 ];
						wcommand.Parameters[ 2 ].Value = data[ 2 ];
						wcommand.Parameters[ 3 ].Value = data[ 3 ];
						wcommand.Parameters[ 5 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
						wcommand.ExecuteNonQuery();
					}
					else
					{
						command.Parameters[ 0 ].Value = _no;
						command.Parameters[ 1 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
						command.Parameters[ 2 ].Value = data[ 0 ];
						command.Parameters[ 3 ].Value = data[ 1 ];
						command.Parameters[ 4 ].Value = data[ 2 ];
						command.Parameters[ 5 ].Value = data[ 3 ];
						command.ExecuteNonQuery();
					}
				}
			}
		}



		/// <summary>
		/// Getter returns null when config has no row for this monitor. If a later column fails to
		/// read, the partly filled result is still returned.
		/// </summary>
		[XmlIgnore]
		public override BasicConfigData BasicConfig
		{
			get
			{
				BasicConfigData result = new BasicConfigData();
				
				EMDBConnection conn = EMReadConnection.GetConnection();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "SELECT no,pt,ct1,ct2,puls FROM config WHERE no=?";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						try
						{
							if ( !reader.Read() )
							{
								return null;
							}
							result.PT = reader.GetInt32( 1 );
							result.CT1 = reader.GetInt32( 2 );
							result.CT2 = reader.GetInt32( 3 );
							result.Puls = reader.GetInt32( 4 );
						}
						catch{}
					}
				}
				
				return result;
			}
			// Updates the existing config row only. Any failure while assigning or executing is
			// swallowed, and the transaction is committed anyway.
			set
			{
				using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
				{
					IDbTransaction tran = conn.BeginTransaction();
					using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
					{
						command.CommandText = "UPDATE config SET pt=?,ct1=?,ct2=?,puls=? WHERE no=?";
						command.CreateAndAddUnnamedParameters();
						command.Parameters[ 4 ].Value = _no;
						
						try
						{
							command.Parameters[ 0 ].Value = value.PT;
							command.Parameters[ 1 ].Value = value.CT1;
							command.Parameters[ 2 ].Value = value.CT2;
							command.Parameters[ 3 ].Value = value.Puls;
							command.ExecuteNonQuery();
						}
						catch{}
					}
					tran.Commit();
				}
			}
		}
		
		/// <summary>
		/// The getter maps integer hours to targets and adds two fixed text keys for the demand
		/// target and the report flag from instantaneous.
		/// </summary>
		[XmlIgnore]
		public override Hashtable HourlyTargetData
		{
			get
			{
				Hashtable result = new Hashtable();
				
				EMDBConnection conn = EMReadConnection.GetConnection();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "SELECT hour,target FROM hourly_target WHERE no=?";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						while ( reader.Read() )
						{
							try { result[ reader.GetInt32( 0 ) ] = reader.GetDecimal( 1 ); }
							catch{}
						}
					}
				}
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "SELECT demandtarget,demandreport FROM instantaneous WHERE no=?";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						if ( reader.Read() )
						{
							try {
								result[ "デマンド目標" ] = reader.GetDecimal( 0 );
								result[ "デマンド警報\n出力報告" ] = reader.GetInt32( 1 );
							}
							catch{}
						}
					}
				}
				
				return result;
			}
			// The setter expects a different key layout. Keys 3 to 26 hold the targets for hours 0
			// to 23 (hour = key − 3), key 1 holds the demand target and key 2 a bool report flag.
			// A missing or failing hour is skipped without stopping the loop.
			set
			{
				using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
				{
					IDbTransaction tran = conn.BeginTransaction();
					using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
					{
						command.CommandText = "UPDATE hourly_target SET target=? WHERE no=? AND hour=?";
						command.CreateAndAddUnnamedParameters();
						command.Parameters[ 1 ].Value = _no;
						
						for ( int i=3; i<27; i++ )
						{
							try {
								command.Parameters[ 0 ].Value = value[ i ];
								command.Parameters[ 2 ].Value = i - 3;
								command.ExecuteNonQuery();
							}
							catch{}
						}
					}
					using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
					{
						command.CommandText = "UPDATE instantaneous SET demandtarget=?,demandreport=? WHERE no=?";
						command.CreateAndAddUnnamedParameters();
						command.Parameters[ 0 ].Value = value[ 1 ];
						// Monitors of type "U" or "G" always store a report flag of 0, and
						// value[2] is not read for them.
						if ( this.Type == "U" || this.Type == "G" )
						{
							command.Parameters[ 1 ].Value = 0;
						}
						else
						{
							command.Parameters[ 1 ].Value = ((bool)value[ 2 ])?1:0;
						}
						command.Parameters[ 2 ].Value  = _no;
						command.ExecuteNonQuery();
					}
					tran.Commit();
				}
			}
		}
		
		/// <summary>
		/// Both accessors use keys 1 to 12 for the months in monthly_target; the setter updates
		/// existing rows only and skips failing months.
		/// </summary>
		[XmlIgnore]
		public override Hashtable MonthlyTargetData
		{
			get
			{
				Hashtable result = new Hashtable();
				EMDBConnection conn = EMReadConnection.GetConnection();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "SELECT month,target FROM monthly_target WHERE no=?";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						while ( reader.Read() )
						{
							try { result[ reader.GetInt32( 0 ) ] = reader.GetDecimal( 1 ); }
							catch{}
						}
					}
				}
				return result;
			}
			set
			{
				using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
				{
					IDbTransaction tran = conn.BeginTransaction();
					using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
					{
						command.CommandText = "UPDATE monthly_target SET target=? WHERE no=? AND month=?";
						command.CreateAndAddUnnamedParameters();
						command.Parameters[ 1 ].Value = _no;
						
						for ( int i=1; i<13; i++ )
						{
							try {
								command.Parameters[ 0 ].Value = value[ i ];
								command.Parameters[ 2 ].Value = i;
								command.ExecuteNonQuery();
							}
							catch{}
						}
					}
					tran.Commit();
				}
			}
		}
		
		/// <summary>
		/// Same layout as MonthlyTargetData, but reads and writes the workday column of
		/// monthly_target.
		/// </summary>
		[XmlIgnore]
		public override Hashtable WorkdayData
		{
			get
			{
				Hashtable result = new Hashtable();
				EMDBConnection conn = EMReadConnection.GetConnection();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "SELECT month,workday FROM monthly_target WHERE no=?";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						while ( reader.Read() )
						{
							try { result[ reader.GetInt32( 0 ) ] = reader.GetDecimal( 1 ); }
							catch{}
						}
					}
				}
				return result;
			}
			set
			{
				using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
				{
					IDbTransaction tran = conn.BeginTransaction();
					using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
					{
						command.CommandText = "UPDATE monthly_target SET workday=? WHERE no=? AND month=?";
						command.CreateAndAddUnnamedParameters();
						command.Parameters[ 1 ].Value = _no;
						
						for ( int i=1; i<13; i++ )
						{
							try {
								command.Parameters[ 0 ].Value = value[ i ];
								command.Parameters[ 2 ].Value = i;
								command.ExecuteNonQuery();
							}
							catch{}
						}
					}
					tran.Commit();
				}
			}
		}
		
		/// <summary>
		/// The getter fills a 3×24 grid of zone by hour. Hours without a row stay 0, and a row with
		/// an hour outside 0 to 23 throws inside the try and is skipped.
		/// </summary>
		[XmlIgnore]
		public override TimeZoneConfig TimeZoneData
		{
			get
			{
				int[,] temp = new int[3,24];
				
				EMDBConnection conn = EMReadConnection.GetConnection();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "SELECT hour,zoneA,zoneB,zoneC FROM timezone WHERE no=?";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					using ( SQLiteDataReader reader = command.ExecuteReader() )
					{
						while ( reader.Read() )
						{
							try
							{
								int hour = reader.GetInt32( 0 );
								for ( int i=0; i<3; i++ )
								{
									temp[ i, hour ] = reader.GetInt32( i+1 );
								}
							}
							catch{}
						}
					}
				}
				
				TimeZoneConfig result = new TimeZoneConfig();
				result.FromZoneData( temp );
				return result;
			}
			// Writes all 24 hours in one transaction. Parameter j (0 to 2) receives zone j of hour
			// i, matching the order of the zoneA, zoneB and zoneC placeholders.
			set
			{
				using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
				{
					int[,] temp = value.ToZoneData();
					IDbTransaction tran = conn.BeginTransaction();
					using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
					{
						command.CommandText = "UPDATE timezone SET zoneA=?,zoneB=?,zoneC=? WHERE no=? AND hour=?;";
						command.CreateAndAddUnnamedParameters();
						command.Parameters[ 3 ].Value = _no;
						
						for ( int i=0; i<24; i++ )
						{
							command.Parameters[ 4 ].Value = i;
							for ( int j=0; j<3; j++ )
							{
								command.Parameters[ j ].Value = temp[ j, i ];
							}
							command.ExecuteNonQuery();
						}
					}
					tran.Commit();
				}
			}
		}
		
		/// <summary>
		/// Groups holiday rows in the half-open range [from, to) by their time into HolidayConfig
		/// objects indexed by hno. Then, stepping one month at a time from from, adds an empty
		/// config for every month that has none. For example, from January 1 to April 1 guarantees
		/// entries for January, February and March.
		/// </summary>
		public override Hashtable GetHolidayData( System.DateTime from, System.DateTime to )
		{
			Hashtable data = new Hashtable();
			EMDBConnection conn = EMReadConnection.GetConnection();
			using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
			{
				command.CommandText = "SELECT time,hno,day FROM holiday WHERE no=? AND time>=? AND time<?";
				command.CreateAndAddUnnamedParameters();
				command.Parameters[ 0 ].Value = _no;
				command.Parameters[ 1 ].Value = from.ToString( "yyyy-MM-dd HH:mm:ss" );
				command.Parameters[ 2 ].Value = to.ToString( "yyyy-MM-dd HH:mm:ss" );
				using ( SQLiteDataReader reader = command.ExecuteReader() )
				{
					while ( reader.Read() )
					{
						try
						{
							DateTime time = reader.GetDateTime( 0 );
							int hno = reader.GetInt32( 1 );
							if ( data[ time ] == null )
							{
								HolidayConfig myholiday = new HolidayConfig();
								myholiday.YearMonth = time;
								data[ time ] = myholiday;
							}
							HolidayConfig holiday = data[ time ] as HolidayConfig;
							holiday[ hno ] = reader.GetInt32( 2 );
						}
						catch{}
					}
				}
			}
			for ( DateTime i=from; i<to; i=i.AddMonths(1) )
			{
				if ( data[ i ] == null )
				{
					HolidayConfig holiday = new HolidayConfig();
					holiday.YearMonth = i;
					data[ i ] = holiday;
				}
			}
			return data;
		}
		
		/// <summary>
		/// Writes hno 0 to 5 of every config in data inside one transaction. Each slot is checked
		/// with a SELECT and then updated or inserted. Rows are keyed by each config's YearMonth,
		/// not by the Hashtable key.
		/// </summary>
		public override void SetHolidayData( System.DateTime from, System.DateTime to, Hashtable data )
		{
			using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
			{
				IDbTransaction tran = conn.BeginTransaction();
				using( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				using( SQLiteCommand command2 = conn.CreateCommand() as SQLiteCommand )
				using( SQLiteCommand command3 = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "SELECT day FROM holiday WHERE no=? AND time=? AND hno=?;";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = this._no;
					
					command2.CommandText = "INSERT INTO holiday(no,time,hno,day) VALUES(?,?,?,?);";
					command2.CreateAndAddUnnamedParameters();
					command2.Parameters[ 0 ].Value = this._no;
					
					command3.CommandText = "UPDATE holiday SET day=? WHERE no=? AND time=? AND hno=?;";
					command3.CreateAndAddUnnamedParameters();
					command3.Parameters[ 1 ].Value = this._no;
					foreach ( object key in data.Keys )
					{
						HolidayConfig holiday = data[ key ] as HolidayConfig;
						command.Parameters[ 1 ].Value = holiday.YearMonth.ToString( "yyyy-MM-dd HH:mm:ss" );
						for ( int i=0; i<6; i++ )
						{
							command.Parameters[ 2 ].Value = i;
							bool exists = false;
							using ( SQLiteDataReader reader = command.ExecuteReader() )
							{
								exists = reader.Read();
							}
							if ( exists )
							{
								command3.Parameters[ 2 ].Value = holiday.YearMonth.ToString( "yyyy-MM-dd HH:mm:ss" );
								command3.Parameters[ 3 ].Value = i;
								command3.Parameters[ 0 ].Value = holiday[ i ];
								command3.ExecuteNonQuery();
							}
							else
							{
								command2.Parameters[ 1 ].Value = holiday.YearMonth.ToString( "yyyy-MM-dd HH:mm:ss" );
								command2.Parameters[ 2 ].Value = i;
								command2.Parameters[ 3 ].Value = holiday[ i ];
								command2.ExecuteNonQuery();
							}
						}
					}
				}
				tran.Commit();
			}
		}
		
		/// <summary>
		/// Because of the Conditional attribute, calls to this method are only compiled into DEBUG
		/// builds.
		/// </summary>
		[Conditional( "DEBUG" )]
		protected void CreateTestData()
		{
			Random rnd = new Random();
			
			using ( EMDBConnection conn = EMWriteConnection.GetConnection() )
			{
				IDbTransaction tran = conn.BeginTransaction();
				using ( SQLiteCommand command = conn.CreateCommand() as SQLiteCommand )
				{
					command.CommandText = "INSERT INTO halfhourly(no,time,energy) VALUES(?,?,?)";
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					DateTime now = System.DateTime.Now;
					// The start time is rounded down to the current half hour, and each pass then
					// steps back 30 minutes. 35040 rows × 0.5 h is 17520 h, or 730 days of random
					// values between 25 and 30.
					DateTime time = new DateTime( now.Year,now.Month,now.Day,now.Hour,( now.Minute >= 30 )?30:0,0 );
					TimeSpan span = new TimeSpan( 0, 30, 0 );
					for ( int i=0; i<35040; i++ )
					{
						command.Parameters[ 1 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
						command.Parameters[ 2 ].Value = System.Math.Round( (decimal)(25+(rnd.NextDouble()*5)) , 1 );
						command.ExecuteNonQuery();
						time -= span;
					}
					
					// Rolls the generated half-hour rows up into hourly rows, then daily rows,
					// then monthly rows, so each later INSERT depends on the one before it.
					command.CommandText = "INSERT INTO hourly(no,time,energy) SELECT no,strftime('%Y-%m-%d %H:00:00',time),sum(energy) FROM halfhourly WHERE no=? GROUP BY jday,hour";
					command.Parameters.Clear();
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					command.ExecuteNonQuery();
					
					command.CommandText = "INSERT INTO daily(no,time,energy) SELECT no,datetime(time,'start of day'),sum(energy) FROM hourly WHERE no=? GROUP BY year,month,day";
					command.Parameters.Clear();
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					command.ExecuteNonQuery();
					
					command.CommandText = "INSERT INTO monthly(no,time,energy) SELECT no,datetime(time,'start of month'),sum(energy) FROM daily WHERE no=? GROUP BY year,month";
					command.Parameters.Clear();
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					command.ExecuteNonQuery();
					
					time = new System.DateTime( now.Year, now.Month, 1 );
					// For the current month and the 23 months before it, sets integrality to the
					// running sum of monthly energy up to that month, plus a random demand peak
					// and a random demand time between day 1 and day 27.
					command.CommandText = "UPDATE monthly SET integrality=(SELECT sum(energy) FROM monthly WHERE no=? AND time<=?),demandpeek=?,demandtime=? WHERE no=? AND time=?";
					command.Parameters.Clear();
					command.CreateAndAddUnnamedParameters();
					command.Parameters[ 0 ].Value = _no;
					command.Parameters[ 4 ].Value = _no;
					for ( int i=0; i<24; i++ )
					{
						command.Parameters[ 1 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
						command.Parameters[ 2 ].Value = System.Math.Round( (decimal)(25+(rnd.NextDouble()*5)) , 1 );
						command.Parameters[ 3 ].Value = new DateTime( time.Year, time.Month, rnd.Next( 27 )+1, rnd.Next( 24 ), rnd.Next( 1 ) * 30, 0 ).ToString( "yyyy-MM-dd HH:mm:ss" );
						command.Parameters[ 5 ].Value = time.ToString( "yyyy-MM-dd HH:mm:ss" );
						command.ExecuteNonQuery();
						time = time.AddMonths( -1 );
					}
				}
				tran.Commit();
			}
		}
	}
}
