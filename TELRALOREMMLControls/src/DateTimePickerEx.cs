/*
 * Extends the date picker with a "最新" state that is shown in place of a date once the value passes
 * its upper limit. A format without "日" runs as an up-down whose limit is base.MaxDate. A format
 * with "日" shows a calendar whose limit is kept in maxDate while the base control stays unbounded,
 * and ValueChanged toggles "最新". Arrow steps are caught in WndProc on Windows, or in OnMouseDown
 * and OnKeyDown under Mono; they move into and out of "最新" and update the parent's fromLabel and
 * periodComboBox. Value maps "最新" to and from DateTime.MaxValue.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
	/// <summary>
	/// yyyy年M月 を使用すると、2ヶ月分ほどしか選択できなくなってしまうため
	/// 最大値を管理し、その最大値を上回った場合 値をセットしないように実装した
	/// </summary>
	public class DateTimePickerEx : DateTimePicker
	{
		/// <summary>
		/// Win32 vertical-scroll message and its end-of-scroll code, which WndProc watches to
		/// detect a completed arrow click.
		/// </summary>
		private const int WM_VSCROLL = 0x0115;
		private const int SB_ENDSCROLL = 0x0008;
		private EndDaySettings endday;
        private System.ComponentModel.Container components = null; 
		/// <summary>
		/// Upper limit used in calendar mode only. Up-down mode uses base.MaxDate instead.
		/// </summary>
		private DateTime maxDate = DateTimePicker.MaxDateTime;
		/// <summary>
		/// The format chosen by the caller, kept apart from base.CustomFormat, which may hold "最新".
		/// </summary>
		private string customFormat = "yyyy年";
        /// <summary>
        /// While true, the next end-scroll always leaves "最新" and jumps to the limit.
        /// </summary>
        public bool firstClick = true;
        /// <summary>
        /// True when the last end-scroll left the position lower or unchanged. Together with
        /// currentPos, it tells WndProc whether a click repeats the previous direction.
        /// </summary>
        private bool beforeButton = true;
        OperatingSystem os = Environment.OSVersion;
        /// <summary>
        /// Position taken from the high word of the last end-scroll message.
        /// </summary>
        private int currentPos = 0;

		/// <summary>
		/// DateTimePickerEx クラスのインスタンスを初期化します
		/// </summary>
		public DateTimePickerEx()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.Format = DateTimePickerFormat.Custom;
			this.ShowUpDown = true;
			this.Size = new Size(104, 19);
			// Mono's drop-down calendar makes each day cell Font.Height tall and libgdiplus draws no
			// clipped text taller than that, which hides the days at the default 8.25 pt; 11 pt fits.
			this.CalendarFont = new Font(this.CalendarFont.FontFamily, 11f);
            this.ValueChanged += new EventHandler(DateTimePickerEx_ValueChanged);
		}

		/// <summary>
		/// このDateTimePickerで選択できる最大の値を取得、設定します
		/// </summary>
		public new DateTime MaxDate
		{
			get
			{
				if (this.ShowUpDown)
					return base.MaxDate;
				return maxDate;
			}
			set
			{
				// [公開可能な情報量]を超えてデータがあるか調査する機能を実装後
				//に設定される。
				if (this.ShowUpDown)
					base.MaxDate = value;
				else
				{
					maxDate = value;
					// UpDownを使用しない＝成果報告書、顧客目標設定フォーム　以外で使用されている場合
					// MaxDateは使用できないため
					base.MaxDate = DateTimePicker.MaxDateTime;
				}
			}
		}

		public new DateTime Value
		{
			get
			{
				// Whatever date the base control holds, "最新" reads back as DateTime.MaxValue.
				if (base.CustomFormat == "最新")
					return DateTime.MaxValue;
				return base.Value;
			}
			set
			{
                // Drops the time of day, so any time on 9999/12/31 counts as DateTime.MaxValue and
                // selects "最新".
                DateTime nowDateTime = DateTime.Parse(value.ToString("yyyy/MM/dd"));
                DateTime maxDateTime = DateTime.MaxValue;
                if (nowDateTime == DateTime.Parse(maxDateTime.ToString("yyyy/MM/dd")))
                {
                    base.CustomFormat = "最新";
                    // The base control keeps a real date under "最新": the up-down limit, or in
                    // calendar mode the day after maxDate, which ValueChanged also shows as "最新".
                    if (this.ShowUpDown)
                        base.Value = base.MaxDate.Date;
                    else
                        base.Value = maxDate.AddDays(1);

                    // Resets the scroll tracking that WndProc compares against on the next click.
                    currentPos = 0;
                    beforeButton = true;
                }
                else
                {
                    // In month mode, a value past MaxDate is first passed to the base control as
                    // is. If that throws, the same day one month earlier is used, with the time
                    // dropped, for example 2010/05/10 becomes 2010/04/10, or MaxDate if that is
                    // still later.
                    if (value > this.MaxDate && base.CustomFormat == "yyyy年M月")
                    {
                        try
                        {
                            base.Value = value;
                        }
                        catch
                        {
                            DateTime earlier = DateTime.Parse( value.AddMonths(-1).ToString("yyyy/MM/dd") );
                            base.Value = earlier <= this.MaxDate ? earlier : this.MaxDate;
                        }
                    }
                    else
                    {
                        // 月日の表示になっていた場合元に戻しておかないとだめだ
                        base.CustomFormat = customFormat;
                        // Clamps to the limit. For example, with MaxDate 2010/03/31 23:59:59, a
                        // value of 2010/05/10 becomes 2010/03/31 23:59:59.
                        if (value <= this.MaxDate)
                            base.Value = value;
                        else
                            base.Value = this.MaxDate;
                    }
                }
			}
		}

		public new string CustomFormat
		{
			get
			{
				return customFormat;
			}
			set
			{
                // Stretches the limit to the end of its day, so 2010/03/31 10:00 becomes
                // 2010/03/31 23:59:59 and any time that day stays selectable. On 9998/12/31, the
                // date of DateTimePicker.MaxDateTime, midnight is used instead, because 23:59:59
                // would pass that bound. This runs under the current ShowUpDown mode, before the
                // new format can switch it.
                if (MaxDate.ToString("yyyy/MM/dd") != DateTime.MaxValue.AddYears(-1).ToString("yyyy/MM/dd"))
                    MaxDate = DateTime.Parse(MaxDate.ToString("yyyy/MM/dd 23:59:59"));
                else
                    MaxDate = DateTime.Parse(MaxDate.ToString("yyyy/MM/dd"));

				// 最新 が常に表示されるため
				customFormat = value;
				if (base.CustomFormat != "最新")
					base.CustomFormat = customFormat;
				// A format with "日" shows days and needs the calendar. One without, like the
				// default "yyyy年", uses the up-down.
				if (customFormat.IndexOf("日") == -1)
					this.ShowUpDown = true;
				else
					this.ShowUpDown = false;
			}
		}
        public EndDaySettings endset
        {
            set
            {
                endday = value;
            }
        }

        protected override void WndProc(ref Message m)
        {
            //垂直スクロールバーメッセージが発生した場合
            if (m.Msg == WM_VSCROLL)
            {
                // The low word of wParam is the scroll code and the high word is the position.
                int wpara = (int)m.WParam & 0xFFFF;
                //メセージのパラータが垂直終端だった場合
                if (wpara == SB_ENDSCROLL)
                {
                    int before = 0;
                    before = currentPos;
                    currentPos = (int)m.WParam >> 16;
                    bool NextButton = false;
                    // At the limit, NextButton is set when this click goes the same way as the
                    // last one: whether the position fell or held is compared with beforeButton.
                    if (base.Value >= base.MaxDate)
                    {
                        if ((currentPos <= before) == (beforeButton))
                        {
                            NextButton = true;
                        }
                        else
                        {
                            NextButton = false;
                        }
                    }
                    // Because && binds tighter than ||, firstClick alone is enough. Otherwise "最新"
                    // is left only when the position changed and the click is not a same-direction
                    // repeat. Leaving puts the value at the limit, captures the mouse, sets
                    // fromLabel to "から" and clears periodComboBox.
                    if (base.CustomFormat == "最新" && currentPos != before && !NextButton || firstClick == true)
                    {
                        base.CustomFormat = this.customFormat;
                        base.Value = base.MaxDate;
                        this.Capture = true;
                        firstClick = false;
                        NextButton = false;
                        if (currentPos <= before)
                            beforeButton = true;
                        else
                            beforeButton = false;
                        foreach (Object cont in this.Parent.Controls)
                        {
                            if (cont is Label)
                            {
                                if (((Label)cont).Name == "fromLabel")
                                    ((Label)cont).Text = "から";
                            }
                            if (cont is ComboBox)
                            {
                                if (((ComboBox)cont).Name == "periodComboBox")
                                    ((ComboBox)cont).SelectedIndex = -1;
                            }
                        }
                    }
                    else if (DateTime.Parse(base.Value.ToString("yyyy/MM/dd")) >= DateTime.Parse(base.MaxDate.ToString("yyyy/MM/dd")))
                    {
                        base.Value = base.MaxDate;

                        if (NextButton)
                        {
                            base.CustomFormat = "最新";
                        }

                        if (currentPos <= before)
                            beforeButton = true;
                        else
                            beforeButton = false;

                        if (NextButton)
                        {
                            foreach (Object cont in this.Parent.Controls)
                            {
                                if (cont is Label)
                                {
                                    if (((Label)cont).Name == "fromLabel")
                                        ((Label)cont).Text = "まで";
                                }
                                if (cont is ComboBox)
                                {
                                    if (((ComboBox)cont).Name == "periodComboBox")
                                        ((ComboBox)cont).SelectedIndex = -1;
                                }
                            }
                        }
                    }
                }
            }
            // Default handling still runs after all of this, so the control processes the message
            // too.
            base.WndProc(ref m);
        }

        // Mono sends the up-down no WM_VSCROLL, and its arrows only step a date part clicked first
        // ("最新" has none): under Mono the arrow clicks and the Up/Down keys do that work here.
        private static readonly bool onMono = Type.GetType("Mono.Runtime") != null;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A left click in the right-edge strip (scroll-bar width plus 2 pixels) counts as an
            // arrow. With Width 104 and a 17-pixel scroll bar, X from 85 counts, and Y below
            // Height/2 (9 at Height 19) means up.
            if (onMono && this.ShowUpDown && e.Button == MouseButtons.Left
                && e.X >= this.Width - SystemInformation.VerticalScrollBarWidth - 2)
            {
                StepUpDown(e.Y < this.Height / 2);
                // Returning skips base.OnMouseDown, so no MouseDown event is raised for these
                // clicks.
                return;
            }
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (onMono && this.ShowUpDown && (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down))
            {
                StepUpDown(e.KeyCode == Keys.Up);
                // Marks the key as handled so default key processing does not also act on it.
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Leaving "最新" starts at the upper limit; a step past the limit returns to "最新".
        /// </summary>
        private void StepUpDown(bool up)
        {
            // From "最新", a step in either direction enters the range at the limit.
            if (base.CustomFormat == "最新")
            {
                base.CustomFormat = this.customFormat;
                base.Value = base.MaxDate;
                SetSiblings("から");
                return;
            }
            // Steps a year when the format has no "M", else a month. For example, with "yyyy年M月",
            // up from 2010/05 gives 2010/06.
            DateTime next = (this.customFormat.IndexOf("M") == -1)
                ? base.Value.AddYears(up ? 1 : -1) : base.Value.AddMonths(up ? 1 : -1);
            // Past the limit, the value is left as it is and only "最新" is shown. A step below
            // MinDate does nothing.
            if (next > base.MaxDate)
            {
                base.CustomFormat = "最新";
                SetSiblings("まで");
            }
            else if (next >= base.MinDate)
            {
                base.Value = next;
            }
        }

        private void SetSiblings(string fromText)
        {
            // Needs a parent. Sets the text of its control named fromLabel and clears the
            // selection of periodComboBox.
            foreach (Object cont in this.Parent.Controls)
            {
                if (cont is Label && ((Label)cont).Name == "fromLabel")
                    ((Label)cont).Text = fromText;
                if (cont is ComboBox && ((ComboBox)cont).Name == "periodComboBox")
                    ((ComboBox)cont).SelectedIndex = -1;
            }
        }

        private void DateTimePickerEx_ValueChanged(object sender, EventArgs e)
        {
            // Only calendar mode toggles here, and dates are compared without times. With maxDate
            // 2010/03/31, a later time that day still shows the date, while 2010/04/01 shows "最新".
            if (!this.ShowUpDown)
            {
                // 更新の際は最新時刻も表示されるように
                if (base.Value.Date > maxDate.Date)
                {
                    base.CustomFormat = "最新";
                }
                else
                {
                    base.CustomFormat = customFormat;
                }
            }
        }

	}
}
