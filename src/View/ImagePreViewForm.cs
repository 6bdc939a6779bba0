using System.Drawing;
using System.Windows.Forms;

namespace PririRo.View
{
    /// <summary>
    /// 图片预览窗口
    /// </summary>
    internal class ImagePreViewForm : Form
    {
        private PictureBox _preViewBox;

        internal ImagePreViewForm()
        {
            Text = "图片预览";
            StartPosition = FormStartPosition.CenterScreen;
            _preViewBox = new PictureBox();
            _preViewBox.Dock = DockStyle.Fill;
            _preViewBox.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(_preViewBox);
        }

        internal void SetPreImage(Image image)
        {
            _preViewBox.Image = image;
            if (image != null)
            {
                // 窗口按图片大小显示，不超过屏幕工作区
                Rectangle area = Screen.PrimaryScreen.WorkingArea;
                ClientSize = new Size(System.Math.Min(image.Width, area.Width), System.Math.Min(image.Height, area.Height));
            }
        }
    }
}
