/*
 * Runs a firmware update over a serial port as a state machine that advances by one step per call
 * to Execute. Each call first refreshes the port-open and update-in-progress flags from the form,
 * then runs the function for the current UpdateState: AT command service, init, file load, block
 * transfer, firmware check or finish. The file goes out as an 8-byte initial frame (block 0)
 * followed by 256-byte blocks. Each block is sent in one Execute call and its acknowledgement is
 * awaited in the next. Timeouts and retry limits depend on whether the target id is 0 (local) or
 * not (remote). Replies are polled from the form, and all progress lives in instance fields shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using UartFrame;
using System.Xml.Serialization;
using DeviceFirmwareUpdate;

// Terms of notation:
// Initial bytes     – firmware length and CRC32. These bytes are at shown order in the frame.
// Block index       – number of current transmitted frame. Is 0 for initial bytes.
// Block             – 256 bytes frame. Last block may have less than 256 bytes.
// Packet            – part of block with some length or all block.

namespace DfuUpdate
{
    public class ComunicationClass
    {
        /// <summary>
        /// Timing and retry limits, with times in milliseconds. UpdateInit copies either the remote
        /// or the local set into MaxDfuFrameWaitTime, MinDfuFrameWaitTime and TriesMaxNumber.
        /// </summary>
        private const int MaxDfuFrameWaitTimeRemote = 2000;
        private const int MaxDfuFrameWaitTimeLocal = 100;
        private const int RemoteTriesMaxNumber = 10;
        private const int MinDfuFrameWaitTimeLocal = 5;
        private const int MinDfuFrameWaitTimeRemote = 5;
        private const int LocalTriesMaxNumber = 5;
        /// <summary>
        /// These flags are static, so every instance shares them. Execute overwrites them from the
        /// form on each call, and UpdateFinish clears UpdateInProgress.
        /// </summary>
        private static bool ComPortIsOpen = false;
        private static bool UpdateInProgress = false;
        /// <summary>
        /// Set by UpdateInit from the form and read later by UpdateSettings when the Openfile state
        /// runs.
        /// </summary>
        private static string FilePath = "";
        /// <summary>
        /// Active frame-reply timing set by UpdateInit. A frame wait polls every
        /// MinDfuFrameWaitTime ms until MaxDfuFrameWaitTime ms have passed: 100/5 = 20 polls
        /// locally, 2000/5 = 400 polls remotely.
        /// </summary>
        private int MaxDfuFrameWaitTime;
        private int MinDfuFrameWaitTime;
        private int TriesMaxNumber = LocalTriesMaxNumber;
        /// <summary>
        /// Counts consecutive timeouts. The wait functions report DataMaxTriesExceed once it
        /// exceeds TriesMaxNumber, for example on the sixth timeout when the limit is 5. NextState,
        /// UpdateInit, a matching ack and the exceed itself reset it to 0.
        /// </summary>
        private int CurrentTriesNumber;
        private PayloadLength CurrentPayloadLength;
        private byte CurrentFunction;        
        /// <summary>
        /// Holds the whole firmware image read by UpdateSettings; PrepareFrame slices 256-byte
        /// blocks out of it.
        /// </summary>
        private byte[] FileByte;
        private DfuSettings MyDfuSettings;
        private UpdateState CurrentUpdateState;
        private UpdateApp.Form1 AppParam;
        private UartComFrame UartDfuFrame;
        private DfuState CurrentDfuState;
        /// <summary>
        /// isRequired makes the next transmit step rebuild the Tx frame from BlockIndex.
        /// isNotRequired resends the frame already held in UartDfuFrame unchanged.
        /// </summary>
        private TxBufferInitState UpdateRequired;
        /// <summary>
        /// Alternates on every DfuProcessFunction call, so one call sends a frame and the next
        /// waits for its reply.
        /// </summary>
        private DfuDirection CurrentDirection;
        /// <summary>
        /// Set to WaitForRestart by DfuProcessFunction after the last block is acknowledged, then
        /// moved on by CheckFirmwareFunction.
        /// </summary>
        private CheckFirmwareState FirmwareStatus;
        private StringComparer stringComparer = StringComparer.OrdinalIgnoreCase;
        /// <summary>
        /// Target device id taken from the form; 0 selects the local timing and the version and
        /// restart checks, any other value selects the remote path.
        /// </summary>
        private ushort CurrentId;

        /// <summary>
        /// Filled once by the constructor from the XML description list.
        /// </summary>
        public volatile List<AtCommand> AtCommands = new List<AtCommand>();
        /// <summary>
        /// FIFO queue fed by AddNewAtCommandToSend and drained by AtServiceFunc, one command per
        /// call while no update runs.
        /// </summary>
        private volatile List<string> AtCommandToSend = new List<string>();

        public enum CheckFirmwareState
        {
            WaitForRestart,
            WaitForDeviceInfo,
        }
        public enum DfuDirection
        {
            DfuDirectionTransmit,
            DfuDirectionReceive,
        }
        public enum DfuState
        {
            DfuVersion,
            DfuInit,
            DfuInProgress,
        }
        public enum FunctionStatus
        {
            StatusOk,
            StatusInProgress,
            StatusUpdateError,
            StatusFileError,
            StatusInitError,
            StatusUnknownError,
        }
        public enum PayloadLength
        {
            /// <summary>
            /// Byte counts used directly as payload array sizes and as the frame Length field.
            /// </summary>
            PayloadFrameLength = 256,
            PayloadInitialFrameLength = 8,
        }
        private enum ReceiveDataStatus
        {
            DataReceived,
            DataNotReceived,
            DataMaxTriesExceed
        }
        public enum TxBufferInitState
        {
            isRequired,
            isNotRequired,
        }
        public enum UartMessageType
        {
            AtMessage = 0,
            DfuMEssage =1,
        }

        /// <summary>
        /// NextState adds 1 to move on, so this declaration order is the order the states run in,
        /// from AtService (0) to Finish (5).
        /// </summary>
        public enum UpdateState
        {
            AtService = 0,             
            Init,
            Openfile,
            Update,
            CheckFirmware,
            Finish
        }
        public ComunicationClass()
        {
            //Загрузка  At команд из файла
            AtCommandsDescriptionList Tmp = new AtCommandsDescriptionList();
            AtCommandsDescriptionList.Deserialize(ref Tmp, "CommandList.xml");
            for (int i = 0; i < Tmp.CommandList.Length; i++)
            {
                // The description text holds the four characters backslash, r, backslash, n; this
                // turns them into a real CRLF line break.
                Tmp.CommandList[i].Description = Tmp.CommandList[i].Description.Replace(@"\r\n", "\r\n");
                AtCommands.Add(Tmp.CommandList[i]);
            }

        }
        //Обновление  параметров формы
        public void UpdateAppParam(UpdateApp.Form1 Param)
        {
            AppParam = Param;
        }
        //Инициализации состояний
        public void InitState()
        {
            CurrentUpdateState = UpdateState.Init;
        }
        public void AtState()
        {
            CurrentUpdateState = UpdateState.AtService;
        }
        public void EndState()
        {
            CurrentUpdateState = UpdateState.Finish;
        }
        /// <summary>
        /// Steps to the following state and wraps from Finish back to AtService; for example Update
        /// (3) becomes CheckFirmware (4). The retry counter is cleared so the new state starts with
        /// its full number of tries.
        /// </summary>
        public void NextState()
        {
            //Последовательное переключение состояний, до ошидания At команд
            if (CurrentUpdateState < UpdateState.Finish)
            {
                CurrentUpdateState = CurrentUpdateState + 1;
            }
            else
            {
                CurrentUpdateState = UpdateState.AtService;
            }
            CurrentTriesNumber = 0;
        }
        //Функция выполнения состояний.
        public FunctionStatus Execute()
        {
            //Определяем наличие порта и обновления
            AppParam.GetConnectionVariables(ref ComPortIsOpen, ref UpdateInProgress);
            // Runs one step of the current state. StatusInProgress means the step should be
            // repeated by calling again. StatusOk means the step finished, and the other values
            // report errors. Nothing here changes CurrentUpdateState; the state functions and the
            // public state setters do that.
            switch (CurrentUpdateState)
            {
                case UpdateState.AtService:
                    {
                        return AtServiceFunc();
                    }
                case UpdateState.Init:
                    {
                        return UpdateInit();
                    }
                case UpdateState.Openfile:
                    {
                        return UpdateSettings();
                    }
                case UpdateState.Update:
                    {
                        return Update();
                    }
                case UpdateState.CheckFirmware:
                    {
                        return CheckFirmwareFunction();
                    }
                case UpdateState.Finish:
                    {
                        return UpdateFinish();
                    }
                default:
                    {
                        return FunctionStatus.StatusUnknownError;
                    }
            }
        }

        /// <summary>
        /// Only queues the command; it is written to the port later by AtServiceFunc and only while
        /// no update is in progress.
        /// </summary>
        public void AddNewAtCommandToSend(string Command)
        {
            AtCommandToSend.Add(Command);
        }
        /// <summary>
        /// While an update runs it returns StatusOk at once without touching the queue. Otherwise
        /// it sends at most one queued command per call, taking the oldest first, and always
        /// reports StatusInProgress.
        /// </summary>
        private FunctionStatus AtServiceFunc()
        {
            if (UpdateInProgress) return FunctionStatus.StatusOk;
            //Отправка команд, которые находятся в очереди на отправку
            if (AtCommandToSend.Count > 0)
            {
                string Command = AtCommandToSend.First();
                AtCommandToSend.Remove(Command);
                SendFrame(Command);
            }
            return FunctionStatus.StatusInProgress;
        }
        /// <summary>
        /// Clears the update flag both locally and in the form, switches the form back to AT
        /// messages and empties its AT list. It then returns to AtService, so the next Execute call
        /// serves the command queue again.
        /// </summary>
        private FunctionStatus UpdateFinish()
        {
            UpdateInProgress = false;
            AppParam.SetUpdateVariable(UpdateInProgress);
            MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Update finished");
            AppParam.UpdateMessageType(UartMessageType.AtMessage);
            AppParam.ClearAtList();
            AtState();
            return FunctionStatus.StatusOk;
        }
        //Функция выполнения структурного автомата обновлений
        private FunctionStatus Update()
        {
            // Inner machine running DfuVersion, then DfuInit, then DfuInProgress. When a sub-step
            // succeeds it moves on but returns StatusInProgress, so the outer state stays Update
            // until DfuProcessFunction reports the final block with StatusOk. Any other sub-step
            // result, such as StatusInProgress or StatusUnknownError, falls through and is
            // returned as is.
            FunctionStatus TmpState = FunctionStatus.StatusInProgress;
            switch (CurrentDfuState)
            {
                //Функция получения версии
                case DfuState.DfuVersion:
                    {
                        TmpState = DfuVersionFunction();
                        if (TmpState == FunctionStatus.StatusOk)
                        {
                            CurrentDfuState = DfuState.DfuInit;
                            return FunctionStatus.StatusInProgress;
                        }
                        if (TmpState == FunctionStatus.StatusInitError)
                        {
                            return FunctionStatus.StatusInitError;
                        }
                        break;
                    }
                //Инициализация обновления
                case DfuState.DfuInit:
                    {
                        TmpState = DfuInitFunction();
                        if (TmpState == FunctionStatus.StatusOk)
                        {
                            CurrentDfuState = DfuState.DfuInProgress;
                            return FunctionStatus.StatusInProgress;
                        }
                        if (TmpState == FunctionStatus.StatusInitError)
                        {
                            return FunctionStatus.StatusInitError;
                        }
                        break;
                    }
                //Пакетная отправка
                case DfuState.DfuInProgress:
                    {
                            return DfuProcessFunction();
                    }
                default:
                    {
                        return FunctionStatus.StatusUnknownError;
                    }
            }
            return TmpState;
        }
        /// <summary>
        /// Needs both an active update and an open port. With no update pending it falls back to
        /// AtService and returns StatusInProgress; with an update but no port it returns
        /// StatusInitError.
        /// </summary>
        private FunctionStatus UpdateInit()
        {
            if (UpdateInProgress)
            {
                //Если есть акитвность на COM-порту, то WAIT, если нет, то выход с ошибкой
                if (ComPortIsOpen)
                {
                    CurrentTriesNumber = 0;
                    CurrentId = AppParam.CurrentUpdatedId;
                    UpdateRequired = TxBufferInitState.isRequired;
                    // Resetting these makes the next transfer begin with the version query and
                    // rebuild the first Tx frame from BlockIndex.
                    CurrentDfuState = DfuState.DfuVersion;
                    //Если обновляем самого себя, то интервалы для ответа изменяются, 
                    //также количество попыток

                    if (CurrentId == 0)
                    {
                        MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Local device update");
                        MaxDfuFrameWaitTime = MaxDfuFrameWaitTimeLocal;
                        MinDfuFrameWaitTime = MinDfuFrameWaitTimeLocal;
                        TriesMaxNumber = LocalTriesMaxNumber;
                    }
                    else
                    {
                        MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Remote device update");
                        MaxDfuFrameWaitTime = MaxDfuFrameWaitTimeRemote;
                        MinDfuFrameWaitTime = MinDfuFrameWaitTimeRemote;
                        TriesMaxNumber = RemoteTriesMaxNumber;
                    }
                    // A fresh frame object is created, so no Tx or Rx frame from an earlier update
                    // is reused.
                    UartDfuFrame = new UartComFrame();
                    CurrentDirection = DfuDirection.DfuDirectionTransmit;
                    AppParam.ClearAtList();
                    FilePath = AppParam.GetFilePath();
                    return FunctionStatus.StatusOk;
                }
                else
                {
                    return FunctionStatus.StatusInitError;
                }
            }
            AtState();
            return FunctionStatus.StatusInProgress;
        }
        /// <summary>
        /// Loads the file and derives the block count and CRC. For a 1000-byte file, 1000 / 256 = 3
        /// with remainder 232, so LastBlockIndex becomes 4. Together with block 0 that makes five
        /// frames. BlockIndex starts at 0 in the new DfuSettings, so the transfer opens with the
        /// initial frame.
        /// </summary>
        private FunctionStatus UpdateSettings()
        {
            MyDfuSettings = new DfuSettings();
            try
            {
                FileStream DfuFile = File.OpenRead(FilePath);

                MyDfuSettings.Length = (uint)DfuFile.Length;
                MyDfuSettings.LastBlockIndex = (ushort)(MyDfuSettings.Length / 256);
                if (MyDfuSettings.Length % 256 > 0)
                {
                    MyDfuSettings.LastBlockIndex = (ushort)(MyDfuSettings.LastBlockIndex + 1);
                }
                FileByte = new byte[MyDfuSettings.Length];
                DfuFile.Read(FileByte, 0, (int)MyDfuSettings.Length);
                // The CRC covers the whole file, starts from 0xffffffff and is sent to the device
                // inside the block 0 payload.
                MyDfuSettings.Crc = UartComFrame.Crc32ForTalravio2(0xffffffff, FileByte, MyDfuSettings.Length);
                DfuFile.Close();
            }
            catch
            {
                MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Error in file reading");
                return FunctionStatus.StatusFileError;
            }
            return FunctionStatus.StatusOk;
        }
        /// <summary>
        /// Serialises the Tx frame that PrepareFrame last built, so PrepareFrame must have run
        /// since UartDfuFrame was created. The byte count is 7 header bytes + payload + 4 CRC
        /// bytes: 19 for block 0 and 267 for a data block. Exceptions, for example from a closed
        /// port, become StatusUpdateError.
        /// </summary>
        private FunctionStatus SendFrame(byte Function)
        {
            AppParam.UpdateMessageType(UartMessageType.DfuMEssage);
            ushort FrameLength = 0;
            try
            {
                FrameLength = UartDfuFrame.TxBytesLen();
                byte[] TxBytes = new byte[FrameLength];
                UartDfuFrame.SetTxBytes(ref TxBytes);
                AppParam.CurrentSerialPort.Write(TxBytes, 0, FrameLength);
                return FunctionStatus.StatusOk;
            }
            catch
            {
                MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Error in Frame sending");
                return FunctionStatus.StatusUpdateError;

            }
        }


        /// <summary>
        /// WriteLine adds the port's newline to the command, and the command is logged only after a
        /// write that did not throw. DfuWaitForRestart passes an empty string, which sends just the
        /// newline.
        /// </summary>
        private FunctionStatus SendFrame(string Command)
        {
            AppParam.UpdateMessageType(UartMessageType.AtMessage);
            try
            {
                AppParam.CurrentSerialPort.WriteLine(Command);
                MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.TransmitedMessage, Command);
                return FunctionStatus.StatusOk;
            }
            catch
            {
                return FunctionStatus.StatusUpdateError;
            }
        }
        /// <summary>
        /// Runs after the last block. It first waits for the device's OK after restart, then asks
        /// for the version, and reports StatusOk only once that reply arrives; every other case
        /// returns StatusInProgress.
        /// </summary>
        private FunctionStatus CheckFirmwareFunction()
        {
            switch(FirmwareStatus)
            {
                case CheckFirmwareState.WaitForRestart:
                {
                    if(DfuWaitForRestart() == FunctionStatus.StatusOk)
                    {
                        MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Wait for device info");
                        FirmwareStatus = CheckFirmwareState.WaitForDeviceInfo;
                    }
                    break;
                }
                case CheckFirmwareState.WaitForDeviceInfo:
                {
                    if(DfuVersionFunction()== FunctionStatus.StatusOk)
                    {
                        return FunctionStatus.StatusOk;
                    }
                    break;
                }
            }
            return FunctionStatus.StatusInProgress;
        }
        /// <summary>
        /// Only the local device (id 0) is queried, with AT+VER?, polling every 10 ms up to 100 ms
        /// for a reply containing STOP. A remote id succeeds at once.
        /// </summary>
        private FunctionStatus DfuVersionFunction()
        {
            string ExpectedAnswer = "STOP";
            string ReceivedMessage = "";
            if (CurrentId == 0)
            {
                return (SendAtAndWaitForAnswer("AT+VER?", ExpectedAnswer, 10, MaxDfuFrameWaitTimeLocal, ref ReceivedMessage));
            }
            else return FunctionStatus.StatusOk;
        }
        /// <summary>
        /// Sends a bare newline and polls every 100 ms for up to 5000 ms, which is 50 polls, for a
        /// reply containing OK; only the local device is checked.
        /// </summary>
        private FunctionStatus DfuWaitForRestart()
        {
            string ExpectedAnswer = "OK";
            string ReceivedMessage = "";
            if (CurrentId == 0)
            {
                return (SendAtAndWaitForAnswer("", ExpectedAnswer, MaxDfuFrameWaitTimeLocal, 5000, ref ReceivedMessage));
            }
            else return FunctionStatus.StatusOk;
        }
        /// <summary>
        /// Sends the command and waits for one reply. A reply containing AtAnswer gives StatusOk
        /// and a NOT_ACCEPTED reply gives StatusUnknownError. A timeout gives StatusInProgress, so
        /// the next Execute call sends the command again. Running past the retry limit gives
        /// StatusFileError.
        /// </summary>
        private FunctionStatus SendAtAndWaitForAnswer(string Command, string AtAnswer, int MinTime, int MaxTime, ref string ReceivedMessage)
        {

            bool AnswerReceived = false;
            while (!AnswerReceived)
            {
                string TmpMessage = "";
                SendFrame(Command);
                ReceiveDataStatus DataReceivedTmp = CheckifMessageIsReceived(ref TmpMessage, MinTime, MaxTime, AtAnswer);
                if (DataReceivedTmp == ReceiveDataStatus.DataReceived)
                {
                    ReceivedMessage = TmpMessage;
                    if (ReceivedMessage.Contains(AtAnswer))
                    {
                        return FunctionStatus.StatusOk;
                    }
                    else if (ReceivedMessage.Contains("NOT_ACCEPTED"))
                    {
                            MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Message is not accepted");
                            return FunctionStatus.StatusUnknownError;
                    }
                }
                else if (DataReceivedTmp == ReceiveDataStatus.DataNotReceived)
                {
                    return FunctionStatus.StatusInProgress;
                }
                else if (DataReceivedTmp == ReceiveDataStatus.DataMaxTriesExceed)
                {
                    return FunctionStatus.StatusFileError;
                }
            }
            return FunctionStatus.StatusInProgress;
        }
        /// <summary>
        /// Asks the device to enter DFU mode for the target id, for example AT+SETDFUMODE=3, and
        /// succeeds on a reply containing MODE:DFU.
        /// </summary>
        private FunctionStatus DfuInitFunction()
        {
            string ReceivedMessage = "";
            string ExpectedAnswer = "MODE:DFU";
            return (SendAtAndWaitForAnswer("AT+SETDFUMODE=" + CurrentId.ToString(), ExpectedAnswer, 10, MaxDfuFrameWaitTimeLocal, ref ReceivedMessage));
        }

        //Подготовка кадра к отправке.
        //Для начального кадра чтение файла не производится, т.к. он уже в начале и имеет 8 байт.
        private void PrepareFrame()
        {
            byte[] Payload;
            //Первый кадр, который содержит 8 байт - ЦРС и длину фалйа
            if (MyDfuSettings.BlockIndex == 0)
            {
                // Block 0 carries 8 bytes, the file CRC and then its length, each little-endian,
                // under function code 0x00.
                CurrentPayloadLength = PayloadLength.PayloadInitialFrameLength;
                Payload = new byte[(ushort)CurrentPayloadLength];
                UartDfuFrame.InitialBytes(ref Payload, MyDfuSettings.Crc, MyDfuSettings.Length);
                CurrentFunction = 0x00;
                UartDfuFrame.SetTxFrame(CurrentFunction, (ushort)CurrentPayloadLength, Payload, MyDfuSettings.BlockIndex);
            }
            //Остальные кадры полностью заполнены 256 байтами.
            else
            {
                CurrentPayloadLength = PayloadLength.PayloadFrameLength;
                Payload = new byte[(ushort)CurrentPayloadLength];
                // Data block n starts at file offset (n - 1) * 256. In the 1000-byte example,
                // block 4 starts at 768 and copies 232 bytes. The other 24 bytes stay zero from
                // the new array, because the Length field is always 256 and the frame CRC covers
                // the padding too.
                Array.Copy(FileByte, (MyDfuSettings.BlockIndex - 1) * 256, Payload, 0, Math.Min((int)CurrentPayloadLength, FileByte.Length - (MyDfuSettings.BlockIndex - 1) * 256));
                CurrentFunction = 0x01;
                UartDfuFrame.SetTxFrame(CurrentFunction, (ushort)CurrentPayloadLength, Payload, MyDfuSettings.BlockIndex);
            }
        }
        /// <summary>
        /// Polls the form's AT answers and sleeps only when none is waiting. A reply that lacks
        /// MessageToSearch and NOT_ACCEPTED is consumed and dropped without counting as a wait.
        /// With MessageToSearch null, any reply is accepted.
        /// </summary>
        private ReceiveDataStatus CheckifMessageIsReceived(ref string Message, int MinWaitTime, int MaxWaitTime, string MessageToSearch = null)
        {
            int WaitTime = 0;
            //Ждем,какие-либо данные
            //Цикл будет выполняться, если ожидание данных будет меньше MaxWaitTime
            do
            {
                Message = AppParam.GetAtAnswer();
                if (Message != null)
                {
                    //Если MessageToSearch не пустое,значит нужен ответ, содержащий конкретную подстроку.
                    if (MessageToSearch != null)
                    {
                        // NOT_ACCEPTED counts as a received reply, so the caller can tell a
                        // refusal from a timeout.
                        if (Message.Contains(MessageToSearch) || Message.Contains("NOT_ACCEPTED"))
                        {
                            return ReceiveDataStatus.DataReceived;
                        }
                    }
                    else
                    {
                        return ReceiveDataStatus.DataReceived;
                    }
                }
                else
                {
                    Thread.Sleep(MinWaitTime);
                    WaitTime = WaitTime + MinWaitTime;
                }
            } while (WaitTime < MaxWaitTime);

            // Reached only after the full wait has passed without a usable reply; each such
            // timeout uses up one try.
            CurrentTriesNumber++;
            if (CurrentTriesNumber > TriesMaxNumber)
            {
                CurrentTriesNumber = 0;
                return ReceiveDataStatus.DataMaxTriesExceed;
            }
            MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Exceed max time for answer");
            return ReceiveDataStatus.DataNotReceived;
        }
        /// <summary>
        /// Unlike the AT version, this one sleeps before each poll and accepts any DFU frame.
        /// Locally it checks every 5 ms for up to 100 ms, and remotely every 5 ms for up to 2000
        /// ms.
        /// </summary>
        private ReceiveDataStatus CheckifMessageIsReceived(ref Frame Message, int MinWaitTime, int MaxWaitTime)
        {
            int WaitTime = 0;
                //Ждем,какие-либо данные
            //Цикл будет выполняться, если ожидание данных будет меньше MaxWaitTime
            while (WaitTime < MaxWaitTime)
            {
                Thread.Sleep(MinWaitTime);
                WaitTime = WaitTime + MinWaitTime;
                Message = AppParam.GetDfuAnswer();
                if (Message != null)
                {
                        return  ReceiveDataStatus.DataReceived;
                }
            }
                
            CurrentTriesNumber++;
            if (CurrentTriesNumber > TriesMaxNumber)
            {
                CurrentTriesNumber = 0;
                return ReceiveDataStatus.DataMaxTriesExceed;
            }
            MessageInfo.SendMessage(AppParam,MessageInfo.MessageType.SystemMessage, "Exceed max time for answer");
            return ReceiveDataStatus.DataNotReceived;
        }
        //Структурный автомат для пакетной отправки. 
        //Сначала отправляется  Tx кадр, затем получается и упаковывается в структуру Rx кадр.

        private FunctionStatus DfuProcessFunction()
        {
            // One call performs half a round: either it sends the current frame or it waits for
            // the reply to that frame. It fails with StatusUpdateError when the update flag or the
            // port drops, and returns StatusOk only after the last block is acknowledged.
            if (UpdateInProgress)
            {
                if (ComPortIsOpen)
                {
                    //Отправка кадра
                    if (CurrentDirection == DfuDirection.DfuDirectionTransmit)
                    {
                        //Если есть необходимость в заполнении буфера
                        if (UpdateRequired == TxBufferInitState.isRequired)
                        {
                            PrepareFrame();
                        }
                        // Pushes the local update flag to the form before each send, so the form
                        // sees the transfer as active.
                        AppParam.SetUpdateVariable(UpdateInProgress);
                        if (UpdateInProgress)
                        {
                            SendFrame(CurrentFunction);
                        }
                        else
                        {
                            return FunctionStatus.StatusUpdateError;
                        }
                        MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage,"Send " + MyDfuSettings.BlockIndex + " block");
                        CurrentDirection = DfuDirection.DfuDirectionReceive;
                    }
                    else //Ожидание ответа
                    {
                        Frame RawFrame = new Frame();
                        // Uses the timing chosen in UpdateInit for the local or remote target.
                        ReceiveDataStatus Result = CheckifMessageIsReceived(ref RawFrame, MinDfuFrameWaitTime, MaxDfuFrameWaitTime);
                        if (Result == ReceiveDataStatus.DataReceived)
                        {
                            UartDfuFrame.NewRxFrame(RawFrame);
                            ushort BlockIndex = 0;
                            // A valid ack carries a block index. Only an ack for the block just
                            // sent moves the transfer on. An ack for any other index makes the
                            // same stored frame be resent without rebuilding it.
                            if (UartDfuFrame.CheckAck(ref BlockIndex) == UartComFrame.Ack.Ok)
                            {
                                MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Block " + BlockIndex + " received");
                                if (BlockIndex == MyDfuSettings.BlockIndex)
                                {
                                    CurrentTriesNumber = 0;
                                    // The last data block has been acknowledged, so the form goes
                                    // back to AT messages for the restart and version checks in
                                    // CheckFirmwareFunction.
                                    if (MyDfuSettings.BlockIndex == MyDfuSettings.LastBlockIndex)
                                    {
                                        MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Wait for device restart");
                                        AppParam.UpdateMessageType(UartMessageType.AtMessage);
                                        FirmwareStatus = CheckFirmwareState.WaitForRestart;
                                        return FunctionStatus.StatusOk;
                                    }
                                    else
                                    {
                                        MyDfuSettings.BlockIndex++;
                                        UpdateRequired = TxBufferInitState.isRequired;
                                    }
                                }
                                else
                                {
                                    UpdateRequired = TxBufferInitState.isNotRequired;
                                }
                            }
                            else
                            {
                                // A bad ack leaves BlockIndex unchanged, so the next transmit step
                                // sends the same block again.
                                MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Block " + MyDfuSettings.BlockIndex + " received with error");
                            }

                            // Remote targets get a fixed 100 ms pause (the local wait constant)
                            // after every received reply before the next frame goes out.
                            if (CurrentId != 0)
                            {
                                MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Waiting 100 ms before next send");
                                Thread.Sleep(MaxDfuFrameWaitTimeLocal);
                            }
                            CurrentDirection = DfuDirection.DfuDirectionTransmit;
                        }
                        else if (Result == ReceiveDataStatus.DataNotReceived)
                        {
                            // On a timeout the direction flips back, so the next call resends the
                            // current frame; the retry count was already raised by the wait.
                            CurrentDirection = DfuDirection.DfuDirectionTransmit;
                        }
                        else if (Result == ReceiveDataStatus.DataMaxTriesExceed)
                        {
                            MessageInfo.SendMessage(AppParam, MessageInfo.MessageType.SystemMessage, "Device is not responding");
                            return FunctionStatus.StatusUpdateError;
                        }
                    }
                }
                else
                {
                    return FunctionStatus.StatusUpdateError;
                }
                return FunctionStatus.StatusInProgress;
            }
            else
            {
                return FunctionStatus.StatusUpdateError;
            }
        }
    }
}
