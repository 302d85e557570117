using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using OpenZWaveDotNet;
using Xunit;

namespace taldaLio.Tests
{
    public class taldaLioTests
    {
        private string tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
        private string openFolder => tempFolder + "zw" + Path.DirectorySeparatorChar;

        // Writes a controller file with one home id, two nodes and three switches; returns its port.
        private string Controller()
        {
            Directory.CreateDirectory(tempFolder);
            string port = tempFolder + "controller.txt";
            File.WriteAllLines(port, new[] { "00ABCDEF", "3 false Lamp", "3 true Fan heater", "7 false Porch" });
            return port;
        }

        private taldaLio Opened(taldaLio z)
        {
            z.Open(openFolder, Controller());
            return z;
        }

        private bool Read(taldaLio z, string searchKey)
        {
            bool value;
            z.manager.GetValueAsBool(z.GetId(searchKey), out value);
            return value;
        }

        [Fact]
        public void Open_CollectsNodesAndValues_RemovesOldTempFolder_AndLogsEachStep()
        {
            string old = openFolder + "stale";
            Directory.CreateDirectory(old);

            taldaLio z = Opened(new taldaLio());

            Assert.True(z.initialized);
            Assert.False(Directory.Exists(old));
            Assert.True(Directory.Exists(openFolder + "data"));
            Assert.Equal(new byte[] { 3, 3, 3, 7, 7 }, z.nodes.ConvertAll(n => n.NodeID));
            Assert.Equal(new string[] { null, "Lamp", "Fan heater", null, "Porch" }, z.nodes.ConvertAll(n => n.Label));
            Assert.All(z.nodes, n => Assert.Equal(0xABCDEFu, n.HomeID));
            Assert.All(z.nodes, n => Assert.Equal(n.ZWaveValueID.GetId().ToString(), n.searchKey));
            Assert.Contains(z.log, l => l.EndsWith("Removed temp folder: " + openFolder));
            Assert.Contains(z.log, l => l.EndsWith("Label: Fan heater"));
            Assert.All(z.log, l => Assert.Matches(new Regex(@"^\d\d/\d\d/\d{4} \d+:\d\d:\d\d - "), l));
        }

        [Fact]
        public void Open_WithEmptyTempFolder_TakesTheDefault()
        {
            taldaLio z = new taldaLio();
            z.Open("", Controller());

            Assert.True(z.initialized);
            Assert.Contains(z.log, l => l.EndsWith("Config folder set: " + Path.GetTempPath() + "taldaLio\\config"));
            Assert.True(Directory.Exists(Path.GetTempPath() + "taldaLio\\config"));
        }

        [Fact]
        public void OnZWNotification_ReachesEachSubscriber()
        {
            List<ZWNotification.Type> first = new List<ZWNotification.Type>();
            List<ZWNotification.Type> second = new List<ZWNotification.Type>();
            taldaLio z = new taldaLio();
            z.OnZWNotification += e => first.Add(e.Zn.GetType());
            z.OnZWNotification += e => second.Add(e.Zn.GetType());

            Opened(z);

            ZWNotification.Type[] expected = { ZWNotification.Type.NodeAdded, ZWNotification.Type.ValueAdded, ZWNotification.Type.ValueAdded,
                ZWNotification.Type.NodeAdded, ZWNotification.Type.ValueAdded, ZWNotification.Type.AllNodesQueried };
            Assert.Equal(expected, first);
            Assert.Equal(expected, second);
        }

        [Fact]
        public void GetId_ToggleSwitchValue_SetSwitchValue_ByKey()
        {
            taldaLio z = Opened(new taldaLio());
            string lamp = z.nodes[1].searchKey;
            string fan = z.nodes[2].searchKey;

            Assert.Same(z.nodes[1].ZWaveValueID, z.GetId(lamp));
            Assert.Null(z.GetId("unknown"));

            z.ToggleSwitchValue(lamp);
            z.ToggleSwitchValue(fan);
            Assert.True(Read(z, lamp));
            Assert.False(Read(z, fan));

            z.SetSwitchValue(lamp, false);
            z.SetSwitchValue(fan, false);
            Assert.False(Read(z, lamp));
            Assert.False(Read(z, fan));

            int logged = z.log.Count;
            z.ToggleSwitchValue("unknown");
            z.SetSwitchValue("unknown", true);
            Assert.False(Read(z, lamp));
            Assert.False(Read(z, fan));
            Assert.Equal(logged, z.log.Count);
        }

        [Fact]
        public void Close_ClearsNodes_LogsAnErrorWithoutThrowing_AndOpenWorksAgain()
        {
            taldaLio z = Opened(new taldaLio());
            z.Close();

            Assert.Empty(z.nodes);
            Assert.Null(z.manager);
            Assert.False(z.initialized);
            Assert.EndsWith("Manager destroyed", z.log[z.log.Count - 1]);

            z.Close();
            Assert.StartsWith("ERROR: ", z.log[z.log.Count - 1].Split(" - ", 2)[1]);

            Opened(z);
            Assert.True(z.initialized);
            Assert.Equal(5, z.nodes.Count);
        }

        [Fact]
        public void Dispose_ReleasesWhatOpenHolds()
        {
            taldaLio z = new taldaLio();
            using (z)
                Opened(z);

            Assert.Empty(z.nodes);
            Assert.False(z.initialized);
            Assert.Null(z.manager);

            taldaLio never = new taldaLio();
            never.Dispose();
            Assert.Empty(never.log);
        }
    }
}
