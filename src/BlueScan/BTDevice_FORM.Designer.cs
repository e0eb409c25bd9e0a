namespace BlueScan
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    
    using System.Resources;
    using BlueDorvidor;

    public partial class BTDevice_FORM : Form
    {
        private static string REGISTRY_KEY = @"Software\Medieval\BlueScan";
        private static int   dtLocal   = 1;
        private static int   dtRemote  = 2;
        private static int   dtGeneric = 3;

        private const uint LVM_SETCOLUMNWIDTH = 0x101E;

        private ResourceManager rm;
        private Image img_y;
        private Image img_n;
        private ServiceSorter SSort;

        private EDeviceInfo  infoPages;
        private unsafe ErrorBuffer* err;
        private unsafe BTDevice* dev;
        private int type;

        private StatusStrip Statusbar;
        private ToolStripStatusLabel StatusCount;
        private ToolStripStatusLabel StatusText;
        private ToolStripProgressBar StatusProgress;
        private ImageList StatusImg;
        private ToolStripMenuItem ServMenuItem0;
        private ContextMenuStrip CapMenu;
        private ToolStripMenuItem CapMenuItem1;
        private ToolStripMenuItem InfoMenuItemA;
        private ToolStripSeparator InfoMenuItemNull;
        private ToolStripMenuItem InfoMenuItemB;
        private ToolStripMenuItem InfoMenuItemC;
        private ContextMenuStrip ServMenu;
        private ToolStripMenuItem ServMenuItem1;
        private ToolStripMenuItem ServMenuItem2;
        private ToolStripMenuItem ServMenuItem3;
        private ToolStripMenuItem ServMenuItem4;
        private ImageList LargeIcon;
        private ImageList SmallIcon;
        private ContextMenuStrip InfoMenu;
        private ToolStripMenuItem InfoMenuItem3;
        private ToolStripMenuItem InfoMenuItem2;
        private ToolStripMenuItem InfoMenuItem1;
        private ImageList OnOff;
        private ListView ListInfo;
        private ColumnHeader ListInfoCol1;
        private ColumnHeader ListInfoCol2;
        private ListView ListCOD;
        private ColumnHeader ListCODCol1;

        private System.ComponentModel.IContainer components = null;
        private TabControl Pages;
        private TabPage PageInfo;
        private BackgroundWorker ServWork;
        private TabPage PageServ;
        private ToolStrip ToolInfo;
        private ToolStripButton InfoRefresh;
        private ToolStripSeparator InfoSeparator1;
        private ToolStripButton BtnAuthenticate;
        private ToolStrip ToolServ;
        private ToolStripSplitButton ServView;
        private ToolStripMenuItem ServViewItem1;
        private ToolStripMenuItem ServViewItem2;
        private ToolStripMenuItem ServViewItem3;
        private ToolStripMenuItem ServViewItem4;
        private ToolStripMenuItem ServViewItem5;
        private ToolStripSeparator ServSeparator2;
        private ToolStripButton ServRefresh;
        private ToolStripButton ServCache;
        private ToolStripButton BtnDeauthenticate;
        private ListView ListServ;
        private ColumnHeader ServColumn1;
        private ColumnHeader ServColumn3;
        private ColumnHeader ServColumn4;
        private ColumnHeader ServColumn2;

        private void ReleaseResources()
        {
            DeleteManaged();
            DeleteUnmanaged();
            if (components != null)
                components.Dispose();
        }

        private void ReleaseUnmanagedResources()
        {
            DeleteUnmanaged();
        }

        private void DeleteManaged()
        {
            IDisposable disposable = rm as IDisposable;
            if (disposable != null)
                disposable.Dispose();
            if (img_y != null)
                img_y.Dispose();
            if (img_n != null)
                img_n.Dispose();
            disposable = SSort as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    ReleaseUnmanagedResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(global::BlueScan.BTDevice_FORM));
            this.Pages = new global::System.Windows.Forms.TabControl();
            this.PageInfo = new global::System.Windows.Forms.TabPage();
            this.ListInfo = new global::System.Windows.Forms.ListView();
            this.ListInfoCol1 = new global::System.Windows.Forms.ColumnHeader();
            this.ListInfoCol2 = new global::System.Windows.Forms.ColumnHeader();
            this.InfoMenu = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.InfoMenuItemA = new global::System.Windows.Forms.ToolStripMenuItem();
            this.InfoMenuItemB = new global::System.Windows.Forms.ToolStripMenuItem();
            this.InfoMenuItemC = new global::System.Windows.Forms.ToolStripMenuItem();
            this.InfoMenuItemNull = new global::System.Windows.Forms.ToolStripSeparator();
            this.InfoMenuItem1 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.InfoMenuItem2 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.InfoMenuItem3 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ListCOD = new global::System.Windows.Forms.ListView();
            this.ListCODCol1 = new global::System.Windows.Forms.ColumnHeader();
            this.CapMenu = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.CapMenuItem1 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.OnOff = new global::System.Windows.Forms.ImageList(this.components);
            this.ToolInfo = new global::System.Windows.Forms.ToolStrip();
            this.InfoRefresh = new global::System.Windows.Forms.ToolStripButton();
            this.InfoSeparator1 = new global::System.Windows.Forms.ToolStripSeparator();
            this.BtnAuthenticate = new global::System.Windows.Forms.ToolStripButton();
            this.BtnDeauthenticate = new global::System.Windows.Forms.ToolStripButton();
            this.PageServ = new global::System.Windows.Forms.TabPage();
            this.ListServ = new global::System.Windows.Forms.ListView();
            this.ServColumn1 = new global::System.Windows.Forms.ColumnHeader();
            this.ServColumn2 = new global::System.Windows.Forms.ColumnHeader();
            this.ServColumn3 = new global::System.Windows.Forms.ColumnHeader();
            this.ServColumn4 = new global::System.Windows.Forms.ColumnHeader();
            this.ServMenu = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.ServMenuItem0 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServMenuItem1 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServMenuItem2 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServMenuItem3 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServMenuItem4 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.LargeIcon = new global::System.Windows.Forms.ImageList(this.components);
            this.SmallIcon = new global::System.Windows.Forms.ImageList(this.components);
            this.ToolServ = new global::System.Windows.Forms.ToolStrip();
            this.ServView = new global::System.Windows.Forms.ToolStripSplitButton();
            this.ServViewItem1 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServViewItem2 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServViewItem3 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServViewItem4 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServViewItem5 = new global::System.Windows.Forms.ToolStripMenuItem();
            this.ServSeparator2 = new global::System.Windows.Forms.ToolStripSeparator();
            this.ServRefresh = new global::System.Windows.Forms.ToolStripButton();
            this.ServCache = new global::System.Windows.Forms.ToolStripButton();
            this.ServWork = new global::System.ComponentModel.BackgroundWorker();
            this.StatusImg = new global::System.Windows.Forms.ImageList(this.components);
            this.Statusbar = new global::System.Windows.Forms.StatusStrip();
            this.StatusCount = new global::System.Windows.Forms.ToolStripStatusLabel();
            this.StatusText = new global::System.Windows.Forms.ToolStripStatusLabel();
            this.StatusProgress = new global::System.Windows.Forms.ToolStripProgressBar();
            this.Pages.SuspendLayout();
            this.PageInfo.SuspendLayout();
            this.InfoMenu.SuspendLayout();
            this.CapMenu.SuspendLayout();
            this.ToolInfo.SuspendLayout();
            this.PageServ.SuspendLayout();
            this.ServMenu.SuspendLayout();
            this.ToolServ.SuspendLayout();
            this.Statusbar.SuspendLayout();
            this.SuspendLayout();
            // 
            // Pages
            // 
            this.Pages.Controls.Add(this.PageInfo);
            this.Pages.Controls.Add(this.PageServ);
            resources.ApplyResources(this.Pages, "Pages");
            this.Pages.Name = "Pages";
            this.Pages.SelectedIndex = 0;
            // 
            // PageInfo
            // 
            this.PageInfo.Controls.Add(this.ListInfo);
            this.PageInfo.Controls.Add(this.ListCOD);
            this.PageInfo.Controls.Add(this.ToolInfo);
            resources.ApplyResources(this.PageInfo, "PageInfo");
            this.PageInfo.Name = "PageInfo";
            this.PageInfo.UseVisualStyleBackColor = true;
            // 
            // ListInfo
            // 
            this.ListInfo.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.ListInfo.Columns.AddRange(new global::System.Windows.Forms.ColumnHeader[] {
            this.ListInfoCol1,
            this.ListInfoCol2});
            this.ListInfo.ContextMenuStrip = this.InfoMenu;
            resources.ApplyResources(this.ListInfo, "ListInfo");
            this.ListInfo.FullRowSelect = true;
            this.ListInfo.HeaderStyle = global::System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.ListInfo.MultiSelect = false;
            this.ListInfo.Name = "ListInfo";
            this.ListInfo.OwnerDraw = true;
            this.ListInfo.UseCompatibleStateImageBehavior = false;
            this.ListInfo.View = global::System.Windows.Forms.View.Details;
            this.ListInfo.DrawItem += new global::System.Windows.Forms.DrawListViewItemEventHandler(this.ListInfo_DrawItem);
            this.ListInfo.DrawSubItem += new global::System.Windows.Forms.DrawListViewSubItemEventHandler(this.ListInfo_DrawSubItem);
            this.ListInfo.DrawColumnHeader += new global::System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.ListInfo_DrawColumnHeader);
            // 
            // ListInfoCol1
            // 
            resources.ApplyResources(this.ListInfoCol1, "ListInfoCol1");
            // 
            // ListInfoCol2
            // 
            resources.ApplyResources(this.ListInfoCol2, "ListInfoCol2");
            // 
            // InfoMenu
            // 
            this.InfoMenu.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.InfoMenuItemA,
            this.InfoMenuItemB,
            this.InfoMenuItemC,
            this.InfoMenuItemNull,
            this.InfoMenuItem1,
            this.InfoMenuItem2,
            this.InfoMenuItem3});
            this.InfoMenu.Name = "InfoMenu";
            resources.ApplyResources(this.InfoMenu, "InfoMenu");
            this.InfoMenu.Opening += new global::System.ComponentModel.CancelEventHandler(this.InfoMenu_Opening);
            // 
            // InfoMenuItemA
            // 
            this.InfoMenuItemA.Name = "InfoMenuItemA";
            resources.ApplyResources(this.InfoMenuItemA, "InfoMenuItemA");
            this.InfoMenuItemA.Click += new global::System.EventHandler(this.InfoMenuItemA_Click);
            // 
            // InfoMenuItemB
            // 
            this.InfoMenuItemB.Name = "InfoMenuItemB";
            resources.ApplyResources(this.InfoMenuItemB, "InfoMenuItemB");
            this.InfoMenuItemB.Click += new global::System.EventHandler(this.InfoMenuItemB_Click);
            // 
            // InfoMenuItemC
            // 
            this.InfoMenuItemC.Name = "InfoMenuItemC";
            resources.ApplyResources(this.InfoMenuItemC, "InfoMenuItemC");
            this.InfoMenuItemC.Click += new global::System.EventHandler(this.InfoMenuItemC_Click);
            // 
            // InfoMenuItemNull
            // 
            this.InfoMenuItemNull.Name = "InfoMenuItemNull";
            resources.ApplyResources(this.InfoMenuItemNull, "InfoMenuItemNull");
            // 
            // InfoMenuItem1
            // 
            this.InfoMenuItem1.Name = "InfoMenuItem1";
            resources.ApplyResources(this.InfoMenuItem1, "InfoMenuItem1");
            this.InfoMenuItem1.Click += new global::System.EventHandler(this.InfoMenuItem1_Click);
            // 
            // InfoMenuItem2
            // 
            this.InfoMenuItem2.Name = "InfoMenuItem2";
            resources.ApplyResources(this.InfoMenuItem2, "InfoMenuItem2");
            this.InfoMenuItem2.Click += new global::System.EventHandler(this.InfoMenuItem2_Click);
            // 
            // InfoMenuItem3
            // 
            this.InfoMenuItem3.Name = "InfoMenuItem3";
            resources.ApplyResources(this.InfoMenuItem3, "InfoMenuItem3");
            this.InfoMenuItem3.Click += new global::System.EventHandler(this.InfoMenuItem3_Click);
            // 
            // ListCOD
            // 
            this.ListCOD.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            this.ListCOD.Columns.AddRange(new global::System.Windows.Forms.ColumnHeader[] {
            this.ListCODCol1});
            this.ListCOD.ContextMenuStrip = this.CapMenu;
            resources.ApplyResources(this.ListCOD, "ListCOD");
            this.ListCOD.FullRowSelect = true;
            this.ListCOD.HeaderStyle = global::System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.ListCOD.Items.AddRange(new global::System.Windows.Forms.ListViewItem[] {
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items"))),
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items1"))),
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items2"))),
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items3"))),
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items4"))),
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items5"))),
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items6"))),
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items7"))),
            ((global::System.Windows.Forms.ListViewItem)(resources.GetObject("ListCOD.Items8")))});
            this.ListCOD.MultiSelect = false;
            this.ListCOD.Name = "ListCOD";
            this.ListCOD.SmallImageList = this.OnOff;
            this.ListCOD.UseCompatibleStateImageBehavior = false;
            this.ListCOD.View = global::System.Windows.Forms.View.Details;
            // 
            // ListCODCol1
            // 
            resources.ApplyResources(this.ListCODCol1, "ListCODCol1");
            // 
            // CapMenu
            // 
            this.CapMenu.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.CapMenuItem1});
            this.CapMenu.Name = "CapMenu";
            resources.ApplyResources(this.CapMenu, "CapMenu");
            // 
            // CapMenuItem1
            // 
            this.CapMenuItem1.Name = "CapMenuItem1";
            resources.ApplyResources(this.CapMenuItem1, "CapMenuItem1");
            this.CapMenuItem1.Click += new global::System.EventHandler(this.CapMenuItem1_Click);
            // 
            // OnOff
            // 
            this.OnOff.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("OnOff.ImageStream")));
            this.OnOff.TransparentColor = global::System.Drawing.Color.Transparent;
            this.OnOff.Images.SetKeyName(0, "star_yellow.png");
            this.OnOff.Images.SetKeyName(1, "star_grey.png");
            // 
            // ToolInfo
            // 
            this.ToolInfo.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.InfoRefresh,
            this.InfoSeparator1,
            this.BtnAuthenticate,
            this.BtnDeauthenticate});
            resources.ApplyResources(this.ToolInfo, "ToolInfo");
            this.ToolInfo.Name = "ToolInfo";
            // 
            // InfoRefresh
            // 
            resources.ApplyResources(this.InfoRefresh, "InfoRefresh");
            this.InfoRefresh.Name = "InfoRefresh";
            this.InfoRefresh.Click += new global::System.EventHandler(this.InfoRefresh_Click);
            // 
            // InfoSeparator1
            // 
            this.InfoSeparator1.Name = "InfoSeparator1";
            resources.ApplyResources(this.InfoSeparator1, "InfoSeparator1");
            // 
            // BtnAuthenticate
            // 
            resources.ApplyResources(this.BtnAuthenticate, "BtnAuthenticate");
            this.BtnAuthenticate.Name = "BtnAuthenticate";
            this.BtnAuthenticate.Click += new global::System.EventHandler(this.BtnAuthenticate_Click);
            // 
            // BtnDeauthenticate
            // 
            resources.ApplyResources(this.BtnDeauthenticate, "BtnDeauthenticate");
            this.BtnDeauthenticate.Name = "BtnDeauthenticate";
            this.BtnDeauthenticate.Click += new global::System.EventHandler(this.BtnDeauthenticate_Click);
            // 
            // PageServ
            // 
            this.PageServ.Controls.Add(this.ListServ);
            this.PageServ.Controls.Add(this.ToolServ);
            resources.ApplyResources(this.PageServ, "PageServ");
            this.PageServ.Name = "PageServ";
            this.PageServ.UseVisualStyleBackColor = true;
            // 
            // ListServ
            // 
            this.ListServ.Columns.AddRange(new global::System.Windows.Forms.ColumnHeader[] {
            this.ServColumn1,
            this.ServColumn2,
            this.ServColumn3,
            this.ServColumn4});
            this.ListServ.ContextMenuStrip = this.ServMenu;
            resources.ApplyResources(this.ListServ, "ListServ");
            this.ListServ.FullRowSelect = true;
            this.ListServ.LargeImageList = this.LargeIcon;
            this.ListServ.MultiSelect = false;
            this.ListServ.Name = "ListServ";
            this.ListServ.OwnerDraw = true;
            this.ListServ.ShowGroups = false;
            this.ListServ.ShowItemToolTips = true;
            this.ListServ.SmallImageList = this.SmallIcon;
            this.ListServ.UseCompatibleStateImageBehavior = false;
            this.ListServ.View = global::System.Windows.Forms.View.Details;
            this.ListServ.DrawItem += new global::System.Windows.Forms.DrawListViewItemEventHandler(this.ListServ_DrawItem);
            this.ListServ.DrawSubItem += new global::System.Windows.Forms.DrawListViewSubItemEventHandler(this.ListServ_DrawSubItem);
            this.ListServ.ColumnClick += new global::System.Windows.Forms.ColumnClickEventHandler(this.ListServ_ColumnClick);
            this.ListServ.DrawColumnHeader += new global::System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.ListServ_DrawColumnHeader);
            // 
            // ServColumn1
            // 
            resources.ApplyResources(this.ServColumn1, "ServColumn1");
            // 
            // ServColumn2
            // 
            resources.ApplyResources(this.ServColumn2, "ServColumn2");
            // 
            // ServColumn3
            // 
            resources.ApplyResources(this.ServColumn3, "ServColumn3");
            // 
            // ServColumn4
            // 
            resources.ApplyResources(this.ServColumn4, "ServColumn4");
            // 
            // ServMenu
            // 
            this.ServMenu.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.ServMenuItem0,
            this.ServMenuItem1,
            this.ServMenuItem2,
            this.ServMenuItem3,
            this.ServMenuItem4});
            this.ServMenu.Name = "ServMenu";
            resources.ApplyResources(this.ServMenu, "ServMenu");
            this.ServMenu.Opening += new global::System.ComponentModel.CancelEventHandler(this.ServMenu_Opening);
            // 
            // ServMenuItem0
            // 
            this.ServMenuItem0.Name = "ServMenuItem0";
            resources.ApplyResources(this.ServMenuItem0, "ServMenuItem0");
            this.ServMenuItem0.Click += new global::System.EventHandler(this.ServMenuItem0_Click);
            // 
            // ServMenuItem1
            // 
            this.ServMenuItem1.Name = "ServMenuItem1";
            resources.ApplyResources(this.ServMenuItem1, "ServMenuItem1");
            this.ServMenuItem1.Click += new global::System.EventHandler(this.ServMenuCommon_Click);
            // 
            // ServMenuItem2
            // 
            this.ServMenuItem2.Name = "ServMenuItem2";
            resources.ApplyResources(this.ServMenuItem2, "ServMenuItem2");
            this.ServMenuItem2.Click += new global::System.EventHandler(this.ServMenuCommon_Click);
            // 
            // ServMenuItem3
            // 
            this.ServMenuItem3.Name = "ServMenuItem3";
            resources.ApplyResources(this.ServMenuItem3, "ServMenuItem3");
            this.ServMenuItem3.Click += new global::System.EventHandler(this.ServMenuCommon_Click);
            // 
            // ServMenuItem4
            // 
            this.ServMenuItem4.Name = "ServMenuItem4";
            resources.ApplyResources(this.ServMenuItem4, "ServMenuItem4");
            this.ServMenuItem4.Click += new global::System.EventHandler(this.ServMenuCommon_Click);
            // 
            // LargeIcon
            // 
            this.LargeIcon.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("LargeIcon.ImageStream")));
            this.LargeIcon.TransparentColor = global::System.Drawing.Color.Transparent;
            this.LargeIcon.Images.SetKeyName(0, "");
            this.LargeIcon.Images.SetKeyName(1, "");
            this.LargeIcon.Images.SetKeyName(2, "");
            this.LargeIcon.Images.SetKeyName(3, "");
            this.LargeIcon.Images.SetKeyName(4, "");
            this.LargeIcon.Images.SetKeyName(5, "folder_network.png");
            this.LargeIcon.Images.SetKeyName(6, "exchange.png");
            this.LargeIcon.Images.SetKeyName(7, "");
            this.LargeIcon.Images.SetKeyName(8, "");
            this.LargeIcon.Images.SetKeyName(9, "");
            this.LargeIcon.Images.SetKeyName(10, "");
            this.LargeIcon.Images.SetKeyName(11, "");
            // 
            // SmallIcon
            // 
            this.SmallIcon.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("SmallIcon.ImageStream")));
            this.SmallIcon.TransparentColor = global::System.Drawing.Color.Transparent;
            this.SmallIcon.Images.SetKeyName(0, "gears.png");
            this.SmallIcon.Images.SetKeyName(1, "gears_view.png");
            this.SmallIcon.Images.SetKeyName(2, "clients.png");
            this.SmallIcon.Images.SetKeyName(3, "modem_earth.png");
            this.SmallIcon.Images.SetKeyName(4, "keyboard_cordless.png");
            this.SmallIcon.Images.SetKeyName(5, "folder_network.png");
            this.SmallIcon.Images.SetKeyName(6, "exchange.png");
            this.SmallIcon.Images.SetKeyName(7, "plug.png");
            this.SmallIcon.Images.SetKeyName(8, "user_headset.png");
            this.SmallIcon.Images.SetKeyName(9, "flash.png");
            this.SmallIcon.Images.SetKeyName(10, "earth_network.png");
            this.SmallIcon.Images.SetKeyName(11, "loudspeaker_network.png");
            // 
            // ToolServ
            // 
            this.ToolServ.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.ServView,
            this.ServSeparator2,
            this.ServRefresh,
            this.ServCache});
            resources.ApplyResources(this.ToolServ, "ToolServ");
            this.ToolServ.Name = "ToolServ";
            // 
            // ServView
            // 
            this.ServView.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.ServViewItem1,
            this.ServViewItem2,
            this.ServViewItem3,
            this.ServViewItem4,
            this.ServViewItem5});
            resources.ApplyResources(this.ServView, "ServView");
            this.ServView.Name = "ServView";
            this.ServView.ButtonClick += new global::System.EventHandler(this.ServView_ButtonClick);
            this.ServView.DropDownOpening += new global::System.EventHandler(this.ServView_DropDownOpening);
            // 
            // ServViewItem1
            // 
            resources.ApplyResources(this.ServViewItem1, "ServViewItem1");
            this.ServViewItem1.Name = "ServViewItem1";
            this.ServViewItem1.Click += new global::System.EventHandler(this.ServViewItem1_Click);
            // 
            // ServViewItem2
            // 
            resources.ApplyResources(this.ServViewItem2, "ServViewItem2");
            this.ServViewItem2.Name = "ServViewItem2";
            this.ServViewItem2.Click += new global::System.EventHandler(this.ServViewItem2_Click);
            // 
            // ServViewItem3
            // 
            resources.ApplyResources(this.ServViewItem3, "ServViewItem3");
            this.ServViewItem3.Name = "ServViewItem3";
            this.ServViewItem3.Click += new global::System.EventHandler(this.ServViewItem3_Click);
            // 
            // ServViewItem4
            // 
            resources.ApplyResources(this.ServViewItem4, "ServViewItem4");
            this.ServViewItem4.Name = "ServViewItem4";
            this.ServViewItem4.Click += new global::System.EventHandler(this.ServViewItem4_Click);
            // 
            // ServViewItem5
            // 
            resources.ApplyResources(this.ServViewItem5, "ServViewItem5");
            this.ServViewItem5.Name = "ServViewItem5";
            this.ServViewItem5.Click += new global::System.EventHandler(this.ServViewItem5_Click);
            // 
            // ServSeparator2
            // 
            this.ServSeparator2.Name = "ServSeparator2";
            resources.ApplyResources(this.ServSeparator2, "ServSeparator2");
            // 
            // ServRefresh
            // 
            resources.ApplyResources(this.ServRefresh, "ServRefresh");
            this.ServRefresh.Name = "ServRefresh";
            this.ServRefresh.Click += new global::System.EventHandler(this.ServRefresh_Click);
            // 
            // ServCache
            // 
            this.ServCache.Alignment = global::System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ServCache.CheckOnClick = true;
            resources.ApplyResources(this.ServCache, "ServCache");
            this.ServCache.Name = "ServCache";
            // 
            // ServWork
            // 
            this.ServWork.DoWork += new global::System.ComponentModel.DoWorkEventHandler(this.ServWork_DoWork);
            this.ServWork.RunWorkerCompleted += new global::System.ComponentModel.RunWorkerCompletedEventHandler(this.ServWork_RunWorkerCompleted);
            // 
            // StatusImg
            // 
            this.StatusImg.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("StatusImg.ImageStream")));
            this.StatusImg.TransparentColor = global::System.Drawing.Color.Transparent;
            this.StatusImg.Images.SetKeyName(0, "trafficlight_red.png");
            this.StatusImg.Images.SetKeyName(1, "trafficlight_green.png");
            // 
            // Statusbar
            // 
            this.Statusbar.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.StatusCount,
            this.StatusText,
            this.StatusProgress});
            resources.ApplyResources(this.Statusbar, "Statusbar");
            this.Statusbar.Name = "Statusbar";
            // 
            // StatusCount
            // 
            this.StatusCount.Name = "StatusCount";
            resources.ApplyResources(this.StatusCount, "StatusCount");
            // 
            // StatusText
            // 
            resources.ApplyResources(this.StatusText, "StatusText");
            this.StatusText.Name = "StatusText";
            this.StatusText.Spring = true;
            // 
            // StatusProgress
            // 
            this.StatusProgress.Name = "StatusProgress";
            resources.ApplyResources(this.StatusProgress, "StatusProgress");
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Pages);
            this.Controls.Add(this.Statusbar);
            this.Name = "BTDevice_FORM";
            this.FormClosed += new global::System.Windows.Forms.FormClosedEventHandler(this.BTDevice_FORM_FormClosed);
            this.FormClosing += new global::System.Windows.Forms.FormClosingEventHandler(this.BTDevice_FORM_FormClosing);
            this.Pages.ResumeLayout(false);
            this.PageInfo.ResumeLayout(false);
            this.PageInfo.PerformLayout();
            this.InfoMenu.ResumeLayout(false);
            this.CapMenu.ResumeLayout(false);
            this.ToolInfo.ResumeLayout(false);
            this.ToolInfo.PerformLayout();
            this.PageServ.ResumeLayout(false);
            this.PageServ.PerformLayout();
            this.ServMenu.ResumeLayout(false);
            this.ToolServ.ResumeLayout(false);
            this.ToolServ.PerformLayout();
            this.Statusbar.ResumeLayout(false);
            this.Statusbar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private bool hasDetails() { return (infoPages & EDeviceInfo.Details) == EDeviceInfo.Details; }
        private bool hasServices() { return (infoPages & EDeviceInfo.Services) == EDeviceInfo.Services; }

        private unsafe string DevName()
        {
            if (Module1.IsEmpty(Module1.GetDeviceName(dev)))
                return rm.GetString("unnamed");

            return new string(Module1.GetChars(Module1.GetDeviceName(dev)));
        }

        private void BTDevice_FORM_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = ServWork.IsBusy;
            if (e.Cancel)
                MessageBox.Show(rm.GetString("anInquiry"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void BTDevice_FORM_FormClosed(object sender, FormClosedEventArgs e)
        {
            SaveConfig();
        }

        private void ListInfo_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void ListInfo_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if ((type == dtRemote) && ((e.ItemIndex >= 4) && (e.ItemIndex <= 6)))
                e.DrawDefault = false;
            else
                e.DrawDefault = true;
        }

        private unsafe void BtnAuthenticate_Click(object sender, EventArgs e)
        {
            if (BTAuth_FORM.AuthenticateDevice(this, dev))
                InfoRefresh_Click(sender, e);
        }

        private unsafe void BtnDeauthenticate_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(rm.GetString("DeauthMex"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                if (Module1.RemoveDevice(dev))
                     InfoRefresh_Click(sender, e);
        }

        private void InfoMenu_Opening(object sender, CancelEventArgs e)
        {
            bool enabled = ListInfo.SelectedItems.Count > 0;
            InfoMenuItem1.Enabled = enabled;
            InfoMenuItem2.Enabled = enabled;
            InfoMenuItem3.Enabled = enabled;
        }

        private void InfoMenuItemA_Click(object sender, EventArgs e)
        {
            int i;
            string text = "";
            for (i = 0; i < ListInfo.Items.Count; i++)
            {
                if (i != 0)
                    text += "\r\n";
                text += ListInfo.Items[i].SubItems[0].Text + " " + ListInfo.Items[i].SubItems[1].Text;
            }
            setClipboard(text);
        }

        private void InfoMenuItemB_Click(object sender, EventArgs e)
        {
            int i;
            string text = "";
            for (i = 0; i < ListInfo.Items.Count; i++)
            {
                if (i != 0)
                    text += "\r\n";
                text += ListInfo.Items[i].SubItems[0].Text;
            }
            setClipboard(text);
        }

        private void InfoMenuItemC_Click(object sender, EventArgs e)
        {
            int i;
            string text = "";
            for (i = 0; i < ListInfo.Items.Count; i++)
            {
                if (i != 0)
                    text += "\r\n";
                text += ListInfo.Items[i].SubItems[1].Text;
            }
            setClipboard(text);
        }

        private void InfoMenuItem1_Click(object sender, EventArgs e)
        {
            setClipboard(ListInfo.SelectedItems[0].SubItems[0].Text + " " + ListInfo.SelectedItems[0].SubItems[1].Text);
        }

        private void InfoMenuItem2_Click(object sender, EventArgs e)
        {
            setClipboard(ListInfo.SelectedItems[0].SubItems[0].Text);
        }

        private void InfoMenuItem3_Click(object sender, EventArgs e)
        {
            setClipboard(ListInfo.SelectedItems[0].SubItems[1].Text);
        }

        private unsafe void ListInfo_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            int i;
            bool isSelected = (e.ItemState & ListViewItemStates.Selected) != 0;
            Rectangle rect = e.Bounds;
            Brush brush, text_brush;
            Image img = null;
            SolidBrush Solid;
            StringFormat StrFormat;
            bool imgFlag = false;

            if (e.ColumnIndex == 0) // Leaves left border
            {
                rect.X += 4;
                rect.Width -= 4;
            }
            brush = isSelected ? SystemBrushes.Highlight : SystemBrushes.Window;
            Solid = (SolidBrush)brush;
            e.Graphics.FillRectangle(brush, rect);
            if (e.ColumnIndex == 1)
            {
                switch (e.ItemIndex)
                {
                    case 4: imgFlag = Module1.IsConnected((BTRemoteDevice*)dev); break;
                    case 5: imgFlag = Module1.IsRemembered((BTRemoteDevice*)dev); break;
                    case 6: imgFlag = Module1.IsAuthenticated((BTRemoteDevice*)dev); break;
                    default: break;
                }
                if (imgFlag)
                    img = img_y;
                else
                    img = img_n;
                i = (rect.Height - img.Height) / 2;
                e.Graphics.DrawImage(img, rect.X + 3, rect.Y + i, img.Width, img.Height);
                i = img.Width + 3;
                rect.X += i;
                rect.Width -= i;
            }

            StrFormat = new StringFormat();
            StrFormat.LineAlignment = StringAlignment.Center;
            text_brush = isSelected ? SystemBrushes.HighlightText : SystemBrushes.WindowText;
            e.Graphics.DrawString(e.SubItem.Text, e.Item.Font, text_brush, rect, StrFormat);
            StrFormat.Dispose();

            if ((e.ColumnIndex == 1) && ((e.ItemState & ListViewItemStates.Focused) != 0))
            {
                int rectX, rectY, rectW, rectH;
                Color aColor;
                Pen Dotted;

                rectX = e.Item.Bounds.X + 4;
                rectY = e.Item.Bounds.Y;
                rectW = e.Item.Bounds.Width - 5;
                rectH = e.Item.Bounds.Height - 1;
                aColor = Solid.Color;
                Dotted = new Pen(Color.FromArgb(255 - aColor.R, 255 - aColor.G, 255 - aColor.B)); //opposite color
                Dotted.DashStyle = global::System.Drawing.Drawing2D.DashStyle.Dot;
                e.Graphics.DrawRectangle(Dotted, rectX, rectY, rectW, rectH);
                Dotted.Dispose();

            }

            e.DrawDefault = false;
        }

        private void setStatusText(bool Busy, string Message)
        {
            StatusText.Image = StatusImg.Images[Busy ? 0 : 1];
            StatusText.Text = rm.GetString(Message);
        }

        private unsafe void setStatusCount()
        {
            uint cnt = Module1.Count(Module1.GetServices(dev));
            string text;
            if (cnt == 1)
                text = rm.GetString("ServicesCount_1");
            else
                text = rm.GetString("ServicesCount_X");
            StatusCount.Text = string.Format(text, cnt);
        }

        private unsafe void CapMenuItem1_Click(object sender, EventArgs e)
        {
            string text = "";
            int i;

            for (i = 0; i < ListCOD.Items.Count; i++)
            {
                if (ListCOD.Items[i].ImageIndex == 0)
                {
                    if (text != String.Empty)
                        text += ", ";
                    text += ListCOD.Items[i].Text;
                }
            }
            setClipboard(text);
        }

        private void ServRefresh_Click(object sender, EventArgs e)
        {
            StatusProgress.Style = ProgressBarStyle.Marquee;
            setStatusText(true, "BusyService");
            ServRefresh.Enabled = false;
            ServWork.RunWorkerAsync(ServCache.Checked);
        }

        private unsafe void ServWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            StatusProgress.Style = ProgressBarStyle.Blocks;
            setStatusText(false, "Ready");
            ServRefresh.Enabled = true;
            if (!(bool)e.Result)
                MessageBox.Show(new string(Module1.GetChars(err)), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                RefreshServices();
        }

        unsafe void ChangeView(View v)
        {
            if (ListServ.View != v)
            {
                ListServ.BeginUpdate();
                ListServ.View = v;
                if (v != View.Tile)
                {
                    if (!ListServ.Columns.Contains(ServColumn4))
                        ListServ.Columns.Add(ServColumn4);
                }
                else
                {
                    ListServ.Columns.Remove(ServColumn4);
                }
                Module1.SendMessageW((NativeWindowHandle*)ListServ.Handle.ToPointer(), LVM_SETCOLUMNWIDTH, 0u, (ushort)ServColumn1.Width);
                if (v == View.Details)
                    SortIconHeaderServices();

                Module1.Listview_DoubleBuffer(ListServ);
                ListServ.EndUpdate();
                Refresh();
            }
        }

        private void ServViewItem1_Click(object sender, EventArgs e)
        {
            ChangeView(View.LargeIcon);
        }

        private void ServViewItem2_Click(object sender, EventArgs e)
        {
            ChangeView(View.SmallIcon);
        }

        private void ServViewItem3_Click(object sender, EventArgs e)
        {
            ChangeView(View.Details);
        }

        private void ServViewItem4_Click(object sender, EventArgs e)
        {
            ChangeView(View.List);
        }

        private void ServViewItem5_Click(object sender, EventArgs e)
        {
            ChangeView(View.Tile);
        }

        private void ServView_DropDownOpening(object sender, EventArgs e)
        {
            int i;

            for (i = 0; i < ServView.DropDownItems.Count; i++)
                ((ToolStripMenuItem)ServView.DropDownItems[i]).Checked = false;
            switch (ListServ.View)
            {
                case View.LargeIcon:
                    ServViewItem1.Checked = true;
                    break;
                case View.Details:
                    ServViewItem3.Checked = true;
                    break;
                case View.SmallIcon:
                    ServViewItem2.Checked = true;
                    break;
                case View.List:
                    ServViewItem4.Checked = true;
                    break;
                case View.Tile:
                    ServViewItem5.Checked = true;
                    break;
            }
        }

        private void ServView_ButtonClick(object sender, EventArgs e)
        {
            switch (ListServ.View)
            {
                case View.LargeIcon:
                    ChangeView(View.SmallIcon);
                    break;
                case View.Details:
                    ChangeView(View.List);
                    break;
                case View.SmallIcon:
                    ChangeView(View.Details);
                    break;
                case View.List:
                    ChangeView(View.Tile);
                    break;
                case View.Tile:
                    ChangeView(View.LargeIcon);
                    break;
            }
        }

        private void ListServ_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void ListServ_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void ListServ_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void ListServ_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            SSort.SortColumn(e.Column);
            SortIconHeaderServices();
            ListServ.Sort();
        }

        private void SortIconHeaderServices()
        {
            Module1.ListView_SetHeaderSortImage(ListServ, SSort.ColNo, SSort.IsAscending);
        }

        private void ServMenu_Opening(object sender, CancelEventArgs e)
        {
            int i;
            bool selected = ListServ.SelectedItems.Count > 0;

            for (i = 0; i < ServMenu.Items.Count; i++)
                ServMenu.Items[i].Enabled = selected;
        }

        private void ServMenuItem0_Click(object sender, EventArgs e)
        {
            if (ListServ.SelectedItems[0].SubItems[1].Text != string.Empty)
                setClipboard(ListServ.SelectedItems[0].SubItems[0].Text + " (" + ListServ.SelectedItems[0].SubItems[1].Text + ") " + ListServ.SelectedItems[0].SubItems[2].Text + ":" + ListServ.SelectedItems[0].SubItems[3].Text);
            else
                setClipboard(ListServ.SelectedItems[0].SubItems[0].Text + " " + ListServ.SelectedItems[0].SubItems[2].Text + ":" + ListServ.SelectedItems[0].SubItems[3].Text);
        }

        private void ServMenuCommon_Click(object sender, EventArgs e)
        {
            int idx = (int)((ToolStripMenuItem)sender).Tag;
            setClipboard(ListServ.SelectedItems[0].SubItems[idx].Text);
        }
    }
}
