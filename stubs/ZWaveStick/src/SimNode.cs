// Stand-in for a Z-Wave node on the simulated network of the ZWaveStick stand-in: it keeps the
// state of its command classes and answers sets and gets like the device would.
using System;
using System.Collections.Generic;

namespace ZWaveStick
{
    public class SimNode
    {
        private readonly byte mCapability, mSecurity, mBasic, mGeneric, mSpecific;
        private readonly byte[] mCommandClasses;

        /// <summary>
        /// Switch, dimmer or lock level.
        /// </summary>
        public byte Level;
        private byte mLastOnLevel = 99;
        public byte ThermostatMode = 0x01;
        /// <summary>
        /// Setpoints by type: [level2 (size/scale/precision), value bytes...].
        /// </summary>
        public readonly Dictionary<byte, byte[]> Setpoints = new Dictionary<byte, byte[]>();
        /// <summary>
        /// Temperature in tenths of a degree Celsius.
        /// </summary>
        public short Temperature = 215;
        public bool Motion;
        /// <summary>
        /// Energy in Wh (reported as kWh with 3 decimals).
        /// </summary>
        public int EnergyWh = 12345;
        public bool Unplugged;
        /// <summary>
        /// Every command delivered to the node, in order.
        /// </summary>
        public readonly List<byte[]> Received = new List<byte[]>();
        /// <summary>
        /// A lock's user codes by user identifier, as set by USER_CODE_SET.
        /// </summary>
        public readonly Dictionary<byte, string> UserCodes = new Dictionary<byte, string>();
        public const byte SUPPORTED_USERS = 30;

        public byte Id { get; private set; }

        public SimNode(byte id, byte capability, byte security, byte basic, byte generic, byte specific, byte[] commandClasses)
        {
            Id = id;
            mCapability = capability;
            mSecurity = security;
            mBasic = basic;
            mGeneric = generic;
            mSpecific = specific;
            mCommandClasses = commandClasses;
            Setpoints[0x01] = new byte[] { 0x22, 0x00, 0xC8 }; // heating 20.0 C
            Setpoints[0x02] = new byte[] { 0x22, 0x00, 0xFA }; // cooling 25.0 C
        }

        public bool IsListening
        {
            get { return (mCapability & 0x80) != 0; }
        }

        public byte[] ProtocolInfo()
        {
            return new byte[] { mCapability, mSecurity, 0x00, mBasic, mGeneric, mSpecific };
        }

        /// <summary>
        /// [id][length][basic][generic][specific][command classes]
        /// </summary>
        public byte[] NodeInfo()
        {
            byte[] info = new byte[5 + mCommandClasses.Length];
            info[0] = Id;
            info[1] = (byte)(3 + mCommandClasses.Length);
            info[2] = mBasic;
            info[3] = mGeneric;
            info[4] = mSpecific;
            mCommandClasses.CopyTo(info, 5);
            return info;
        }

        private bool Supports(byte commandClass)
        {
            return commandClass == 0x20 ? mGeneric != 0x02 : Array.IndexOf(mCommandClasses, commandClass) >= 0;
        }

