/*
 * Drives the main window of a tool that finds networked serial-channel devices, lets the user edit
 * each device's network and channel settings, and uploads them. Clicking search calls the
 * controller. Its devicesSearchEnded event hands back a dictionary keyed by IP, which becomes
 * foundDevices, and the list is then rebuilt along with the two maps between IP and list row.
 * Selecting a row saves the edits of the row being left into editedDevices and loads the new one.
 * Upload sends old and new settings to the controller, and status events colour rows and swap the
 * settings panel for a message panel. Controller events arrive through BeginInvoke, which posts
 * the work onto the form's thread.
 */
using FC10Eth_Control_Application.Controller;
using KMain;
using KMain.KControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Threading;

namespace FC10Eth_Control_Application
{
  public partial class FrmMain : KForm
  {

    /// <summary>
    /// Screen states handled by switchAppMode, each fixing which panels are shown and which search
    /// and upload commands are enabled.
    /// </summary>
    private enum APP_MODES
    { 
      STARTUP,
      SEARCH_DEVICES,
      NORMAL,
      NORMAL_MESSAGE,
      NOTHING_FOUND,
    }

    /// <summary>
    /// Compile-time switch; no line shown here reads it, and fillGUIeditingMODE is not called from
    /// the shown code.
    /// </summary>
    private const bool GUI_EDITING = false;

    private FC10EthController _FC10EthController;

    /// <summary>
    /// Number of spaces placed between a device's IP and its "v1"/"v2" tag in the list's info line.
    /// </summary>
    private const int VERSION_TEXT_SHIFT = 39;
    /// <summary>
    /// Indent, in spaces, for both lines of the "Searching for devices" text on the big search
    /// button.
    /// </summary>
    private const int SEARCHING_TEXT_SHIFT = 27;

    /// <summary>
    /// Devices from the last search, keyed by IP text; status events and uploads update entries
    /// here, and its enumeration order gives the row order in lstDevices.
    /// </summary>
    private Dictionary<string, DeviceInfo> foundDevices = new Dictionary<string, DeviceInfo>();
    /// <summary>
    /// Rebuilt from scratch by fillListWithDevices, always as the exact inverse of listIndexToIP.
    /// </summary>
    private Dictionary<string, int> ipToListIndex = new Dictionary<string, int>();   //key - IP address, value - index in the list
    /// <summary>
    /// Row index to IP text; every lookup of the selected device goes through this map with
    /// previuslySelectedItem.
    /// </summary>
    private Dictionary<int, string> listIndexToIP = new Dictionary<int, string>();
    private Dictionary<string, DeviceInfo> editedDevices = new Dictionary<string, DeviceInfo>();   //edits not uploaded yet, by IP address

    /// <summary>
    /// Row index of the device shown in the settings panel; it is reset to 0 by a new search and by
    /// a removal.
    /// </summary>
    private int previuslySelectedItem;  //determines which device is selected in the list
    private bool criticalOperationRunning;  //an upload is running: its controls stay disabled until it ends

    public FrmMain()
    {
      // Refreshes the window styles before KStyle and the splash screen set colours.
      this.UpdateStyles();

      /* Setting KStyle (see KMain project)
       * Note: It is important to do so before loading the splash screen 
       * in the constructor, so colors will be initlaized...
       */
      KStyle.SetStyle(KStyle.K_STYLES.TELVILOR_DARK_BLUE, KStyle.K_CATEGORY.FORM);

      // Setting the application name and version and release date, 
      // so it will be displayed in the _About dialog and the splash screen.
      KStyle.K_PORGRAM_NAME = "TELVILOR FC-10ETH MANAGER";
      KStyle.K_PORGRAM_VERSION = System.Windows.Forms.Application.ProductVersion;

      // Setting the Release Date
      System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
      // The build and revision numbers of the assembly version are turned into a date below.
      System.Version version = assembly.GetName().Version;
      // Build counts days after the base day and Revision counts two-second steps. For example,
      // Build 10 and Revision 100 give the base day plus ten days and 200 seconds.
      DateTime datetime = new DateTime(2000, 1, 1).AddDays(version.Build).AddSeconds(version.Revision * 2);
      KStyle.K_PORGRAM_RELEASE_DATE = datetime.ToString("dd/MM/yyyy");
      /* End Setting release date */

      InitializeComponent();

      /* For a child form:
       * 1. Set the settings - CloseOnFinish and FadeOnOpen
       * 2. Call showKDialog()
       */
      SplashScreen splash = new SplashScreen();
      // The splash closes when it has finished and fades in when it opens.
      splash.CloseOnFinish = true;
      splash.FadeOnOpen = true;
      splash.ShowKDialog();

      // The broadcast address saved in the settings is used for device searches; the Settings
      // dialog can replace it later through BroadcastIP.
      _FC10EthController = new FC10EthController(Properties.Settings.Default.broadcastAddress);
      _FC10EthController.devicesSearchEnded += _FC10EthController_devicesSearchEnded;
      _FC10EthController.deviceUpdateEnded += _FC10EthController_deviceUpdateEnded;
      _FC10EthController.deviceStatusChanged += _FC10EthController_deviceStatusChanged;

      // These run after InitializeComponent, which filled the combos' ListItems with the parity
      // and speed choices.
      cmbPeerParity1.InitItems();
      cmbPeerParity2.InitItems();

      cmbPeerSpeed1.InitItems();
      cmbPeerSpeed2.InitItems();

      // The scroll bar is kept visible but inactive on the nothing-found panel.
      panelNothingFound.VerticalScroll.Visible = true;
      panelNothingFound.VerticalScroll.Enabled = false;
    }

