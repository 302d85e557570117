// Stand-in for the OpenZWave .NET wrapper (OpenZWaveDotNet) and the Z-Wave USB controller behind it,
// with only the members taldaLio calls. The controller is a text file named by the driver name less "\\.\":
// its first line is the home id in hex, each further line one binary switch: <node id> <true|false> <label>.
using System;
using System.Collections.Generic;
using System.IO;

namespace OpenZWaveDotNet
{
    public delegate void ManagedNotificationsHandler(ZWNotification notification);

    public class ZWValueID
    {
        private ulong id;

        public ZWValueID(ulong id)
        {
            this.id = id;
        }

        public ulong GetId() { return id; }
    }

    public class ZWNotification
    {
        public enum Type { NodeAdded, ValueAdded, NodeQueriesComplete, EssentialNodeQueriesComplete, AwakeNodesQueried, AllNodesQueried, AllNodesQueriedSomeDead }

        private Type type;
        private uint homeId;
        private byte nodeId;
        private ZWValueID valueId;

        public ZWNotification(Type type, uint homeId, byte nodeId, ZWValueID valueId)
        {
            this.type = type; this.homeId = homeId; this.nodeId = nodeId; this.valueId = valueId;
        }

        public new Type GetType() { return type; }
        public uint GetHomeId() { return homeId; }
        public byte GetNodeId() { return nodeId; }
        public ZWValueID GetValueID() { return valueId; }
    }

    // No native library to set up here.
    public class ZWOptions
    {
        public void Create(string configPath, string userPath, string commandLine) { }
        public void AddOptionInt(string name, int value) { }
        public void Lock() { }
        public void Destroy() { }
    }

    public class ZWManager
    {
        private Dictionary<ulong, bool> values = new Dictionary<ulong, bool>();
        private Dictionary<ulong, string> labels = new Dictionary<ulong, string>();

        public event ManagedNotificationsHandler OnNotification;

        public void Create() { }
        public void Destroy() { }

        // Reads the controller file and raises its notifications before it returns.
        public void AddDriver(string controllerPath)
        {
            string[] lines = File.ReadAllLines(controllerPath.Substring("\\\\.\\".Length));
            uint homeId = Convert.ToUInt32(lines[0].Trim(), 16);
            HashSet<byte> nodesAdded = new HashSet<byte>();

            for (int i = 1; i < lines.Length; i++)
            {
                string[] parts = lines[i].Split(' ', 3);
                byte nodeId = byte.Parse(parts[0]);
                ulong valueId = ((ulong)nodeId << 32) | (uint)i;

                if (nodesAdded.Add(nodeId))
                    Raise(ZWNotification.Type.NodeAdded, homeId, nodeId, (ulong)nodeId << 32);

                values[valueId] = bool.Parse(parts[1]);
                labels[valueId] = parts[2];
                Raise(ZWNotification.Type.ValueAdded, homeId, nodeId, valueId);
            }
            Raise(ZWNotification.Type.AllNodesQueried, homeId, 0, 0);
        }

        private void Raise(ZWNotification.Type type, uint homeId, byte nodeId, ulong valueId)
        {
            ManagedNotificationsHandler handler = OnNotification;
            if (handler != null)
                handler(new ZWNotification(type, homeId, nodeId, new ZWValueID(valueId)));
        }

        public string GetValueLabel(ZWValueID id)
        {
            return labels[id.GetId()];
        }

        public bool GetValueAsBool(ZWValueID id, out bool value)
        {
            return values.TryGetValue(id.GetId(), out value);
        }

        public bool SetValue(ZWValueID id, bool value)
        {
            if (!values.ContainsKey(id.GetId()))
                return false;
            values[id.GetId()] = value;
            return true;
        }
    }
}
