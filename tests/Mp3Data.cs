using System;
using System.IO;
using System.Linq;

namespace ProjectPRIRATIX.Tests
/* MP3 data made from frame headers, and files holding it. */
{
	static class Mp3Data
	{
		/* One frame: the header FF b1 b2 b3, then a body of counting bytes. */
		public static byte[] Frame(byte b1, byte b2, byte b3, int iSize)
		{
			// Body bytes count up and wrap at 256, so swapped or dropped bytes show up in
			// comparisons.
			byte[] Data = new byte[iSize];
			Data[0] = 0xFF;
			Data[1] = b1;
			Data[2] = b2;
			Data[3] = b3;
			for (int i = 4; i < iSize; i++) {
				Data[i] = (byte)i;
			}
			return Data;
		}

		/* MPEG-1 Layer III, 128 kbit/s, 44.1 kHz, no CRC: 417 bytes. */
		public static byte[] Plain()
		{
			// 0xFB is iId 3, Layer III, protection bit set so there is no CRC. 0x90 is 128 kbit/s
			// at 44100 Hz with no padding.
			return Frame(0xFB, 0x90, 0x00, 417);
		}

		public static byte[] Join(params byte[][] Parts)
		{
			return Parts.SelectMany(p => p).ToArray();
		}

		public static byte[] Repeat(byte[] Part, int iCount)
		{
			return Join(Enumerable.Repeat(Part, iCount).ToArray());
		}

		public static string WriteTemp(byte[] Data)
		{
			// The caller deletes the file.
			string strPath = Path.GetTempFileName();
			File.WriteAllBytes(strPath, Data);
			return strPath;
		}
	}
}
