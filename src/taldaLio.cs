using System;
using System.Collections.Generic;
using System.IO;
using OpenZWaveDotNet;
using System.Threading;

namespace taldaLio
{
    public class taldaLio : IDisposable
    {
        public List<string> log = new List<string>();
        public List<ZWaveNode> nodes = new List<ZWaveNode>();

        public bool initialized = false;
        public bool errors = false;
        public string driverName = "";

        public delegate void znHandler(znEventArgs e);
        public ZWManager manager { get; set; }
        public event znHandler OnZWNotification;

        private ZWOptions options = new ZWOptions();
       

        public void AddLog(string value)
        {
            log.Add(DateTime.Now.ToString("MM/dd/yyyy h:mm:ss") + " - " + value);
        }

        public void Open(string tempFolder, string port)
        {
            initialized = false;
            errors = false;

            if (tempFolder == "")
                tempFolder = Path.GetTempPath() + "taldaLio\\";

            if (Directory.Exists(tempFolder))
            {
                try { Directory.Delete(tempFolder, true);AddLog("Removed temp folder: " + tempFolder); }
                catch (Exception ex) { AddLog("ERROR: " + ex.Message + ex.InnerException);errors = true; }
            }

            string configFolder = tempFolder + "config";
            string dataFolder = tempFolder + "data";

            Directory.CreateDirectory(configFolder);
            Directory.CreateDirectory(dataFolder);


            AddLog("Config folder set: " + configFolder);
            AddLog("Data folder set: " + dataFolder);

            

            options = new ZWOptions();
            options.Create(configFolder, dataFolder, string.Empty); 
            options.AddOptionInt("SaveLogLevel", 1);
            options.Lock();

            AddLog("ZWave options prepared");

            manager = new ZWManager();
            manager.Create();

            AddLog("Manager opened");

            bool allNodesQueried = false; 

            manager.OnNotification += new ManagedNotificationsHandler(notification =>
            {
                switch (notification.GetType())
                {
                    case ZWNotification.Type.EssentialNodeQueriesComplete:
                        {
                            allNodesQueried = true; 
                            break;
                        }
                    case ZWNotification.Type.AllNodesQueriedSomeDead:
                        {
                            allNodesQueried = true; 
                            break;
                        }
                    case ZWNotification.Type.AwakeNodesQueried:
                        {
                            allNodesQueried = true; 
                            break;
                        }
                    case ZWNotification.Type.AllNodesQueried:
                        {
                            allNodesQueried = true; 
                            break;
                        }

                    case ZWNotification.Type.NodeQueriesComplete:
                        {
                            break;
                        }
                    case ZWNotification.Type.NodeAdded:
                        {
                            nodes.Add(new ZWaveNode(notification.GetHomeId(),notification.GetNodeId(),notification.GetValueID(),notification.GetValueID().GetId().ToString()));
                            AddLog(String.Format("Added node --> Home:{0}  Node:{1}", notification.GetHomeId(), notification.GetNodeId()));
                            break;
                        }
                    case ZWNotification.Type.ValueAdded:
                        {
                            nodes.Add(new ZWaveNode(notification.GetHomeId(), notification.GetNodeId(), notification.GetValueID().GetId(), notification.GetValueID(), notification.GetValueID().GetId().ToString(),manager.GetValueLabel(notification.GetValueID())));
                            AddLog(String.Format("Added value --> Home:{0}  Node:{1}  Value:{2}  Label: {3}", notification.GetHomeId(), notification.GetNodeId(), notification.GetValueID().GetId(), manager.GetValueLabel(notification.GetValueID())));
                            break;
                        }
                }
                znEventArgs zna = new znEventArgs(notification);
                znHandler handler = OnZWNotification;
                if (handler != null)
                    handler(zna);
            });
            
            Console.WriteLine("Initializing ZWave Manager");

          driverName = "\\\\.\\" + port;

            manager.AddDriver(driverName);

            while (!allNodesQueried)
            {
                Thread.Sleep(TimeSpan.FromSeconds(1));
            }

            Console.WriteLine("Initialization Complete");

            if (!errors)
                initialized = true;
        }

        public void Close() {
            try
            {
                nodes.Clear();
                manager.Destroy();
                manager = null;
                options.Destroy();
                options = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();

                initialized = false;

                AddLog("Manager destroyed");
            }
            catch(Exception ex) { AddLog("ERROR: " + ex.Message + ex.InnerException); errors = true; }
        }

        public void ToggleSwitchValue(string valueId) {

            ToggleSwitchValue(GetId(valueId));
        }

        public void ToggleSwitchValue(ZWValueID valueId) {
            try {
                if (valueId != null) {
                    bool currentValue;
                    manager.GetValueAsBool(valueId, out currentValue); 
                    manager.SetValue(valueId, !currentValue);
                    AddLog("Switch toggled");
                }
            }
            catch (Exception ex) { AddLog("ERROR: ToggleSwitchValue - " + ex.Message + ex.InnerException); }
        }

        public void SetSwitchValue(string valueId,bool switchValue) {

            SetSwitchValue(GetId(valueId),switchValue);
        }

        public void SetSwitchValue(ZWValueID valueId, bool switchValue) {

            try {
                if (valueId != null) {
                    manager.SetValue(valueId, switchValue);
                    AddLog("Switch set");
                }
            }
            catch (Exception ex) { AddLog("ERROR: SetSwitchValue - " + ex.Message + ex.InnerException); }
        }

        public ZWValueID GetId(string valueID) {
           ZWaveNode zn = nodes.Find(x => x.searchKey == valueID);

            if (zn != null)
                return zn.ZWaveValueID;
            else
                return null;
        }
        

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (manager != null)
                        Close();
                }

                disposedValue = true;
            }
        }
        #endregion
        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
