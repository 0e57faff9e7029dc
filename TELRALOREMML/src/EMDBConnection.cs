using System;
using System.Data;
using System.Configuration;
using System.Threading;
using System.Collections;
using Finisar.SQLite;

namespace TELRALOR.EMML
{
	/// <summary>
	/// EMDBConnection の概要の説明です。
	/// </summary>
	public class EMDBConnection : IDbConnection
	{
		SQLiteConnection _connection = new SQLiteConnection();
		string _name;
		Mutex _mutex = null;

		public EMDBConnection(string name)
		{
			_name = name;
			// The ConnectionString app setting is a format string, with {0} replaced by the
			// application data path.
			_connection.ConnectionString = String.Format(ConfigurationSettings.AppSettings["ConnectionString"], EMNode.ApplicationDataPath);
			_connection.Open();
		}

		public EMDBConnection(string name, Mutex mutex)
		{
			_name = name;
			_mutex = mutex;
			// Blocks until the shared write mutex is free, so only one write connection is open at
			// a time. It is released once, by whichever of Close or Dispose is called first.
			if(_mutex != null) _mutex.WaitOne();

			try
			{
				_connection.ConnectionString = String.Format(ConfigurationSettings.AppSettings["ConnectionString"], EMNode.ApplicationDataPath);
				_connection.Open();
			}
			catch
			{
				if(_mutex != null) _mutex.ReleaseMutex();
				throw;
			}
		}

		#region IDbConnection のメンバー

		/// <summary>
		/// 接続文字列を取得または設定します。
		/// </summary>
		public string ConnectionString
		{
			get
			{
				return _connection.ConnectionString;
			}
			set
			{
				_connection.ConnectionString = value;
			}
		}

		/// <summary>
		/// 接続時間を取得します。
		/// </summary>
		public int ConnectionTimeout
		{
			get
			{
				return _connection.ConnectionTimeout;
			}
		}

		/// <summary>
		/// 接続データベースを取得します。
		/// </summary>
		public string Database
		{
			get
			{
				return _connection.Database;
			}
		}

		/// <summary>
		/// 接続の状態を取得します。
		/// </summary>
		public ConnectionState State
		{
			get
			{
				return _connection.State;
			}
		}

		/// <summary>
		/// トランザクションオブジェクトを作成します。
		/// </summary>
		/// <returns></returns>
		public IDbTransaction BeginTransaction()
		{
			return _connection.BeginTransaction();
		}

		/// <summary>
		/// 指定した分離レベルでトランザクションオブジェクトを作成します。
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public IDbTransaction BeginTransaction(IsolationLevel level)
		{
			return _connection.BeginTransaction(level);
		}

		/// <summary>
		/// 指定されたデータベースでコネクションを更新します。
		/// </summary>
		/// <param name="databaseName"></param>
		public void ChangeDatabase(string databaseName)
		{
			_connection.ChangeDatabase(databaseName);
		}

		/// <summary>
		/// データベースコネクションを閉じます。
		/// </summary>
		public void Close()
		{
			if(_mutex != null) { _mutex.ReleaseMutex(); _mutex = null; }
			_connection.Close();
		}

		/// <summary>
		/// データベースコマンドを作成します。
		/// </summary>
		/// <returns></returns>
		public IDbCommand CreateCommand()
		{
			SQLiteCommand cmd = _connection.CreateCommand();
			// The command timeout is set to 10*1000; the unit is whatever SQLiteCommand uses.
			cmd.CommandTimeout = 10*1000;

			return cmd;
		}

		/// <summary>
		/// データベースコネクションを開きます。
		/// </summary>
		public void Open()
		{
			_connection.Open();
		}

		#endregion

		#region IDisposable メンバ
		/// <summary>
		/// リソースを解放します。
		/// </summary>
		public void Dispose()
		{
			if(_mutex != null) { _mutex.ReleaseMutex(); _mutex = null; }
			_connection.Dispose();
		}
		#endregion

		public override string ToString()
		{
			return _name;
		}
	}

	/// <summary>
	/// EMReadConnection の概要の説明です。
	/// </summary>
	public class EMReadConnection
	{
		static Hashtable connections = Hashtable.Synchronized( new Hashtable() );

		public static EMDBConnection GetConnection()
		{
			EMDBConnection conn;

			// コネクションはスレッド毎に作成する。
			// 終了したスレッドのコネクションは一覧から削除する。
			lock(typeof(EMReadConnection))
			{
				ArrayList tobeDeleted = new ArrayList(connections.Keys);
				foreach(Thread th in tobeDeleted)
				{
					if(!th.IsAlive)
					{
						Console.WriteLine("ThreadState = {0}, IsAlive = {1}", th.ThreadState, th.IsAlive);
						connections.Remove(th);
					}
				}

				conn = connections[Thread.CurrentThread] as EMDBConnection;

				if(conn == null)
				{
					conn = new EMDBConnection("ReadConnection");
					connections[Thread.CurrentThread] = conn;
				}
			}

			return conn;
		}
	}

	/// <summary>
	/// EMWriteConnection の概要の説明です。
	/// </summary>
	public class EMWriteConnection
	{
		private static Mutex mutex = new Mutex();

		public static EMDBConnection GetConnection()
		{
			EMDBConnection ret;
			lock(typeof(EMWriteConnection))
			{
				// The mutex has thread affinity, so whatever calls Close or Dispose on the
				// returned connection must run on the thread that obtained it.
				ret = new EMDBConnection("WriteConnection", mutex);
			}
			return ret;
		}
	}
}
