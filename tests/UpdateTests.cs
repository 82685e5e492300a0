using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DfuUpdate;
using UartFrame;
using Xunit;

namespace UpdateApp.Tests
{
    [Collection("Form")]
    public class UpdateTests
    {
        private readonly FormFixture F;

        public UpdateTests(FormFixture Fixture)
        {
            F = Fixture;
        }

        // An ack as the device stand-in sends it: its CRC low byte first.
        private static byte[] Ack(ushort Index)
        {
            // The CRC covers only the payload byte 0xDD; the buffer is padded to one word, but the
            // length is 1.
            uint Crc = UartComFrame.Crc32ForTalravio2(0xFFFFFFFF, new byte[] { 0xDD, 0, 0, 0 }, 1);
            // Start, length and index are big-endian; only the CRC is low byte first.
            return new byte[] { 0xDF, 0xFB, 0x02, 0, 1, (byte)(Index >> 8), (byte)Index, 0xDD, (byte)Crc, (byte)(Crc >> 8), (byte)(Crc >> 16), (byte)(Crc >> 24) };
        }

        private void StartUpdate(string FilePath, string Id)
        {
            F.Connect();
            F.ClearLog();
            F.SetText("txBxFile", FilePath);
            F.SetText("UpdateIdTextBox", Id);
            F.Click("button3_Click");
        }

        private static string WriteFile(byte[] Image)
        {
            var FilePath = Path.GetTempFileName();
            File.WriteAllBytes(FilePath, Image);
            return FilePath;
        }

        private byte[] Update(int Length, string Id)
        {
            // Adding i / 256 shifts each 256-byte block by one, so blocks differ: byte 256 is
            // 0x01, byte 0 is 0x00, and a block written to the wrong slot changes the image.
            var Image = Enumerable.Range(0, Length).Select(i => (byte)(i * 7 + i / 256)).ToArray();
            // Deleting the old image keeps a stale file from passing the comparison.
            File.Delete(FormFixture.DeviceImage);
            StartUpdate(WriteFile(Image), Id);
            F.WaitFor("Update finished", 30000);
            return Image;
        }

        [Fact]
        public void UpdatesARemoteThenTheLocalDeviceOnItsOwnAnswers()
        {
            var Image = Update(300, "5");
            Assert.Contains("Remote device update", F.Log);
            Assert.Equal(Image, File.ReadAllBytes(FormFixture.DeviceImage));

            // Answers to hand-sent commands, and what the finished update left, must not carry
            // into the next update: a picked VER, SETDFUMODE=7, then an own command.
            F.ClearLog();
            foreach (var (Index, Text, Answer) in new[] { (0, "", "RX: STOP"), (1, "", "RX: MODE:DFU"), (-1, "AT+PING", "RX: OK") })
            {
                F.SetText("txNewCommand", Text);
                F.Ui(() => F.Get<ListBox>("AtListBox").SelectedIndex = Index);
                F.SetText("ParamField1", "7");
                F.Click("button1_Click_2");
                F.WaitFor(Answer);
            }

            Image = Update(1000, "0");
            var Log = F.Log;
            // 1000 bytes fill four 256-byte blocks, 1..4, after block 0 with the image CRC and
            // length.
            foreach (var Line in new[] { "Local device update", "TX: AT+SETDFUMODE=0", "Send 0 block", "Send 1 block", "Send 2 block", "Send 3 block", "Send 4 block", "Wait for device restart", "Wait for device info" })
            {
                Assert.Contains(Line, Log);
            }
            int ModeDfu = Log.IndexOf("RX: MODE:DFU");
            // MODE:DFU must arrive after AT+SETDFUMODE=0 and before block 0 goes out.
            Assert.True(Log.IndexOf("TX: AT+SETDFUMODE=0") < ModeDfu && ModeDfu < Log.IndexOf("Send 0 block"), Log);
            Assert.DoesNotContain("Exceed max time for answer", Log);
            Assert.Equal(Image, File.ReadAllBytes(FormFixture.DeviceImage));
            Assert.Equal(SystemColors.Control, F.Ui(() => F.Get<Button>("buttonUpdate").BackColor));
        }

        [Fact]
        public void RefusesOrEndsAnUpdateThatCannotRun()
        {
            StartUpdate("/tmp/firmware.bin", "abc");
            F.WaitFor("Update not started, ID is not correct");
            // A non-numeric ID is refused before any update state is set.
            Assert.False(F.Form.UpdateInProgress);

            StartUpdate("", "0");
            F.WaitFor("File path is not set");

            StartUpdate("/nonexistent/firmware.bin", "0");
            F.WaitFor("Update finished");
            Assert.Contains("Error in file reading", F.Log);
            // An unreadable file ends the update before block 0 is sent.
            Assert.DoesNotContain("Send 0 block", F.Log);
        }

