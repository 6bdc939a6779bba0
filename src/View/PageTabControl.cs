/*
 * Page tab item showing a caption and a close picture that swaps images on hover; PageIndex is a
 * string key kept so callers can tell which page the tab belongs to.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PririRo.View
{
    internal partial class PageTabControl : UserControl
    {
        private string _pageIndex;

        internal string PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        internal PageTabControl(string content,string pageIndex)
        {
            InitializeComponent();
            this.ContentLable.Text = content;
            this._pageIndex = pageIndex;
        }

        internal void HideDeleteBtn()
        {
            // Hiding the close picture leaves its hover handlers attached; they cannot fire while
            // it is hidden.
            this.PictureBox_DeleteBtn.Hide();
        }

        internal void ShowDeleteBtn()
        {
            this.PictureBox_DeleteBtn.Show();
        }

        internal void UpdateContent(string content)
        {
            this.ContentLable.Text = content;
        }

        internal void SetBackColor(Color backColor)
        {
            // The label and the control are coloured together so the caption blends into the tab.
            this.ContentLable.BackColor = backColor;
            this.BackColor = backColor;
        }

        private void pictureBox_DeleteBtn_MouseMove(object sender, MouseEventArgs e)
        {
            // MouseMove re-assigns the hover image on every move; MouseLeave restores the idle
            // image.
            this.PictureBox_DeleteBtn.BackgroundImage = Properties.Resources.tag_close_mouse_on;
        }

        private void pictureBox_DeleteBtn_MouseLeave(object sender, EventArgs e)
        {
            this.PictureBox_DeleteBtn.BackgroundImage = Properties.Resources.tag_close_mouse_off;
        }
    }
}
