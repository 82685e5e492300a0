using System;
using System.Collections.Generic;
using System.Linq;


namespace DeviceFirmwareUpdate
{
    /// <summary>
    /// Message analysis class. 
    /// </summary>
    public class MessageInfo
    {
        /// <summary>
        /// Tx/RX message type. SYSTEM message type is used
        /// to display the AT results
        /// </summary>
        public enum MessageType
        {
            SystemMessage = 0,
            ReceivedMessage,
            TransmitedMessage,
            DebugMessage,
            /// <summary>
            /// Marks the end of the list and is not a real message type.
            /// </summary>
            MessageLast,

        }

        private const String MessageSystemText = "SYSTEM";
        private const String RxMessageText = "RX";
        private const String TxMessageText = "TX";
        private const String UnknownMessageText = "UNKNOWN";
        private const String DebugMessageText = "DEBUG";

        /// <summary>
        /// Methods that analyzes and finds certain descriptors in the supplied message
        /// and the appends those descriptor as a textual descriptor. 
        /// </summary>
        /// <param name="Message"> Message to be analyzed</param>
        public static void AnalyzeDescriptors(ref String Message)
        {
            // Lets try and look for all possible codes

            // PCODE
            int DescriptorValue = 0;

            // Order matters: "PCODE:" and "MANCODE:" both contain "CODE:", so PCODE must be tested
            // first, and a MANCODE message already matches the CODE test.
            if (FindDescriptorValue(Message, "PCODE:", ref DescriptorValue, System.Globalization.NumberStyles.HexNumber))
            {
                // Only the first code found is labelled, and the label goes at the end, for
                // example "PCODE:3003" becomes "PCODE:3003(CYRARIA_T - Temperature Sensor)".
                Message = Message.Insert(Message.Length, "(" + RfpDescriptors.FindDescriptor(RfpDescriptors.DescriptorType.PRODUCT_DESCRIPTOR, DescriptorValue) + ")");
                return;
            }

            // Parsed as decimal, unlike the other two codes.
            if (FindDescriptorValue(Message, "CODE:", ref DescriptorValue, System.Globalization.NumberStyles.Integer))
            {
                Message = Message.Insert(Message.Length, "(" + RfpDescriptors.FindDescriptor(RfpDescriptors.DescriptorType.CODE_DESCRIPTOR, DescriptorValue) + ")");
                return;
            }

            if (FindDescriptorValue(Message, "MANCODE:", ref DescriptorValue, System.Globalization.NumberStyles.HexNumber))
            {
                Message = Message.Insert(Message.Length, "(" + RfpDescriptors.FindDescriptor(RfpDescriptors.DescriptorType.MANCODE_DESCRIPTOR, DescriptorValue) + ")");
                return;
            }            
        }

        /// <summary>
        /// Finds a descriptor value string in the supplied message, parses it and returns
        /// the numerical value.
        /// </summary>
        /// <param name="Message">Message that is to be analyzed</param>
        /// <param name="CodeString">String to look up in the message</param>
        /// <param name="Value">Numerical value that has been found in the string as a return value</param>
        /// <param name="NumStyle">Defines the parsing of the string to a number.i.e. hex or decimal</param>
        /// <returns>Returns true of the string defined in the CodeString is found. Otherwise, it returns false</returns>
        public static bool FindDescriptorValue(String Message, String CodeString, ref int Value, System.Globalization.NumberStyles NumStyle)
        {
            int DescriptorStart = 0;
            String Code;
            bool Found;


            if (Message.Contains(CodeString))
            {
                try
                {
                     // Only the code string itself is removed; all the other text stays and is
                     // parsed as well, so the message must consist of the code string and the
                     // number alone.
                     DescriptorStart = Message.IndexOf(CodeString, 0);
                     Code = Message.Remove(DescriptorStart, CodeString.Length);
                     // int.Parse throws on any leftover text or overflow; the catch reports this
                     // as not found.
                     Value = int.Parse(Code, NumStyle);
                     Found = true;
                }
                catch
                {
                    Found = false;
                }
            }
            else
            {
                return false;
            }

            return Found;
        }

        /// <summary>
        /// Appends and displays the message type in front of the rest of the supplied message
        /// Different message formatting is supported for SYSTEM, RX and TX message types.
        /// </summary>
        /// <param name="FormObject"> The form object that holds the timestamp and the message 
        /// text received or transmitted</param>
        /// <param name="Type">The message type received or transmitted </param>
        /// <param name="Message">The message received or transmitted</param>
        public static void SendMessage(object FormObject, MessageType Type, String Message)
        {
            // The as cast gives null for anything other than a Form1, and the call at the end
            // would then throw NullReferenceException.
            UpdateApp.Form1 FormObj = FormObject as UpdateApp.Form1;
            String MessageText = "";

            // Timestamp all TX and RX messages
            String Timestamp = DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second + ":" + DateTime.Now.Millisecond;


            if (Type == MessageType.ReceivedMessage)
            {
                MessageText = Timestamp + ": ";
                MessageText += RxMessageText + ": ";
            }
            else if (Type == MessageType.TransmitedMessage)
            {
                MessageText = Timestamp + ": ";
                MessageText += TxMessageText + ": ";
            }
            else if (Type == MessageType.SystemMessage)
            {
                // System messages carry no timestamp.
                MessageText = MessageSystemText + ": ";
            }   
            else if (Type == MessageType.DebugMessage)
            {
                // Debug messages are dropped and never shown.
                return;
            } 
            else
            {
                // MessageLast or any other value is shown with the UNKNOWN prefix.
                MessageText = UnknownMessageText + ": ";
            }
            MessageText += Message;
            FormObj.Msg(MessageText);
        }
    }
}