    /// <summary>
    /// Every listed status reaches changeDeviceConnectionStatus on the UI thread, and any other
    /// status value is ignored. The handler itself can run on the controller's thread, so it does
    /// no UI work directly.
    /// </summary>
    private void _FC10EthController_deviceStatusChanged(string ipAddr, Status status)
    {
      if (status == Status.NO_FREE_UDP_SOCKETS)
      {
        this.BeginInvoke(new Action(() => 
        {
          changeDeviceConnectionStatus(ipAddr, status);
          return;
        }));

        return;
      }
      else if (status == Status.NOT_RESPONDING)
      {
        this.BeginInvoke(new Action(() => 
        {
          changeDeviceConnectionStatus(ipAddr, status);
          return;
        }));

        return;
      }
      else if (status == Status.OK)
      {
        this.BeginInvoke(new Action(() => 
        {
          changeDeviceConnectionStatus(ipAddr, status);
          return;
        }));
      }
    }

    /// <summary>
    /// Stores the new status and recolours the device's row: red for any status other than OK, and
    /// null (the list's default border) for OK. If the device is the selected one, the settings
    /// panel or status message is also refreshed. IPs that are not in foundDevices or not in the
    /// list are ignored.
    /// </summary>
    private void changeDeviceConnectionStatus(string ipAddr, Status status)
    {
      Color? color = status == Status.OK ? null : new Color?(Color.Red);

      DeviceInfo devInfo;
      if (foundDevices != null && foundDevices.TryGetValue(ipAddr, out devInfo))
      {
        devInfo.DeviceStatus = status;
        // The entry is written back, so the status change is kept even if DeviceInfo is a value
        // type.
        foundDevices[ipAddr] = devInfo;

        //Change the border of the square to red.
        int index = 0;
        if (ipToListIndex.TryGetValue(ipAddr, out index))
        {
          lstDevices.setInputBorderColor(index, color);

          if (index == previuslySelectedItem)
          {
            this.displayStatusMessage(index);
          }
        }
      }
    }

    /// <summary>
    /// Removes the selected device. It closes its connection, drops it from foundDevices and both
    /// index maps, rebuilds the list and selects the first remaining row. When the list becomes
    /// empty, message(false) first switches to NORMAL, and then fillListWithDevices switches to
    /// NOTHING_FOUND.
    /// </summary>
    private void removeIPfromList()
    {
      /* Checks if the device is already in memoery and removes it 
       * from the list
       */
      string ip;
      if (foundDevices != null && listIndexToIP.TryGetValue(previuslySelectedItem, out ip))
      {
        //Close the connection to the device with that IP, since we don't want it anymore...
        this._FC10EthController.CloseConnectionByIP(ip);

        foundDevices.Remove(ip);
        ipToListIndex.Remove(ip);
        listIndexToIP.Remove(previuslySelectedItem);

        // Rebuilding renumbers the rows from 0 and regenerates both index maps, so any indexes
        // held from before are no longer valid.
        this.fillListWithDevices();
        if (foundDevices.Count > 0)
        {
          previuslySelectedItem = 0;
          lstDevices.selectInput(previuslySelectedItem);
          lstDevices.Refresh();
          DeviceInfo devInfo = foundDevices[listIndexToIP[previuslySelectedItem]];
          this.fillDeviceInfo(devInfo);
          this.displayStatusMessage(devInfo);
        }
        else  //This was the last device that was in the list...
        {
          this.message(false, null, null);
          this.fillListWithDevices();

        }
      }

      // An empty list leaves no device to show, so the editing fields go back to their blank
      // defaults.
      if (foundDevices.Count == 0)
      {
        clearFields();
      }
    }

