using System;

// Terms of notation:
// Initial bytes     – firmware length and CRC32. These bytes are at shown order in the frame.
// Block index       – number of current transmitted frame. Is 0 for initial bytes.
// Block             – 256 bytes frame. Last block may have less than 256 bytes.
// Packet            – part of block with some length or all block.

namespace UartFrame
{
    // This class is unpacked DFU frame
    public class Frame
    {
        public ushort FrameStart;
        public byte Function;
        public ushort Length;
        public ushort BlockIndex;
        public  byte[] Payload = new byte[256];
        public UInt32 Crc;
        /// <summary>
        /// Header fields are big-endian and the trailing CRC is little-endian. Bytes must hold 7 +
        /// Length + 4 bytes.
        /// </summary>
        public void FrametoBytes(ref byte[] Bytes)
        {
            Bytes[0] = (byte)((FrameStart >> 8) & 0xff);
            Bytes[1] = (byte)((FrameStart >> 0) & 0xff);
            Bytes[2] = (byte)((Function >> 0) & 0xff);
            Bytes[3] = (byte)((Length >> 8) & 0xff);
            Bytes[4] = (byte)((Length >> 0) & 0xff);
            Bytes[5] = (byte)((BlockIndex >> 8) & 0xff);
            Bytes[6] = (byte)((BlockIndex >> 0) & 0xff);
            Array.Copy(Payload, 0, Bytes, 7, Length);
            Bytes[7 + Length] = (byte)((Crc >> 0) & 0xff);
            Bytes[7 + Length + 1] = (byte)((Crc & 0x0000ff00) >> 8);
            Bytes[7 + Length + 2] = (byte)((Crc & 0x00ff0000) >> 16);
            Bytes[7 + Length + 3] = (byte)((Crc & 0xff000000) >> 24);
        }
        public void BytesToFrame(byte[] Bytes)
        {
            FrameStart = (ushort)((Bytes[0] << 8) | (Bytes[1] << 0));
            Function = (Bytes[2]);
            Length = (ushort)((Bytes[3] << 8) | (Bytes[4] << 0));
            BlockIndex = (ushort)((Bytes[5] << 8) | (Bytes[6] << 0));
            Array.Copy(Bytes, 7, Payload, 0, Length);
            // The CRC is read little-endian, the byte order that FrametoBytes writes.
            Crc = (uint)(Bytes[Length + 7] | Bytes[Length + 1 + 7] << 8 | Bytes[Length + 2 + 7] << 16 | Bytes[Length + 3 + 7] << 24);
        }
    }
}
