/*
 * Runs bulk data loads and reports progress through the static DownloadProgressEvent.
 * DownloadFromLan walks a node tree depth-first and fetches data from every node of type L.
 * DownloadFromUsbMemory reads each file in a folder into a USB node chosen by the file's numeric
 * extension. Both rewrite the root group's log file only when at least one load succeeded.
 * Arguments arrive as untyped params arrays, so callers must put them in the positions each method
 * reads.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;

namespace TELRALOR.EMML
{
	public class DownloadEventArgs : EventArgs
	{
		private string _text;
		private int _progress = 0;
		private int _total = 0;

		public DownloadEventArgs(int progress, int total)
		{
			_progress = progress;
			_total = total;
		}

		public int Progress
		{
			get { return _progress; }
			set { _progress = value; }
		}

		public int Total
		{
			get { return _total; }
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
	}

	public class DownloadWorker
	{
		public delegate void DownloadEventHandler(object sender, DownloadEventArgs args);
		public static event DownloadEventHandler DownloadProgressEvent;

		static public int DownloadFromLan(params object[] parameter)
		{
			EMNode node = parameter[0] as EMNode;
			// Total is node.ChildCount + 1. Progress rises once for every node the recursion
			// visits, the start node included.
			DownloadEventArgs args = new DownloadEventArgs(0, node.ChildCount + 1);

			int downloadCount = DownloadFromLanRecursive(node, args);

			if(0 < downloadCount)
			{
				EMRootGroup group = node.Root as EMRootGroup;
				args.Text = "ログファイル作成中...";
				OnProgress(null, args);
				group.WriteLogFile();
			}

			return downloadCount;
		}

		static private int DownloadFromLanRecursive(EMNode node, DownloadEventArgs args)
		{
			int cnt = 0;

			args.Text = node.Name + " からダウンロード中...";
			OnProgress(node, args);

			if(node.Type == "L")
			{
				try
				{
					// A failed fetch is swallowed, so the count includes only successes and the
					// walk still continues into the children.
					node.GetDataFromEMonitor(true);
					cnt++;
				}
				catch
				{
				}
			}

			args.Progress += 1;

			foreach(EMNode child in node.Children)
			{
				cnt += DownloadFromLanRecursive(child, args);
			}
            
			return cnt;
		}

		static public DataTable DownloadFromUsbMemory(params object[] parameter)
		{
			DataTable result = new DataTable();

			result.Columns.Add("Filename", typeof(string));
			result.Columns.Add("Message", typeof(string));
			result.Columns["Filename"].Caption = "ファイル名";
			result.Columns["Message"].Caption = "エラー内容";
	
			EMRootGroup group = parameter[0] as EMRootGroup;
			// Expects [0] the root group, [1] the folder path and [2] a boxed bool for overwrite.
			bool overWrite = (bool)parameter[2];

			int downloadSuccessCount = 0;
			int count = 0;

			DirectoryInfo folder = new DirectoryInfo(parameter[1] as string);
			FileSystemInfo[] files = folder.GetFiles();
			DownloadEventArgs args = new DownloadEventArgs(0, files.Length);

			foreach(FileSystemInfo file in files)
			{
				if((file.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
				{
					args.Text = file.FullName + " から読み込み中...";
					OnProgress(null, args);

					try
					{
						// For data.003, the extension .003 gives 003 and usbnum 3, which is
						// matched to node U/3 or to a new node named USB 3. A file without a
						// numeric extension fails here and is only written to the console, not
						// reported in the result.
						string extension = file.Extension.Remove(0, 1);

						int usbnum = int.Parse(extension);

						Node.EMNodeBase node = group.FindNode("U", usbnum.ToString());
						if(node == null)
						{
							node = new EMUsb(String.Format("USB {0}", usbnum), usbnum.ToString(), group);
						}

						try
						{
							EMUsb.UsbParam param = new EMUsb.UsbParam(overWrite, file.FullName);

							node.GetDataFromEMonitor(param);
						
							// Only when the folder is a root directory is each loaded file moved
							// into D-call\<extension>, replacing any file of the same name already
							// there.
							if(folder.Parent == null)
							{
								DirectoryInfo directory = folder.CreateSubdirectory("D-call").CreateSubdirectory(extension);
								FileInfo targetFile = new FileInfo(System.IO.Path.Combine(directory.FullName, file.Name));
					
								if (targetFile.Exists) targetFile.Delete();
							
								System.IO.File.Move(file.FullName, directory.FullName + @"\" +  file.Name);
							}
							downloadSuccessCount++;
						}
						catch(System.Exception e)
						{
							// Load or move failures become rows of the returned table, keyed by
							// file name and holding the exception message.
							DataRow row = result.NewRow();

							row["Filename"] = file.Name;
							row["Message"] = e.Message;

							result.Rows.Add(row);

							Console.WriteLine(e.ToString());
						}
					}
					catch(Exception)
					{
						Console.WriteLine("{0}: not data file.", file.FullName);
					}

					count++;
					args.Progress += 1;
				}
			}
            
			if(0 < downloadSuccessCount)
			{
				args.Text = "ログファイル作成中...";
				OnProgress(null, args);
				group.WriteLogFile();
			}

			// Callers can read the scanned folder's full path from the table's extended
			// properties.
			result.ExtendedProperties["Folder"] = folder.FullName;

			return result;
		}

		static public DataTable WriteLogFile(params object[] parameter)
		{
			EMRootGroup group = parameter[0] as EMRootGroup;
			DownloadEventArgs args = new DownloadEventArgs(0, 1);

			args.Text = "ログファイル作成中...";
			OnProgress(null, args);

			group.WriteLogFile();

			args.Progress += 1;

			// The second report, at 1 of 1, signals completion. The returned table is always
			// empty.
			OnProgress(null, args);

			return(new DataTable());
		}

		static private void OnProgress(EMNode node, DownloadEventArgs args)
		{
			if(DownloadProgressEvent != null)
				DownloadProgressEvent(node, args);
		}
	}
}