    /// <summary>
    /// Rebuilds the list rows the same way fillListWithDevices does but leaves ipToListIndex and
    /// listIndexToIP alone. It then re-selects previuslySelectedItem and reloads its details. It is
    /// used after an upload has changed a device's IP.
    /// </summary>
    private void redrawDevicesList()
    {
      lstDevices.Count = foundDevices.Count;
      lstDevices.HeightSpace = 5;
      lstDevices.ControlHeight = 45;
      lstDevices.createInputs();

      int i = 0;
      foreach (KeyValuePair<string, DeviceInfo> pair in foundDevices)
      {
        lstDevices.setIndex(i, (i + 1).ToString());
        lstDevices.setIcon(i, null);
        lstDevices.setLabelBold(i, true);
        lstDevices.setLabel(i, pair.Value.Name);
        lstDevices.setInfo(i, pair.Key + new String(' ', VERSION_TEXT_SHIFT) +
          (pair.Value.DeviceType == DeviceType.FC10ETH_OLD ? "v1" : "v2"));
        Color? color = pair.Value.DeviceStatus == Status.OK ? null : new Color?(Color.Red);

        //Change the border of the square to red.
        lstDevices.setInputBorderColor(i, color);
        i++;
      }

      if (foundDevices.Count > 0)
      {
        lstDevices.selectInput(previuslySelectedItem);
        lstDevices.Refresh();
        DeviceInfo devInfo = foundDevices[listIndexToIP[previuslySelectedItem]];
        this.fillDeviceInfo(devInfo);
        this.displayStatusMessage(devInfo);
      }
    }

    /// <summary>
    /// Runs when the controller finishes an upload. Each piece of work is posted to the UI thread
    /// in order: first the flag is cleared and the upload commands re-enabled, then the result box
    /// is shown. On success, updateDeviceDetails then replaces the stored entry. On ERROR the
    /// stored entry and any pending edits stay as they were.
    /// </summary>
    private void _FC10EthController_deviceUpdateEnded(DeviceInfo devInfoOld, DeviceInfo devInfoNew, FC10EthCommBase.DEVICE_UPDATE_STATUS status)
    {
      this.BeginInvoke(new Action(() => 
      {
        this.criticalOperationRunning = false;
        this.setCriticalOperationEnabled(true);
      }));

      /* UI thread */
      //Show a message box showing that the update was successful.
      if (status == FC10EthCommBase.DEVICE_UPDATE_STATUS.OK)
      {
        this.BeginInvoke(new Action(() =>
        {
          Utils.ShowMessageBox(this, "Upload", "Setting were uploaded to the device.", ConfirmDialog.DIALOG_ICON.INFO);
        }));

        this.BeginInvoke(new Action(() => 
        {
          this.updateDeviceDetails(devInfoOld, devInfoNew);
        }));
      }
      else if (status == FC10EthCommBase.DEVICE_UPDATE_STATUS.OK_IP_CHANGED)
      {
        this.BeginInvoke(new Action(() =>
        {
          Utils.ShowMessageBox(this, "Upload", "Setting were uploaded to the device.", ConfirmDialog.DIALOG_ICON.INFO);
        }));

        this.BeginInvoke(new Action(() =>
        {
          this.updateDeviceDetails(devInfoOld, devInfoNew);
        }));
      }
      else if (status == FC10EthCommBase.DEVICE_UPDATE_STATUS.ERROR)
      {
        this.BeginInvoke(new Action(() =>
        {
          Utils.ShowMessageBox(this, "Upload", "Error uploading the configuration.", ConfirmDialog.DIALOG_ICON.ERROR);
        }));
      }
    }

    /// <summary>
    /// Takes in the uploaded settings. Pending edits under the old IP are dropped. If the IP
    /// changed, the device is re-keyed in foundDevices and in both index maps but keeps its row
    /// number. For example, a device in row 2 moving from IP A to IP B ends with ipToListIndex[B] =
    /// 2 and listIndexToIP[2] = B, and the list is then redrawn.
    /// </summary>
    private void updateDeviceDetails(DeviceInfo devInfoOld, DeviceInfo devInfoNew)
    {
      string ipOld = devInfoOld.IP.ToString();
      string ipNew = devInfoNew.IP.ToString();
      editedDevices.Remove(ipOld);
      if (ipOld != ipNew)
      {
        foundDevices.Remove(ipOld);
        foundDevices[ipNew] = devInfoNew;

        int index = ipToListIndex[ipOld];
        ipToListIndex.Remove(ipOld);
        ipToListIndex[ipNew] = index;
        listIndexToIP[index] = ipNew;

        redrawDevicesList();
      }
      else
      {
        foundDevices[ipNew] = devInfoNew;
      }
    }

    /// <summary>
    /// The new dictionary replaces foundDevices and stale edits are cleared on the calling thread.
    /// The UI work is posted afterwards: NORMAL mode first, then the list fill, which switches to
    /// NOTHING_FOUND if the search returned nothing.
    /// </summary>
    private void _FC10EthController_devicesSearchEnded(Dictionary<string, DeviceInfo> foundDevices)
    {
      this.previuslySelectedItem = 0;
      this.foundDevices = foundDevices;
      this.editedDevices.Clear();

      this.BeginInvoke(new Action(() => 
      {
        switchAppMode(APP_MODES.NORMAL);
      }));

      //UI Thread...
      this.BeginInvoke(new Action(() => 
      {
        this.fillListWithDevices();
      }));
    }

