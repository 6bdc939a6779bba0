using System.Drawing;
using System.Windows.Forms;

namespace PririRo.View
{
    /// <summary>
    /// 启动时的加载画面
    /// </summary>
    internal class LoadingForm : Form
    {
        internal LoadingForm()
        {
            Image image = PririRo.Properties.Resources.v1_1_4_loading;
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.BackColor = Color.White;
            this.BackgroundImage = image;
            this.BackgroundImageLayout = ImageLayout.Center;
            this.ClientSize = new Size(System.Math.Max(image.Width, 400), System.Math.Max(image.Height, 260));
        }
    }
}
