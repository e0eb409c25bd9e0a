namespace BlueScan
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Resources;
    using BlueDorvidor;
    using BlueDorvidorGUI;
    using BlueShared;

    /// <summary>
    /// Shows one device: an info page with its facts and capabilities, and a services page. The
    /// device belongs to the caller's list; the dialog owns only its error buffer.
    /// </summary>
    public partial class BTDevice_FORM
    {
        // Service-class bits of the class of device, in the order of the capabilities list.
        private static readonly int[] capabilityBits = { 13, 16, 17, 18, 19, 20, 21, 22, 23 };

        public unsafe BTDevice_FORM(BTDevice* Device, EDeviceInfo Info)
        {
            bool constructed = false;
            try
            {
                rm = new ResourceManager("BlueScan.BlueScan", typeof(BTDevice_FORM).Assembly);
                dev = Device;
                infoPages = Info;
                type = (int)Module1.BTDevice_GetType(dev);
                InitializeComponent();
                if (!hasDetails())
                    Pages.TabPages.Remove(PageInfo);
                if (!hasServices())
                    Pages.TabPages.Remove(PageServ);
                ErrorBuffer* errorMemory = (ErrorBuffer*)Module1.@new(28u);
                err = Module1.ErrorBuffer_Create(errorMemory);
                img_y = CDeviceResx.resourceImage("ON", true);
                img_n = CDeviceResx.resourceImage("OFF", true);
                SSort = new ServiceSorter();
                ListServ.ListViewItemSorter = SSort;
                InfoRefresh_Click(this, EventArgs.Empty);
                RefreshServices();
                OpenConfig();
                Module1.Listview_DoubleBuffer(ListServ);
                setStatusText(false, "Ready");
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        private unsafe void DeleteUnmanaged()
        {
            if (err != null)
            {
                Module1.ErrorBuffer_Destroy(err);
                Module1.delete(err);
                err = null;
            }
        }

        private void AddInfo(string Name, string Value)
        {
            ListInfo.Items.Add(new ListViewItem(new string[] { rm.GetString(Name), Value }));
        }

        /// <summary>
        /// Reads the device from the stack again, then redraws the info rows and the capabilities.
        /// </summary>
        private unsafe void InfoRefresh_Click(object sender, EventArgs e)
        {
            if (!Module1.BTDevice_Refresh(dev, err))
                MessageBox.Show(new string(Module1.GetChars(err)), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

            BTClassOfDevice* cod = Module1.BTDevice_GetClassOfDevice(dev);
            Text = DevName();
            ListInfo.BeginUpdate();
            ListInfo.Items.Clear();
            AddInfo("InfoName", DevName());
            AddInfo("InfoAddress", Module1.BTAddress_ToString(Module1.BTDevice_GetAddress(dev)));
            AddInfo("InfoClass", "0x" + cod->Value.ToString("X8"));
            AddInfo("InfoMajor", rm.GetString(cod->Major.ToString()));
            if (type == dtRemote)
            {
                AddInfo("InfoConnected", "");
                AddInfo("InfoRemembered", "");
                AddInfo("InfoAuthenticated", "");
                AddInfo("InfoLastSeen", Module1.toDateTime(Module1.BTRemoteDevice_GetLastSeen((BTRemoteDevice*)dev)).ToString());
                AddInfo("InfoLastUsed", Module1.toDateTime(Module1.BTRemoteDevice_GetLastUsed((BTRemoteDevice*)dev)).ToString());
            }
            ListInfo.EndUpdate();
            for (int i = 0; i < ListCOD.Items.Count; i++)
                ListCOD.Items[i].ImageIndex = ((cod->Value >> capabilityBits[i]) & 1u) != 0 ? 0 : 1;
        }

        /// <summary>
        /// Lists the device's services, each with the icon of its service class.
        /// </summary>
        private unsafe void RefreshServices()
        {
            NativeServiceList* services = Module1.GetServices(dev);
            ListServ.BeginUpdate();
            ListServ.Items.Clear();
            for (uint i = 0; i < Module1.Count(services); i++)
            {
                BTService* s = Module1.NativeServiceList_Item(services, i);
                string[] columns = { new string(s->Name), new string(s->Comment), new string(s->Protocol), s->Port.ToString() };
                ListServ.Items.Add(new ListViewItem(columns, ServiceImage(s->ServiceClass)));
            }
            ListServ.EndUpdate();
            setStatusCount();
        }

        /// <summary>
        /// Index in SmallIcon and LargeIcon of a service class: gears for any other.
        /// </summary>
        private static int ServiceImage(uint ServiceClass)
        {
            switch (ServiceClass)
            {
                case 0x1000: case 0x1001: case 0x1002: return 1;      // service discovery, browsing
                case 0x1115: case 0x1117: return 2;                   // personal area network users
                case 0x1103: case 0x1111: return 3;                   // dial-up networking, fax
                case 0x1124: return 4;                                // human interface device
                case 0x1106: return 5;                                // OBEX file transfer
                case 0x1104: case 0x1105: return 6;                   // synchronisation, object push
                case 0x1101: return 7;                                // serial port
                case 0x1108: case 0x1112: case 0x111E: case 0x111F: return 8;   // headset, hands-free
                case 0x1102: case 0x1116: return 10;                  // LAN access, network access point
                case 0x110A: case 0x110B: case 0x110D: return 11;     // audio source, sink, distribution
                default: return 0;
            }
        }

        /// <summary>
        /// The argument is the cache button's state: checked keeps the services found before
        /// without asking the device.
        /// </summary>
        private unsafe void ServWork_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = (bool)e.Argument || Module1.BTDevice_DiscoverServices(dev, err);
        }

        private void setClipboard(string text)
        {
            Clipboard.SetDataObject(text, true);
        }

        /// <summary>
        /// Restores the size and position, the services view and the sort column and direction
        /// from REGISTRY_KEY.
        /// </summary>
        private void OpenConfig()
        {
            CRegKeyBT key = new CRegKeyBT(null, new string[] { REGISTRY_KEY });
            new FormSizeTracker(this, key, true);
            SSort = new ServiceSorter(key.getDWord("ServSortCol", 0), key.getDWord("ServSortAsc", 1) != 0);
            ListServ.ListViewItemSorter = SSort;
            ChangeView((View)key.getDWord("ServView", (int)View.Details));
            SortIconHeaderServices();
        }

        private void SaveConfig()
        {
            CRegKeyBT key = new CRegKeyBT(null, new string[] { REGISTRY_KEY });
            key.setDWord("ServView", (int)ListServ.View);
            key.setDWord("ServSortCol", SSort.ColNo);
            key.setDWord("ServSortAsc", SSort.IsAscending ? 1 : 0);
        }
    }
}