    /// <summary>
    /// Builds one row per found device and fills both index maps in dictionary order. It enables
    /// the upload and editing controls only when at least one device exists. Row 0 is then
    /// selected: its settings are shown if its status is OK, and otherwise the status message
    /// replaces the settings panel.
    /// </summary>
    private void fillListWithDevices()
    {

      btnUploadToDevice.ButtonEnabled = (foundDevices.Count > 0);
      panelMainScreen.Enabled = (foundDevices.Count > 0);
      menuItemUploadConfiguration.Enabled = (foundDevices.Count > 0);
      panelDevicesList.Enabled = (foundDevices.Count > 0);

      lstDevices.Count = foundDevices.Count;
      lstDevices.HeightSpace = 5;
      lstDevices.ControlHeight = 45;
      lstDevices.createInputs();

      int i = 0;
      this.ipToListIndex.Clear();
      this.listIndexToIP.Clear();
      foreach (KeyValuePair<string, DeviceInfo> pair in foundDevices)
      {
        lstDevices.setIndex(i, (i + 1).ToString());
        lstDevices.setIcon(i, null);
        lstDevices.setLabelBold(i, true);
        lstDevices.setLabel(i, pair.Value.Name);
        lstDevices.setInfo(i, pair.Key + new String(' ', VERSION_TEXT_SHIFT) + 
          (pair.Value.DeviceType == DeviceType.FC10ETH_OLD ? "v1" : "v2"));
        Color? color = pair.Value.DeviceStatus == Status.OK ? null : new Color?(Color.Red);

        //Change the border of the square to red.
        lstDevices.setInputBorderColor(i, color);

        ipToListIndex.Add(pair.Key, i);
        listIndexToIP.Add(i, pair.Key);
        i++;
      }

      if (foundDevices.Count > 0)
      {
        lstDevices.selectInput(0);
        DeviceInfo devInfo = this.foundDevices[listIndexToIP[0]];
        if (devInfo.DeviceStatus == Status.OK)
        {
          this.fillDeviceInfo(this.foundDevices[listIndexToIP[0]]);
        }
        else 
        {
          this.displayStatusMessage(0);
        }
      }
      else
      {
        this.switchAppMode(APP_MODES.NOTHING_FOUND);
      }

      panelDevicesList.VerticalScroll.Visible = true;
    }

    #region Menus        
    private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
    {
      KMain.About about = new KMain.About();
      about.ShowDialog();
    }
    #endregion

    /// <summary>
    /// Each branch sets every panel's visibility and the search and upload command states, so the
    /// modes do not depend on what was shown before. NOTHING_FOUND swaps the device list for the
    /// nothing-found panel, and NORMAL_MESSAGE swaps the settings panel for the message panel. The
    /// leading spaces place the button text within the button's fixed width.
    /// </summary>
    private void switchAppMode(APP_MODES mode)
    {
      if (mode == APP_MODES.STARTUP)
      {
        btnSearchForDevices.ButtonText = new String(' ', 25) + "Search for devices";
        this.panelSearchDevices.Visible = true;
        this.panelNothingFound.Visible = false;
        this.panelDevicesList.Visible = true;
        this.panelNormalScreen.Visible = false;
        this.panelMessage.Visible = false;
        this.panelMainScreen.Visible = false;

        btnSearchForDevices.ButtonEnabled = true;

        this.menuItemSearchDevices.Enabled = true;
        this.menuItemUploadConfiguration.Enabled = false;
        this.lstDevices.Visible = false;
      }
      else if (mode == APP_MODES.SEARCH_DEVICES)
      {
        btnSearchForDevices.ButtonText = new String(' ', SEARCHING_TEXT_SHIFT) + "Searching for devices.\n" +
          new String(' ', SEARCHING_TEXT_SHIFT) + "Please wait...";
        this.panelSearchDevices.Visible = true;
        this.panelNothingFound.Visible = false;
        this.panelDevicesList.Visible = true;
        this.panelNormalScreen.Visible = false;
        this.panelMessage.Visible = false;
        this.panelMainScreen.Visible = false;

        // Disabling both search triggers stops a second search from starting while one is running.
        btnSearchForDevices.ButtonEnabled = false;

        this.menuItemSearchDevices.Enabled = false;
        this.menuItemUploadConfiguration.Enabled = false;
        this.lstDevices.Visible = false;
      }
      else if (mode == APP_MODES.NORMAL)
      {
        btnSearchForDevices.ButtonText = new String(' ', 25) + "Search for devices";
        this.panelSearchDevices.Visible = false;
        this.panelNothingFound.Visible = false;
        this.panelDevicesList.Visible = true;
        this.panelNormalScreen.Visible = true;
        this.panelMessage.Visible = false;
        this.panelMainScreen.Visible = true;

        btnSearchForDevices.ButtonEnabled = true;

        this.menuItemSearchDevices.Enabled = true;
        this.menuItemUploadConfiguration.Enabled = true;
        this.lstDevices.Visible = true;
      }
      else if (mode == APP_MODES.NOTHING_FOUND)
      {
        btnSearchForDevices.ButtonText = new String(' ', 25) + "Search for devices";
        this.panelSearchDevices.Visible = false;
        this.panelNothingFound.Visible = true;
        this.panelDevicesList.Visible = false;
        this.panelNormalScreen.Visible = true;
        this.panelMessage.Visible = false;
        this.panelMainScreen.Visible = true;

        btnSearchForDevices.ButtonEnabled = true;

        this.menuItemSearchDevices.Enabled = true;
        this.menuItemUploadConfiguration.Enabled = true;
        this.lstDevices.Visible = true;
      }
      else if (mode == APP_MODES.NORMAL_MESSAGE)
      {
        btnSearchForDevices.ButtonText = new String(' ', 25) + "Search for devices";
        this.panelSearchDevices.Visible = false;
        this.panelNothingFound.Visible = false;
        this.panelDevicesList.Visible = true;
        this.panelNormalScreen.Visible = true;
        this.panelMessage.Visible = true;
        this.panelMainScreen.Visible = false;

        btnSearchForDevices.ButtonEnabled = true;

        this.menuItemSearchDevices.Enabled = true;
        this.menuItemUploadConfiguration.Enabled = true;
        this.lstDevices.Visible = true;
      }

      this.Refresh();
    }

