/*
 * A clickable skin thumbnail that remembers which tab and which skin slot it stands for. A click
 * moves the owning tab's highlight frame onto it and asks the tab's TargetMindNet to apply the
 * skin through ChangeCurrPageSkin(tabID, id). Painting adds a lock icon in the bottom-right corner
 * when the control is locked and its Id is above 3. Both the click and the DrawFrame setter reach
 * the tab through Parent.Parent, so the control must sit in a container whose own parent is a
 * BaseSkinTab.
 */
using PririRo.Properties;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using PririRo.Inner;

namespace PririRo.View
{
    public class SkinModelControl : PictureBox
    {

        private static int deflineWidth = 2;
        private static Color deflineColor = Color.FromArgb(0, 0, 200);

        private int _tabID;
        private Notifier _notifier;
        private int _id;
        private Image _lockIcon;
        private GraphicsPath _framePath;
        private bool _drawFrame;

        private MindNetPage _targetPage;
        private bool _isLock;

        private IContainer components = null;

        public SkinModelControl(int tabID)
        {
            InitializeComponent();
            _lockIcon = Resources.lock_icon;
            _tabID = tabID;
            _isLock = false;
        }

        internal int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        internal int TabID
        {
            get { return _tabID; }
            set { _tabID = value; }
        }

        private static int lockIconRightSpace = 5;
        private static int lockIconBottomSpace = 5;

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (_isLock)
            {
                // Ids 0 to 3 never get the icon, even when locked.
                if (this._id > 3)
                {
                    // Example: an 80x60 control with a 16x16 icon puts the icon at (59, 39), 5
                    // pixels in from the right and bottom edges.
                    int lockIconX = this.Width - SkinModelControl.lockIconRightSpace - this._lockIcon.Width;
                    int lockIconY = this.Height - SkinModelControl.lockIconBottomSpace - this._lockIcon.Height;
                    pe.Graphics.DrawImage(this._lockIcon, new Point(lockIconX, lockIconY));
                }
            }
        }

        /// <summary>
        /// Builds a closed rectangle inset by deflineWidth from the current Width and Height, so a
        /// later resize leaves it stale until this runs again.
        /// </summary>
        internal void InitFramePath()
        {
            GraphicsPath path = new GraphicsPath();
            Point p1 = new Point(deflineWidth, deflineWidth);
            Point p2 = new Point(Width - deflineWidth, deflineWidth);
            Point p3 = new Point(Width - deflineWidth, Height - deflineWidth);
            Point p4 = new Point(deflineWidth, Height - deflineWidth);
            Point[] points = new Point[] { p1, p2, p3, p4 };
            path.AddLines(points);
            path.CloseFigure();
            this._framePath = path;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            MMZGIOMgr.Track(MMZGIOMgr.Event_ChangeSkin);
            base.OnMouseClick(e);
            // The null check only catches a missing grandparent; a grandparent of another type
            // makes the explicit cast throw.
            BaseSkinTab tab = (BaseSkinTab)this.Parent.Parent;
            if (tab != null)
            {
                // Location is measured in this control's parent, so the frame lines up only if it
                // shares that parent.
                tab.SkinPictureFrame.Location = this.Location;
                tab.SkinPictureFrame.Show();
                tab.TargetMindNet.ChangeCurrPageSkin(_tabID, _id);
            }
        }

        /// <summary>
        /// Write-only: clears the flag on every model in the tab whose Id differs, then repaints
        /// the parent and all its children.
        /// </summary>
        private bool DrawFrame
        {
            set
            {
                _drawFrame = value;
                BaseSkinTab tab = (BaseSkinTab)this.Parent.Parent;
                foreach (SkinModelControl model in tab.Models)
                {
                    if (model.Id != _id)
                    {
                        model._drawFrame = false;
                    }
                }
                this.Parent.Invalidate(true);
            }
        }

        internal MindNetPage TargetPage
        {
            get { return _targetPage; }
            set { _targetPage = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
