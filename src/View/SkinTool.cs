/*
 * Hosts a row of four picture-box tab buttons above a scrolling panel of four skin pages. A click
 * passes through SkinTabButtonState, then reflushToolButtonStateImage swaps each button between
 * its pressed and default image and showSkinTab shows the matching page. ReflushView picks the tab
 * from a map model's layout and line type and places that page's picture frame on the model's
 * skin. Init must run before TargetMindNet is set or ReflushView is called, because the pages are
 * created only there.
 */
using System.Windows.Forms;
using System.Drawing;
using GuiLabs.Undo;

using PririRo;
using PririRo.Inner;

using ICSharpCode.SharpZipLib.Zip;
using PririRo.Properties;

namespace PririRo.View
{
    /// <summary>
    /// 样式Tab集合控件
    /// </summary>
    class SkinTool : UserControl
    {
        #region SkinTool

        /// <summary>
        /// 构造
        /// </summary>
        internal SkinTool()
        {
            InitializeComponent();
            // The pages are not created here; the tab fields stay null until Init.
            _tabButtonState = new SkinTabButtonState();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Only the components container is disposed here; child controls are left to the
                // base Dispose.
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel_SkinTab = new System.Windows.Forms.Panel();
            this.Tab4 = new System.Windows.Forms.PictureBox();
            this.Tab3 = new System.Windows.Forms.PictureBox();
            this.Tab2 = new System.Windows.Forms.PictureBox();
            this.Tab1 = new System.Windows.Forms.PictureBox();
            this.panel_SkinTabPanl = new System.Windows.Forms.Panel();
            this.panel_SkinTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Tab4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Tab3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Tab2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Tab1)).BeginInit();
            this.SuspendLayout();
            // 
            // panel_SkinTab
            // 
            this.panel_SkinTab.BackColor = System.Drawing.Color.White;
            this.panel_SkinTab.Controls.Add(this.Tab4);
            this.panel_SkinTab.Controls.Add(this.Tab3);
            this.panel_SkinTab.Controls.Add(this.Tab2);
            this.panel_SkinTab.Controls.Add(this.Tab1);
            this.panel_SkinTab.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_SkinTab.Location = new System.Drawing.Point(0, 0);
            this.panel_SkinTab.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel_SkinTab.Name = "panel_SkinTab";
            this.panel_SkinTab.Size = new System.Drawing.Size(200, 30);
            this.panel_SkinTab.TabIndex = 0;
            // 
            // Tab4
            // 
            this.Tab4.Dock = System.Windows.Forms.DockStyle.Left;
            this.Tab4.Image = PririRo.Properties.Resources.skin_tab4_default;
            this.Tab4.Location = new System.Drawing.Point(150, 0);
            this.Tab4.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Tab4.Name = "Tab4";
            this.Tab4.Size = new System.Drawing.Size(50, 30);
            this.Tab4.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.Tab4.TabIndex = 4;
            this.Tab4.TabStop = false;
            this.Tab4.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Tab4_MouseClick);
            // 
            // Tab3
            // 
            this.Tab3.Dock = System.Windows.Forms.DockStyle.Left;
            this.Tab3.Image = PririRo.Properties.Resources.skin_tab3_default;
            this.Tab3.Location = new System.Drawing.Point(100, 0);
            this.Tab3.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Tab3.Name = "Tab3";
            this.Tab3.Size = new System.Drawing.Size(50, 30);
            this.Tab3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.Tab3.TabIndex = 3;
            this.Tab3.TabStop = false;
            this.Tab3.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Tab3_MouseClick);
            // 
            // Tab2
            // 
            this.Tab2.Dock = System.Windows.Forms.DockStyle.Left;
            this.Tab2.Image = PririRo.Properties.Resources.skin_tab2_default;
            this.Tab2.Location = new System.Drawing.Point(50, 0);
            this.Tab2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Tab2.Name = "Tab2";
            this.Tab2.Size = new System.Drawing.Size(50, 30);
            this.Tab2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.Tab2.TabIndex = 2;
            this.Tab2.TabStop = false;
            this.Tab2.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Tab2_MouseClick);
            // 
            // Tab1
            // 
            this.Tab1.Dock = System.Windows.Forms.DockStyle.Left;
            this.Tab1.Image = PririRo.Properties.Resources.skin_tab1_default;
            this.Tab1.Location = new System.Drawing.Point(0, 0);
            this.Tab1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Tab1.Name = "Tab1";
            this.Tab1.Size = new System.Drawing.Size(50, 30);
            this.Tab1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.Tab1.TabIndex = 1;
            this.Tab1.TabStop = false;
            this.Tab1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Tab1_MouseClick);
            // 
            // panel_SkinTabPanl
            // 
            this.panel_SkinTabPanl.AutoScroll = true;
            this.panel_SkinTabPanl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_SkinTabPanl.Location = new System.Drawing.Point(0, 30);
            this.panel_SkinTabPanl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel_SkinTabPanl.Name = "panel_SkinTabPanl";
            this.panel_SkinTabPanl.Size = new System.Drawing.Size(200, 549);
            this.panel_SkinTabPanl.TabIndex = 1;
            // 
            // SkinTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.panel_SkinTabPanl);
            this.Controls.Add(this.panel_SkinTab);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "SkinTool";
            this.Size = new System.Drawing.Size(200, 579);
            this.panel_SkinTab.ResumeLayout(false);
            this.panel_SkinTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Tab4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Tab3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Tab2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Tab1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// 初始化函数
        /// </summary>
        internal void Init()
        {
            // The control hides itself, then creates the pages and selects Tab1, so button images
            // and the visible page agree from the start.
            Hide();
            initSkinTab();

            _tabButtonState.OnClick(SkinTabButtonType.Tab1);
            reflushToolButtonStateImage();
        }

        /// <summary>
        /// 初始化界面中的TAB Page
        /// </summary>
        private void initSkinTab()
        {
            _tab1 = new SkinTab1();
            _tab2 = new SkinTab2();
            _tab3 = new SkinTab3();
            _tab4 = new SkinTab4();
            // Pages 2 to 4 start hidden, leaving the first page as the only visible one until a
            // tab is chosen.
            _tab2.Hide();
            _tab3.Hide();
            _tab4.Hide();

            _tab1.Dock = DockStyle.Fill;
            _tab2.Dock = DockStyle.Fill;
            _tab3.Dock = DockStyle.Fill;
            _tab4.Dock = DockStyle.Fill;

            this.panel_SkinTabPanl.Controls.Add(_tab1);
            this.panel_SkinTabPanl.Controls.Add(_tab2);
            this.panel_SkinTabPanl.Controls.Add(_tab3);
            this.panel_SkinTabPanl.Controls.Add(_tab4);

            _tab1.Parent = this.panel_SkinTabPanl;
            _tab2.Parent = this.panel_SkinTabPanl;
            _tab3.Parent = this.panel_SkinTabPanl;
            _tab4.Parent = this.panel_SkinTabPanl;
        }
        /// <summary>
        /// 根据SkinToolButton中的状态刷新ButtonImage
        /// </summary>
        private void reflushToolButtonStateImage()
        {
            // Each button's image follows only its own flag; the page shown is chosen afterwards
            // from CurrPressedBtnType.
            if (!_tabButtonState.Tab1Checked)
            {
                this.Tab1.Image = PririRo.Properties.Resources.skin_tab1_default;
            }
            else
                this.Tab1.Image = PririRo.Properties.Resources.skin_tab1_pressed;

            if (!_tabButtonState.Tab2Checked)
            {
                this.Tab2.Image = PririRo.Properties.Resources.skin_tab2_default;
            }
            else
                this.Tab2.Image = PririRo.Properties.Resources.skin_tab2_pressed;

            if (!_tabButtonState.Tab3Checked)
            {
                this.Tab3.Image = PririRo.Properties.Resources.skin_tab3_default;
            }
            else
                this.Tab3.Image = PririRo.Properties.Resources.skin_tab3_pressed;

            if (!_tabButtonState.Tab4Checked)
            {
                this.Tab4.Image = PririRo.Properties.Resources.skin_tab4_default;
            }
            else
                this.Tab4.Image = PririRo.Properties.Resources.skin_tab4_pressed;

            showSkinTab();
        }
        /// <summary>
        /// 根据当前状态显示相应的Tab Page
        /// </summary>
        private void showSkinTab()
        {
            // Because CurrPressedBtnType falls back to Tab1, the first page is shown when no flag
            // is set.
            switch (_tabButtonState.CurrPressedBtnType)
            {
                case SkinTabButtonType.Tab1:
                    {
                        _tab1.Show();
                        _tab2.Hide();
                        _tab3.Hide();
                        _tab4.Hide();
                        break;
                    }
                case SkinTabButtonType.Tab2:
                    {
                        _tab2.Show();
                        _tab1.Hide();
                        _tab3.Hide();
                        _tab4.Hide();
                        break;
                    }
                case SkinTabButtonType.Tab3:
                    {
                        _tab3.Show();
                        _tab1.Hide();
                        _tab2.Hide();
                        _tab4.Hide();
                        break;
                    }
                case SkinTabButtonType.Tab4:
                    {
                        _tab4.Show();
                        _tab1.Hide();
                        _tab2.Hide();
                        _tab3.Hide();
                        break;
                    }
                default:
                    break;
            }
        }

        internal void Tab1_MouseClick(object sender, MouseEventArgs e)
        {
            // The handlers ignore sender and arguments, which lets ReflushView call them with
            // null.
            _tabButtonState.OnClick(SkinTabButtonType.Tab1);
            reflushToolButtonStateImage();
        }

        internal void Tab2_MouseClick(object sender, MouseEventArgs e)
        {
            _tabButtonState.OnClick(SkinTabButtonType.Tab2);
            reflushToolButtonStateImage();
        }

        internal void Tab3_MouseClick(object sender, MouseEventArgs e)
        {
            _tabButtonState.OnClick(SkinTabButtonType.Tab3);
            reflushToolButtonStateImage();
        }

        internal void Tab4_MouseClick(object sender, MouseEventArgs e)
        {
            _tabButtonState.OnClick(SkinTabButtonType.Tab4);
            reflushToolButtonStateImage();
        }

        internal void ReflushView(MMMapModel model)
        {
            BaseSkinTab selTab = null;

            // VertiLayout with Poly lines selects tab 2, VertiLayout with Normal lines tab 1,
            // HoriLayout tab 4 and Classical tab 3. Any other combination leaves the tab unchanged
            // and selTab null.
            switch (model.layoutType)
            {
                case PageLayoutType.VertiLayout:
                    {
                        if (model.lineType == MMLineType.Poly)
                        {
                            selTab = _tab2;

                            this.Tab2_MouseClick(null, null);
                        }
                        else if (model.lineType == MMLineType.Normal)
                        {
                            selTab = _tab1;

                            this.Tab1_MouseClick(null, null);
                        }
                        break;
                    }
                case PageLayoutType.HoriLayout:
                    selTab = _tab4;

                    this.Tab4_MouseClick(null, null);
                    break;
                case PageLayoutType.Classical:
                    selTab = _tab3;

                    this.Tab3_MouseClick(null, null);

                    break;
            }

            // Frames on all four pages are hidden first, so afterwards only the selected page's
            // frame can be visible.
            if (_tab1.SkinPictureFrame != null)
            {
                _tab1.SkinPictureFrame.Hide();
            }

            if (_tab2.SkinPictureFrame != null)
            {
                _tab2.SkinPictureFrame.Hide();
            }

            if (_tab3.SkinPictureFrame != null)
            {
                _tab3.SkinPictureFrame.Hide();
            }

            if (_tab4.SkinPictureFrame != null)
            {
                _tab4.SkinPictureFrame.Hide();
            }

            if (selTab != null)
            {
                // The frame moves over the skin control whose Id equals skinIndex. With no match
                // it stays hidden, and with several the last match's location is kept.
                foreach (SkinModelControl item in selTab.Models)
                {
                    if (item.Id == model.skinIndex)
                    {
                        selTab.SkinPictureFrame.Location = item.Location;

                        selTab.SkinPictureFrame.Show();
                    }
                }
            }
        }
        #endregion

        #region Data
        private SkinTabButtonState _tabButtonState;
        private MindNet _targetMindNet;
        private SkinTab1 _tab1;
        private SkinTab2 _tab2;
        private SkinTab3 _tab3;
        private SkinTab4 _tab4;

        private Panel panel_SkinTab;
        private PictureBox Tab4;
        private PictureBox Tab3;
        private PictureBox Tab2;
        private PictureBox Tab1;
        private Panel panel_SkinTabPanl;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Get/Set
        /// <summary>
        /// 当前思维导图类
        /// </summary>
        internal MindNet TargetMindNet
        {
            get { return _targetMindNet; }
            set
            {
                // The mind map is passed to all four pages, which must already exist from Init.
                _targetMindNet = value;

                _tab1.TargetMindNet = _targetMindNet;

                _tab2.TargetMindNet = _targetMindNet;

                _tab3.TargetMindNet = _targetMindNet;

                _tab4.TargetMindNet = _targetMindNet;
            }
        }

        #endregion
    }
}