    #region Controls ActionEvents
    /// <summary>
    /// The screen is switched and cleared before SearchDevice is called; the result comes back
    /// later through devicesSearchEnded.
    /// </summary>
    private void btnSearchForDevices_Click(object sender, EventArgs e)
    {
      switchAppMode(APP_MODES.SEARCH_DEVICES);
      clearFields();
      this._FC10EthController.SearchDevice();
    }
    #endregion

    private void FrmMain_Load(object sender, EventArgs e)
    {
      this.switchAppMode(APP_MODES.STARTUP);
    }

    /// <summary>
    /// Fills the list with sample entries so the layout can be viewed without a network.
    /// Even-numbered entries use the newer device type and odd-numbered ones the older type, all
    /// with OK status and identical port settings.
    /// </summary>
    private void fillGUIeditingMODE()
    {
      this.switchAppMode(APP_MODES.NORMAL);
      this.foundDevices = new Dictionary<string, DeviceInfo>();

      int cnt = 15;
      for (int i = 0; i < cnt; i++)
      {
        DeviceInfo info = new Controller.DeviceInfo();
        if ((i % 2) == 0)
        {
          info.DeviceType = Controller.DeviceType.FC10ETH_NEW;
        }
        else
        {
          info.DeviceType = Controller.DeviceType.FC10ETH_OLD;
        }

        info.DHCP = false;

        info.FirmwareVer = "1.0.1";

        info.IP = info.Gateway = info.Subnet = IPAddress.Parse("000.000.000.000");

        info.MAC = "FF:FF:FF:FF:FF:FF";

        info.Name = "DEVICE_" + i.ToString();

        PortInfo port = new Controller.PortInfo()
        { ActiveMode = false, Databits = 8, Flow = "None", Parity = "None", PeerIP = info.IP, PeerPort = 5000, PortNumber = 5000, Speed = 9600, Stopbit = 1 };

        info.Port2 = info.Port1 = port;

        info.DeviceStatus = Status.OK;

        foundDevices.Add("192.168.1.39", info);
      }

      fillListWithDevices();
    }

    /// <summary>
    /// When the user clicks another row, the fields of the row being left are checked and stored in
    /// editedDevices under its IP. If they are invalid, the click is refused and the selection
    /// stays. The clicked row is then shown from its pending edits if it has any, and otherwise
    /// from foundDevices.
    /// </summary>
    private void lblListDevices_selectedClick(object sender, int index)
    {
      if (index != previuslySelectedItem)
      {
        DeviceInfo edits;
        if (!trySaveDeviceInfo(previuslySelectedItem, out edits))
        {
          return;
        }
        editedDevices[listIndexToIP[previuslySelectedItem]] = edits;
        previuslySelectedItem = index;
      }

      lstDevices.selectInput(index);
      DeviceInfo edited;
      fillDeviceInfo(editedDevices.TryGetValue(listIndexToIP[index], out edited) ? edited : foundDevices[listIndexToIP[index]]);
      displayStatusMessage(index);
    }

