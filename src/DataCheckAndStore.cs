using System;
using IO = System.IO;

namespace ProjectPRIRATIX
{
    public class DataCheckAndStore
    {
        /// <summary>
        /// Holds one frame's header fields as raw bit-field values, not decoded rates; iFrameSize
        /// and Condition also carry CheckAndStore's result back to the caller.
        /// </summary>
        public struct MPEGFrame
        {
            /// <summary>
            /// Two-bit version field from bits 4-3 of header byte 1; the sync check forces bit 4
            /// on, so parsed frames only get 2 or 3 here.
            /// </summary>
            public int iId;
            /// <summary>
            /// Layer code from bits 2-1; CheckFrame accepts only 1, and GetFrameSize switches to
            /// the other frame-length formula for 3.
            /// </summary>
            public int iLayer;
            /// <summary>
            /// True when the protection bit is clear.
            /// </summary>
            public bool bProtect;
            /// <summary>
            /// Four-bit bitrate index; GetBitrate accepts only 1 to 14.
            /// </summary>
            public int iBitrate;
            /// <summary>
            /// Two-bit sample rate index; GetSamplerate rejects 3.
            /// </summary>
            public int iSamplerate;
            public bool bPadding;
            public int iChannel;
            public int iExmode;
            public bool bCopyright;
            public bool bOriginal;
            public int iEmphasis;
            /// <summary>
            /// Frame length in bytes, or -1 when a rate lookup failed; on success, the Frame
            /// returned by CheckAndStore holds the padded size of StoreArea here instead.
            /// </summary>
            public int iFrameSize;
            public IlluminateSignal.Condition Condition;
        }

