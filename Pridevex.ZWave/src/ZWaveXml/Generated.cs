using System;
using System.Collections.Generic;
using System.Reflection;

namespace Pridevex.ZWave.ZWaveXml.Generated
{
    /// <summary>
    /// Base of the command classes below: a command's public fields, in declaration order, are its
    /// parameters. A byte is one byte, a byte[] as many bytes as a new instance holds, a List of
    /// bytes whatever the fields after it leave over.
    /// </summary>
    public abstract class GeneratedCommand
    {
        /// <summary>
        /// The key holds the class ID in the high byte and the command ID in the low byte. The
        /// table is filled on the first Parse and kept from then on.
        /// </summary>
        private static Dictionary<int, Type> mTypes;

        private FieldInfo[] Fields()
        {
            FieldInfo[] fields = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            // GetFields gives no set order, so the fields are sorted by metadata token, which
            // follows declaration order within one type. This order is the byte order on the wire.
            Array.Sort(fields, (a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
            return fields;
        }

        private static byte KeyOf(Type type)
        {
            // Only an ID declared on the type itself is found, not one on a base class, so a
            // derived command redeclares its own with new. A type with none makes GetValue run on
            // null and throw.
            return (byte)type.GetField("ID", BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// [class ID][command ID][fields...]
        /// </summary>
        public static implicit operator byte[](GeneratedCommand command)
        {
            List<byte> data = new List<byte>();
            // The enclosing class gives the class ID, so a command that is not nested in one
            // throws here.
            data.Add(KeyOf(command.GetType().DeclaringType));
            data.Add(KeyOf(command.GetType()));
            foreach (FieldInfo field in command.Fields())
            {
                object value = field.GetValue(command);
                // Null fields and fields of any other type add nothing. A byte[] is written at its
                // current length, so the frame follows the values actually held.
                if (value is byte)
                    data.Add((byte)value);
                else if (value is GeneratedByte)
                    data.Add(((GeneratedByte)value).value);
                else if (value is IEnumerable<byte>)
                    data.AddRange((IEnumerable<byte>)value);
            }
            return data.ToArray();
        }

        /// <summary>
        /// A whole command ([class ID][command ID][parameters]) as its generated class, e.g.
        /// (COMMAND_CLASS_SECURITY.SECURITY_NONCE_REPORT)responseData; null when none is defined.
        /// </summary>
        public static explicit operator GeneratedCommand(byte[] data)
        {
            // Null or a single byte gives null rather than throwing. Exactly two bytes give an
            // empty parameter array and a command whose fields keep their initial values.
            if (data == null || data.Length < 2)
                return null;
            byte[] parameters = new byte[data.Length - 2];
            Array.Copy(data, 2, parameters, 0, parameters.Length);
            return (GeneratedCommand)Parse(data[0], data[1], parameters);
        }

        /// <summary>
        /// The command of these keys filled from its parameter bytes; null when none is defined.
        /// Where versions share the keys, the newest (which derives from the older) is made.
        /// </summary>
        public static object Parse(byte commandClassKey, byte commandKey, byte[] parameters)
        {
            if (mTypes == null)
            {
                Dictionary<int, Type> types = new Dictionary<int, Type>();
                foreach (Type type in typeof(GeneratedCommand).Assembly.GetTypes())
                {
                    // Only concrete, nested commands get a key, since both IDs come from the type
                    // and its enclosing class.
                    if (type.IsSubclassOf(typeof(GeneratedCommand)) && !type.IsAbstract && type.DeclaringType != null)
                    {
                        // E.g. BASIC_REPORT in COMMAND_CLASS_BASIC gives (0x20 << 8) | 0x03 =
                        // 0x2003.
                        int key = (KeyOf(type.DeclaringType) << 8) | KeyOf(type);
                        // A later type replaces an earlier one only when it derives from it,
                        // whatever order GetTypes returns them in. The V3 FIRMWARE_MD_REPORT takes
                        // key 0x7A02 from V2's, while FIRMWARE_UPDATE_MD_GET, which has no V3
                        // form, stays V2.
                        if (!types.ContainsKey(key) || type.IsSubclassOf(types[key]))
                            types[key] = type;
                    }
                }
                mTypes = types;
            }
            Type found;
            if (!mTypes.TryGetValue((commandClassKey << 8) | commandKey, out found))
                return null;
            // Needs a public parameterless constructor. The field initializers run here, so each
            // byte[] already has its declared length when the loop reads it.
            GeneratedCommand command = (GeneratedCommand)Activator.CreateInstance(found);
            FieldInfo[] fields = command.Fields();
            int pos = 0;
            // Stops at whichever runs out first: leftover fields keep their initial values and
            // leftover bytes are dropped.
            for (int i = 0; i < fields.Length && pos < parameters.Length; i++)
            {
                if (fields[i].FieldType == typeof(byte))
                {
                    fields[i].SetValue(command, parameters[pos++]);
                }
                else if (fields[i].FieldType.IsSubclassOf(typeof(GeneratedByte)))
                {
                    // Bit-field types also need a public parameterless constructor; the whole byte
                    // goes into value and the properties decode it.
                    GeneratedByte bits = (GeneratedByte)Activator.CreateInstance(fields[i].FieldType);
                    bits.value = parameters[pos++];
                    fields[i].SetValue(command, bits);
                }
                else if (fields[i].FieldType == typeof(byte[]))
                {
                    // The declared length sets how many bytes are taken, capped by what remains.
                    // E.g. seconds (3) with two bytes left takes 2. A null array takes everything
                    // left.
                    byte[] array = (byte[])fields[i].GetValue(command);
                    int length = Math.Min(array == null ? parameters.Length - pos : array.Length, parameters.Length - pos);
                    byte[] value = new byte[length];
                    Array.Copy(parameters, pos, value, 0, length);
                    // A fresh array replaces the initialized one, so a short read leaves the field
                    // shorter than declared.
                    fields[i].SetValue(command, value);
                    pos += length;
                }
                else if (fields[i].FieldType == typeof(List<byte>))
                {
                    int rest = 0;
                    for (int j = i + 1; j < fields.Length; j++)
                        rest += fields[j].FieldType == typeof(byte[]) ? ((byte[])fields[j].GetValue(command)).Length : 1;
                    // Floored at zero: when the trailing fields need more than remains, the list
                    // stays empty and they take what is left.
                    int length = Math.Max(0, parameters.Length - pos - rest);
                    List<byte> value = new List<byte>();
                    for (int n = 0; n < length; n++)
                        value.Add(parameters[pos++]);
                    fields[i].SetValue(command, value);
                }
            }
            return command;
        }
    }

    /// <summary>
    /// A parameter byte of bit fields; the fields are properties over value.
    /// </summary>
    public abstract class GeneratedByte
    {
        public byte value;
    }

    public class COMMAND_CLASS_BASIC
    {
        public const byte ID = 0x20;
        public const byte BASIC_VALUE_OFF = 0x00;
        public const byte BASIC_VALUE_ON = 0xFF;
        public const byte BASIC_TYPE_CONTROLLER = 0x01;
        public const byte BASIC_TYPE_CONTROLLER_STATIC = 0x02;
        public const byte BASIC_TYPE_ROUTING_SLAVE = 0x04;

        public class BASIC_SET : GeneratedCommand
        {
            /// <summary>
            /// A const is static, so the instance-field scan skips it and value is the only
            /// parameter.
            /// </summary>
            public const byte ID = 0x01;
            public byte value;
        }

        public class BASIC_GET : GeneratedCommand
        {
            public const byte ID = 0x02;
        }

        public class BASIC_REPORT : GeneratedCommand
        {
            public const byte ID = 0x03;
            public byte value;
        }
    }

    public class COMMAND_CLASS_SWITCH_BINARY
    {
        public const byte ID = 0x25;
        public const byte GENERIC_TYPE_SWITCH_BINARY = 0x10;
    }

    public class COMMAND_CLASS_SWITCH_MULTILEVEL
    {
        public const byte ID = 0x26;
        public const byte GENERIC_TYPE_SWITCH_MULTILEVEL = 0x11;
    }

    public class COMMAND_CLASS_SWITCH_ALL
    {
        public const byte ID = 0x27;

        public class SWITCH_ALL_ON : GeneratedCommand
        {
            public const byte ID = 0x04;
        }

        public class SWITCH_ALL_OFF : GeneratedCommand
        {
            public const byte ID = 0x05;
        }
    }

    public class COMMAND_CLASS_CONTROLLER_REPLICATION
    {
        public const byte ID = 0x21;
    }

    public class COMMAND_CLASS_DOOR_LOCK_V2
    {
        public const byte ID = 0x62;

        public class DOOR_LOCK_OPERATION_GET : GeneratedCommand
        {
            public const byte ID = 0x02;
        }

        public class DOOR_LOCK_OPERATION_REPORT : GeneratedCommand
        {
            public const byte ID = 0x03;
            public byte doorLockMode;
            public byte properties1;
            public byte doorCondition;
            public byte lockTimeoutMinutes;
            public byte lockTimeoutSeconds;
        }
    }

    public class COMMAND_CLASS_ZWAVEPLUS_INFO
    {
        public const byte ID = 0x5E;

        public class ZWAVEPLUS_INFO_GET : GeneratedCommand
        {
            public const byte ID = 0x01;
        }

        public class ZWAVEPLUS_INFO_REPORT : GeneratedCommand
        {
            public const byte ID = 0x02;
            public byte zWaveVersion;
            public byte roleType;
            public byte nodeType;
            public byte[] installerIconType = new byte[2];
            public byte[] userIconType = new byte[2];
        }
    }

    public class COMMAND_CLASS_ASSOCIATION
    {
        public const byte ID = 0x85;

        public class ASSOCIATION_SET : GeneratedCommand
        {
            public const byte ID = 0x01;
            public byte groupingIdentifier;
            public List<byte> nodeId = new List<byte>();
        }

        public class ASSOCIATION_GET : GeneratedCommand
        {
            public const byte ID = 0x02;
            public byte groupingIdentifier;
        }

        public class ASSOCIATION_REPORT : GeneratedCommand
        {
            public const byte ID = 0x03;
            public byte groupingIdentifier;
            public byte maxNodesSupported;
            public byte reportsToFollow;
            public List<byte> nodeid = new List<byte>();
        }

        public class ASSOCIATION_REMOVE : GeneratedCommand
        {
            public const byte ID = 0x04;
            public byte groupingIdentifier;
            public List<byte> nodeId = new List<byte>();
        }

        public class ASSOCIATION_GROUPINGS_GET : GeneratedCommand
        {
            public const byte ID = 0x05;
        }

        public class ASSOCIATION_GROUPINGS_REPORT : GeneratedCommand
        {
            public const byte ID = 0x06;
            public byte supportedGroupings;
        }
    }

    public class COMMAND_CLASS_WAKE_UP
    {
        public const byte ID = 0x84;

        public class WAKE_UP_INTERVAL_SET : GeneratedCommand
        {
            public const byte ID = 0x04;
            /// <summary>
            /// Three bytes go to seconds and one to nodeid. A replacement array of another length
            /// is written at that length.
            /// </summary>
            public byte[] seconds = new byte[3];
            public byte nodeid;
        }

        public class WAKE_UP_INTERVAL_REPORT : GeneratedCommand
        {
            public const byte ID = 0x06;
            public byte[] seconds = new byte[3];
            public byte nodeid;
        }

        public class WAKE_UP_NOTIFICATION : GeneratedCommand
        {
            public const byte ID = 0x07;
        }

        public class WAKE_UP_NO_MORE_INFORMATION : GeneratedCommand
        {
            public const byte ID = 0x08;
        }
    }

    public class COMMAND_CLASS_VERSION
    {
        public const byte ID = 0x86;

        public class VERSION_GET : GeneratedCommand
        {
            public const byte ID = 0x11;
        }

        public class VERSION_REPORT : GeneratedCommand
        {
            public const byte ID = 0x12;
            public byte zWaveLibraryType;
            public byte zWaveProtocolVersion;
            public byte zWaveProtocolSubVersion;
            public byte applicationVersion;
            public byte applicationSubVersion;
        }

        public class VERSION_COMMAND_CLASS_GET : GeneratedCommand
        {
            public const byte ID = 0x13;
            public byte requestedCommandClass;
        }

        public class VERSION_COMMAND_CLASS_REPORT : GeneratedCommand
        {
            public const byte ID = 0x14;
            public byte requestedCommandClass;
            public byte commandClassVersion;
        }
    }

    public class COMMAND_CLASS_SECURITY
    {
        public const byte ID = 0x98;

        public class SECURITY_COMMANDS_SUPPORTED_GET : GeneratedCommand
        {
            public const byte ID = 0x02;
        }

        public class SECURITY_COMMANDS_SUPPORTED_REPORT : GeneratedCommand
        {
            public const byte ID = 0x03;
            public byte reportsToFollow;
            public List<byte> commandClassSupport = new List<byte>();
        }

        public class SECURITY_SCHEME_GET : GeneratedCommand
        {
            public const byte ID = 0x04;
            public byte supportedSecuritySchemes;
        }

        public class SECURITY_SCHEME_REPORT : GeneratedCommand
        {
            public const byte ID = 0x05;
            public byte supportedSecuritySchemes;
        }

        public class NETWORK_KEY_SET : GeneratedCommand
        {
            public const byte ID = 0x06;
            public List<byte> networkKeyByte = new List<byte>();
        }

        public class NETWORK_KEY_VERIFY : GeneratedCommand
        {
            public const byte ID = 0x07;
        }

        public class SECURITY_SCHEME_INHERIT : GeneratedCommand
        {
            public const byte ID = 0x08;
            public byte supportedSecuritySchemes;
        }

        public class SECURITY_NONCE_GET : GeneratedCommand
        {
            public const byte ID = 0x40;
        }

        public class SECURITY_NONCE_REPORT : GeneratedCommand
        {
            public const byte ID = 0x80;
            public List<byte> nonceByte = new List<byte>();
        }

        public class SECURITY_MESSAGE_ENCAPSULATION : GeneratedCommand
        {
            public const byte ID = 0x81;
            public byte[] initializationVectorByte = new byte[8];
            public List<byte> encryptedPayload = new List<byte>();
            public byte receiversNonceIdentifier;
            public byte[] messageAuthenticationCodeByte = new byte[8];

            /// <summary>
            /// The first (encrypted) payload byte: sequence counter, sequenced, second frame.
            /// </summary>
            public class Tproperties1 : GeneratedByte
            {
                public byte sequenceCounter
                {
                    get { return (byte)(value & 0x0F); }
                    // Each setter masks the new value to its width and clears only its own bits,
                    // so the other fields in the byte are kept.
                    set { this.value = (byte)((this.value & 0xF0) | (value & 0x0F)); }
                }

                public byte sequenced
                {
                    get { return (byte)((value >> 4) & 0x01); }
                    set { this.value = (byte)((this.value & 0xEF) | ((value & 0x01) << 4)); }
                }

                public byte secondFrame
                {
                    get { return (byte)((value >> 5) & 0x01); }
                    set { this.value = (byte)((this.value & 0xDF) | ((value & 0x01) << 5)); }
                }

                /// <summary>
                /// Wraps a raw byte; e.g. 0x35 reads as sequenceCounter 5, sequenced 1, secondFrame
                /// 1.
                /// </summary>
                public static explicit operator Tproperties1(byte value)
                {
                    Tproperties1 result = new Tproperties1();
                    result.value = value;
                    return result;
                }
            }
        }

        public class SECURITY_MESSAGE_ENCAPSULATION_NONCE_GET : SECURITY_MESSAGE_ENCAPSULATION
        {
            /// <summary>
            /// It has the same fields as its base but its own ID, so Parse keys the two apart as
            /// 0x9881 and 0x98C1 and neither replaces the other.
            /// </summary>
            public new const byte ID = 0xC1;
        }
    }

    public class COMMAND_CLASS_CRC_16_ENCAP
    {
        public const byte ID = 0x56;

        public class CRC_16_ENCAP : GeneratedCommand
        {
            public const byte ID = 0x01;
            public byte commandClass;
            public byte command;
            /// <summary>
            /// Takes all but the last two bytes, which go to checksum. E.g. 10 parameter bytes give
            /// commandClass, command, 6 data bytes and a 2-byte checksum.
            /// </summary>
            public List<byte> data = new List<byte>();
            public byte[] checksum = new byte[2];
        }
    }

    public class COMMAND_CLASS_BATTERY
    {
        public const byte ID = 0x80;
    }

    public class COMMAND_CLASS_CENTRAL_SCENE
    {
        public const byte ID = 0x5B;
    }

    public class COMMAND_CLASS_CONFIGURATION
    {
        public const byte ID = 0x70;
    }

    public class COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2
    {
        public const byte ID = 0x7A;

        public class FIRMWARE_MD_GET : GeneratedCommand
        {
            public const byte ID = 0x01;
        }

        public class FIRMWARE_MD_REPORT : GeneratedCommand
        {
            public const byte ID = 0x02;
            public byte[] manufacturerId = new byte[2];
            public byte[] firmwareId = new byte[2];
            public byte[] checksum = new byte[2];
        }

        public class FIRMWARE_UPDATE_MD_REQUEST_GET : GeneratedCommand
        {
            public const byte ID = 0x03;
            public byte[] manufacturerId = new byte[2];
            public byte[] firmwareId = new byte[2];
            public byte[] checksum = new byte[2];
        }

        public class FIRMWARE_UPDATE_MD_REQUEST_REPORT : GeneratedCommand
        {
            public const byte ID = 0x04;
            public byte status;
        }

        public class FIRMWARE_UPDATE_MD_GET : GeneratedCommand
        {
            public const byte ID = 0x05;
            public byte numberOfReports;
            /// <summary>
            /// Initialized because a null field would drop this byte from the serialized frame.
            /// </summary>
            public Tproperties1 properties1 = new Tproperties1();
            public byte reportNumber2;

            public class Tproperties1 : GeneratedByte
            {
                public byte reportNumber1
                {
                    get { return (byte)(value & 0x7F); }
                    // Bit 7 is kept as it is; only the low seven bits belong to reportNumber1.
                    set { this.value = (byte)((this.value & 0x80) | (value & 0x7F)); }
                }
            }
        }

        public class FIRMWARE_UPDATE_MD_REPORT : GeneratedCommand
        {
            public const byte ID = 0x06;
        }

        public class FIRMWARE_UPDATE_MD_STATUS_REPORT : GeneratedCommand
        {
            public const byte ID = 0x07;
            public byte status;
        }
    }

    /// <summary>
    /// Version 3 shares its keys with version 2 and only adds to its commands, so its commands
    /// derive from version 2's.
    /// </summary>
    public class COMMAND_CLASS_FIRMWARE_UPDATE_MD_V3
    {
        public const byte ID = 0x7A;

        public class FIRMWARE_MD_GET : COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_MD_GET
        {
            public new const byte ID = 0x01;
        }

        public class FIRMWARE_MD_REPORT : COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_MD_REPORT
        {
            public new const byte ID = 0x02;
            public byte firmwareUpgradable;
            public byte numberOfFirmwareTargets;
            public byte[] maxFragmentSize = new byte[2];
            public List<byte> firmwareIds = new List<byte>();

            public byte[] firmware0Id
            {
                // Target 0's id and checksum are the V2 fields; no separate bytes are held for
                // them.
                get { return firmwareId; }
            }

            public byte[] firmware0Checksum
            {
                get { return checksum; }
            }

            /// <summary>
            /// The firmware ids of the other targets, two bytes each.
            /// </summary>
            public IList<TVG1> vg1
            {
                get
                {
                    List<TVG1> groups = new List<TVG1>();
                    // Stops before a lone last byte, so an odd count drops it; e.g. 5 bytes give
                    // two groups.
                    for (int i = 0; i + 1 < firmwareIds.Count; i += 2)
                        groups.Add(new TVG1 { firmwareId = new byte[] { firmwareIds[i], firmwareIds[i + 1] } });
                    return groups;
                }
            }

            public class TVG1
            {
                public byte[] firmwareId;
            }
        }

        public class FIRMWARE_UPDATE_MD_REQUEST_GET : COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_REQUEST_GET
        {
            public new const byte ID = 0x03;
            public byte firmwareTarget;
            public byte[] fragmentSize = new byte[2];
        }

        public class FIRMWARE_UPDATE_MD_STATUS_REPORT : COMMAND_CLASS_FIRMWARE_UPDATE_MD_V2.FIRMWARE_UPDATE_MD_STATUS_REPORT
        {
            public new const byte ID = 0x07;
            public byte[] waittime = new byte[2];
        }
    }
}