    /// <summary>
    /// Resets every field and restores the layout used for the newer device type, with the
    /// active-mode panel hidden. The divider ends up at Y 61 + 260 = 321.
    /// </summary>
    private void clearFields()
    {
      txtDeviceName.EditText = "";
      lblMACaddress.LabelText = "";
      txtIP.EditText = "000.000.000.000";
      txtSubnet.EditText = "000.000.000.000";
      txtGateway.EditText = "000.000.000.000";

      txtPeerPort1.EditText = "";
      txtPeerPort2.EditText = "";

      cmbPeerSpeed1.TextValue = "";
      cmbPeerSpeed2.TextValue = "";

      cmbPeerParity1.TextValue = "";
      cmbPeerParity2.TextValue = "";

      chkActiveMode1.Checked = false;
      chkActiveMode2.Checked = false;

      txtPeerDestIP1.EditText = "000.000.000.000";
      txtPeerDestIP2.EditText = "000.000.000.000";

      txtPeerDestPort1.EditText = "";
      txtPeerDestPort2.EditText = "";

      lblFirmwareVer.LabelText = "";

      this.panelDeviceName.Location = new Point(8, 34);
      this.panelDeviceName.Visible = true;
      panelCommonSettings.Location = new Point(8, 61);
      panelCommonSettings.Visible = true;
      panelActiveMode.Location = new Point(8, 412);
      panelActiveMode.Visible = false;
      kLine1.Height = 180;

      kLine1.Location = new Point(260, panelCommonSettings.Location.Y + 260);
    }

    /// <summary>
    /// Copies a device's settings into the controls and arranges the layout by device type. The
    /// newer type shows the name row, with settings at Y 61 and the active-mode panel hidden. The
    /// older type hides the name row, moves settings up to Y 31 and shows the active-mode panel at
    /// Y 390 with a taller divider. The divider Y follows the settings panel, for example 31 + 260
    /// = 291.
    /// </summary>
    private void fillDeviceInfo(DeviceInfo device)
    {
      txtDeviceName.EditText = device.Name;
      lblMACaddress.LabelText = device.MAC;
      txtIP.EditText = device.IP.ToString();
      txtSubnet.EditText = device.Subnet.ToString();
      txtGateway.EditText = device.Gateway.ToString();

      txtPeerPort1.EditText = device.Port1.PortNumber.ToString();
      txtPeerPort2.EditText = device.Port2.PortNumber.ToString();

      cmbPeerSpeed1.TextValue = device.Port1.Speed.ToString();
      cmbPeerSpeed2.TextValue = device.Port2.Speed.ToString();

      cmbPeerParity1.TextValue = device.Port1.Parity;
      cmbPeerParity2.TextValue = device.Port2.Parity;

      chkActiveMode1.Checked = device.Port1.ActiveMode;
      chkActiveMode2.Checked = device.Port2.ActiveMode;

      txtPeerDestIP1.EditText = device.Port1.PeerIP.ToString();
      txtPeerDestIP2.EditText = device.Port2.PeerIP.ToString();

      txtPeerDestPort1.EditText = device.Port1.PeerPort.ToString();
      txtPeerDestPort2.EditText = device.Port2.PeerPort.ToString();

      lblFirmwareVer.LabelText = device.FirmwareVer;

      if (device.DeviceType == DeviceType.FC10ETH_NEW)
      {
        this.panelDeviceName.Location = new Point(8, 34);
        this.panelDeviceName.Visible = true;
        panelCommonSettings.Location = new Point(8, 61);
        panelCommonSettings.Visible = true;
        panelActiveMode.Location = new Point(8, 412);
        panelActiveMode.Visible = false;
        kLine1.Height = 180;
      }
      else if (device.DeviceType == DeviceType.FC10ETH_OLD)
      {
        this.panelDeviceName.Visible = false;
        panelCommonSettings.Location = new Point(8, 31);
        panelCommonSettings.Visible = true;
        panelActiveMode.Location = new Point(8, 390);
        panelActiveMode.Visible = true;
        kLine1.Height = 210;
      }

      kLine1.Location = new Point(260, panelCommonSettings.Location.Y + 260);

      // Shows or hides the status message to match the device's current status.
      displayStatusMessage(device);     
    }

    /// <summary>
    /// Reads every control back into the foundDevices entry for the given row and returns it. Empty
    /// or non-numeric port or speed text makes int.Parse throw, as does a bad IP part in
    /// fixIPformat. Callers go through trySaveDeviceInfo, which catches these exceptions.
    /// </summary>
    private DeviceInfo saveDeviceInfo(int index)
    {
      DeviceInfo deviceInfo = this.foundDevices[listIndexToIP[index]];
      deviceInfo.Name = txtDeviceName.EditText;
      deviceInfo.MAC = lblMACaddress.LabelText;
      deviceInfo.IP = this.fixIPformat(txtIP.EditText);
      deviceInfo.Subnet = this.fixIPformat(txtSubnet.EditText);
      deviceInfo.Gateway = this.fixIPformat(txtGateway.EditText);

      deviceInfo.Port1.PortNumber = int.Parse(txtPeerPort1.EditText);
      deviceInfo.Port2.PortNumber = int.Parse(txtPeerPort2.EditText);

      deviceInfo.Port1.Speed = int.Parse (cmbPeerSpeed1.TextValue);
      deviceInfo.Port2.Speed = int.Parse(cmbPeerSpeed2.TextValue);

      deviceInfo.Port1.Parity = cmbPeerParity1.TextValue;
      deviceInfo.Port2.Parity = cmbPeerParity2.TextValue;

      deviceInfo.Port1.ActiveMode = chkActiveMode1.Checked;
      deviceInfo.Port2.ActiveMode = chkActiveMode2.Checked;

      deviceInfo.Port1.PeerIP = this.fixIPformat(txtPeerDestIP1.EditText);
      deviceInfo.Port2.PeerIP = this.fixIPformat(txtPeerDestIP2.EditText);

      deviceInfo.Port1.PeerPort = int.Parse(txtPeerDestPort1.EditText);
      deviceInfo.Port2.PeerPort = int.Parse(txtPeerDestPort2.EditText);

      deviceInfo.FirmwareVer = lblFirmwareVer.LabelText;

      return deviceInfo;
    }

