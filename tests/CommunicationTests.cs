/*
 * Drives the shared Form1 through FormFixture: the tests pick ports and commands, call click
 * handlers, and wait for text in the log box. They check what goes out, shown with a "TX:" prefix,
 * and what comes back from the device on the serial port, shown with "RX:". Every class in the
 * "Form" collection shares one form and one connection. So the tests that talk to the device set
 * up the connection and clear the log themselves. Two theories call parsing code directly, with no
 * round trip through the port.
 */
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DeviceFirmwareUpdate;
using Xunit;

namespace UpdateApp.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another and get the same FormFixture
    /// instance.
    /// </summary>
    [Collection("Form")]
    public class CommunicationTests
    {
        private readonly FormFixture F;

        public CommunicationTests(FormFixture Fixture)
        {
            F = Fixture;
        }

        /// <summary>
        /// Controls belong to the fixture's UI thread, so the selection is set through Invoke.
        /// </summary>
        private void Pick(int Index) => F.Ui(() => F.Get<ListBox>("AtListBox").SelectedIndex = Index);
        /// <summary>
        /// Sends whatever is picked in the command list or typed as an own command.
        /// </summary>
        private void Send() => F.Click("button1_Click_2");

        [Fact]
        public void ConnectsAndDisconnects()
        {
            F.Disconnect();
            F.ClearLog();
            // With no port selected, the connect handler must log an error instead of opening
            // anything.
            F.Ui(() => F.Get<ListBox>("ListComPort").SelectedItem = null);
            F.Click("button2_Click");
            F.WaitFor("Com port is not selected");

            F.Connect();
            // A green button marks an open connection; closing it must restore the
            // SystemColors.Control colour.
            Assert.Equal(Color.Green, F.Ui(() => F.Get<Button>("buttonConnect").BackColor));
            F.Click("button2_Click");
            F.WaitFor("Connection closed");
            Assert.False(F.SerialPort.IsOpen);
            Assert.Equal(SystemColors.Control, F.Ui(() => F.Get<Button>("buttonConnect").BackColor));
        }

        [Fact]
        public void SendsThePickedGetCommandAndLabelsTheAnswer()
        {
            F.Connect();
            F.ClearLog();
            Pick(0);
            Send();
            F.WaitFor("TX: AT+VER?");
            F.WaitFor("RX: PCODE:300C(CYRARIA_AURA - Radio Chip)");
            F.WaitFor("RX: MANCODE:30(LARS)");
            F.WaitFor("RX: STOP");
        }

        [Fact]
        public void SendsASetCommandOnlyWithValidParameters()
        {
            F.Connect();
            F.ClearLog();
            Pick(1);
            F.SetText("ParamField1", "x");
            Send();
            // "x" does not parse for the parameter, so nothing may be sent; the single TX line
            // asserted below proves the rejected try wrote nothing.
            F.WaitFor("Wrong parameter values");
            F.SetText("ParamField1", "5");
            Send();
            F.WaitFor("TX: AT+SETDFUMODE=5");
            F.WaitFor("RX: MODE:DFU");
            Assert.Single(Regex.Matches(F.Log, "TX:"));

            // Any text line puts the stand-in back into text mode.
            F.SetText("txNewCommand", "AT");
            Send();
            F.WaitFor("RX: OK");
        }

        [Fact]
        public void SendsAnOwnCommandAsTyped()
        {
            F.Connect();
            F.ClearLog();
            Pick(0);
            F.SetText("txNewCommand", "hello there");
            // Typing an own command must clear the list selection, so Send uses the typed text.
            Assert.Equal(-1, F.Ui(() => F.Get<ListBox>("AtListBox").SelectedIndex));
            Send();
            F.WaitFor("TX: hello there");
            F.WaitFor("RX: OK");
            // A second Send right after must find no command, so a sent own command is not kept
            // for reuse.
            Send();
            F.WaitFor("No command");

            F.Disconnect();
            // With the port closed, Send must log an error rather than write.
            Send();
            F.WaitFor("Serial port is not open");
        }

        [Fact]
        public void PortListFollowsThePortsOfTheMachine()
        {
            // socat creates a pty pair and links one end at /dev/ttyUSB8; the form's port list
            // must show it within 2.5 s.
            var Socat = Process.Start("socat", "pty,link=/dev/ttyUSB8 pty");
            try
            {
                FormFixture.WaitUntil(() => F.Ports.Contains("/dev/ttyUSB8"), 2500, () => "a new port was not added");
            }
            finally
            {
                // Killing socat in finally removes the link even when the wait fails, and the next
                // check expects the list to drop it.
                Process.Start("kill", Socat.Id.ToString()).WaitForExit();
            }
            FormFixture.WaitUntil(() => !F.Ports.Contains("/dev/ttyUSB8"), 2500, () => "a port that went was not removed");
        }

        /// <summary>
        /// Known codes gain a name in parentheses, an unknown hex code gains "(Unknown)", and "12a"
        /// comes back unchanged.
        /// </summary>
        [Theory]
        [InlineData("PCODE:300C", "PCODE:300C(CYRARIA_AURA - Radio Chip)")]
        [InlineData("CODE:16", "CODE:16(UI_BUTTON)")]
        [InlineData("MANCODE:30", "MANCODE:30(LARS)")]
        [InlineData("PCODE:FFFF", "PCODE:FFFF(Unknown)")]
        [InlineData("CODE:12a", "CODE:12a")]
        public void AnalyzeDescriptorsLabelsCodes(string Line, string Labelled)
        {
            MessageInfo.AnalyzeDescriptors(ref Line);
            Assert.Equal(Labelled, Line);
        }

        /// <summary>
        /// GetParamField returns the normalised text or null. "007" becomes "7", "256" overflows a
        /// byte, "2147483648" is one past int's maximum, and Bool takes "1" but not "2".
        /// </summary>
        [Theory]
        [InlineData(ParameterType.Bool, "1", "1")]
        [InlineData(ParameterType.Bool, "2", null)]
        [InlineData(ParameterType.Byte1, "007", "7")]
        [InlineData(ParameterType.Byte1, "256", null)]
        [InlineData(ParameterType.Byte4, "-2147483648", "-2147483648")]
        [InlineData(ParameterType.Byte4, "2147483648", null)]
        [InlineData(ParameterType.String, "a b", "a b")]
        public void GetParamFieldChecksEachType(ParameterType Type, string Typed, string Expected)
        {
            F.SetText("ParamField1", Typed);
            // Index 0 selects the first parameter field.
            Assert.Equal(Expected, F.Call("GetParamField", 0, Type));
        }

        [Fact]
        public void AnalyzeDataTakesWholeLinesAcrossReads()
        {
            F.ClearLog();
            // A read with no line end logs nothing. The next read completes "PCODE:300C" and "OK",
            // and the trailing "ST" waits in the queue until "OP\r\n" finishes it.
            F.Feed(Encoding.ASCII.GetBytes("PCODE:30"));
            Assert.DoesNotContain("RX:", F.Log);
            F.Feed(Encoding.ASCII.GetBytes("0C\r\nOK\r\nST"));
            F.WaitFor("RX: PCODE:300C(CYRARIA_AURA - Radio Chip)");
            F.WaitFor("RX: OK");
            Assert.DoesNotContain("RX: ST", F.Log);
            F.Feed(Encoding.ASCII.GetBytes("OP\r\n"));
            F.WaitFor("RX: STOP");
        }
    }
}
