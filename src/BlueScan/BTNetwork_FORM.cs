/*
 * Shows a dialog with one tab page for the computer's adapters and one for remote devices. Each
 * page is backed by a native list that the constructor allocates and `DeleteUnmanaged` frees. A
 * refresh button starts a `BackgroundWorker`; its completion handler either shows the text from
 * the shared native error buffer or rebuilds the matching list view. The chosen device lives in
 * the `Sel` pointer, which the context menu, double-click and the Accept/Cancel buttons all read.
 * `Sel` is cleared on close unless the dialog ends with OK. While either worker is busy,
 * accepting, cancelling and closing are all refused.
 */
namespace BlueScan;
using BlueDorvidor;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
 
public partial class BTNetwork_FORM : Form
{
    private static string REGISTRY_KEY = "Software\\ExampleVendor\\BlueScan";
    private const uint LVM_SETCOLUMNWIDTH = 0x101E;

    private System.Resources.ResourceManager rm;
    /// <summary>
    /// Both sorters are attached as `ListViewItemSorter` in the constructor, so `ColNo` and `IsAscending`
    /// also drive the header sort arrow drawn by `SortIconHeaderLocal` and `SortIconHeaderRemote`.
    /// </summary>
    private LocalSorter LSort;
    private RemoteSorter RSort;
    /// <summary>
    /// Loaded from the "ON" and "OFF" resource images in the constructor and disposed in
    /// `DeleteManaged`.
    /// </summary>
    private System.Drawing.Image img_y, img_n;
    /// <summary>
    /// One native error buffer shared by both refresh paths; each completion handler reads its text
    /// when the worker reports failure.
    /// </summary>
    private unsafe ErrorBuffer* err;
    /// <summary>
    /// Currently chosen device, or null when nothing is chosen; `SelectedDevice` exposes it, and
    /// both cancel and close-without-OK reset it to null.
    /// </summary>
    private unsafe BTDevice* Sel;
    private unsafe NativeDeviceList* DevLoc;
    private unsafe NativeRemoteDeviceList* DevRem;
    /// <summary>
    /// The form's own copy of the service passed to the constructor, or null. When it is set,
    /// double-click only accepts devices that `BTDevice_IsSupported` reports as nonzero.
    /// </summary>
    private unsafe BTService* service;
    private unsafe BTNetwork* Net;
    /// <summary>
    /// Flag set tested by `hasLocal` and `hasRemote` to decide which tab pages stay in the dialog.
    /// </summary>
    private EDeviceType deviceTypes;
    /// <summary>
    /// True puts the dialog in choosing mode: the Accept/Cancel toolbar is shown, and double-click
    /// accepts instead of opening details.
    /// </summary>
    private bool choose;

    private System.Windows.Forms.ImageList StateImg;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.StatusStrip Statusbar;
    private System.Windows.Forms.ToolStripStatusLabel StatusCount;
    private System.Windows.Forms.ToolStripStatusLabel StatusText;
    private System.Windows.Forms.ToolStripProgressBar StatusProgress;
    private System.Windows.Forms.ToolStripButton RemoteDetails;
    private System.Windows.Forms.ToolStripButton LocalDetails;
    private System.Windows.Forms.ContextMenuStrip DeviceMenu;
    private System.Windows.Forms.ToolStripMenuItem DeviceMenuDetails;
    private System.Windows.Forms.ToolStripSeparator DeviceMenuSeparator1;
    private System.Windows.Forms.ToolStripMenuItem DeviceMenuCopyStr;
    private System.Windows.Forms.ToolStripMenuItem DeviceMenuCopyInt;
    private System.Windows.Forms.ToolStripMenuItem DeviceMenuCopyHex;
    private System.Windows.Forms.ToolStripButton BtnAccept;
    private System.Windows.Forms.ToolStripButton BtnCancel;
    private System.Windows.Forms.ColumnHeader RemoteColumn7;
    private System.Windows.Forms.ColumnHeader LocalColumn4;
    private System.Windows.Forms.ListView ListRemote;
    private System.Windows.Forms.ColumnHeader RemoteColumn1;
    private System.Windows.Forms.ColumnHeader RemoteColumn2;
    private System.Windows.Forms.ColumnHeader RemoteColumn3;
    private System.Windows.Forms.ColumnHeader RemoteColumn4;
    private System.Windows.Forms.ColumnHeader RemoteColumn5;
    private System.Windows.Forms.ColumnHeader RemoteColumn6;
    private System.Windows.Forms.ToolStripMenuItem LocalViewItem1;
    private System.Windows.Forms.ToolStripMenuItem LocalViewItem2;
    private System.Windows.Forms.ToolStripMenuItem LocalViewItem3;
    private System.Windows.Forms.ToolStripMenuItem LocalViewItem4;
    private System.Windows.Forms.ToolStripMenuItem LocalViewItem5;
    private System.ComponentModel.BackgroundWorker LocalWork;
    private System.ComponentModel.BackgroundWorker RemoteWork;
    private System.Windows.Forms.ToolStrip ToolUser;
    private System.Windows.Forms.ImageList CODIcons_SMALL;
    private System.Windows.Forms.ImageList CODIcons_LARGE;
    private System.Windows.Forms.TabControl Pages;
    private System.Windows.Forms.TabPage PageLocal;
    private System.Windows.Forms.ListView ListLocal;
    private System.Windows.Forms.ColumnHeader LocalColumn1;
    private System.Windows.Forms.ToolStrip ToolLocal;
    private System.Windows.Forms.ToolStripButton LocalRefresh;
    private System.Windows.Forms.TabPage PageRemote;
    private System.Windows.Forms.ToolStrip ToolRemote;
    private System.Windows.Forms.ToolStripSeparator LocalSeparator2;
    private System.Windows.Forms.ToolStripSplitButton LocalView;
    private System.Windows.Forms.ColumnHeader LocalColumn2;
    private System.Windows.Forms.ColumnHeader LocalColumn3;
    private System.Windows.Forms.ToolStripSplitButton RemoteView;
    private System.Windows.Forms.ToolStripMenuItem RemoteViewItem1;
    private System.Windows.Forms.ToolStripMenuItem RemoteViewItem2;
    private System.Windows.Forms.ToolStripMenuItem RemoteViewItem3;
    private System.Windows.Forms.ToolStripMenuItem RemoteViewItem4;
    private System.Windows.Forms.ToolStripMenuItem RemoteViewItem5;
    private System.Windows.Forms.ToolStripSeparator RemoteSeparator2;
    private System.Windows.Forms.ToolStripButton RemoteRefresh;
    private System.Windows.Forms.ToolStripButton RemoteCache;
    private System.Windows.Forms.ImageList StatusImg;