        /// <summary>
        /// Returns true and fills StoreArea only when every frame passes; on a failed check it
        /// returns false with Frame.Condition set to cdError and StoreArea unassigned. Exceptions
        /// from opening or reading the file propagate.
        /// </summary>
        public Boolean CheckAndStore( String strFilePath, ref Byte[] StoreArea, ref MPEGFrame Frame )
        {
            using( IO.FileStream fs = IO.File.OpenRead( strFilePath ) )
            {
                //get File Body
                if( fs == null ) {
                    Frame.Condition = IlluminateSignal.Condition.cdError;
                    return false;
                }
                Int32 iSize = (Int32)fs.Length;
                if( iSize <= 0 ) {
                    Frame.Condition = IlluminateSignal.Condition.cdError;
                    return false;
                }
                IO.BinaryReader br = new System.IO.BinaryReader( fs );
                Byte[] MasterData;
                Int32 iRead;
                Boolean bRet;
                Int32 iIndex = 0;
                // MasterFrame is the reference that later frames are compared with; it is taken
                // from the first header even before that header is known to be valid.
                MPEGFrame MasterFrame = new MPEGFrame();
                MPEGFrame FrameInfo = new MPEGFrame();
                Boolean bFirst = true;
                Int32 iStoreSize;

                //check file
                try
                {
                    MasterData = new Byte[iSize];
                    iRead = br.Read(MasterData, 0, iSize);
                    if(iSize != iRead) {
                        Frame.Condition = IlluminateSignal.Condition.cdError;
                        return false;
                    }

                    //Check ID3 Tag v1.0
                    bRet = CheckID3Tagv1(ref MasterData, ref iSize);
                    if(!bRet) {
                        Frame.Condition = IlluminateSignal.Condition.cdError;
                        return false;
                    }

                    //Check ID3 Tag v2.3
                    bRet = CheckID3Tagv2(ref MasterData, ref iSize);
                    if (!bRet)
                    {
                        Frame.Condition = IlluminateSignal.Condition.cdError;
                        return false;
                    }

                    //frame study
                    do
                    {
                        // MasterFrame is passed by value, so CheckFrame cannot change it; bFirst
                        // switches off the consistency checks for the first header.
                        bRet = CheckFrame(MasterData, iIndex, bFirst, MasterFrame, ref FrameInfo);
                        if(bFirst) {
                            MasterFrame = FrameInfo;
                            bFirst = false;
                        }
                        if(!bRet) {
                            Frame.Condition = IlluminateSignal.Condition.cdError;
                            return false;
                        }
                        // A negative size means the bitrate or sample rate index was invalid;
                        // without this check iIndex could move backwards.
                        if(FrameInfo.iFrameSize < 0) {
                            Frame.Condition = IlluminateSignal.Condition.cdError;
                            return false;
                        }

                        // Frames are taken as back to back, with no search for the next sync. The
                        // loop ends once fewer than four bytes remain after the next frame start,
                        // so a trailing fragment shorter than a header is kept, and the last
                        // frame's length is not compared with the end of the data.
                        iIndex = iIndex + FrameInfo.iFrameSize;
                    } while (iSize - iIndex >= 4);

                    // Rounds up to a multiple of three for Trans; for example, 1000 bytes gives
                    // (333 + 1) * 3 = 1002, and the two extra bytes stay zero from array creation.
                    if (iSize % 3 == 0)
                    {
                        iStoreSize = iSize;
                    }
                    else {
                        iStoreSize = ((iSize / 3) + 1) * 3;
                    }


                    StoreArea = new Byte[iStoreSize];
                    Array.Copy(MasterData, 0, StoreArea, 0, iSize);
                    // The return value can be ignored here because iStoreSize is always divisible
                    // by three.
                    Trans(ref StoreArea);
                    Frame.iFrameSize = iStoreSize;
                    // 200 * 4096 is 819200 bytes; larger results still return true but are flagged
                    // cdWarning.
                    if (iStoreSize < (200 * 4096))
                    {
                        Frame.Condition = IlluminateSignal.Condition.cdAllOk;
                    }
                    else {
                        Frame.Condition = IlluminateSignal.Condition.cdWarning;
                    }
                }
                finally{
                    if(br != null) {
                        br.Dispose();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Swaps the first and third byte of every three-byte group in place, so A B C becomes C B
        /// A; an array whose length is not a multiple of three is left unchanged and false is
        /// returned.
        /// </summary>
        public Boolean Trans(ref Byte[] Data)
        {
            int iLen = Data.GetLength(0);
            int iIndex;
            Byte bData;

            if(iLen % 3 != 0) {
                return false;
            }
            for (iIndex = 0; iIndex < (iLen / 3); iIndex++)
            {
                bData = Data[iIndex * 3];
                Data[iIndex * 3] = Data[(iIndex * 3) + 2];
                Data[(iIndex * 3) + 2] = bData;
            }

            return true;
        }

        /// <summary>
        /// Drops the 128-byte ID3v1 block when the tail starts with the ASCII marker TAG; it always
        /// returns true, and data shorter than 128 bytes is left as it is.
        /// </summary>
        private Boolean CheckID3Tagv1(ref Byte[] Data, ref Int32 iSize)
        {
            if (iSize < 128) {
                return true;
            }
            Byte[] bID3V1Check = new Byte[3];
            Array.Copy(Data, iSize - 128, bID3V1Check, 0, 3);

            if (bID3V1Check[0] == 0x54
                && bID3V1Check[1] == 0x41
                && bID3V1Check[2] == 0x47)
            {
                Byte[] MasterData = Data;
                iSize = iSize - 128;
                Data = new Byte[iSize];
                Array.Copy(MasterData, 0, Data, 0, iSize);
            }
            return true;
        }

        /// <summary>
        /// Removes a leading ID3v2 block that starts with the ASCII marker ID3. It returns false
        /// when a size byte has its top bit set or when the tag would cover the whole data, leaving
        /// Data unchanged in both cases.
        /// </summary>
        private Boolean CheckID3Tagv2(ref Byte[] Data, ref Int32 iSize)
        {
            if(iSize < 10) {
                return true;
            }
            if(Data[0] == 0x49
                && Data[1] == 0x44
                && Data[2] == 0x33) {
                Byte[] Bytes = new Byte[4];
                Array.Copy(Data, 6, Bytes, 0, 4);

                if((Bytes[0] & 0x80) != 0
                    || (Bytes[1] & 0x80) != 0
                    || (Bytes[2] & 0x80) != 0
                    || (Bytes[3] & 0x80) != 0) {
                    return false;
                }
                int HeaderSizeBase = 10;

                int iHeaderSize;

                // The size is stored as four 7-bit groups, and adding the 10-byte header gives the
                // offset of the audio; for example, bytes 00 00 02 01 give 2 * 128 + 1 + 10 = 267.
                iHeaderSize = ((Bytes[0] << 21) + (Bytes[1] << 14) + (Bytes[2] << 7) + (Bytes[3])) + HeaderSizeBase;
                if(iSize <= iHeaderSize) {
                    return false;
                }

                Byte[] MasterData = Data;
                iSize = iSize - iHeaderSize;
                Data = new Byte[iSize];
                Array.Copy(MasterData, iHeaderSize, Data, 0, iSize);
            }
            return true;
        }

        private Boolean CheckFrame(Byte[] Data, Int32 iIndex, Boolean bFirst, MPEGFrame MasterFrame, ref MPEGFrame FrameInfo)
        {
            // Fewer than four bytes at iIndex cannot hold a header; the loop condition in
            // CheckAndStore guards every call after the first.
            if(Data.GetLength(0) < (iIndex + 4)) {
                return false;
            }
            Byte[] Header = new Byte[4];
            Array.Copy(Data, iIndex, Header, 0, 4);

            // Requires byte 0 to be 0xFF and the top four bits of byte 1 to be set, which is the
            // sync pattern.
            if(Header[0] != 0xFF || ((Header[1] & 0xF0) != 0xF0)) {
                return false;
            }
            FrameInfo.iId = ((Header[1] & 0x18) >> 3);
            FrameInfo.iLayer = ((Header[1] & 0x06) >> 1);
            FrameInfo.bProtect = ((Header[1] & 0x01) == 0);
            FrameInfo.iBitrate = ((Header[2] & 0xF0) >> 4);
            FrameInfo.iSamplerate = ((Header[2] & 0x0C) >> 2);
            FrameInfo.bPadding = ((Header[2] & 0x02) != 0);
            FrameInfo.iChannel = ((Header[3] & 0xC0) >> 6);
            FrameInfo.iExmode = ((Header[3] & 0x30) >> 4);
            FrameInfo.bCopyright = ((Header[3] & 0x08) != 0);
            FrameInfo.bOriginal = ((Header[3] & 0x04) != 0);
            FrameInfo.iEmphasis = (Header[3] & 0x03);

            // The size is computed before the layer check, so a rejected header may still have a
            // size written into FrameInfo.
            GetFrameSize(ref FrameInfo);
            if(FrameInfo.iLayer != 1) {
                return false;
            }
            // Bitrate and padding may vary from frame to frame; only these six fields must match
            // the first frame.
            if(!bFirst && FrameInfo.iId != MasterFrame.iId) {
                return false;
            }
            if(!bFirst && FrameInfo.iSamplerate != MasterFrame.iSamplerate) {
                return false;
            }
            if(!bFirst && FrameInfo.iChannel != MasterFrame.iChannel) {
                return false;
            }
            if(!bFirst && FrameInfo.bCopyright != MasterFrame.bCopyright) {
                return false;
            }
            if(!bFirst && FrameInfo.bOriginal != MasterFrame.bOriginal) {
                return false;
            }
            if(!bFirst && FrameInfo.iEmphasis != MasterFrame.iEmphasis) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Layer code 3 uses 12000 * kbps / Hz plus 4 bytes of padding; the other codes use 144000
        /// * kbps / Hz, halved for iId 2, plus 1. Example: iId 3, layer 1, bitrate index 9 (128)
        /// and rate index 0 (44100) give 18432000 / 44100 = 417, plus 1 with padding = 418.
        /// </summary>
        private void GetFrameSize(ref MPEGFrame FrameInfo)
        {
            int iSize;
            Boolean bError = false;

            if(FrameInfo.iLayer == 3) {
                iSize = 12000 * GetBitrate(FrameInfo);
                // The lookup's -1 has already been multiplied in, so the flag decides the error,
                // not the sign of iSize; a -1 sample rate only flips the sign and never divides by
                // zero.
                if(GetBitrate(FrameInfo) < 0) {
                    bError = true;
                }
                iSize = iSize / GetSamplerate(FrameInfo);
                if(GetSamplerate(FrameInfo) < 0) {
                    bError = true;
                }
                iSize += (FrameInfo.bPadding ? 4 : 0);
            }else {
                iSize = 144000 * GetBitrate(FrameInfo);
                if (GetBitrate(FrameInfo) < 0)
                {
                    bError = true;
                }
                iSize = iSize / GetSamplerate(FrameInfo);
                if (GetSamplerate(FrameInfo) < 0)
                {
                    bError = true;
                }
                if(FrameInfo.iId == 2) {
                    iSize /= 2;
                }
                iSize += (FrameInfo.bPadding ? 1 : 0);
            }

            if(bError) {
                FrameInfo.iFrameSize = -1;
                return;
            }

            FrameInfo.iFrameSize = iSize;

        }

        /// <summary>
        /// The table row comes from version and layer: iId 3 starts at row 0, iId 0 or 2 at row 3,
        /// and iId 1 or layer 0 give -1. Then 3 - layer is added and row 5 is folded into 4, so
        /// layer codes 1 and 2 share a row when iId is not 3. Example: iId 2, layer 1, index 5
        /// gives row 5, folded to 4, entry 4 = 40.
        /// </summary>
        private Int32 GetBitrate(MPEGFrame FrameInfo)
        {
            short[][] sBitrate = {
    new short[]{
        32, 64, 96, 128, 160, 192, 224,
        256, 288, 320, 352, 384, 416, 448
    },
    new short[]{
        32, 48, 56, 64, 80, 96, 112,
        128, 160, 192, 224, 256, 320, 384
    },
    new short[]{
        32, 40, 48, 56, 64, 80, 96,
        112, 128, 160, 192, 224, 256, 320
    },
    new short[]{
        32, 48, 56, 64, 80, 96, 112,
        128, 144, 160, 176, 192, 224, 256
    },
    new short[]{
        8, 16, 24, 32, 40, 48, 56, 
        64, 80, 96, 112, 128, 144, 160
    }
};
            Int32 iIndex, iTable;

            // Indexes 0 and 15 have no table entry; valid indexes are shifted down by one to
            // address the row.
            if (FrameInfo.iBitrate > 14 || FrameInfo.iBitrate < 1)
            {
                return -1;
            }

            iIndex = FrameInfo.iBitrate - 1;

            if (FrameInfo.iId == 3)
            {
                iTable = 0;
            }
            else if (FrameInfo.iId != 1)
            {
                iTable = 3;
            }
            else {
                return -1;
            }

            if (FrameInfo.iLayer == 0) {
                return -1;
            }

            iTable += (3 - FrameInfo.iLayer);
            iTable = (iTable == 5 ? 4 : iTable);

            return sBitrate[iTable][iIndex];
        }

        /// <summary>
        /// Rows are picked by iId: 0 maps to row 0, 2 to row 1 and 3 to row 2. For example, iId 2
        /// with index 1 gives 24000. A version of 1 or an index of 3 returns -1.
        /// </summary>
        private Int32 GetSamplerate(MPEGFrame FrameInfo)
        {
            int[][] iSamplerate = {
    new int[]{
        11025, 12000, 8000
    },
    new int[]{
        22050, 24000, 16000
    },
    new int[]{
        44100, 48000, 32000
    }
};

            Int32 iTable;

            if (FrameInfo.iId == 1 || FrameInfo.iSamplerate > 2) {
                return -1;
            }
            iTable = (FrameInfo.iId > 1 ? FrameInfo.iId - 1 : FrameInfo.iId);

            return iSamplerate[iTable][FrameInfo.iSamplerate];
        }

    }
}