        /// <summary>
        /// Applies a command; returns the report it answers with, or null.
        /// </summary>
        public byte[] Receive(byte[] command)
        {
            lock (Received)
                Received.Add(command);
            if (command.Length < 2 || !Supports(command[0]))
                return null;
            byte cc = command[0], cmd = command[1];
            switch (cc)
            {
                case 0x20: // BASIC: acts on the node's main function
                case 0x25: // SWITCH_BINARY
                case 0x26: // SWITCH_MULTILEVEL
                    if (cmd == 0x01 && command.Length > 2)
                        SetLevel(cc, command[2]);
                    else if (cmd == 0x02)
                        return new byte[] { cc, 0x03, cc == 0x25 && Level > 0 ? (byte)0xFF : Level };
                    break;
                case 0x40: // THERMOSTAT_MODE
                    if (cmd == 0x01 && command.Length > 2)
                        ThermostatMode = (byte)(command[2] & 0x1F);
                    else if (cmd == 0x02)
                        return new byte[] { cc, 0x03, ThermostatMode };
                    break;
                case 0x43: // THERMOSTAT_SETPOINT
                    if (cmd == 0x01 && command.Length > 4)
                    {
                        byte[] value = new byte[command.Length - 3];
                        Array.Copy(command, 3, value, 0, value.Length);
                        Setpoints[(byte)(command[2] & 0x0F)] = value;
                    }
                    else if (cmd == 0x02 && command.Length > 2)
                    {
                        byte type = (byte)(command[2] & 0x0F);
                        byte[] value;
                        if (!Setpoints.TryGetValue(type, out value))
                            value = new byte[] { 0x01, 0x00 };
                        List<byte> report = new List<byte> { cc, 0x03, type };
                        report.AddRange(value);
                        return report.ToArray();
                    }
                    else if (cmd == 0x04) // supported get: bit n of the mask is setpoint type n
                    {
                        byte[] mask = new byte[2];
                        foreach (byte type in Setpoints.Keys)
                            mask[type >> 3] |= (byte)(1 << (type & 7));
                        return new byte[] { cc, 0x05, mask[0], mask[1] };
                    }
                    break;
                case 0x31: // SENSOR_MULTILEVEL: temperature, precision 1, Celsius, 2 bytes
                    if (cmd == 0x04)
                        return new byte[] { cc, 0x05, 0x01, 0x22, (byte)(Temperature >> 8), (byte)Temperature };
                    break;
                case 0x30: // SENSOR_BINARY: motion
                    if (cmd == 0x02)
                        return new byte[] { cc, 0x03, Motion ? (byte)0xFF : (byte)0x00, 0x0C };
                    break;
                case 0x32: // METER: electric, import, kWh with precision 3, 4 bytes, 60 s delta
                    if (cmd == 0x01)
                    {
                        int previous = EnergyWh;
                        EnergyWh += 7;
                        return new byte[] { cc, 0x02, 0x21, 0x64,
                            (byte)(EnergyWh >> 24), (byte)(EnergyWh >> 16), (byte)(EnergyWh >> 8), (byte)EnergyWh,
                            0x00, 0x3C,
                            (byte)(previous >> 24), (byte)(previous >> 16), (byte)(previous >> 8), (byte)previous };
                    }
                    break;
                case 0x62: // DOOR_LOCK: mode, handles, condition, timeout
                    if (cmd == 0x01 && command.Length > 2)
                        Level = command[2];
                    else if (cmd == 0x02)
                        return new byte[] { cc, 0x03, Level, 0x00, (byte)(Level == 0xFF ? 0x00 : 0x01), 0xFE, 0xFE };
                    break;
                case 0x63: // USER_CODE: identifier, status (0 available, 1 occupied), code digits
                    if (cmd == 0x01 && command.Length > 3)
                    {
                        if (command[3] == 0x00)
                            UserCodes.Remove(command[2]);
                        else
                            UserCodes[command[2]] = System.Text.Encoding.ASCII.GetString(command, 4, command.Length - 4);
                    }
                    // a set is confirmed with the report of its slot, as a get is answered
                    if ((cmd == 0x01 || cmd == 0x02) && command.Length > 2)
                    {
                        string code;
                        bool occupied = UserCodes.TryGetValue(command[2], out code);
                        List<byte> report = new List<byte> { cc, 0x03, command[2], (byte)(occupied ? 0x01 : 0x00) };
                        report.AddRange(System.Text.Encoding.ASCII.GetBytes(occupied ? code : "0000"));
                        return report.ToArray();
                    }
                    else if (cmd == 0x04)
                        return new byte[] { cc, 0x05, SUPPORTED_USERS };
                    break;
                case 0x80: // BATTERY
                    if (cmd == 0x02)
                        return new byte[] { cc, 0x03, 0x5A };
                    break;
                case 0x72: // MANUFACTURER_SPECIFIC
                    if (cmd == 0x04)
                        return new byte[] { cc, 0x05, 0x00, 0x00, 0x00, mGeneric, 0x00, Id };
                    break;
                case 0x86: // VERSION
                    if (cmd == 0x11)
                        return new byte[] { cc, 0x12, 0x03, 0x04, 0x05, 0x01, 0x00 };
                    if (cmd == 0x13 && command.Length > 2)
                        return new byte[] { cc, 0x14, command[2], (byte)(Supports(command[2]) ? 0x01 : 0x00) };
                    break;
            }
            return null;
        }

        /// <summary>
        /// 0xFF on a dimmer restores the last level it was on; a switch reports 0xFF when on.
        /// </summary>
        private void SetLevel(byte commandClass, byte value)
        {
            bool isDimmer = mGeneric == 0x11;
            if (isDimmer && value == 0xFF)
                value = mLastOnLevel;
            else if (isDimmer && value > 99)
                value = 99;
            else if (!isDimmer && mGeneric != 0x40 && value > 0)
                value = 0xFF;
            Level = value;
            if (isDimmer && value > 0)
                mLastOnLevel = value;
        }
    }
}
