/*
 * Builds a grid of theme thumbnail controls for one skin tab. LoadModels turns each image in
 * ModelImages into a SkinModelControl on a given parent, and ReflushLayout places those controls
 * in two columns by their Id. ModelImages must be filled before LoadModels, and LoadModels must
 * run before ReflushLayout, because the layout reads Models. InitSkinPictureFrame separately
 * creates a hidden frame on a given parent.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PririRo.View
{
    internal partial class BaseSkinTab : UserControl
    {
        internal BaseSkinTab()
        {
            InitializeComponent();
            // Both lists start empty so LoadModels and ReflushLayout can run before anything is
            // assigned; the setters can replace them.
            this._models = new List<SkinModelControl>();
            this._modelImages = new List<Image>();
        }

        private List<Image> _modelImages;
        internal List<Image> ModelImages
        {
            get { return _modelImages; }
            set { _modelImages = value; }
        }

        private List<SkinModelControl> _models;
        internal List<SkinModelControl> Models
        {
            get { return _models; }
            set { _models = value; }
        }

        private SkinPictureFrame _skinPictureFrame;

        internal SkinPictureFrame SkinPictureFrame
        {
            get { return _skinPictureFrame; }
            set { _skinPictureFrame = value; }
        }
        internal void InitSkinPictureFrame(Control parent)
        {
            _skinPictureFrame = new SkinPictureFrame();
            // The frame is created hidden; showing it is left to callers.
            _skinPictureFrame.Hide();

            _skinPictureFrame.Parent = parent;
            parent.Controls.Add(_skinPictureFrame);
        }

        private MindNet _targetMindNet;
        internal MindNet TargetMindNet
        {
            get { return _targetMindNet; }
            set { _targetMindNet = value; }
        }

        internal void LoadModels(Control parent)
        {
            if (ModelImages == null) return;
            for (int i = 0; i < _modelImages.Count; i++)
            {
                // Each control gets the tab number from getTabID and its index in ModelImages as
                // Id, which ReflushLayout later turns into a grid cell. Calling this again adds a
                // second set of controls to Models.
                SkinModelControl modelCtrl = new SkinModelControl(getTabID());
                modelCtrl.Id = i;
                modelCtrl.BackgroundImage = _modelImages[i];
                modelCtrl.BackgroundImageLayout = ImageLayout.Center;
                modelCtrl.Size = modelCtrl.BackgroundImage.Size;
                parent.Controls.Add(modelCtrl);
                modelCtrl.Parent = parent;
                Models.Add(modelCtrl);
            }
        }

        private int getTabID()
        {
            // Maps the concrete subclass to 0..3; any other subclass, including BaseSkinTab
            // itself, falls back to 0, the same as SkinTab1.
            if (this is SkinTab1)
            {
                return 0;
            }else if(this is SkinTab2)
            {
                return 1;
            }else if(this is SkinTab3)
            {
                return 2;
            }else if(this is SkinTab4)
            {
                return 3;
            }
            return 0;
        }

        private static int leftSpace = 14;
        private static int centerSapce = 9;
        private static int inLineSapce = 10;
        private static int topSapce = 10;

        //根据位置序号重新布局
        internal void ReflushLayout()
        {
            if (Models == null) return;
            if (Models.Count == 0) return;
            int col1_X = leftSpace;
            // The right column starts one first-model width plus the gap after the left margin; a
            // 120-pixel-wide first control gives 14 + 120 + 9 = 143.
            int col2_X = leftSpace + Models[0].Width + centerSapce;

            int crtColNumber = 0;//当前主题的列号，0-左列，1-右列
            int crtRowNumber = 0;//当前主题的行号，0,1,2,3,4,...

            foreach (SkinModelControl model in Models)
            {
                // Even Ids go left and odd Ids right, two per row. Id 3 on a 100-pixel-high
                // control gives column 1, row 1 and y = 10 + 1 * (100 + 10) = 120; Ids 0 and 1 get
                // y = 10, which the general formula would also give.
                crtColNumber = model.Id % 2;
                crtRowNumber = model.Id/2;

                int tmp_x = 0;
                int tmp_y = 0;
                if (crtColNumber == 0) { tmp_x = col1_X; }
                else if (crtColNumber == 1) { tmp_x = col2_X; }
                if (model.Id == 0 || model.Id == 1) { tmp_y = topSapce; }
                else { tmp_y = topSapce + crtRowNumber * (model.Height + inLineSapce); }

                model.Location = new Point(tmp_x, tmp_y);
               
            }
        }
    }
}
