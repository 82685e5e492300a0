/*
 * Turns numeric codes into readable names by looking them up in three fixed tables of value and
 * text pairs: manufacturers, codes and products. A Descriptor holds one such pair, and
 * RfpDescriptors keeps the tables as static arrays that are built once, when the class is first
 * used. FindDescriptor picks a table from the requested category and passes it to GetDescription.
 * GetDescription scans that table and returns the matching text or "Unknown". Nothing changes the
 * tables after they are built, so lookups can be made in any order and as often as needed.
 */
using System;

namespace DeviceFirmwareUpdate
{
    /// <summary>
    /// Descriptor class, contains values and textual descriptions
    /// </summary>
    class Descriptor
    {
        /// <summary>
        /// Numeric key that GetDescription compares with ==; nothing forces it to be unique within
        /// a table, but only one text is returned per lookup.
        /// </summary>
        private int Value;
        /// <summary>
        /// Text returned for a matching value; every entry in the tables below has a non-null text,
        /// so a successful lookup returns a real string.
        /// </summary>
        private String Description;

        /// <summary>
        /// Descriptor constructor
        /// </summary>
        /// <param name="Desc">Textual description</param>
        /// <param name="Val">Numerical Value</param>
        public Descriptor(String Desc, int Val)
        {
            // Both fields are assigned only here and have no setters, so a Descriptor never
            // changes after construction.
            Value = Val;
            Description = Desc;
        }

        /// <summary>
        /// Value getter
        /// </summary>
        /// <returns>Numerical value</returns>
        public int GetValue()
        {
            return Value; 
        }

        /// <summary>
        /// Description getter
        /// </summary>
        /// <returns>Textual Description</returns>
        public String GetDescription()
        {
            return Description;
        }
    }

    /// <summary>
    /// RFP descriptors class, contains all codes and their respective textual descriptions
    /// </summary>
    class RfpDescriptors
    {
        /// <summary>
        /// Standardized Unknonwn text descriptor
        /// </summary>
        private const String UnknownDescriptor = "Unknown";

        /// <summary>
        /// Descriptor categories
        /// </summary>
        public enum DescriptorType
        {
            /// <summary>
            /// Selects the CodeDesriptor table in FindDescriptor.
            /// </summary>
            CODE_DESCRIPTOR,
            /// <summary>
            /// Selects the ProductDescription table in FindDescriptor.
            /// </summary>
            PRODUCT_DESCRIPTOR,
            /// <summary>
            /// Selects ManDescriptor, the manufacturer table, in FindDescriptor.
            /// </summary>
            MANCODE_DESCRIPTOR
        }

        #region Descriptor definitions
        /// <summary>
        /// Descriptor list
        /// </summary>
        static Descriptor[] ManDescriptor = new Descriptor[] 
        { 
            new Descriptor("LARS",      48),
            new Descriptor("GALDELIX",      16),    
        };

        /// <summary>
        /// Values are grouped in hexadecimal blocks with gaps between them, for example 0x000B
        /// followed by 0x0010. A value that falls in a gap, such as 0x000C, has no entry and yields
        /// "Unknown".
        /// </summary>
        static Descriptor[] CodeDesriptor = new Descriptor[] 
        {
            new Descriptor("SWITCH_ON_OFF",     0x0001),
            new Descriptor("BUTTON_PRESS",      0x0002),
            new Descriptor("DIMMER_LEVEL",      0x0003),
            new Descriptor("RGB_COLOR",         0x0004),
            new Descriptor("DIMMER_SETUP",      0x0005),
            new Descriptor("DIMMER_STATE",      0x0006),
            new Descriptor("BUTTON_EVENT",      0x0007),
            new Descriptor("LOCK_EXTENDED",     0x0008),
            new Descriptor("RELAY_SETUP",       0x0009),
            new Descriptor("SOCKET_SETUP",      0x000A),
            new Descriptor("BULB_SETUP",        0x000B),
            
            new Descriptor("UI_BUTTON",         0x0010),
            new Descriptor("UI_BUTTON_PAIR",    0x0011),
            new Descriptor("UI_ROTARY",         0x0012),
            new Descriptor("UI_KEYPAD",         0x0013),
            
            new Descriptor("ROOM_TEMPERATURE_READING",      0x0020),
            new Descriptor("ROOM_TEMPERATURE_SETTING",      0x0021),
            new Descriptor("HEAT_STATE",                    0x0022),
            new Descriptor("ROOM_TEMPERATURE_OVERRIDE",     0x0023),
            new Descriptor("CALL_FOR_HEAT",                 0x0024),

            new Descriptor("3WAY_RELAY",        0x0040),
            new Descriptor("VALVE_LEVEL",       0x0041),
            new Descriptor("OUTPUT_STATE",      0x0042),
            new Descriptor("FLOOD_VALVE_LEVEL", 0x0043),
            new Descriptor("VALVE_SETUP",       0x0044),
            
            
            new Descriptor("WINDOW_POSITION",           0x0060),
            new Descriptor("MOVEMENT_SENSOR",           0x0061),
            new Descriptor("HUMIDTY_READING",           0x0062),
            new Descriptor("LIGHT_LEVEL_READING",       0x0063),
            new Descriptor("OUTLET_IN_USE",             0x0064),
            new Descriptor("SWITCHING_CYCLE_COUNTER",   0x0065),
            new Descriptor("FLOOD_SENSOR",              0x0066),
            new Descriptor("PULSE_COUNTER",             0x0067),
            new Descriptor("PULSE_COUNTER_TOTAL",       0x0068),

            new Descriptor("ROLLER_SHUTTER_CURRENT_POSITION",   0x0069),
            new Descriptor("ROLLER_SHUTTER_TARGET_POSITION",    0x006A),
            new Descriptor("ROLLER_SHUTTER_STATE_POSITION",     0x006B),

            
            new Descriptor("ENERGY",                    0x0080),
            new Descriptor("POWER",                     0x0081),
            new Descriptor("APPARENT_POWER",            0x0082),
            new Descriptor("ACTIVE_POWER",              0x0083),
            new Descriptor("REACTIVE_POWER",            0x0084),
            new Descriptor("POWER_FACTOR",              0x0085),
            new Descriptor("VOLTAGE",                   0x008A),
            new Descriptor("CURRENT",                   0x008B),
            
            new Descriptor("IDENTIFY",  0x0100),
            new Descriptor("LOCK",      0x0101),
            new Descriptor("RESET",     0x0102),
            new Descriptor("ERROR",     0x0103),
            
            new Descriptor("TIME_OF_INSENSITIVITY",     0x0200),
            new Descriptor("LISTEN_AFTER_TRANSMIT_TIME",0x0201),
            new Descriptor("FRAME_PERIOD_SHIFT",        0x0202),

            new Descriptor("BATTERY_LEVEL_READING", 0x0300),
            new Descriptor("RSSI_INCOMING",         0x0301),
            new Descriptor("RSSI_OUTGOING",         0x0302),
            new Descriptor("CURRENT_TIME",          0x0303),
            new Descriptor("OTA",                   0x0304),
            new Descriptor("UPTIME",                0x0305),
            new Descriptor("DIAGNOSTICS",           0x0306),
            new Descriptor("PERIOD_OF_BROADCAST",   0x0307),
            new Descriptor("POWER_SOURCE",          0x0308)
        };

