/*
 * Drives the main window end to end against units answered by a separate FC10EthDevice process on
 * loopback addresses, reading and invoking the form's private fields and handlers by reflection
 * through UiThread. MainWindow.SearchedForm is the shared setup: it points the controller's
 * broadcast at one address, clicks search and waits until the device list replaces the search
 * button, so each of its callers starts from a searched window. Test classes take their units from
 * an xUnit class fixture whose process lives for the whole class. The shared FC-10ETH collection
 * makes the classes run one after another rather than in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using FC10Eth_Control_Application;
using FC10Eth_Control_Application.Controller;
using KMain;
using KMain.KControls;
using Xunit;

namespace FC10EthControlApplication.Tests
{
    // The unit jobs of the main window, its controller searching on 127.0.0.1.
    static class MainWindow
    {
        /// <summary>
        /// The broadcast address is set before Show and the click, so the search goes only to the
        /// given address. The wait ends when the normal panel shows and the search button hides.
        /// The extra 300 ms pump lets late answers and status updates reach the form before callers
        /// assert.
        /// </summary>
        public static FrmMain SearchedForm(string broadcastAddress = "127.0.0.1")
        {
            FrmMain form = new FrmMain();
            Controller(form).BroadcastIP = broadcastAddress;
            form.Show();
            UiThread.Field<KButton>(form, "btnSearchForDevices").PerformClick();
            UiThread.PumpUntil(() => UiThread.Field<Panel>(form, "panelNormalScreen").Visible
                && !UiThread.Field<KButton>(form, "btnSearchForDevices").Visible);
            UiThread.Pump(300);
            return form;
        }

        public static FC10EthController Controller(FrmMain form)
        {
            // The form's private controller, which tests use both to set BroadcastIP and to call
            // directly.
            return UiThread.Field<FC10EthController>(form, "_FC10EthController");
        }

        public static Dictionary<string, DeviceInfo> Devices(FrmMain form)
        {
            return UiThread.Field<Dictionary<string, DeviceInfo>>(form, "foundDevices");
        }

        public static void Select(FrmMain form, string ip)
        {
            // Selection goes through the same handler a list click uses, with the row index looked
            // up in the form's IP-to-row map; an address not in the map throws
            // KeyNotFoundException.
            int index = UiThread.Field<Dictionary<string, int>>(form, "ipToListIndex")[ip];
            UiThread.Call(form, "lblListDevices_selectedClick", null, index);
        }

        public static List<SydaLia.Connections.Connection> Connections(FrmMain form)
        {
            FC10EthController controller = Controller(form);
            // Gathers the connections of both inner controllers' connection managers into one
            // list, so a count covers every found unit whichever controller owns it.
            return new[] { "oldDevicesController", "newDevicesController" }
                .Select(name => UiThread.Field<ConnectionsManager>(UiThread.Field<object>(controller, name), "connManager"))
                .SelectMany(manager => manager.GetAllConnections().Values).ToList();
        }
    }

    [Collection("FC-10ETH")]
    public class FrmMainDeviceTests : IClassFixture<Units>
    {
        /// <summary>
        /// An edit made on one unit must survive switching away and back, while the unit switched
        /// to shows its own values from the fixture arguments.
        /// </summary>
        [Fact]
        public void SelectingAnotherUnitShowsItsSettingsAndCurrentStatusAndKeepsTheEditsOfTheOneBefore()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = MainWindow.SearchedForm())
                {
                    Assert.Equal(4, MainWindow.Devices(form).Count);
                    KEdit port1 = UiThread.Field<KEdit>(form, "txtPeerPort1");
                    MainWindow.Select(form, "127.0.0.2");
                    Assert.Equal("4001", port1.EditText);
                    Assert.True(UiThread.Field<Panel>(form, "panelActiveMode").Visible);
                    port1.EditText = "4321";

                    MainWindow.Select(form, "127.0.0.4");
                    Assert.Equal("Room4", UiThread.Field<KEdit>(form, "txtDeviceName").EditText);
                    Assert.True(UiThread.Field<Panel>(form, "panelDeviceName").Visible);
                    Assert.Equal("5000", port1.EditText);
                    // The status-change handler is called directly, as the controller's event
                    // would call it. The test then pumps until the stored DeviceInfo holds
                    // NOT_RESPONDING, so the next selection reads the new status.
                    UiThread.Call(form, "_FC10EthController_deviceStatusChanged", "127.0.0.2", Status.NOT_RESPONDING);
                    UiThread.PumpUntil(() => MainWindow.Devices(form)["127.0.0.2"].DeviceStatus == Status.NOT_RESPONDING);

                    MainWindow.Select(form, "127.0.0.2");
                    // The edited 4321 comes back instead of the unit's 4001, and the new status
                    // shows as a message.
                    Assert.Equal("4321", port1.EditText);
                    Assert.Contains("No respose from device", UiThread.Field<RichTextBox>(form, "richTextBox1").Text);
                    Assert.True(UiThread.Field<Panel>(form, "panelMessage").Visible);
                }
            });
        }

        /// <summary>
        /// The range check runs when the field loses focus. 65536 is one past the largest port, so
        /// a dialog opens and the field goes back to its earlier 5001.
        /// </summary>
        [Fact]
        public void APortOutsideItsRangeIsRefusedAndGetsItsValueBack()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = MainWindow.SearchedForm())
                {
                    MainWindow.Select(form, "127.0.0.4");
                    KEdit port2 = UiThread.Field<KEdit>(form, "txtPeerPort2");
                    string shown = null;
                    // Registered before the edit because the dialog is modal: its own message loop
                    // runs the timer that reads and closes it.
                    UiThread.WhenOpen<ConfirmDialog>(dialog =>
                    {
                        shown = string.Join("\n", dialog.Controls.OfType<Label>().Select(l => l.Text));
                        dialog.Close();
                    });
                    port2.EditText = "65536";
                    port2.Focus();
                    UiThread.Field<KEdit>(form, "txtDeviceName").Focus();
                    UiThread.PumpUntil(() => shown != null);
                    Assert.Contains("Invalid port number", shown);
                    Assert.Equal("5001", port2.EditText);
                }
            });
        }

        [Fact]
        public void AnAddressThatIsNoneIsRefusedOnSwitchingAndUploadingAndTheUnitStaysSelected()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = MainWindow.SearchedForm())
                {
                    MainWindow.Select(form, "127.0.0.4");
                    KEdit ip = UiThread.Field<KEdit>(form, "txtIP");
                    ip.EditText = "300.0.0.4";
                    List<string> shown = new List<string>();
                    UiThread.WhenOpen<ConfirmDialog>(dialog =>
                    {
                        shown.Add(string.Join("\n", dialog.Controls.OfType<Label>().Select(l => l.Text)));
                        dialog.Close();
                    });
                    // Switching units must be refused with exactly one error dialog. The typed
                    // text must be kept, and the remembered row must still map to 127.0.0.4.
                    MainWindow.Select(form, "127.0.0.2");
                    Assert.Contains("Invalid IP address", shown.Single());
                    Assert.Equal("300.0.0.4", ip.EditText);
                    Assert.Equal("127.0.0.4", UiThread.Field<Dictionary<int, string>>(form, "listIndexToIP")[UiThread.Field<int>(form, "previuslySelectedItem")]);

                    // Upload first asks a question. The handler registers the catcher for the
                    // following error dialog before answering OK, so that dialog is recorded and
                    // closed.
                    UiThread.WhenOpen<ConfirmDialog>(question =>
                    {
                        UiThread.WhenOpen<ConfirmDialog>(dialog =>
                        {
                            shown.Add(string.Join("\n", dialog.Controls.OfType<Label>().Select(l => l.Text)));
                            dialog.Close();
                        });
                        question.DialogResult = DialogResult.OK;
                    });
                    UiThread.Call(form, "uploadToDeviceMenuItem_Click", null, EventArgs.Empty);
                    Assert.Contains("Invalid IP address", shown.Last());
                    // After a refused upload the upload button must be enabled again.
                    Assert.True(UiThread.Field<KButton>(form, "btnUploadToDevice").ButtonEnabled);
                }
            });
        }

        [Fact]
        public void UploadControlsStayOffWhileAnUploadRunsThoughAnotherUnitIsShown()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = MainWindow.SearchedForm())
                {
                    KButton upload = UiThread.Field<KButton>(form, "btnUploadToDevice");
                    ToolStripMenuItem menu = UiThread.Field<ToolStripMenuItem>(form, "menuItemUploadConfiguration");
                    MainWindow.Select(form, "127.0.0.3");
                    UiThread.WhenOpen<ConfirmDialog>(question => question.DialogResult = DialogResult.OK);
                    UiThread.Call(form, "uploadToDeviceMenuItem_Click", null, EventArgs.Empty);

                    MainWindow.Select(form, "127.0.0.2");
                    Assert.False(upload.ButtonEnabled);
                    Assert.False(menu.Enabled);

                    string shown = null;
                    UiThread.WhenOpen<ConfirmDialog>(dialog =>
                    {
                        shown = string.Join("\n", dialog.Controls.OfType<Label>().Select(l => l.Text));
                        dialog.Close();
                    });
                    UiThread.PumpUntil(() => shown != null);
                    Assert.Contains("Setting were uploaded", shown);
                    Assert.True(upload.ButtonEnabled);
                    Assert.True(menu.Enabled);
                }
            });
        }

        /// <summary>
        /// Close must empty both managers and disconnect each of the four connections gathered
        /// beforehand, one per found unit.
        /// </summary>
        [Fact]
        public void ClosingTheWindowClosesAllConnections()
        {
            UiThread.Run(() =>
            {
                FrmMain form = MainWindow.SearchedForm();
                List<SydaLia.Connections.Connection> connections = MainWindow.Connections(form);
                Assert.Equal(4, connections.Count);
                form.Close();
                Assert.Empty(MainWindow.Connections(form));
                Assert.All(connections, c => Assert.False(c.isConnected()));
            });
        }
    }

    /// <summary>
    /// Uses its own fixture, so this class's search meets only the single crowded unit.
    /// </summary>
    [Collection("FC-10ETH")]
    public class FrmMainStatusTests : IClassFixture<FrmMainStatusTests.CrowdedUnit>
    {
        public class CrowdedUnit : StandIn
        {
            public CrowdedUnit() : base("--client-timeout 1 v2:ip=127.0.0.6,clients=1")
            {
            }
        }

        [Fact]
        public void AUnitOverItsClientLimitShowsTheSocketMessageAndCanBeRemoved()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = MainWindow.SearchedForm())
                using (UdpClient other = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    Assert.Equal(new[] { "127.0.0.6" }, MainWindow.Devices(form).Keys);
                    // Waits 1.5 seconds, longer than the client timeout given to the process,
                    // before another socket contacts the unit.
                    UiThread.Pump(1500);
                    byte[] request = Encoding.ASCII.GetBytes("#MODEL?\r");
                    // Another UDP socket sends to port 50000 and must get an answer, which takes
                    // the unit's single client slot.
                    other.Send(request, request.Length, new IPEndPoint(IPAddress.Parse("127.0.0.6"), 50000));
                    IPEndPoint from = null;
                    Assert.Contains("FC-10ETH", Encoding.ASCII.GetString(other.Receive(ref from)));

                    // A fresh info request from the form's controller now meets a full unit. This
                    // must surface as NO_FREE_UDP_SOCKETS with the socket message in the message
                    // panel.
                    MainWindow.Controller(form).GetDeviceInfoFromIP("127.0.0.6");
                    RichTextBox status = UiThread.Field<RichTextBox>(form, "richTextBox1");
                    UiThread.PumpUntil(() => status.Text.Contains("Maximum number of connection excided"));
                    Assert.Equal(Status.NO_FREE_UDP_SOCKETS, MainWindow.Devices(form)["127.0.0.6"].DeviceStatus);
                    Assert.True(UiThread.Field<Panel>(form, "panelMessage").Visible);

                    SydaLia.Connections.Connection connection = MainWindow.Connections(form).Single();
                    // Remove must drop the unit from the found list and close its only connection.
                    UiThread.Field<KButton>(form, "btnRemove").PerformClick();
                    Assert.Empty(MainWindow.Devices(form));
                    Assert.Empty(MainWindow.Connections(form));
                    Assert.False(connection.isConnected());
                }
            });
        }
    }

    [Collection("FC-10ETH")]
    public class FrmMainNothingFoundTests
    {
        [Fact]
        public void WithNoUnitAnsweringTheNothingFoundPanelLeadsToSettings()
        {
            UiThread.Run(() =>
            {
                using (FrmMain form = MainWindow.SearchedForm("127.0.0.99"))
                {
                    UiThread.PumpUntil(() => UiThread.Field<Panel>(form, "panelNothingFound").Visible);
                    bool opened = false;
                    UiThread.WhenOpen<SettingsDlg>(dialog =>
                    {
                        opened = true;
                        dialog.Close();
                    });
                    // The link is a Label, so its protected OnClick is invoked by reflection to
                    // raise Click. The settings dialog is modal and is closed by the timer before
                    // Call returns, which is why opened is already true.
                    UiThread.Call(UiThread.Field<Label>(form, "lblSettingsLink"), "OnClick", EventArgs.Empty);
                    Assert.True(opened);
                }
            });
        }
    }
}
