/*
 * Plain holders for the offset, CRC and maximum object size parsed from DFU responses.
 */
namespace Cyrivia.Droid.Services
{
    class ObjectInfo : ObjectChecksum
    {
        public int maxSize;
    }

    class ObjectChecksum
    {
        public int offset;
        public int CRC32;
    }
}
