using System.Linq;
using System.Windows.Forms;
using FC10Eth_Control_Application;
using FC10Eth_Control_Application.Controller;
using KMain;
using KMain.KControls;
using Xunit;
using Settings = FC10Eth_Control_Application.Properties.Settings;

namespace FC10EthControlApplication.Tests
{
    // The program's start, Settings and About, through its own forms.
    [Collection("FC-10ETH")]
    public class FrmMainTests
    {
        /// <summary>
        /// Before any search, the search button must be shown and enabled, the menu must have
        /// exactly three top-level items in this order, and upload must be disabled.
        /// </summary>
        [Fact]
        public void StartsReadyToSearch()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = new FrmMain())
                {
                    form.Show();
                    UiThread.Pump(200);
                    KButton search = UiThread.Field<KButton>(form, "btnSearchForDevices");
                    Assert.True(search.Visible && search.ButtonEnabled);
                    Assert.Contains("Search for devices", search.ButtonText);
                    MenuStrip menu = UiThread.Field<MenuStrip>(form, "kMenuStrip1");
                    Assert.Equal(new[] { "Device", "Settings", "About" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
                    Assert.False(UiThread.Field<ToolStripMenuItem>(form, "menuItemUploadConfiguration").Enabled);
                }
            });
        }

        [Fact]
        public void SettingsResetsThenSetsTheBroadcastAddressForTheRunningSearch()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = new FrmMain())
                {
                    form.Show();
                    UiThread.WhenOpen<SettingsDlg>(dialog =>
                    {
                        KCombo cards = UiThread.Field<KCombo>(dialog, "kComboNetworkInterfaces");
                        KEditIp address = UiThread.Field<KEditIp>(dialog, "txtBroadcastAddress");
                        Assert.Equal("Auto", cards.Items[0]);
                        address.EditText = "10.1.1.1";
                        UiThread.Field<KButton>(dialog, "btnResetSettings").PerformClick();
                        Assert.Equal("255.255.255.255", address.EditText);
                        Assert.Equal("Auto", cards.getText());
                        address.EditText = "127.0.0.1";
                        UiThread.Field<KButton>(dialog, "btnSet").PerformClick();
                    });
                    UiThread.Field<ToolStripMenuItem>(form, "settingsToolStripMenuItem").PerformClick();

                    Assert.Equal("127.0.0.1", Settings.Default.broadcastAddress);
                    Assert.Equal("Auto", Settings.Default.networkCardAddress);
                    Assert.Equal("127.0.0.1", UiThread.Field<FC10EthController>(form, "_FC10EthController").BroadcastIP);

                    UiThread.WhenOpen<SettingsDlg>(dialog =>
                    {
                        Assert.Equal("127.0.0.1", UiThread.Field<KEditIp>(dialog, "txtBroadcastAddress").EditText);
                        UiThread.Field<KEditIp>(dialog, "txtBroadcastAddress").EditText = "10.1.1.1";
                        UiThread.Field<KButton>(dialog, "btnCancel").PerformClick();
                    });
                    UiThread.Field<ToolStripMenuItem>(form, "settingsToolStripMenuItem").PerformClick();
                    Assert.Equal("127.0.0.1", Settings.Default.broadcastAddress);
                }
            });
        }

        [Fact]
        public void AboutShowsNameVersionAndReleaseDate()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = new FrmMain())
                {
                    form.Show();
                    string shown = null;
                    UiThread.WhenOpen<About>(about =>
                    {
                        // All labels are joined into one text, so each assert finds its text
                        // whichever label holds it.
                        shown = string.Join("\n", about.Controls.OfType<Label>().Select(l => l.Text));
                        about.Close();
                    });
                    UiThread.Field<ToolStripMenuItem>(form, "menuItemAbout").PerformClick();
                    Assert.Contains("TELVILOR FC-10ETH MANAGER", shown);
                    Assert.Contains("Version: " + KStyle.K_PORGRAM_VERSION, shown);
                    // Guards the Contains above, which an empty version would pass by matching
                    // only the prefix.
                    Assert.NotEmpty(KStyle.K_PORGRAM_VERSION);
                    Assert.Contains("Release date: " + KStyle.K_PORGRAM_RELEASE_DATE, shown);
                    // The date must have two digits, two digits and four digits separated by
                    // slashes.
                    Assert.Matches(@"\d\d/\d\d/\d{4}", KStyle.K_PORGRAM_RELEASE_DATE);
                }
            });
        }
    }
}
