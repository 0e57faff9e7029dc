/*
 * Holds an icon size and a button look and copies both onto a C1 toolbar when SetToolBar is
 * called. Changing the properties has no effect on a toolbar until SetToolBar runs again.
 */
using C1.Win.C1Command;


namespace TELRALOR.EMML
{
    /// <summary>
    /// メインフォームのツールバー設定を行うためのクラス
    /// </summary>
    public class ToolBarSettings
    {
        #region フィールド

        /// <summary>
        /// Used as the toolbar's minimum button size.
        /// </summary>
        private int _iconSize = 36;
        /// <summary>
        /// By default the buttons show both text and image.
        /// </summary>
        private ButtonLookFlags _buttonLook = ButtonLookFlags.Text | ButtonLookFlags.Image;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// デフォルトのコンストラクタ
        /// </summary>
        public ToolBarSettings()
        {
        }
        #endregion


        #region プロパティ

        /// <summary>
        /// メインフォームのツールバーアイコンサイズ
        /// </summary>
        public int IconSize
        {
            get { return _iconSize; }
            set { _iconSize = value; }
        }
        /// <summary>
        /// メインフォームのツールバー設定
        /// </summary>
        public ButtonLookFlags ButtonLook
        {
            get { return _buttonLook; }
            set { _buttonLook = value; }
        }
        #endregion

        /// <summary>
        /// 引数のツールバーにサイズと設定を適用
        /// </summary>
        /// <param name="toolBar">適用先のツールバー</param>
        public void SetToolBar(C1ToolBar toolBar)
        {
            // Overwrites whatever size and look the toolbar had, and a null toolbar raises
            // NullReferenceException.
            toolBar.MinButtonSize = _iconSize;
            toolBar.ButtonLookHorz = _buttonLook;
        }

    }
}