        /// <summary>
        /// Product entries are keyed by hexadecimal value. For example, 0x3003 maps to "CYRARIA_T -
        /// Temperature Sensor", while 0x3005 is absent and returns "Unknown".
        /// </summary>
        static Descriptor[] ProductDescription = new Descriptor[]
        {
            new Descriptor("CYRARIA_T - Temperature Sensor", 0x3003),
            new Descriptor("CYRARIA_FS - Flood sensor", 0x3004),
            new Descriptor("CYRARIA_RC - Radiator Controler Valve", 0x3006),
            new Descriptor("CYRARIA_FSV Flood valve", 0x3007),
            new Descriptor("CYRARIA_HM - Heat monitor", 0x3008),
            new Descriptor("CYRARIA_HC - Heat controller", 0x3009),
            new Descriptor("CYRARIA_SW1 - Switch One", 0x300A),
            new Descriptor("CYRARIA_SW2 - Switch Two", 0x300B),
            new Descriptor("CYRARIA_AURA - Radio Chip", 0x300C),
            new Descriptor("CYRARIA_RS - Roller Shutter", 0x300D)
        };

        #endregion

        /// <summary>
        /// Finds descriptor of the defined type with the defined numerical value
        /// </summary>
        /// <param name="DescType">Type of descriptor to look up</param>
        /// <param name="Value">Numicab value to look up</param>
        /// <returns>Textual description, or "Unknown" if none matches</returns>
        public static String FindDescriptor( DescriptorType DescType, int Value )
        {
            // Dispatches on the category only and does not check the value, so any int is
            // accepted; values that match nothing come back as "Unknown" from GetDescription.
            switch (DescType)
            { 
            
                case DescriptorType.CODE_DESCRIPTOR:
                    {
                       // The same value can name different things in different tables, so the
                       // category decides the result. For example, 16 gives "GALDELIX" as a
                       // manufacturer code but "UI_BUTTON" as a code, because 0x0010 is 16.
                       return  GetDescription(CodeDesriptor, Value);
                    }
                case DescriptorType.PRODUCT_DESCRIPTOR:
                    {
                        return GetDescription(ProductDescription, Value);
                    }

                case DescriptorType.MANCODE_DESCRIPTOR:
                    {
                        return GetDescription( ManDescriptor, Value);
                    }
                // Reached only when DescType holds a value outside the three named members, such
                // as an int cast to DescriptorType. It returns the same "Unknown" text as a failed
                // table lookup, so callers cannot tell the two cases apart.
                default:
                    {
                        return RfpDescriptors.UnknownDescriptor;
                    }
            }
        }
        
        /// <summary>
        /// Private descriptor list search method. 
        /// </summary>
        /// <param name="Desc">Descriptor list to search</param>
        /// <param name="Value">Numerical value to look up</param>
        /// <returns>Textual description, or "Unknown" if none matches</returns>
        private static String GetDescription( Descriptor[] Desc, int Value)
        {
            // Preset to the fallback so that an empty table, or a value with no match, returns
            // "Unknown" instead of null.
            String DescriptorValue = UnknownDescriptor;

            // Visits every entry without stopping early, so the cost of a lookup grows with the
            // table length even after a match has been found.
            for( int i = 0; i < Desc.Length; i++)
            {
                // If two entries shared a value, each later match would overwrite the earlier one,
                // so the last entry in the array would win.
                if (Desc[i].GetValue() == Value)
                {
                    DescriptorValue = Desc[i].GetDescription();
                }
            }

            // Holds either the description of the last matching entry or the "Unknown" fallback
            // set before the loop.
            return DescriptorValue;
        }

    }
}
