using System;
using System.Drawing;
using System.Windows.Forms;

namespace TELRALOR.EMML.Controls
{
	/// <summary>
	/// HolidayConfigEditor のドロップダウン: 週末区分と祭日(日にち)5つ
	/// </summary>
	public class HolidayControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.ComboBox weekEndComboBox;
		private System.Windows.Forms.NumericUpDown[] dayBoxes = new System.Windows.Forms.NumericUpDown[5];

		public HolidayControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 週末区分 (HolidayConfig の 0:なし 1:土 2:日 3:土日)
			this.weekEndComboBox = new System.Windows.Forms.ComboBox();
			this.weekEndComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.weekEndComboBox.Items.AddRange(new object[] { "なし", "土", "日", "土日" });
			this.weekEndComboBox.Location = new System.Drawing.Point(4, 4);
			this.weekEndComboBox.Size = new System.Drawing.Size(56, 20);
			this.weekEndComboBox.SelectedIndex = 0;
			this.weekEndComboBox.KeyPress += new KeyPressEventHandler(this.child_KeyPress);
			this.Controls.Add(this.weekEndComboBox);
			// 祭日 (0 は空き)
			for (int i = 0; i < dayBoxes.Length; i++)
			{
				NumericUpDown box = new System.Windows.Forms.NumericUpDown();
				box.Minimum = 0;
				box.Maximum = 31;
				box.Location = new System.Drawing.Point(64 + i * 48, 4);
				box.Size = new System.Drawing.Size(44, 20);
				box.KeyPress += new KeyPressEventHandler(this.child_KeyPress);
				dayBoxes[i] = box;
				this.Controls.Add(box);
			}
			this.Name = "HolidayControl";
			this.Size = new System.Drawing.Size(308, 28);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// 対象年月。日にちの上限をその月の日数にする
		/// </summary>
		public DateTime YearMonth
		{
			set
			{
				int days = DateTime.DaysInMonth(value.Year, value.Month);
				foreach (NumericUpDown box in dayBoxes)
				{
					box.Maximum = days;
				}
			}
		}

		/// <summary>
		/// index 0 は週末区分、1～5 は日にち
		/// </summary>
		public void dataSet(int value, int index)
		{
			if (index == 0)
			{
				weekEndComboBox.SelectedIndex = value;
			}
			else
			{
				NumericUpDown box = dayBoxes[index - 1];
				box.Value = Math.Min(value, box.Maximum);
			}
		}

		public int dataGet(int index)
		{
			if (index == 0)
			{
				return weekEndComboBox.SelectedIndex;
			}
			return (int)dayBoxes[index - 1].Value;
		}

		// Esc / Enter をエディタへ渡す
		private void child_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.OnKeyPress(e);
		}
	}
}
