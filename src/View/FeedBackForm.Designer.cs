namespace PririRo.View
{
    partial class FeedBackForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.TextBox_FeedContent = new CCWin.SkinControl.SkinTextBox();
            this.TextBox_Email = new CCWin.SkinControl.SkinTextBox();
            this.skinButton_Commit = new CCWin.SkinControl.SkinButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(68, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "意见反馈：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(12, 130);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 17);
            this.label2.TabIndex = 1;
            this.label2.Text = "邮箱：";
            // 
            // TextBox_FeedContent
            // 
            this.TextBox_FeedContent.BackColor = System.Drawing.Color.Transparent;
            this.TextBox_FeedContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextBox_FeedContent.DownBack = null;
            this.TextBox_FeedContent.Icon = null;
            this.TextBox_FeedContent.IconIsButton = false;
            this.TextBox_FeedContent.IconMouseState = CCWin.SkinClass.ControlState.Normal;
            this.TextBox_FeedContent.IsPasswordChat = '\0';
            this.TextBox_FeedContent.IsSystemPasswordChar = false;
            this.TextBox_FeedContent.Lines = new string[0];
            this.TextBox_FeedContent.Location = new System.Drawing.Point(0, 0);
            this.TextBox_FeedContent.Margin = new System.Windows.Forms.Padding(0);
            this.TextBox_FeedContent.MaxLength = 32767;
            this.TextBox_FeedContent.MinimumSize = new System.Drawing.Size(28, 28);
            this.TextBox_FeedContent.MouseBack = null;
            this.TextBox_FeedContent.MouseState = CCWin.SkinClass.ControlState.Normal;
            this.TextBox_FeedContent.Multiline = true;
            this.TextBox_FeedContent.Name = "TextBox_FeedContent";
            this.TextBox_FeedContent.NormlBack = null;
            this.TextBox_FeedContent.Padding = new System.Windows.Forms.Padding(5);
            this.TextBox_FeedContent.ReadOnly = false;
            this.TextBox_FeedContent.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.TextBox_FeedContent.Size = new System.Drawing.Size(280, 80);
            // 
            // TextBox_FeedContent.BaseText
            // 
            this.TextBox_FeedContent.SkinTxt.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TextBox_FeedContent.SkinTxt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextBox_FeedContent.SkinTxt.Font = new System.Drawing.Font("微软雅黑", 9.75F);
            this.TextBox_FeedContent.SkinTxt.Location = new System.Drawing.Point(5, 5);
            this.TextBox_FeedContent.SkinTxt.Multiline = true;
            this.TextBox_FeedContent.SkinTxt.Name = "BaseText";
            this.TextBox_FeedContent.SkinTxt.Size = new System.Drawing.Size(270, 70);
            this.TextBox_FeedContent.SkinTxt.TabIndex = 0;
            this.TextBox_FeedContent.SkinTxt.WaterColor = System.Drawing.Color.FromArgb(127, 127, 127);
            this.TextBox_FeedContent.SkinTxt.WaterText = "请输入...";
            this.TextBox_FeedContent.TabIndex = 2;
            this.TextBox_FeedContent.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.TextBox_FeedContent.WaterColor = System.Drawing.Color.FromArgb(127, 127, 127);
            this.TextBox_FeedContent.WaterText = "请输入...";
            this.TextBox_FeedContent.WordWrap = true;
            this.TextBox_FeedContent.Paint += new System.Windows.Forms.PaintEventHandler(this.TextBox_FeedContent_Paint);
            // 
            // TextBox_Email
            // 
            this.TextBox_Email.BackColor = System.Drawing.Color.Transparent;
            this.TextBox_Email.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextBox_Email.DownBack = null;
            this.TextBox_Email.Icon = null;
            this.TextBox_Email.IconIsButton = false;
            this.TextBox_Email.IconMouseState = CCWin.SkinClass.ControlState.Normal;
            this.TextBox_Email.IsPasswordChat = '\0';
            this.TextBox_Email.IsSystemPasswordChar = false;
            this.TextBox_Email.Lines = new string[0];
            this.TextBox_Email.Location = new System.Drawing.Point(0, 0);
            this.TextBox_Email.Margin = new System.Windows.Forms.Padding(0);
            this.TextBox_Email.MaxLength = 32767;
            this.TextBox_Email.MinimumSize = new System.Drawing.Size(28, 28);
            this.TextBox_Email.MouseBack = null;
            this.TextBox_Email.MouseState = CCWin.SkinClass.ControlState.Normal;
            this.TextBox_Email.Multiline = true;
            this.TextBox_Email.Name = "TextBox_Email";
            this.TextBox_Email.NormlBack = null;
            this.TextBox_Email.Padding = new System.Windows.Forms.Padding(5);
            this.TextBox_Email.ReadOnly = false;
            this.TextBox_Email.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.TextBox_Email.Size = new System.Drawing.Size(280, 36);
            // 
            // TextBox_Email.BaseText
            // 
            this.TextBox_Email.SkinTxt.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TextBox_Email.SkinTxt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TextBox_Email.SkinTxt.Font = new System.Drawing.Font("微软雅黑", 9.75F);
            this.TextBox_Email.SkinTxt.Location = new System.Drawing.Point(5, 5);
            this.TextBox_Email.SkinTxt.Multiline = true;
            this.TextBox_Email.SkinTxt.Name = "BaseText";
            this.TextBox_Email.SkinTxt.Size = new System.Drawing.Size(270, 26);
            this.TextBox_Email.SkinTxt.TabIndex = 0;
            this.TextBox_Email.SkinTxt.WaterColor = System.Drawing.Color.FromArgb(127, 127, 127);
            this.TextBox_Email.SkinTxt.WaterText = "";
            this.TextBox_Email.TabIndex = 6;
            this.TextBox_Email.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.TextBox_Email.WaterColor = System.Drawing.Color.FromArgb(127, 127, 127);
            this.TextBox_Email.WaterText = "";
            this.TextBox_Email.WordWrap = true;
            // 
            // skinButton_Commit
            // 
            this.skinButton_Commit.BackColor = System.Drawing.Color.Transparent;
            this.skinButton_Commit.BaseColor = System.Drawing.Color.FromArgb(66, 150, 250);
            this.skinButton_Commit.BorderColor = System.Drawing.Color.FromArgb(66, 150, 250);
            this.skinButton_Commit.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton_Commit.DownBack = null;
            this.skinButton_Commit.DownBaseColor = System.Drawing.Color.FromArgb(66, 150, 250);
            this.skinButton_Commit.Enabled = false;
            this.skinButton_Commit.FadeGlow = false;
            this.skinButton_Commit.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.skinButton_Commit.ForeColor = System.Drawing.Color.White;
            this.skinButton_Commit.GlowColor = System.Drawing.Color.FromArgb(66, 150, 250);
            this.skinButton_Commit.InnerBorderColor = System.Drawing.Color.FromArgb(66, 150, 250);
            this.skinButton_Commit.IsDrawBorder = false;
            this.skinButton_Commit.IsDrawGlass = false;
            this.skinButton_Commit.Location = new System.Drawing.Point(105, 218);
            this.skinButton_Commit.MouseBack = null;
            this.skinButton_Commit.Name = "skinButton_Commit";
            this.skinButton_Commit.NormlBack = null;
            this.skinButton_Commit.Radius = 4;
            this.skinButton_Commit.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.skinButton_Commit.Size = new System.Drawing.Size(100, 24);
            this.skinButton_Commit.TabIndex = 7;
            this.skinButton_Commit.Text = "发送";
            this.skinButton_Commit.UseVisualStyleBackColor = false;
            this.skinButton_Commit.Click += new System.EventHandler(this.skinButton_Commit_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.TextBox_FeedContent);
            this.panel1.Location = new System.Drawing.Point(15, 35);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(280, 80);
            this.panel1.TabIndex = 8;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.TextBox_Email);
            this.panel2.Location = new System.Drawing.Point(15, 149);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(280, 36);
            this.panel2.TabIndex = 9;
            // 
            // FeedBackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(304, 275);
            this.CloseDownBack = global::PririRo.Properties.Resources.software_quit_slip;
            this.CloseMouseBack = global::PririRo.Properties.Resources.software_quit_slip;
            this.CloseNormlBack = global::PririRo.Properties.Resources.software_quit;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.skinButton_Commit);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeedBackForm";
            this.RoundStyle = CCWin.SkinClass.RoundStyle.None;
            this.ShowBorder = false;
            this.ShowDrawIcon = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private CCWin.SkinControl.SkinTextBox TextBox_FeedContent;
        private CCWin.SkinControl.SkinTextBox TextBox_Email;
        private CCWin.SkinControl.SkinButton skinButton_Commit;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
    }
}
