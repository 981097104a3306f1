using System;
using System.IO;
using System.Text;
using Xunit;
using static ProjectPRIRATIX.Tests.Mp3Data;

namespace ProjectPRIRATIX.Tests
/* The rules that CheckAndStore rests on. */
{
	public class CheckAndStoreTests
	{
		private bool bResult;
		private byte[] StoreArea;
		private DataCheckAndStore.MPEGFrame Frame;

		private void Store(byte[] Data)
		{
			string strPath = WriteTemp(Data);
			this.StoreArea = null;
			this.Frame = new DataCheckAndStore.MPEGFrame();
			this.bResult = new DataCheckAndStore().CheckAndStore(strPath, ref this.StoreArea, ref this.Frame);
			File.Delete(strPath);
		}

		private void AssertRefused(byte[] Data)
		{
			Store(Data);
			Assert.False(this.bResult);
			Assert.Equal(IlluminateSignal.Condition.cdError, this.Frame.Condition);
		}

		[Fact]
		public void Id3TagsAreCutOff()
		{
			byte[] Frames = Repeat(Plain(), 3);
			Store(Frames);
			// The output for the frames alone is the reference that both tagged inputs must match.
			byte[] Expected = this.StoreArea;

			byte[] Tagv1 = new byte[128];
			// Only the first three bytes are tested, so the rest may stay zero.
			Encoding.ASCII.GetBytes("TAG").CopyTo(Tagv1, 0);
			Store(Join(Frames, Tagv1));
			Assert.True(this.bResult);
			Assert.Equal(Expected, this.StoreArea);

			/* Version 3.0, no flags, a 200-byte body: size bytes 00 00 01 48. */
			byte[] Tagv2 = new byte[210];
			new byte[] { 0x49, 0x44, 0x33, 3, 0, 0, 0, 0, 0x01, 0x48 }.CopyTo(Tagv2, 0);
			Store(Join(Tagv2, Frames));
			Assert.True(this.bResult);
			Assert.Equal(Expected, this.StoreArea);
		}

		[Fact]
		public void BadFilesAreRefused()
		{
			// An empty file is refused by the size check before anything is read.
			AssertRefused(new byte[0]);
			/* An ID3v2 size byte with its high bit set: read as 128 it would fit. */
			AssertRefused(Join(new byte[] { 0x49, 0x44, 0x33, 3, 0, 0, 0, 0, 0, 0x80 }, new byte[128], Plain()));
			/* The second frame is mono, the first stereo. */
			AssertRefused(Join(Plain(), Frame(0xFB, 0x90, 0xC0, 417)));
		}

		[Fact]
		public void DataIsPaddedToThreeAndTransposed()
		{
			/* A padded frame of 418 bytes is stored in 420. */
			byte[] Data = Frame(0xFB, 0x92, 0x00, 418);
			// 0x92 sets the padding bit, giving 417 + 1 = 418 bytes. The first triple FF FB 92 is
			// stored reversed, and the two zero pad bytes end up before the last data byte.
			Store(Data);
			Assert.True(this.bResult);
			Assert.Equal(420, this.Frame.iFrameSize);
			Assert.Equal(420, this.StoreArea.Length);
			Assert.Equal(new byte[] { 0x92, 0xFB, 0xFF }, new ArraySegment<byte>(this.StoreArea, 0, 3));
			Assert.Equal(new byte[] { 0, 0, Data[417] }, new ArraySegment<byte>(this.StoreArea, 417, 3));
		}

		[Theory]
		[InlineData(210, IlluminateSignal.Condition.cdAllOk)]	/* 819198 bytes stored */
		[InlineData(211, IlluminateSignal.Condition.cdWarning)]	/* 819201 bytes stored */
		public void LargeDataGivesWarning(int iPadded, IlluminateSignal.Condition Expected)
		{
			// 1964 plain frames are 818988 bytes, and each padded frame adds one. 210 give 819198;
			// 211 give 819199, padded to 819201, which crosses 819200.
			Store(Join(Repeat(Frame(0xFB, 0x92, 0x00, 418), iPadded), Repeat(Plain(), 1964 - iPadded)));
			Assert.True(this.bResult);
			Assert.Equal(Expected, this.Frame.Condition);
		}

		[Fact]
		public void CrcAndPaddedMpeg2FramesAreAccepted()
		{
			/* MPEG-1 128 kbit/s 44.1 kHz with CRC: 417 bytes, CRC included. */
			Store(Repeat(Frame(0xFA, 0x90, 0x00, 417), 3));
			// 0xFA clears the protection bit, and the frame size stays the same.
			Assert.True(this.bResult);
			// 1251 is already a multiple of 3, so no padding is added.
			Assert.Equal(1251, this.Frame.iFrameSize);

			/* MPEG-2 32 kbit/s 22.05 kHz: 105 bytes padded, 104 not. */
			byte[] Padded = Frame(0xF3, 0x42, 0x00, 105);
			// 0xF3 is iId 2, Layer III; 0x42 is bitrate field 4, rate field 0, with padding set.
			// Padding may differ between frames: 105 + 104 + 105 = 315.
			Store(Join(Padded, Frame(0xF3, 0x40, 0x00, 104), Padded));
			Assert.True(this.bResult);
			Assert.Equal(IlluminateSignal.Condition.cdAllOk, this.Frame.Condition);
			Assert.Equal(315, this.Frame.iFrameSize);
		}
	}
}
