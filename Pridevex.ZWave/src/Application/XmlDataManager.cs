using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Pridevex.Framework;
using Pridevex.ZWave.Application;

namespace Pridevex.ZWave
{
    /// <summary>
    /// The command class and device class definitions (ZWave_cmd_classes.xml, shipped inside the
    /// assembly): builds commands from names and parses received commands into named values.
    /// </summary>
    public class XmlDataManager
    {
        private const string DEFINITIONS_RESOURCE = "Pridevex.ZWave.ZWave_cmd_classes.xml";

        private List<CommandClass> mCommandClasses = new List<CommandClass>();
        private List<GenericDevice> mGenericDevices = new List<GenericDevice>();

        public XmlDataManager()
        {
            // Nothing here catches errors, so a resource that fails to load or parse makes the
            // constructor throw.
            using (Stream stream = typeof(XmlDataManager).Assembly.GetManifestResourceStream(DEFINITIONS_RESOURCE))
            {
                XmlDocument document = new XmlDocument();
                document.Load(stream);
                Load(document);
            }
        }

        private void Load(XmlDocument document)
        {
            // Not reset per command, so group numbers stay unique across the file and a field's
            // Group is never 0.
            int group = 0;
            foreach (XmlElement gen in document.DocumentElement.SelectNodes("gen_dev"))
            {
                GenericDevice generic = new GenericDevice();
                generic.KeyId = Key(gen);
                generic.Name = gen.GetAttribute("name");
                generic.Text = gen.GetAttribute("text");
                foreach (XmlElement spec in gen.SelectNodes("spec_dev"))
                {
                    SpecificDevice specific = new SpecificDevice();
                    specific.KeyId = Key(spec);
                    specific.Name = spec.GetAttribute("name");
                    specific.Text = spec.GetAttribute("text");
                    generic.SpecificDevice.Add(specific);
                }
                mGenericDevices.Add(generic);
            }
            foreach (XmlElement cls in document.DocumentElement.SelectNodes("cmd_class"))
            {
                CommandClass commandClass = new CommandClass();
                commandClass.KeyId = Key(cls);
                // The version attribute must be a decimal integer, or int.Parse throws.
                commandClass.Version = int.Parse(cls.GetAttribute("version"));
                commandClass.Name = cls.GetAttribute("name");
                commandClass.Text = cls.GetAttribute("text");
                foreach (XmlElement cmd in cls.SelectNodes("cmd"))
                {
                    Command command = new Command();
                    command.KeyId = Key(cmd);
                    command.Name = cmd.GetAttribute("name");
                    command.Text = cmd.GetAttribute("text");
                    foreach (XmlElement par in cmd.SelectNodes("param"))
                    {
                        if (par.GetAttribute("type") == "STRUCT_BYTE")
                        {
                            group++;
                            foreach (XmlElement fld in par.SelectNodes("field"))
                            {
                                // Fields keep Length 0, so Bits uses Mask instead.
                                Param field = NewParam(fld, "FIELD");
                                field.Group = group;
                                // Keys and masks are hex text, for example "1C" becomes 0x1C.
                                // Shift is decimal.
                                field.Mask = Convert.ToByte(fld.GetAttribute("mask"), 16);
                                field.Shift = int.Parse(fld.GetAttribute("shift"));
                                command.Param.Add(field);
                            }
                        }
                        else
                        {
                            Param param = NewParam(par, par.GetAttribute("type"));
                            // All other types, VARIANT included, get Length 1. Parsing sizes a
                            // VARIANT itself, and CreateParamValue gives it no bytes.
                            param.Length = param.Type == "WORD" ? 2 : param.Type == "DWORD" ? 4 : param.Type == "ARRAY" ? int.Parse(par.GetAttribute("length")) : 1;
                            // Null, not an empty string, when absent, because parsing tests
                            // SizeRef against null.
                            param.SizeRef = par.HasAttribute("sizeref") ? par.GetAttribute("sizeref") : null;
                            command.Param.Add(param);
                        }
                    }
                    foreach (Param param in command.Param)
                        param.ParentCmd = command;
                    commandClass.Command.Add(command);
                }
                mCommandClasses.Add(commandClass);
            }
        }

