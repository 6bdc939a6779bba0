/*
 * Tracks which of four skin tab buttons is pressed, as four flags. OnClick sets one flag and
 * clears the rest, and CurrPressedBtnType reads the flags back in tab order.
 */
namespace PririRo.View
{
    /// <summary>
    /// 控件显示类型的按钮状态
    /// </summary>
    class SkinTabButtonState
    {
        #region SkinTabButtonState
        /// <summary>
        /// 构造
        /// </summary>
        internal SkinTabButtonState()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// 当前类型按钮按下后处理
        /// </summary>
        internal void OnClick(SkinTabButtonType type)
        {
            // A type other than the four tabs falls through to default and leaves the flags
            // unchanged.
            switch (type)
            {
                case SkinTabButtonType.Tab1:
                    {
                        this._tab1Checked = true;
                        this._tab2Checked = false;
                        this._tab3Checked = false;
                        this._tab4Checked = false;
                        break;
                    }
                case SkinTabButtonType.Tab2:
                    {
                        this._tab2Checked = true;
                        this._tab1Checked = false;
                        this._tab3Checked = false;
                        this._tab4Checked = false;
                        break;
                    }
                case SkinTabButtonType.Tab3:
                    {
                        this._tab3Checked = true;
                        this._tab1Checked = false;
                        this._tab2Checked = false;
                        this._tab4Checked = false;
                        break;
                    }
                case SkinTabButtonType.Tab4:
                    {
                        this._tab4Checked = true;
                        this._tab1Checked = false;
                        this._tab2Checked = false;
                        this._tab3Checked = false;
                        break;
                    }
                default:
                    break;
            }
        }

        #endregion

        #region Data

        private bool _tab1Checked = false;
        private bool _tab2Checked = false;
        private bool _tab3Checked = false;
        private bool _tab4Checked = false;
        #endregion

        #region Get/Set
        /// <summary>
        /// 得到当前按下的按钮类型
        /// </summary>
        internal SkinTabButtonType CurrPressedBtnType
        {
            get
            {
                // Tab1 is checked first. If the setters leave several flags true, the lowest tab
                // wins, so Tab2 and Tab3 both true gives Tab2. With none set the result is Tab1.
                if (this._tab1Checked)
                {
                    return SkinTabButtonType.Tab1;
                }
                else if (this._tab2Checked)
                {
                    return SkinTabButtonType.Tab2;
                }
                else if (this._tab3Checked)
                {
                    return SkinTabButtonType.Tab3;
                }
                else if (this._tab4Checked)
                {
                    return SkinTabButtonType.Tab4;
                }
                else
                    return SkinTabButtonType.Tab1;
            }
        }

        /// <summary>
        /// Unlike OnClick, these setters change a single flag without clearing the others.
        /// </summary>
        internal bool Tab1Checked
        {
            get { return this._tab1Checked; }
            set { this._tab1Checked = value; }
        }

        internal bool Tab2Checked
        {
            get { return this._tab2Checked; }
            set { this._tab2Checked = value; }
        }

        internal bool Tab3Checked
        {
            get { return this._tab3Checked; }
            set { this._tab3Checked = value; }
        }

        internal bool Tab4Checked
        {
            get { return this._tab4Checked; }
            set { this._tab4Checked = value; }
        }

        #endregion
    }
}
