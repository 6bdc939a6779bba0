/*
 * Shows a feedback box and an email box, then on send passes both texts to
 * Util.SendFeedBack2Server and closes with DialogResult.OK. The send button starts disabled, and
 * only the feedback box's Paint handler turns it on.
 */
using System;
using System.Windows.Forms;
using CCWin;
using CCWin.SkinControl;
using PririRo.Inner;

namespace PririRo.View
{
    public partial class FeedBackForm : CCWin.CCSkinMain
    {
        public FeedBackForm() {
            InitializeComponent();
        }

        /// <summary>
        /// The button is enabled only when the feedback box repaints with text, and nothing here
        /// disables it again.
        /// </summary>
        private void TextBox_FeedContent_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
            if (!string.IsNullOrEmpty(this.TextBox_FeedContent.Text)) {
                this.skinButton_Commit.Enabled = true;
            }
        }

        private void skinButton_Commit_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.OK;
            Util.SendFeedBack2Server(this.FeedContent, this.Email);
            this.Close();
        }

        private void button_Cancel_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        internal string FeedContent {
            get { return this.TextBox_FeedContent.Text; }
        }

        internal string Email {
            get { return this.TextBox_Email.Text; }
            set { this.TextBox_Email.Text = value; }
        }
    }
}
