using System;
using System.Collections.Generic;
using Pridevex.Framework;

namespace Pridevex.ZWave.Application
{
    /// <summary>
    /// A command class as the definitions file describes it.
    /// </summary>
    public class CommandClass
    {
        public byte KeyId;
        public int Version;
        public string Name;
        public string Text;
        public List<Command> Command = new List<Command>();
    }

    public class Command
    {
        public byte KeyId;
        public string Name;
        public string Text;
        /// <summary>
        /// The parameters in frame order; the bit fields of a structure byte stand one by one.
        /// </summary>
        public List<Param> Param = new List<Param>();
    }

    /// <summary>
    /// A parameter: BYTE, WORD, DWORD, ARRAY (Length bytes), VARIANT (its size in the field named
    /// SizeRef, or the rest of the command) or a bit field (Mask, Shift) of structure byte Group.
    /// </summary>
    public class Param
    {
        public string Name;
        public string Type;
        public int Length;
        public string SizeRef;
        public int Group;
        public byte Mask;
        public int Shift;
        public Dictionary<byte, string> Values = new Dictionary<byte, string>();

        public bool IsField
        {
            get { return Group != 0; }
        }

        /// <summary>
        /// The command that holds this parameter (set when the definitions are read).
        /// </summary>
        public Command ParentCmd;

        /// <summary>
        /// Sub-parameters of a group parameter; none here, as bit fields stand one by one.
        /// </summary>
        public List<Param> Param1;

        /// <summary>
        /// Width in bits: of the value (BYTE, WORD, DWORD), of one element (ARRAY, VARIANT) or of
        /// the field's mask.
        /// </summary>
        public byte Bits
        {
            get
            {
                if (IsField)
                {
                    byte bits = 0;
                    for (byte m = Mask; m != 0; m >>= 1)
                        bits += (byte)(m & 1);
                    return bits;
                }
                return (byte)(Type == "ARRAY" || Type == "VARIANT" ? 8 : Length * 8);
            }
        }

        /// <summary>
        /// Element count of a fixed ARRAY, else 0.
        /// </summary>
        public int Size
        {
            get { return Type == "ARRAY" ? Length : 0; }
        }

        public string SizeReference
        {
            get { return SizeRef; }
        }

        /// <summary>
        /// The text a view shows for the parameter: its name.
        /// </summary>
        public string Text
        {
            get { return Name; }
        }

        /// <summary>
        /// The group a view shows the parameter under; none in these definitions.
        /// </summary>
        public string GroupName;
    }

    /// <summary>
    /// Param.Type names the parameter editor treats apart.
    /// </summary>
    public static class zwParamType
    {
        public const string CHAR = "CHAR";
    }

    public class ParamValue
    {
        public Param ParamDefinition;
        public List<byte> ByteValueList = new List<byte>();
        /// <summary>
        /// Values of a group parameter's sub-parameters (Param.Param1); null for a plain value.
        /// </summary>
        public List<ParamValue> ParamValues;

        /// <summary>
        /// The value's name when the definition names it, else its bytes in hex ("01 2C").
        /// </summary>
        public string TextValue
        {
            get
            {
                string name;
                if (ByteValueList.Count == 1 && ParamDefinition.Values.TryGetValue(ByteValueList[0], out name))
                    return name;
                return Tools.GetHex(ByteValueList);
            }
        }

        /// <summary>
        /// The names of the value's bytes that the definition names, one per byte.
        /// </summary>
        public List<string> TextValueList
        {
            get
            {
                List<string> names = new List<string>();
                foreach (byte b in ByteValueList)
                {
                    string name;
                    if (ParamDefinition.Values.TryGetValue(b, out name))
                        names.Add(name);
                }
                return names;
            }
        }

        /// <summary>
        /// A value at its default: zero bytes of the parameter's size (none for a VARIANT).
        /// </summary>
        public static ParamValue CreateParamValue(Param param)
        {
            ParamValue value = new ParamValue();
            value.ParamDefinition = param;
            int size = param.IsField ? 1 : param.Type == "VARIANT" ? 0 : param.Length;
            for (int i = 0; i < size; i++)
                value.ByteValueList.Add(0);
            return value;
        }
    }

    public class CommandValue
    {
        public Command CommandDefinition;
        public List<ParamValue> ParamValues = new List<ParamValue>();
    }

    /// <summary>
    /// A parsed application command; Data holds the whole command, class and command included.
    /// </summary>
    public class CommandClassValue
    {
        public CommandClass CommandClassDefinition;
        public CommandValue CommandValue;
        public byte[] Data;
    }

    public class GenericDevice
    {
        public byte KeyId;
        public string Name;
        public string Text;
        public List<SpecificDevice> SpecificDevice = new List<SpecificDevice>();
    }

    public class SpecificDevice
    {
        public byte KeyId;
        public string Name;
        public string Text;
    }
}
