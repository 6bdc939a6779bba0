namespace PririRo.View
{
    partial class MindNet
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip_Main = new System.Windows.Forms.ToolStrip();
            this.toolBtn_NewMap = new System.Windows.Forms.ToolStripButton();
            this.toolBtn_NewFolder = new System.Windows.Forms.ToolStripButton();
            this.toolBtn_Export = new System.Windows.Forms.ToolStripButton();
            this.toolBtn_Undo = new System.Windows.Forms.ToolStripButton();
            this.toolBtn_Redo = new System.Windows.Forms.ToolStripButton();
            this.toolBtn_ZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolBtn_ZoomOut = new System.Windows.Forms.ToolStripButton();
            this.toolBtn_Skin = new System.Windows.Forms.ToolStripButton();
            this.toolBtn_FeedBack = new System.Windows.Forms.ToolStripButton();
            this.panel_Left = new System.Windows.Forms.Panel();
            this.treeView_File = new System.Windows.Forms.TreeView();
            this.contextMenu_File = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItem_NewMap = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_NewFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Rename = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList_File = new System.Windows.Forms.ImageList(this.components);
            this.panel_Right = new System.Windows.Forms.Panel();
            this.tabControl_Right = new System.Windows.Forms.TabControl();
            this.tabPage_Skin = new System.Windows.Forms.TabPage();
            this.skinTool = new PririRo.View.SkinTool();
            this.tabPage_Search = new System.Windows.Forms.TabPage();
            this.treeView_Search = new System.Windows.Forms.TreeView();
            this.imageList_Search = new System.Windows.Forms.ImageList(this.components);
            this.textBox_Search = new System.Windows.Forms.TextBox();
            this.panel_Center = new System.Windows.Forms.Panel();
            this.panel_Page = new System.Windows.Forms.Panel();
            this.panel_Tabs = new System.Windows.Forms.FlowLayoutPanel();
            this.toolStrip_Main.SuspendLayout();
            this.panel_Left.SuspendLayout();
            this.contextMenu_File.SuspendLayout();
            this.panel_Right.SuspendLayout();
            this.tabControl_Right.SuspendLayout();
            this.tabPage_Skin.SuspendLayout();
            this.tabPage_Search.SuspendLayout();
            this.panel_Center.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip_Main
            // 
            this.toolStrip_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBtn_NewMap,
            this.toolBtn_NewFolder,
            this.toolBtn_Export,
            new System.Windows.Forms.ToolStripSeparator(),
            this.toolBtn_Undo,
            this.toolBtn_Redo,
            new System.Windows.Forms.ToolStripSeparator(),
            this.toolBtn_ZoomIn,
            this.toolBtn_ZoomOut,
            new System.Windows.Forms.ToolStripSeparator(),
            this.toolBtn_Skin,
            this.toolBtn_FeedBack});
            this.toolStrip_Main.Location = new System.Drawing.Point(0, 0);
            this.toolStrip_Main.Name = "toolStrip_Main";
            this.toolStrip_Main.Size = new System.Drawing.Size(1000, 25);
            this.toolStrip_Main.TabIndex = 0;
            // 
            // toolBtn_NewMap
            // 
            this.toolBtn_NewMap.Image = global::PririRo.Properties.Resources.tool_new_map_icon;
            this.toolBtn_NewMap.Name = "toolBtn_NewMap";
            this.toolBtn_NewMap.Text = "新建导图";
            this.toolBtn_NewMap.Click += new System.EventHandler(this.toolBtn_NewMap_Click);
            // 
            // toolBtn_NewFolder
            // 
            this.toolBtn_NewFolder.Image = global::PririRo.Properties.Resources.tool_new_folder_icon;
            this.toolBtn_NewFolder.Name = "toolBtn_NewFolder";
            this.toolBtn_NewFolder.Text = "新建文件夹";
            this.toolBtn_NewFolder.Click += new System.EventHandler(this.toolBtn_NewFolder_Click);
            // 
            // toolBtn_Export
            // 
            this.toolBtn_Export.Image = global::PririRo.Properties.Resources.tool_share_icon;
            this.toolBtn_Export.Name = "toolBtn_Export";
            this.toolBtn_Export.Text = "导出";
            this.toolBtn_Export.Click += new System.EventHandler(this.toolBtn_Export_Click);
            // 
            // toolBtn_Undo
            // 
            this.toolBtn_Undo.Enabled = false;
            this.toolBtn_Undo.Image = global::PririRo.Properties.Resources.tool_back_icon;
            this.toolBtn_Undo.Name = "toolBtn_Undo";
            this.toolBtn_Undo.Text = "撤销";
            this.toolBtn_Undo.Click += new System.EventHandler(this.toolBtn_Undo_Click);
            // 
            // toolBtn_Redo
            // 
            this.toolBtn_Redo.Enabled = false;
            this.toolBtn_Redo.Image = global::PririRo.Properties.Resources.tool_forward_icon;
            this.toolBtn_Redo.Name = "toolBtn_Redo";
            this.toolBtn_Redo.Text = "重做";
            this.toolBtn_Redo.Click += new System.EventHandler(this.toolBtn_Redo_Click);
            // 
            // toolBtn_ZoomIn
            // 
            this.toolBtn_ZoomIn.Image = global::PririRo.Properties.Resources.tool_magnifier_enlarge_icon;
            this.toolBtn_ZoomIn.Name = "toolBtn_ZoomIn";
            this.toolBtn_ZoomIn.Text = "放大";
            this.toolBtn_ZoomIn.Click += new System.EventHandler(this.toolBtn_ZoomIn_Click);
            // 
            // toolBtn_ZoomOut
            // 
            this.toolBtn_ZoomOut.Image = global::PririRo.Properties.Resources.tool_magnifier_narrow_icon;
            this.toolBtn_ZoomOut.Name = "toolBtn_ZoomOut";
            this.toolBtn_ZoomOut.Text = "缩小";
            this.toolBtn_ZoomOut.Click += new System.EventHandler(this.toolBtn_ZoomOut_Click);
            // 
            // toolBtn_Skin
            // 
            this.toolBtn_Skin.Checked = true;
            this.toolBtn_Skin.Image = global::PririRo.Properties.Resources.tool_skin_default;
            this.toolBtn_Skin.Name = "toolBtn_Skin";
            this.toolBtn_Skin.Text = "样式";
            this.toolBtn_Skin.Click += new System.EventHandler(this.toolBtn_Skin_Click);
            // 
            // toolBtn_FeedBack
            // 
            this.toolBtn_FeedBack.Image = global::PririRo.Properties.Resources.tool_feed_icon;
            this.toolBtn_FeedBack.Name = "toolBtn_FeedBack";
            this.toolBtn_FeedBack.Text = "反馈";
            this.toolBtn_FeedBack.Click += new System.EventHandler(this.toolBtn_FeedBack_Click);
            // 
            // panel_Left
            // 
            this.panel_Left.Controls.Add(this.treeView_File);
            this.panel_Left.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel_Left.Name = "panel_Left";
            this.panel_Left.Size = new System.Drawing.Size(200, 675);
            this.panel_Left.TabIndex = 1;
            // 
            // treeView_File
            // 
            this.treeView_File.AllowDrop = true;
            this.treeView_File.ContextMenuStrip = this.contextMenu_File;
            this.treeView_File.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView_File.HideSelection = false;
            this.treeView_File.ImageList = this.imageList_File;
            this.treeView_File.LabelEdit = true;
            this.treeView_File.Name = "treeView_File";
            this.treeView_File.TabIndex = 0;
            this.treeView_File.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_File_BeforeLabelEdit);
            this.treeView_File.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeView_File_AfterLabelEdit);
            this.treeView_File.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView_File_ItemDrag);
            this.treeView_File.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_File_NodeMouseClick);
            this.treeView_File.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView_File_DragDrop);
            this.treeView_File.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView_File_DragOver);
            // 
            // contextMenu_File
            // 
            this.contextMenu_File.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItem_NewMap,
            this.menuItem_NewFolder,
            this.menuItem_Rename,
            this.menuItem_Delete});
            this.contextMenu_File.Name = "contextMenu_File";
            this.contextMenu_File.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_File_Opening);
            // 
            // menuItem_NewMap
            // 
            this.menuItem_NewMap.Image = global::PririRo.Properties.Resources.pop_new_project_icon;
            this.menuItem_NewMap.Name = "menuItem_NewMap";
            this.menuItem_NewMap.Text = "新建导图";
            this.menuItem_NewMap.Click += new System.EventHandler(this.toolBtn_NewMap_Click);
            // 
            // menuItem_NewFolder
            // 
            this.menuItem_NewFolder.Image = global::PririRo.Properties.Resources.pop_new_folder_icon;
            this.menuItem_NewFolder.Name = "menuItem_NewFolder";
            this.menuItem_NewFolder.Text = "新建文件夹";
            this.menuItem_NewFolder.Click += new System.EventHandler(this.toolBtn_NewFolder_Click);
            // 
            // menuItem_Rename
            // 
            this.menuItem_Rename.Image = global::PririRo.Properties.Resources.pop_edit_icon;
            this.menuItem_Rename.Name = "menuItem_Rename";
            this.menuItem_Rename.Text = "重命名";
            this.menuItem_Rename.Click += new System.EventHandler(this.menuItem_Rename_Click);
            // 
            // menuItem_Delete
            // 
            this.menuItem_Delete.Image = global::PririRo.Properties.Resources.pop_delete_icon;
            this.menuItem_Delete.Name = "menuItem_Delete";
            this.menuItem_Delete.Text = "删除";
            this.menuItem_Delete.Click += new System.EventHandler(this.menuItem_Delete_Click);
            // 
            // imageList_File
            // 
            this.imageList_File.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList_File.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList_File.Images.Add(global::PririRo.Properties.Resources.list_map);
            this.imageList_File.Images.Add(global::PririRo.Properties.Resources.list_folder);
            this.imageList_File.Images.Add(global::PririRo.Properties.Resources.list_map_white_icon);
            // 
            // panel_Right
            // 
            this.panel_Right.Controls.Add(this.tabControl_Right);
            this.panel_Right.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel_Right.Name = "panel_Right";
            this.panel_Right.Size = new System.Drawing.Size(230, 675);
            this.panel_Right.TabIndex = 2;
            // 
            // tabControl_Right
            // 
            this.tabControl_Right.Controls.Add(this.tabPage_Skin);
            this.tabControl_Right.Controls.Add(this.tabPage_Search);
            this.tabControl_Right.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl_Right.Name = "tabControl_Right";
            this.tabControl_Right.SelectedIndex = 0;
            this.tabControl_Right.TabIndex = 0;
            // 
            // tabPage_Skin
            // 
            this.tabPage_Skin.Controls.Add(this.skinTool);
            this.tabPage_Skin.Name = "tabPage_Skin";
            this.tabPage_Skin.Text = "样式";
            // 
            // skinTool
            // 
            this.skinTool.Dock = System.Windows.Forms.DockStyle.Fill;
            this.skinTool.Name = "skinTool";
            // 
            // tabPage_Search
            // 
            this.tabPage_Search.Controls.Add(this.treeView_Search);
            this.tabPage_Search.Controls.Add(this.textBox_Search);
            this.tabPage_Search.Name = "tabPage_Search";
            this.tabPage_Search.Text = "搜索";
            // 
            // treeView_Search
            // 
            this.treeView_Search.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView_Search.HideSelection = false;
            this.treeView_Search.ImageList = this.imageList_Search;
            this.treeView_Search.Name = "treeView_Search";
            this.treeView_Search.TabIndex = 1;
            this.treeView_Search.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView_Search_NodeMouseClick);
            // 
            // imageList_Search
            // 
            this.imageList_Search.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList_Search.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList_Search.Images.Add(global::PririRo.Properties.Resources.search_node_icon);
            this.imageList_Search.Images.Add(global::PririRo.Properties.Resources.list_map_icon);
            // 
            // textBox_Search
            // 
            this.textBox_Search.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBox_Search.Name = "textBox_Search";
            this.textBox_Search.TabIndex = 0;
            this.textBox_Search.TextChanged += new System.EventHandler(this.textBox_Search_TextChanged);
            // 
            // panel_Center
            // 
            this.panel_Center.Controls.Add(this.panel_Page);
            this.panel_Center.Controls.Add(this.panel_Tabs);
            this.panel_Center.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Center.Name = "panel_Center";
            this.panel_Center.TabIndex = 3;
            // 
            // panel_Page
            // 
            this.panel_Page.BackColor = System.Drawing.Color.White;
            this.panel_Page.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Page.Name = "panel_Page";
            this.panel_Page.TabIndex = 1;
            // 
            // panel_Tabs
            // 
            this.panel_Tabs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(226)))), ((int)(((byte)(229)))));
            this.panel_Tabs.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel_Tabs.Name = "panel_Tabs";
            this.panel_Tabs.Size = new System.Drawing.Size(570, 29);
            this.panel_Tabs.TabIndex = 0;
            this.panel_Tabs.WrapContents = false;
            // 
            // MindNet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(960, 600);
            this.Controls.Add(this.panel_Center);
            this.Controls.Add(this.panel_Right);
            this.Controls.Add(this.panel_Left);
            this.Controls.Add(this.toolStrip_Main);
            this.Icon = global::PririRo.Properties.Resources.mindnet_48;
            this.Name = "MindNet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MindNet";
            this.toolStrip_Main.ResumeLayout(false);
            this.toolStrip_Main.PerformLayout();
            this.panel_Left.ResumeLayout(false);
            this.contextMenu_File.ResumeLayout(false);
            this.panel_Right.ResumeLayout(false);
            this.tabControl_Right.ResumeLayout(false);
            this.tabPage_Skin.ResumeLayout(false);
            this.tabPage_Search.ResumeLayout(false);
            this.tabPage_Search.PerformLayout();
            this.panel_Center.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip_Main;
        private System.Windows.Forms.ToolStripButton toolBtn_NewMap;
        private System.Windows.Forms.ToolStripButton toolBtn_NewFolder;
        private System.Windows.Forms.ToolStripButton toolBtn_Export;
        private System.Windows.Forms.ToolStripButton toolBtn_Undo;
        private System.Windows.Forms.ToolStripButton toolBtn_Redo;
        private System.Windows.Forms.ToolStripButton toolBtn_ZoomIn;
        private System.Windows.Forms.ToolStripButton toolBtn_ZoomOut;
        private System.Windows.Forms.ToolStripButton toolBtn_Skin;
        private System.Windows.Forms.ToolStripButton toolBtn_FeedBack;
        private System.Windows.Forms.Panel panel_Left;
        private System.Windows.Forms.TreeView treeView_File;
        private System.Windows.Forms.ContextMenuStrip contextMenu_File;
        private System.Windows.Forms.ToolStripMenuItem menuItem_NewMap;
        private System.Windows.Forms.ToolStripMenuItem menuItem_NewFolder;
        private System.Windows.Forms.ToolStripMenuItem menuItem_Rename;
        private System.Windows.Forms.ToolStripMenuItem menuItem_Delete;
        private System.Windows.Forms.ImageList imageList_File;
        private System.Windows.Forms.Panel panel_Right;
        private System.Windows.Forms.TabControl tabControl_Right;
        private System.Windows.Forms.TabPage tabPage_Skin;
        private SkinTool skinTool;
        private System.Windows.Forms.TabPage tabPage_Search;
        private System.Windows.Forms.TreeView treeView_Search;
        private System.Windows.Forms.ImageList imageList_Search;
        private System.Windows.Forms.TextBox textBox_Search;
        private System.Windows.Forms.Panel panel_Center;
        private System.Windows.Forms.Panel panel_Page;
        private System.Windows.Forms.FlowLayoutPanel panel_Tabs;
    }
}