    /// <summary>
    /// Saves the fields as saveDeviceInfo() does; a value that isn't an IP address
    /// or a number is shown to the user and nothing is saved.
    /// </summary>
    private bool trySaveDeviceInfo(int index, out DeviceInfo deviceInfo)
    {
      // The exception filter catches only the parse and IPAddress failures that saveDeviceInfo can
      // raise. Any other exception still propagates.
      try
      {
        deviceInfo = this.saveDeviceInfo(index);
        return true;
      }
      catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
      {
        // The out parameter must be assigned even on failure; callers ignore this empty value when
        // false is returned.
        deviceInfo = new DeviceInfo();
        Utils.ShowMessageBox(this, "Invalid Value", "Invalid IP address or number.\nUse four numbers between 0 and 255.", ConfirmDialog.DIALOG_ICON.ERROR);
        return false;
      }
    }

    private IPAddress fixIPformat(string ipAddr)
    {
      /* Incase the user typed - 001.2.003.4 instead of 1.2.3.4 */

      string[] bytes = ipAddr.Split(new char[] {'.'});
      byte[] ipBytes = new byte[bytes.Length];
      for (int i = 0; i < bytes.Length; i++)
      {
        ipBytes[i] = byte.Parse(bytes[i]);
      }
      return new IPAddress(ipBytes);
    }

    /// <summary>
    /// After the user confirms, the upload commands are disabled before the fields are validated.
    /// Invalid input re-enables them and stops. The stored entry is read after saving and passed as
    /// the old settings. criticalOperationRunning stays true until deviceUpdateEnded, which
    /// re-enables the commands.
    /// </summary>
    private void uploadToDeviceMenuItem_Click(object sender, EventArgs e)
    {
      ConfirmDialog q = new ConfirmDialog();
      q.showCancelButton(true);
      q.Dialog_icon = ConfirmDialog.DIALOG_ICON.QUESTION;
      q.setText("Question", "Are you sure that you want to upload\nsetting to device?");
      DialogResult dr = q.ShowDialog(this);
      if (dr == System.Windows.Forms.DialogResult.OK)
      {
        setCriticalOperationEnabled(false);

        DeviceInfo newDevInfo;
        if (!this.trySaveDeviceInfo(this.previuslySelectedItem, out newDevInfo))
        {
          setCriticalOperationEnabled(true);
          return;
        }
        DeviceInfo oldDevInfo = this.foundDevices[listIndexToIP[this.previuslySelectedItem]];

        this.criticalOperationRunning = true;
        this._FC10EthController.UpdateDeviceConfigurations(oldDevInfo, newDevInfo);
      }
    }

    /// <summary>
    /// Enables/Disables the buttons that can activate a critical opertaion.
    /// By disabling them the user won't be able to run a new thread while
    /// other critical thread is running, and this way can't create 2 threads
    /// that work with the same object.
    /// </summary>
    /// <param name="toEnable"></param>
    private void setCriticalOperationEnabled(bool toEnable)
    {
      this.menuItemUploadConfiguration.Enabled = toEnable;
      this.btnUploadToDevice.ButtonEnabled = toEnable;
    }

    /// <summary>
    /// Closes every device connection the controller holds when the window closes.
    /// </summary>
    private void FrmMain_FormClosed(object sender, FormClosedEventArgs e)
    {
        this._FC10EthController.CloseAllConnections();
    }