        [Fact]
        public void EndsAnUpdateWhenTheDeviceGoesAfterModeDfu()
        {
            // The stand-in is held, and its answers to AT+VER? and AT+SETDFUMODE are written in
            // its place once each command is out; once block 0 is out, the stand-in and its line
            // go away.
            F.Connect();
            FormFixture.Shell("kill -STOP $(cut -d' ' -f2 /tmp/device.pids)");
            try
            {
                using (var End = new FileStream("/tmp/device-end", FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    StartUpdate(WriteFile(new byte[1000]), "0");
                    foreach (var (Command, Answer) in new[] { ("AT+VER?", "STOP"), ("AT+SETDFUMODE=0", "MODE:DFU") })
                    {
                        F.WaitFor("TX: " + Command);
                        var Bytes = Encoding.ASCII.GetBytes(Answer + "\r\n");
                        End.Write(Bytes, 0, Bytes.Length);
                        End.Flush();
                    }
                }
                F.WaitFor("Send 0 block");
                FormFixture.Shell("kill -9 $(cat /tmp/device.pids)");
                F.WaitFor("Update finished", 30000);
            }
            finally
            {
                FormFixture.Shell("bash stubs/device.sh");
                F.Disconnect();
            }
            Assert.Contains("Error in Frame sending", F.Log);
            Assert.Contains("Device is not responding", F.Log);
        }

        [Fact]
        public void CrcTakesLittleEndianWordsAndPadsTheTail()
        {
            // The word 0x12345678 is given low byte first.
            Assert.Equal(0xDF8A8A2Bu, UartComFrame.Crc32ForTalravio2(0xFFFFFFFF, new byte[] { 0x78, 0x56, 0x34, 0x12 }, 4));
            var Padded = new byte[] { 1, 2, 3, 4, 5, 6, 0, 0 };
            // Two zero bytes of padding give the same CRC as the six-byte tail.
            Assert.Equal(UartComFrame.Crc32ForTalravio2(0xFFFFFFFF, Padded, 8), UartComFrame.Crc32ForTalravio2(0xFFFFFFFF, Padded.Take(6).ToArray(), 6));
            foreach (var Short in new[] { new byte[] { 9 }, new byte[] { 9, 8 } })
            {
                Assert.Equal(UartComFrame.Crc32ForTalravio2(0xFFFFFFFF, Short.Concat(new byte[4 - Short.Length]).ToArray(), 4), UartComFrame.Crc32ForTalravio2(0xFFFFFFFF, Short, (uint)Short.Length));
            }
        }

        [Fact]
        public void FramesAndInitialBytesKeepTheirByteLayout()
        {
            var Tx = new Frame { FrameStart = 0xDFFB, Function = 1, Length = 2, BlockIndex = 0x0102, Crc = 0x11223344 };
            Tx.Payload[0] = 0xAA;
            Tx.Payload[1] = 0xBB;
            var Bytes = new byte[13];
            Tx.FrametoBytes(ref Bytes);
            // 13 bytes: a 7-byte header, 2 payload bytes, and the 4 CRC bytes low byte first.
            Assert.Equal(new byte[] { 0xDF, 0xFB, 1, 0, 2, 1, 2, 0xAA, 0xBB, 0x44, 0x33, 0x22, 0x11 }, Bytes);

            var Initial = new byte[8];
            new UartComFrame().InitialBytes(ref Initial, 0x11223344, 1000);
            // CRC then length, both low byte first: 1000 is 0x03E8.
            Assert.Equal(new byte[] { 0x44, 0x33, 0x22, 0x11, 0xE8, 0x03, 0, 0 }, Initial);
        }

        [Fact]
        public void AnAckIsReadAndChecked()
        {
            var Rx = new Frame();
            Rx.BytesToFrame(Ack(3));
            Assert.Equal(UartComFrame.Crc32ForTalravio2(0xFFFFFFFF, Rx.Payload, Rx.Length), Rx.Crc);
            var Com = new UartComFrame();
            Com.NewRxFrame(Rx);
            ushort Index = 9;
            // On success CheckAck writes the acked index into its argument.
            Assert.Equal(UartComFrame.Ack.Ok, Com.CheckAck(ref Index));
            Assert.Equal(3, Index);

            Rx.Function = 0x01;
            // A function other than 2 is an error and resets the index to 0.
            Assert.Equal(UartComFrame.Ack.Error, Com.CheckAck(ref Index));
            Assert.Equal(0, Index);
            Rx.Function = 0x02;
            Rx.FrameStart = 0xDFFA;
            Assert.Equal(UartComFrame.Ack.Error, Com.CheckAck(ref Index));
        }

        [Fact]
        public void AnalyzeDataKeepsWholeFramesWithTheirCrc()
        {
            // Switches AnalyzeData to frame parsing; the finally restores AT text mode for later
            // tests.
            F.Form.UpdateMessageType(ComunicationClass.UartMessageType.DfuMEssage);
            try
            {
                F.Form.ClearDfuList();
                var Bad = Ack(5);
                Bad[11] ^= 1;
                var Good = Ack(4);
                // The leading 00 41 and the frame with a broken CRC must be dropped, and six bytes
                // of the good frame are not yet a whole frame.
                F.Feed(new byte[] { 0x00, 0x41 }.Concat(Bad).Concat(Good.Take(6)).ToArray());
                Assert.Null(F.Form.GetDfuAnswer());
                F.Feed(Good.Skip(6).ToArray());
                Assert.Equal(4, F.Form.GetDfuAnswer().BlockIndex);
                // Each answer is handed out once.
                Assert.Null(F.Form.GetDfuAnswer());
            }
            finally
            {
                F.Form.UpdateMessageType(ComunicationClass.UartMessageType.AtMessage);
            }
        }
    }
}
