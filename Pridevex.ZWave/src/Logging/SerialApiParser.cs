/*
 * Renders Z-Wave serial API frames as readable text for logging. GetParameterString switches on
 * the command byte and walks the payload using fixed offsets and embedded length bytes. It picks a
 * layout by direction (isHostToZW) and, for frames from the module, by isReq, and returns
 * "name=value; " text or an empty string when nothing is decoded. GetApplicationString names the
 * command or header byte itself, using a caller-supplied enum type. Both methods treat a one-byte
 * payload equal to the command byte as a bare header frame: GetApplicationString names it, while
 * GetParameterString returns nothing for it. The class holds no state, so calls are independent
 * and can come in any order.
 */
using System;
using System.Text;
using Pridevex.ZWave.Enums;
using Pridevex.Framework;

namespace Pridevex.ZWave.Logging
{
    /// <summary>
    /// Contains methods for converting serial api messages into string.
    /// </summary>
    public static class SerialApiParser
    {
        /// <summary>
        /// Returns a string description of the @link{CommandTypes} enum values in the payload.
        /// </summary>
        internal static string GetParameterString(byte applicationByte, byte[] payload, bool isHostToZW, bool isReq)
        {
            // The result is built by appending one "name=value; " entry per decoded field, with
            // lists written as "name=v1 v2 ...; ". Whatever has been appended when the switch
            // ends, or when an exception is thrown part-way, is what the method returns.
            StringBuilder lsb = new StringBuilder();
            // A null payload yields an empty string, and so does a payload of exactly one byte
            // equal to applicationByte. That single-byte case is the header frame that
            // GetApplicationString names instead. For a command byte b, payload {b} returns "",
            // while payload {b, 0x01} goes on to be decoded.
            if ((payload == null) || !((payload.Length == 1) && (payload[0] == applicationByte)))
            {
                // This check is needed because the condition above also lets a null payload
                // through.
                if (payload != null)
                {
                    // Most cases read their offsets without checking the payload length. A payload
                    // shorter than its layout throws IndexOutOfRangeException, which the empty
                    // catch below absorbs, so the caller gets only the fields appended before the
                    // short read.
                    try
                    {
                        // Any byte value can be cast to the enum. Values with no matching case
                        // fall into default and produce no text.
                        CommandTypes cmdtype = (CommandTypes)applicationByte;
                        switch (cmdtype)
                        {
                            // Only frames coming from the module are decoded here; a host request
                            // for init data produces no text.
                            case CommandTypes.CmdSerialApiGetInitData:
                                if (!(isHostToZW))
                                {
                                    // The response layout is: version, capabilities, a mask length
                                    // N at index 2, N bitmask bytes, then chip type and chip
                                    // version directly after the mask.
                                    lsb.Append(String.Format("ver={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("capabilities={0}; ", Tools.GetHex(payload[1])));
                                    // This is a running node number shared across all mask bytes.
                                    // It is incremented before each bit is tested, so bit j of
                                    // mask byte i stands for node 8*i + j + 1.
                                    byte nodeId = 0;
                                    // With a mask length of zero, the "nodes=" entry is left out
                                    // entirely, but chip type and version are still read, from
                                    // indexes 3 and 4.
                                    if (payload[2] > 0)
                                    {
                                        lsb.Append(String.Format("nodes="));
                                        for (int i = 0; i < payload[2]; i++)
                                        {
                                            byte maskByte = payload[3 + i];
                                            for (int j = 0; j < 8; j++)
                                            {
                                                nodeId = (byte)(nodeId + 1);
                                                // For example, mask bytes 0x05 then 0x01 print "001
                                                // 003 009 ". Bits 0 and 2 of the first byte give
                                                // nodes 1 and 3, and bit 0 of the second byte gives
                                                // node 9. Numbers are zero-padded to three decimal
                                                // digits.
                                                if ((maskByte & (1 << j)) > 0)
                                                    lsb.Append(String.Format("{0} ", nodeId.ToString("000")));
                                            }
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                    // The chip fields are located by adding the mask length to a
                                    // fixed offset. With N = 29 they are read from indexes 32 and
                                    // 33.
                                    lsb.Append(String.Format("chip_type={0}; ", Tools.GetHex(payload[3 + payload[2]])));
                                    lsb.Append(String.Format("chip_version={0}; ", Tools.GetHex(payload[4 + payload[2]])));
                                }
                                break;
                            case CommandTypes.CmdSerialApiApplNodeInformation:
                                // Only host-to-module frames are decoded. The layout is: options
                                // mask, generic type, specific type, then a count at index 3
                                // followed by that many parameter bytes starting at index 4.
                                if (isHostToZW)
                                {
                                    lsb.Append(String.Format("deviceOptionsMask={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("generic={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("specific={0}; ", Tools.GetHex(payload[2])));
                                    // A zero count omits the nodeParm entry entirely, rather than
                                    // writing an empty list.
                                    if (payload[3] > 0)
                                    {
                                        lsb.Append(String.Format("nodeParm="));
                                        for (int i = 0; i < payload[3]; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[4 + i])));
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                }
                                break;
                            case CommandTypes.CmdApplicationCommandHandler:
                                // Only frames from the module are decoded. The layout is: receive
                                // status, source node, a command length L at index 2, then L
                                // command bytes from index 3.
                                if (!(isHostToZW))
                                {
                                    lsb.Append(String.Format("rxStatus={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("sourceNode={0}; ", Tools.GetHex(payload[1])));
                                    if (payload[2] > 0)
                                    {
                                        lsb.Append(String.Format("pCmd="));
                                        for (int i = 0; i < payload[2]; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[3 + i])));
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                    // destNode is printed only when at least one byte follows the
                                    // command bytes. With L = 4, this needs a payload of 8 or more
                                    // bytes, and the byte at index 7 is shown.
                                    if (payload.Length > payload[2] + 3)
                                        lsb.Append(String.Format("destNode={0}; ", Tools.GetHex(payload[3 + payload[2]])));
                                }
                                break;
                            // Only the response carries data, and only its first byte is shown.
                            case CommandTypes.CmdZWaveGetControllerCapabilities:
                                if (!(isHostToZW))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdSerialApiGetCapabilities:
                                if(!(isHostToZW))
                                {
                                    // The response layout is: application version and revision,
                                    // then three two-byte identifiers at indexes 2-3, 4-5 and 6-7.
                                    // Every byte from index 8 to the end is a bitmask of supported
                                    // function IDs.
                                    lsb.Append(String.Format("AppVersion={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("AppRevision={0}; ", Tools.GetHex(payload[1])));
                                    // Each two-byte identifier is printed as two separate hex
                                    // values joined by a space, not combined into one number.
                                    lsb.Append(String.Format("ManufacturerId={0} {1}; ", Tools.GetHex(payload[2]), Tools.GetHex(payload[3])));
                                    lsb.Append(String.Format("ManufacturerProductType={0} {1}; ", Tools.GetHex(payload[4]), Tools.GetHex(payload[5])));
                                    lsb.Append(String.Format("ManufacturerProductId={0} {1}; ", Tools.GetHex(payload[6]), Tools.GetHex(payload[7])));
                                    // Function IDs are numbered from 1, like node numbers: bit j
                                    // of the k-th mask byte (counting from 0) is ID 8*k + j + 1.
                                    // Unlike node numbers, they are printed in hex.
                                    byte funcId = 0;
                                    lsb.Append(String.Format("SupportedFuncIds="));
                                    // The mask length comes from the payload length rather than
                                    // from a count byte. An 8-byte payload therefore yields an
                                    // empty "SupportedFuncIds=; " entry.
                                    for (int i = 0; i < payload.Length - 8; i++)
                                    {
                                        byte maskByte = payload[i + 8];
                                        for (int j = 0; j < 8; j++)
                                        {
                                            funcId = (byte)(funcId + 1);
                                            // For example, a first mask byte of 0x03 lists
                                            // function IDs 1 and 2.
                                            if ((maskByte & (1 << j)) > 0)
                                                lsb.Append(String.Format("{0} ", Tools.GetHex(funcId)));
                                        }
                                    }
                                    lsb.Append(String.Format("; "));
                                }
                                break;
                            // One byte is decoded in either direction: the requested mode going to
                            // the module, or the return value coming back.
                            case CommandTypes.CmdZWaveSetRFReceiveMode:
                                if (isHostToZW)
                                    lsb.Append(String.Format("mode={0}; ", Tools.GetHex(payload[0])));
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveSetSleepMode:
                                // Only the host request is decoded, as a mode byte followed by an
                                // interrupt-enable byte. Frames from the module produce no text.
                                if (isHostToZW)
                                {
                                    lsb.Append(String.Format("mode={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("intEnable={0}; ", Tools.GetHex(payload[1])));
                                 }
                                break;
                            // This three-way split recurs throughout the switch. Host frames use
                            // the request layout. Module frames with isReq false show a single
                            // return value. Module frames with isReq true show a funcID and
                            // txStatus pair.
                            case CommandTypes.CmdZWaveSendNodeInformation:
                                if (isHostToZW)
                                {
                                    // Request: destination node, txOptions and funcID, at indexes
                                    // 0 to 2.
                                    lsb.Append(String.Format("destNode={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txOptions={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[2])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveSendData:
                                // Request layout: node ID, a data length L at index 1, L data
                                // bytes from index 2, then txOptions at 2+L and funcID at 3+L. For
                                // example, L = 3 puts the data at indexes 2 to 4, txOptions at 5
                                // and funcID at 6.
                                if (isHostToZW)
                                {
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                    // A zero length omits pData, but txOptions and funcID are
                                    // still read, from indexes 2 and 3.
                                    if (payload[1] > 0)
                                    {
                                        lsb.Append(String.Format("pData="));
                                        for (int i = 0; i < payload[1]; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[2 + i])));
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                    lsb.Append(String.Format("txOptions={0}; ", Tools.GetHex(payload[2 + payload[1]])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[3 + payload[1]])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveSendDataMulti:
                                // Request layout: a node count C at index 0, C node IDs, a data
                                // length L at index 1+C, L data bytes, then txOptions and funcID.
                                // For example, C = 2 and L = 3 give nodes at 1 to 2, the length at
                                // 3, data at 4 to 6, txOptions at 7 and funcID at 8.
                                if (isHostToZW)
                                {
                                    // When the node count is zero, nothing at all is printed for
                                    // the request, including txOptions and funcID.
                                    if (payload[0] > 0)
                                    {
                                        lsb.Append(String.Format("pNodeIDList="));
                                        for (int i = 0; i < payload[0]; i++)
                                        {
                                            // Node IDs in this list are shown as three-digit
                                            // decimals, unlike the hex used for data bytes.
                                            lsb.Append(String.Format("{0} ", payload[1 + i].ToString("000")));
                                        }
                                        lsb.Append(String.Format("; "));
                                        // A zero data length omits pData, but txOptions and funcID
                                        // are still read, at indexes 2+C and 3+C.
                                        if (payload[1 + payload[0]] > 0)
                                        {
                                            lsb.Append(String.Format("pData="));
                                            for (int i = 0; i < payload[1 + payload[0]]; i++)
                                            {
                                                lsb.Append(String.Format("{0} ", Tools.GetHex(payload[2 + payload[0] + i])));
                                            }
                                            lsb.Append(String.Format("; "));
                                        }
                                        // The txOptions index is 2 + C + L; with C = 2 and L = 3
                                        // this is index 7, and funcID follows at index 8.
                                        lsb.Append(String.Format("txOptions={0}; ", Tools.GetHex(payload[2 + payload[0] + payload[1 + payload[0]]])));
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[3 + payload[0] + payload[1 + payload[0]]])));
                                    }
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveGetVersion:
                                // Only the response is decoded: its first 12 bytes are read as
                                // text for the version, and byte 12 is the library type.
                                if (!(isHostToZW))
                                {
                                    // A new UTF-7 encoder is created on each call and is used only
                                    // for the version text.
                                    System.Text.UTF7Encoding utf7 = new UTF7Encoding();

                                    // At least 13 bytes are required. Shorter responses produce no
                                    // text at all rather than a partial entry.
                                    if (payload.Length > 12)
                                    {
                                        lsb.Append(String.Format("ver={0}; ", utf7.GetString(payload, 0, 12)));

                                        lsb.Append(String.Format("library_type={0}; ", Tools.GetHex(payload[12])));
                                    }
                                }
                                break;
                            case CommandTypes.CmdZWaveSendSlaveNodeInfo:
                                // Request: source node, destination node, txOptions and funcID, at
                                // indexes 0 to 3.
                                if (isHostToZW)
                                {
                                    lsb.Append(String.Format("srcNode={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("destNode={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("txOptions={0}; ", Tools.GetHex(payload[2])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[3])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveRFPowerLevelSet:
                                // One byte is decoded in either direction: the requested power
                                // level, or the return value.
                                if (isHostToZW)
                                    lsb.Append(String.Format("powerLevel={0}; ", Tools.GetHex(payload[0])));
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdMemoryGetId:
                                if (!(isHostToZW))
                                {
                                    // The response holds four home ID bytes printed in hex,
                                    // followed by the node ID at index 4 printed as a three-digit
                                    // decimal.
                                    lsb.Append(String.Format("HomeID={0} {1} {2} {3}; ", Tools.GetHex(payload[0]), Tools.GetHex(payload[1]), Tools.GetHex(payload[2]), Tools.GetHex(payload[3])));
                                    lsb.Append(String.Format("NodeID={0}; ",payload[4].ToString("000")));
                                }
                                break;
                            case CommandTypes.CmdMemoryGetByte:
                                // The request gives a two-byte offset; the response gives a single
                                // value byte.
                                if (isHostToZW)
                                    lsb.Append(String.Format("offset={0} {1}; ", Tools.GetHex(payload[0]), Tools.GetHex(payload[1])));
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdMemoryPutByte:
                                // Only the two offset bytes of the request are shown; any byte
                                // after them is not printed.
                                if (isHostToZW)
                                    lsb.Append(String.Format("offset={0} {1}; ", Tools.GetHex(payload[0]), Tools.GetHex(payload[1])));
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdMemoryGetBuffer:
                                if (isHostToZW)
                                {
                                    // The request carries a two-byte offset and a one-byte length.
                                    lsb.Append(String.Format("offset={0} {1}; ", Tools.GetHex(payload[0]), Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("length={0}; ", Tools.GetHex(payload[2])));
                                }
                                else
                                {
                                    // The response is treated as raw memory, so every payload byte
                                    // is listed in order.
                                    lsb.Append(String.Format("buffer="));
                                    for (int i = 0; i < payload.Length; i++)
                                    {
                                        lsb.Append(String.Format("{0} ", Tools.GetHex(payload[i])));
                                    }
                                    lsb.Append(String.Format("; "));
                                }
                                break;
                            case CommandTypes.CmdMemoryPutBuffer:
                                if (isHostToZW)
                                {
                                    // The request carries a two-byte offset, a two-byte length,
                                    // the data bytes, and a funcID in the last byte.
                                    lsb.Append(String.Format("offset={0} {1}; ", Tools.GetHex(payload[0]), Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("length={0} {1}; ", Tools.GetHex(payload[2]), Tools.GetHex(payload[3])));
                                    lsb.Append(String.Format("buffer="));
                                    // The data runs from index 4 to the second-to-last byte. The
                                    // count is Length - 5 because the four header bytes and the
                                    // trailing funcID are excluded. For example, a 10-byte payload
                                    // lists indexes 4 to 8 and takes funcID from index 9.
                                    for (int i = 0; i < payload.Length - 5; i++)
                                    {
                                        lsb.Append(String.Format("{0} ", Tools.GetHex(payload[i + 4])));
                                    }
                                    lsb.Append(String.Format("; "));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[payload.Length - 1])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveGetNodeProtocolInfo:
                                // The request carries a single node ID.
                                if (isHostToZW)
                                    lsb.Append(String.Format("bNodeID={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    // Response fields are read from indexes 0, 1, 3, 4 and 5; the
                                    // byte at index 2 is not printed.
                                    lsb.Append(String.Format("Capability={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("Security={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("Basic={0}; ", Tools.GetHex(payload[3])));
                                    lsb.Append(String.Format("Generic={0}; ", Tools.GetHex(payload[4])));
                                    lsb.Append(String.Format("Specific={0}; ", Tools.GetHex(payload[5])));
                                }
                                break;
                            case CommandTypes.CmdZWaveSetDefault:
                                // The frame is decoded the same way in both directions: the first
                                // byte is shown as funcID.
                                lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveReplicationSendData:
                                // The layout matches CmdZWaveSendData: destination, a length L, L
                                // data bytes, txOptions at 2+L and funcID at 3+L.
                                if (isHostToZW)
                                {
                                    lsb.Append(String.Format("destNodeID={0}; ", Tools.GetHex(payload[0])));
                                    if (payload[1] > 0)
                                    {
                                        lsb.Append(String.Format("pData="));
                                        for (int i = 0; i < payload[1]; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[2 + i])));
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                    lsb.Append(String.Format("txOptions={0}; ", Tools.GetHex(payload[2 + payload[1]])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[3 + payload[1]])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveAssignReturnRoute:
                                if (isHostToZW)
                                {
                                    // Request: source node, destination node and funcID.
                                    lsb.Append(String.Format("bSrcNodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("bDstNodeID={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[2])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveDeleteReturnRoute:
                                if (isHostToZW)
                                {
                                    // Request: node ID, then funcID.
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveRequestNodeNeighborUpdate:
                                // There is no isReq split here: any frame from the module is read
                                // as a funcID and txStatus pair.
                                if (isHostToZW)
                                {
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdApplicationControllerUpdate:
                                // Only frames from the module are decoded, and the payload length
                                // decides which of two layouts applies.
                                if (!(isHostToZW))
                                {
                                    // A frame of five or more bytes is read as a full update. It
                                    // holds status, node ID, a length byte at index 2, then the
                                    // basic, generic and specific types at 3 to 5, and command
                                    // classes from index 6. Shorter frames show only their first
                                    // byte, as funcID.
                                    if (payload.Length > 4)
                                    {
                                        lsb.Append(String.Format("bStatus={0}; ", Tools.GetHex(payload[0])));
                                        lsb.Append(String.Format("bNodeID={0}; ", Tools.GetHex(payload[1])));
                                        lsb.Append(String.Format("basic={0}; ", Tools.GetHex(payload[3])));
                                        lsb.Append(String.Format("generic={0}; ", Tools.GetHex(payload[4])));
                                        lsb.Append(String.Format("specific={0}; ", Tools.GetHex(payload[5])));
                                        lsb.Append(String.Format("commandclasses="));
                                        // The length byte counts the three type bytes plus the
                                        // command classes, so payload[2] - 3 classes are listed.
                                        // For example, payload[2] = 5 lists the classes at indexes
                                        // 6 and 7; a length of 3 or less lists none.
                                        for (int i = 0; i < payload[2] - 3; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[6 + i])));
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                    else
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                }
                                break;
                            case CommandTypes.CmdZWaveAddNodeToNetwork:
                                // The request needs at least two bytes (mode, then funcID); a
                                // shorter request prints nothing.
                                if (isHostToZW)
                                {
                                    if (payload.Length > 1)
                                    {
                                        lsb.Append(String.Format("mode={0}; ", Tools.GetHex(payload[0])));
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                    }
                                }
                                else
                                {
                                    // Frames longer than four bytes carry node info: funcID,
                                    // status, source, a length byte at index 3, the three type
                                    // bytes at 4 to 6, and command classes from index 7. Shorter
                                    // frames show only funcID.
                                    if (payload.Length > 4)
                                    {
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                        lsb.Append(String.Format("bStatus={0}; ", Tools.GetHex(payload[1])));
                                        lsb.Append(String.Format("bSource={0}; ", Tools.GetHex(payload[2])));
                                        lsb.Append(String.Format("basic={0}; ", Tools.GetHex(payload[4])));
                                        lsb.Append(String.Format("generic={0}; ", Tools.GetHex(payload[5])));
                                        lsb.Append(String.Format("specific={0}; ", Tools.GetHex(payload[6])));
                                        lsb.Append(String.Format("commandclasses="));
                                        // As in the controller-update case, payload[3] - 3 classes
                                        // are listed. For example, payload[3] = 6 lists the bytes
                                        // at indexes 7 to 9.
                                        for (int i = 0; i < payload[3] - 3; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[7 + i])));
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                    else
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                }
                                break;
                            case CommandTypes.CmdZWaveRemoveNodeFromNetwork:
                                // The layout is identical to CmdZWaveAddNodeToNetwork in both
                                // directions, including the same length thresholds.
                                if (isHostToZW)
                                {
                                    if (payload.Length > 1)
                                    {
                                        lsb.Append(String.Format("mode={0}; ", Tools.GetHex(payload[0])));
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                    }
                                }
                                else
                                {
                                    if (payload.Length > 4)
                                    {
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                        lsb.Append(String.Format("bStatus={0}; ", Tools.GetHex(payload[1])));
                                        lsb.Append(String.Format("bSource={0}; ", Tools.GetHex(payload[2])));
                                        lsb.Append(String.Format("basic={0}; ", Tools.GetHex(payload[4])));
                                        lsb.Append(String.Format("generic={0}; ", Tools.GetHex(payload[5])));
                                        lsb.Append(String.Format("specific={0}; ", Tools.GetHex(payload[6])));
                                        lsb.Append(String.Format("commandclasses="));
                                        for (int i = 0; i < payload[3] - 3; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[7 + i])));
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                    else
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                }
                                break;
                            case CommandTypes.CmdZWaveCreateNewPrimary:
                                // The request is mode then funcID.
                                if (isHostToZW)
                                {
                                    lsb.Append(String.Format("mode={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else
                                {
                                    // The fields match the add-node case, but there are no length
                                    // checks here. A short frame therefore stops at the first
                                    // missing index, and the outer catch returns what was appended
                                    // up to that point.
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("bStatus={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("bSource={0}; ", Tools.GetHex(payload[2])));
                                    lsb.Append(String.Format("basic={0}; ", Tools.GetHex(payload[4])));
                                    lsb.Append(String.Format("generic={0}; ", Tools.GetHex(payload[5])));
                                    lsb.Append(String.Format("specific={0}; ", Tools.GetHex(payload[6])));
                                    lsb.Append(String.Format("commandclasses="));
                                    for (int i = 0; i < payload[3] - 3; i++)
                                    {
                                        lsb.Append(String.Format("{0} ", Tools.GetHex(payload[7 + i])));
                                    }
                                    lsb.Append(String.Format("; "));
                                }
                                break;
                            case CommandTypes.CmdZWaveControllerChange:
                                if (isHostToZW)
                                {
                                    // Each host field is printed only if the payload reaches its
                                    // index, so a short request gives just the fields present.
                                    if (payload.Length > 0)
                                        lsb.Append(String.Format("mode={0}; ", Tools.GetHex(payload[0])));
                                    if (payload.Length > 1)
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else
                                {
                                    // The module-side fields are guarded one by one in the same
                                    // way, so a short frame still yields its leading fields.
                                    if (payload.Length > 0)
                                        lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    if (payload.Length > 1)
                                        lsb.Append(String.Format("bStatus={0}; ", Tools.GetHex(payload[1])));
                                    if (payload.Length > 2)
                                        lsb.Append(String.Format("bSource={0}; ", Tools.GetHex(payload[2])));
                                    if (payload.Length > 4)
                                        lsb.Append(String.Format("basic={0}; ", Tools.GetHex(payload[4])));
                                    if (payload.Length > 5)
                                        lsb.Append(String.Format("generic={0}; ", Tools.GetHex(payload[5])));
                                    if (payload.Length > 6)
                                        lsb.Append(String.Format("specific={0}; ", Tools.GetHex(payload[6])));
                                    // The commandclasses label is written even when no classes
                                    // follow.
                                    lsb.Append(String.Format("commandclasses="));
                                    if (payload.Length > 2)
                                    {
                                        // The class count comes from payload[3] - 3 and the class
                                        // bytes are read from index 7, matching the add-node
                                        // layout.
                                        for (int i = 0; i < payload[3] - 3; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[7 + i])));
                                        }
                                    }
                                    lsb.Append(String.Format("; "));
                                }
                                break;
                            case CommandTypes.CmdZWaveSetLearnMode:
                                if (isHostToZW)
                                {
                                    // Request: mode, then funcID.
                                    lsb.Append(String.Format("mode={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else
                                {
                                    // Frame from the module: funcID, status and source at indexes
                                    // 0 to 2. pCmd takes its count from payload[3] - 3 and reads
                                    // from index 7, the same offsets as the add-node command-class
                                    // list.
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("bStatus={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("bSource={0}; ", Tools.GetHex(payload[2])));
                                    lsb.Append(String.Format("pCmd="));
                                    for (int i = 0; i < payload[3] - 3; i++)
                                    {
                                        lsb.Append(String.Format("{0} ", Tools.GetHex(payload[7 + i])));
                                    }
                                    lsb.Append(String.Format("; "));
                                }
                                break;
                            case CommandTypes.CmdZWaveAssignSucReturnRoute:
                                if (isHostToZW)
                                {
                                    // The request is printed as three single bytes from indexes 0
                                    // to 2.
                                    lsb.Append(String.Format("bSrcNodeId={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[2])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                 }
                                break;
                            case CommandTypes.CmdZWaveEnableSuc:
                                if (isHostToZW)
                                {
                                    // The request carries a state byte and a capabilities byte.
                                    // Every frame from the module shows its first byte as retVal.
                                    lsb.Append(String.Format("state={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("capabilities={0}; ", Tools.GetHex(payload[1])));
                                }
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveRequestNetworkUpdate:
                                // The request carries only a funcID.
                                if (isHostToZW)
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveSetSucNodeId:
                                if (isHostToZW)
                                {
                                    // Request: node ID, SUC state, tx option, capabilities and
                                    // funcID, at indexes 0 to 4.
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("SUCState={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("bTxOption={0}; ", Tools.GetHex(payload[2])));
                                    lsb.Append(String.Format("capabilities={0}; ", Tools.GetHex(payload[3])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[4])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveDeleteSucReturnRoute:
                                if (isHostToZW)
                                {
                                    // Request: node ID, then funcID.
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveGetSucNodeId:
                                // Only the response is decoded, as a single node ID byte.
                                if (!(isHostToZW))
                                    lsb.Append(String.Format("SUCNodeID={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveSendSucId:
                                if (isHostToZW)
                                {
                                    // Request: node, tx option and funcID.
                                    lsb.Append(String.Format("node={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txOption={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[2])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("RetVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case  CommandTypes.CmdZWaveRediscoveryNeeded:
                                if (isHostToZW)
                                {
                                    // Request: node ID, then funcID. Frames from the module follow
                                    // the usual retVal / funcID-txStatus split.
                                    lsb.Append(String.Format("bNodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveRequestNodeInfo:
                                // One byte is decoded in either direction; no funcID-txStatus
                                // layout is decoded for this command.
                                if (isHostToZW)
                                    lsb.Append(String.Format("NodeID={0}; ", Tools.GetHex(payload[0])));
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveRemoveFailedNodeId:
                                if (isHostToZW)
                                {
                                    // Request: node ID, then funcID.
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdZWaveIsFailedNode:
                                // One byte is decoded in either direction: the node ID queried, or
                                // the return value.
                                if (isHostToZW)
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveReplaceFailedNode:
                                if (isHostToZW)
                                {
                                    // Request: node ID, then funcID.
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[1])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdGetRoutingTableLine:
                                if (isHostToZW)
                                {
                                    // Request: node ID, two option flags, then funcID.
                                    lsb.Append(String.Format("bNodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("bRemoveBad={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("bRemoveNonReps={0}; ", Tools.GetHex(payload[2])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[3])));
                                }
                                else
                                {
                                    // The response is a node bitmask spanning the whole payload,
                                    // numbered from 1 exactly as in the init-data case. The
                                    // payload length sets how many node numbers are covered.
                                    byte nodeId = 0;
                                    lsb.Append(String.Format("Nodes="));
                                    for (int i = 0; i < payload.Length; i++)
                                    {
                                        byte maskByte = payload[i];
                                        for (int j = 0; j < 8; j++)
                                        {
                                            nodeId = (byte)(nodeId + 1);
                                            if ((maskByte & (1 << j)) > 0)
                                                lsb.Append(String.Format("{0} ", nodeId.ToString("000")));
                                        }
                                    }
                                    lsb.Append(String.Format("; "));
                                }
                                break;
                            case CommandTypes.CmdGetTXCounter:
                                // The same first byte is labelled counter in requests and retVal
                                // in responses.
                                if (isHostToZW)
                                    lsb.Append(String.Format("counter={0}; ", Tools.GetHex(payload[0])));
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdResetTXCounter:
                                // Only the request is decoded; responses print nothing.
                                if (isHostToZW)
                                    lsb.Append(String.Format("counter={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdStoreNodeInfo:
                                if(isHostToZW)
                                {
                                    // Request fields are read from indexes 0, 1, 2, 4, 5, 6 and 7;
                                    // the byte at index 3 is not printed. Frames from the module
                                    // show retVal when isReq is false and funcID when it is true.
                                    lsb.Append(String.Format("bNodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("capability={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("security={0}; ", Tools.GetHex(payload[2])));
                                    lsb.Append(String.Format("basic={0}; ", Tools.GetHex(payload[4])));
                                    lsb.Append(String.Format("generic={0}; ", Tools.GetHex(payload[5])));
                                    lsb.Append(String.Format("specific={0}; ", Tools.GetHex(payload[6])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[7])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdStoreHomeId:
                                if (isHostToZW)
                                {
                                    // The request holds four home ID bytes in hex followed by the
                                    // node ID at index 4. Responses print nothing.
                                    lsb.Append(String.Format("pHomeID="));
                                    for (int i = 0; i < 4; i++)
                                    {
                                        lsb.Append(String.Format("{0} ", Tools.GetHex(payload[i])));
                                    }
                                    lsb.Append(String.Format("; "));
                                    lsb.Append(String.Format("bNodeID={0}; ", Tools.GetHex(payload[4])));
                                }
                                break;
                            case CommandTypes.CmdZWaveSetPromiscuousMode:
                                // Only the request's state byte is shown.
                                if (isHostToZW)
                                    lsb.Append(String.Format("state={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveGetRandom:
                                // The request carries the number of random bytes asked for.
                                if (isHostToZW)
                                    lsb.Append(String.Format("noRandomBytes={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    // The response holds a success flag at index 0, a count K at
                                    // index 1, then K random bytes from index 2. Those bytes are
                                    // listed under noRandomGenerated.
                                    lsb.Append(String.Format("randomGenerationSuccess={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("noRandomGenerated="));
                                    for (int i = 0; i < payload[1]; i++)
                                    {
                                        lsb.Append(String.Format("{0} ", Tools.GetHex(payload[i+2])));
                                    }
                                    lsb.Append(String.Format("; "));
                                }
                                break;
                            case CommandTypes.CmdApplicationCommandHandler_Bridge:
                                if (!(isHostToZW))
                                {
                                    // Frame from the module: status, destination node, source
                                    // node, a command length L at index 3, and L command bytes
                                    // from index 4.
                                    lsb.Append(String.Format("rxStatus={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("destNodeID={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("srcNodeID={0}; ", Tools.GetHex(payload[2])));
                                    if (payload[3] > 0)
                                    {
                                        lsb.Append(String.Format("pCmd="));
                                        for (int i = 0; i < payload[3]; i++)
                                        {
                                            lsb.Append(String.Format("{0} ", Tools.GetHex(payload[4 + i])));
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                    // Any byte past the command starts a multicast mask: its
                                    // length M is at index 4+L, and M mask bytes follow from 5+L.
                                    // For example, L = 2 puts M at index 6 and the mask at indexes
                                    // 7 to 6+M.
                                    if (payload.Length > 4 + payload[3])
                                    {
                                        // Node numbering restarts at 1 for this mask, so bit j of
                                        // mask byte i is node 8*i + j + 1.
                                        byte nodeId = 0;
                                        lsb.Append(String.Format("multiDestsNodes="));
                                        for (int i = 0; i < payload[4 + payload[3]]; i++)
                                        {
                                            byte maskByte = payload[5 + payload[3] + i];
                                            for (int j = 0; j < 8; j++)
                                            {
                                                nodeId = (byte)(nodeId + 1);
                                                if ((maskByte & (1 << j)) > 0)
                                                    lsb.Append(String.Format("{0} ", nodeId.ToString("000")));
                                            }
                                        }
                                        lsb.Append(String.Format("; "));
                                    }
                                }
                                break;
                            // The commands from here down to CmdZWaveFirmwareUpdateNvm are matched
                            // but decode nothing, so they return an empty string just as default
                            // does.
                            case CommandTypes.CmdApplicationSlaveCommandHandler:
                                break;
                            case CommandTypes.CmdZWaveSendSlaveData:
                                break;
                            case CommandTypes.CmdZWaveSetSlaveLearnMode:
                                break;
                            case CommandTypes.CmdSerialApiSoftReset:
                                break;
                            case CommandTypes.CmdZWaveReplicationCommandComplete:
                                break;
                            case CommandTypes.CmdZWaveSendDataAbort:
                                break;
                            case CommandTypes.CmdZWaveSendDataMeta:
                                break;
                            case CommandTypes.CmdZWaveSendDataMetaMR:
                                break;
                            case CommandTypes.CmdZWaveSendDataMR:
                                break;
                            case CommandTypes.CmdZWaveSetRoutingInfo:
                                break;
                            case CommandTypes.CmdZWaveReservedSSD:
                                break;
                            case CommandTypes.CmdZWaveAssignReturnRouteMR:
                                break;
                            case CommandTypes.CmdZWaveRequestNodeNeighborUpdateMR:
                                break;
                            case CommandTypes.CmdZWaveAssignSucReturnRouteMR:
                                break;
                            case CommandTypes.CmdSerialApiSetTimeouts:
                                break;
                            case CommandTypes.CmdClockSet:
                                break;
                            case CommandTypes.CmdClockGet:
                                break;
                            case CommandTypes.CmdClockCompare:
                                break;
                            case CommandTypes.CmdLockRouteResponse:
                                break;
                            case CommandTypes.CmdZWaveSendDataRouteDemo:
                                break;
                            case CommandTypes.CmdSerialApiTest:
                                break;
                            case CommandTypes.CmdRtcTimerCreate:
                                break;
                            case CommandTypes.CmdRtcTimerRead:
                                break;
                            case CommandTypes.CmdRtcTimerDelete:
                                break;
                            case CommandTypes.CmdRtcTimerCall:
                                break;
                            case CommandTypes.CmdTimerStart:
                                break;
                            case CommandTypes.CmdTimerRestart:
                                break;
                            case CommandTypes.CmdTimerCancel:
                                break;
                            case CommandTypes.CmdTimerCall:
                                break;
                            case CommandTypes.CmdZWaveFirmwareUpdateNvm:
                                break;
                            case CommandTypes.CmdZWaveSendTestFrame:
                                if (isHostToZW)
                                {
                                    // Request: node ID, power level, then funcID.
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("powerLevel={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[2])));
                                }
                                else if (!(isReq))
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                else
                                {
                                    lsb.Append(String.Format("funcID={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("txStatus={0}; ", Tools.GetHex(payload[1])));
                                }
                                break;
                            case CommandTypes.CmdSerialApiSlaveNodeInfo:
                                if (isHostToZW)
                                {
                                    // Request: destination node, listening flag, generic type,
                                    // specific type, a parameter count at index 4, and that many
                                    // bytes from index 5. Frames from the module print nothing.
                                    lsb.Append(String.Format("destNode={0}; ", Tools.GetHex(payload[0])));
                                    lsb.Append(String.Format("listening={0}; ", Tools.GetHex(payload[1])));
                                    lsb.Append(String.Format("genericType={0}; ", Tools.GetHex(payload[2])));
                                    lsb.Append(String.Format("specificType={0}; ", Tools.GetHex(payload[3])));
                                    lsb.Append(String.Format("nodeParm="));
                                    // Unlike the application node-info case, the nodeParm label is
                                    // written here even when the count is zero.
                                    for (int i = 0; i < payload[4]; i++)
                                    {
                                        lsb.Append(String.Format("{0} ", Tools.GetHex(payload[5 + i])));
                                    }
                                    lsb.Append(String.Format("; "));

                                }
                                break;
                            case CommandTypes.CmdZWaveIsVirtualNode:
                                // One byte is decoded in either direction: the node ID queried, or
                                // the return value.
                                if (isHostToZW)
                                    lsb.Append(String.Format("nodeID={0}; ", Tools.GetHex(payload[0])));
                                else
                                    lsb.Append(String.Format("retVal={0}; ", Tools.GetHex(payload[0])));
                                break;
                            case CommandTypes.CmdZWaveGetVirtualNodes:
                                // The response is a bitmask spanning the whole payload, decoded
                                // like the routing table line. Requests print nothing.
                                if (!(isHostToZW))
                                {
                                    byte nodeId = 0;
                                    lsb.Append(String.Format("Nodes="));
                                    for (int i = 0; i < payload.Length; i++)
                                    {
                                        byte maskByte = payload[i];
                                        for (int j = 0; j < 8; j++)
                                        {
                                            nodeId = (byte)(nodeId + 1);
                                            if ((maskByte & (1 << j)) > 0)
                                                lsb.Append(String.Format("{0} ", nodeId.ToString("000")));
                                        }
                                    }
                                    lsb.Append(String.Format("; "));
                                }
                                break;
                            // Command bytes with no case produce an empty string.
                            default:
                                break;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // The result is empty when the guard skipped decoding, when the command and direction
            // have no layout, or when the first read threw.
            return lsb.ToString();
        }

        /// <summary>
        /// Converts a byte into a HeaderType string
        /// </summary>
        internal static string GetApplicationString(byte applicationByte, byte[] payload, Type enumType)
        {
            // A single-byte payload equal to applicationByte is a bare header byte. Its name comes
            // from HeaderTypes, and enumType is ignored in that case.
            if ((payload != null) && (payload.Length == 1) && (payload[0] == applicationByte))
            {
                HeaderTypes value = (HeaderTypes)applicationByte;
                switch (value)
                {
                    // The three handshake bytes return fixed strings with a hex prefix. Any other
                    // HeaderTypes value uses the enum's own ToString, which yields the plain
                    // number for values with no name.
                    case HeaderTypes.ACK:
                        return "06-Ack";
                    case HeaderTypes.NAK:
                        return "15-Nak";
                    case HeaderTypes.CAN:
                        return "18-Can";
                    default:
                        return value.ToString();
                }
            }

            // This is the fallback: the byte as hex alone, kept when enumType is null or the name
            // lookup throws.
            string result = Tools.GetHex(applicationByte);

            // Enum.GetName throws ArgumentException when enumType is not an enum type; catching it
            // keeps the hex-only result. ArgumentNullException derives from ArgumentException, so
            // either catch leaves the fallback in place.
            try
            {
                // The "X2" format gives two uppercase hex digits, so a byte of 10 becomes "0A-"
                // followed by the enum name. If enumType has no member with that value,
                // Enum.GetName returns null and the text ends at the dash.
                if (enumType != null)
                    result = String.Format("{0:X2}-{1}", applicationByte, Enum.GetName(enumType, applicationByte));
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            // The result is either "XX-Name", "XX-", or the plain hex produced by Tools.GetHex.
            return result;
        }
    }
}
