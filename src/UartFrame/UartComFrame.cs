/*
 * Builds and checks the frames of the firmware-update serial protocol. One Tx frame and one Rx
 * frame are kept. SetTxFrame fills the Tx frame and computes its CRC, TxBytesLen gives its wire
 * size and SetTxBytes writes it out through Frame.FrametoBytes. On the receive side NewRxFrame
 * stores an already parsed frame, and CheckAck tests it for an acknowledgement. The static CRC
 * routine is used both for the Tx frame payload and for the whole firmware file.
 */
using System;

namespace UartFrame
{
    class UartComFrame
    {
        //DFU frame constants
        public const ushort DfuStartFrame = 0xDFFB;
        public const ushort DfuHeaderSize = 7;
        public const ushort DfuCrcSize = 4;
        /// <summary>
        /// The smallest frame is 7 + 4 + 1 = 12 bytes.
        /// </summary>
        public const ushort MinDfuFrame = DfuHeaderSize + DfuCrcSize + 1; //1 byte of data filed
        private Frame DfuFrameRx = new Frame();
        private Frame DfuFrameTx = new Frame();


        public enum Ack
        {
            Ok = 0,
            Error = 1
        }
        //Функция заполняет(сохраняет) кадр
        public void NewRxFrame(Frame NewFrame)
        {
            // Stores the reference rather than copying it, so later changes by the caller to
            // NewFrame show through.
            DfuFrameRx = NewFrame;
        }
        //Данная функция проверяет подтверждение в принятом кадре
        public Ack CheckAck(ref ushort Index)
        {
            Index = 0;
            // An ack needs the start marker, function 0x02 and 0xdd as the first payload byte.
            // Index is set only on success and stays 0 otherwise.
            if (DfuFrameRx.FrameStart == DfuStartFrame && DfuFrameRx.Function == 0x02 && DfuFrameRx.Payload[0] == 0xdd)
            {
                Index = DfuFrameRx.BlockIndex;
                return Ack.Ok;
            }
            return Ack.Error;
        }

        //Данная функция преаращает данные в кадр
        public void SetTxFrame(byte Function, ushort Len, byte[] Data, ushort BlockNum)
        {
            DfuFrameTx.FrameStart = DfuStartFrame;
            DfuFrameTx.Function = Function;
            DfuFrameTx.Length = Len;
            DfuFrameTx.BlockIndex = BlockNum;
            Array.Copy(Data, DfuFrameTx.Payload, Len);
            // The CRC covers only the first Len payload bytes, not the header fields.
            DfuFrameTx.Crc = Crc32ForTalravio2(0xffffffff, DfuFrameTx.Payload, Len);
        }
        //Преобразование кадра в массив байт
        public void SetTxBytes(ref byte[] Bytes)
        {
            DfuFrameTx.FrametoBytes(ref Bytes);
        }
        //Функция возвращающая длину фрейма на отправку
        public UInt16 TxBytesLen()
        {
            // Wire size is header + payload + CRC, for example 7 + 256 + 4 = 267 bytes.
            return (ushort)(DfuHeaderSize + DfuFrameTx.Length + DfuCrcSize);
        }
        //Десериализация
        public void SetRxFrame(byte[] Bytes)
        {
            DfuFrameRx.BytesToFrame(Bytes);
        }
        /// <summary>
        /// Writes the CRC into bytes 0-3 and the length into bytes 4-7, both least significant byte
        /// first; Bytes must hold at least 8 entries.
        /// </summary>
        public void InitialBytes(ref byte[] Bytes, uint Crc, uint Length)
        {
            Bytes[0] = (byte)((Crc >> 0) & 0xff);
            Bytes[1] = (byte)((Crc & 0x0000ff00) >> 8);
            Bytes[2] = (byte)((Crc & 0x00ff0000) >> 16);
            Bytes[3] = (byte)((Crc & 0xff000000) >> 24);
            Bytes[4] = (byte)((Length >> 0) & 0xff);
            Bytes[5] = (byte)((Length & 0x0000ff00) >> 8);
            Bytes[6] = (byte)((Length & 0x00ff0000) >> 16);
            Bytes[7] = (byte)((Length & 0xff000000) >> 24);
        }
        //Алгоритм расчета CRC32
        public static uint Crc32ForTalravio2(uint PreviousCrc, byte[] Data, uint DataLength)
        {
            uint Tmp = 0;
            // Consumes the data 4 bytes at a time as a little-endian word XORed into the register.
            // Then 32 MSB-first shift steps reduce it by the polynomial, and the result is
            // returned without a final inversion. A short tail is zero-extended: with DataLength
            // 5, the first step uses bytes 0-3 and the second uses only byte 4.
            for (uint i = 0; i < DataLength;)
            {
                Tmp = 0;
                // Written as i + n < DataLength, so that no subtraction wraps as uint when
                // DataLength < 3.
                if (i + 3 < DataLength)
                {
                    Tmp = (uint)((Data[i + 3] * 256 * 256 * 256) + (Data[i + 2] * 256 * 256) + Data[i + 1] * 256 + Data[i]);
                }
                else if (i + 2 < DataLength)
                {
                    Tmp = (uint)((Data[i + 2] * 256 * 256) + (Data[i + 1] * 256) + Data[i]);
                }
                else if (i < DataLength - 1)
                {
                    Tmp = (uint)((Data[i + 1] * 256) + (Data[i]));
                }
                else if (i < DataLength)
                {
                    Tmp = Data[i];
                }
                PreviousCrc = PreviousCrc ^ Tmp;
                for (uint k = 0; k < 32; k++)
                {
                    if ((PreviousCrc & 0x80000000) == 0x80000000)
                    {
                        PreviousCrc = (PreviousCrc << 1) ^ 0x04c11db7;
                    }
                    else
                    {
                        PreviousCrc = PreviousCrc << 1;
                    }
                }
                i = i + 4;
            }
            return PreviousCrc;
        }
    }
}
