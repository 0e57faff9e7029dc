/*
 * Provides a drop-down property editor for a TimeZoneConfig value. The constructor creates one
 * TimeZoneConfigControl and hooks its KeyPress event. EditValue hands that control a clone of the
 * current value and shows it in the host's drop-down, which stays open until it is closed. The
 * edited clone is returned only if the control's ButtonAnswer is true. Escape or Enter in the
 * control closes the drop-down through the editor service stored by EditValue.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace TELRALOR.EMML.Controls
{
    /// <summary>
    /// TimeZoneConfigエディタ
    /// </summary>
    public class TimeZoneConfigEditor : UITypeEditor
    {
        // キャンセルフラグ
        private bool _cancel = false;
        // エディタサービス
        private IWindowsFormsEditorService _editorService = null;
        // エディタコントロール
        private TimeZoneConfigControl _control = null;

        /// <summary>
        /// コントロールエディタクラスのインスタンスを初期化する
        /// </summary>
        public TimeZoneConfigEditor()
        {
            // エディタコントロールを生成する
            _control = new TimeZoneConfigControl();
            // キープレスイベントを関連付ける
            _control.KeyPress += new KeyPressEventHandler(control_KeyPress);
        }

        /// <summary>
        /// 編集タイプを取得する
        /// </summary>
        /// <param name="context">状況説明コンテキスト</param>
        /// <returns>編集タイプ</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // ドロップダウンコントロールを使用する
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// プロパティ値編集ウインドウを表示する
        /// </summary>
        /// <param name="context">状況説明コンテキスト</param>
        /// <param name="provider">サービスプロバイダー</param>
        /// <param name="value">プロパティ値</param>
        /// <returns>プロパティ値</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _control.Visible = true;
            // コントローラーを取得する
            _editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // With no Windows Forms editor service from the provider, no drop-down is shown and
            // the incoming value is returned untouched.
            if (_editorService == null)
            {
                return value;
            }

            // エディタコントロールにプロパティ値を送る
            _control.Value = (value as TELRALOR.EMML.Node.TimeZoneConfig).Clone() as TELRALOR.EMML.Node.TimeZoneConfig;
            // キャンセルフラグをクリア
            _cancel = false;

            //  ドロップダウンターミナル
            _editorService.DropDownControl(_control);
            //  OK ボタンがクリックされているならば、
            //  編集結果をプロパティ値に代入する
            if (_control.ButtonAnswer)
            {
                // The clone replaces the value only here, so any other outcome discards the edits
                // and leaves the caller's original object in place.
                value = _control.Value;
            }

            // Either the original reference or the control's edited clone is handed back to the
            // property grid.
            return value;
        }

        /// <summary>
        /// キープレスイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントの発生元</param>
        /// <param name="e">イベントのデータ</param>
        private void control_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 押下されたキーに応じた処理を行う
            switch (e.KeyChar)
            {
                // Keys.Escape is 27 and Keys.Enter is 13, the same codes as the ESC and
                // carriage-return characters, so the casts match KeyChar.
                case (char)Keys.Escape:
                    _cancel = true;
                    _editorService.CloseDropDown();
                    break;
                case (char)Keys.Enter:
                    // Enter only closes the drop-down, so whether the edit is kept still depends
                    // on ButtonAnswer in EditValue.
                    _editorService.CloseDropDown();
                    break;
            }
        }
    }
}
