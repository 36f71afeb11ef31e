/*
 * A received datagram read field by field: each Read call takes a value at the read pointer and
 * advances the pointer by the value's size, and Seak or SeakRelstive move it directly.
 */
using System;
using UnityEngine;
using LanteTra.Net.Request;
using LanteTra.Develop;


namespace LanteTra.Net.Sockets
{
	public class InDatagram
	{
		public int length;
		public byte type;
		bool _processed;
		public bool processed{
			get{return _processed;}
			// Once set to true, processed stays true; assigning false has no effect.
			set{_processed = _processed || value;}
		}

		public byte[] data;
		int readPointer;
		
		public InDatagram ()
		{
		}
		
		public void Seak(int offset)
		{
			readPointer = offset;
		}
		public void SeakRelstive(int offset)
		{
			readPointer += offset;
		}
		public int ReadInt()
		{
			// BitConverter reads in the machine's byte order and throws if fewer than four bytes
			// remain from readPointer.
			var value = BitConverter.ToInt32(data,readPointer);
			readPointer+=4;
			return value;
		}
		public UInt16 ReadUShort()
		{
			var value = BitConverter.ToUInt16(data,readPointer);
			readPointer+=2;
			return value;
		}	
		public Int16 ReadShort()
		{
			var value = BitConverter.ToInt16(data,readPointer);
			readPointer+=2;
			return value;
		}
		public float ReadFloat()
		{
			var value = BitConverter.ToSingle(data,readPointer);
			readPointer+=4;
			return value;
		}
		public byte ReadByte()
		{
			readPointer++;
			return data[readPointer-1];
		}

	}
}
