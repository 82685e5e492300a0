/*
 * Serial-port service window that lists COM ports, opens the chosen one and exchanges AT commands
 * or firmware-update frames with a device. The port list is refreshed once a second from the
 * system port names. Received bytes go into UartData and AnalyzeData splits them, according to
 * CurrentMessageType, either into CRLF-terminated text lines on ReceivedAtFrames or into
 * CRC-checked frames on ReceivedDfuFrames. A single background thread runs the DeviceCom state
 * machine in a loop; it pulls these lists through GetAtAnswer and GetDfuAnswer and reads the port
 * and update flags through GetConnectionVariables. The worker is started by the first successful
 * Connect. The Send and Update buttons only queue a command or set state and a flag for that
 * worker to act on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.IO;
using UartFrame;
using DfuUpdate;
using DeviceFirmwareUpdate;

namespace UpdateApp
{
    public partial class Form1 : Form
    {
        /*Variable to store firmware version of Tool*/
        String FirmwareVersion;
        /// <summary>
        /// Drives the colour of the Connect button: green when connected, default when
        /// disconnected, red after a failed open.
        /// </summary>
        public enum ComPortStatus { Connected, Dissconected, Error }

        /// <summary>
        /// Color.Empty restores the button's default background; any enum value outside the three
        /// cases leaves the colour unchanged.
        /// </summary>
        private void ChangeConnectButtonStatus(ComPortStatus Status)
        {
            switch (Status)
            {
                case ComPortStatus.Connected:
                    buttonConnect.BackColor = Color.Green;
                    break;
                case ComPortStatus.Dissconected:
                    buttonConnect.BackColor = Color.Empty;
                    break;
                case ComPortStatus.Error:
                    buttonConnect.BackColor = Color.Red;
                    break;
            }
        }
        /*Variable to store timer enabling cyclic call of subprogramms*/
        private static System.Windows.Forms.Timer AppTimer = new System.Windows.Forms.Timer();

        /*Variable to store UART bytes received buffer*/
        public volatile Queue<byte> UartData = new Queue<byte>();
        /*Variable to store received AT text message*/
        public volatile List<String> ReceivedAtFrames = new List<string>();
        /*Variable to store received DFU frames*/
        public volatile List<UartFrame.Frame> ReceivedDfuFrames = new List<UartFrame.Frame>();
        /*Object to store device communication class*/
        static private volatile ComunicationClass DeviceCom = new ComunicationClass();
        /*Variable to store kind of received message: at text message or dfu frame*/
        private ComunicationClass.UartMessageType CurrentMessageType = ComunicationClass.UartMessageType.AtMessage;
        /*Thread object that service device communication*/
        private static Thread UpdateThread = new Thread(new ParameterizedThreadStart((ThreadService)));
        /*Flag that shows, is threead working*/
        private static Boolean UpdateThreadIsActive = false;
        /*File path that is taken from textbox*/
        private String filePath = "";
        /*Serial port object*/
        public SerialPort CurrentSerialPort = new SerialPort();
        /*Flag that shows, is update in progress*/
        public Boolean UpdateInProgress = false;
        /*Actual device id*/
        public UInt16 CurrentUpdatedId = 0;

        /// <summary>
        /// The shared timer is started before the controls exist, but a Windows Forms timer ticks
        /// through the message loop, so the first Tick runs only after construction has finished.
        /// </summary>
        public Form1()
        {
            AppTimer.Tick += new EventHandler(AppTimerEventEvery1s);
            AppTimer.Interval = 1000;
            AppTimer.Start();
            // InitializeComponent sets FirmwareVersion, builds the controls and puts the title
            // text together from it, so no control may be touched above this call.
            InitializeComponent();
            // Fills the port list at once, so the user does not wait for the first one-second
            // tick.
            InitializeComPort();
            // Removes the single empty placeholder item the designer adds. From here on, list
            // index i maps to DeviceCom.AtCommands element i, which the send and selection
            // handlers rely on.
            AtListBox.Items.Clear();
            for (int i = 0; i < DeviceCom.AtCommands.Count; i++)
            {
                AtListBox.Items.Add(DeviceCom.AtCommands.ElementAt(i).GetName());
            }

        }

        /**
         * @brief Function called every 1 second. Initialize serial port
         *
         * @param myObject
         * @param myEventArgs
         */
        private void AppTimerEventEvery1s(Object myObject, EventArgs myEventArgs)
        {
            // Polling keeps ListComPort in step with ports that are plugged in or removed while
            // the window is open.
            InitializeComPort();
        }

        /**
         * @brief Function to update received message type
         */
        public void UpdateMessageType(ComunicationClass.UartMessageType MessType)
        {
            // Called by the communication logic to switch AnalyzeData between text-line parsing
            // and frame parsing; bytes that arrive afterwards are parsed the new way.
            CurrentMessageType = MessType;
        }

        /**
         * @brief Function to get received dfu answer
         * @return Dfu frame
         */
        public Frame GetDfuAnswer()
        {
            // Frames come out first-in, first-out. Null means nothing has arrived yet, so callers
            // must poll again rather than treat it as an error.
            if (ReceivedDfuFrames.Count > 0)
            {
                Frame TempFrame = ReceivedDfuFrames.First();
                // Remove deletes the first element equal to TempFrame, which is the element just
                // read.
                ReceivedDfuFrames.Remove(TempFrame);
                return TempFrame;
            }
            else
            {
                return null;
            }
        }

        /**
         * @brief Function to clear device answer list
         */
        public void ClearDfuList()
        {
            // Drops unread frames, for example before a new request, so that a stale answer is not
            // taken as the reply.
            if (ReceivedDfuFrames.Count > 0)
            {
                ReceivedDfuFrames.Clear();
            }
        }

        /**
         * @brief Function to clear AT list
         */
        public void ClearAtList()
        {
            if (ReceivedAtFrames.Count > 0)
            {
                ReceivedAtFrames.Clear();
            }
        }

        /**
         * @brief Function to get string from AT command
         * @return Received string
         */
        public String GetAtAnswer()
        {
            // Text lines come out first-in, first-out without their CRLF; null means the list is
            // empty.
            if (ReceivedAtFrames.Count > 0)
            {
                String Message = ReceivedAtFrames.First();
                ReceivedAtFrames.Remove(Message);
                return Message;
            }
            else
            {
                return null;
            }
        }
        /**
         * @brief Thread function that handle device communication state
         * @param Param
         */
        public static void ThreadService(Object Param)
        {
            // Param must be the owning Form1; with null the thread returns at once and does
            // nothing.
            var status = ComunicationClass.FunctionStatus.StatusInProgress;
            if (Param != null)
            {
                while (true)
                {
                    // The form is handed to DeviceCom on every pass, so if UpdateDeviceCom swaps
                    // the object, the new one still gets the form.
                    Form1 AppForm = Param as Form1;
                    DeviceCom.UpdateAppParam(AppForm);
                    // StatusOk advances to the next state. Any status other than
                    // StatusOk or StatusInProgress ends the state. StatusInProgress repeats
                    // the same state on the next pass.
                    status = DeviceCom.Execute();
                    if(ComunicationClass.FunctionStatus.StatusOk == status)
                    {
                        // Advances the state machine after the state has finished with StatusOk.
                        DeviceCom.NextState();
                    }
                    else if(ComunicationClass.FunctionStatus.StatusInProgress != status)
                    {
                        DeviceCom.EndState();
                    }
                    // Each pass yields the core; under Mono an abort from Form1_FormClosing that
                    // arrives mid-pass is taken only at a call such as Sleep.
                    Thread.Sleep(1);
                }
            }
        }
        /**
         * @brief Thread function that delete queue bytes
         * @param Bytes Byte to delete
         */
        public void DeleteQueueBytes(int Bytes)
        {
            // Stops quietly when the queue runs dry: asking for 5 bytes with 3 queued removes
            // those 3 and throws nothing.
            for (int i = 0; i < Bytes; i++)
            {
                if (UartData.Count > 0)
                {
                    UartData.Dequeue();
                }
            }
        }
        /**
         * @brief Delete port from comport list if it isn't existed
         */
        private void DeletePortIfNotExisted()
        {
            // The items are copied to an array first, because removing from ListComPort.Items
            // while indexing it would shift the later entries.
            String[] NewPortArray = new String[ListComPort.Items.Count];
            ListComPort.Items.CopyTo(NewPortArray, 0);
            for (int i = 0; i < NewPortArray.Length; i++)
            {
                if (IsPortStillExisted(NewPortArray[i]) == false)
                {
                    ListComPort.Items.Remove(NewPortArray[i]);
                    // A vanished port that is the current one only turns the Connect button back
                    // to its default colour; the SerialPort object itself is not closed here.
                    if ((CurrentSerialPort != null) && (NewPortArray[i] == CurrentSerialPort.PortName))
                    {
                        ChangeConnectButtonStatus(ComPortStatus.Dissconected);
                    }
                }
            }
        }
        /**
         * @brief Check port existence
         * @param PortName Port name
         * @return Existence result
         */
        private Boolean IsPortStillExisted(string PortName)
        {
            // Names are compared exactly, so "COM3" and "com3" count as different ports.
            string[] PortArray = SerialPort.GetPortNames();
            for (int i = 0; i < PortArray.Length; i++)
            {
                if (PortArray[i] == PortName)
                {
                    return true;
                }
            }
            return false;
        }
        /**
         * @brief Check is port in list
         * @param PortName Port name
         * @return Existence result
         */
        private Boolean IsPortStillExistedInList(string PortName)
        {
            // Same snapshot approach as DeletePortIfNotExisted; this checks the list box, not the
            // system.
            String[] NewPortArray = new String[ListComPort.Items.Count];
            ListComPort.Items.CopyTo(NewPortArray, 0);
            for (int i = 0; i < NewPortArray.Length; i++)
            {
                if (NewPortArray[i] == PortName)
                {
                    return true;
                }
            }
            return false;
        }
        /**
         * @brief Add new port to list
         */
        private void AddNewPort()
        {
            // Only names not already listed are added, so repeated ticks cause no duplicates, and
            // the user's selection is kept.
            string[] PortArray = SerialPort.GetPortNames();
            for (int i = 0; i < PortArray.Length; i++)
            {
                if (IsPortStillExistedInList(PortArray[i]) == false)
                {
                    ListComPort.Items.Add(PortArray[i]);
                }
            }
        }
        /**
         * @brief Manage all comport opertaion: check, add, delete
         */
        private void InitializeComPort()
        {
            // Deleting comes before adding, so a port that disappears and comes back within one
            // tick keeps its entry.
            DeletePortIfNotExisted();
            AddNewPort();
        }
        /**
         * @brief Get XML file path
         * @return File path
         */
        public String GetFilePath()
        {
            return filePath;
        }
        /**
         * @brief Get connectivity variables
         * @param UartCon Serial port connection status
         * @param UpdCon Update connection status
         */
        public void GetConnectionVariables(ref Boolean UartCon, ref Boolean UpdCon)
        {
            Boolean UartConnected = false;
            try
            {
                // Reading IsOpen is wrapped so that any exception reports the port as closed
                // instead of failing the worker thread.
                UartConnected = CurrentSerialPort.IsOpen;
            }
            catch
            {
            }
            // Both values are copied out by ref so the worker reads them in a single call.
            UartCon = UartConnected;
            UpdCon = UpdateInProgress;
        }
        /**
         * @brief Set update connection variable
         * @param UpdCon Status connection
         */
        public void SetUpdateVariable(Boolean UpdCon)
        {
            // Lets the worker end or start an update and keeps the Update button colour in line
            // with the flag.
            UpdateInProgress = UpdCon;
            if (UpdateInProgress == false)
            {
                buttonUpdate.BackColor = Color.Empty;
            }
            else
            {
                buttonUpdate.BackColor = Color.Green;
            }
        }
        /**
         * @brief Ger serial port instance
         * @return Serial port instance
         */
        public SerialPort GetSerialPort()
        {
            return CurrentSerialPort;
        }

        /**
         * @brief Replace device communication object
         * @param m Communication object
         */
        public void UpdateDeviceCom(ComunicationClass m)
        {
            // The swap runs on the UI thread through Invoke, so it cannot interleave with UI
            // handlers that read DeviceCom; the calling thread waits until it is done.
            TxBxLog.Invoke(new Action(() =>
            {
                DeviceCom = m;
            }));
        }
        /**
         * @brief Message displaying
         * @param Message Text message
         */
        public void Msg(string Message)
        {
            // Safe to call from the worker thread: Invoke marshals the append onto the UI thread,
            // and each message becomes one log line.
            TxBxLog.Invoke(new Action(() =>
            { TxBxLog.AppendText(Message + "\r\n"); }));
        }
        /**
         * @brief Function called when Form1 is loaded
         * @param sender 
         * @param e
         */
        private void Form1_Load(object sender, EventArgs e)
        {
        }

        /**
         * @brief Event called after data received
         * @param s
         * @param e
         */
        private void UartReceiveData(object s, SerialDataReceivedEventArgs e)
        {
            // Runs on the serial port's event thread, or on the polling thread under Mono where e
            // is null. All bytes waiting at this moment are read in one go.
            var BytesReceived = CurrentSerialPort.BytesToRead;
            try
            {
                if (BytesReceived > 0)
                {
                    byte[] TempArray = new byte[BytesReceived];
                    CurrentSerialPort.Read(TempArray, 0, BytesReceived);
                    // Bytes are appended in arrival order; anything not consumed by AnalyzeData
                    // stays queued and is parsed together with the next chunk.
                    TempArray.ToList().ForEach(b => UartData.Enqueue(b));
                }
            }
            catch
            {
                MessageInfo.SendMessage(this, MessageInfo.MessageType.DebugMessage, "UART EVENT ERROR - In <UartReceiveData>");
            }
            // Parsing runs even after a failed read, so bytes queued earlier are still handled.
            AnalyzeData(BytesReceived);
        }
        /**
         * @brief Function to verify received data and decode it
         * @param BytesToRead Bytes to read
         */
        private void AnalyzeData(int BytesToRead)
        {
            try
            {
                // i is the number of bytes queued at entry; bytes that arrive during parsing wait
                // for the next call.
                int i = UartData.Count;
                if (i > 0)
                {
                    if (CurrentMessageType == ComunicationClass.UartMessageType.AtMessage)
                    {
                        // The copy of the queue is only used to decode a snapshot string; the
                        // lines themselves are then taken from the live queue byte by byte.
                        byte[] temp = new byte[i + 100];
                        UartData.CopyTo(temp, 0);
                        var Message = System.Text.Encoding.UTF8.GetString(temp, 0, i);
                        int Result = 1;
                        int AnalyzePosition = 0;
                        // Loops once per CRLF found. Example: queue "OK\r\nER" gives "OK" and the
                        // loop stops at "ER", which stays queued until its CRLF arrives.
                        while (Result > 0)
                        {
                            Result = Message.IndexOf("\r\n", AnalyzePosition);
                            if (Result != -1)
                            {
                                String BufferStr = "";
                                // Each byte becomes one char directly, so a line is rebuilt one
                                // byte per character without UTF-8 decoding.
                                for (int j = 0; j < (Result - AnalyzePosition); j++)
                                {
                                    byte Char = 0;
                                    if (UartData.Count > 0)
                                    {
                                        Char = UartData.Dequeue();
                                        BufferStr = BufferStr + ((char)Char).ToString();
                                    }
                                }
                                // The raw line is stored before AnalyzeDescriptors, which can
                                // rewrite BufferStr through ref, so the worker sees the line as
                                // received while the log shows the processed text.
                                ReceivedAtFrames.Add(BufferStr);
                                MessageInfo.AnalyzeDescriptors(ref BufferStr);
                                MessageInfo.SendMessage(this, MessageInfo.MessageType.ReceivedMessage, BufferStr);

                                // AnalyzePosition moves in snapshot coordinates while the queue
                                // shrinks by the same amount (line plus the two CRLF bytes), so
                                // the two stay in step.
                                AnalyzePosition = Result = Result + 2;
                                DeleteQueueBytes(2);
                            }
                        }
                    }
                    else if (CurrentMessageType == ComunicationClass.UartMessageType.DfuMEssage)
                    {
                        MessageInfo.SendMessage(this, MessageInfo.MessageType.DebugMessage, "<AnalyzeData> New frame received");
                        // Nothing is tried until at least MinDfuFrame bytes are queued; shorter
                        // data waits for the next event.
                        while (i >= UartComFrame.MinDfuFrame)
                        {
                            byte[] temp = new byte[i + 100];
                            UartData.CopyTo(temp, 0);
                            var StartMarker = UartData.ElementAt(0);
                            // The first two queued bytes, taken high byte first, must equal
                            // DfuStartFrame before a frame is decoded.
                            if (((StartMarker << 8) | UartData.ElementAt(1)) == UartComFrame.DfuStartFrame)
                            {
                                Frame TempFrame = new Frame();
                                TempFrame.BytesToFrame(temp);
                                // The CRC is computed with seed 0xFFFFFFFF over the decoded Length
                                // bytes of payload and is compared with the frame's own CRC field.
                                UInt32 CrcCode = UartComFrame.Crc32ForTalravio2(0xFFFFFFFF, TempFrame.Payload, TempFrame.Length);
                                // Total bytes on the wire: for example, a Length of 10 gives 10
                                // plus the header and CRC sizes.
                                int ByteLen = TempFrame.Length + UartComFrame.DfuHeaderSize + UartComFrame.DfuCrcSize;
                                // A frame whose header has arrived but whose body has not is left
                                // whole in the queue, and the break waits for more data.
                                if (i >= ByteLen)
                                {
                                    if (CrcCode == TempFrame.Crc)
                                    {
                                        MessageInfo.SendMessage(this, MessageInfo.MessageType.DebugMessage, "<AnalyzeData> New frame received");
                                        ReceivedDfuFrames.Add(TempFrame);
                                    }
                                    else
                                    {
                                        MessageInfo.SendMessage(this, MessageInfo.MessageType.DebugMessage, "<AnalyzeData> Received frame with wrong crc");
                                    }
                                    // The whole frame is consumed whether the CRC matched or not,
                                    // so a corrupt frame is logged and dropped without blocking
                                    // the frames behind it.
                                    DeleteQueueBytes(ByteLen);
                                    i = i - ByteLen;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Without a start marker one byte is discarded and the check
                                // repeats, which resynchronises on the next marker in noisy data.
                                DeleteQueueBytes(1);
                                i--;
                            }
                        }
                    }
                }
            }
            catch
            {
                MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "UART EVENT ERROR - In <AnalyzeData>");
            }
        }
        /**
         * @brief Function to open or close connection with serial port
         * @param sender
         * @param e
         */
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                // The same button both opens and closes: a closed port is opened with the selected
                // name, an open port is closed.
                if (CurrentSerialPort.IsOpen == false)
                {
                    try
                    {
                        if (ListComPort.SelectedItem != null)
                        {
                            // Fixed settings: 115200 baud and a 100 ms write timeout; the other
                            // SerialPort settings keep their defaults.
                            CurrentSerialPort.PortName = ListComPort.SelectedItem.ToString();
                            CurrentSerialPort.BaudRate = 115200;
                            CurrentSerialPort.WriteTimeout = 100;
                            // The handler is subscribed on every open of the same SerialPort
                            // object.
                            CurrentSerialPort.DataReceived += new SerialDataReceivedEventHandler(this.UartReceiveData);
                            CurrentSerialPort.Open();
                            // Mono never raises DataReceived, so there the port is polled while it
                            // stays open; an error from the closed port ends the polling.
                            if (Type.GetType("Mono.Runtime") != null)
                            {
                                new Thread(() =>
                                {
                                    try
                                    {
                                        while (CurrentSerialPort.IsOpen)
                                        {
                                            if (CurrentSerialPort.BytesToRead > 0)
                                            {
                                                UartReceiveData(CurrentSerialPort, null);
                                            }
                                            Thread.Sleep(1);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }) { IsBackground = true }.Start();
                            }
                            MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "Connection with " + CurrentSerialPort.PortName + " was established");
                            ChangeConnectButtonStatus(ComPortStatus.Connected);
                            // A Thread can be started only once, so the flag keeps a second
                            // Connect from calling Start again; after a reconnect the worker that
                            // is already running continues.
                            if (UpdateThreadIsActive == false)
                            {
                                /**Create new thread if isn't created*/
                                UpdateThread.Start(this);
                                UpdateThreadIsActive = true;
                            }
                        }
                        else
                        {
                            MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "Com port is not selected");
                        }
                    }
                    catch
                    {
                        ChangeConnectButtonStatus(ComPortStatus.Error);
                        MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "Connection not established");
                    }
                }
                else
                {
                    // The button is reset and the log entry written before Close, so the UI shows
                    // the change even if Close throws into the outer catch.
                    ChangeConnectButtonStatus(ComPortStatus.Dissconected);
                    MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "Connection closed");
                    // Closing also ends the Mono polling loop, whose while condition checks
                    // IsOpen.
                    CurrentSerialPort.Close();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Selecting a port does nothing by itself; the choice is read only when Connect is
        /// pressed.
        /// </summary>
        private void ListComPort_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {


        }

        private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void button1_Click_1(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            {
                openFileDialog1.InitialDirectory = "c:\\";
                // Only .bin files are offered; the chosen path is stored and shown in txBxFile.
                openFileDialog1.Filter = "Binary file (*.bin)|*.bin";
                openFileDialog1.FilterIndex = 1;
                openFileDialog1.RestoreDirectory = true;

                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    filePath = openFileDialog1.FileName;
                    MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "File path " + filePath + " was loaded");
                    txBxFile.Text = filePath;
                }
            }
        }

        /// <summary>
        /// Pressing Update while idle arms an update for the ID in UpdateIdTextBox; pressing it
        /// again while one runs only clears the flag and the colour.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            Boolean UpdateRunning = false;
            Boolean UartConnected = false;
            GetConnectionVariables(ref UartConnected, ref UpdateRunning);
            try
            {
                // The text box wins over the dialog, so a path typed by hand is used as well.
                filePath = txBxFile.Text;
                // GetFullPath throws on an empty or malformed path, which lands in the outer catch
                // and its "File path is not set" message; the result itself is not used.
                var fullPath = Path.GetFullPath(filePath);
                if (UpdateInProgress == false)
                {
                    // With the port closed, the click does nothing and logs no message.
                    if (UartConnected == true)
                    {
                        try
                        {
                            // Parse rejects text that is not a number and values outside 0 to
                            // 65535: "70000" goes to the catch below, leaving the state and flag
                            // unchanged.
                            CurrentUpdatedId = UInt16.Parse(UpdateIdTextBox.Text);
                            // The state is set before the flag: the worker, seeing the flag in
                            // AT service, moves on to Init by itself, and must not skip it.
                            DeviceCom.InitState();
                            UpdateInProgress = true;
                            buttonUpdate.BackColor = Color.Green;
                        }
                        catch
                        {
                            MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "Update not started, ID is not correct");
                        }
                    }
                }
                else
                {
                    // Cancelling only clears the flag; stopping the transfer is left to the worker
                    // noticing it.
                    buttonUpdate.BackColor = Color.Empty;
                    UpdateInProgress = false;
                }
            }
            catch
            {
                MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "File path is not set");
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The worker loops forever, so it is aborted on close; when the thread was never
            // started, there is nothing to stop.
            if (UpdateThreadIsActive == true)
            {
                UpdateThread.Abort();
            }
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }
        
        /// <summary>
        /// Returns the validated text of field Index (0 to 5), or null when the field is not there
        /// or the value does not fit ParamType; the send handler treats null as a wrong parameter.
        /// </summary>
        private String GetParamField(int Index, ParameterType ParamType)
        {
            String TempStr = null;
            try {
                // An index outside 0 to 5 leaves TempStr null, which every type check below turns
                // into a null result.
                switch (Index)
                {
                    case 0:
                        TempStr = ParamField1.Text;
                        break;
                    case 1:
                        TempStr = ParamField2.Text;
                        break;
                    case 2:
                        TempStr = ParamField3.Text;
                        break;
                    case 3:
                        TempStr = ParamField4.Text;
                        break;
                    case 4:
                        TempStr = ParamField5.Text;
                        break;
                    case 5:
                        TempStr = ParamField6.Text;
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                return null;
            }

            switch (ParamType)
            {
                case ParameterType.Bool:
                    {
                        try
                        {
                            // Only 0 or 1 passes; "2" or "yes" gives null. A passing value is
                            // returned as typed, so "01" stays "01".
                            var BoolParam = Byte.Parse(TempStr);
                            if ((BoolParam != 0) && (BoolParam != 1))
                            {
                                return null;
                            }
                        }
                        catch 
                        {
                            return null;
                        }
                    }
                    break;
                case ParameterType.Byte1:
                    try
                    {
                        // The value is rebuilt from the parsed byte, so "007" is sent as "7";
                        // "300" overflows and gives null.
                        return Byte.Parse(TempStr).ToString();
                    }
                    catch
                    {
                       return null;
                    }
                case ParameterType.Byte4:
                    try
                    {
                        // Same rebuilding for 32-bit values: "+42" becomes "42", and values beyond
                        // the Int32 range give null.
                        return Int32.Parse(TempStr).ToString();
                    }
                    catch
                    {
                        return null;
                    }
                case ParameterType.String:
                    // String parameters go out unchecked and unquoted, so a comma typed here
                    // becomes a parameter separator in the command.
                    return TempStr;
                default:
                    break;
            }
            return TempStr;
            
        }
        /// <summary>
        /// Clears and disables all six fields and restores the default labels. Resetting
        /// ActiveParamField to 0 is what limits the next send to the fields enabled after this
        /// call.
        /// </summary>
        private void ResetParamNames()
        {
            ParamLabel1.Text = "Param1";
            ParamField1.Enabled = false;
            ParamField1.Text = "";
            ParamLabel2.Text = "Param2";
            ParamField2.Text = "";
            ParamField2.Enabled = false;
            ParamLabel3.Text = "Param3";
            ParamField3.Text = "";
            ParamField3.Enabled = false;
            ParamField3.Text = "";
            ParamLabel4.Text = "Param4";
            ParamField4.Text = "";
            ParamField4.Enabled = false;
            ParamLabel5.Text = "Param5";
            ParamField5.Text = "";
            ParamField5.Enabled = false;
            ParamLabel6.Text = "Param6";
            ParamField6.Text = "";
            ParamField6.Enabled = false;
            ActiveParamField = 0;

        }
        /// <summary>
        /// Enables one field and labels it. The counter goes up even for an index outside 0 to 5,
        /// so ActiveParamField counts calls, not visible fields.
        /// </summary>
        private void ChangeParamName(int Index, String Name)
        {
            switch (Index)
            {
                case 0:
                    ParamLabel1.Text = Name;
                    ParamField1.Enabled = true;
                    break;
                case 1:
                    ParamLabel2.Text = Name;
                    ParamField2.Enabled = true;
                    break;               
                case 2:
                    ParamLabel3.Text = Name;
                    ParamField3.Enabled = true;
                    break;

                case 3:
                    ParamLabel4.Text = Name;
                    ParamField4.Enabled = true;
                    break;

                case 4:
                    ParamLabel5.Text = Name;
                    ParamField5.Enabled = true;
                    break;

                case 5:
                    ParamLabel6.Text = Name;
                    ParamField6.Enabled = true;
                    break;

                default:
                    break;
            }
            ActiveParamField++;
        }
        /// <summary>
        /// Number of parameters of the selected command. Only ResetParamNames sets it back to 0,
        /// and each ChangeParamName adds one.
        /// </summary>
        private int ActiveParamField = 0;


        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The bounds check guards the positional mapping between list items and
            // DeviceCom.AtCommands.
            if ((AtListBox.SelectedItem != null) && (AtListBox.SelectedIndex < DeviceCom.AtCommands.Count))
            {
                var SelectedAtCmd = DeviceCom.AtCommands.ElementAt(AtListBox.SelectedIndex);
                CommandBrief.Text = SelectedAtCmd.Description;
                // Resetting first keeps fields left enabled by the previously selected command,
                // which may have had more parameters, from leaking into the new one.
                ResetParamNames();
                for (int i = 0; i < SelectedAtCmd.GetLength(); i++)
                {
                    var TempParameter = SelectedAtCmd.GetParameter(i);
                    ChangeParamName(i, TempParameter.GetName());
                }
            }
        }

        /// <summary>
        /// Builds an AT command from the selected list entry and its parameter fields, or takes the
        /// free text when nothing is selected, and queues it on DeviceCom; nothing is sent while
        /// the port is closed or an update runs.
        /// </summary>
        private void button1_Click_2(object sender, EventArgs e)
        {
            AtCommand SelectedAtCmd;
            // Example: a set-type command NAME with a byte parameter "5" and a string "abc" gives
            // "AT+NAME=5,abc"; a get type adds "?" and an execute type adds nothing.
            String TempStr = "AT+";
            if (CurrentSerialPort.IsOpen == true)
            {
                if (UpdateInProgress == false)
                {
                    if (AtListBox.SelectedItem != null)
                    {
                        if ((AtListBox.SelectedIndex) < DeviceCom.AtCommands.Count)
                        {
                            SelectedAtCmd = DeviceCom.AtCommands.ElementAt(AtListBox.SelectedIndex);
                            AtCommandType AtType = SelectedAtCmd.GetAtType();
                            switch (AtType)
                            {
                                case AtCommandType.AtGet:
                                    {
                                        TempStr = TempStr + AtListBox.SelectedItem.ToString() + "?";
                                    }
                                    break;
                                case AtCommandType.AtSet:
                                    {
                                        TempStr = TempStr + AtListBox.SelectedItem.ToString() + "=";
                                    }
                                    break;
                                case AtCommandType.AtExecute:
                                    {
                                        TempStr = TempStr + AtListBox.SelectedItem.ToString();
                                    }
                                    break;
                            }

                            // Commas go only between parameters, never after the last one; with
                            // zero parameters the prefix and command name are sent alone.
                            for (int i = 0; i < ActiveParamField; i++)
                            {
                                if (i != 0)
                                {
                                    TempStr = TempStr + ",";
                                }
                                ParameterType ParamType = SelectedAtCmd.GetParameter(i).GetParamType();
                                // The first invalid field aborts the whole send, so a partly built
                                // command is never queued.
                                if(GetParamField(i, ParamType) != null)
                                {
                                    TempStr = TempStr + GetParamField(i, ParamType);
                                }
                                else
                                {
                                    MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "Wrong parameter values");
                                    return;
                                }
                            }
                            // The command is only queued; the worker thread writes it to the port
                            // later.
                            DeviceCom.AddNewAtCommandToSend(TempStr);
                        }
                    }
                    else
                    {
                        // Free text is sent exactly as typed, with no "AT+" prefix added, and the
                        // box is cleared once it is queued.
                        if(txNewCommand.Text != "")
                        {
                            DeviceCom.AddNewAtCommandToSend(txNewCommand.Text);
                            txNewCommand.Text = "";
                        }
                        else
                        {
                            MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "No command");
                        }
                    }
                }
                else
                {
                    MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "Device is in upgrade state");
                }
            }
            else
            {
                MessageInfo.SendMessage(this, MessageInfo.MessageType.SystemMessage, "Serial port is not open");
            }

        }

        /// <summary>
        /// Typing clears the list selection, so the next Send takes the free-text path instead of
        /// the selected command.
        /// </summary>
        private void txNewCommand_TextChanged(object sender, EventArgs e)
        {
            AtListBox.SelectedItem = null;
            ResetParamNames();
            CommandBrief.Text = "";
        }

        private void ButtonClear_Click(object sender, EventArgs e)
        {
            this.TxBxLog.Clear();
        }

        private void label1_Click_1(object sender, EventArgs e)
        {

        }

        private void ParamField1_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clicking into the box has the same effect as typing in it, so the free-text path is
        /// chosen even before anything is changed.
        /// </summary>
        private void txNewCommand_Click(object sender, EventArgs e)
        {
            AtListBox.SelectedItem = null;
            ResetParamNames();
            CommandBrief.Text = "";
        }

        private void label2_Click(object sender, EventArgs e)
        {

        }

        private void AtCommandBrief_Enter(object sender, EventArgs e)
        {

        }
    }
}