    /// <summary>
    /// Builds the UI, drops the pages not requested, allocates the native error buffer, lists and
    /// optional service copy, fills the lists, then loads saved settings. If any step throws, the
    /// outer finally disposes the form through the base class.
    /// </summary>
    public unsafe BTNetwork_FORM(bool ChooseDevice, EDeviceType DeviceType, BTService* AService)
    {
        // Taken first, outside the try, because the refresh handlers later ask this instance
        // whether an inquiry is already running.
        this.Net = Module1.BTNetwork_GetInstance();
        this.deviceTypes = DeviceType;
        this.choose = ChooseDevice;
        var constructed = false;
        try
        {
            this.rm = new System.Resources.ResourceManager("BlueScan.BlueScan", System.Reflection.Assembly.GetExecutingAssembly());
            this.InitializeComponent();
            // The Accept/Cancel toolbar only makes sense when the caller wants a device back.
            this.ToolUser.Visible = this.choose;
            BlueScan.CDeviceResx.LoadCODImages(this.CODIcons_SMALL, true);
            BlueScan.CDeviceResx.LoadCODImages(this.CODIcons_LARGE, false);
            // Page removal happens before any refresh, so a page that is not shown never gets
            // filled.
            if (!this.hasLocal())
            {
                this.Pages.TabPages.Remove(this.PageLocal);
            }
            if (!this.hasRemote())
            {
                this.Pages.TabPages.Remove(this.PageRemote);
            }
            // State images, whose key names are "forbidden" and "check", are only attached when
            // there is a service to test devices against.
            if (AService != null)
            {
                this.ListLocal.StateImageList = this.StateImg;
                this.ListRemote.StateImageList = this.StateImg;
            }

            // Each native object follows the same pattern: raw memory from `Module1.@new`, then an
            // in-place create call. If the create call throws, the flag stays false and the
            // finally frees the raw block. If allocation returns null, the field stays null.
            var errorMemory = (ErrorBuffer*)Module1.@new(28u);
            var errorCreated = false;
            try
            {
                this.err = errorMemory != null ? Module1.ErrorBuffer_Create(errorMemory) : null;
                errorCreated = true;
            }
            finally
            {
                if (!errorCreated)
                {
                    Module1.delete(errorMemory);
                }
            }

            var localMemory = (NativeDeviceList*)Module1.@new(16u);
            var localCreated = false;
            try
            {
                this.DevLoc = localMemory != null ? Module1.NativeDeviceList_Create(localMemory) : null;
                localCreated = true;
            }
            finally
            {
                if (!localCreated)
                {
                    Module1.delete(localMemory);
                }
            }

            var remoteMemory = (NativeRemoteDeviceList*)Module1.@new(16u);
            var remoteCreated = false;
            try
            {
                this.DevRem = remoteMemory != null ? Module1.NativeRemoteDeviceList_Create(remoteMemory) : null;
                remoteCreated = true;
            }
            finally
            {
                if (!remoteCreated)
                {
                    Module1.delete(remoteMemory);
                }
            }

            this.img_y = BlueScan.CDeviceResx.resourceImage("ON", true);
            this.img_n = BlueScan.CDeviceResx.resourceImage("OFF", true);
            // With no service given, `service` stays null, and double-click in choosing mode
            // accepts any device.
            if (AService != null)
            {
                var serviceMemory = (BTService*)Module1.@new(76u);
                var serviceCreated = false;
                try
                {
                    this.service = serviceMemory != null ? Module1.BTService_CreateCopy(serviceMemory, AService) : null;
                    serviceCreated = true;
                }
                finally
                {
                    if (!serviceCreated)
                    {
                        Module1.delete(serviceMemory);
                    }
                }
            }
            this.LSort = new LocalSorter();
            this.RSort = new RemoteSorter();
            // The sorters are attached before the first refresh, so items added by the refresh
            // calls are already placed in sort order.
            this.ListLocal.ListViewItemSorter = this.LSort;
            this.ListRemote.ListViewItemSorter = this.RSort;
            if (this.hasRemote())
            {
                this.RefreshRemoteDevices();
            }
            if (this.hasLocal())
            {
                this.RefreshLocalDevices();
            }
            // Saved settings are read only after the lists are filled and sorted.
            this.OpenConfig();
            Module1.Listview_DoubleBuffer(this.ListLocal);
            Module1.Listview_DoubleBuffer(this.ListRemote);
            // "Ready" is a resource key, not the displayed text; `setStatusText` looks it up in
            // `rm`.
            this.setStatusText(false, "Ready");
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                base.Dispose(true);
            }
        }
    }

    /// <summary>
    /// Full teardown for `Dispose(true)`: managed resources first, then native objects, then the
    /// designer's component container.
    /// </summary>
    private void DisposeAll()
    {
        this.DeleteManaged();
        this.DeleteUnmanaged();
        if (this.components != null)
        {
            this.components.Dispose();
        }
    }

    public unsafe BTDevice* SelectedDevice
    {
        get
        {
            return this.Sel;
        }
    }

    /// <summary>
    /// Finalizer path: only the native objects are released here, because managed objects may
    /// already be gone.
    /// </summary>
    private void DisposeNative()
    {
        this.DeleteUnmanaged();
    }

    protected void AddPage(Control C)
    {
        this.Pages.Controls.Add(C);
    }

    /// <summary>
    /// Each field is null-checked because construction can fail part-way. The resource manager and
    /// sorters are only disposed if they turn out to implement `IDisposable`.
    /// </summary>
    private void DeleteManaged()
    {
        var disposableResources = this.rm as System.IDisposable;
        if (disposableResources != null)
        {
            disposableResources.Dispose();
        }
        if (this.img_y != null)
        {
            this.img_y.Dispose();
        }
        if (this.img_n != null)
        {
            this.img_n.Dispose();
        }
        var disposableLocal = this.LSort as System.IDisposable;
        if (disposableLocal != null)
        {
            disposableLocal.Dispose();
        }
        var disposableRemote = this.RSort as System.IDisposable;
        if (disposableRemote != null)
        {
            disposableRemote.Dispose();
        }
    }

    /// <summary>
    /// The error buffer is destroyed and then freed in two calls. The lists and service are
    /// released by a single delete call each. Null fields, such as a service never supplied, are
    /// skipped, and each field is cleared once freed, so a second Dispose frees nothing twice.
    /// </summary>
    private unsafe void DeleteUnmanaged()
    {
        if (this.err != null)
        {
            Module1.ErrorBuffer_Destroy(this.err);
            Module1.delete(this.err);
            this.err = null;
        }
        if (this.DevLoc != null)
        {
            Module1.NativeDeviceList_Delete(this.DevLoc, 1u);
            this.DevLoc = null;
        }
        if (this.DevRem != null)
        {
            Module1.NativeRemoteDeviceList_Delete(this.DevRem, 1u);
            this.DevRem = null;
        }
        if (this.service != null)
        {
            Module1.BTService_Delete(this.service, 1u);
            this.service = null;
        }
    }

    /// <summary>
    /// True while either background refresh is still running; this is the guard used by accept,
    /// cancel and form closing.
    /// </summary>
    private bool isInquiry()
    {
        return this.LocalWork.IsBusy || this.RemoteWork.IsBusy;
    }

    /// <summary>
    /// Bit test on the requested device types: if `deviceTypes` holds both Local and Remote,
    /// `hasLocal` and `hasRemote` both return true.
    /// </summary>
    private bool hasLocal()
    {
        return (this.deviceTypes & EDeviceType.Local) == EDeviceType.Local;
    }

    private bool hasRemote()
    {
        return (this.deviceTypes & EDeviceType.Remote) == EDeviceType.Remote;
    }

    /// <summary>
    /// Puts the sort arrow on the header of the sorter's current column, pointing by `IsAscending`.
    /// </summary>
    private void SortIconHeaderLocal()
    {
        Module1.ListView_SetHeaderSortImage(this.ListLocal, this.LSort.ColNo, this.LSort.IsAscending);
    }

    private void SortIconHeaderRemote()
    {
        Module1.ListView_SetHeaderSortImage(this.ListRemote, this.RSort.ColNo, this.RSort.IsAscending);
    }

    /// <summary>
    /// Opens the details dialog for the chosen device as a modal child, showing all information; it
    /// does nothing when nothing is chosen.
    /// </summary>
    private unsafe void SelectedDeviceInfo()
    {
        if (this.Sel != null)
        {
            new BTDevice_FORM(this.Sel, EDeviceInfo.All).ShowDialog(this);
        }
    }

    /// <summary>
    /// Returns at once if the view is unchanged. Otherwise it swaps the view inside
    /// `BeginUpdate`/`EndUpdate` so the list repaints only once.
    /// </summary>
    private unsafe void ChangeViewLocal(View v)
    {
        if (this.ListLocal.View != v)
        {
            this.ListLocal.BeginUpdate();
            this.ListLocal.View = v;
            // Tile view drops the fourth column and every other view restores it. The `Contains`
            // check keeps the column from being added twice, for example when going from Details
            // to List.
            if (v != View.Tile)
            {
                if (!this.ListLocal.Columns.Contains(this.LocalColumn4))
                {
                    this.ListLocal.Columns.Add(this.LocalColumn4);
                }
            }
            else
            {
                this.ListLocal.Columns.Remove(this.LocalColumn4);
            }
            // The first column's current width is sent to the native list control as a 16-bit
            // value; the `(ushort)` cast keeps only the low 16 bits of the width.
            Module1.SendMessageW((NativeWindowHandle*)this.ListLocal.Handle.ToPointer(), LVM_SETCOLUMNWIDTH, 0u, (ushort)this.LocalColumn1.Width);
            // The header and its sort arrow are only visible in Details, so the arrow is only
            // reapplied there.
            if (v == View.Details)
            {
                this.SortIconHeaderLocal();
            }
            // Double buffering is set again after the view change, as it was in the constructor.
            Module1.Listview_DoubleBuffer(this.ListLocal);
            this.ListLocal.EndUpdate();
            this.Refresh();
        }
    }

    /// <summary>
    /// Same steps as `ChangeViewLocal`, but for the remote list, whose seventh column is the one
    /// dropped in Tile view.
    /// </summary>
    private unsafe void ChangeViewRemote(View v)
    {
        if (this.ListRemote.View != v)
        {
            this.ListRemote.BeginUpdate();
            this.ListRemote.View = v;
            if (v != View.Tile)
            {
                if (!this.ListRemote.Columns.Contains(this.RemoteColumn7))
                {
                    this.ListRemote.Columns.Add(this.RemoteColumn7);
                }
            }
            else
            {
                this.ListRemote.Columns.Remove(this.RemoteColumn7);
            }
            Module1.SendMessageW((NativeWindowHandle*)this.ListRemote.Handle.ToPointer(), LVM_SETCOLUMNWIDTH, 0u, (ushort)this.RemoteColumn1.Width);
            if (v == View.Details)
            {
                this.SortIconHeaderRemote();
            }
            Module1.Listview_DoubleBuffer(this.ListRemote);
            this.ListRemote.EndUpdate();
            this.Refresh();
        }
    }

    /// <summary>
    /// Builds a seven-slot row. Slots 0 to 2 stay null and are passed with the device to `NewLVI`,
    /// slots 3 to 5 are blank, and slot 6 holds the last-seen time converted to `DateTime`.
    /// </summary>
    private unsafe void AddDeviceList(BTRemoteDevice* Device)
    {
        var columns = new string[7];
        columns[3] = "";
        columns[4] = "";
        columns[5] = "";
        columns[6] = Module1.toDateTime(Module1.BTRemoteDevice_GetLastSeen(Device)).ToString();
        this.ListRemote.Items.Add(this.NewLVI(columns, (BTDevice*)Device));
    }

    /// <summary>
    /// Builds a four-slot row whose last slot is the class of device as eight uppercase hex digits:
    /// for example 0x5A020C becomes "0x005A020C".
    /// </summary>
    private unsafe void AddDeviceList(BTLocalDevice* Device)
    {
        var columns = new string[4];
        columns[3] = "0x" + Module1.BTLocalDevice_GetClassOfDevice(Device).ToString("X8");
        this.ListLocal.Items.Add(this.NewLVI(columns, (BTDevice*)Device));
    }

    /// <summary>
    /// `Busy` picks image 0 (the red light) and otherwise image 1 (the green light). `Message` must
    /// be a resource key, because the label shows `rm.GetString(Message)`.
    /// </summary>
    private void setStatusText(bool Busy, string Message)
    {
        this.StatusText.Image = this.StatusImg.Images[Busy ? 0 : 1];
        this.StatusText.Text = this.rm.GetString(Message);
    }

    /// <summary>
    /// Shows the device count for the selected list page. A missing native list counts as 0.
    /// </summary>
    private unsafe void setStatusCount()
    {
        var selectedTab = this.Pages.SelectedTab;
        if (selectedTab == this.PageLocal || selectedTab == this.PageRemote)
        {
            if (selectedTab == this.PageLocal)
            {
                var count = this.DevLoc != null ? Module1.NativeDeviceList_Count(this.DevLoc) : 0u;
                // Only a count of exactly 1 uses the singular key; 0 and 2 or more use the "_X"
                // format, for example 3 is formatted into the "DeviceLocCount_X" string.
                var key = count == 1u ? "DeviceLocCount_1" : "DeviceLocCount_X";
                this.StatusCount.Text = String.Format(this.rm.GetString(key), count);
            }
            else
            {
                var count = this.DevRem != null ? Module1.NativeRemoteDeviceList_Count(this.DevRem) : 0u;
                var key = count == 1u ? "DeviceRemCount_1" : "DeviceRemCount_X";
                this.StatusCount.Text = String.Format(this.rm.GetString(key), count);
            }
        }
        else
        {
            // Any other page, such as one added with `AddPage`, shows its tab caption instead of a
            // count.
            this.StatusCount.Text = selectedTab.Text;
        }
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(BlueScan.BTNetwork_FORM));
        this.CODIcons_LARGE = new System.Windows.Forms.ImageList(this.components);
        this.CODIcons_SMALL = new System.Windows.Forms.ImageList(this.components);
        this.ToolUser = new System.Windows.Forms.ToolStrip();
        this.BtnCancel = new System.Windows.Forms.ToolStripButton();
        this.BtnAccept = new System.Windows.Forms.ToolStripButton();
        this.Pages = new System.Windows.Forms.TabControl();
        this.PageRemote = new System.Windows.Forms.TabPage();
        this.ListRemote = new System.Windows.Forms.ListView();
        this.RemoteColumn1 = new System.Windows.Forms.ColumnHeader();
        this.RemoteColumn2 = new System.Windows.Forms.ColumnHeader();
        this.RemoteColumn3 = new System.Windows.Forms.ColumnHeader();
        this.RemoteColumn4 = new System.Windows.Forms.ColumnHeader();
        this.RemoteColumn5 = new System.Windows.Forms.ColumnHeader();
        this.RemoteColumn6 = new System.Windows.Forms.ColumnHeader();
        this.RemoteColumn7 = new System.Windows.Forms.ColumnHeader();
        this.DeviceMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.DeviceMenuDetails = new System.Windows.Forms.ToolStripMenuItem();
        this.DeviceMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.DeviceMenuCopyStr = new System.Windows.Forms.ToolStripMenuItem();
        this.DeviceMenuCopyInt = new System.Windows.Forms.ToolStripMenuItem();
        this.DeviceMenuCopyHex = new System.Windows.Forms.ToolStripMenuItem();
        this.ToolRemote = new System.Windows.Forms.ToolStrip();
        this.RemoteDetails = new System.Windows.Forms.ToolStripButton();
        this.RemoteView = new System.Windows.Forms.ToolStripSplitButton();
        this.RemoteViewItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.RemoteViewItem2 = new System.Windows.Forms.ToolStripMenuItem();
        this.RemoteViewItem3 = new System.Windows.Forms.ToolStripMenuItem();
        this.RemoteViewItem4 = new System.Windows.Forms.ToolStripMenuItem();
        this.RemoteViewItem5 = new System.Windows.Forms.ToolStripMenuItem();
        this.RemoteSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.RemoteRefresh = new System.Windows.Forms.ToolStripButton();
        this.RemoteCache = new System.Windows.Forms.ToolStripButton();
        this.PageLocal = new System.Windows.Forms.TabPage();
        this.ListLocal = new System.Windows.Forms.ListView();
        this.LocalColumn1 = new System.Windows.Forms.ColumnHeader();
        this.LocalColumn2 = new System.Windows.Forms.ColumnHeader();
        this.LocalColumn3 = new System.Windows.Forms.ColumnHeader();
        this.LocalColumn4 = new System.Windows.Forms.ColumnHeader();
        this.ToolLocal = new System.Windows.Forms.ToolStrip();
        this.LocalDetails = new System.Windows.Forms.ToolStripButton();
        this.LocalView = new System.Windows.Forms.ToolStripSplitButton();
        this.LocalViewItem1 = new System.Windows.Forms.ToolStripMenuItem();
        this.LocalViewItem2 = new System.Windows.Forms.ToolStripMenuItem();
        this.LocalViewItem3 = new System.Windows.Forms.ToolStripMenuItem();
        this.LocalViewItem4 = new System.Windows.Forms.ToolStripMenuItem();
        this.LocalViewItem5 = new System.Windows.Forms.ToolStripMenuItem();
        this.LocalSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.LocalRefresh = new System.Windows.Forms.ToolStripButton();
        this.LocalWork = new System.ComponentModel.BackgroundWorker();
        this.RemoteWork = new System.ComponentModel.BackgroundWorker();
        this.StatusImg = new System.Windows.Forms.ImageList(this.components);
        this.StateImg = new System.Windows.Forms.ImageList(this.components);
        this.Statusbar = new System.Windows.Forms.StatusStrip();
        this.StatusCount = new System.Windows.Forms.ToolStripStatusLabel();
        this.StatusText = new System.Windows.Forms.ToolStripStatusLabel();
        this.StatusProgress = new System.Windows.Forms.ToolStripProgressBar();
        this.ToolUser.SuspendLayout();
        this.Pages.SuspendLayout();
        this.PageRemote.SuspendLayout();
        this.DeviceMenu.SuspendLayout();
        this.ToolRemote.SuspendLayout();
        this.PageLocal.SuspendLayout();
        this.ToolLocal.SuspendLayout();
        this.Statusbar.SuspendLayout();
        this.SuspendLayout();
        this.CODIcons_LARGE.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
        resources.ApplyResources(this.CODIcons_LARGE, "CODIcons_LARGE");
        this.CODIcons_LARGE.TransparentColor = System.Drawing.Color.Transparent;
        this.CODIcons_SMALL.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
        resources.ApplyResources(this.CODIcons_SMALL, "CODIcons_SMALL");
        this.CODIcons_SMALL.TransparentColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.ToolUser, "ToolUser");
        this.ToolUser.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.ToolUser.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.BtnCancel, this.BtnAccept });
        this.ToolUser.Name = "ToolUser";
        this.ToolUser.ShowItemToolTips = false;
        this.BtnCancel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        resources.ApplyResources(this.BtnCancel, "BtnCancel");
        this.BtnCancel.Name = "BtnCancel";
        this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
        this.BtnAccept.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        resources.ApplyResources(this.BtnAccept, "BtnAccept");
        this.BtnAccept.Name = "BtnAccept";
        this.BtnAccept.Click += new System.EventHandler(this.BtnAccept_Click);
        this.Pages.Controls.Add(this.PageRemote);
        this.Pages.Controls.Add(this.PageLocal);
        resources.ApplyResources(this.Pages, "Pages");
        this.Pages.Name = "Pages";
        this.Pages.SelectedIndex = 0;
        this.Pages.Selected += new System.Windows.Forms.TabControlEventHandler(this.Pages_Selected);
        this.PageRemote.Controls.Add(this.ListRemote);
        this.PageRemote.Controls.Add(this.ToolRemote);
        resources.ApplyResources(this.PageRemote, "PageRemote");
        this.PageRemote.Name = "PageRemote";
        this.PageRemote.UseVisualStyleBackColor = true;
        this.ListRemote.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.RemoteColumn1, this.RemoteColumn2, this.RemoteColumn3, this.RemoteColumn4, this.RemoteColumn5, this.RemoteColumn6, this.RemoteColumn7 });
        this.ListRemote.ContextMenuStrip = this.DeviceMenu;
        resources.ApplyResources(this.ListRemote, "ListRemote");
        this.ListRemote.FullRowSelect = true;
        this.ListRemote.LargeImageList = this.CODIcons_LARGE;
        this.ListRemote.MultiSelect = false;
        this.ListRemote.Name = "ListRemote";
        this.ListRemote.OwnerDraw = true;
        this.ListRemote.ShowGroups = false;
        this.ListRemote.ShowItemToolTips = true;
        this.ListRemote.SmallImageList = this.CODIcons_SMALL;
        this.ListRemote.UseCompatibleStateImageBehavior = false;
        this.ListRemote.View = System.Windows.Forms.View.Details;
        this.ListRemote.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.ListRemote_DrawItem);
        this.ListRemote.DoubleClick += new System.EventHandler(this.ListViews_DoubleClick);
        this.ListRemote.SelectedIndexChanged += new System.EventHandler(this.ListViews_SelectedIndexChanged);
        this.ListRemote.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.ListRemote_DrawSubItem);
        this.ListRemote.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListRemote_ColumnClick);
        this.ListRemote.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.ListRemote_DrawColumnHeader);
        this.ListRemote.Leave += new System.EventHandler(this.ListViews_Leave);
        resources.ApplyResources(this.RemoteColumn1, "RemoteColumn1");
        resources.ApplyResources(this.RemoteColumn2, "RemoteColumn2");
        resources.ApplyResources(this.RemoteColumn3, "RemoteColumn3");
        resources.ApplyResources(this.RemoteColumn4, "RemoteColumn4");
        resources.ApplyResources(this.RemoteColumn5, "RemoteColumn5");
        resources.ApplyResources(this.RemoteColumn6, "RemoteColumn6");
        resources.ApplyResources(this.RemoteColumn7, "RemoteColumn7");
        this.DeviceMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.DeviceMenuDetails, this.DeviceMenuSeparator1, this.DeviceMenuCopyStr, this.DeviceMenuCopyInt, this.DeviceMenuCopyHex });
        this.DeviceMenu.Name = "DeviceMenu";
        resources.ApplyResources(this.DeviceMenu, "DeviceMenu");
        this.DeviceMenu.Opening += new System.ComponentModel.CancelEventHandler(this.DeviceMenu_Opening);
        this.DeviceMenuDetails.Name = "DeviceMenuDetails";
        resources.ApplyResources(this.DeviceMenuDetails, "DeviceMenuDetails");
        this.DeviceMenuDetails.Click += new System.EventHandler(this.DeviceMenuDetails_Click);
        this.DeviceMenuSeparator1.Name = "DeviceMenuSeparator1";
        resources.ApplyResources(this.DeviceMenuSeparator1, "DeviceMenuSeparator1");
        this.DeviceMenuCopyStr.Name = "DeviceMenuCopyStr";
        resources.ApplyResources(this.DeviceMenuCopyStr, "DeviceMenuCopyStr");
        this.DeviceMenuCopyStr.Click += new System.EventHandler(this.DeviceMenuCopyStr_Click);
        this.DeviceMenuCopyInt.Name = "DeviceMenuCopyInt";
        resources.ApplyResources(this.DeviceMenuCopyInt, "DeviceMenuCopyInt");
        this.DeviceMenuCopyInt.Click += new System.EventHandler(this.DeviceMenuCopyInt_Click);
        this.DeviceMenuCopyHex.Name = "DeviceMenuCopyHex";
        resources.ApplyResources(this.DeviceMenuCopyHex, "DeviceMenuCopyHex");
        this.DeviceMenuCopyHex.Click += new System.EventHandler(this.DeviceMenuCopyHex_Click);
        this.ToolRemote.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.RemoteDetails, this.RemoteView, this.RemoteSeparator2, this.RemoteRefresh, this.RemoteCache });
        resources.ApplyResources(this.ToolRemote, "ToolRemote");
        this.ToolRemote.Name = "ToolRemote";
        resources.ApplyResources(this.RemoteDetails, "RemoteDetails");
        this.RemoteDetails.Name = "RemoteDetails";
        this.RemoteDetails.Click += new System.EventHandler(this.DeviceDetails_Click);
        this.RemoteView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.RemoteViewItem1, this.RemoteViewItem2, this.RemoteViewItem3, this.RemoteViewItem4, this.RemoteViewItem5 });
        resources.ApplyResources(this.RemoteView, "RemoteView");
        this.RemoteView.Name = "RemoteView";
        this.RemoteView.ButtonClick += new System.EventHandler(this.RemoteView_ButtonClick);
        this.RemoteView.DropDownOpening += new System.EventHandler(this.RemoteView_DropDownOpening);
        resources.ApplyResources(this.RemoteViewItem1, "RemoteViewItem1");
        this.RemoteViewItem1.Name = "RemoteViewItem1";
        this.RemoteViewItem1.Click += new System.EventHandler(this.RemoteViewItem1_Click);
        resources.ApplyResources(this.RemoteViewItem2, "RemoteViewItem2");
        this.RemoteViewItem2.Name = "RemoteViewItem2";
        this.RemoteViewItem2.Click += new System.EventHandler(this.RemoteViewItem2_Click);
        resources.ApplyResources(this.RemoteViewItem3, "RemoteViewItem3");
        this.RemoteViewItem3.Name = "RemoteViewItem3";
        this.RemoteViewItem3.Click += new System.EventHandler(this.RemoteViewItem3_Click);
        resources.ApplyResources(this.RemoteViewItem4, "RemoteViewItem4");
        this.RemoteViewItem4.Name = "RemoteViewItem4";
        this.RemoteViewItem4.Click += new System.EventHandler(this.RemoteViewItem4_Click);
        resources.ApplyResources(this.RemoteViewItem5, "RemoteViewItem5");
        this.RemoteViewItem5.Name = "RemoteViewItem5";
        this.RemoteViewItem5.Click += new System.EventHandler(this.RemoteViewItem5_Click);
        this.RemoteSeparator2.Name = "RemoteSeparator2";
        resources.ApplyResources(this.RemoteSeparator2, "RemoteSeparator2");
        resources.ApplyResources(this.RemoteRefresh, "RemoteRefresh");
        this.RemoteRefresh.Name = "RemoteRefresh";
        this.RemoteRefresh.Click += new System.EventHandler(this.RemoteRefresh_Click);
        this.RemoteCache.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        this.RemoteCache.CheckOnClick = true;
        resources.ApplyResources(this.RemoteCache, "RemoteCache");
        this.RemoteCache.Name = "RemoteCache";
        this.PageLocal.Controls.Add(this.ListLocal);
        this.PageLocal.Controls.Add(this.ToolLocal);
        resources.ApplyResources(this.PageLocal, "PageLocal");
        this.PageLocal.Name = "PageLocal";
        this.PageLocal.UseVisualStyleBackColor = true;
        this.ListLocal.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.LocalColumn1, this.LocalColumn2, this.LocalColumn3, this.LocalColumn4 });
        this.ListLocal.ContextMenuStrip = this.DeviceMenu;
        resources.ApplyResources(this.ListLocal, "ListLocal");
        this.ListLocal.FullRowSelect = true;
        this.ListLocal.LargeImageList = this.CODIcons_LARGE;
        this.ListLocal.MultiSelect = false;
        this.ListLocal.Name = "ListLocal";
        this.ListLocal.OwnerDraw = true;
        this.ListLocal.ShowGroups = false;
        this.ListLocal.ShowItemToolTips = true;
        this.ListLocal.SmallImageList = this.CODIcons_SMALL;
        this.ListLocal.UseCompatibleStateImageBehavior = false;
        this.ListLocal.View = System.Windows.Forms.View.Details;
        this.ListLocal.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.ListLocal_DrawItem);
        this.ListLocal.DoubleClick += new System.EventHandler(this.ListViews_DoubleClick);
        this.ListLocal.SelectedIndexChanged += new System.EventHandler(this.ListViews_SelectedIndexChanged);
        this.ListLocal.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.ListLocal_DrawSubItem);
        this.ListLocal.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListLocal_ColumnClick);
        this.ListLocal.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.ListLocal_DrawColumnHeader);
        this.ListLocal.Leave += new System.EventHandler(this.ListViews_Leave);
        resources.ApplyResources(this.LocalColumn1, "LocalColumn1");
        resources.ApplyResources(this.LocalColumn2, "LocalColumn2");
        resources.ApplyResources(this.LocalColumn3, "LocalColumn3");
        resources.ApplyResources(this.LocalColumn4, "LocalColumn4");
        this.ToolLocal.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.LocalDetails, this.LocalView, this.LocalSeparator2, this.LocalRefresh });
        resources.ApplyResources(this.ToolLocal, "ToolLocal");
        this.ToolLocal.Name = "ToolLocal";
        resources.ApplyResources(this.LocalDetails, "LocalDetails");
        this.LocalDetails.Name = "LocalDetails";
        this.LocalDetails.Click += new System.EventHandler(this.DeviceDetails_Click);
        this.LocalView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.LocalViewItem1, this.LocalViewItem2, this.LocalViewItem3, this.LocalViewItem4, this.LocalViewItem5 });
        resources.ApplyResources(this.LocalView, "LocalView");
        this.LocalView.Name = "LocalView";
        this.LocalView.ButtonClick += new System.EventHandler(this.LocalView_ButtonClick);
        this.LocalView.DropDownOpening += new System.EventHandler(this.LocalView_DropDownOpening);
        resources.ApplyResources(this.LocalViewItem1, "LocalViewItem1");
        this.LocalViewItem1.Name = "LocalViewItem1";
        this.LocalViewItem1.Click += new System.EventHandler(this.LocalViewItem1_Click);
        resources.ApplyResources(this.LocalViewItem2, "LocalViewItem2");
        this.LocalViewItem2.Name = "LocalViewItem2";
        this.LocalViewItem2.Click += new System.EventHandler(this.LocalViewItem2_Click);
        resources.ApplyResources(this.LocalViewItem3, "LocalViewItem3");
        this.LocalViewItem3.Name = "LocalViewItem3";
        this.LocalViewItem3.Click += new System.EventHandler(this.LocalViewItem3_Click);
        resources.ApplyResources(this.LocalViewItem4, "LocalViewItem4");
        this.LocalViewItem4.Name = "LocalViewItem4";
        this.LocalViewItem4.Click += new System.EventHandler(this.LocalViewItem4_Click);
        resources.ApplyResources(this.LocalViewItem5, "LocalViewItem5");
        this.LocalViewItem5.Name = "LocalViewItem5";
        this.LocalViewItem5.Click += new System.EventHandler(this.LocalViewItem5_Click);
        this.LocalSeparator2.Name = "LocalSeparator2";
        resources.ApplyResources(this.LocalSeparator2, "LocalSeparator2");
        resources.ApplyResources(this.LocalRefresh, "LocalRefresh");
        this.LocalRefresh.Name = "LocalRefresh";
        this.LocalRefresh.Click += new System.EventHandler(this.LocalRefresh_Click);
        this.LocalWork.DoWork += new System.ComponentModel.DoWorkEventHandler(this.LocalWork_DoWork);
        this.LocalWork.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.LocalWork_RunWorkerCompleted);
        this.RemoteWork.DoWork += new System.ComponentModel.DoWorkEventHandler(this.RemoteWork_DoWork);
        this.RemoteWork.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.RemoteWork_RunWorkerCompleted);
        this.StatusImg.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StatusImg.ImageStream")));
        this.StatusImg.TransparentColor = System.Drawing.Color.Transparent;
        this.StatusImg.Images.SetKeyName(0, "trafficlight_red.png");
        this.StatusImg.Images.SetKeyName(1, "trafficlight_green.png");
        this.StateImg.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StateImg.ImageStream")));
        this.StateImg.TransparentColor = System.Drawing.Color.Transparent;
        this.StateImg.Images.SetKeyName(0, "forbidden.png");
        this.StateImg.Images.SetKeyName(1, "check.png");
        this.Statusbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.StatusCount, this.StatusText, this.StatusProgress });
        resources.ApplyResources(this.Statusbar, "Statusbar");
        this.Statusbar.Name = "Statusbar";
        this.StatusCount.Name = "StatusCount";
        resources.ApplyResources(this.StatusCount, "StatusCount");
        resources.ApplyResources(this.StatusText, "StatusText");
        this.StatusText.Name = "StatusText";
        this.StatusText.Spring = true;
        this.StatusProgress.Name = "StatusProgress";
        resources.ApplyResources(this.StatusProgress, "StatusProgress");
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.Pages);
        this.Controls.Add(this.Statusbar);
        this.Controls.Add(this.ToolUser);
        this.Name = "BTNetwork_FORM";
        this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BTNetwork_FORM_FormClosed);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BTNetwork_FORM_FormClosing);
        this.ToolUser.ResumeLayout(false);
        this.ToolUser.PerformLayout();
        this.Pages.ResumeLayout(false);
        this.PageRemote.ResumeLayout(false);
        this.PageRemote.PerformLayout();
        this.DeviceMenu.ResumeLayout(false);
        this.ToolRemote.ResumeLayout(false);
        this.ToolRemote.PerformLayout();
        this.PageLocal.ResumeLayout(false);
        this.PageLocal.PerformLayout();
        this.ToolLocal.ResumeLayout(false);
        this.ToolLocal.PerformLayout();
        this.Statusbar.ResumeLayout(false);
        this.Statusbar.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Starts a background refresh of the adapter list unless the shared network object reports
    /// that an inquiry is already running. The button stays disabled until the completion handler
    /// turns it back on, so the worker cannot be started twice.
    /// </summary>
    private unsafe void LocalRefresh_Click(object sender, EventArgs e)
    {
        if (!Module1.BTNetwork_IsInquiring(this.Net))
        {
            this.StatusProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.setStatusText(true, "BusyLocal");
            this.LocalRefresh.Enabled = false;
            this.LocalWork.RunWorkerAsync();
        }
        else
        {
            System.Windows.Forms.MessageBox.Show(this.rm.GetString("isInquiring"), this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }
    }

    /// <summary>
    /// Raised by the `BackgroundWorker` back on the UI thread. It restores the progress bar and
    /// status, then reads the worker's result as a bool: false shows the error buffer's text, and
    /// true rebuilds the adapter list.
    /// </summary>
    private unsafe void LocalWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        this.StatusProgress.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
        this.setStatusText(false, "Ready");
        this.LocalRefresh.Enabled = true;
        if (!(bool)e.Result)
        {
            System.Windows.Forms.MessageBox.Show(new string(Module1.ErrorBuffer_GetText(this.err)), this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }
        else
        {
            this.RefreshLocalDevices();
        }
    }

    private void LocalViewItem1_Click(object sender, EventArgs e)
    {
        this.ChangeViewLocal(View.LargeIcon);
    }

    private void LocalViewItem2_Click(object sender, EventArgs e)
    {
        this.ChangeViewLocal(View.SmallIcon);
    }

    private void LocalViewItem3_Click(object sender, EventArgs e)
    {
        this.ChangeViewLocal(View.Details);
    }

    private void LocalViewItem4_Click(object sender, EventArgs e)
    {
        this.ChangeViewLocal(View.List);
    }

    private void LocalViewItem5_Click(object sender, EventArgs e)
    {
        this.ChangeViewLocal(View.Tile);
    }

    /// <summary>
    /// Unchecks every entry and then checks the one for the current view. The mapping is item 1 for
    /// LargeIcon, 2 for SmallIcon, 3 for Details, 4 for List and 5 for Tile.
    /// </summary>
    private void LocalView_DropDownOpening(object sender, EventArgs e)
    {
        for (var index = 0; index < this.LocalView.DropDownItems.Count; index++)
        {
            ((ToolStripMenuItem)this.LocalView.DropDownItems[index]).Checked = false;
        }
        var view = this.ListLocal.View;
        if (view == View.LargeIcon)
        {
            this.LocalViewItem1.Checked = true;
        }
        else if (view == View.Details)
        {
            this.LocalViewItem3.Checked = true;
        }
        else if (view == View.SmallIcon)
        {
            this.LocalViewItem2.Checked = true;
        }
        else if (view == View.List)
        {
            this.LocalViewItem4.Checked = true;
        }
        else if (view == View.Tile)
        {
            this.LocalViewItem5.Checked = true;
        }
    }

    /// <summary>
    /// The split button's main part moves to the next view in a fixed cycle: LargeIcon, SmallIcon,
    /// Details, List, Tile, then back to LargeIcon.
    /// </summary>
    private void LocalView_ButtonClick(object sender, EventArgs e)
    {
        var view = this.ListLocal.View;
        if (view == View.LargeIcon)
        {
            this.ChangeViewLocal(View.SmallIcon);
        }
        else if (view == View.Details)
        {
            this.ChangeViewLocal(View.List);
        }
        else if (view == View.SmallIcon)
        {
            this.ChangeViewLocal(View.Details);
        }
        else if (view == View.List)
        {
            this.ChangeViewLocal(View.Tile);
        }
        else if (view == View.Tile)
        {
            this.ChangeViewLocal(View.LargeIcon);
        }
    }

    /// <summary>
    /// Like the adapter refresh, but the cache button's checked state is passed to the worker as
    /// its argument.
    /// </summary>
    private unsafe void RemoteRefresh_Click(object sender, EventArgs e)
    {
        if (!Module1.BTNetwork_IsInquiring(this.Net))
        {
            this.StatusProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.setStatusText(true, "BusyRemote");
            this.RemoteRefresh.Enabled = false;
            this.RemoteWork.RunWorkerAsync(this.RemoteCache.Checked);
        }
        else
        {
            System.Windows.Forms.MessageBox.Show(this.rm.GetString("isInquiring"), this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }
    }

    /// <summary>
    /// Same completion steps as for the adapters: a false result shows the shared error text, and a
    /// true result rebuilds the remote list.
    /// </summary>
    private unsafe void RemoteWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        this.StatusProgress.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
        this.setStatusText(false, "Ready");
        this.RemoteRefresh.Enabled = true;
        if (!(bool)e.Result)
        {
            System.Windows.Forms.MessageBox.Show(new string(Module1.ErrorBuffer_GetText(this.err)), this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }
        else
        {
            this.RefreshRemoteDevices();
        }
    }

    private void RemoteViewItem1_Click(object sender, EventArgs e)
    {
        this.ChangeViewRemote(View.LargeIcon);
    }

    private void RemoteViewItem2_Click(object sender, EventArgs e)
    {
        this.ChangeViewRemote(View.SmallIcon);
    }

    private void RemoteViewItem3_Click(object sender, EventArgs e)
    {
        this.ChangeViewRemote(View.Details);
    }

    private void RemoteViewItem4_Click(object sender, EventArgs e)
    {
        this.ChangeViewRemote(View.List);
    }

    private void RemoteViewItem5_Click(object sender, EventArgs e)
    {
        this.ChangeViewRemote(View.Tile);
    }

    /// <summary>
    /// Same check logic as the adapter view menu, applied to the remote list's current view.
    /// </summary>
    private void RemoteView_DropDownOpening(object sender, EventArgs e)
    {
        for (var index = 0; index < this.RemoteView.DropDownItems.Count; index++)
        {
            ((ToolStripMenuItem)this.RemoteView.DropDownItems[index]).Checked = false;
        }
        var view = this.ListRemote.View;
        if (view == View.LargeIcon)
        {
            this.RemoteViewItem1.Checked = true;
        }
        else if (view == View.Details)
        {
            this.RemoteViewItem3.Checked = true;
        }
        else if (view == View.SmallIcon)
        {
            this.RemoteViewItem2.Checked = true;
        }
        else if (view == View.List)
        {
            this.RemoteViewItem4.Checked = true;
        }
        else if (view == View.Tile)
        {
            this.RemoteViewItem5.Checked = true;
        }
    }

    /// <summary>
    /// Same view cycle as `LocalView_ButtonClick`.
    /// </summary>
    private void RemoteView_ButtonClick(object sender, EventArgs e)
    {
        var view = this.ListRemote.View;
        if (view == View.LargeIcon)
        {
            this.ChangeViewRemote(View.SmallIcon);
        }
        else if (view == View.Details)
        {
            this.ChangeViewRemote(View.List);
        }
        else if (view == View.SmallIcon)
        {
            this.ChangeViewRemote(View.Details);
        }
        else if (view == View.List)
        {
            this.ChangeViewRemote(View.Tile);
        }
        else if (view == View.Tile)
        {
            this.ChangeViewRemote(View.LargeIcon);
        }
    }

    /// <summary>
    /// Owner drawing is switched on for the list views, but these handlers hand all painting back
    /// to the default renderer.
    /// </summary>
    private void ListLocal_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
        e.DrawDefault = true;
    }

    private void ListLocal_DrawItem(object sender, DrawListViewItemEventArgs e)
    {
        e.DrawDefault = true;
    }

    private void ListLocal_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
        e.DrawDefault = true;
    }

    private void ListRemote_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
        e.DrawDefault = true;
    }

    /// <summary>
    /// In Details view the default item painting is turned off, so the row is painted through the
    /// subitem draw events; every other view draws normally.
    /// </summary>
    private void ListRemote_DrawItem(object sender, DrawListViewItemEventArgs e)
    {
        e.DrawDefault = this.ListRemote.View != View.Details;
    }

    /// <summary>
    /// The sorter updates its column and direction first, the list is re-sorted with it, and then
    /// the header arrow is moved to match.
    /// </summary>
    private void ListLocal_ColumnClick(object sender, ColumnClickEventArgs e)
    {
        this.LSort.SortColumn(e.Column);
        this.ListLocal.Sort();
        this.SortIconHeaderLocal();
    }

    private void ListRemote_ColumnClick(object sender, ColumnClickEventArgs e)
    {
        this.RSort.SortColumn(e.Column);
        this.ListRemote.Sort();
        this.SortIconHeaderRemote();
    }

    /// <summary>
    /// Leaving either list clears the selection on every list that has a page, then re-evaluates
    /// the chosen device.
    /// </summary>
    private void ListViews_Leave(object sender, EventArgs e)
    {
        if (this.hasRemote())
        {
            this.ListRemote.SelectedItems.Clear();
        }
        if (this.hasLocal())
        {
            this.ListLocal.SelectedItems.Clear();
        }
        this.CheckSelected();
    }

    private void ListViews_SelectedIndexChanged(object sender, EventArgs e)
    {
        this.CheckSelected();
    }

    private void Pages_Selected(object sender, TabControlEventArgs e)
    {
        this.setStatusCount();
    }

    /// <summary>
    /// In choosing mode, double-click accepts. When a service was given, it accepts only if a
    /// device is chosen and supports that service; otherwise it does nothing. Outside choosing
    /// mode, it opens the device's details.
    /// </summary>
    private unsafe void ListViews_DoubleClick(object sender, EventArgs e)
    {
        if (this.choose)
        {
            if (this.service != null)
            {
                if (this.Sel != null && Module1.BTDevice_IsSupported(this.Sel) != 0u)
                {
                    this.BtnAccept_Click(sender, e);
                }
            }
            else
            {
                this.BtnAccept_Click(sender, e);
            }
        }
        else
        {
            this.SelectedDeviceInfo();
        }
    }

    /// <summary>
    /// Setting `DialogResult` on a modal form closes it. This is refused while a refresh is
    /// running, so the caller never gets a result during a scan.
    /// </summary>
    private void BtnAccept_Click(object sender, EventArgs e)
    {
        if (this.isInquiry())
        {
            System.Windows.Forms.MessageBox.Show(this.rm.GetString("anInquiry"), this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        }
        else
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }

    /// <summary>
    /// `Sel` is cleared before the dialog closes with Cancel, so the caller reads no device.
    /// </summary>
    private unsafe void BtnCancel_Click(object sender, EventArgs e)
    {
        if (!this.isInquiry())
        {
            this.Sel = null;
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
        else
        {
            System.Windows.Forms.MessageBox.Show(this.rm.GetString("anInquiry"), this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// Every context-menu entry, the separator included, is enabled only when a device is chosen.
    /// </summary>
    private unsafe void DeviceMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        for (var index = 0; index < this.DeviceMenu.Items.Count; index++)
        {
            this.DeviceMenu.Items[index].Enabled = this.Sel != null;
        }
    }

    private void DeviceMenuDetails_Click(object sender, EventArgs e)
    {
        this.SelectedDeviceInfo();
    }

    /// <summary>
    /// Copies the device address as a plain decimal number of the 64-bit value.
    /// </summary>
    private unsafe void DeviceMenuCopyInt_Click(object sender, EventArgs e)
    {
        if (this.Sel != null)
        {
            this.setClipboard(Module1.BTAddress_ToUInt64(Module1.BTDevice_GetAddress(this.Sel)).ToString("D"));
        }
    }

    /// <summary>
    /// Copies the address as "0x" plus twelve uppercase hex digits, zero-padded: for example
    /// 0x1A2B3C gives "0x0000001A2B3C".
    /// </summary>
    private unsafe void DeviceMenuCopyHex_Click(object sender, EventArgs e)
    {
        if (this.Sel != null)
        {
            this.setClipboard("0x" + Module1.BTAddress_ToUInt64(Module1.BTDevice_GetAddress(this.Sel)).ToString("X12"));
        }
    }

    /// <summary>
    /// Cancels any close attempt, including the title-bar button, while either worker is busy, and
    /// tells the user why.
    /// </summary>
    private void BTNetwork_FORM_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
        e.Cancel = this.isInquiry();
        if (e.Cancel)
        {
            System.Windows.Forms.MessageBox.Show(this.rm.GetString("anInquiry"), this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        }
    }

    /// <summary>
    /// Settings are saved on every close. The chosen device survives only an OK result, so
    /// `SelectedDevice` is null after cancel or any other close.
    /// </summary>
    private unsafe void BTNetwork_FORM_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
    {
        this.SaveConfig();
        if (this.DialogResult != System.Windows.Forms.DialogResult.OK)
        {
            this.Sel = null;
        }
    }

    private void DeviceDetails_Click(object sender, EventArgs e)
    {
        this.SelectedDeviceInfo();
    }

    /// <summary>
    /// `disposing` true runs the full teardown, and false releases only the native objects. In both
    /// cases the base form is disposed in a finally, so it runs even if the teardown throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                this.DisposeAll();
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
                this.DisposeNative();
            }
            finally
            {
                base.Dispose(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the adapter list from the native list, then re-evaluates the chosen device and the
    /// count.
    /// </summary>
    private unsafe void RefreshLocalDevices()
    {
        this.ListLocal.BeginUpdate();
        this.ListLocal.Items.Clear();
        var count = this.DevLoc != null ? Module1.NativeDeviceList_Count(this.DevLoc) : 0u;
        for (var index = 0u; index < count; index++)
        {
            this.AddDeviceList(Module1.NativeDeviceList_Item(this.DevLoc, index));
        }
        this.ListLocal.EndUpdate();
        this.CheckSelected();
        this.setStatusCount();
    }

    private unsafe void RefreshRemoteDevices()
    {
        this.ListRemote.BeginUpdate();
        this.ListRemote.Items.Clear();
        var count = this.DevRem != null ? Module1.NativeRemoteDeviceList_Count(this.DevRem) : 0u;
        for (var index = 0u; index < count; index++)
        {
            this.AddDeviceList(Module1.NativeRemoteDeviceList_Item(this.DevRem, index));
        }
        this.ListRemote.EndUpdate();
        this.CheckSelected();
        this.setStatusCount();
    }

    /// <summary>
    /// Fills slots 0 to 2 with the name ("unnamed" when it has none), the address and the major
    /// class in words, and keeps the device in the item's `Tag`. With a service, the state image
    /// tells whether the device offers it.
    /// </summary>
    private unsafe ListViewItem NewLVI(string[] Columns, BTDevice* Device)
    {
        var name = Module1.GetDeviceName(Device);
        var classOfDevice = Module1.BTDevice_GetClassOfDevice(Device);
        Columns[0] = Module1.IsEmpty(name) ? this.rm.GetString("unnamed") : new string(Module1.GetChars(name));
        Columns[1] = Module1.BTAddress_ToString(Module1.BTDevice_GetAddress(Device));
        Columns[2] = this.rm.GetString(classOfDevice->Major.ToString());
        var item = new ListViewItem(Columns, CDeviceResx.CODImageIndex(classOfDevice));
        item.Tag = (IntPtr)Device;
        if (this.service != null)
        {
            item.StateImageIndex = Module1.BTDevice_CheckService(Device, this.service) != 0u ? 1 : 0;
        }
        return item;
    }

    /// <summary>
    /// The chosen device is the one selected in the list of the page shown, or none.
    /// </summary>
    private unsafe void CheckSelected()
    {
        var list = this.Pages.SelectedTab == this.PageLocal ? this.ListLocal : this.ListRemote;
        this.Sel = list.SelectedItems.Count > 0 ? (BTDevice*)(IntPtr)list.SelectedItems[0].Tag : null;
    }

    /// <summary>
    /// In Details view the connected, remembered and authenticated columns show the ON or OFF
    /// image; every other cell draws normally.
    /// </summary>
    private unsafe void ListRemote_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
        if (e.ColumnIndex < 3 || e.ColumnIndex > 5)
        {
            e.DrawDefault = true;
            return;
        }
        var device = (BTRemoteDevice*)(IntPtr)e.Item.Tag;
        var on = e.ColumnIndex == 3 ? Module1.IsConnected(device) : e.ColumnIndex == 4 ? Module1.IsRemembered(device) : Module1.IsAuthenticated(device);
        var image = on ? this.img_y : this.img_n;
        e.Graphics.FillRectangle(e.Item.Selected ? SystemBrushes.Highlight : SystemBrushes.Window, e.Bounds);
        e.Graphics.DrawImage(image, e.Bounds.X + 3, e.Bounds.Y + (e.Bounds.Height - image.Height) / 2, image.Width, image.Height);
        e.DrawDefault = false;
    }

    private unsafe void LocalWork_DoWork(object sender, DoWorkEventArgs e)
    {
        e.Result = Module1.NativeDeviceList_Refresh(this.DevLoc, this.err);
    }

    /// <summary>
    /// The argument is the cache button's state: checked lists the known devices without an
    /// inquiry.
    /// </summary>
    private unsafe void RemoteWork_DoWork(object sender, DoWorkEventArgs e)
    {
        e.Result = Module1.NativeRemoteDeviceList_Refresh(this.DevRem, this.err, (bool)e.Argument);
    }

    /// <summary>
    /// Copies the device address as six hex pairs with colons.
    /// </summary>
    private unsafe void DeviceMenuCopyStr_Click(object sender, EventArgs e)
    {
        if (this.Sel != null)
        {
            this.setClipboard(Module1.BTAddress_ToString(Module1.BTDevice_GetAddress(this.Sel)));
        }
    }

    private void setClipboard(string text)
    {
        Clipboard.SetDataObject(text, true);
    }

    /// <summary>
    /// Restores the window's size and position, each list's view and each sorter's column and
    /// direction from REGISTRY_KEY; the size tracker saves its part again on close.
    /// </summary>
    private void OpenConfig()
    {
        var key = new BlueDorvidorGUI.CRegKeyBT(null, new string[] { REGISTRY_KEY });
        new BlueShared.FormSizeTracker(this, key, true);
        this.LSort = new LocalSorter(key.getDWord("LocalSortCol", 0), key.getDWord("LocalSortAsc", 1) != 0);
        this.RSort = new RemoteSorter(key.getDWord("RemoteSortCol", 0), key.getDWord("RemoteSortAsc", 1) != 0);
        this.ListLocal.ListViewItemSorter = this.LSort;
        this.ListRemote.ListViewItemSorter = this.RSort;
        this.ChangeViewLocal((View)key.getDWord("LocalView", (int)View.Details));
        this.ChangeViewRemote((View)key.getDWord("RemoteView", (int)View.Details));
        this.SortIconHeaderLocal();
        this.SortIconHeaderRemote();
    }

    private void SaveConfig()
    {
        var key = new BlueDorvidorGUI.CRegKeyBT(null, new string[] { REGISTRY_KEY });
        key.setDWord("LocalView", (int)this.ListLocal.View);
        key.setDWord("RemoteView", (int)this.ListRemote.View);
        key.setDWord("LocalSortCol", this.LSort.ColNo);
        key.setDWord("LocalSortAsc", this.LSort.IsAscending ? 1 : 0);
        key.setDWord("RemoteSortCol", this.RSort.ColNo);
        key.setDWord("RemoteSortAsc", this.RSort.IsAscending ? 1 : 0);
    }
}
