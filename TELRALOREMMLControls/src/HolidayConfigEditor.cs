/*
 * Edits HolidayConfig values through a drop-down in a property grid. EditValue copies the month
 * and each holiday entry into one reused HolidayControl and shows it through the Windows Forms
 * editor service. When the drop-down closes, it copies the entries back unless the key handler has
 * set the cancel flag on Escape.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;

using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
    /// <summary>
    /// Summary description for HolidayConfigEditor.
    /// </summary>
    public class HolidayConfigEditor : UITypeEditor
    {
        /// <summary>
        /// One control instance serves every edit, so its key handler is attached only once, in the
        /// constructor.
        /// </summary>
        private HolidayControl _control = new HolidayControl();

        private bool _cancel = false;
        private IWindowsFormsEditorService _editorService;

        public HolidayConfigEditor()
        {
            _control.KeyPress += new KeyPressEventHandler(control_KeyPress);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider,
                                         object value)
        {
            _editorService =
                (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (_editorService == null)
            {
                // Without the editor service no drop-down can be shown, so the value comes back
                // unchanged.
                return value;
            }

            HolidayConfig config = value as HolidayConfig;

            _control.YearMonth = config.YearMonth;

            for (int i = 0; i < config.Holidays; i++)
            {
                _control.dataSet(config[i], i);
            }

            // The flag persists from any previous edit, so it must be reset before each showing.
            _cancel = false;
            // DropDownControl returns only after the drop-down closes, either through the key
            // handler or when focus is lost.
            _editorService.DropDownControl(_control);

            if (!_cancel)
            {
                for (int i = 0; i < config.Holidays; i++)
                {
                    config[i] = _control.dataGet(i);
                }

                // The same config object is updated in place and returned.
                value = config;
            }

            return value;
        }

        private void control_KeyPress(object sender, KeyPressEventArgs e)
        {
            switch (e.KeyChar)
            {
                case (char)Keys.Escape: // escape
                    _cancel = true;
                    _editorService.CloseDropDown();
                    break;

                case (char)Keys.Return: // enter
                    _editorService.CloseDropDown();
                    break;
            }
        }
    }
}
