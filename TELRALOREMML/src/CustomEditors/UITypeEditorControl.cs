using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TELRALOR.EMML.CustomEditors
{
	/// <summary>
	/// A grid cell editor that edits its Value through a UITypeEditor: it shows the value's text,
	/// and a click, F4 or Alt+Down opens the editor, which gets this control as its
	/// IServiceProvider and IWindowsFormsEditorService. DropDownControl shows the editor's control
	/// in a borderless window below the cell until CloseDropDown, the control hides itself, or the
	/// window loses focus.
	/// </summary>
	public class UITypeEditorControl : Control, IServiceProvider, IWindowsFormsEditorService
	{
		private UITypeEditor _editor;
		private object _value = null;
		private Form _dropDown = null;
		private bool _closeDropDown = false;

		public UITypeEditorControl(UITypeEditor editor, bool allowTyping)
		{
			_editor = editor;
			this.BackColor = SystemColors.Window;
			this.SetStyle(ControlStyles.Selectable, true);
		}

		/// <summary>
		/// 編集する値
		/// </summary>
		public object Value
		{
			get { return _value; }
			set
			{
				_value = value;
				// a value without a text of its own (ToString gives its type's name) shows none
				base.Text = (null == value || value.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType == typeof(object)) ? "" : value.ToString();
				Invalidate();
			}
		}

		/// <summary>
		/// 値の編集 (UITypeEditor.EditValue)
		/// </summary>
		public void Edit()
		{
			Value = _editor.EditValue(null, this, _value);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			// the drop-down only gets the mouse once this control lets it go
			Capture = false;
			Edit();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down)) {
				e.Handled = true;
				Edit();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle r = ClientRectangle;
			int button = Math.Min(r.Height, 18);
			Rectangle buttonRect = new Rectangle(r.Right - button, r.Top, button, r.Height);
			TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(r.Left + 2, r.Top, r.Width - button - 2, r.Height), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
			ControlPaint.DrawComboButton(e.Graphics, buttonRect, ButtonState.Normal);
		}

		public object GetService(Type serviceType)
		{
			if (serviceType == typeof(IWindowsFormsEditorService)) {
				return this;
			}
			return null;
		}

		public void CloseDropDown()
		{
			_closeDropDown = true;
		}

		public void DropDownControl(Control control)
		{
			_closeDropDown = false;
			_dropDown = new Form();
			_dropDown.FormBorderStyle = FormBorderStyle.None;
			_dropDown.ShowInTaskbar = false;
			_dropDown.StartPosition = FormStartPosition.Manual;
			_dropDown.TopMost = true;
			_dropDown.ClientSize = control.Size;
			_dropDown.Location = PointToScreen(new Point(0, Height));
			_dropDown.Deactivate += new EventHandler(this.dropDown_Deactivate);
			control.Dock = DockStyle.Fill;
			control.Visible = true;
			_dropDown.Controls.Add(control);
			_dropDown.Show(FindForm());
			control.Focus();
			while (! _closeDropDown && control.Visible && _dropDown.Visible) {
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			_dropDown.Controls.Remove(control);
			_dropDown.Deactivate -= new EventHandler(this.dropDown_Deactivate);
			_dropDown.Close();
			_dropDown.Dispose();
			_dropDown = null;
		}

		private void dropDown_Deactivate(object sender, EventArgs e)
		{
			_closeDropDown = true;
		}

		public DialogResult ShowDialog(Form dialog)
		{
			return dialog.ShowDialog(FindForm());
		}
	}
}
