using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML
{
	/// <summary>
	/// USBメモリ読み込みエラーの一覧。DataSource is the worker's table of Filename and Message,
	/// whose captions head the columns.
	/// </summary>
	public class ErrorMessageDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label folderLabel;
		private System.Windows.Forms.DataGridView errorGrid;
		private System.Windows.Forms.Button okButton;

		public ErrorMessageDialog()
		{
			this.folderLabel = new System.Windows.Forms.Label();
			this.errorGrid = new System.Windows.Forms.DataGridView();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.folderLabel.Location = new Point(12, 9);
			this.folderLabel.Size = new Size(536, 32);
			this.folderLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.errorGrid.AllowUserToAddRows = false;
			this.errorGrid.AllowUserToDeleteRows = false;
			this.errorGrid.AutoGenerateColumns = false;
			this.errorGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.errorGrid.Location = new Point(12, 44);
			this.errorGrid.Name = "errorGrid";
			this.errorGrid.ReadOnly = true;
			this.errorGrid.RowHeadersVisible = false;
			this.errorGrid.Size = new Size(536, 240);
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(473, 294);
			this.okButton.Text = "OK";
			this.AcceptButton = this.okButton;
			this.ClientSize = new Size(560, 328);
			this.Controls.AddRange(new Control[] { folderLabel, errorGrid, okButton });
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "データファイル読み込みエラー";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 読み込んだフォルダ
		/// </summary>
		public string Folder
		{
			get { return folderLabel.Tag as string; }
			set
			{
				folderLabel.Tag = value;
				folderLabel.Text = string.Format("{0} の次のファイルは読み込めませんでした。", value);
			}
		}

		/// <summary>
		/// エラーの一覧 (Filename, Message)
		/// </summary>
		public DataTable DataSource
		{
			get { return errorGrid.DataSource as DataTable; }
			set
			{
				errorGrid.Columns.Clear();
				foreach (DataColumn column in value.Columns) {
					DataGridViewTextBoxColumn gridColumn = new DataGridViewTextBoxColumn();
					gridColumn.DataPropertyName = column.ColumnName;
					gridColumn.HeaderText = column.Caption;
					gridColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
					errorGrid.Columns.Add(gridColumn);
				}
				errorGrid.DataSource = value;
			}
		}
	}
}
