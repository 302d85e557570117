using System;
using OpenZWaveDotNet;

namespace taldaLio
{
    public class znEventArgs : EventArgs
    {
        public ZWNotification Zn;
      
        public znEventArgs(ZWNotification zn)
        {
            Zn = zn;
        }

    }
}
