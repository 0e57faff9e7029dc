using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// 単価とＣＯ２換算係数の設定。The grid edits EMRootGroup.ConversionTable, one row per date
	/// from which the prices apply. OK writes the table back and sends the prices in force now
	/// to the LAN units (UploadWorker.UploadPrice from the root).
	/// </summary>
	public class ConversionDialog : System.Windows.Forms.Form
	{
		private static readonly string[,] Columns = new string[,] {
			{ "time", "適用開始日", "yyyy/MM/dd" },
			{ "price", "基本単価(円/kWh)", "f2" },
			{ "priceA", "昼間単価(円/kWh)", "f2" },
			{ "priceB", "夜間単価(円/kWh)", "f2" },
			{ "priceC", "休日単価(円/kWh)", "f2" },
			{ "co2", "CO2換算係数(kg/kWh)", "f3" },
		};

		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.DataGridView conversionGrid;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;

		private EMRootGroup _root;
		private DataTable _table;

		public ConversionDialog(EMRootGroup root)
		{
			_root = root;
			_table = root.ConversionTable;

			this.helpLabel = new System.Windows.Forms.Label();
			this.conversionGrid = new System.Windows.Forms.DataGridView();
			this.addButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.helpLabel.Location = new Point(12, 9);
			this.helpLabel.Size = new Size(616, 20);
			this.helpLabel.Text = "単価とCO2換算係数は、適用開始日から次の適用開始日の前日まで使われます。";
			this.conversionGrid.AllowUserToAddRows = false;
			this.conversionGrid.AllowUserToDeleteRows = false;
			this.conversionGrid.AutoGenerateColumns = false;
			this.conversionGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.conversionGrid.Location = new Point(12, 32);
			this.conversionGrid.Name = "conversionGrid";
			this.conversionGrid.RowHeadersVisible = false;
			this.conversionGrid.Size = new Size(616, 260);
			for (int i = 0; i < Columns.GetLength(0); i++) {
				DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
				column.DataPropertyName = Columns[i, 0];
				column.Name = Columns[i, 0];
				column.HeaderText = Columns[i, 1];
				column.DefaultCellStyle.Format = Columns[i, 2];
				column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
				this.conversionGrid.Columns.Add(column);
			}
			this.conversionGrid.DataSource = _table;
			this.conversionGrid.DataError += new DataGridViewDataErrorEventHandler(this.conversionGrid_DataError);
			this.addButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.addButton.Location = new Point(12, 302);
			this.addButton.Name = "addButton";
			this.addButton.Text = "行の追加";
			this.addButton.Click += new EventHandler(this.addButton_Click);
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.Location = new Point(472, 302);
			this.okButton.Name = "okButton";
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(553, 302);
			this.cancelButton.Text = "キャンセル";
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(640, 336);
			this.Controls.AddRange(new Control[] { helpLabel, conversionGrid, addButton, okButton, cancelButton });
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "単価、CO2換算係数の設定";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 編集中の換算テーブル
		/// </summary>
		internal DataTable Table
		{
			get { return _table; }
		}

		/// <summary>
		/// The row in force at time: the latest one dated at or before it, or null.
		/// </summary>
		internal static DataRow GetRowAt(DataTable table, DateTime time)
		{
			DataRow current = null;
			foreach (DataRow row in table.Rows) {
				if (row.RowState == DataRowState.Deleted || row["time"] == DBNull.Value) {
					continue;
				}
				DateTime rowTime = (DateTime)row["time"];
				if (rowTime <= time && (null == current || rowTime > (DateTime)current["time"])) {
					current = row;
				}
			}
			return current;
		}

		private static decimal ToDecimal(object value)
		{
			return (value == DBNull.Value) ? 0m : Convert.ToDecimal(value);
		}

		/// <summary>
		/// 保存して、現在の単価をLAN対応の D-callⅢ へ送る
		/// </summary>
		internal void Apply()
		{
			_root.ConversionTable = _table;
			DataRow row = GetRowAt(_table, DateTime.Now);
			if (null != row) {
				UploadWorker.StartNode = _root;
				UploadWorker.UploadPrice(ToDecimal(row["price"]), ToDecimal(row["priceA"]), ToDecimal(row["priceB"]), ToDecimal(row["priceC"]), ToDecimal(row["co2"]));
			}
		}

		/// <summary>
		/// 行の追加: a new row dated the first of the month after the latest row (or of this
		/// month), with that row's prices to edit. Rows are keyed by date, so each new one gets
		/// its own.
		/// </summary>
		internal DataRow AddRow()
		{
			DataRow latest = GetRowAt(_table, DateTime.MaxValue);
			DateTime now = DateTime.Now;
			DateTime time = (null == latest) ? new DateTime(now.Year, now.Month, 1) : ((DateTime)latest["time"]).AddMonths(1);
			DataRow row = _table.NewRow();
			row["time"] = new DateTime(time.Year, time.Month, 1);
			foreach (string column in new string[] { "price", "priceA", "priceB", "priceC", "co2" }) {
				row[column] = (null == latest) ? 0m : latest[column];
			}
			_table.Rows.Add(row);
			return row;
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			AddRow();
		}

		private void conversionGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			MessageBox.Show(this, e.Exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			if (! conversionGrid.EndEdit()) {
				return;
			}
			BindingContext[_table].EndCurrentEdit();
			try {
				Apply();
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			this.DialogResult = DialogResult.OK;
		}
	}
}
