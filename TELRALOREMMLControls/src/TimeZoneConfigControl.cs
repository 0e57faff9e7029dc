using System;
using System.Drawing;
using System.Windows.Forms;

using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
	/// <summary>
	/// TimeZoneConfigEditor のドロップダウン: 時間帯 A-1～C-2 の開始・終了時刻と円グラフ、OK/キャンセル
	/// </summary>
	public class TimeZoneConfigControl : System.Windows.Forms.UserControl
	{
		private static readonly string[] zoneNames = { "A-1", "A-2", "B-1", "B-2", "C-1", "C-2" };

		private NumericUpDown[] startBoxes = new NumericUpDown[6];
		private NumericUpDown[] endBoxes = new NumericUpDown[6];
		private CircleGraphControl circleGraph;
		private Button okButton;
		private Button cancelButton;

		private TimeZoneConfig _value = new TimeZoneConfig();
		private bool _buttonAnswer = false;
		private bool _loading = false;

		public TimeZoneConfigControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			for (int i = 0; i < 6; i++)
			{
				Label label = new Label();
				label.Text = zoneNames[i];
				label.Location = new Point(4, 8 + i * 28);
				label.Size = new Size(32, 20);
				label.TextAlign = ContentAlignment.MiddleLeft;
				this.Controls.Add(label);

				startBoxes[i] = NewHourBox(new Point(40, 8 + i * 28));
				Label tilde = new Label();
				tilde.Text = "～";
				tilde.Location = new Point(92, 8 + i * 28);
				tilde.Size = new Size(20, 20);
				tilde.TextAlign = ContentAlignment.MiddleCenter;
				this.Controls.Add(tilde);
				endBoxes[i] = NewHourBox(new Point(112, 8 + i * 28));
			}

			this.circleGraph = new CircleGraphControl();
			this.circleGraph.Location = new Point(168, 0);
			this.circleGraph.Size = new Size(250, 250);
			this.Controls.Add(this.circleGraph);

			this.okButton = new Button();
			this.okButton.Text = "OK";
			this.okButton.Location = new Point(4, 224);
			this.okButton.Size = new Size(72, 24);
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.Controls.Add(this.okButton);

			this.cancelButton = new Button();
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.Location = new Point(84, 224);
			this.cancelButton.Size = new Size(72, 24);
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			this.Controls.Add(this.cancelButton);

			this.Name = "TimeZoneConfigControl";
			this.Size = new Size(420, 254);
			this.ResumeLayout(false);
		}

		private NumericUpDown NewHourBox(Point location)
		{
			NumericUpDown box = new NumericUpDown();
			box.Minimum = 0;
			box.Maximum = 24;
			box.Location = location;
			box.Size = new Size(48, 20);
			box.ValueChanged += new EventHandler(this.hourBox_ValueChanged);
			box.KeyPress += new KeyPressEventHandler(this.child_KeyPress);
			this.Controls.Add(box);
			return box;
		}

		/// <summary>
		/// 編集する時間帯区分(エディタが複製を渡す)
		/// </summary>
		public TimeZoneConfig Value
		{
			get { return _value; }
			set
			{
				_value = value;
				_loading = true;
				for (int i = 0; i < 6; i++)
				{
					startBoxes[i].Value = _value[i].StartHour;
					endBoxes[i].Value = _value[i].EndHour;
				}
				_loading = false;
				circleGraph.Value = _value;
			}
		}

		/// <summary>
		/// 直前の表示で OK が押されたなら true
		/// </summary>
		public bool ButtonAnswer
		{
			get { return _buttonAnswer; }
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// 表示のたびに回答をリセットする
			if (Visible)
			{
				_buttonAnswer = false;
			}
			base.OnVisibleChanged(e);
		}

		private void hourBox_ValueChanged(object sender, EventArgs e)
		{
			if (_loading)
			{
				return;
			}
			for (int i = 0; i < 6; i++)
			{
				_value[i].StartHour = (int)startBoxes[i].Value;
				_value[i].EndHour = (int)endBoxes[i].Value;
			}
			circleGraph.Value = _value;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			_buttonAnswer = true;
			this.Visible = false;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			_buttonAnswer = false;
			this.Visible = false;
		}

		// Enter は OK、Esc はキャンセルとしてエディタへ渡す
		private void child_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.Enter)
			{
				_buttonAnswer = true;
			}
			else if (e.KeyChar == (char)Keys.Escape)
			{
				_buttonAnswer = false;
			}
			this.OnKeyPress(e);
		}
	}
}
