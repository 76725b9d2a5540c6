namespace FC10Eth_Control_Application
{
  partial class FrmMain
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

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
      this.kMenuStrip1 = new KMain.KControls.KMenuStrip();
      this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuItemSearchDevices = new System.Windows.Forms.ToolStripMenuItem();
      this.menuItemUploadConfiguration = new System.Windows.Forms.ToolStripMenuItem();
      this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
      this.panelSearchDevices = new System.Windows.Forms.Panel();
      this.btnSearchForDevices = new KMain.KControls.KButton();
      this.panelNormalScreen = new System.Windows.Forms.Panel();
      this.panelMainScreen = new System.Windows.Forms.Panel();
      this.kLine1 = new KMain.KControls.KLine();
      this.panelCommonSettings = new System.Windows.Forms.Panel();
      this.lblMACaddress = new KMain.KControls.KLabel();
      this.kLabel3 = new KMain.KControls.KLabel();
      this.kLabel4 = new KMain.KControls.KLabel();
      this.kLabel5 = new KMain.KControls.KLabel();
      this.txtGateway = new KMain.KControls.KEditIp();
      this.kLabel6 = new KMain.KControls.KLabel();
      this.txtSubnet = new KMain.KControls.KEditIp();
      this.kLabel7 = new KMain.KControls.KLabel();
      this.txtIP = new KMain.KControls.KEditIp();
      this.lblFirmwareVer = new KMain.KControls.KLabel();
      this.kLabel23 = new KMain.KControls.KLabel();
      this.kLabel10 = new KMain.KControls.KLabel();
      this.cmbPeerParity2 = new KMain.KControls.KCombo();
      this.kLabel11 = new KMain.KControls.KLabel();
      this.cmbPeerSpeed2 = new KMain.KControls.KCombo();
      this.kLabel12 = new KMain.KControls.KLabel();
      this.txtPeerPort2 = new KMain.KControls.KEdit();
      this.kLabel13 = new KMain.KControls.KLabel();
      this.kLabel20 = new KMain.KControls.KLabel();
      this.kLabel14 = new KMain.KControls.KLabel();
      this.kLabel21 = new KMain.KControls.KLabel();
      this.kLabel15 = new KMain.KControls.KLabel();
      this.kLabel22 = new KMain.KControls.KLabel();
      this.txtPeerPort1 = new KMain.KControls.KEdit();
      this.cmbPeerParity1 = new KMain.KControls.KCombo();
      this.cmbPeerSpeed1 = new KMain.KControls.KCombo();
      this.panelActiveMode = new System.Windows.Forms.Panel();
      this.chkActiveMode2 = new System.Windows.Forms.CheckBox();
      this.chkActiveMode1 = new System.Windows.Forms.CheckBox();
      this.kLabel16 = new KMain.KControls.KLabel();
      this.kLabel17 = new KMain.KControls.KLabel();
      this.txtPeerDestPort1 = new KMain.KControls.KEdit();
      this.txtPeerDestIP1 = new KMain.KControls.KEditIp();
      this.kLabel19 = new KMain.KControls.KLabel();
      this.kLabel18 = new KMain.KControls.KLabel();
      this.txtPeerDestIP2 = new KMain.KControls.KEditIp();
      this.txtPeerDestPort2 = new KMain.KControls.KEdit();
      this.kLabel1 = new KMain.KControls.KLabel();
      this.panelDeviceName = new System.Windows.Forms.Panel();
      this.txtDeviceName = new KMain.KControls.KEdit();
      this.kLabel2 = new KMain.KControls.KLabel();
      this.panelMessage = new System.Windows.Forms.Panel();
      this.richTextBox1 = new System.Windows.Forms.RichTextBox();
      this.btnRemove = new KMain.KControls.KButton();
      this.btnSearchDevices = new KMain.KControls.KButton();
      this.btnUploadToDevice = new KMain.KControls.KButton();
      this.panelNothingFound = new System.Windows.Forms.Panel();
      this.lblSettingsLink = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.kPushLabelList1 = new KMain.KControls.KPushLabelList();
      this.panelDevicesList = new System.Windows.Forms.Panel();
      this.lstDevices = new KMain.KControls.KPushLabelList();
      this.kMenuStrip1.SuspendLayout();
      this.panelSearchDevices.SuspendLayout();
      this.panelNormalScreen.SuspendLayout();
      this.panelMainScreen.SuspendLayout();
      this.panelCommonSettings.SuspendLayout();
      this.panelActiveMode.SuspendLayout();
      this.panelDeviceName.SuspendLayout();
      this.panelMessage.SuspendLayout();
      this.panelNothingFound.SuspendLayout();
      this.panelDevicesList.SuspendLayout();
      this.SuspendLayout();
      // 
      // kMenuStrip1
      // 
      this.kMenuStrip1.AutoSize = false;
      this.kMenuStrip1.Dock = System.Windows.Forms.DockStyle.None;
      this.kMenuStrip1.ForeColor = System.Drawing.Color.White;
      this.kMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.menuItemAbout});
      this.kMenuStrip1.Location = new System.Drawing.Point(2, 30);
      this.kMenuStrip1.Name = "kMenuStrip1";
      this.kMenuStrip1.Padding = new System.Windows.Forms.Padding(9, 3, 0, 3);
      this.kMenuStrip1.Size = new System.Drawing.Size(796, 25);
      this.kMenuStrip1.TabIndex = 23;
      this.kMenuStrip1.Text = "kMenuStrip1";
      // 
      // fileToolStripMenuItem
      // 
      this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemSearchDevices,
            this.menuItemUploadConfiguration});
      this.fileToolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      this.fileToolStripMenuItem.Size = new System.Drawing.Size(51, 19);
      this.fileToolStripMenuItem.Text = "Device";
      // 
      // menuItemSearchDevices
      // 
      this.menuItemSearchDevices.Name = "menuItemSearchDevices";
      this.menuItemSearchDevices.Size = new System.Drawing.Size(220, 22);
      this.menuItemSearchDevices.Text = "Search for devices";
      this.menuItemSearchDevices.Click += new System.EventHandler(this.btnSearchForDevices_Click);
      // 
      // menuItemUploadConfiguration
      // 
      this.menuItemUploadConfiguration.Name = "menuItemUploadConfiguration";
      this.menuItemUploadConfiguration.Size = new System.Drawing.Size(220, 22);
      this.menuItemUploadConfiguration.Text = "Upload configuration to device";
      this.menuItemUploadConfiguration.Click += new System.EventHandler(this.uploadToDeviceMenuItem_Click);
      // 
      // settingsToolStripMenuItem
      // 
      this.settingsToolStripMenuItem.BackColor = System.Drawing.SystemColors.Control;
      this.settingsToolStripMenuItem.ForeColor = System.Drawing.Color.Gray;
      this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
      this.settingsToolStripMenuItem.Size = new System.Drawing.Size(58, 19);
      this.settingsToolStripMenuItem.Text = "Settings";
      this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
      // 
      // menuItemAbout
      // 
      this.menuItemAbout.ForeColor = System.Drawing.Color.Gray;
      this.menuItemAbout.Name = "menuItemAbout";
      this.menuItemAbout.Size = new System.Drawing.Size(48, 19);
      this.menuItemAbout.Text = "About";
      this.menuItemAbout.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
      // 
      // panelSearchDevices
      // 
      this.panelSearchDevices.BackColor = System.Drawing.Color.Transparent;
      this.panelSearchDevices.Controls.Add(this.btnSearchForDevices);
      this.panelSearchDevices.Location = new System.Drawing.Point(5, 59);
      this.panelSearchDevices.Name = "panelSearchDevices";
      this.panelSearchDevices.Size = new System.Drawing.Size(792, 536);
      this.panelSearchDevices.TabIndex = 1;
      // 
      // btnSearchForDevices
      // 
      this.btnSearchForDevices.ActualColor = System.Drawing.Color.FromArgb(148, 149, 153);
      this.btnSearchForDevices.BackColor = System.Drawing.Color.White;
      this.btnSearchForDevices.ButtonBorderColor = System.Drawing.Color.White;
      this.btnSearchForDevices.ButtonEnabled = true;
      this.btnSearchForDevices.ButtonText = "Search for devices to begin";
      this.btnSearchForDevices.DisabledImage = null;
      this.btnSearchForDevices.DrawImage = true;
      this.btnSearchForDevices.FontSize = 9;
      this.btnSearchForDevices.Image = global::FC10Eth_Control_Application.Properties.Resources.searchIcon;
      this.btnSearchForDevices.ImagePosition = new System.Drawing.Point(35, 35);
      this.btnSearchForDevices.Location = new System.Drawing.Point(238, 198);
      this.btnSearchForDevices.Name = "btnSearchForDevices";
      this.btnSearchForDevices.OverImage = null;
      this.btnSearchForDevices.Seleceted = false;
      this.btnSearchForDevices.SelecetedImage = null;
      this.btnSearchForDevices.SelectOnClick = false;
      this.btnSearchForDevices.Size = new System.Drawing.Size(308, 122);
      this.btnSearchForDevices.TabIndex = 0;
      this.btnSearchForDevices.TextHorizontalAnlignment = System.Drawing.StringAlignment.Center;
      this.btnSearchForDevices.Click += new System.EventHandler(this.btnSearchForDevices_Click);
      // 
      // panelNormalScreen
      // 
      this.panelNormalScreen.BackColor = System.Drawing.Color.Transparent;
      this.panelNormalScreen.Controls.Add(this.panelMainScreen);
      this.panelNormalScreen.Controls.Add(this.panelMessage);
      this.panelNormalScreen.Controls.Add(this.btnSearchDevices);
      this.panelNormalScreen.Controls.Add(this.btnUploadToDevice);
      this.panelNormalScreen.Controls.Add(this.panelNothingFound);
      this.panelNormalScreen.Controls.Add(this.panelDevicesList);
      this.panelNormalScreen.Location = new System.Drawing.Point(6, 56);
      this.panelNormalScreen.Name = "panelNormalScreen";
      this.panelNormalScreen.Size = new System.Drawing.Size(791, 540);
      this.panelNormalScreen.TabIndex = 24;
      // 
      // panelMainScreen
      // 
      this.panelMainScreen.BackColor = System.Drawing.Color.Transparent;
      this.panelMainScreen.Controls.Add(this.kLine1);
      this.panelMainScreen.Controls.Add(this.panelCommonSettings);
      this.panelMainScreen.Controls.Add(this.panelActiveMode);
      this.panelMainScreen.Controls.Add(this.kLabel1);
      this.panelMainScreen.Controls.Add(this.panelDeviceName);
      this.panelMainScreen.Location = new System.Drawing.Point(263, 32);
      this.panelMainScreen.Name = "panelMainScreen";
      this.panelMainScreen.Size = new System.Drawing.Size(526, 505);
      this.panelMainScreen.TabIndex = 18;
      // 
      // kLine1
      // 
      this.kLine1.Direction = KMain.KControls.KLine.DrawDirection.Vertical;
      this.kLine1.Location = new System.Drawing.Point(260, 327);
      this.kLine1.Name = "kLine1";
      this.kLine1.Size = new System.Drawing.Size(10, 176);
      this.kLine1.TabIndex = 59;
      this.kLine1.Thickness = 1;
      // 
      // panelCommonSettings
      // 
      this.panelCommonSettings.Controls.Add(this.lblMACaddress);
      this.panelCommonSettings.Controls.Add(this.kLabel3);
      this.panelCommonSettings.Controls.Add(this.kLabel4);
      this.panelCommonSettings.Controls.Add(this.kLabel5);
      this.panelCommonSettings.Controls.Add(this.txtGateway);
      this.panelCommonSettings.Controls.Add(this.kLabel6);
      this.panelCommonSettings.Controls.Add(this.txtSubnet);
      this.panelCommonSettings.Controls.Add(this.kLabel7);
      this.panelCommonSettings.Controls.Add(this.txtIP);
      this.panelCommonSettings.Controls.Add(this.lblFirmwareVer);
      this.panelCommonSettings.Controls.Add(this.kLabel23);
      this.panelCommonSettings.Controls.Add(this.kLabel10);
      this.panelCommonSettings.Controls.Add(this.cmbPeerParity2);
      this.panelCommonSettings.Controls.Add(this.kLabel11);
      this.panelCommonSettings.Controls.Add(this.cmbPeerSpeed2);
      this.panelCommonSettings.Controls.Add(this.kLabel12);
      this.panelCommonSettings.Controls.Add(this.txtPeerPort2);
      this.panelCommonSettings.Controls.Add(this.kLabel13);
      this.panelCommonSettings.Controls.Add(this.kLabel20);
      this.panelCommonSettings.Controls.Add(this.kLabel14);
      this.panelCommonSettings.Controls.Add(this.kLabel21);
      this.panelCommonSettings.Controls.Add(this.kLabel15);
      this.panelCommonSettings.Controls.Add(this.kLabel22);
      this.panelCommonSettings.Controls.Add(this.txtPeerPort1);
      this.panelCommonSettings.Controls.Add(this.cmbPeerParity1);
      this.panelCommonSettings.Controls.Add(this.cmbPeerSpeed1);
      this.panelCommonSettings.Location = new System.Drawing.Point(8, 61);
      this.panelCommonSettings.Name = "panelCommonSettings";
      this.panelCommonSettings.Size = new System.Drawing.Size(513, 355);
      this.panelCommonSettings.TabIndex = 89;
      // 
      // lblMACaddress
      // 
      this.lblMACaddress.BackColor = System.Drawing.Color.White;
      this.lblMACaddress.ForeColor = System.Drawing.Color.Black;
      this.lblMACaddress.LabelText = "1.0.0.000";
      this.lblMACaddress.Location = new System.Drawing.Point(275, 40);
      this.lblMACaddress.Name = "lblMACaddress";
      this.lblMACaddress.Size = new System.Drawing.Size(144, 18);
      this.lblMACaddress.TabIndex = 87;
      this.lblMACaddress.Vertical = false;
      // 
      // kLabel3
      // 
      this.kLabel3.BackColor = System.Drawing.Color.White;
      this.kLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.kLabel3.ForeColor = System.Drawing.Color.Black;
      this.kLabel3.LabelText = "Firmware Version:";
      this.kLabel3.Location = new System.Drawing.Point(7, 9);
      this.kLabel3.Name = "kLabel3";
      this.kLabel3.Size = new System.Drawing.Size(141, 18);
      this.kLabel3.TabIndex = 46;
      this.kLabel3.Vertical = false;
      // 
      // kLabel4
      // 
      this.kLabel4.BackColor = System.Drawing.Color.White;
      this.kLabel4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.kLabel4.ForeColor = System.Drawing.Color.Black;
      this.kLabel4.LabelText = "Network Settings:";
      this.kLabel4.Location = new System.Drawing.Point(7, 71);
      this.kLabel4.Name = "kLabel4";
      this.kLabel4.Size = new System.Drawing.Size(141, 18);
      this.kLabel4.TabIndex = 47;
      this.kLabel4.Vertical = false;
      // 
      // kLabel5
      // 
      this.kLabel5.BackColor = System.Drawing.Color.White;
      this.kLabel5.ForeColor = System.Drawing.Color.Black;
      this.kLabel5.LabelText = "IP Address:";
      this.kLabel5.Location = new System.Drawing.Point(7, 102);
      this.kLabel5.Name = "kLabel5";
      this.kLabel5.Size = new System.Drawing.Size(141, 18);
      this.kLabel5.TabIndex = 48;
      this.kLabel5.Vertical = false;
      // 
      // txtGateway
      // 
      this.txtGateway.ControlEnable = true;
      this.txtGateway.EditText = "000.000.000.000";
      this.txtGateway.Location = new System.Drawing.Point(277, 157);
      this.txtGateway.MarkOnEdit = false;
      this.txtGateway.Name = "txtGateway";
      this.txtGateway.Size = new System.Drawing.Size(127, 25);
      this.txtGateway.TabIndex = 86;
      this.txtGateway.TextWasChanged = false;
      // 
      // kLabel6
      // 
      this.kLabel6.BackColor = System.Drawing.Color.White;
      this.kLabel6.ForeColor = System.Drawing.Color.Black;
      this.kLabel6.LabelText = "Subnet:";
      this.kLabel6.Location = new System.Drawing.Point(7, 133);
      this.kLabel6.Name = "kLabel6";
      this.kLabel6.Size = new System.Drawing.Size(141, 18);
      this.kLabel6.TabIndex = 49;
      this.kLabel6.Vertical = false;
      // 
      // txtSubnet
      // 
      this.txtSubnet.ControlEnable = true;
      this.txtSubnet.EditText = "000.000.000.000";
      this.txtSubnet.Location = new System.Drawing.Point(277, 126);
      this.txtSubnet.MarkOnEdit = false;
      this.txtSubnet.Name = "txtSubnet";
      this.txtSubnet.Size = new System.Drawing.Size(127, 25);
      this.txtSubnet.TabIndex = 85;
      this.txtSubnet.TextWasChanged = false;
      // 
      // kLabel7
      // 
      this.kLabel7.BackColor = System.Drawing.Color.White;
      this.kLabel7.ForeColor = System.Drawing.Color.Black;
      this.kLabel7.LabelText = "Gateway:";
      this.kLabel7.Location = new System.Drawing.Point(7, 164);
      this.kLabel7.Name = "kLabel7";
      this.kLabel7.Size = new System.Drawing.Size(141, 18);
      this.kLabel7.TabIndex = 50;
      this.kLabel7.Vertical = false;
      // 
      // txtIP
      // 
      this.txtIP.ControlEnable = true;
      this.txtIP.EditText = "000.000.000.000";
      this.txtIP.Location = new System.Drawing.Point(276, 95);
      this.txtIP.MarkOnEdit = false;
      this.txtIP.Name = "txtIP";
      this.txtIP.Size = new System.Drawing.Size(127, 25);
      this.txtIP.TabIndex = 84;
      this.txtIP.TextWasChanged = false;
      // 
      // lblFirmwareVer
      // 
      this.lblFirmwareVer.BackColor = System.Drawing.Color.White;
      this.lblFirmwareVer.ForeColor = System.Drawing.Color.Black;
      this.lblFirmwareVer.LabelText = "1.0.0.000";
      this.lblFirmwareVer.Location = new System.Drawing.Point(275, 9);
      this.lblFirmwareVer.Name = "lblFirmwareVer";
      this.lblFirmwareVer.Size = new System.Drawing.Size(144, 18);
      this.lblFirmwareVer.TabIndex = 52;
      this.lblFirmwareVer.Vertical = false;
      // 
      // kLabel23
      // 
      this.kLabel23.BackColor = System.Drawing.Color.White;
      this.kLabel23.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.kLabel23.ForeColor = System.Drawing.Color.Black;
      this.kLabel23.LabelText = "Mac Address:";
      this.kLabel23.Location = new System.Drawing.Point(7, 40);
      this.kLabel23.Name = "kLabel23";
      this.kLabel23.Size = new System.Drawing.Size(141, 18);
      this.kLabel23.TabIndex = 82;
      this.kLabel23.Vertical = false;
      // 
      // kLabel10
      // 
      this.kLabel10.BackColor = System.Drawing.Color.White;
      this.kLabel10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.kLabel10.ForeColor = System.Drawing.Color.FromArgb(64, 108, 162);
      this.kLabel10.LabelText = "Data channel settings:";
      this.kLabel10.Location = new System.Drawing.Point(0, 204);
      this.kLabel10.Name = "kLabel10";
      this.kLabel10.Size = new System.Drawing.Size(141, 18);
      this.kLabel10.TabIndex = 56;
      this.kLabel10.Vertical = false;
      // 
      // cmbPeerParity2
      // 
      this.cmbPeerParity2.BackColor = System.Drawing.Color.White;
      this.cmbPeerParity2.IsEnabled = true;
      this.cmbPeerParity2.KImageList = null;
      this.cmbPeerParity2.ListItems.Add("None");
      this.cmbPeerParity2.ListItems.Add("Odd");
      this.cmbPeerParity2.ListItems.Add("Even");
      this.cmbPeerParity2.ListItems.Add("Mark");
      this.cmbPeerParity2.ListItems.Add("Space");
      this.cmbPeerParity2.Location = new System.Drawing.Point(377, 327);
      this.cmbPeerParity2.Name = "cmbPeerParity2";
      this.cmbPeerParity2.Open = false;
      this.cmbPeerParity2.SelectedIndex = -1;
      this.cmbPeerParity2.SelectedItem = "";
      this.cmbPeerParity2.ShowLines = 3;
      this.cmbPeerParity2.Size = new System.Drawing.Size(128, 24);
      this.cmbPeerParity2.TabIndex = 81;
      this.cmbPeerParity2.TextBold = false;
      this.cmbPeerParity2.TextSize = 8;
      this.cmbPeerParity2.TextValue = "";
      // 
      // kLabel11
      // 
      this.kLabel11.BackColor = System.Drawing.Color.White;
      this.kLabel11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.kLabel11.ForeColor = System.Drawing.Color.Black;
      this.kLabel11.LabelText = "Channel 1:";
      this.kLabel11.Location = new System.Drawing.Point(7, 237);
      this.kLabel11.Name = "kLabel11";
      this.kLabel11.Size = new System.Drawing.Size(141, 18);
      this.kLabel11.TabIndex = 57;
      this.kLabel11.Vertical = false;
      // 
      // cmbPeerSpeed2
      // 
      this.cmbPeerSpeed2.BackColor = System.Drawing.Color.White;
      this.cmbPeerSpeed2.IsEnabled = true;
      this.cmbPeerSpeed2.KImageList = null;
      this.cmbPeerSpeed2.ListItems.Add("1200");
      this.cmbPeerSpeed2.ListItems.Add("2400");
      this.cmbPeerSpeed2.ListItems.Add("4800");
      this.cmbPeerSpeed2.ListItems.Add("9600");
      this.cmbPeerSpeed2.ListItems.Add("19200");
      this.cmbPeerSpeed2.ListItems.Add("38400");
      this.cmbPeerSpeed2.ListItems.Add("57600");
      this.cmbPeerSpeed2.ListItems.Add("115200");
      this.cmbPeerSpeed2.Location = new System.Drawing.Point(377, 295);
      this.cmbPeerSpeed2.Name = "cmbPeerSpeed2";
      this.cmbPeerSpeed2.Open = false;
      this.cmbPeerSpeed2.SelectedIndex = -1;
      this.cmbPeerSpeed2.SelectedItem = "";
      this.cmbPeerSpeed2.ShowLines = 3;
      this.cmbPeerSpeed2.Size = new System.Drawing.Size(128, 24);
      this.cmbPeerSpeed2.TabIndex = 80;
      this.cmbPeerSpeed2.TextBold = false;
      this.cmbPeerSpeed2.TextSize = 8;
      this.cmbPeerSpeed2.TextValue = "";
      // 
      // kLabel12
      // 
      this.kLabel12.BackColor = System.Drawing.Color.White;
      this.kLabel12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.kLabel12.ForeColor = System.Drawing.Color.Black;
      this.kLabel12.LabelText = "Channel 2:";
      this.kLabel12.Location = new System.Drawing.Point(277, 237);
      this.kLabel12.Name = "kLabel12";
      this.kLabel12.Size = new System.Drawing.Size(141, 18);
      this.kLabel12.TabIndex = 58;
      this.kLabel12.Vertical = false;
      // 
      // txtPeerPort2
      // 
      this.txtPeerPort2.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.txtPeerPort2.ControlEnable = true;
      this.txtPeerPort2.EditText = "";
      this.txtPeerPort2.Location = new System.Drawing.Point(376, 264);
      this.txtPeerPort2.MarkOnEdit = false;
      this.txtPeerPort2.MaxLength = 32767;
      this.txtPeerPort2.MultiLine = false;
      this.txtPeerPort2.Name = "txtPeerPort2";
      this.txtPeerPort2.NumericOnly = false;
      this.txtPeerPort2.Size = new System.Drawing.Size(129, 23);
      this.txtPeerPort2.TabIndex = 77;
      this.txtPeerPort2.TextAligemet = System.Windows.Forms.HorizontalAlignment.Left;
      this.txtPeerPort2.TextWasChanged = false;
      this.txtPeerPort2.LeaveFocus += new KMain.KControls.KEdit.LeaveFocusHandler(this.txtsPortNumber_Leave);
      // 
      // kLabel13
      // 
      this.kLabel13.BackColor = System.Drawing.Color.White;
      this.kLabel13.ForeColor = System.Drawing.Color.Black;
      this.kLabel13.LabelText = "Local IP port:";
      this.kLabel13.Location = new System.Drawing.Point(7, 269);
      this.kLabel13.Name = "kLabel13";
      this.kLabel13.Size = new System.Drawing.Size(91, 18);
      this.kLabel13.TabIndex = 60;
      this.kLabel13.Vertical = false;
      // 
      // kLabel20
      // 
      this.kLabel20.BackColor = System.Drawing.Color.White;
      this.kLabel20.ForeColor = System.Drawing.Color.Black;
      this.kLabel20.LabelText = "UART Parity:";
      this.kLabel20.Location = new System.Drawing.Point(277, 333);
      this.kLabel20.Name = "kLabel20";
      this.kLabel20.Size = new System.Drawing.Size(91, 18);
      this.kLabel20.TabIndex = 73;
      this.kLabel20.Vertical = false;
      // 
      // kLabel14
      // 
      this.kLabel14.BackColor = System.Drawing.Color.White;
      this.kLabel14.ForeColor = System.Drawing.Color.Black;
      this.kLabel14.LabelText = "UART Speed:";
      this.kLabel14.Location = new System.Drawing.Point(7, 301);
      this.kLabel14.Name = "kLabel14";
      this.kLabel14.Size = new System.Drawing.Size(91, 18);
      this.kLabel14.TabIndex = 61;
      this.kLabel14.Vertical = false;
      // 
      // kLabel21
      // 
      this.kLabel21.BackColor = System.Drawing.Color.White;
      this.kLabel21.ForeColor = System.Drawing.Color.Black;
      this.kLabel21.LabelText = "UART Speed:";
      this.kLabel21.Location = new System.Drawing.Point(277, 301);
      this.kLabel21.Name = "kLabel21";
      this.kLabel21.Size = new System.Drawing.Size(91, 18);
      this.kLabel21.TabIndex = 72;
      this.kLabel21.Vertical = false;
      // 
      // kLabel15
      // 
      this.kLabel15.BackColor = System.Drawing.Color.White;
      this.kLabel15.ForeColor = System.Drawing.Color.Black;
      this.kLabel15.LabelText = "UART Parity:";
      this.kLabel15.Location = new System.Drawing.Point(7, 333);
      this.kLabel15.Name = "kLabel15";
      this.kLabel15.Size = new System.Drawing.Size(91, 18);
      this.kLabel15.TabIndex = 62;
      this.kLabel15.Vertical = false;
      // 
      // kLabel22
      // 
      this.kLabel22.BackColor = System.Drawing.Color.White;
      this.kLabel22.ForeColor = System.Drawing.Color.Black;
      this.kLabel22.LabelText = "Local IP port:";
      this.kLabel22.Location = new System.Drawing.Point(277, 269);
      this.kLabel22.Name = "kLabel22";
      this.kLabel22.Size = new System.Drawing.Size(91, 18);
      this.kLabel22.TabIndex = 71;
      this.kLabel22.Vertical = false;
      // 
      // txtPeerPort1
      // 
      this.txtPeerPort1.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.txtPeerPort1.ControlEnable = true;
      this.txtPeerPort1.EditText = "";
      this.txtPeerPort1.Location = new System.Drawing.Point(106, 264);
      this.txtPeerPort1.MarkOnEdit = false;
      this.txtPeerPort1.MaxLength = 32767;
      this.txtPeerPort1.MultiLine = false;
      this.txtPeerPort1.Name = "txtPeerPort1";
      this.txtPeerPort1.NumericOnly = false;
      this.txtPeerPort1.Size = new System.Drawing.Size(129, 23);
      this.txtPeerPort1.TabIndex = 66;
      this.txtPeerPort1.TextAligemet = System.Windows.Forms.HorizontalAlignment.Left;
      this.txtPeerPort1.TextWasChanged = false;
      this.txtPeerPort1.LeaveFocus += new KMain.KControls.KEdit.LeaveFocusHandler(this.txtsPortNumber_Leave);
      // 
      // cmbPeerParity1
      // 
      this.cmbPeerParity1.BackColor = System.Drawing.Color.White;
      this.cmbPeerParity1.IsEnabled = true;
      this.cmbPeerParity1.KImageList = null;
      this.cmbPeerParity1.ListItems.Add("None");
      this.cmbPeerParity1.ListItems.Add("Odd");
      this.cmbPeerParity1.ListItems.Add("Even");
      this.cmbPeerParity1.ListItems.Add("Mark");
      this.cmbPeerParity1.ListItems.Add("Space");
      this.cmbPeerParity1.Location = new System.Drawing.Point(107, 327);
      this.cmbPeerParity1.Name = "cmbPeerParity1";
      this.cmbPeerParity1.Open = false;
      this.cmbPeerParity1.SelectedIndex = -1;
      this.cmbPeerParity1.SelectedItem = "";
      this.cmbPeerParity1.ShowLines = 3;
      this.cmbPeerParity1.Size = new System.Drawing.Size(128, 24);
      this.cmbPeerParity1.TabIndex = 70;
      this.cmbPeerParity1.TextBold = false;
      this.cmbPeerParity1.TextSize = 8;
      this.cmbPeerParity1.TextValue = "";
      // 
      // cmbPeerSpeed1
      // 
      this.cmbPeerSpeed1.BackColor = System.Drawing.Color.White;
      this.cmbPeerSpeed1.IsEnabled = true;
      this.cmbPeerSpeed1.KImageList = null;
      this.cmbPeerSpeed1.ListItems.Add("1200");
      this.cmbPeerSpeed1.ListItems.Add("2400");
      this.cmbPeerSpeed1.ListItems.Add("4800");
      this.cmbPeerSpeed1.ListItems.Add("9600");
      this.cmbPeerSpeed1.ListItems.Add("19200");
      this.cmbPeerSpeed1.ListItems.Add("38400");
      this.cmbPeerSpeed1.ListItems.Add("57600");
      this.cmbPeerSpeed1.ListItems.Add("115200");
      this.cmbPeerSpeed1.Location = new System.Drawing.Point(107, 295);
      this.cmbPeerSpeed1.Name = "cmbPeerSpeed1";
      this.cmbPeerSpeed1.Open = false;
      this.cmbPeerSpeed1.SelectedIndex = -1;
      this.cmbPeerSpeed1.SelectedItem = "";
      this.cmbPeerSpeed1.ShowLines = 3;
      this.cmbPeerSpeed1.Size = new System.Drawing.Size(128, 24);
      this.cmbPeerSpeed1.TabIndex = 69;
      this.cmbPeerSpeed1.TextBold = false;
      this.cmbPeerSpeed1.TextSize = 8;
      this.cmbPeerSpeed1.TextValue = "";
      // 
      // panelActiveMode
      // 
      this.panelActiveMode.Controls.Add(this.chkActiveMode2);
      this.panelActiveMode.Controls.Add(this.chkActiveMode1);
      this.panelActiveMode.Controls.Add(this.kLabel16);
      this.panelActiveMode.Controls.Add(this.kLabel17);
      this.panelActiveMode.Controls.Add(this.txtPeerDestPort1);
      this.panelActiveMode.Controls.Add(this.txtPeerDestIP1);
      this.panelActiveMode.Controls.Add(this.kLabel19);
      this.panelActiveMode.Controls.Add(this.kLabel18);
      this.panelActiveMode.Controls.Add(this.txtPeerDestIP2);
      this.panelActiveMode.Controls.Add(this.txtPeerDestPort2);
      this.panelActiveMode.Location = new System.Drawing.Point(8, 417);
      this.panelActiveMode.Name = "panelActiveMode";
      this.panelActiveMode.Size = new System.Drawing.Size(513, 90);
      this.panelActiveMode.TabIndex = 88;
      // 
      // chkActiveMode2
      // 
      this.chkActiveMode2.AutoSize = true;
      this.chkActiveMode2.BackColor = System.Drawing.Color.Transparent;
      this.chkActiveMode2.ForeColor = System.Drawing.Color.Black;
      this.chkActiveMode2.Location = new System.Drawing.Point(279, 7);
      this.chkActiveMode2.Name = "chkActiveMode2";
      this.chkActiveMode2.Size = new System.Drawing.Size(56, 17);
      this.chkActiveMode2.TabIndex = 74;
      this.chkActiveMode2.Text = "Active";
      this.chkActiveMode2.UseVisualStyleBackColor = false;
      // 
      // chkActiveMode1
      // 
      this.chkActiveMode1.AutoSize = true;
      this.chkActiveMode1.BackColor = System.Drawing.Color.Transparent;
      this.chkActiveMode1.ForeColor = System.Drawing.Color.Black;
      this.chkActiveMode1.Location = new System.Drawing.Point(9, 6);
      this.chkActiveMode1.Name = "chkActiveMode1";
      this.chkActiveMode1.Size = new System.Drawing.Size(56, 17);
      this.chkActiveMode1.TabIndex = 63;
      this.chkActiveMode1.Text = "Active";
      this.chkActiveMode1.UseVisualStyleBackColor = false;
      // 
      // kLabel16
      // 
      this.kLabel16.BackColor = System.Drawing.Color.White;
      this.kLabel16.ForeColor = System.Drawing.Color.Black;
      this.kLabel16.LabelText = "Destination IP:";
      this.kLabel16.Location = new System.Drawing.Point(7, 37);
      this.kLabel16.Name = "kLabel16";
      this.kLabel16.Size = new System.Drawing.Size(91, 18);
      this.kLabel16.TabIndex = 64;
      this.kLabel16.Vertical = false;
      // 
      // kLabel17
      // 
      this.kLabel17.BackColor = System.Drawing.Color.White;
      this.kLabel17.ForeColor = System.Drawing.Color.Black;
      this.kLabel17.LabelText = "Port:";
      this.kLabel17.Location = new System.Drawing.Point(7, 69);
      this.kLabel17.Name = "kLabel17";
      this.kLabel17.Size = new System.Drawing.Size(91, 18);
      this.kLabel17.TabIndex = 65;
      this.kLabel17.Vertical = false;
      // 
      // txtPeerDestPort1
      // 
      this.txtPeerDestPort1.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.txtPeerDestPort1.ControlEnable = true;
      this.txtPeerDestPort1.EditText = "";
      this.txtPeerDestPort1.Location = new System.Drawing.Point(107, 65);
      this.txtPeerDestPort1.MarkOnEdit = false;
      this.txtPeerDestPort1.MaxLength = 32767;
      this.txtPeerDestPort1.MultiLine = false;
      this.txtPeerDestPort1.Name = "txtPeerDestPort1";
      this.txtPeerDestPort1.NumericOnly = false;
      this.txtPeerDestPort1.Size = new System.Drawing.Size(129, 23);
      this.txtPeerDestPort1.TabIndex = 67;
      this.txtPeerDestPort1.TextAligemet = System.Windows.Forms.HorizontalAlignment.Left;
      this.txtPeerDestPort1.TextWasChanged = false;
      this.txtPeerDestPort1.LeaveFocus += new KMain.KControls.KEdit.LeaveFocusHandler(this.txtsPortNumber_Leave);
      // 
      // txtPeerDestIP1
      // 
      this.txtPeerDestIP1.ControlEnable = true;
      this.txtPeerDestIP1.EditText = "000.000.000.000";
      this.txtPeerDestIP1.Location = new System.Drawing.Point(107, 31);
      this.txtPeerDestIP1.MarkOnEdit = false;
      this.txtPeerDestIP1.Name = "txtPeerDestIP1";
      this.txtPeerDestIP1.Size = new System.Drawing.Size(128, 25);
      this.txtPeerDestIP1.TabIndex = 68;
      this.txtPeerDestIP1.TextWasChanged = false;
      // 
      // kLabel19
      // 
      this.kLabel19.BackColor = System.Drawing.Color.White;
      this.kLabel19.ForeColor = System.Drawing.Color.Black;
      this.kLabel19.LabelText = "Destination IP:";
      this.kLabel19.Location = new System.Drawing.Point(277, 38);
      this.kLabel19.Name = "kLabel19";
      this.kLabel19.Size = new System.Drawing.Size(76, 18);
      this.kLabel19.TabIndex = 75;
      this.kLabel19.Vertical = false;
      // 
      // kLabel18
      // 
      this.kLabel18.BackColor = System.Drawing.Color.White;
      this.kLabel18.ForeColor = System.Drawing.Color.Black;
      this.kLabel18.LabelText = "Port:";
      this.kLabel18.Location = new System.Drawing.Point(277, 70);
      this.kLabel18.Name = "kLabel18";
      this.kLabel18.Size = new System.Drawing.Size(34, 18);
      this.kLabel18.TabIndex = 76;
      this.kLabel18.Vertical = false;
      // 
      // txtPeerDestIP2
      // 
      this.txtPeerDestIP2.ControlEnable = true;
      this.txtPeerDestIP2.EditText = "000.000.000.000";
      this.txtPeerDestIP2.Location = new System.Drawing.Point(377, 31);
      this.txtPeerDestIP2.MarkOnEdit = false;
      this.txtPeerDestIP2.Name = "txtPeerDestIP2";
      this.txtPeerDestIP2.Size = new System.Drawing.Size(128, 25);
      this.txtPeerDestIP2.TabIndex = 79;
      this.txtPeerDestIP2.TextWasChanged = false;
      // 
      // txtPeerDestPort2
      // 
      this.txtPeerDestPort2.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.txtPeerDestPort2.ControlEnable = true;
      this.txtPeerDestPort2.EditText = "";
      this.txtPeerDestPort2.Location = new System.Drawing.Point(377, 65);
      this.txtPeerDestPort2.MarkOnEdit = false;
      this.txtPeerDestPort2.MaxLength = 32767;
      this.txtPeerDestPort2.MultiLine = false;
      this.txtPeerDestPort2.Name = "txtPeerDestPort2";
      this.txtPeerDestPort2.NumericOnly = false;
      this.txtPeerDestPort2.Size = new System.Drawing.Size(129, 23);
      this.txtPeerDestPort2.TabIndex = 78;
      this.txtPeerDestPort2.TextAligemet = System.Windows.Forms.HorizontalAlignment.Left;
      this.txtPeerDestPort2.TextWasChanged = false;
      this.txtPeerDestPort2.LeaveFocus += new KMain.KControls.KEdit.LeaveFocusHandler(this.txtsPortNumber_Leave);
      // 
      // kLabel1
      // 
      this.kLabel1.BackColor = System.Drawing.Color.White;
      this.kLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.kLabel1.ForeColor = System.Drawing.Color.FromArgb(64, 108, 162);
      this.kLabel1.LabelText = "FC-10ETH setting:";
      this.kLabel1.Location = new System.Drawing.Point(8, 2);
      this.kLabel1.Name = "kLabel1";
      this.kLabel1.Size = new System.Drawing.Size(141, 18);
      this.kLabel1.TabIndex = 44;
      this.kLabel1.Vertical = false;
      // 
      // panelDeviceName
      // 
      this.panelDeviceName.Controls.Add(this.txtDeviceName);
      this.panelDeviceName.Controls.Add(this.kLabel2);
      this.panelDeviceName.Location = new System.Drawing.Point(8, 34);
      this.panelDeviceName.Name = "panelDeviceName";
      this.panelDeviceName.Size = new System.Drawing.Size(513, 28);
      this.panelDeviceName.TabIndex = 90;
      // 
      // txtDeviceName
      // 
      this.txtDeviceName.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.txtDeviceName.ControlEnable = true;
      this.txtDeviceName.EditText = "";
      this.txtDeviceName.Location = new System.Drawing.Point(276, 2);
      this.txtDeviceName.MarkOnEdit = false;
      this.txtDeviceName.MaxLength = 32767;
      this.txtDeviceName.MultiLine = false;
      this.txtDeviceName.Name = "txtDeviceName";
      this.txtDeviceName.NumericOnly = false;
      this.txtDeviceName.Size = new System.Drawing.Size(126, 23);
      this.txtDeviceName.TabIndex = 88;
      this.txtDeviceName.TextAligemet = System.Windows.Forms.HorizontalAlignment.Left;
      this.txtDeviceName.TextWasChanged = false;
      // 
      // kLabel2
      // 
      this.kLabel2.BackColor = System.Drawing.Color.White;
      this.kLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.kLabel2.ForeColor = System.Drawing.Color.Black;
      this.kLabel2.LabelText = "Name:";
      this.kLabel2.Location = new System.Drawing.Point(7, 6);
      this.kLabel2.Name = "kLabel2";
      this.kLabel2.Size = new System.Drawing.Size(141, 18);
      this.kLabel2.TabIndex = 52;
      this.kLabel2.Vertical = false;
      // 
      // panelMessage
      // 
      this.panelMessage.BackColor = System.Drawing.Color.Transparent;
      this.panelMessage.Controls.Add(this.richTextBox1);
      this.panelMessage.Controls.Add(this.btnRemove);
      this.panelMessage.Location = new System.Drawing.Point(264, 32);
      this.panelMessage.Name = "panelMessage";
      this.panelMessage.Size = new System.Drawing.Size(527, 500);
      this.panelMessage.TabIndex = 22;
      // 
      // richTextBox1
      // 
      this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.richTextBox1.BackColor = System.Drawing.Color.White;
      this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Arrow;
      this.richTextBox1.Location = new System.Drawing.Point(220, 225);
      this.richTextBox1.Multiline = false;
      this.richTextBox1.Name = "richTextBox1";
      this.richTextBox1.ReadOnly = true;
      this.richTextBox1.Size = new System.Drawing.Size(112, 24);
      this.richTextBox1.TabIndex = 7;
      this.richTextBox1.Text = "Some message here...";
      this.richTextBox1.WordWrap = false;
      this.richTextBox1.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.richTextBox1_ContentsResized);
      // 
      // btnRemove
      // 
      this.btnRemove.ActualColor = System.Drawing.Color.FromArgb(148, 149, 153);
      this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.btnRemove.BackColor = System.Drawing.Color.White;
      this.btnRemove.ButtonBorderColor = System.Drawing.Color.White;
      this.btnRemove.ButtonEnabled = true;
      this.btnRemove.ButtonText = "Remove from list";
      this.btnRemove.DisabledImage = null;
      this.btnRemove.DrawImage = false;
      this.btnRemove.FontSize = 9;
      this.btnRemove.Image = null;
      this.btnRemove.ImagePosition = new System.Drawing.Point(0, 0);
      this.btnRemove.Location = new System.Drawing.Point(211, 255);
      this.btnRemove.Name = "btnRemove";
      this.btnRemove.OverImage = null;
      this.btnRemove.Seleceted = false;
      this.btnRemove.SelecetedImage = null;
      this.btnRemove.SelectOnClick = false;
      this.btnRemove.Size = new System.Drawing.Size(132, 24);
      this.btnRemove.TabIndex = 6;
      this.btnRemove.TextHorizontalAnlignment = System.Drawing.StringAlignment.Center;
      this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
      // 
      // btnSearchDevices
      // 
      this.btnSearchDevices.ActualColor = System.Drawing.Color.FromArgb(148, 149, 153);
      this.btnSearchDevices.BackColor = System.Drawing.Color.White;
      this.btnSearchDevices.ButtonBorderColor = System.Drawing.Color.White;
      this.btnSearchDevices.ButtonEnabled = true;
      this.btnSearchDevices.ButtonText = "";
      this.btnSearchDevices.DisabledImage = null;
      this.btnSearchDevices.DrawImage = true;
      this.btnSearchDevices.FontSize = 9;
      this.btnSearchDevices.Image = global::FC10Eth_Control_Application.Properties.Resources.searchIconSmall;
      this.btnSearchDevices.ImagePosition = new System.Drawing.Point(5, 5);
      this.btnSearchDevices.Location = new System.Drawing.Point(7, 8);
      this.btnSearchDevices.Name = "btnSearchDevices";
      this.btnSearchDevices.OverImage = null;
      this.btnSearchDevices.Seleceted = false;
      this.btnSearchDevices.SelecetedImage = null;
      this.btnSearchDevices.SelectOnClick = false;
      this.btnSearchDevices.Size = new System.Drawing.Size(24, 24);
      this.btnSearchDevices.TabIndex = 20;
      this.btnSearchDevices.TextHorizontalAnlignment = System.Drawing.StringAlignment.Far;
      this.btnSearchDevices.Click += new System.EventHandler(this.btnSearchForDevices_Click);
      // 
      // btnUploadToDevice
      // 
      this.btnUploadToDevice.ActualColor = System.Drawing.Color.FromArgb(148, 149, 153);
      this.btnUploadToDevice.BackColor = System.Drawing.Color.White;
      this.btnUploadToDevice.ButtonBorderColor = System.Drawing.Color.White;
      this.btnUploadToDevice.ButtonEnabled = true;
      this.btnUploadToDevice.ButtonText = "   Upload To Device";
      this.btnUploadToDevice.DisabledImage = null;
      this.btnUploadToDevice.DrawImage = true;
      this.btnUploadToDevice.FontSize = 9;
      this.btnUploadToDevice.Image = global::FC10Eth_Control_Application.Properties.Resources.updateIcon;
      this.btnUploadToDevice.ImagePosition = new System.Drawing.Point(5, 5);
      this.btnUploadToDevice.Location = new System.Drawing.Point(646, 8);
      this.btnUploadToDevice.Name = "btnUploadToDevice";
      this.btnUploadToDevice.OverImage = null;
      this.btnUploadToDevice.Seleceted = false;
      this.btnUploadToDevice.SelecetedImage = null;
      this.btnUploadToDevice.SelectOnClick = false;
      this.btnUploadToDevice.Size = new System.Drawing.Size(132, 24);
      this.btnUploadToDevice.TabIndex = 19;
      this.btnUploadToDevice.TextHorizontalAnlignment = System.Drawing.StringAlignment.Far;
      this.btnUploadToDevice.Click += new System.EventHandler(this.uploadToDeviceMenuItem_Click);
      // 
      // panelNothingFound
      // 
      this.panelNothingFound.Controls.Add(this.lblSettingsLink);
      this.panelNothingFound.Controls.Add(this.label1);
      this.panelNothingFound.Controls.Add(this.kPushLabelList1);
      this.panelNothingFound.Location = new System.Drawing.Point(3, 32);
      this.panelNothingFound.Name = "panelNothingFound";
      this.panelNothingFound.Size = new System.Drawing.Size(252, 500);
      this.panelNothingFound.TabIndex = 23;
      // 
      // lblSettingsLink
      // 
      this.lblSettingsLink.AutoSize = true;
      this.lblSettingsLink.Cursor = System.Windows.Forms.Cursors.Hand;
      this.lblSettingsLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.lblSettingsLink.ForeColor = System.Drawing.Color.Blue;
      this.lblSettingsLink.Location = new System.Drawing.Point(124, 281);
      this.lblSettingsLink.Name = "lblSettingsLink";
      this.lblSettingsLink.Size = new System.Drawing.Size(32, 13);
      this.lblSettingsLink.TabIndex = 92;
      this.lblSettingsLink.Text = "here";
      this.lblSettingsLink.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblSettingsLink.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.label1.Location = new System.Drawing.Point(40, 203);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(174, 91);
      this.label1.TabIndex = 91;
      this.label1.Text = "No devices were found.\r\nA device may not be found if \r\nyou have more than\r\none network interface.\r\n\r\nTo select a specific interface\r\nclick here:";
      this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // kPushLabelList1
      // 
      this.kPushLabelList1.BackColor = System.Drawing.Color.Transparent;
      this.kPushLabelList1.Location = new System.Drawing.Point(3, 2);
      this.kPushLabelList1.Name = "kPushLabelList1";
      this.kPushLabelList1.Size = new System.Drawing.Size(226, 29);
      this.kPushLabelList1.TabIndex = 2;
      // 
      // panelDevicesList
      // 
      this.panelDevicesList.Controls.Add(this.lstDevices);
      this.panelDevicesList.Location = new System.Drawing.Point(2, 32);
      this.panelDevicesList.Name = "panelDevicesList";
      this.panelDevicesList.Size = new System.Drawing.Size(252, 500);
      this.panelDevicesList.TabIndex = 17;
      // 
      // lstDevices
      // 
      this.lstDevices.BackColor = System.Drawing.Color.Transparent;
      this.lstDevices.Location = new System.Drawing.Point(3, 2);
      this.lstDevices.Name = "lstDevices";
      this.lstDevices.Size = new System.Drawing.Size(226, 29);
      this.lstDevices.TabIndex = 2;
      this.lstDevices.selectedClick += new KMain.KControls.KPushLabelList.selectedClickHandler(this.lblListDevices_selectedClick);
      // 
      // FrmMain
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(800, 600);
      this.Controls.Add(this.kMenuStrip1);
      this.Controls.Add(this.panelNormalScreen);
      this.Controls.Add(this.panelSearchDevices);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(800, 600);
      this.MinimumSize = new System.Drawing.Size(800, 600);
      this.Name = "FrmMain";
      this.Resizable = false;
      this.ShowMaximize = false;
      this.Text = "TELVILOR FC-10ETH MANAGER";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmMain_FormClosed);
      this.Load += new System.EventHandler(this.FrmMain_Load);
      this.Controls.SetChildIndex(this.panelSearchDevices, 0);
      this.Controls.SetChildIndex(this.panelNormalScreen, 0);
      this.Controls.SetChildIndex(this.kMenuStrip1, 0);
      this.kMenuStrip1.ResumeLayout(false);
      this.kMenuStrip1.PerformLayout();
      this.panelSearchDevices.ResumeLayout(false);
      this.panelNormalScreen.ResumeLayout(false);
      this.panelMainScreen.ResumeLayout(false);
      this.panelCommonSettings.ResumeLayout(false);
      this.panelActiveMode.ResumeLayout(false);
      this.panelActiveMode.PerformLayout();
      this.panelDeviceName.ResumeLayout(false);
      this.panelMessage.ResumeLayout(false);
      this.panelNothingFound.ResumeLayout(false);
      this.panelNothingFound.PerformLayout();
      this.panelDevicesList.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

    private KMain.KControls.KMenuStrip kMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem menuItemSearchDevices;
    private System.Windows.Forms.ToolStripMenuItem menuItemUploadConfiguration;
    private System.Windows.Forms.ToolStripMenuItem menuItemAbout;
    private System.Windows.Forms.Panel panelSearchDevices;
    private KMain.KControls.KButton btnSearchForDevices;
    private System.Windows.Forms.Panel panelNormalScreen;
    private System.Windows.Forms.Panel panelDevicesList;
    private KMain.KControls.KPushLabelList lstDevices;
    private System.Windows.Forms.Panel panelMainScreen;
    private KMain.KControls.KLine kLine1;
    private System.Windows.Forms.Panel panelCommonSettings;
    private KMain.KControls.KLabel lblMACaddress;
    private KMain.KControls.KLabel kLabel3;
    private KMain.KControls.KLabel kLabel4;
    private KMain.KControls.KLabel kLabel5;
    private KMain.KControls.KEditIp txtGateway;
    private KMain.KControls.KLabel kLabel6;
    private KMain.KControls.KEditIp txtSubnet;
    private KMain.KControls.KLabel kLabel7;
    private KMain.KControls.KEditIp txtIP;
    private KMain.KControls.KLabel lblFirmwareVer;
    private KMain.KControls.KLabel kLabel23;
    private KMain.KControls.KLabel kLabel10;
    private KMain.KControls.KCombo cmbPeerParity2;
    private KMain.KControls.KLabel kLabel11;
    private KMain.KControls.KCombo cmbPeerSpeed2;
    private KMain.KControls.KLabel kLabel12;
    private KMain.KControls.KEdit txtPeerPort2;
    private KMain.KControls.KLabel kLabel13;
    private KMain.KControls.KLabel kLabel20;
    private KMain.KControls.KLabel kLabel14;
    private KMain.KControls.KLabel kLabel21;
    private KMain.KControls.KLabel kLabel15;
    private KMain.KControls.KLabel kLabel22;
    private KMain.KControls.KEdit txtPeerPort1;
    private KMain.KControls.KCombo cmbPeerParity1;
    private KMain.KControls.KCombo cmbPeerSpeed1;
    private System.Windows.Forms.Panel panelActiveMode;
    private System.Windows.Forms.CheckBox chkActiveMode2;
    private System.Windows.Forms.CheckBox chkActiveMode1;
    private KMain.KControls.KLabel kLabel16;
    private KMain.KControls.KLabel kLabel17;
    private KMain.KControls.KEdit txtPeerDestPort1;
    private KMain.KControls.KEditIp txtPeerDestIP1;
    private KMain.KControls.KLabel kLabel19;
    private KMain.KControls.KLabel kLabel18;
    private KMain.KControls.KEditIp txtPeerDestIP2;
    private KMain.KControls.KEdit txtPeerDestPort2;
    private KMain.KControls.KLabel kLabel1;
    private System.Windows.Forms.Panel panelDeviceName;
    private KMain.KControls.KEdit txtDeviceName;
    private KMain.KControls.KLabel kLabel2;
    private KMain.KControls.KButton btnUploadToDevice;
    private KMain.KControls.KButton btnSearchDevices;
    private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
    private System.Windows.Forms.Panel panelMessage;
    private System.Windows.Forms.RichTextBox richTextBox1;
    private KMain.KControls.KButton btnRemove;
    private System.Windows.Forms.Panel panelNothingFound;
    private System.Windows.Forms.Label label1;
    private KMain.KControls.KPushLabelList kPushLabelList1;
    private System.Windows.Forms.Label lblSettingsLink;
  }
}
