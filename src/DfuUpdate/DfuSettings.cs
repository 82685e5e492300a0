/*
 * Holds the transfer's block position, file length and file CRC.
 */
namespace DfuUpdate
{
    class DfuSettings
    {
            public ushort LastBlockIndex;
            public ushort BlockIndex;
            public uint Crc;
            public uint Length;
    }
}
