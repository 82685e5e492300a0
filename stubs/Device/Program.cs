// Device stand-in, not part of the program: plays the radio device on its end of a pty pair, so
// that the program can be tried and tested on a machine with no device. It answers the AT lines
// and the DFU frames the program sends, writes a received firmware image to the file named on its
// command line, and writes one line to stderr per thing it received.
// Usage: mono Device.exe <device end of the pty> <image file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Device
{
    class Program
    {
        private static Stream Port;
        private static List<byte> Received = new List<byte>();
        private static bool DfuMode = false;
        private static uint ImageCrc;
        private static uint ImageLength;
        private static byte[] Image;

        static void Main(string[] args)
        {
            Port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            byte[] Chunk = new byte[4096];
            int Count;
            while ((Count = Port.Read(Chunk, 0, Chunk.Length)) > 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    Received.Add(Chunk[i]);
                }
                while (DfuMode ? TakeFrame(args[1]) : TakeLine())
                {
                }
            }
        }

        // Takes one "\n"-ended line, if a whole one has arrived, and answers it.
        private static bool TakeLine()
        {
            int End = Received.IndexOf((byte)'\n');
            if (End < 0)
            {
                return false;
            }
            string Line = Encoding.ASCII.GetString(Received.GetRange(0, End).ToArray()).TrimEnd('\r');
            Received.RemoveRange(0, End + 1);
            Console.Error.WriteLine("line: " + Line);
            if (Line == "AT+VER?")
            {
                Answer("PCODE:300C", "MANCODE:30", "STOP");
            }
            else if (Line.StartsWith("AT+SETDFUMODE="))
            {
                Answer("MODE:DFU");
                DfuMode = true;
            }
            else
            {
                Answer("OK");
            }
            return true;
        }

        // Takes one DFU frame, if a whole one has arrived, and acks it when its CRC matches.
        private static bool TakeFrame(string ImagePath)
        {
            if (Received.Count < 2)
            {
                return false;
            }
            if (Received[0] != 0xDF || Received[1] != 0xFB)
            {
                Console.Error.WriteLine("no frame start: back to text mode");
                DfuMode = false;
                return true;
            }
            if (Received.Count < 7 || Received.Count < 11 + (Received[3] << 8 | Received[4]))
            {
                return false;
            }
            byte Function = Received[2];
            int Length = Received[3] << 8 | Received[4];
            ushort Index = (ushort)(Received[5] << 8 | Received[6]);
            byte[] Payload = Received.GetRange(7, Length).ToArray();
            uint FrameCrc = BitConverter.ToUInt32(Received.GetRange(7 + Length, 4).ToArray(), 0);
            Received.RemoveRange(0, 11 + Length);
            if (Crc(Payload, (uint)Length) != FrameCrc)
            {
                Console.Error.WriteLine("frame " + Index + ": wrong CRC, dropped");
                return true;
            }
            Console.Error.WriteLine("frame " + Index + ": function " + Function + ", " + Length + " bytes");
            if (Function == 0x00)
            {
                ImageCrc = BitConverter.ToUInt32(Payload, 0);
                ImageLength = BitConverter.ToUInt32(Payload, 4);
                Image = new byte[(ImageLength + 255) / 256 * 256];
            }
            else if (Function == 0x01 && Index > 0 && Index * 256 <= Image.Length)
            {
                Array.Copy(Payload, 0, Image, (Index - 1) * 256, Math.Min(Length, 256));
            }
            byte[] Ack = { 0xDF, 0xFB, 0x02, 0x00, 0x01, (byte)(Index >> 8), (byte)Index, 0xDD, 0, 0, 0, 0 };
            uint AckCrc = Crc(new byte[] { 0xDD }, 1);
            BitConverter.GetBytes(AckCrc).CopyTo(Ack, 8);
            Port.Write(Ack, 0, Ack.Length);
            Port.Flush();
            if (Function == 0x01 && Index * 256 == Image.Length)
            {
                Array.Resize(ref Image, (int)ImageLength);
                if (Crc(Image, ImageLength) == ImageCrc)
                {
                    File.WriteAllBytes(ImagePath, Image);
                    Console.Error.WriteLine("image of " + ImageLength + " bytes written to " + ImagePath);
                }
                else
                {
                    Console.Error.WriteLine("image CRC does not match block 0: not written");
                }
                DfuMode = false;
            }
            return true;
        }

        private static void Answer(params string[] Lines)
        {
            byte[] Bytes = Encoding.ASCII.GetBytes(string.Join("\r\n", Lines) + "\r\n");
            Port.Write(Bytes, 0, Bytes.Length);
            Port.Flush();
        }

        // CRC32 over little-endian 32-bit words, a short tail zero-padded, polynomial 0x04C11DB7
        // shifted MSB first, no reflection and no final XOR, seed 0xFFFFFFFF.
        private static uint Crc(byte[] Data, uint Length)
        {
            uint Result = 0xFFFFFFFF;
            for (uint i = 0; i < Length; i += 4)
            {
                uint Word = 0;
                for (int b = 0; b < 4 && i + b < Length; b++)
                {
                    Word |= (uint)Data[i + b] << (8 * b);
                }
                Result ^= Word;
                for (int k = 0; k < 32; k++)
                {
                    Result = (Result & 0x80000000) != 0 ? (Result << 1) ^ 0x04C11DB7 : Result << 1;
                }
            }
            return Result;
        }
    }
}
