/*
 * Builds fixed-layout binary datagrams in a reusable 512-byte buffer: bytes 0–7 hold the driver
 * id, bytes 8–9 a 16-bit keyed checksum, byte 10 the type, and the payload starts at byte 11.
 * Callers Reset, SetType and chain the little-endian Write methods, then GetDatargamm fills the
 * header and GetLength gives how many bytes to send.
 */
namespace LanteTra.Net.Sockets {
	public class DatagrammBuilder {
		public bool used;
		byte[] data;
		int pointer;
		int slot;
		public DatagrammBuilder(int slot) {
			this.slot = slot;
			used = false;
			data = new byte[512];
			pointer = 0;
		}
		/// <summary>
		/// Must come before any write: the constructor leaves pointer at 0, where payload would
		/// overwrite the header. Nothing checks the 512-byte limit, so writing past it throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void Reset() {
			pointer = 11;
		}
		public DatagrammBuilder SetType(byte datagrammType)
		{
			data[10] = datagrammType;
			return this;
		}
		public DatagrammBuilder WriteByte(byte value) {
			data[pointer] = value;
			pointer++;
			return this;
		}
		public DatagrammBuilder WriteSByte(sbyte value) {
			data[pointer] = (byte)value;
			pointer++;
			return this;
		}
		public DatagrammBuilder WriteShort(short value) {
			data[pointer] = (byte)(value);
			data[pointer + 1] = (byte)(value >> 8);
			pointer += 2;
			return this;
		}
		public DatagrammBuilder WriteInt32(int value) {
			data[pointer] = (byte)(value);
			data[pointer + 1] = (byte)(value >> 8);
			data[pointer + 2] = (byte)(value >> 16);
			data[pointer + 3] = (byte)(value >> 24);
			pointer += 4;
			return this;
		}
		public DatagrammBuilder WriteUInt64(ulong value) {
			data[pointer] = (byte)(value);
			data[pointer + 1] = (byte)(value >> 8);
			data[pointer + 2] = (byte)(value >> 16);
			data[pointer + 3] = (byte)(value >> 24);
			data[pointer + 4] = (byte)(value >> 32);
			data[pointer + 5] = (byte)(value >> 40);
			data[pointer + 6] = (byte)(value >> 48);
			data[pointer + 7] = (byte)(value >> 56);
			pointer += 8;
			return this;
		}
		/// <summary>
		/// Returns the whole buffer, not a trimmed copy; only the first GetLength bytes form the
		/// datagram.
		/// </summary>
		public byte[] GetDatargamm(ulong driverId, uint secretCode) {
			int realLen = pointer;
			pointer = 0;
			WriteUInt64(driverId);
			pointer = realLen;
			
			uint hash = 0;
			// Covers every written byte except the checksum slot itself, so a receiver can
			// recompute it the same way; only the low 16 bits of the 32-bit hash are stored.
			for(int i = 0; i < pointer; i++)
			{
				if( i == 8 || i == 9) continue;
				uint select = hash >> 30;
				hash = ((hash << 2) | select)  ^ (( data[i] | (~(uint)data[i] << 8) | ((uint)data[i] << 16) | (~(uint)data[i] << 24 )));
				hash ^= secretCode;
			}
			data[8] = (byte)hash;
			data[9] = (byte)(hash >> 8);

			return data;
		}
		public int GetLength()
		{
			return pointer;
		}
		public void Send(bool release = true) {
		}
	}
	public class UDP_Client  {
		public UDP_Client()
		{
		}
		public bool Connect(string hostName, int port, uint secretKey) {
			return true;
		}
		
	}
}