        private static Param NewParam(XmlElement element, string type)
        {
            Param param = new Param();
            param.Name = element.GetAttribute("name");
            param.Type = type;
            foreach (XmlElement value in element.SelectNodes("value"))
                param.Values[Key(value)] = value.GetAttribute("name");
            return param;
        }

        private static byte Key(XmlElement element)
        {
            // A key above FF throws OverflowException.
            return Convert.ToByte(element.GetAttribute("key"), 16);
        }

        #region Lookups
        /// <summary>
        /// The class of that key; the newest version when several are defined.
        /// </summary>
        private CommandClass FindCommandClass(byte key)
        {
            CommandClass found = null;
            foreach (CommandClass c in mCommandClasses)
            {
                // Strictly greater, so among equal versions the first defined wins.
                if (c.KeyId == key && (found == null || c.Version > found.Version))
                    found = c;
            }
            return found;
        }

        /// <summary>
        /// The class of that name and version, else its newest version; version 0 asks for the
        /// newest.
        /// </summary>
        public CommandClass FindCommandClass(string name, int version)
        {
            CommandClass found = null;
            foreach (CommandClass c in mCommandClasses)
            {
                // An exact version replaces any earlier pick, and a newer version replaces only a
                // pick that is not exact. For example, with versions 1, 2 and 3, asking for 2
                // gives 2 and asking for 0 gives 3 unless a class has version 0.
                if (c.Name == name && (found == null || c.Version == version || (found.Version != version && c.Version > found.Version)))
                    found = c;
            }
            return found;
        }

        public Command FindCommand(string commandClassName, int version, string commandName)
        {
            CommandClass commandClass = FindCommandClass(commandClassName, version);
            // The first command of that name within the chosen version.
            return commandClass == null ? null : commandClass.Command.Find(c => c.Name == commandName);
        }

        public byte GetCommandClassKey(string commandClassName)
        {
            CommandClass commandClass = FindCommandClass(commandClassName, 0);
            // Returns 0 when the class is unknown, which is the same as a class keyed 0.
            return commandClass == null ? (byte)0 : commandClass.KeyId;
        }

        public GenericDevice FindGenericDevice(string name)
        {
            return mGenericDevices.Find(g => g.Name == name);
        }

        public GenericDevice FindGenericDevice(byte key)
        {
            return mGenericDevices.Find(g => g.KeyId == key);
        }

        public byte GetGenericDeviceKey(string name)
        {
            GenericDevice generic = FindGenericDevice(name);
            return generic == null ? (byte)0 : generic.KeyId;
        }

        public SpecificDevice FindSpecificDevice(GenericDevice generic, string name)
        {
            return generic == null ? null : generic.SpecificDevice.Find(s => s.Name == name);
        }
        #endregion

