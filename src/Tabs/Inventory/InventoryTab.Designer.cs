namespace RenriVex.Tabs.Inventory
{
    partial class InventoryTab
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InventoryTab));
            this.listView1 = new System.Windows.Forms.ListView();
            this.LargeInventoryImages = new System.Windows.Forms.ImageList(this.components);
            this.SmallInventoryImages = new System.Windows.Forms.ImageList(this.components);
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.menuTreeviewRightclickFolder = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.wearFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.deleteFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuTreeviewRightclickFolder.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.LargeImageList = this.LargeInventoryImages;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(328, 338);
            this.listView1.SmallImageList = this.SmallInventoryImages;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            // 
            // LargeInventoryImages
            // 
            this.LargeInventoryImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("LargeInventoryImages.ImageStream")));
            this.LargeInventoryImages.TransparentColor = System.Drawing.Color.Transparent;
            this.LargeInventoryImages.Images.SetKeyName(0, "Callingcard off Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(1, "Callingcard on Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(2, "Eyes Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(3, "Folder Animations Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(4, "Folder Bodyparts Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(5, "Folder Callingcards Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(6, "Folder Clothes Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(7, "Folder Gesture Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(8, "Folder Landmarks Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(9, "Folder Lost and Found Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(10, "Folder Normal Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(11, "Folder Notecards Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(12, "Folder Objects Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(13, "Folder Photos Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(14, "Folder Scripts Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(15, "Folder Sounds Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(16, "Folder Textures Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(17, "Folder Trashcan Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(18, "Gesture Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(19, "Gloves Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(20, "Hair Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(21, "Jacket Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(22, "Landmark Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(23, "Logo Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(24, "Multi Object Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(25, "Notecard Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(26, "Object Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(27, "Pants Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(28, "Photo Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(29, "Script Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(30, "Shape Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(31, "Shirt Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(32, "Shoes Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(33, "Skin Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(34, "Skirt Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(35, "Socks Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(36, "Sound Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(37, "Texture Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(38, "Underpants Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(39, "Undershirt Icon_Big.bmp");
            this.LargeInventoryImages.Images.SetKeyName(40, "Animation Icon_Big.bmp");
            // 
            // SmallInventoryImages
            // 
            this.SmallInventoryImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SmallInventoryImages.ImageStream")));
            this.SmallInventoryImages.TransparentColor = System.Drawing.Color.Transparent;
            this.SmallInventoryImages.Images.SetKeyName(0, "Callingcard off Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(1, "Callingcard on Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(2, "Eyes Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(3, "Folder Animations Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(4, "Folder Bodyparts Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(5, "Folder Callingcards Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(6, "Folder Clothes Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(7, "Folder Gesture Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(8, "Folder Landmarks Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(9, "Folder Lost and Found Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(10, "Folder Normal Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(11, "Folder Notecards Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(12, "Folder Objects Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(13, "Folder Photos Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(14, "Folder Scripts Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(15, "Folder Sounds Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(16, "Folder Textures Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(17, "Folder Trashcan Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(18, "Gesture Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(19, "Gloves Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(20, "Hair Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(21, "Jacket Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(22, "Landmark Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(23, "Logo Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(24, "Multi Object Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(25, "Notecard Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(26, "Object Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(27, "Pants Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(28, "Photo Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(29, "Script Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(30, "Shape Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(31, "Shirt Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(32, "Shoes Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(33, "Skin Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(34, "Skirt Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(35, "Socks Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(36, "Sound Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(37, "Texture Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(38, "Underpants Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(39, "Undershirt Icon_Small.bmp");
            this.SmallInventoryImages.Images.SetKeyName(40, "Animation Icon_Small.bmp");
            // 
            // treeView1
            // 
            this.treeView1.ContextMenuStrip = this.menuTreeviewRightclickFolder;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageIndex = 10;
            this.treeView1.ImageList = this.SmallInventoryImages;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 2;
            this.treeView1.Size = new System.Drawing.Size(165, 363);
            this.treeView1.TabIndex = 1;
            // 
            // menuTreeviewRightclickFolder
            // 
            this.menuTreeviewRightclickFolder.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.wearFolderToolStripMenuItem,
            this.deleteFolderToolStripMenuItem});
            this.menuTreeviewRightclickFolder.Name = "menuTreeviewRightclickFolder";
            this.menuTreeviewRightclickFolder.Size = new System.Drawing.Size(153, 70);
            // 
            // wearFolderToolStripMenuItem
            // 
            this.wearFolderToolStripMenuItem.Name = "wearFolderToolStripMenuItem";
            this.wearFolderToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.wearFolderToolStripMenuItem.Text = "Wear Folder";
            this.wearFolderToolStripMenuItem.Click += new System.EventHandler(this.wearFolderToolStripMenuItem_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.toolStripContainer1);
            this.splitContainer1.Size = new System.Drawing.Size(497, 363);
            this.splitContainer1.SplitterDistance = 165;
            this.splitContainer1.TabIndex = 2;
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.Controls.Add(this.listView1);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(328, 338);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.Size = new System.Drawing.Size(328, 363);
            this.toolStripContainer1.TabIndex = 1;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(328, 25);
            this.toolStrip1.Stretch = true;
            this.toolStrip1.TabIndex = 0;
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(69, 22);
            this.toolStripButton1.Text = "contents";
            // 
            // deleteFolderToolStripMenuItem
            // 
            this.deleteFolderToolStripMenuItem.Name = "deleteFolderToolStripMenuItem";
            this.deleteFolderToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.deleteFolderToolStripMenuItem.Text = "Delete Folder";
            this.deleteFolderToolStripMenuItem.Click += new System.EventHandler(this.deleteFolderToolStripMenuItem_Click);
            // 
            // InventoryTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "InventoryTab";
            this.Size = new System.Drawing.Size(497, 363);
            this.menuTreeviewRightclickFolder.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ToolStripContainer toolStripContainer1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ContextMenuStrip menuTreeviewRightclickFolder;
        private System.Windows.Forms.ToolStripMenuItem wearFolderToolStripMenuItem;
        private System.Windows.Forms.ImageList SmallInventoryImages;
        private System.Windows.Forms.ImageList LargeInventoryImages;
        private System.Windows.Forms.ToolStripMenuItem deleteFolderToolStripMenuItem;
    }
}
