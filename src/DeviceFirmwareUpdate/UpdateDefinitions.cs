using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;

namespace DeviceFirmwareUpdate
{
    /// <summary>
    /// AT Command parameter class
    /// </summary>
    public class AtParameter
    {
        /// <summary>
        /// Command parameter name
        /// </summary>
        public String Name;

        /// <summary>
        /// Command parameter type
        /// </summary>
        public ParameterType Type;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AtParameter()
        {
            // XmlSerializer needs a public parameterless constructor; these defaults stand until
            // the XML supplies values.
            Name = "";
            Type = ParameterType.Byte4;
        }

        /// <summary>
        /// AT Parameter constructor
        /// </summary>
        /// <param name="ParameterName"> Name of the AT Parameter</param>
        /// <param name="ParamType"> Type of the AT Parameter</param>
        public AtParameter(String ParameterName, ParameterType ParamType)
        {
            Name = ParameterName;
            Type = ParamType;
        }

        /// <summary>
        /// Getter for parameter name
        /// </summary>
        /// <returns> Name of the parameter</returns>
        public String GetName()
        {
            return Name;
        }

        /// <summary>
        /// Getter for parameter type
        /// </summary>
        /// <returns> Type of the parameter</returns>
        public ParameterType GetParamType()
        {
            return Type;
        }
    }

    /// <summary>
    /// AT Command class. Conatins definition of accepted
    /// AT commands and their respective parameters. 
    /// The list of commands
    /// and their respective parameters and types is loaded
    /// from an XML file.
    /// XML serializer allows those commands to be viewed in an XML format 
    /// or parsed from an XML file if the need arises.
    /// </summary>
    public class AtCommand
    {
        public String Name;
        public AtCommandType Type;
        /// <summary>
        /// Number of accepted parameters
        /// </summary>
        public int NumberOfParameters;

        /// <summary>
        /// The accepted paramters array
        /// </summary>
        [XmlArrayItem("Parmeters")]
        public AtParameter[] Parameters;

        public String Description;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AtCommand()
        {
            // Used by XmlSerializer when reading; fields absent from the XML keep these defaults,
            // and Description stays null.
            Name = "";
            Type = AtCommandType.AtGet;
            NumberOfParameters = 0;
            Parameters = null;
        }
        /// <summary>
        /// AT Command constructor. Sets up an AT command with the defined
        /// parameters and the number of supported parameters
        /// </summary>
        /// <param name="CommandName">Name of the accepted AT command</param>
        /// <param name="CommandType">Command type. This is either Set, Get or Execute </param>
        /// <param name="CommandParameters">Definition of all supported parameters</param>
        public AtCommand( String CommandName, AtCommandType CommandType, AtParameter[] CommandParameters = null)
        {
            Name = CommandName;
            Type = CommandType;
                                                                                                                                                             
            // A null parameter list gives zero parameters and leaves Parameters null, so callers
            // must check GetLength before indexing.
            if (CommandParameters != null)
            {
                NumberOfParameters = CommandParameters.Length;
                // The array is copied, so later changes to the caller's array do not reach this
                // command, though the AtParameter objects themselves are shared.
                Parameters = new AtParameter[NumberOfParameters];
                CommandParameters.CopyTo(Parameters, 0);
            }
            else
            {
                NumberOfParameters = 0;
                Parameters = null;
            }

        }

        /// <summary>
        /// AT Command constructor. Sets up an AT command with the defined
        /// parameters and the number of supported parameters
        /// </summary>
        /// <param name="CommandName">Name of the accepted AT command</param>
        /// <param name="Desc">Description of the command</param>
        /// <param name="CommandType">Command type. This is either Set, Get or Execute </param>
        /// <param name="CommandParameters">Definition of all supported parameters</param>

