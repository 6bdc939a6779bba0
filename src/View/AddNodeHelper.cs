/*
 * Shows a floating panel over a target node that outlines the node with a rounded,
 * semi-transparent blue border and puts two icon buttons in a strip along its bottom. Setting
 * TatgetNode stores the node and runs InitInnerLayout, which rebuilds the outline path, moves the
 * panel onto the node, sizes it and places the buttons. OnPaint then strokes the stored path. The
 * left button asks the target node for a new child of type Label, and the right button asks for
 * one of type Normal.
 */
using PririRo.Inner;
using PririRo.Properties;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PririRo.View
{
    class AddNodeHelper : Panel
    {
        /// <summary>
        /// The outline that OnPaint strokes. It stays null until a non-null target is laid out, so
        /// nothing is drawn before then; each layout disposes the old path and replaces it.
        /// </summary>
        private GraphicsPath _path;
        private PictureBox _addNoteNodeBtn;
        private PictureBox _addNormalNodeBtn;
        private MMNormalNode _targetNode;

        /// <summary>
        /// The rounded rectangle is offset by half this width so the stroke, which is centred on
        /// the path, is not clipped at the top and left edges.
        /// </summary>
        private static int defPenWidth = 2;
        private static Color defPenColor = Color.FromArgb(150, 0, 0, 255);

        internal AddNodeHelper(Control parent)
        {
            // The panel is hidden and attached to the given parent; the constructor never shows
            // it.
            Hide();
            parent.Controls.Add(this);
            Parent = parent;
            init();
        }

        private void init()
        {
            _addNoteNodeBtn = new PictureBox();
            _addNoteNodeBtn.BackgroundImage = Resources.node_note_icon;
            _addNoteNodeBtn.BackgroundImageLayout = ImageLayout.Center;
            // Each button takes the size of its icon, so the layout uses the icon height as the
            // height of the button strip.
            _addNoteNodeBtn.Size = _addNoteNodeBtn.BackgroundImage.Size;
            _addNoteNodeBtn.MouseClick += _addNoteNodeBtn_MouseClick;

            _addNormalNodeBtn = new PictureBox();
            _addNormalNodeBtn.BackgroundImage = Resources.add;
            _addNormalNodeBtn.BackgroundImageLayout = ImageLayout.Center;
            _addNormalNodeBtn.Size = _addNormalNodeBtn.BackgroundImage.Size;
            _addNormalNodeBtn.MouseClick += _addNormalNodeBtn_MouseClick;

            Controls.Add(_addNormalNodeBtn);
            Controls.Add(_addNoteNodeBtn);

            _addNormalNodeBtn.Parent = this;
            _addNoteNodeBtn.Parent = this;
        }

        private void _addNormalNodeBtn_MouseClick(object sender, MouseEventArgs e)
        {
            // Requires TatgetNode to have been set before a click.
            _targetNode.CreateNewChildNode(MMNodeType.Normal);
        }

        private void _addNoteNodeBtn_MouseClick(object sender, MouseEventArgs e)
        {
            _targetNode.CreateNewChildNode(MMNodeType.Label);
        }

        internal MMNormalNode TatgetNode
        {
            get
            {
                return _targetNode;
            }
            set
            {
                // A null value keeps the previous path and position, because InitInnerLayout
                // returns at once.
                _targetNode = value;
                //创建按钮与Panel的链表图形

                InitInnerLayout();
            }
        }

        internal void InitInnerLayout()
        {
            if (_targetNode == null) return;
            // Example: with a pen width of 2, the origin is (1,1). A node 100 wide whose BackCtrl
            // is 40 high gives a rectangle of (1,1,102,42) with corner radius 10, and a panel 104
            // wide.
            int originL = defPenWidth / 2;
            int originT = defPenWidth / 2;
            int width = _targetNode.Width + defPenWidth;
            int height = _targetNode.BackCtrl.Height + defPenWidth;
            Rectangle rect = new Rectangle(originL, originT, width, height);
            GraphicsPath path = Util.GetRoundRectanglePath(rect, 10);
            _path?.Dispose();
            _path = path;
            Location = TatgetNode.Location;
            // The panel is one pen width wider than the outline, so its right edge stays inside.
            Width = rect.Width + defPenWidth;
            // The added height is the strip for the buttons. With the numbers above and 16-pixel
            // icons, Height is 58, and both buttons sit at y 42, one in each bottom corner.
            Height = rect.Height + _addNormalNodeBtn.Height;
            //设置按钮的位置
            _addNoteNodeBtn.Location = new Point(0, Height - _addNoteNodeBtn.Height);
            _addNormalNodeBtn.Location = new Point(Width - _addNormalNodeBtn.Width, Height - _addNormalNodeBtn.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_path != null)
            {
                Graphics graph = e.Graphics;
                graph.SmoothingMode = SmoothingMode.AntiAlias;
                // The pen is made and disposed on every paint; the shared path is only read here.
                using (Pen pen = new Pen(defPenColor, defPenWidth))
                {
                    graph.DrawPath(pen, _path);
                }
            }
        }
    }
}
