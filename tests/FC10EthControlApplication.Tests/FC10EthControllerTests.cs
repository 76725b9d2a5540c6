using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using FC10Eth_Control_Application.Controller;
using Xunit;

namespace FC10EthControlApplication.Tests
{
    // Search and upload through FC10EthController as FrmMain joins it, against the unit stand-in.
    static class Jobs
    {
        /// <summary>
        /// Subscribes to devicesSearchEnded, starts the search and waits up to 10 seconds. It
        /// copies the reported dictionary into a new one, then unsubscribes so that a later search
        /// in the same test does not fire this handler again.
        /// </summary>
        public static Dictionary<string, DeviceInfo> Search(FC10EthController controller)
        {
            Dictionary<string, DeviceInfo> found = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            FC10EthController.devicesSearchEndedHandler handler = d => { found = new Dictionary<string, DeviceInfo>(d); done.Set(); };
            controller.devicesSearchEnded += handler;
            controller.SearchDevice();
            Assert.True(done.Wait(10000), "search did not end");
            controller.devicesSearchEnded -= handler;
            return found;
        }

        /// <summary>
        /// Each deviceUpdateEnded event adds its new DeviceInfo and status to the collection.
        /// TryTake waits up to 15 seconds for the first one, and result is the info the event
        /// reports, for example carrying the moved address.
        /// </summary>
        public static FC10EthCommBase.DEVICE_UPDATE_STATUS Upload(FC10EthController controller, DeviceInfo old, DeviceInfo changed, out DeviceInfo result)
        {
            BlockingCollection<Tuple<DeviceInfo, FC10EthCommBase.DEVICE_UPDATE_STATUS>> ended = new BlockingCollection<Tuple<DeviceInfo, FC10EthCommBase.DEVICE_UPDATE_STATUS>>();
            FC10EthController.deviceUpdateEndedHandler handler = (o, n, status) => ended.Add(Tuple.Create(n, status));
            controller.deviceUpdateEnded += handler;
            controller.UpdateDeviceConfigurations(old, changed);
            Assert.True(ended.TryTake(out var end, 15000), "upload did not end");
            controller.deviceUpdateEnded -= handler;
            result = end.Item1;
            return end.Item2;
        }
    }

    [Collection("FC-10ETH")]
    public class SearchTests : IClassFixture<Units>
    {
        [Fact]
        public void FindsUnitsOfBothGenerationsWithTheirSettings()
        {
            FC10EthController controller = new FC10EthController("127.0.0.1");
            Dictionary<string, DeviceInfo> found = Jobs.Search(controller);
            controller.CloseAllConnections();

            // The keys are sorted so that the order in which units answer does not matter. Four
            // units are expected, of both generations.
            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3", "127.0.0.4", "127.0.0.5" }, found.Keys.OrderBy(k => k));
            DeviceInfo v1 = found["127.0.0.2"];
            Assert.Equal(DeviceType.FC10ETH_OLD, v1.DeviceType);
            Assert.Equal("FC-10ETH", v1.Name);
            Assert.Equal("00:1D:56:00:00:01", v1.MAC);
            Assert.Equal("1.12", v1.FirmwareVer);
            Assert.Equal(new object[] { 4001, 9600, 8, "Even", 1 }, new object[] { v1.Port1.PortNumber, v1.Port1.Speed, v1.Port1.Databits, v1.Port1.Parity, v1.Port1.Stopbit });
            DeviceInfo v2 = found["127.0.0.4"];
            Assert.Equal(DeviceType.FC10ETH_NEW, v2.DeviceType);
            Assert.Equal("Room4", v2.Name);
            Assert.Equal("00:1D:56:00:00:04", v2.MAC);
            Assert.Equal("255.0.0.0", v2.Subnet.ToString());
            Assert.Equal(new object[] { 5001, 19200, 7, "Odd", 2 }, new object[] { v2.Port2.PortNumber, v2.Port2.Speed, v2.Port2.Databits, v2.Port2.Parity, v2.Port2.Stopbit });
        }

        [Fact]
        public void FindsNothingWhereNoUnitAnswers()
        {
            FC10EthController controller = new FC10EthController("127.0.0.99");
            Assert.Empty(Jobs.Search(controller));
            controller.CloseAllConnections();
        }
    }

    [Collection("FC-10ETH")]
    public class UploadTests : IClassFixture<Units>
    {
        private readonly Units units;

        public UploadTests(Units units)
        {
            this.units = units;
        }

        [Fact]
        public void ChangedSettingsReachUnitsOfBothGenerationsAndANewAddressMovesThem()
        {
            FC10EthController controller = new FC10EthController("127.0.0.1");
            Dictionary<string, DeviceInfo> found = Jobs.Search(controller);

            DeviceInfo v2 = found["127.0.0.4"];
            DeviceInfo v2New = v2;
            v2New.Name = "Lobby";
            v2New.Port1.PortNumber = 6000;
            v2New.Port2.Parity = "Mark";
            // A v2 upload that keeps the address is expected to end with plain OK.
            Assert.Equal(FC10EthCommBase.DEVICE_UPDATE_STATUS.OK, Jobs.Upload(controller, v2, v2New, out _));

            DeviceInfo v1 = found["127.0.0.3"];
            DeviceInfo v1New = v1;
            v1New.IP = IPAddress.Parse("127.0.0.12");
            v1New.Port2.Speed = 57600;
            // A new IP on a v1 unit is expected to end with OK_IP_CHANGED, and the reported info
            // must already carry 127.0.0.12.
            Assert.Equal(FC10EthCommBase.DEVICE_UPDATE_STATUS.OK_IP_CHANGED, Jobs.Upload(controller, v1, v1New, out DeviceInfo moved));
            Assert.Equal("127.0.0.12", moved.IP.ToString());

            // A fresh search confirms two things: the moved unit answers only at its new address,
            // and the settings changed on both units stayed in effect.
            found = Jobs.Search(controller);
            controller.CloseAllConnections();
            Assert.DoesNotContain("127.0.0.3", found.Keys);
            Assert.Equal(57600, found["127.0.0.12"].Port2.Speed);
            Assert.Equal("Lobby", found["127.0.0.4"].Name);
            Assert.Equal(6000, found["127.0.0.4"].Port1.PortNumber);
            Assert.Equal("Mark", found["127.0.0.4"].Port2.Parity);
        }

