namespace Zaltenor.Forms
{
    partial class BaseExplorerTreeControl<TFolderTreeControl>
        where TFolderTreeControl : FolderTreeControlBase, new()
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.barItem_RefreshTree = new DevExpress.XtraBars.BarButtonItem();
            this.barItem_FolderProperties = new DevExpress.XtraBars.BarButtonItem();
            this.barItem_OpenInExplorer = new DevExpress.XtraBars.BarButtonItem();
            this.barItem_FavoritesTogButton = new DevExpress.XtraBars.BarCheckItem();
            this.barItem_OpenFile = new DevExpress.XtraBars.BarButtonItem();
            this.barItem_NewEmail = new DevExpress.XtraBars.BarButtonItem();
            this.barItem_AddToBookmarks = new DevExpress.XtraBars.BarButtonItem();
            this.barItem_RemoveFromBookmarks = new DevExpress.XtraBars.BarButtonItem();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.fileTreeControl1 = createCorrespondingFolderTreeControl();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.bar2,
            this.bar3});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barItem_OpenInExplorer,
            this.barItem_FolderProperties,
            this.barItem_RefreshTree,
            this.barItem_FavoritesTogButton,
            this.barItem_OpenFile,
            this.barItem_NewEmail,
            this.barItem_AddToBookmarks,
            this.barItem_RemoveFromBookmarks});
            this.barManager1.MainMenu = this.bar2;
            this.barManager1.MaxItemId = 11;
            this.barManager1.StatusBar = this.bar3;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 1;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_RefreshTree),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_FolderProperties),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_OpenInExplorer),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_FavoritesTogButton)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DisableClose = true;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Tools";
            // 
            // barItem_RefreshTree
            // 
            this.barItem_RefreshTree.Caption = "_RefreshTree";
            this.barItem_RefreshTree.Glyph = global::Zaltenor.Forms.Properties.Resources.RefreshFolder16x16;
            this.barItem_RefreshTree.Id = 5;
            this.barItem_RefreshTree.Name = "barItem_RefreshTree";
            this.barItem_RefreshTree.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._BarItem_RefreshTree_ItemClick);
            // 
            // barItem_FavoritesTogButton
            // 
            this.barItem_FavoritesTogButton.Caption = "_Favorites";
            this.barItem_FavoritesTogButton.Glyph = global::Zaltenor.Forms.Properties.Resources.bookmarks;
            this.barItem_FavoritesTogButton.Id = 6;
            this.barItem_FavoritesTogButton.Name = "barItem_FavoritesTogButton";
            this.barItem_FavoritesTogButton.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this._barItem_FavoritesTogButton_ItemClick);
            this.barItem_FavoritesTogButton.Checked = false;
            // 
            // barItem_FolderProperties
            // 
            this.barItem_FolderProperties.Caption = "_FolderProperties";
            this.barItem_FolderProperties.Glyph = global::Zaltenor.Forms.Properties.Resources.Properties16x16;
            this.barItem_FolderProperties.Id = 4;
            this.barItem_FolderProperties.Name = "barItem_FolderProperties";
            this.barItem_FolderProperties.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barItem_FolderProperties_ItemClick);
            // 
            // barItem_OpenInExplorer
            // 
            this.barItem_OpenInExplorer.Caption = "_OpenInExplorer";
            this.barItem_OpenInExplorer.Glyph = global::Zaltenor.Forms.Properties.Resources.OpenInExplorer16x16;
            this.barItem_OpenInExplorer.Id = 2;
            this.barItem_OpenInExplorer.Name = "barItem_OpenInExplorer";
            this.barItem_OpenInExplorer.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barItem_OpenInExplorer_ItemClick);
            // 
            // barItem_OpenFile
            // 
            this.barItem_OpenFile.Caption = "_OpenFile";
            this.barItem_OpenFile.Id = 10;
            this.barItem_OpenFile.Name = "barItem_OpenFile";
            this.barItem_OpenFile.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barItem_OpenFile_ItemClick);
            // 
            // barItem_NewEmail
            // 
            this.barItem_NewEmail.Caption = "_NewEmail";
            this.barItem_NewEmail.Id = 7;
            this.barItem_NewEmail.Name = "barItem_NewEmail";
            this.barItem_NewEmail.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barItem_NewEmail_ItemClick);
            // 
            // barItem_AddToBookmarks
            // 
            this.barItem_AddToBookmarks.Caption = "_AddToBookmarks";
            this.barItem_AddToBookmarks.Id = 8;
            this.barItem_AddToBookmarks.Name = "barItem_AddToBookmarks";
            this.barItem_AddToBookmarks.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barItem_AddToBookmarks_ItemClick);
            // 
            // barItem_RemoveFromBookmarks
            // 
            this.barItem_RemoveFromBookmarks.Caption = "_RemoveFromBookmarks";
            this.barItem_RemoveFromBookmarks.Id = 9;
            this.barItem_RemoveFromBookmarks.Name = "barItem_RemoveFromBookmarks";
            this.barItem_RemoveFromBookmarks.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.barItem_RemoveFromBookmarks_ItemClick);
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.OptionsBar.MultiLine = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            this.bar2.Visible = false;
            // 
            // bar3
            // 
            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            this.bar3.Visible = false;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(504, 50);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 479);
            this.barDockControlBottom.Size = new System.Drawing.Size(504, 23);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 50);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 429);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(504, 50);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 429);
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_RefreshTree, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_OpenInExplorer, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_FolderProperties),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_OpenFile, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_NewEmail),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_AddToBookmarks, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItem_RemoveFromBookmarks)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // fileTreeControl1
            // 
            this.fileTreeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileTreeControl1.Location = new System.Drawing.Point(0, 50);
            this.fileTreeControl1.Name = "fileTreeControl1";
            this.fileTreeControl1.PopupMenu = null;
            this.fileTreeControl1.SelectedPath = "";
            this.fileTreeControl1.SelectRootAtStart = true;
            this.fileTreeControl1.ShowDefaultItemInFolder = true;
            this.fileTreeControl1.Size = new System.Drawing.Size(504, 429);
            this.fileTreeControl1.TabIndex = 4;
            // 
            // ExplorerTreeControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fileTreeControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ExplorerTreeControl";
            this.Size = new System.Drawing.Size(504, 502);
            this.Load += new System.EventHandler(this._BaseExplorerTreeControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.PopupMenu popupMenu1;
        public DevExpress.XtraBars.BarCheckItem barItem_FavoritesTogButton;
        public DevExpress.XtraBars.BarButtonItem barItem_RefreshTree;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem barItem_FolderProperties;
        private DevExpress.XtraBars.BarButtonItem barItem_OpenInExplorer;
        public DevExpress.XtraBars.BarButtonItem barItem_OpenFile;
        public DevExpress.XtraBars.BarButtonItem barItem_NewEmail;
        public DevExpress.XtraBars.BarButtonItem barItem_AddToBookmarks;
        public DevExpress.XtraBars.BarButtonItem barItem_RemoveFromBookmarks;
        private TFolderTreeControl fileTreeControl1;

        #endregion
    }
}