    /// <summary>
    /// Shared by the four port boxes when they lose focus. Text that is not an integer from 0 to
    /// 65535 brings up an error box. The box then gets back the value stored in foundDevices for
    /// the selected device; pending edits are not used for this.
    /// </summary>
    private void txtsPortNumber_Leave(object sender, EventArgs e)
    {
      if (!(sender is KEdit))
      {
        return;
      }

      int port = -1;
      if (!int.TryParse(((KEdit)sender).EditText, out port) || port < 0 || port > 65535)
      {
        Utils.ShowMessageBox(this, "Invalid Value", "Invalid port number.\nChoose a number between 0 and 65,535", ConfirmDialog.DIALOG_ICON.ERROR);

        //Change back to the previuse value...
        string ip = listIndexToIP[previuslySelectedItem];
        if (sender == txtPeerPort1)
        {
          ((KEdit)sender).EditText = this.foundDevices[ip].Port1.PortNumber.ToString();
        }
        else if (sender == txtPeerPort2)
        {
          ((KEdit)sender).EditText = this.foundDevices[ip].Port2.PortNumber.ToString();
        }
        else if (sender == txtPeerDestPort1)
        {
          ((KEdit)sender).EditText = this.foundDevices[ip].Port1.PeerPort.ToString();
        }
        else if (sender == txtPeerDestPort2)
        {
          ((KEdit)sender).EditText = this.foundDevices[ip].Port2.PeerPort.ToString();
        }
      }
    }

    /// <summary>
    /// Used by the Settings menu and the "here" link. The controller gets the saved broadcast
    /// address only when the dialog returns OK.
    /// </summary>
    private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
    {
      SettingsDlg settings = new SettingsDlg();
      if (settings.ShowDialog(this) == DialogResult.OK)
        _FC10EthController.BroadcastIP = Properties.Settings.Default.broadcastAddress;
    }

    /// <summary>
    /// Maps a row index to its device through listIndexToIP; the index must be present in that map.
    /// </summary>
    private void displayStatusMessage(int selectedIndex)
    {
      DeviceInfo devInfo = this.foundDevices[listIndexToIP[selectedIndex]];
      this.displayStatusMessage(devInfo);      
    }

    /// <summary>
    /// OK hides the message and shows the settings. NOT_RESPONDING and NO_FREE_UDP_SOCKETS show
    /// their text. Any other status leaves the screen as it is.
    /// </summary>
    private void displayStatusMessage(DeviceInfo devInfo)
    {
      if (devInfo.DeviceStatus == Status.OK)
      {
        message(false, null, null);
        return;
      }
      else if (devInfo.DeviceStatus == Status.NOT_RESPONDING)
      {
        message(true, "No respose from device", ", waiting...");
      }
      else if (devInfo.DeviceStatus == Status.NO_FREE_UDP_SOCKETS)
      {
        message(true, "Maximum number of connection excided", ", waiting for a free socket...");
      }
    }

    /// <summary>
    /// Shows or hides the status panel and disables upload while it is shown. The text is formatted
    /// in three runs: the bold prefix, then the status in red, then the details. For "No respose
    /// from device" and ", waiting...", the runs are characters 0–14, 15–36 and 37–48.
    /// </summary>
    void message(bool show, string status, string details)
    {
      this.btnUploadToDevice.ButtonEnabled = !show;
      this.setCriticalOperationEnabled(!show);

      if (show)
      {
        this.richTextBox1.Clear();
        this.switchAppMode(APP_MODES.NORMAL_MESSAGE);
        richTextBox1.Text = "Device status: " + status + details;
        richTextBox1.Select(0, "Device status: ".Length);
        richTextBox1.SelectionFont = new Font("Arial", 8, FontStyle.Bold);
        richTextBox1.SelectionColor = Color.Black;

        richTextBox1.Select("Device status: ".Length, status.Length);
        richTextBox1.SelectionFont = new Font("Arial", 8, FontStyle.Regular);
        richTextBox1.SelectionColor = Color.FromArgb(255, 1, 1);

        richTextBox1.Select("Device status: ".Length + status.Length, details.Length);
        richTextBox1.SelectionFont = new Font("Arial", 8, FontStyle.Regular);
        richTextBox1.SelectionColor = Color.Black;

        richTextBox1.Refresh();
      }
      else
      {
        this.switchAppMode(APP_MODES.NORMAL);
      }

      // A running upload keeps its commands disabled even when the message is hidden, since the
      // call above may have re-enabled them.
      if (this.criticalOperationRunning)
      {
        this.setCriticalOperationEnabled(false);
      }
    }

    /// <summary>
    /// Removes the device whose status message is shown; the button sits on the message panel.
    /// </summary>
    private void btnRemove_Click(object sender, EventArgs e)
    {
      removeIPfromList();
    }

    /// <summary>
    /// The box is sized to its text, and the box and the Remove button are then centred in the
    /// panel. With the panel at 527 wide and the box at 112, the box's Left becomes 263 - 56 = 207.
    /// </summary>
    private void richTextBox1_ContentsResized(object sender, ContentsResizedEventArgs e)
    {
      RichTextBox rtb1 = (RichTextBox)sender;
      rtb1.Width = e.NewRectangle.Width;
      rtb1.Height = e.NewRectangle.Height;

      richTextBox1.Left = (panelMessage.Width / 2) - (richTextBox1.Width / 2);
      btnRemove.Left = (panelMessage.Width / 2) - (btnRemove.Width / 2);
    }
  }
}
