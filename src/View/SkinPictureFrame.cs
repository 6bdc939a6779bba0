/*
 * A fixed 80x60 highlight frame that paints a 2-pixel light-blue rectangle outline. Its window
 * region is cut down to four thin edge strips, so the inside is not part of the control and
 * whatever lies beneath stays visible and clickable. The constructor sets the size before anything
 * else because both the outline path and the region are computed from Width and Height.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PririRo.View
{
    class SkinPictureFrame : PictureBox
    {
        private static int deflineWidth = 2;
        private static Color deflineColor = Color.FromArgb(48, 190, 255);
        private static int defWidth = 80;
        private static int defHeight = 60;
        private GraphicsPath _framePath;

        internal SkinPictureFrame()
        {
            this.Width = defWidth;
            this.Height = defHeight;
            initFramePath();
            setRegion();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Graphics graphics = pe.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen pen = new Pen(deflineColor, deflineWidth))
            {
                graphics.DrawPath(pen, _framePath);
            }
        }

        private void initFramePath()
        {
            // With the 80x60 size the outline runs through (2,2), (78,2), (78,58) and (2,58), and
            // the 2-pixel pen is centred on that line.
            GraphicsPath path = new GraphicsPath();
            Point p1 = new Point(deflineWidth, deflineWidth);
            Point p2 = new Point(this.Width - deflineWidth, deflineWidth);
            Point p3 = new Point(this.Width - deflineWidth, this.Height - deflineWidth);
            Point p4 = new Point(deflineWidth, this.Height - deflineWidth);
            Point[] points = new Point[] { p1, p2, p3, p4 };
            path.AddLines(points);
            path.CloseFigure();
            this._framePath = path;
        }

        private void setRegion()
        {
            GraphicsPath path = new GraphicsPath();
            // For 80x60 the strips are left (0,0,3,58), top (3,0,78,3), right (78,3,2,58) and
            // bottom (0,58,78,2), which together trace the border.
            Rectangle rect1 = new Rectangle(0, 0, deflineWidth + 1, this.Height - deflineWidth);
            Rectangle rect2 = new Rectangle(deflineWidth + 1, 0, this.Width - deflineWidth, deflineWidth + 1);
            Rectangle rect3 = new Rectangle(this.Width - deflineWidth, deflineWidth + 1, deflineWidth, this.Height - deflineWidth);
            Rectangle rect4 = new Rectangle(0, this.Height - deflineWidth, this.Width - deflineWidth, deflineWidth);
            path.AddRectangle(rect1);
            path.AddRectangle(rect2);
            path.AddRectangle(rect3);
            path.AddRectangle(rect4);
            this.Region = new Region(path);
        }
    }
}
