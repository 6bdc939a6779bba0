/*
 * A skin tab that lists the twenty tab3 preview images as clickable thumbnails inside a docked
 * panel. Each Load places the highlight frame in the panel. The image list is then filled,
 * LoadModels builds the thumbnails and ReflushLayout arranges them, but only the first time, while
 * ModelImages is empty.
 */
using PririRo.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PririRo.View
{
    internal class SkinTab3 : BaseSkinTab
    {
        private Panel ModelPanel;
        private IContainer components = null;

        internal SkinTab3()
        {
            InitializeComponent();
            base.Load += new EventHandler(SkinTab3_Load);
        }

        private void SkinTab3_Load(object sender, EventArgs e)
        {
            InitSkinPictureFrame(this.ModelPanel);
            // Because the list is checked rather than a flag, any earlier fill of ModelImages also
            // skips building the thumbnails here.
            if (ModelImages.Count == 0)
            {
                loadModelPictures();
                LoadModels(this.ModelPanel);
                ReflushLayout();
            }
        }

        /// <summary>
        /// Adding order fixes the indices: default previews 1 to 4 land at 0 to 3, and previews 1
        /// to 16 at 4 to 19.
        /// </summary>
        private void loadModelPictures()
        {
            ModelImages.Add(Resources.skin_tab3_preview_default_1);
            ModelImages.Add(Resources.skin_tab3_preview_default_2);
            ModelImages.Add(Resources.skin_tab3_preview_default_3);
            ModelImages.Add(Resources.skin_tab3_preview_default_4);
            ModelImages.Add(Resources.skin_tab3_preview_1);
            ModelImages.Add(Resources.skin_tab3_preview_2);
            ModelImages.Add(Resources.skin_tab3_preview_3);
            ModelImages.Add(Resources.skin_tab3_preview_4);
            ModelImages.Add(Resources.skin_tab3_preview_5);
            ModelImages.Add(Resources.skin_tab3_preview_6);
            ModelImages.Add(Resources.skin_tab3_preview_7);
            ModelImages.Add(Resources.skin_tab3_preview_8);
            ModelImages.Add(Resources.skin_tab3_preview_9);
            ModelImages.Add(Resources.skin_tab3_preview_10);
            ModelImages.Add(Resources.skin_tab3_preview_11);
            ModelImages.Add(Resources.skin_tab3_preview_12);
            ModelImages.Add(Resources.skin_tab3_preview_13);
            ModelImages.Add(Resources.skin_tab3_preview_14);
            ModelImages.Add(Resources.skin_tab3_preview_15);
            ModelImages.Add(Resources.skin_tab3_preview_16);
        }

        /// <summary>
        /// Releases the designer container before the base tab disposes its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both the docked panel and the tab scroll; no minimum scroll size is set.
        /// </summary>
        private void InitializeComponent()
        {
            this.ModelPanel = new Panel();
            this.SuspendLayout();
            this.ModelPanel.AutoScroll = true;
            this.ModelPanel.Dock = DockStyle.Fill;
            this.ModelPanel.Location = new Point(0, 0);
            this.ModelPanel.Name = "ModelPanel";
            this.ModelPanel.Size = new Size(150, 150);
            this.ModelPanel.TabIndex = 1;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.ModelPanel);
            this.Name = "SkinTab3";
            this.ResumeLayout(false);
        }
    }
}
