/*
 * Paints a light blue rounded-rectangle outline with radius 8 and a 2-pixel pen over a picture
 * box. Every size change rebuilds the path and disposes the old one; OnPaint strokes whichever
 * path is current.
 */
using PririRo.Inner;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PririRo.View
{
    class MindNetModelSelectBack : PictureBox
    {
        private static Color defLineColor = Color.FromArgb(114, 178, 255);
        internal static int DefLineWidth = 2;

        private GraphicsPath _backPath;
        private Color _lineColor;
        private int _lineWidth;

        internal MindNetModelSelectBack()
        {
            _lineColor = defLineColor;
            _lineWidth = DefLineWidth;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            Graphics g = pe.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (Pen pen = new Pen(_lineColor, _lineWidth))
            {
                g.DrawPath(pen, _backPath);
            }
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            initBackPath();
        }

        private void initBackPath()
        {
            // The rectangle is inset by the line width on each side, so the stroke stays inside
            // the client area. Example: 50 by 30 gives (2,2,46,26).
            int originL = DefLineWidth;
            int originT = DefLineWidth;
            int width = ClientRectangle.Width - DefLineWidth * 2;
            int height = ClientRectangle.Height - DefLineWidth * 2;
            _backPath?.Dispose();
            _backPath = Util.GetRoundRectanglePath(new Rectangle(originL, originT, width, height), 8);
        }
    }
}
