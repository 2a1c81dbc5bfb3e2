// Stand-in for Plugin.XamarinNordicDFU: only CRC32 (CRC-32/IEEE, reflected 0xEDB88320); the plugin's DFU client is left out.
namespace Plugin.XamarinNordicDFU
{
    public class CRC32
    {
        uint crc = 0xFFFFFFFF;

        public uint Value => ~crc;

        public void Reset() => crc = 0xFFFFFFFF;

        public void Update(byte[] data)
        {
            foreach (var b in data)
            {
                crc ^= b;
                for (var i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
        }
    }
}
