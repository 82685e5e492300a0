using System;
using System.Xml.Serialization;

namespace DeviceFirmwareUpdate
{
    /// <summary>
    /// Defines 3 types of AT commands. Get, Set and Execute
    /// </summary>
    public enum AtCommandType
    {
        /// <summary>
        /// Value zero, so it is what a new AtCommand gets by default.
        /// </summary>
        AtGet,                  // AT command of GET type
        AtSet,                  // AT command of SET type
        AtExecute,              // AT Command of Execute type
    };

    /// <summary>
    /// Defines 4 types of accepted parameters for an AT command
    /// </summary>
    public enum ParameterType
    {
        Bool,                   // Single bit
        Byte1,                  // 1 Byte
        /// <summary>
        /// Value two; AtParameter's parameterless constructor sets this type explicitly.
        /// </summary>
        Byte4,                  // 4 Byte
        String,                 // String of characters
    };

}
