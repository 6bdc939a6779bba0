/*
 * A hidden label of fixed size adds itself to the given parent and paints itself as a translucent
 * red rounded box with a thin light border, with red text centered on it. The constructor sets the
 * size before setRegion, because the clip region is built from Width and Height. OnPaint draws the
 * fill, then the border, then the base text. All three rounded paths use radius 6 and are inset by
 * multiples of DefPenWidth.
 */
#region

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PririRo.Inner;

#endregion

namespace PririRo.View
{
    public class NodeMoveTipLable : Label
    {
        private System.ComponentModel.IContainer components = null;
        private static Color DefBorderColor = Color.FromArgb( 214, 219, 233 );
        /// <summary>
        /// An alpha of 100 out of 255 makes the fill partly see-through.
        /// </summary>
        private static Color DefBackColor = Color.FromArgb( 100, 255, 0, 0 );
        private static int DefPenWidth = 1;

        public NodeMoveTipLable( Control parent )
        {
            #region 属性设置

            InitializeComponent();
            // The label stays invisible until a caller shows it.
            Hide();

            parent.Controls.Add( this );
            Parent = parent;

            AutoSize = false;

            Size = new Size( 100, 30 );
            Text = "成为子节点";

            Font = new System.Drawing.Font( "微软雅黑", 11F, FontStyle.Regular );

            TextAlign = ContentAlignment.MiddleCenter;

            ForeColor = Color.Red;

            #endregion

            // The region is built only here, so a later resize leaves the old clip shape in place.
            setRegion();
        }

        protected override void OnPaint( PaintEventArgs pe )
        {
            Graphics graphics = pe.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Filling first and calling base.OnPaint last puts the text above the fill and the
            // border.
            using( SolidBrush brush = getBrush() )
            using( GraphicsPath fillPath = getFillPath() )
            {
                graphics.FillPath( brush, fillPath );
            }

            using( Pen pen = getPen() )
            using( GraphicsPath borderPath = getBorderPath() )
            {
                graphics.DrawPath( pen, borderPath );
            }

            base.OnPaint( pe );
        }

        /// <summary>
        /// With a size of 100x30 this gives the rectangle (1,1,99,29). Everything outside the
        /// rounded shape is clipped, which leaves the corners transparent.
        /// </summary>
        private void setRegion()
        {
            int x = DefPenWidth;
            int y = DefPenWidth;
            int width = Width - DefPenWidth;
            int height = Height - DefPenWidth;

            Rectangle rectangle = new Rectangle( x, y, width, height );
            int radius = 6;

            Region = new Region(
                Util.GetRoundRectanglePath( rectangle, radius ) );
        }

        private GraphicsPath getBorderPath()
        {
            int x = DefPenWidth;
            int y = DefPenWidth;
            // For 100x30 this gives (1,1,98,28), so the right edge at x 99 stays inside the
            // region.
            int width = Width - 2 * DefPenWidth;
            int height = Height - 2 * DefPenWidth;

            Rectangle rectangle = new Rectangle( x, y, width, height );
            int radius = 6;

            return Util.GetRoundRectanglePath( rectangle, radius );
        }

        private GraphicsPath getFillPath()
        {
            int x = 2 * DefPenWidth;
            int y = 2 * DefPenWidth;
            // For 100x30 this gives (2,2,96,26), one pixel inside the border.
            int width = Width - 4 * DefPenWidth;
            int height = Height - 4 * DefPenWidth;

            Rectangle rectangle = new Rectangle( x, y, width, height );
            int radius = 6;

            return Util.GetRoundRectanglePath( rectangle, radius );
        }

        private Pen getPen()
        {
            // Each paint creates a new pen, and OnPaint disposes it through using.
            return new Pen( DefBorderColor, DefPenWidth );
        }

        private SolidBrush getBrush()
        {
            return new SolidBrush( DefBackColor );
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
