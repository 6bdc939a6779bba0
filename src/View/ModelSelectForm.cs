/*
 * Shows four layout templates as clickable pictures with captions and returns the chosen one as a
 * dialog result. A click on a picture or its caption calls SelectModel, which moves the highlight
 * behind that picture and enables the create button. A double-click or the button calls
 * ChooseModel, which closes with OK only once something is selected. The caller then reads
 * LayoutType and LineType, which look up the selected index in parallel static arrays.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PririRo.Inner;

namespace PririRo.View
{
    /// <summary>
    /// 模板选择窗口：样式面板的四种布局各一个模板，MindNetModelSelectBack 标出选中的模板
    /// </summary>
    internal class ModelSelectForm : Form
    {
        /// <summary>
        /// The four arrays are parallel, so index i describes template i, and they must keep the
        /// same order as the images in the constructor. Templates 0 and 1 share VertiLayout and
        /// differ only in line type.
        /// </summary>
        private static string[] modelNames = { "竖向布局", "竖向折线布局", "经典布局", "横向布局" };
        private static PageLayoutType[] modelLayouts = { PageLayoutType.VertiLayout, PageLayoutType.VertiLayout, PageLayoutType.Classical, PageLayoutType.HoriLayout };
        private static MMLineType[] modelLines = { MMLineType.Normal, MMLineType.Poly, MMLineType.Normal, MMLineType.Normal };
        private static Size modelSize = new Size(120, 90);
        private static int modelSpace = 30;
        private static int backPadding = 6;

        private PictureBox[] _models = new PictureBox[4];
        private MindNetModelSelectBack _selectBack;
        private Button _createBtn;
        private int _selectedIndex = -1;

        internal ModelSelectForm()
        {
            Image[] images = { PririRo.Properties.Resources.layout_style_1, PririRo.Properties.Resources.layout_style_2,
                PririRo.Properties.Resources.layout_style_3, PririRo.Properties.Resources.layout_style_4 };
            this.Text = "选择模板";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = Color.White;
            // The width is 30 + 4 × (120 + 30) = 630, which leaves a 30-pixel gap before, between
            // and after the pictures.
            this.ClientSize = new Size(modelSpace + 4 * (modelSize.Width + modelSpace), 200);

            _selectBack = new MindNetModelSelectBack();
            // The highlight is 132 × 122: the picture plus its 20-pixel caption, with 6 pixels on
            // each side.
            _selectBack.Size = new Size(modelSize.Width + backPadding * 2, modelSize.Height + 20 + backPadding * 2);
            _selectBack.Hide();
            for (int i = 0; i < 4; i++)
            {
                // This copy is made on each pass because every handler would otherwise share i and
                // see 4 when clicked.
                int index = i;
                PictureBox model = new PictureBox();
                model.Size = modelSize;
                // The pictures start at x = 30, 180, 330 and 480, all at y = 20.
                model.Location = new Point(modelSpace + i * (modelSize.Width + modelSpace), 20);
                model.BackColor = Color.FromArgb(247, 247, 247);
                model.Image = images[i];
                model.SizeMode = PictureBoxSizeMode.CenterImage;
                model.Click += (s, e) => SelectModel(index);
                model.DoubleClick += (s, e) => { SelectModel(index); ChooseModel(); };
                Label label = new Label();
                label.Text = modelNames[i];
                label.TextAlign = ContentAlignment.MiddleCenter;
                label.Bounds = new Rectangle(model.Left, model.Bottom, modelSize.Width, 20);
                label.Click += (s, e) => SelectModel(index);
                _models[i] = model;
                this.Controls.Add(model);
                this.Controls.Add(label);
            }
            this.Controls.Add(_selectBack);

            _createBtn = new Button();
            _createBtn.Text = "创建";
            _createBtn.Enabled = false;
            _createBtn.Size = new Size(80, 28);
            // The button sits at x = 630 − 30 − 80 = 520, so its right edge lines up with the last
            // picture at 600.
            _createBtn.Location = new Point(this.ClientSize.Width - modelSpace - 80, 155);
            _createBtn.Click += (s, e) => ChooseModel();
            this.Controls.Add(_createBtn);
        }

        /// <summary>
        /// 选中一个模板，用 MindNetModelSelectBack 标出
        /// </summary>
        internal void SelectModel(int index)
        {
            _selectedIndex = index;
            _selectBack.Location = new Point(_models[index].Left - backPadding, _models[index].Top - backPadding);
            _selectBack.Show();
            // The highlight goes behind the picture and caption, so only its 6-pixel border shows
            // around them.
            _selectBack.SendToBack();
            _createBtn.Enabled = true;
        }

        /// <summary>
        /// 确认选中的模板并关闭窗口
        /// </summary>
        internal void ChooseModel()
        {
            if (_selectedIndex < 0) return;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        internal PageLayoutType LayoutType
        {
            // This is only meaningful after an OK result, because _selectedIndex stays −1 until a
            // template is selected.
            get { return modelLayouts[_selectedIndex]; }
        }

        internal MMLineType LineType
        {
            get { return modelLines[_selectedIndex]; }
        }
    }
}
