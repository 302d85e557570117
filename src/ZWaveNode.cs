using OpenZWaveDotNet;



namespace taldaLio
{
    public class ZWaveNode
    {
        public uint HomeID;
        public byte NodeID;
        public ulong Value;
        public ZWValueID ZWaveValueID;
        public string Label;
        public string searchKey;


        internal ZWaveNode() { }

        internal ZWaveNode(uint h, byte n, ZWValueID vv, string i) {
            HomeID = h; NodeID = n; ZWaveValueID = vv; searchKey = i;

        }
        internal ZWaveNode(uint h, byte n, ulong v, ZWValueID vv,string i,string l)
        {
            HomeID = h; NodeID = n; Value = v; ZWaveValueID = vv;  searchKey = i; Label = l;

        }

        

    }
}