        [Fact]
        public void UploadToAUnitThatDoesNotAnswerFails()
        {
            FC10EthController controller = new FC10EthController("127.0.0.1");
            Dictionary<string, DeviceInfo> found = Jobs.Search(controller);
            // One unit of each generation is silenced, and an upload to each must end with ERROR
            // rather than waiting past the 15 second limit of Jobs.Upload.
            units.Say("stop 127.0.0.2");
            units.Say("stop 127.0.0.5");
            try
            {
                foreach (string ip in new[] { "127.0.0.2", "127.0.0.5" })
                {
                    DeviceInfo changed = found[ip];
                    changed.Port1.PortNumber = 7000;
                    Assert.Equal(FC10EthCommBase.DEVICE_UPDATE_STATUS.ERROR, Jobs.Upload(controller, found[ip], changed, out _));
                }
            }
            finally
            {
                controller.CloseAllConnections();
                units.Say("start 127.0.0.2");
                units.Say("start 127.0.0.5");
            }
        }
    }

    [Collection("FC-10ETH")]
    public class DeviceInfoTests : IClassFixture<Units>
    {
        private readonly Units units;

        public DeviceInfoTests(Units units)
        {
            this.units = units;
        }

        [Fact]
        public void InfoAskedAgainComesFromTheUnitAskedAndKeepsItListedOnce()
        {
            FC10EthController controller = new FC10EthController("127.0.0.1");
            Jobs.Search(controller);
            Thread.Sleep(300);
            units.Say("stop 127.0.0.3");
            try
            {
                // Asks again for a v2 unit that the search already listed. The end of the test
                // checks that this does not add it a second time.
                controller.GetDeviceInfoFromIP("127.0.0.4");
                // The generation handlers are read from the controller's fields by name through
                // UiThread.Field, so renaming those fields breaks this test.
                FC10EthCommOld v1 = UiThread.Field<FC10EthCommOld>(controller, "oldDevicesController");
                System.Threading.Tasks.Task<DeviceInfo?> silent = System.Threading.Tasks.Task.Run(() => v1.GetDeviceInfo("127.0.0.3"));
                Thread.Sleep(300);
                v1.RequestDeviceInfo("127.0.0.2");
                Assert.Null(silent.Result);

                List<string> v2Units = UiThread.Field<List<string>>(UiThread.Field<FC10EthCommNew>(controller, "newDevicesController"), "FC10EthIPaddresses");
                Assert.Equal(1, v2Units.Count(ip => ip == "127.0.0.4"));
            }
            finally
            {
                controller.CloseAllConnections();
                units.Say("start 127.0.0.3");
            }
        }
    }

    [Collection("FC-10ETH")]
    public class DeviceSensorTests : IClassFixture<Units>
    {
        private readonly Units units;

        public DeviceSensorTests(Units units)
        {
            this.units = units;
        }

        [Fact]
        public void UnitsThatStopAnsweringAreReportedAndAgainWhenTheyAnswer()
        {
            ConnectionsManager manager = new ConnectionsManager();
            manager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.P3K, "127.0.0.4", (s, e) => { });
            manager.AddNewConnection(ConnectionsManager.CONNECTION_TYPE.RAW, "127.0.0.2", (s, e) => { });
            DeviceSensor sensor = new DeviceSensor(300, 1000);
            ConcurrentQueue<string> events = new ConcurrentQueue<string>();
            sensor.deviceNotResponding += (ip, c) => events.Enqueue("silent " + ip);
            sensor.deviceRespondingAgain += (ip, c) => events.Enqueue("again " + ip);
            sensor.StartSensing(new Dictionary<string, SydaLia.Connections.Connection> { { "127.0.0.4", manager.GetConnectionByIP("127.0.0.4") } }, "#\r");
            sensor.AddIP("127.0.0.2", manager.GetConnectionByIP("127.0.0.2"), "rda \0\0");
            try
            {
                Thread.Sleep(1500);
                // While both units answer, no event may arrive in 1.5 seconds.
                Assert.Empty(events);

                units.Say("stop 127.0.0.4");
                units.Say("stop 127.0.0.2");
                Thread.Sleep(2500);
                // Exactly one silent event per unit is expected, with no repeats, within 2.5
                // seconds. Sorting removes the order between the two units.
                Assert.Equal(new[] { "silent 127.0.0.2", "silent 127.0.0.4" }, events.OrderBy(e => e));

                units.Say("start 127.0.0.4");
                units.Say("start 127.0.0.2");
                Thread.Sleep(1500);
                // Skip(2) sets the two silent events aside. Exactly one again event per unit must
                // follow once both units answer.
                Assert.Equal(new[] { "again 127.0.0.2", "again 127.0.0.4" }, events.Skip(2).OrderBy(e => e));
            }
            finally
            {
                // Runs even when an assert failed, so sensing stops, the connections close and
                // both units answer again for later tests.
                sensor.StopSensing();
                manager.CloseAllConnections();
                units.Say("start 127.0.0.4");
                units.Say("start 127.0.0.2");
            }
        }
    }
}