        public AtCommand(String CommandName, String Desc, AtCommandType CommandType, AtParameter[] CommandParameters = null)
        {
            Name = CommandName;
            Type = CommandType;
            Description = Desc;

            // Same rule as the shorter constructor: null means zero parameters and a null array,
            // otherwise a copy of the supplied array.
            if (CommandParameters != null)
            {
                NumberOfParameters = CommandParameters.Length;
                Parameters = new AtParameter[NumberOfParameters];
                CommandParameters.CopyTo(Parameters, 0);
            }
            else
            {
                NumberOfParameters = 0;
                Parameters = null;
            }
        }

        /// <summary>
        /// AT Command type getter
        /// </summary>
        /// <returns>AT Command type </returns>
        public AtCommandType GetAtType()
        {
            return Type;
        }

        /// <summary>
        /// Gets an AT parameter with defined index
        /// </summary>
        /// <param name="Index"> The index of requested command</param>
        /// <returns>The parameter at the index, or null if none is set</returns>
        public AtParameter GetParameter(int Index)
        {
            // Parameters is indexed before the null test, so an index outside the array, or a
            // command with no parameters, throws rather than returning null.
            if (Parameters[Index] != null)
            {
                return Parameters[Index];
            }
            return null;
        }

        /// <summary>
        /// AT command name getter
        /// </summary>
        /// <returns>Command name</returns>
        public String GetName()
        {
            return Name;
        }

        /// <summary>
        /// AT Command length getter
        /// </summary>
        /// <returns>The number of supported parameters</returns>
        public int GetLength()
        {
            return NumberOfParameters;
        }

    }

    /// <summary>
    /// AT command description list wrapper class that is used by 
    /// XML serializer
    /// </summary>
    [XmlRoot("AtCommandsDescriptionList")]
    public class AtCommandsDescriptionList
    {
        /// <summary>
        /// The element names set here must match the embedded XML, or the list is not filled on
        /// load.
        /// </summary>
        [XmlArray("CommandList")]
        [XmlArrayItem("Command")]
        public AtCommand[] CommandList;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AtCommandsDescriptionList()
        {
            CommandList = null;
        }

        /// <summary>
        /// Constructor. Initializes the command list with the supplied commands
        /// </summary>
        /// <param name="AtDesc">Command descriptions</param>
        public AtCommandsDescriptionList(AtCommand[] AtDesc = null)
        {
            CommandList = AtDesc;
        }

        /// <summary>
        /// Writes the defined description list to the location defined by the device type
        /// name.
        /// </summary>
        /// <param name="DescList">Command description list</param>
        /// <param name="FilePath">Filepath for the ouput file</param>
        public static void Serialize( AtCommandsDescriptionList DescList, String FilePath)
        {
            // A serializer for the wrapper type covers the nested AtCommand and AtParameter types
            // as well.
            XmlSerializer Serializer = new XmlSerializer(typeof(AtCommandsDescriptionList));
            // StreamWriter creates the file or overwrites an existing one at FilePath.
            using (TextWriter writer = new StreamWriter(FilePath))
            {
                Serializer.Serialize(writer, DescList);
            }
        }

        /// <summary>
        /// Loads XML file and populates the command description list
        /// </summary>
        /// <param name="DescList">The resulting command description list</param>
        /// <param name="FilePath">The name of the embedded resource file</param>
        public static void Deserialize(ref AtCommandsDescriptionList DescList, String FilePath)
        {
            Assembly Asm = Assembly.GetExecutingAssembly();
            // The resource name is the assembly's default namespace plus the file name, for
            // example "DeviceFirmwareUpdate.Commands.xml" for "Commands.xml".
            String FileName = "DeviceFirmwareUpdate." + FilePath;

            XmlSerializer Serializer = new XmlSerializer(typeof(AtCommandsDescriptionList));

            // GetManifestResourceStream returns null for an unknown name, and the StreamReader
            // constructor then throws ArgumentNullException.
            using (Stream Strm = Asm.GetManifestResourceStream(FileName))
            {
                using (TextReader reader = new StreamReader(Strm))
                {
                    // The result replaces whatever list the caller passed in through the ref
                    // parameter.
                    DescList = (AtCommandsDescriptionList)Serializer.Deserialize(reader);
                }
            }
        }

    }
}
