using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using KMain.KControls;
using FC10Eth_Control_Application.Controller;

namespace FC10Eth_Control_Application
{
    public partial class SettingsDlg : KMain.KDialog
    {
        /// <summary>
        /// Only interfaces kept by the filter in SettingsDlg_Load are keys here, and both
        /// dictionaries always get the same keys.
        /// </summary>
        private Dictionary<string, NetworkInterface> nameToInterfaceDict = new Dictionary<string,NetworkInterface>();
        /// <summary>
        /// Maps each listed interface name to the first IPv4 address it passed the filter with.
        /// This string is what gets saved, not the name.
        /// </summary>
        private Dictionary<string, string> nameToIP4Dict = new Dictionary<string,string>();

        public SettingsDlg()
        {
            InitializeComponent();
        }

        // -------------------------------------------------------------------
        // Button SET 
        // -------------------------------------------------------------------
        private void btnSet_Click(object sender, EventArgs e)
        {
            string ipAddress;

            // Any combo text that is not a listed interface name, "Auto" included, is saved as
            // "Auto".
            if (!nameToIP4Dict.TryGetValue(kComboNetworkInterfaces.getText(), out ipAddress))
            {
                ipAddress = "Auto";
            }

            //JIRA-24155 - FC10 Ethernet Control App: Network interface details field must changed dinamically according to configuration changes.
            Properties.Settings.Default.networkCardAddress = ipAddress;

            Properties.Settings.Default.broadcastAddress = this.txtBroadcastAddress.EditText;

            // Both values are written to user settings before saving, so cancelling leaves the
            // stored settings untouched.
            Properties.Settings.Default.Save();

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        // -------------------------------------------------------------------
        // Button CANCEL 
        // -------------------------------------------------------------------
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void SettingsDlg_Load(object sender, EventArgs e)
        {
            this.txtBroadcastAddress.EditText = Properties.Settings.Default.broadcastAddress;

            // Create network interface list with only relevant interfaces.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Interfaces with no unicast address are skipped and never appear in the combo.
                UnicastIPAddressInformationCollection addrs = ni.GetIPProperties().UnicastAddresses;

                if (addrs.Count < 1)
                {
                    continue;
                }

                foreach (IPAddressInformation info in addrs)
                {
                    //JIRA-24155 - FC10 Ethernet Control App: Network interface details field must represent relevant interfaces only (with IP address, not loopback interfaces, and is permanent).
                    if ((!IPAddress.IsLoopback(info.Address)) && (info.Address.AddressFamily == AddressFamily.InterNetwork) && (ni.OperationalStatus == OperationalStatus.Up))
                    {
                        // Only the first qualifying address of each interface is kept; the break
                        // stops later addresses from overwriting it.
                        nameToIP4Dict[ni.Name] = info.Address.ToString();
                        nameToInterfaceDict[ni.Name] = ni;
                        break;
                    }
                }
            }

            //JIRA-24155 - FC10 Ethernet Control App: The first item in Network Card add as “Auto”  instead of “Select an Item”
            kComboNetworkInterfaces.Items.Add("Auto");

            // Stays "Auto" when no listed interface still has the saved address, for example after
            // the address changed.
            string selItem = "Auto";

            foreach (KeyValuePair<string, string> kvp in nameToIP4Dict)
            {
                kComboNetworkInterfaces.Items.Add(kvp.Key);

                //JIRA-24155 - FC10 Ethernet Control App: Power user can't see what network card is selected once he opens details page
                if (Properties.Settings.Default.networkCardAddress == kvp.Value)
                {
                    // If two interfaces report the saved address, the one enumerated last is
                    // selected.
                    selItem = kvp.Key;
                }
            }

            kComboNetworkInterfaces.setText(selItem);

            //JIRA-24155 - FC10 Ethernet Control App: Description tab is empty until network card is changed manually
            this.kComboNetworkInterfaces_SelectionChanged(null, selItem);
        }

        // -------------------------------------------------------------------
        // Reset settings button 
        // -------------------------------------------------------------------
        private void btnResetSettings_Click(object sender, EventArgs e)
        {
            this.txtBroadcastAddress.EditText = "255.255.255.255";

            this.kComboNetworkInterfaces.setText("Auto");

            //JIRA-24155 - FC10 Ethernet Control App: Description tab is not being reset after “Reset settings” is clicked in the settings dialog
            this.kComboNetworkInterfaces_SelectionChanged(null, "Auto");
        }

        private void kComboNetworkInterfaces_SelectionChanged(object sender, string itemText)
        {
            // Any other text must be a key of both dictionaries, since the indexers throw for
            // unknown names.
            if ((itemText != "Auto") && (!String.IsNullOrEmpty(itemText)))
            {
                NetworkInterface ni = nameToInterfaceDict[itemText];
                string ipAddr = nameToIP4Dict[itemText];
                fillDescription(ni.Description, ipAddr, getMASK(ipAddr, ni), false);
            }
            else
            {
                fillDescription(null, null, null, true);
            }
        }

        /// <summary>
        /// Returns the IPv4 mask of the interface address equal to ipAddr. Returns "" if that
        /// address is no longer on the interface.
        /// </summary>
        private string getMASK(string ipAddr, NetworkInterface inf)
        {
            foreach (UnicastIPAddressInformation info in inf.GetIPProperties().UnicastAddresses)
            {
                if ((info.Address.AddressFamily == AddressFamily.InterNetwork) && (ipAddr.Equals(info.Address.ToString())))
                {
                    return info.IPv4Mask.ToString();
                }
            }
            return "";
        }

        private void fillDescription(string description, string ipAddr, string mask, bool autoMode)
        {
            // Clearing first also drops the bold formatting left from the previous selection.
            this.richTextBoxDescription.Clear();

            if (!autoMode)
            {
                this.richTextBoxDescription.Text = "Description: " + description + Environment.NewLine + "IP: " + ipAddr + Environment.NewLine + "Subnet: " + mask;

                // The select offsets are built from the same strings as the text above. Any change
                // to the labels or their order must be made in both places.
                this.richTextBoxDescription.Select(0, "Description: ".Length);
                this.richTextBoxDescription.SelectionFont = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Bold);

                this.richTextBoxDescription.Select(("Description: " + description).Length, "IP: ".Length);
                this.richTextBoxDescription.SelectionFont = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Bold);

                this.richTextBoxDescription.Select(("Description: " + description + Environment.NewLine + "IP: " + ipAddr).Length, "Subnet: ".Length);
                this.richTextBoxDescription.SelectionFont = new System.Drawing.Font("Arial", 8, System.Drawing.FontStyle.Bold);
            }
            else
            {
                this.richTextBoxDescription.Text = "Windows will choose preferred interface automatically.";
            }
            this.richTextBoxDescription.Refresh();
        }
    }
}
