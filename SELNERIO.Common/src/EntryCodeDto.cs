/*
 * Holds one user entry code, its byte-sized code number and the owning device's id.
 */
using System;

namespace SELNERIO.Common
{
	public class EntryCodeDto
	{
        public byte codeNumber { get; set; }
        public Guid deviceId { get; set; }
        public Guid entryCodeId { get; set; }
        public string userCode { get; set; }
	}
}