        #region Building commands
        /// <summary>
        /// The parameters' bytes in order; the fields of one structure byte are packed into it.
        /// </summary>
        public byte[] FillParameters(List<ParamValue> paramValues)
        {
            List<byte> result = new List<byte>();
            for (int i = 0; i < paramValues.Count; i++)
            {
                Param param = paramValues[i].ParamDefinition;
                if (param.IsField)
                {
                    byte packed = 0;
                    // Consumes every following value of the same group, so the fields must be
                    // adjacent in the list.
                    for (; i < paramValues.Count && paramValues[i].ParamDefinition.Group == param.Group; i++)
                    {
                        Param field = paramValues[i].ParamDefinition;
                        if (paramValues[i].ByteValueList.Count > 0)
                            packed |= (byte)((paramValues[i].ByteValueList[0] << field.Shift) & field.Mask);
                    }
                    // Steps back over the first value outside the group, which the outer loop's
                    // increment would otherwise skip.
                    i--;
                    result.Add(packed);
                }
                else
                {
                    // Plain values go out as stored, with no check against the parameter's Length.
                    result.AddRange(paramValues[i].ByteValueList);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// [class key][command key][parameters]; null when the class or command is not defined.
        /// </summary>
        public byte[] FillCommand(string commandClassName, string commandName, byte[] parameters)
        {
            CommandClass commandClass = FindCommandClass(commandClassName, 0);
            Command command = commandClass == null ? null : commandClass.Command.Find(c => c.Name == commandName);
            if (command == null)
                return null;
            // For example, 3 parameter bytes give a 5-byte command.
            byte[] result = new byte[2 + (parameters == null ? 0 : parameters.Length)];
            result[0] = commandClass.KeyId;
            result[1] = command.KeyId;
            if (parameters != null)
                parameters.CopyTo(result, 2);
            return result;
        }
        #endregion

        #region Parsing commands
        /// <summary>
        /// Parses [class][command][parameters] into its named parameter values; values is empty
        /// when the class or command is not defined. Parameters the data does not reach are left
        /// out.
        /// </summary>
        public void ParseApplicationObject(byte[] data, out CommandClassValue[] values)
        {
            // Set first so every early return leaves an empty array, never null.
            values = new CommandClassValue[0];
            if (data == null || data.Length < 2)
                return;
            // Chosen by key alone, so received data is always parsed with the class's newest
            // version.
            CommandClass commandClass = FindCommandClass(data[0]);
            Command command = commandClass == null ? null : commandClass.Command.Find(c => c.KeyId == data[1]);
            if (command == null)
                return;

            CommandClassValue value = new CommandClassValue();
            value.CommandClassDefinition = commandClass;
            value.Data = data;
            value.CommandValue = new CommandValue();
            value.CommandValue.CommandDefinition = command;

            // Holds field values by name, so a later VARIANT can take its length from its SizeRef
            // field.
            Dictionary<string, int> fields = new Dictionary<string, int>();
            int pos = 2;
            // Parsing stops at the end of data, and the remaining parameters are left out.
            for (int i = 0; i < command.Param.Count && pos < data.Length; i++)
            {
                Param param = command.Param[i];
                ParamValue paramValue = ParamValue.CreateParamValue(param);
                // The default zero bytes are dropped because the bytes come from data.
                paramValue.ByteValueList.Clear();
                if (param.IsField)
                {
                    // For example, byte 0xB4 with mask 0x1C and shift 2 gives 5.
                    byte field = (byte)((data[pos] & param.Mask) >> param.Shift);
                    paramValue.ByteValueList.Add(field);
                    fields[param.Name] = field;
                    // Moves on only after the last field of the byte, so all fields of one
                    // structure byte read the same data byte.
                    if (i + 1 >= command.Param.Count || command.Param[i + 1].Group != param.Group)
                        pos++;
                }
                else
                {
                    int length = param.Length;
                    if (param.Type == "VARIANT")
                        length = param.SizeRef != null && fields.ContainsKey(param.SizeRef) ? fields[param.SizeRef] : data.Length - pos;
                    // Stops at the end of data, so a short frame gives a short value instead of
                    // throwing.
                    for (int n = 0; n < length && pos < data.Length; n++)
                        paramValue.ByteValueList.Add(data[pos++]);
                }
                value.CommandValue.ParamValues.Add(paramValue);
            }
            values = new CommandClassValue[] { value };
        }

        /// <summary>
        /// e.g. "SWITCH_BINARY_REPORT: Value=FF"; the bytes in hex when the command is unknown.
        /// </summary>
        public string ToString(byte[] data)
        {
            CommandClassValue[] values;
            ParseApplicationObject(data, out values);
            // Unknown or too-short data is shown as raw hex.
            if (values.Length == 0)
                return Tools.GetHex(data);
            StringBuilder sb = new StringBuilder(values[0].CommandValue.CommandDefinition.Name);
            sb.Append(":");
            foreach (ParamValue paramValue in values[0].CommandValue.ParamValues)
                sb.AppendFormat(" {0}={1}", paramValue.ParamDefinition.Name, paramValue.TextValue);
            return sb.ToString();
        }

        public string ToString(byte commandClassKey, byte commandKey, byte[] commandBuffer)
        {
            // Puts the class and command keys back in front so the full command can be parsed.
            byte[] data = new byte[2 + (commandBuffer == null ? 0 : commandBuffer.Length)];
            data[0] = commandClassKey;
            data[1] = commandKey;
            if (commandBuffer != null)
                commandBuffer.CopyTo(data, 2);
            return ToString(data);
        }
        #endregion
    }
}
