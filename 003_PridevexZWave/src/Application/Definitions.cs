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
    }

    public class ParamValue
    {
        public Param ParamDefinition;
        public List<byte> ByteValueList = new List<byte>();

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

        public static ParamValue CreateParamValue(Param param)
        {
            ParamValue value = new ParamValue();
            value.ParamDefinition = param;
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
