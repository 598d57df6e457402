/*
 * Reads and writes per-device entry codes. getCodes and toList project EntryCodes rows into
 * EntryCodeDto lists ordered by codeNumber, and saveDoorCode inserts or updates one code slot for
 * a device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    public class EntryCode
    {
        public static List<EntryCodeDto> getCodes(Guid deviceId)
        {
            using (zwaveEntities ctx = Context.getContext())
            {
                // ToList inside toList runs the query before the context is disposed, so the
                // returned list stays usable afterwards.
                return toList(ctx.EntryCodes.Where(c => c.deviceId == deviceId));
            }
        }

        public static List<EntryCodeDto> toList(IQueryable<EntryCodes> data)
        {
            return data.OrderBy(d => d.codeNumber).Select(d => new EntryCodeDto()
            {
                codeNumber = d.codeNumber,
                deviceId = d.deviceId,
                entryCodeId = d.entryCodeId,
                userCode = d.userCode
            }).ToList();
        }

        /// <summary>
        /// Upserts on deviceId plus codeNumber. An existing slot keeps its entryCodeId and only
        /// userCode changes, while a missing slot gets a new row and id. For example, saving slot 3
        /// twice leaves one row holding the second code.
        /// </summary>
        public static void saveDoorCode(Guid deviceId, byte userId, string doorCode)
        {
            using (zwaveEntities ctx = Context.getContext())
            {

                EntryCodes code = ctx.EntryCodes.Where(c => c.deviceId == deviceId && c.codeNumber == userId).FirstOrDefault();

                if (code == null)
                {
                    code = new EntryCodes();
                    code.entryCodeId = Guid.NewGuid();
                    code.codeNumber = userId;
                    code.deviceId = deviceId;
                    ctx.AddToEntryCodes(code);
                }

                code.userCode = doorCode;
                ctx.SaveChanges();
            }
        }
    }
}
