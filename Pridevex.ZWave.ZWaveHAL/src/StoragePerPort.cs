/*
 * Stores named byte values in one flat buffer. Each entry is a key byte count, the UTF-8 key, a
 * two-byte Int16 value length in BitConverter byte order, and then the value bytes. Parse walks
 * the entries recursively into a sorted list, and GetBuffer writes them back out in key order.
 * StoreData and GetData each parse the whole buffer to add, replace or read one key, and they log
 * exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Pridevex.ZWave.Enums;
using Pridevex.ZWave;
using Pridevex.Framework;

namespace Pridevex.ZWave.ZWaveHAL
{
	public class StoragePerPort
	{
		SortedList<string, byte[]> mList = new SortedList<string, byte[]>();
		Encoding encoding = Encoding.UTF8;

		internal StoragePerPort(byte[] buffer)
		{
			if (buffer != null)
				Parse(buffer, 0);
		}

		private void Parse(byte[] buffer, int index)
		{
			if (buffer.Length > index) {
				byte keyLength = buffer[index];
				// An entry needs its length byte, its key and 2 length bytes. A shorter tail ends
				// parsing and is dropped.
				if (buffer.Length >= (index + 1 + keyLength + 2)) {
					string key = encoding.GetString(buffer, index+1, keyLength);
					Int16 valueLength = BitConverter.ToInt16(buffer, index + 1 + keyLength);
					if (buffer.Length >= (index + 1 + keyLength + 2 + valueLength)) {
						byte[] value = new byte[valueLength];
						if (valueLength > 0) {
							System.Array.Copy(buffer, index + 1 + keyLength + 2, value, 0, valueLength);
						}
						// A key that appears twice in the buffer makes Add throw, which ends
						// parsing.
						List.Add(key, value);
						if (buffer.Length > (index + 1 + keyLength + 2 + valueLength)) {
							// Each call handles one entry and recurses at the next offset, so
							// recursion depth grows with the number of entries.
							Parse(buffer, index + 1 + keyLength + 2 + valueLength);
						}
					}
				}
			}
		}

		private SortedList<string, byte[]> List {
			get { return mList; }
			set { mList = value; }
		}

		private byte[] GetBuffer()
		{
			List<byte> bytes = new List<byte>();
			foreach (KeyValuePair<string,byte[]> kvp in mList) {
				// first a key
				bytes.Add((byte)encoding.GetByteCount(kvp.Key));
				bytes.AddRange(encoding.GetBytes(kvp.Key));
				Int16 valueLength = (Int16)kvp.Value.Length;
				// then a value
				bytes.AddRange(BitConverter.GetBytes(valueLength));
				if (valueLength > 0) {
					bytes.AddRange(kvp.Value);
				}
			}
			return bytes.ToArray();
		}

		public static byte[] StoreData(byte[] settingsStorage, string key, byte[] data)
		{
			StoragePerPort sp = new StoragePerPort(null);
			if(settingsStorage != null)
			{
				try
				{
					// If parsing throws, sp is still the empty instance and the key is not added,
					// so the returned buffer holds no entries.
					sp = new StoragePerPort(settingsStorage);
					if (sp.List.ContainsKey(key))
						sp.List[key] = data;
					else
						sp.List.Add(key, data);
				}
				catch (Exception e)
				{
					Tools._writeDebugDiagnosticExceptionMessage(e.Message);
				}
			}
			else
			{
				sp.List.Add(key, data);
			}
			return sp.GetBuffer();
		}

		public static bool GetData(byte[] settingsStorage, string key, ref byte[] data)
		{
			bool retVal = false;

			if (settingsStorage != null)
			{
				try
				{
					StoragePerPort sp = new StoragePerPort(settingsStorage);
					if (sp.List.ContainsKey(key))
					{
						// data must already be at least as long as the stored value. A null or
						// shorter array throws inside the try, and the method returns false.
						sp.List[key].CopyTo(data, 0);
						retVal = true;
					}
				}
				catch (Exception e)
				{
					Tools._writeDebugDiagnosticExceptionMessage(e.Message);
				}
			}
			return retVal;
		}
	}
}
