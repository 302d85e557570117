using System;
using taldaLio;

if (args.Length == 0)
{
    Console.WriteLine("usage: example <port> [<searchKey> [true|false]]");
    return;
}

taldaLio.taldaLio z = new taldaLio.taldaLio();
z.OnZWNotification += e => Console.WriteLine(String.Format("{0} --> Home:{1}  Node:{2}", e.Zn.GetType(), e.Zn.GetHomeId(), e.Zn.GetNodeId()));
z.Open("", args[0]);
PrintNodes();

if (args.Length == 2)
    z.ToggleSwitchValue(args[1]);
if (args.Length > 2)
    z.SetSwitchValue(args[1], bool.Parse(args[2]));
if (args.Length > 1)
    PrintNodes();

foreach (string line in z.log)
    Console.WriteLine(line);
z.Close();

void PrintNodes()
{
    foreach (ZWaveNode zn in z.nodes)
    {
        bool value;
        z.manager.GetValueAsBool(zn.ZWaveValueID, out value);
        Console.WriteLine(String.Format("{0}  Node:{1}  Label:{2}  Value:{3}", zn.searchKey, zn.NodeID, zn.Label, value));
    }
}
