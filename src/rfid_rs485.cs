/*
 * Drives a tag reader reached through a serial port. ScanTags and GetTagData each open the named
 * port, build one command packet, send it, wait for the reply whose address and message number
 * match, decode that reply's payload into the caller's ref structure, and close the port again.
 * Command parameters travel either as 6-bit values marked with 0x40 or as ASCII hex text, and
 * replies are decoded the same way. The nested RS485Packet frames a Packet as a header, the data
 * and a three-byte encoded modulo-255 checksum, ended by CR, and it parses incoming frames back
 * into InputPckt; RS485Serial owns the SerialPort and the raw byte buffers. Every transaction
 * shares the one packetizer and its message number, and results come back as MsgStat_ codes, where
 * a negative code means failure.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace TagHealthTester
{
    /// <summary>
    /// Both public transactions reuse this instance's single packetizer, its two packet buffers and
    /// its message counter, so two calls on the same instance cannot run at once without
    /// overwriting each other's packets.
    /// </summary>
    public class RFID_RS485
    {
        // Delcarations...
        #region private_const

        #region Hex Conversion
        // Hex value Limits...
        private const char m_HexNumMin = '0';			// Numerals...
        private const char m_HexNumMax = '9';
        private const char m_HexAlpha1Min = 'A';		// Alphabetics (Uppercase)...
        private const char m_HexAlpha1Max = 'F';
        private const char m_HexAlpha2Min = 'a';		// Alphabetics (Lowercase)...
        private const char m_HexAlpha2Max = 'f';

        private const int m_HexNumMinValue = 0;			// Value of minimum hex numeral 
        /// <summary>
        /// '0' maps to 0, so a numeral converts as the character minus '0', and a letter converts
        /// as the character minus 'A' or 'a' plus 10; for example 'c' gives 2 + 10 = 12.
        /// </summary>
        private const int m_HexAlphaMinValue = 10;	    // Value of minimum hex alphabetic character
        /// <summary>
        /// GetHexPairValue multiplies the first character's value by 16 and adds the second's, so
        /// '3','C' gives 3 * 16 + 12 = 60.
        /// </summary>
        private const int m_HexPlaceValueHi = 16;		// Place value of high order hex character
        private const int m_HexPlaceValueLo = 1;		// Place value of Low order hex character
        /// <summary>
        /// PutValueHexPair splits a byte with these two constants: for 0x3C, (0x3C &gt;&gt; 4)
        /// &amp; 0x0f gives 3 and 0x3C &amp; 0x0f gives 12.
        /// </summary>
        private const int m_HexNibbleMask = 0x0f;		// Mask to extract nibble...
        private const int m_HexBitsPerNibble = 4;		// Num bits in a nibble...
        #endregion

        #region Tag Class
        private const int m_TagClass_0 = 0;				// Class 0 tags
        private const int m_TagClass_1 = 1;				// Class 1 tags (Default)
        private const int m_TagClass_2 = 2;				// Class 2 tags
        private const int m_TagClass_3 = 3;				// Class 3 tags
        #endregion

        #region Message Data
        private const int m_MsgData_BitsPerByte = 8;	// Bits per byte...
        private const int m_MsgData_HexPerByte = 2;		// Hex per byte...
        private const int m_MsgData_BytesPerWord = 2;	// Bytes per data word...
        /// <summary>
        /// Four hex characters make one 16-bit word. GetHexWordValue reads two pairs, and
        /// ExtractDatasetInfo requires everything after the dataset byte to be a whole number of
        /// these groups.
        /// </summary>
        private const int m_MsgData_HexPerWord = (m_MsgData_HexPerByte * m_MsgData_BytesPerWord);	// Hex per data word...
        private const int m_MsgData_ByteMask = 0xff;	// Mask to extract byte / checksum...

        // Message Command Field...
        private const int m_MsgDataCmd_Off = 0;				// Command byte offset...
        private const int m_MsgDataCmd_Len = 1;				// Command byte length...
        /// <summary>
        /// Evaluates to 1. The parameter offsets below count from the first byte after the command
        /// byte, so each one is added to this value when PcktData is indexed.
        /// </summary>
        private const int m_MsgDataCmd_ParmOff = (m_MsgDataCmd_Off + m_MsgDataCmd_Len);		// Command parameters byte offset...

        // Message SCAN FOR TAGS Command Field...
        private const byte m_MsgDataCmdST = 0x42;				// Scan for tags command character...
        /// <summary>
        /// Four encoded parameter bytes follow the command byte, so a scan command without a mask
        /// is 4 + 1 = 5 bytes of packet data.
        /// </summary>
        private const int m_MsgDataCmdST_CmdFixedLen = 4;		// Number of command bytes that are fixed...
        private const int m_MsgDataCmdST_NumSelectsOff = 0;		// Byte offset to the number of selects...
        private const int m_MsgDataCmdST_TagClassOff = 1;		// Byte offset to the tag class to search for...
        private const int m_MsgDataCmdST_MuxChannelOff = 2;		// Byte offset to the multiplexer channel...
        private const int m_MsgDataCmdST_ScanParamsOff = 3;		// Byte offset to the various scan parameters...
        /// <summary>
        /// Layout of the scan-parameter byte: bits 0-2 hold the power level, bit 3 the use-mask
        /// flag and bit 4 the return-extended-info flag. All of them fit in the six data bits that
        /// EncodeDataByte keeps; for example, power 5 with both flags set gives 0x05 | 0x08 | 0x10
        /// = 0x1D.
        /// </summary>
        private const int m_MsgDataCmdST_SP_PowerLevelMsk = 0x07;	// Read power level mask in scan parameters...
        private const int m_MsgDataCmdST_SP_PowerLevelPos = 0;		// Read power level bit offset in scan parameters...
        private const int m_MsgDataCmdST_SP_ScanUsingMaskMsk = 0x01;	// Mask to use the mask or not...
        private const int m_MsgDataCmdST_SP_ScanUsingMaskPos = 3;		// Bit position to use the mask or not...
        private const int m_MsgDataCmdST_SP_ReturnTagExtInfoMsk = 0x01;	// Mask to indicate should tag extended info be returned
        private const int m_MsgDataCmdST_SP_ReturnTagExtInfoPos = 4;	// Bit position to indicate should tag extended info be returned
        /// <summary>
        /// With a mask, the mask length in bits follows as two hex characters at offset 4, and then
        /// each mask byte follows as a hex pair from offset 6. Both offsets are counted before the
        /// command byte is added.
        /// </summary>
        private const int m_MsgDataCmdST_MaskLengthOff = 4;		// Byte offset to the word containg the mask length...
        private const int m_MsgDataCmdST_MaskLengthLen = 2;		// Length of the mask length word...
        private const int m_MsgDataCmdST_MaskValueOff = 6;		// Byte offset to the mask value...
        /// <summary>
        /// The return-next-batch command carries no parameters, so its packet data is only the
        /// command byte.
        /// </summary>
        private const byte m_MsgDataCmdRNT = 0x43;				// Return next batch of tags command character...
        private const int m_MsgDataCmdRNT_CmdFixedLen = 0;		// Number of command bytes that are fixed...
        /// <summary>
        /// A batch reply starts with one encoded tag-count byte, and tag records follow back to
        /// back from offset 1.
        /// </summary>
        private const int m_MsgDataRspRNT_RspFixedLen = 1;		// Number of response bytes that are fixed...
        private const int m_MsgDataRspRNT_NumTagsOff = 0;		// Byte offset to the number of tags returned...
        private const int m_MsgDataRspRNT_NumTagsLen = 1;		// Length of number of tags returned...
        /// <summary>
        /// Each tag record starts with two encoded bytes, the class and the data format, followed
        /// by hex text.
        /// </summary>
        private const int m_MsgDataRspRNT_TagInfoFixedLen = 2;	// Minimum number of bytes returned per tag...
        private const int m_MsgDataRspRNT_TagClassOff = 0;		// Byte offset to the tag class returned...
        private const int m_MsgDataRspRNT_TagDataFormatOff = 1;	// Byte offset to the tag data format field...
        /// <summary>
        /// Layout of the data format byte: bits 0-3 give the tag ID length in bytes (0-15), and bit
        /// 4 is set when two bytes of extended info come before the ID.
        /// </summary>
        private const int m_MsgDataRspRNT_TDF_TagIDLenMsk = 0x0f;   // Byte mask to the tag ID length field...
        private const int m_MsgDataRspRNT_TDF_TagIDLenPos = 0;		// Bit position to the tag ID length field...
        private const int m_MsgDataRspRNT_TDF_TagExtInfoFlagMsk = 0x01;   // Byte mask to the tag extra info available flag field...
        private const int m_MsgDataRspRNT_TDF_TagExtInfoFlagPos = 4;      // Bit position to the tag extra info available flag field...
        private const int m_MsgDataRspRNT_TagInfoOff = 2;		// Byte offset to the tag ID...
        /// <summary>
        /// Two bytes of extended info arrive as four hex characters.
        /// </summary>
        private const int m_MsgDataRspRNT_TagExtInfoByteLen = 2;    // Number of bytes for tag extended info...

        // Message GET TAG DATA Command field...
        private const byte m_MsgDataCmdGTD = 0x44;				// Get tag data command character...
        /// <summary>
        /// Five encoded parameter bytes follow the command byte, so a get-tag-data command without
        /// a mask is 6 bytes of packet data.
        /// </summary>
        private const int m_MsgDataCmdGTD_CmdFixedLen = 5;		// Number of command bytes that are fixed...
        private const int m_MsgDataCmdGTD_NumReadsOff = 0;		// Byte offset to the number of reads...
        private const int m_MsgDataCmdGTD_TagClassOff = 1;		// Byte offset to the tag class to search for...
        private const int m_MsgDataCmdGTD_MuxChannelOff = 2;	// Byte offset to the multiplexer channel...
        private const int m_MsgDataCmdGTD_ReadParamsOff = 3;	// Byte offset to the various scan parameters...
        /// <summary>
        /// Layout of the read-parameter byte: bits 0-2 hold the power level and bit 3 the use-mask
        /// flag. Unlike the scan command, this byte has no extended-info bit.
        /// </summary>
        private const int m_MsgDataCmdGTD_RP_PowerLevelMsk = 0x07;	// Read power level mask in scan parameters...
        private const int m_MsgDataCmdGTD_RP_PowerLevelPos = 0;		// Read power level bit offset in scan parameters...
        private const int m_MsgDataCmdGTD_RP_ReadUsingMaskMsk = 0x01;	// Mask to use the mask or not...
        private const int m_MsgDataCmdGTD_RP_ReadUsingMaskPos = 3;		// Bit position to use the mask or not...
        private const int m_MsgDataCmdGTD_DatasetOff = 4;		// Byte offset to the dataset...
        /// <summary>
        /// Because the dataset byte sits at offset 4, the mask length moves to offset 5 and the
        /// mask bytes to offset 7, both counted before the command byte is added.
        /// </summary>
        private const int m_MsgDataCmdGTD_MaskLengthOff = 5;	// Byte offset to the word containg the mask length...
        private const int m_MsgDataCmdGTD_MaskLengthLen = 2;	// Length of the mask length word...
        private const int m_MsgDataCmdGTD_MaskValueOff = 7;		// Byte offset to the mask value...
        /// <summary>
        /// The reply's first byte is the encoded dataset number, and the rest is hex text of four
        /// characters per 16-bit word.
        /// </summary>
        private const int m_MsgDataRspGTD_RspFixedLen = 1;		// Number of response bytes that are fixed...
        private const int m_MsgDataRspGTD_DatasetRetOff = 0;	// Byte offset to the dataset returned...
        private const int m_MsgDataRspGTD_DatasetRetLen = 1;	// Length of dataset returned...
        #endregion
        #endregion

        #region public_const
        // Message status codes...
        public const int MsgStat_OK_MsgERR = 2;			// Returned OK, but there are one or more message errors...
        /// <summary>
        /// Zero and positive codes mean success and negative codes mean failure. ScanTags depends
        /// on this ordering: it keeps the larger of the batch codes and treats any negative code as
        /// a failed batch.
        /// </summary>
        public const int MsgStat_OK_NoMoreTags = 1;		// Transaction ended OK - No more data...
        public const int MsgStat_OK = 0;				// Everything's OK...
        public const int MsgStat_ERR = -1;				// Gneral mysterious error...
        public const int MsgStat_NAK = -2;				// Received negative acknowledgment...
        public const int MsgStat_Timeout = -3;			// Timed out waiting for response...
        public const int MsgStat_CannotOpenPort = -4;	// Cannot open serial port...
        public const int MsgStat_MsgERR = -5;			// Message formatting error...
        #endregion

        #region private_const
        // The status codes can be converted to a string representation using the ReturnCodeToString method
        // of this class...
        private const string m_MsgStatStr_OK_MsgERR = "Success - Message errors detected";
        /// <summary>
        /// OK_NoMoreTags and OK show the same text, because both end a transaction successfully.
        /// </summary>
        private const string m_MsgStatStr_OK_NoMoreTags = "Success";
        private const string m_MsgStatStr_OK = "Success";
        private const string m_MsgStatStr_ERR = "Program Error";
        private const string m_MsgStatStr_NAK = "Communications NAK";
        private const string m_MsgStatStr_Timeout = "Communications timeout";
        private const string m_MsgStatStr_CannotOpenPort = "Cannot open RS485 port";
        private const string m_MsgStatStr_MsgERR = "Message format error";
        #endregion

        #region private_const
        #region Array Shifting
        // Array shifting constants
        private const int m_ArrayShift_BitsPerByte = 8;
        private const int m_ArrayShift_PartialShift_Mask = 0x07;
        private const int m_ArrayShift_FullShift_Shift = 3;
        #endregion

        #region ScanForTags Parameters...
        // ScanForTags parameter value range...
        private const int m_STP_NumScansMax = 63;		// Maximum number of scans...
        private const int m_STP_NumScansMin = 0;		// Minimum number of scans...
        private const int m_STP_TagClassMax = 63;		// Maximum tag class...
        private const int m_STP_TagClassMin = 0;		// Minimum tag class...
        private const int m_STP_MuxChannelMax = 15;		// Maximum muultiplexer (channel/antenna)...
        private const int m_STP_MuxChannelMin = 0;		// Minimum multiplexer (channel/antenna)...
        private const int m_STP_PowerLevelMax = 7;		// Maximum RF power setting...
        private const int m_STP_PowerLevelMin = 0;		// Minimum RF power setting...
        /// <summary>
        /// MaskLen can reach 255, the largest value that fits in the single byte written as two hex
        /// characters.
        /// </summary>
        private const int m_STP_MaskLenMax = 255;		// Maximum mask length (bits)...
        private const int m_STP_MaskLenMin = 0;			// Minimum mask length (bits)...
        /// <summary>
        /// 32 bytes hold 256 bits, enough for the largest MaskLen of 255.
        /// </summary>
        private const int m_STP_MaskArraySize = 32;		// Default mask buffer size in bytes...
        #endregion

        #region GetTagData Parameters...
        // GetTagData parameter value range...
        private const int m_GTD_NumReadsMax = 63;		// Maximum number of scans...
        private const int m_GTD_NumReadsMin = 0;		// Minimum number of scans...
        private const int m_GTD_TagClassMax = 63;		// Maximum tag class...
        private const int m_GTD_TagClassMin = 0;		// Minimum tag class...
        private const int m_GTD_MuxChannelMax = 15;		// Maximum multiplexer (channel/antenna)...
        private const int m_GTD_MuxChannelMin = 0;		// Minimum multiplexer (channel/antenna)...
        private const int m_GTD_PowerLevelMax = 7;		// Maximum RF power setting...
        private const int m_GTD_PowerLevelMin = 0;		// Minimum RF power setting...
        /// <summary>
        /// The dataset number travels as one encoded byte, hence the 0..63 range.
        /// </summary>
        private const int m_GTD_DatasetMax = 63;		// Maximum dataset number...
        private const int m_GTD_DatasetMin = 0;			// Minimum dataset number...
        private const int m_GTD_MaskLenMax = 255;		// Maximum mask length (bits)...
        private const int m_GTD_MaskLenMin = 0;			// Minimum mask length (bits)...
        private const int m_GTD_MaskArraySize = 32;		// Default mask buffer size in bytes...
        #endregion
        #endregion

        #region private_var
        // Variables...
        private RS485Packet m_RS485Packet;				// RS485 packetizer/communications object...
        /// <summary>
        /// Stamped as the source address of every command and compared with the destination address
        /// of each reply. It must lie in 0..63; otherwise building a command fails and the
        /// transaction returns MsgStat_ERR.
        /// </summary>
        private int m_SrcAddr;							// Of our controlling device...
        /// <summary>
        /// Replies sent to this address are accepted as well as those sent to m_SrcAddr.
        /// </summary>
        private int m_BroadcastAddr;					// So we know if it's been sent to us...
        #endregion

        #region public_var
        // Scan for tags parameter structure...
        public struct ScanTagParms
        {
            private int _NumScans;
            public int NumScans				// # of times the scan for tags operation will be repeated...
            {
                get { return _NumScans; }
                set
                {
                    // Values above 63 become 63 and values below 0 become 0; for example,
                    // assigning 100 stores 63.
                    if (value > m_STP_NumScansMax) _NumScans = m_STP_NumScansMax;
                    else if (value < m_STP_NumScansMin) _NumScans = m_STP_NumScansMin;
                    else _NumScans = value;
                }
            }

            private int _TagClass;
            public int TagClass				// Tag class to look for...
            {
                get { return _TagClass; }
                set
                {
                    if (value > m_STP_TagClassMax) _TagClass = m_STP_TagClassMax;
                    else if (value < m_STP_TagClassMin) _TagClass = m_STP_TagClassMin;
                    else _TagClass = value;
                }
            }

            private int _MuxChannel;
            public int MuxChannel			// Which channel to use...
            {
                get { return _MuxChannel; }
                set
                {
                    // Clamped to 0..15 and sent to the reader as one encoded byte.
                    if (value > m_STP_MuxChannelMax)
                    {
                        _MuxChannel = m_STP_MuxChannelMax;
                    }
                    else if (value < m_STP_MuxChannelMin)
                    {
                        _MuxChannel = m_STP_MuxChannelMin;
                    }
                    else
                    {
                        _MuxChannel = value;
                    }
                }
            }

            private int _PowerLevel;
            public int PowerLevel			// What power level to use...
            {
                get { return _PowerLevel; }
                set
                {
                    // Clamped to 0..7, which lands in bits 0-2 of the scan-parameter byte.
                    if (value > m_STP_PowerLevelMax) _PowerLevel = m_STP_PowerLevelMax;
                    else if (value < m_STP_PowerLevelMin) _PowerLevel = m_STP_PowerLevelMin;
                    else _PowerLevel = value;
                }
            }

            /// <summary>
            /// When set, the command carries MaskLen followed by the first (MaskLen + 7) / 8 bytes
            /// of MaskArray, and bit 3 of the scan-parameter byte is set.
            /// </summary>
            public bool UseMask;			// Should we use the mask...
            /// <summary>
            /// Sets bit 4 of the scan-parameter byte. ExtractTagInfo reads each tag's own
            /// extended-info flag whatever this setting is.
            /// </summary>
            public bool RetExtTagInfo;      // Should we return the extended info if it is present

            private int _MaskLen;
            public int MaskLen				// How long is the mask in bits...
            {
                get { return _MaskLen; }
                set
                {
                    // MaskLen counts bits, not bytes; 12, for example, sends two mask bytes.
                    if (value > m_STP_MaskLenMax) _MaskLen = m_STP_MaskLenMax;
                    else if (value < m_STP_MaskLenMin) _MaskLen = m_STP_MaskLenMin;
                    else _MaskLen = value;
                }
            }

            /// <summary>
            /// Only the first (MaskLen + 7) / 8 bytes are sent, each as two uppercase hex
            /// characters. The array may be null only when UseMask is false or MaskLen is 0;
            /// otherwise CreateScanForTagsMsg rejects the parameters.
            /// </summary>
            public byte[] MaskArray;		// Pointer to the byte array for the mask data...
            // The length is specified in MaskLen...

            public ScanTagParms(int dummy)
                : this()
            {
                // The constructor's argument is never read. This constructor zeroes every setting
                // and allocates a 32-byte mask buffer, whereas a default ScanTagParms leaves
                // MaskArray null.
                _NumScans = 0;
                _TagClass = 0;
                _MuxChannel = 0;
                _PowerLevel = 0;
                UseMask = false;
                RetExtTagInfo = false;
                _MaskLen = 0;
                MaskArray = new byte[m_STP_MaskArraySize];
            }
        }

        // Tag Return from the scan for tags user function...
        public struct TagReturn
        {
            /// <summary>
            /// Set from the count byte of the first scan reply, and also used as the length of Tag,
            /// so NumTags reaches it only if every tag arrives in the batches.
            /// </summary>
            public int DetectedTags;		// # of tags detected (total) during the scan...
            private int _NumTags;
            public int NumTags				// # of Tags returned in the current batch...
            {
                get { return _NumTags; }
                set
                {
                    // NumTags must stay at 0 while Tag is null and may never exceed Tag's length;
                    // any other value throws ArgumentException. Tag therefore has to be assigned
                    // before NumTags is raised.
                    if (Tag == null)
                    {
                        if (value > 0) throw new ArgumentException("Parameter out of range", "NumTags");
                    }
                    else
                    {
                        if (value > Tag.Length) throw new ArgumentException("Parameter out of range", "NumTags");
                    }
                    _NumTags = value;
                }
            }

            /// <summary>
            /// Allocated from the first scan reply, with one slot per detected tag; only the first
            /// NumTags entries are filled.
            /// </summary>
            public TagInfo[] Tag;			// Pointer to the tag return structure array...
            // to hold the tag data...
        }

        // GetTagData parameter structure...
        public struct GetTagDataParms
        {
            private int _NumReads;
            public int NumReads				// Number of reads of the dataset...
            {
                get { return _NumReads; }
                set
                {
                    // Clamped to 0..63, like the other parameter setters in this struct, before
                    // being sent as one encoded byte.
                    if (value > m_GTD_NumReadsMax) _NumReads = m_GTD_NumReadsMax;
                    else if (value < m_GTD_NumReadsMin) _NumReads = m_GTD_NumReadsMin;
                    else _NumReads = value;
                }
            }

            private int _TagClass;
            public int TagClass			    // Tag class to look for...
            {
                get { return _TagClass; }
                set
                {
                    if (value > m_GTD_TagClassMax) _TagClass = m_GTD_TagClassMax;
                    else if (value < m_GTD_TagClassMin) _TagClass = m_GTD_TagClassMin;
                    else _TagClass = value;
                }
            }

            private int _MuxChannel;
            public int MuxChannel			// Which channel to use...
            {
                get { return _MuxChannel; }
                set
                {
                    if (value > m_GTD_MuxChannelMax)
                    {
                        _MuxChannel = m_GTD_MuxChannelMax;
                    }
                    else if (value < m_GTD_MuxChannelMin)
                    {
                        _MuxChannel = m_GTD_MuxChannelMin;
                    }
                    else
                    {
                        _MuxChannel = value;
                    }
                }
            }

            private int _PowerLevel;
            public int PowerLevel		    // What power level to use...
            {
                get { return _PowerLevel; }
                set
                {
                    if (value > m_GTD_PowerLevelMax) _PowerLevel = m_GTD_PowerLevelMax;
                    else if (value < m_GTD_PowerLevelMin) _PowerLevel = m_GTD_PowerLevelMin;
                    else _PowerLevel = value;
                }
            }

            /// <summary>
            /// Sets bit 3 of the read-parameter byte, and when set, adds the mask length and mask
            /// bytes after the dataset byte.
            /// </summary>
            public bool UseMask;			// Should we use the mask...

            private int _Dataset;
            /// <summary>
            /// Clamped to 0..63 and sent as the sixth packet byte, after the read-parameter byte.
            /// </summary>
            public int Dataset				// Which dataset to get...
            {
                get { return _Dataset; }
                set
                {
                    if (value > m_GTD_DatasetMax) _Dataset = m_GTD_DatasetMax;
                    else if (value < m_GTD_DatasetMin) _Dataset = m_GTD_DatasetMin;
                    else _Dataset = value;
                }
            }

            private int _MaskLen;
            public int MaskLen			    // How long is the mask in bits...
            {
                get { return _MaskLen; }
                set
                {
                    if (value > m_GTD_MaskLenMax) _MaskLen = m_GTD_MaskLenMax;
                    else if (value < m_GTD_MaskLenMin) _MaskLen = m_GTD_MaskLenMin;
                    else _MaskLen = value;
                }
            }

            /// <summary>
            /// Needs at least (MaskLen + 7) / 8 bytes when UseMask is set. It may be null only when
            /// UseMask is false or MaskLen is 0.
            /// </summary>
            public byte[] MaskArray;		// Pointer to the byte array for the mask data...
            // The length is specified in MaskLen...

            public GetTagDataParms(int dummy)
                : this()
            {
                // The argument is not read. This constructor zeroes all settings and allocates a
                // 32-byte mask buffer, whereas a default GetTagDataParms leaves MaskArray null.
                _NumReads = 0;
                _TagClass = 0;
                _MuxChannel = 0;
                _PowerLevel = 0;
                UseMask = false;
                _Dataset = 0;
                _MaskLen = 0;
                MaskArray = new byte[m_GTD_MaskArraySize];
            }
        }

        // Tag Data Return from the app user function...
        public struct TagData
        {
            private int _Dataset;
            public int Dataset				// The dataset returned...
            {
                get { return _Dataset; }
                set
                {
                    // Values decoded from a reply are already 0..63, so this clamp only changes
                    // values assigned directly by the caller.
                    if (value > m_GTD_DatasetMax) _Dataset = m_GTD_DatasetMax;
                    else if (value < m_GTD_DatasetMin) _Dataset = m_GTD_DatasetMin;
                    else _Dataset = value;
                }
            }
            private int _NumWords;
            public int NumWords				// # of words in the data return...
            {
                get { return _NumWords; }
                set
                {
                    // The count is checked only against the Data array present at the time of
                    // assignment, so Data has to be set before NumWords is raised above 0.
                    if (Data == null)
                    {
                        if (value > 0) throw new ArgumentException("Parameter out of range", "NumWords");
                    }
                    else
                    {
                        if (value > Data.Length) throw new ArgumentException("Parameter out of range", "NumWords");
                    }
                    _NumWords = value;
                }
            }
            /// <summary>
            /// Each word is built from four hex characters, with the first pair as the high byte.
            /// </summary>
            public UInt16[] Data;			// Pointer to the array containing the data...
        }
        #endregion

        /// <summary>
        /// Both addresses are stored without checks. SrcAddr is validated only when a command is
        /// built, and BroadcastAddr only serves to accept replies.
        /// </summary>
        public RFID_RS485(int SrcAddr, int BroadcastAddr)
        {
            // Construct the RS485 packetizer/communications object...
            m_RS485Packet = new RS485Packet();
            m_SrcAddr = SrcAddr;
            m_BroadcastAddr = BroadcastAddr;
        }

        /// <summary>
        /// Codes not listed in the switch, such as -6 or 3, produce the text "Unknown return code".
        /// </summary>
        public string ReturnCodeToString(int RetCode)
        {
            // Convert any of the return codes to a string form suitable for display to the user as dialog/error/app level codes...
            string generalRetString = "Unknown return code";
            switch (RetCode)
            {
                case MsgStat_OK_MsgERR: generalRetString = m_MsgStatStr_OK_MsgERR; break;
                case MsgStat_OK_NoMoreTags: generalRetString = m_MsgStatStr_OK_NoMoreTags; break;
                case MsgStat_OK: generalRetString = m_MsgStatStr_OK; break;
                case MsgStat_ERR: generalRetString = m_MsgStatStr_ERR; break;
                case MsgStat_NAK: generalRetString = m_MsgStatStr_NAK; break;
                case MsgStat_Timeout: generalRetString = m_MsgStatStr_Timeout; break;
                case MsgStat_CannotOpenPort: generalRetString = m_MsgStatStr_CannotOpenPort; break;
                case MsgStat_MsgERR: generalRetString = m_MsgStatStr_MsgERR; break;
            }
            return (generalRetString);
        }

        /// <summary>
        /// Opens the port and sends one scan command. It then keeps requesting batches into Tags
        /// until a reply reports no tags pending, a batch fails or the Tag array is full, and
        /// closes the port at the end. It returns CannotOpenPort if the port will not open, the
        /// scan's own failure code if the first exchange fails, OK_MsgERR if a later batch fails,
        /// and otherwise OK or OK_NoMoreTags.
        /// </summary>
        public int ScanTags(string ComPortString, int DestAddr,
                            ref ScanTagParms ScanTagParameters, ref TagReturn Tags)
        {
            int BatchRetCode = 0;
            int RetCode = MsgStat_CannotOpenPort;

            // Tags is reset first, so a failed open returns an empty result instead of the
            // caller's earlier data.
            Tags.DetectedTags = 0;
            Tags.NumTags = 0;
            Tags.Tag = null;

            if (m_RS485Packet.OpenRS485Port(ComPortString))
            {
                RetCode = ScanForTags(DestAddr, ref ScanTagParameters, ref Tags);
                // Any non-negative scan result means the first reply parsed; OK means tags are
                // still pending.
                if (RetCode >= 0)
                {
                    bool moreTags = true;
                    if (RetCode == MsgStat_OK_NoMoreTags) moreTags = false;
                    // moreTags is tested first, so Tag.Length is read only after a reply with tags
                    // pending, when the array has been allocated. Batches are requested until a
                    // reply reports no more tags, a batch fails or the array is full.
                    while (moreTags && (Tags.NumTags < Tags.Tag.Length))
                    {
                        BatchRetCode = ReturnNextTags(DestAddr, ref Tags);
                        if (BatchRetCode == MsgStat_OK_NoMoreTags) moreTags = false;
                        // A failed batch ends the loop with the tags read so far, and the overall
                        // result becomes MsgStat_OK_MsgERR.
                        if (BatchRetCode < 0)
                        {
                            RetCode = MsgStat_OK_MsgERR;
                            break;
                        }
                        // Because OK is 0 and OK_NoMoreTags is 1, keeping the larger code makes
                        // the final result OK_NoMoreTags once the last batch says so. If the array
                        // fills up first, the result stays OK.
                        if (BatchRetCode > RetCode)
                            RetCode = BatchRetCode;
                    }
                }
                // Reached on every path after a successful open, including failed exchanges, so
                // the port is closed each time.
                m_RS485Packet.CloseRS485Port();
            }
            return (RetCode);
        }

        /// <summary>
        /// Runs one get-tag-data exchange: it builds and sends the command, waits for the matching
        /// reply, requires an ACK, and then decodes the dataset into TagDataset. It returns
        /// CannotOpenPort, ERR if the command cannot be built or sent, Timeout if no valid matching
        /// frame arrives, NAK for a reply that is not an ACK, MsgERR if the payload will not
        /// decode, and otherwise OK.
        /// </summary>
        public int GetTagData(string ComPortString, int DestAddr,
                              ref GetTagDataParms GetTagDataParameters, ref TagData TagDataset)
        {
            int RetCode = MsgStat_CannotOpenPort;

            TagDataset.Dataset = 0;
            TagDataset.NumWords = 0;
            TagDataset.Data = null;

            if (m_RS485Packet.OpenRS485Port(ComPortString))
            {
                // Until the send completes, any failure reports MsgStat_ERR.
                RetCode = MsgStat_ERR;
                if (CreateGetTagDataMsg(ref GetTagDataParameters, DestAddr, ref m_RS485Packet.OutputPckt))
                {
                    if (m_RS485Packet.SendPacket())
                    {
                        RetCode = MsgStat_OK;
                        // Frames for other addresses or other message numbers are skipped. A frame
                        // that fails its length or checksum checks also makes WaitPacket return
                        // false, which ends the wait as a timeout.
                        while (true)
                        {
                            if (!m_RS485Packet.WaitPacket())
                            {
                                RetCode = MsgStat_Timeout;
                                break;
                            }
                            if (IsExpectedResponseMsg(ref m_RS485Packet.InputPckt, m_RS485Packet.OutputPckt.MsgNum))
                            {
                                break;
                            }
                        }
                        if (RetCode == MsgStat_OK)
                        {
                            RetCode = MsgStat_NAK;
                            // Only an ACK frame carries a payload to decode; a NAK or command-type
                            // frame yields MsgStat_NAK.
                            if (m_RS485Packet.InputPckt.MsgType == RS485Packet.Packet.MsgTypeAck)
                            {
                                RetCode = MsgStat_MsgERR;
                                if (ExtractDatasetInfo(ref m_RS485Packet.InputPckt, ref TagDataset))
                                {
                                    RetCode = MsgStat_OK;
                                }
                            }
                        }
                        // The counter advances after every sent command, whether or not a reply
                        // came. The next command therefore carries a new number, and a late reply
                        // to this command no longer matches.
                        m_RS485Packet.OutputPckt.NextMsgNum();
                    }
                }
                m_RS485Packet.CloseRS485Port();
            }
            return (RetCode);
        }

        /**************/
        public bool RightShiftArray(byte[] Array, int Shift)
        {
            // Treats Array as one big-endian bit string, with byte 0 most significant, shifts it
            // right by Shift bits in place and fills from the left with zeros. It returns false
            // for a null array or a negative shift and leaves the data untouched; a zero shift
            // returns true with no change.
            int ByteIndex;
            bool RetStat = false;

            if (Array != null)
            {
                if (Shift > 0)
                {
                    // Split the shift into whole bytes and remaining bits...
                    int FullShift = Shift >> m_ArrayShift_FullShift_Shift;
                    int PartialShift = Shift & m_ArrayShift_PartialShift_Mask;
                    // Example: for [0xAB, 0xCD], a shift of 4 gives FullShift 0 and PartialShift
                    // 4, producing [0x0A, 0xBC]. A shift of 12 gives FullShift 1 and PartialShift
                    // 4, producing [0x00, 0x0A], which matches 0xABCD >> 12.
                    int LastCarryIndex = FullShift + 1;
                    int LastClearIndex = FullShift - 1;
                    int CarryShift = m_ArrayShift_BitsPerByte - PartialShift;

                    // The loop runs from the end toward the front, so each source byte, which sits
                    // at a lower index, is read before it is overwritten. When PartialShift is 0,
                    // CarryShift is 8, the carried byte lands above bit 7, and the byte cast drops
                    // it.
                    for (ByteIndex = Array.Length - 1; ByteIndex >= LastCarryIndex; ByteIndex--)
                        Array[ByteIndex] = (byte)((Array[ByteIndex - FullShift] >> PartialShift) |
                                                  (Array[ByteIndex - FullShift - 1] << CarryShift));
                    // The byte at FullShift gets bits only from byte 0, since nothing lies to the
                    // left of byte 0 to carry in.
                    if (Array.Length > FullShift)
                        Array[FullShift] = (byte)(Array[0] >> PartialShift);

                    // Clear the bytes shifted in from the left...
                    for (ByteIndex = 0; ByteIndex <= LastClearIndex; ByteIndex++)
                        Array[ByteIndex] = 0;
                    RetStat = true;
                }
                else if (Shift == 0)
                {
                    RetStat = true;
                }
            }
            return (RetStat);
        }

        /// <summary>
        /// One tag record as parsed by ExtractTagInfo. TagID's length comes from the low four bits
        /// of the format byte, so it holds 0 to 15 bytes.
        /// </summary>
        public struct TagInfo
        {
            public int TagClass;            // The tag class (0-3) as returned by the reader

            public byte[] TagID;            // The tag ID as returned by the reader

            public bool TagExtInfoAvailable;   // Indicates whether tag extended info 2-bytes available

            public UInt16 TagExtInfo;        // Tag extended info value (only available if the flag is set)
        }

        #region private_func
        /**************/
        private int ScanForTags(int DestAddress,
                                ref ScanTagParms ScanTagParameters, ref TagReturn Tags)
        {
            // Sends the scan command and parses the first reply, allocating Tags.Tag from the
            // reply's tag count. It returns OK if tags remain to fetch, OK_NoMoreTags if none
            // remain, MsgERR for a malformed payload, NAK for a reply that is not an ACK, Timeout
            // if no valid matching frame arrives, and ERR if the command cannot be built or sent.
            int TagsPending;
            int RetCode = MsgStat_ERR;

            Tags.DetectedTags = 0;
            Tags.NumTags = 0;
            Tags.Tag = null;

            if (CreateScanForTagsMsg(ref ScanTagParameters, DestAddress, ref m_RS485Packet.OutputPckt))
            {
                if (m_RS485Packet.SendPacket())
                {
                    RetCode = MsgStat_OK;
                    while (true)
                    {
                        if (!m_RS485Packet.WaitPacket())
                        {
                            RetCode = MsgStat_Timeout;
                            break;
                        }
                        if (IsExpectedResponseMsg(ref m_RS485Packet.InputPckt, m_RS485Packet.OutputPckt.MsgNum))
                        {
                            break;
                        }
                    }
                    if (RetCode == MsgStat_OK)
                    {
                        RetCode = MsgStat_NAK;
                        if (m_RS485Packet.InputPckt.MsgType == RS485Packet.Packet.MsgTypeAck)
                        {
                            // ExtractReturnedTags returns the number of tags still pending, or -1.
                            // For example, a reply that announces 5 tags and carries 2 records
                            // gives 3, so ScanTags asks for another batch.
                            if ((TagsPending = ExtractReturnedTags(ref m_RS485Packet.InputPckt, ref Tags, true)) > 0)
                                RetCode = MsgStat_OK;
                            else if (TagsPending == 0)
                                RetCode = MsgStat_OK_NoMoreTags;
                            else
                                RetCode = MsgStat_MsgERR;
                        }
                    }
                    m_RS485Packet.OutputPckt.NextMsgNum();
                }
            }
            return (RetCode);
        }

        /**************/
        private int ReturnNextTags(int DestAddress, ref TagReturn Tags)
        {
            // Performs the same exchange as ScanForTags, using the parameterless next-batch
            // command. Parsed tags are appended after Tags.NumTags into the array the scan
            // allocated, so this call has to follow a successful ScanForTags.
            int TagsPending;
            int RetCode = MsgStat_ERR;

            if (CreateReturnNextTagsMsg(DestAddress, ref m_RS485Packet.OutputPckt))
            {
                if (m_RS485Packet.SendPacket())
                {
                    RetCode = MsgStat_OK;
                    while (true)
                    {
                        if (!m_RS485Packet.WaitPacket())
                        {
                            RetCode = MsgStat_Timeout;
                            break;
                        }
                        if (IsExpectedResponseMsg(ref m_RS485Packet.InputPckt, m_RS485Packet.OutputPckt.MsgNum))
                        {
                            break;
                        }
                    }
                    if (RetCode == MsgStat_OK)
                    {
                        RetCode = MsgStat_NAK;
                        if (m_RS485Packet.InputPckt.MsgType == RS485Packet.Packet.MsgTypeAck)
                        {
                            // Passing false keeps the existing array and DetectedTags. A null Tag
                            // array here makes the parse return -1, which becomes MsgERR.
                            if ((TagsPending = ExtractReturnedTags(ref m_RS485Packet.InputPckt, ref Tags, false)) > 0)
                                RetCode = MsgStat_OK;
                            else if (TagsPending == 0)
                                RetCode = MsgStat_OK_NoMoreTags;
                            else
                                RetCode = MsgStat_MsgERR;
                        }
                    }
                    m_RS485Packet.OutputPckt.NextMsgNum();
                }
            }
            return (RetCode);
        }

        /**************/
        private bool CreateScanForTagsMsg(
            ref ScanTagParms ScanTagParameters, int DestAddr,
            ref RS485Packet.Packet OutputPacket)
        {
            // Rebuilds OutputPacket as a scan command: the header fields, the raw command byte,
            // four encoded parameter bytes and, with UseMask, the mask length and mask bytes as
            // hex text. It returns false, with empty packet data, if the packet is missing, a
            // required mask is null, the length does not fit or an address falls outside 0..63.
            bool RetCode = false;
            if ((OutputPacket != null) && (OutputPacket.PcktData != null) &&
                (!ScanTagParameters.UseMask || (ScanTagParameters.MaskLen == 0) ||
                 (ScanTagParameters.MaskArray != null)))
            {

                OutputPacket.ClearPcktData();

                // Extend packet data to accomodate message...
                int maskbytelen = 0;			// Short pkt length...
                // Example: MaskLen 12 gives maskbytelen (12 + 7) / 8 = 2 and a length of 5 + 2 + 2
                // * 2 = 11. The largest case, MaskLen 255, gives 5 + 2 + 64 = 71, which fits in
                // the 128-byte packet.
                int MsgPcktLen = m_MsgDataCmdST_CmdFixedLen + m_MsgDataCmd_Len;
                if (ScanTagParameters.UseMask)
                {
                    maskbytelen = (ScanTagParameters.MaskLen + (m_ArrayShift_BitsPerByte - 1)) / m_ArrayShift_BitsPerByte;
                    MsgPcktLen += m_MsgDataCmdST_MaskLengthLen + (m_MsgData_HexPerByte * maskbytelen);	// Long pkt length...
                }
                // The data was just cleared, so a successful extension sets the length to exactly
                // MsgPcktLen. The call fails only if that length exceeds the packet buffer.
                if (OutputPacket.ExtendPcktDataLen(MsgPcktLen))
                {

                    // fill packet variables with data
                    RetCode = true;

                    try
                    {
                        // The address setters throw ArgumentException outside 0..63, and the catch
                        // turns that into a false return with cleared packet data.
                        OutputPacket.MsgType = RS485Packet.Packet.MsgTypeCmd;
                        OutputPacket.DestAddr = DestAddr;
                        OutputPacket.SrcAddr = m_SrcAddr;
                    }
                    catch (ArgumentException)
                    {
                        RetCode = false;
                    }

                    if (RetCode)
                    {
                        // PowerLevel is already clamped to 0..7, so the mask keeps it in bits 0-2
                        // and the flags go in above it.
                        byte StatusParams = (byte)((ScanTagParameters.PowerLevel) & m_MsgDataCmdST_SP_PowerLevelMsk);
                        if (ScanTagParameters.UseMask)
                            StatusParams |= (1 << m_MsgDataCmdST_SP_ScanUsingMaskPos);
                        if (ScanTagParameters.RetExtTagInfo)
                            StatusParams |= (1 << m_MsgDataCmdST_SP_ReturnTagExtInfoPos);
                        // The command byte is stored raw at index 0. The field offsets count from
                        // the byte after it, hence the added m_MsgDataCmd_ParmOff.
                        OutputPacket.PcktData[m_MsgDataCmd_Off] = m_MsgDataCmdST;
                        OutputPacket.PcktData[m_MsgDataCmdST_NumSelectsOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(ScanTagParameters.NumScans);
                        OutputPacket.PcktData[m_MsgDataCmdST_TagClassOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(ScanTagParameters.TagClass);
                        OutputPacket.PcktData[m_MsgDataCmdST_MuxChannelOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(ScanTagParameters.MuxChannel);
                        OutputPacket.PcktData[m_MsgDataCmdST_ScanParamsOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(StatusParams);
                        if (ScanTagParameters.UseMask)
                        {
                            // MaskLen goes out as two uppercase hex characters (12, for example,
                            // as 0C), followed by each mask byte in order from index 0.
                            PutValueHexPair(OutputPacket.PcktData, m_MsgDataCmdST_MaskLengthOff + m_MsgDataCmd_ParmOff,
                                (byte)ScanTagParameters.MaskLen, true);
                            for (int maskptr = 0; maskptr < maskbytelen; maskptr++)
                                PutValueHexPair(OutputPacket.PcktData, m_MsgDataCmdST_MaskValueOff + m_MsgDataCmd_ParmOff +
                                    (maskptr * m_MsgData_HexPerByte),
                                        ScanTagParameters.MaskArray[maskptr], true);
                        }
                    }
                }
                if (!RetCode) OutputPacket.ClearPcktData();
            }
            return (RetCode);
        }

        /*******************/
        private bool CreateReturnNextTagsMsg(int DestAddr,
            ref RS485Packet.Packet OutputPacket)
        {
            // Builds the one-byte next-batch command with the same header fields as the scan
            // command. It fails only for a missing packet or an address outside 0..63.
            bool RetCode = false;
            if ((OutputPacket != null) && (OutputPacket.PcktData != null))
            {

                OutputPacket.ClearPcktData();

                // Extend packet data to accomodate message...
                int pktlen = m_MsgDataCmdRNT_CmdFixedLen + m_MsgDataCmd_Len;
                if (OutputPacket.ExtendPcktDataLen(pktlen))
                {

                    RetCode = true;

                    try
                    {
                        OutputPacket.MsgType = RS485Packet.Packet.MsgTypeCmd;
                        OutputPacket.DestAddr = DestAddr;
                        OutputPacket.SrcAddr = m_SrcAddr;

                    }
                    catch (ArgumentException)
                    {
                        RetCode = false;
                    }

                    if (RetCode)
                    {

                        OutputPacket.PcktData[m_MsgDataCmd_Off] = m_MsgDataCmdRNT;

                    }
                }
                if (!RetCode) OutputPacket.ClearPcktData();
            }
            return (RetCode);
        }

        /*********/
        private int ExtractReturnedTags(ref RS485Packet.Packet InputPacket, ref TagReturn Tags, bool InitTagInfo)
        {
            // Parses a batch reply. It reads the count byte, allocates Tags.Tag with that many
            // slots when InitTagInfo is set, and then parses records from offset 1 until either
            // the packet data or the array runs out. It returns the count minus the records parsed
            // here, never below 0. It returns -1 for a missing or empty payload, a null array or a
            // malformed record; records parsed before a malformed one stay in Tags.
            int subtaglen;
            bool RetStat = false;
            int RetCode = -1;

            if ((InputPacket != null) && (InputPacket.PcktData != null))
            {

                if (InputPacket.PcktDataLen >= (m_MsgDataRspRNT_NumTagsOff + m_MsgDataRspRNT_NumTagsLen))
                {

                    int NumTags = InputPacket.DecodeDataByte(InputPacket.PcktData[m_MsgDataRspRNT_NumTagsOff]);
                    RetCode = NumTags;

                    // Always allocate memory!
                    if (InitTagInfo)
                    {
                        // The first reply's count sizes the array and sets DetectedTags. Later
                        // batches can only fill the slots left over. A count of 0 allocates an
                        // empty array.
                        Tags.Tag = new TagInfo[NumTags];
                        Tags.NumTags = 0;
                        Tags.DetectedTags = NumTags;
                    }

                    if (Tags.Tag != null)
                    {
                        int TagPktIndex = m_MsgDataRspRNT_RspFixedLen;
                        RetStat = true;
                        // Records beyond the array's length are never read, and the loop stops
                        // once the offset reaches PcktDataLen. A count larger than the records
                        // carried therefore leaves a positive pending value.
                        while ((InputPacket.PcktDataLen > TagPktIndex) && (Tags.NumTags < Tags.Tag.Length))
                        {
                            subtaglen = ExtractTagInfo(ref InputPacket, ref Tags.Tag[Tags.NumTags], TagPktIndex);
                            if (subtaglen == -1)
                            {
                                RetStat = false;
                                break;
                            }

                            Tags.NumTags++;
                            TagPktIndex += subtaglen;
                            // Counting down once per record is what turns the announced count into
                            // the number of tags still pending.
                            if (RetCode > 0) RetCode--;
                        }
                    }

                }
            }
            if (!RetStat) RetCode = -1;
            return (RetCode);
        }

        /*********/
        private int ExtractTagInfo(ref RS485Packet.Packet InputPacket, ref TagInfo Tag, int DataOffset)
        {
            // Decodes one tag record starting at DataOffset and returns its length in packet
            // bytes, or -1 if the record is cut short or holds a non-hex character. Layout: the
            // encoded class, the encoded format byte, then four hex characters of extended info
            // when flagged, then two hex characters per ID byte.
            int w;
            bool RetStat = false;
            int RetCode = -1;
            int bytesRead = 0;

            if ((InputPacket != null) && (InputPacket.PcktData != null))
            {
                if (InputPacket.PcktDataLen >= (DataOffset + m_MsgDataRspRNT_TagInfoFixedLen))
                {

                    Tag.TagClass = InputPacket.DecodeDataByte(InputPacket.PcktData[DataOffset + m_MsgDataRspRNT_TagClassOff]);

                    // decode the tag data format byte...
                    int TagDataFormat = InputPacket.DecodeDataByte(InputPacket.PcktData[DataOffset + m_MsgDataRspRNT_TagDataFormatOff]);
                    int TagIDLength = TagDataFormat & m_MsgDataRspRNT_TDF_TagIDLenMsk;
                    // get the bit that says if the extended tag info is present...
                    if (((TagDataFormat >> m_MsgDataRspRNT_TDF_TagExtInfoFlagPos) & m_MsgDataRspRNT_TDF_TagExtInfoFlagMsk) != 0)
                        Tag.TagExtInfoAvailable = true;
                    else
                        Tag.TagExtInfoAvailable = false;

                    bytesRead += m_MsgDataRspRNT_TagInfoFixedLen;
                    // Example: a format byte decoding to 0x14 means ID length 4 with the flag set,
                    // giving 2 + 4 * 2 + 2 * 2 = 14 bytes.
                    RetCode = m_MsgDataRspRNT_TagInfoFixedLen + (TagIDLength * m_MsgData_HexPerByte);
                    if (Tag.TagExtInfoAvailable)
                        RetCode += m_MsgDataRspRNT_TagExtInfoByteLen * m_MsgData_HexPerByte;

                    // The whole record must lie within PcktDataLen before any of its hex text is
                    // parsed.
                    if (InputPacket.PcktDataLen >= (DataOffset + RetCode))
                    {

                        // TagID is allocated before parsing starts, so after a hex error the tag
                        // keeps a partly filled ID even though -1 is returned.
                        Tag.TagID = new byte[TagIDLength];


                        RetStat = true;

                        if (Tag.TagExtInfoAvailable)
                        {
                            // The extended-info word comes before the ID in the record and is read
                            // high byte first.
                            if ((w = GetHexWordValue(InputPacket.PcktData,
                                        DataOffset + bytesRead)) == -1)
                                RetStat = false;
                            else
                            {
                                Tag.TagExtInfo = (UInt16)w;
                                bytesRead += m_MsgDataRspRNT_TagExtInfoByteLen * m_MsgData_HexPerByte;
                            }
                        }

                        if (RetStat)
                        {
                            for (int tagid = 0; tagid < TagIDLength; tagid++)
                            {
                                if ((w = GetHexPairValue(InputPacket.PcktData,
                                            DataOffset + bytesRead)) == -1)
                                {
                                    RetStat = false;
                                    break;
                                }

                                Tag.TagID[tagid] = (byte)w;
                                bytesRead += m_MsgData_HexPerByte;
                            }
                        }
                    }
                }
            }
            if (!RetStat) RetCode = -1;
            return (RetCode);
        }

        /***********/
        private bool CreateGetTagDataMsg(
            ref GetTagDataParms GetTagDataParameters, int DestAddr,
            ref RS485Packet.Packet OutputPacket)
        {
            // Builds the command the same way CreateScanForTagsMsg does, with the dataset number
            // as a fifth encoded parameter, so the mask length sits at byte 6 and the mask bytes
            // start at byte 8. Failure returns false with cleared packet data.
            bool RetCode = false;
            if ((OutputPacket != null) && (OutputPacket.PcktData != null) &&
                (!GetTagDataParameters.UseMask || (GetTagDataParameters.MaskLen == 0) ||
                 (GetTagDataParameters.MaskArray != null)))
            {

                OutputPacket.ClearPcktData();

                // Extend packet data to accomodate message...
                int maskbytelen = 0;			// Short pkt length...
                // Without a mask the length is 5 + 1 = 6; MaskLen 255 gives 6 + 2 + 64 = 72.
                int MsgPcktLen = m_MsgDataCmdGTD_CmdFixedLen + m_MsgDataCmd_Len;
                if (GetTagDataParameters.UseMask)
                {
                    maskbytelen = (GetTagDataParameters.MaskLen + (m_ArrayShift_BitsPerByte - 1)) / m_ArrayShift_BitsPerByte;
                    MsgPcktLen += m_MsgDataCmdGTD_MaskLengthLen + (m_MsgData_HexPerByte * maskbytelen);	// Long pkt length...
                }
                if (OutputPacket.ExtendPcktDataLen(MsgPcktLen))
                {

                    // fill packet variables with data
                    RetCode = true;

                    try
                    {
                        OutputPacket.MsgType = RS485Packet.Packet.MsgTypeCmd;
                        OutputPacket.DestAddr = DestAddr;
                        OutputPacket.SrcAddr = m_SrcAddr;
                    }
                    catch (ArgumentException)
                    {
                        RetCode = false;
                    }

                    if (RetCode)
                    {
                        byte StatusParams = (byte)(GetTagDataParameters.PowerLevel & m_MsgDataCmdGTD_RP_PowerLevelMsk);
                        if (GetTagDataParameters.UseMask)
                            StatusParams |= (1 << m_MsgDataCmdGTD_RP_ReadUsingMaskPos);
                        OutputPacket.PcktData[m_MsgDataCmd_Off] = m_MsgDataCmdGTD;
                        OutputPacket.PcktData[m_MsgDataCmdGTD_NumReadsOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(GetTagDataParameters.NumReads);
                        OutputPacket.PcktData[m_MsgDataCmdGTD_TagClassOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(GetTagDataParameters.TagClass);
                        OutputPacket.PcktData[m_MsgDataCmdGTD_MuxChannelOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(GetTagDataParameters.MuxChannel);
                        OutputPacket.PcktData[m_MsgDataCmdGTD_ReadParamsOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(StatusParams);
                        OutputPacket.PcktData[m_MsgDataCmdGTD_DatasetOff + m_MsgDataCmd_ParmOff] =
                                            OutputPacket.EncodeDataByte(GetTagDataParameters.Dataset);
                        if (GetTagDataParameters.UseMask)
                        {
                            PutValueHexPair(OutputPacket.PcktData, m_MsgDataCmdGTD_MaskLengthOff + m_MsgDataCmd_ParmOff,
                                (byte)GetTagDataParameters.MaskLen, true);
                            for (int maskptr = 0; maskptr < maskbytelen; maskptr++)
                                PutValueHexPair(OutputPacket.PcktData, m_MsgDataCmdGTD_MaskValueOff + m_MsgDataCmd_ParmOff +
                                    (maskptr * m_MsgData_HexPerByte),
                                        GetTagDataParameters.MaskArray[maskptr], true);
                        }
                    }
                }
                if (!RetCode) OutputPacket.ClearPcktData();
            }
            return (RetCode);
        }

        /***********/
        private bool ExtractDatasetInfo(ref RS485Packet.Packet InputPacket, ref TagData TagDataset)
        {
            // Decodes a get-tag-data reply: the first byte is the encoded dataset number, and the
            // rest must be a whole number of four-character hex words. A payload holding only the
            // dataset byte succeeds with zero words. A length error returns false with Dataset
            // already set and Data null, and a hex error clears all three fields.
            int w;
            bool RetCode = false;

            TagDataset.Dataset = 0;
            TagDataset.NumWords = 0;
            TagDataset.Data = null;

            if ((InputPacket != null) && (InputPacket.PcktData != null))
            {
                if (InputPacket.PcktDataLen >= (m_MsgDataRspGTD_RspFixedLen))
                {

                    TagDataset.Dataset = InputPacket.DecodeDataByte(InputPacket.PcktData[m_MsgDataRspGTD_DatasetRetOff]);
                    // Example: PcktDataLen 9 leaves 8 characters, which is 2 words. PcktDataLen 8
                    // leaves 7, which is not a multiple of 4, so decoding fails.
                    int datalen = InputPacket.PcktDataLen - m_MsgDataRspGTD_DatasetRetLen;
                    int datawordlen = datalen / m_MsgData_HexPerWord;

                    if (datalen == (datawordlen * m_MsgData_HexPerWord))
                    {

                        TagDataset.Data = new UInt16[datawordlen];

                        if (TagDataset.Data != null)
                        {

                            RetCode = true;

                            int datapkt = m_MsgDataRspGTD_DatasetRetLen;
                            for (int data = 0; data < datawordlen; data++)
                            {
                                w = GetHexWordValue(InputPacket.PcktData, (datapkt + (data * m_MsgData_HexPerWord)));
                                if (w == -1)
                                {

                                    TagDataset.Dataset = 0;
                                    TagDataset.NumWords = 0;
                                    TagDataset.Data = null;
                                    RetCode = false;
                                    break;
                                }

                                TagDataset.Data[data] = (UInt16)w;
                                // NumWords rises only after Data is assigned, because its setter
                                // rejects any count beyond Data's length.
                                TagDataset.NumWords++;
                            }
                        }
                    }
                }
            }
            return (RetCode);
        }

        /**************************************/
        private bool IsExpectedResponseMsg(ref RS485Packet.Packet InputPacket, int ExpectedMsgNum)
        {
            // A frame matches when it is addressed to this controller or to the broadcast address
            // and carries the message number of the command just sent. The reply's source address
            // and type are not compared here.
            bool RetCode = false;
            if (InputPacket != null)
            {
                // check to see if the message was sent to us (or broadcast)...
                if ((InputPacket.DestAddr == m_SrcAddr) || (InputPacket.DestAddr == m_BroadcastAddr))
                {
                    // check to see if the message number is as expected...
                    if (InputPacket.MsgNum == ExpectedMsgNum)
                    {
                        // message is what we expect, return true...
                        RetCode = true;
                    }
                }
            }
            return (RetCode);
        }

        /*************/
        private int GetHexWordValue(byte[] DataBuffer, int Offset)
        {
            // Reads two hex pairs, high byte first. For example, 12AB gives 0x12 and then (0x12 <<
            // 8) + 0xAB = 0x12AB. The method returns -1 as soon as either pair is invalid.
            int RetCode = 0;			// Overflow value of 0...

            for (int HexCharNum = 0; HexCharNum < m_MsgData_BytesPerWord; HexCharNum++)
            {
                int hexbytevalue = GetHexPairValue(DataBuffer, Offset + (HexCharNum * m_MsgData_HexPerByte));
                if (hexbytevalue == -1)
                {
                    RetCode = -1;
                    break;
                }
                else
                {
                    // Decode hex byte value and build word...
                    RetCode = (RetCode << m_MsgData_BitsPerByte) + hexbytevalue;
                }
            }
            return (RetCode);
        }

        /************/
        private int GetHexPairValue(byte[] DataBuffer, int Offset)
        {
            // Needs both characters inside the array, checked against the array length rather than
            // PcktDataLen. It returns 0..255, or -1 if either character is not hex; for example,
            // '3','c' gives 3 * 16 + 12 = 60.
            int HexCharLo = 0;
            int HexCharHi = 0;

            int NibbleValue = -1;		// Overflow value of -1...

            if (DataBuffer.Length >= (Offset + m_MsgData_HexPerByte))
            {
                // Get hi character value...
                HexCharHi = ConvertHexCharToValue(DataBuffer[Offset]);
                // Get lo character value...
                HexCharLo = ConvertHexCharToValue(DataBuffer[Offset + 1]);

                if ((HexCharLo != -1) && (HexCharHi != -1))
                {
                    NibbleValue = HexCharHi * m_HexPlaceValueHi + HexCharLo;
                }
            }
            return (NibbleValue);
        }

        /*****************/
        private int ConvertHexCharToValue(byte HexChar)
        {
            // Accepts both letter cases; any other byte yields -1.
            int NibbleValue = -1;			// Overflow value of -1...

            if ((HexChar >= m_HexNumMin) && (HexChar <= m_HexNumMax))
            {
                // Convert numerals...
                NibbleValue = (HexChar - m_HexNumMin);
            }
            else if ((HexChar >= m_HexAlpha1Min) && (HexChar <= m_HexAlpha1Max))
            {
                // Convert alphabetics (uppercase)...
                NibbleValue = (HexChar - m_HexAlpha1Min) + m_HexAlphaMinValue;
            }
            else if ((HexChar >= m_HexAlpha2Min) && (HexChar <= m_HexAlpha2Max))
            {
                // Convert alphabetics (lowercase)...
                NibbleValue = (HexChar - m_HexAlpha2Min) + m_HexAlphaMinValue;
            }
            return (NibbleValue);
        }

        /***********************/
        private bool PutValueHexPair(
            byte[] DataBuffer, int Offset, byte Value, bool Uppercase)
        {
            // Writes the high nibble's character first. It returns false without writing anything
            // if the two characters would not fit in the array.
            bool RetCode = false;

            if (DataBuffer.Length >= (Offset + m_MsgData_HexPerByte))
            {
                // Put High order hex char into packet
                DataBuffer[Offset] = ConvertNibbleToHexChar(
                                    (byte)((Value >> m_HexBitsPerNibble) & m_HexNibbleMask), Uppercase);
                // Put lo order character into packet
                DataBuffer[Offset + 1] = ConvertNibbleToHexChar(
                                        (byte)(Value & m_HexNibbleMask), Uppercase);
                RetCode = true;
            }
            return (RetCode);
        }

        /********************/
        private byte ConvertNibbleToHexChar(byte Nibble, bool Uppercase)
        {
            byte HexChar;

            // Masking first limits any input to 0..15; 12, for example, becomes 'C' or 'c'
            // depending on Uppercase.
            Nibble = (byte)(Nibble & m_HexNibbleMask);

            if (Nibble < m_HexAlphaMinValue)
                HexChar = (byte)(m_HexNumMin + Nibble);
            else if (Uppercase)
                HexChar = (byte)(m_HexAlpha1Min + (Nibble - m_HexAlphaMinValue));
            else
                HexChar = (byte)(m_HexAlpha2Min + (Nibble - m_HexAlphaMinValue));
            return HexChar;
        }
        #endregion


        #region RS485 Packetizer Object
        // RS485 PACKETIZER OBJECT DEFINITION...
        private class RS485Packet
        {
            // RS485 packet fields...
            #region private_const
            // Useful ASCII characters...
            private const byte m_ASCII_SOH = 0x01;			// Start of Header...
            private const byte m_ASCII_ACK = 0x06;			// Acknowlegdment...
            private const byte m_ASCII_LF = 0x0a;			// Line Feed...
            private const byte m_ASCII_CR = 0x0d;			// Carriage Return...
            /// <summary>
            /// SOH, ACK and NAK share their values with the three packet types, so a received
            /// frame's start byte also serves as its message type byte.
            /// </summary>
            private const byte m_ASCII_NAK = 0x15;			// Negative Acknowledgment...

            // Message Data bytes constants...
            private const byte m_MsgDataByteSetBit = 0x40;	// Set bits in the message data bytes...
            /// <summary>
            /// EncodeDataByte keeps six bits and sets 0x40, so every encoded byte falls in
            /// 0x40..0x7F and never equals a start or terminator character. For example, 5 encodes
            /// as 0x45 and 63 as 0x7F.
            /// </summary>
            private const int m_MsgDataByteDataMask = 0x3f;	// Mask in message data bytes to get 6 data bits...

            // Message Checksum Encoded...
            private const int m_MsgChecksumEncLength = 3;	// Length of encoded checksum (3 encoded bytes)...
            private const int m_MsgChecksumEnc1Off = 0;		// Index   0: Encoded checksum byte 1 (Lo order 6 bits of lo order checksum byte)...
            private const int m_MsgChecksumEnc2Off = 1;		// Index   1: Encoded checksum byte 2 (Hi order 2 bits of lo order checksum byte + Lo order 4 bits hi order checksum byte)...
            private const int m_MsgChecksumEnc3Off = 2;		// Index   2: Encoded checksum byte 3 (Hi order 4 bits of hi order checksum byte)...

            // Message Checksum Decoded...
            private const int m_MsgChecksumLength = 2;		// Length of decoded checksum (2 checksum bytes)...
            private const int m_MsgChecksum1Off = 0;		// Index 0: Lo order checksum byte...
            private const int m_MsgChecksum2Off = 1;		// Index 1: Hi order checksum byte...

            // Checksum calculation...
            // The checksum is calculated modulo 0xff (255) and the final check bytes are the
            // result subtracted from 0xff (255)...

            private const ushort m_MsgChecksumCheckValue = 0X0000;	// Check value for sync...
            private const int m_MsgChecksumModulus = 0x00ff;		// Modulus for overflow...
            private const int m_MsgChecksumByteMask = 0x00ff;		// Mask to extract checksum byte values...

            // Decoding the encoded checksums...
            private const int m_MsgChecksumByteLength = m_MsgChecksumLength;
            private const int m_MsgChecksum1Pos = 0;
            /// <summary>
            /// Inside the ushort, the low sum occupies bits 0-7 and the high sum bits 8-15.
            /// </summary>
            private const int m_MsgChecksum2Pos = 8;

            // Checksums...
            private const ushort m_MsgChecksumInitValue = 0;	// Calculate checksum as such...

            // Encoded Checksum 1...
            private const int m_MsgEnc1Chk1Mask = 0x3f;		// Mask to isolate bits to encode...
            private const int m_MsgEnc1Chk1Pos = 0;			// Bit positions for byte shifting...
            private const int m_MsgEnc1Chk1EncPos = 0;

            // Encoded Checksum 2...
            private const int m_MsgEnc2Chk1Mask = 0xc0;		// Masks / Positions for Encoded Checksum 2
            private const int m_MsgEnc2Chk1Pos = 6;
            private const int m_MsgEnc2Chk1EncPos = 0;
            private const int m_MsgEnc2Chk2Mask = 0x0f;
            private const int m_MsgEnc2Chk2Pos = 0;
            private const int m_MsgEnc2Chk2EncPos = 2;

            // Encoded Checksum 3...
            private const int m_MsgEnc3Chk2Mask = 0xf0;		// Masks / Positions for Encoded Checksum 3
            private const int m_MsgEnc3Chk2Pos = 4;
            private const int m_MsgEnc3Chk2EncPos = 0;

            // Message Header
            private const int m_MsgHeaderLength = 4;		// Length of message header...
            private const int m_MsgHdrMsgTypeOff = 0;		// Index 0: Message type...
            private const int m_MsgHdrDestAddrOff = 1;		// Index 1: Destination address...
            private const int m_MsgHdrSrcAddrOff = 2;		// Index 2: Source address...
            private const int m_MsgHdrMsgNumOff = 3;		// Index 3: Message number...

            // Wrapper Size...
            private const int m_MsgWrapperSize = 7;

            // Buffer sizes: packet data plus the message wrapper...
            private const int m_InputPcktSize = 128;		// Size of input packet...
            private const int m_OutputPcktSize = 128;		// Size of output packet...
            /// <summary>
            /// Each serial buffer holds 128 data bytes plus the wrapper. A frame whose data would
            /// exceed the 128-byte packet fails ExtendPcktDataLen in WaitPacket.
            /// </summary>
            private const int m_InputBufSize = (m_InputPcktSize + m_MsgWrapperSize);
            private const int m_OutputBufSize = (m_OutputPcktSize + m_MsgWrapperSize);
            #endregion

            #region private_var
            // Objects needed...
            private RS485Serial m_RS485Serial;			// RS485 serial communications object...

            // Data buffers...
            public Packet InputPckt;			// Packetized input...
            /// <summary>
            /// OutputPckt keeps its message number between transactions, and only NextMsgNum
            /// changes it. Every WaitPacket overwrites InputPckt.
            /// </summary>
            public Packet OutputPckt;			// Packetized output...
            #endregion

            /// <summary>
            /// The port is not opened here. OpenRS485Port has to come first; until then SendPacket
            /// and WaitPacket return false.
            /// </summary>
            public RS485Packet()
            {
                m_RS485Serial = new RS485Serial(m_InputBufSize, m_OutputBufSize);
                InputPckt = new Packet(m_InputPcktSize);
                OutputPckt = new Packet(m_OutputPcktSize);
            }

            #region public_func
            /**********************************/
            public bool OpenRS485Port(string ComPortString)
            {
                bool RetCode = m_RS485Serial.OpenSerialPort(ComPortString);
                return (RetCode);
            }

            /***********************/
            public void CloseRS485Port()
            {
                m_RS485Serial.CloseSerialPort();
            }

            /***********************/
            public bool SendPacket()
            {
                // Frames OutputPckt into the serial output buffer as the header, the data and then
                // a checksum over both, and writes the frame followed by CR. It returns false if
                // any part does not fit or no port is open.
                bool RetCode = false;

                m_RS485Serial.OutputBuf.ClearSerMsg();
                if (WriteHeader(ref OutputPckt, ref m_RS485Serial.OutputBuf,
                        m_RS485Serial.OutputBuf.SerMsgLen))
                {

                    if (WriteDataBytes(ref OutputPckt, ref m_RS485Serial.OutputBuf,
                            m_RS485Serial.OutputBuf.SerMsgLen))
                    {

                        // The checksum covers every byte written so far, including the raw message
                        // type byte.
                        ushort chksum = InitializeChecksum();
                        chksum = IterateChecksum(m_RS485Serial.OutputBuf.SerMsgBuf, 0,
                            m_RS485Serial.OutputBuf.SerMsgLen, chksum);
                        chksum = FinalizeChecksum(chksum);

                        if (WriteChecksum(chksum, ref m_RS485Serial.OutputBuf,
                            m_RS485Serial.OutputBuf.SerMsgLen))
                        {

                            if (m_RS485Serial.SendMessage())
                            {
                                RetCode = true;
                            }
                        }
                    }
                }
                return (RetCode);
            }

            /****************/
            public bool WaitPacket()
            {
                // Reads one frame and validates it: the frame must hold at least 7 bytes, its
                // three encoded check bytes are decoded in place into two raw ones, and the
                // running checksum over the whole frame must come out 0. Only then are the header
                // and data copied into InputPckt. Any failure, including a timeout, returns false.
                bool RetCode = false;

                InputPckt.ClearPcktData();
                if (m_RS485Serial.WaitMessage())
                {
                    if (m_RS485Serial.InputBuf.SerMsgLen >= m_MsgWrapperSize)
                    {
                        // if the checksum is OK and it doesn't fail, go on
                        if (DecodeChecksum(ref m_RS485Serial.InputBuf,
                            (m_RS485Serial.InputBuf.SerMsgLen - m_MsgChecksumEncLength)))
                        {
                            ushort chksum = InitializeChecksum();
                            chksum = IterateChecksum(m_RS485Serial.InputBuf.SerMsgBuf, 0,
                                    m_RS485Serial.InputBuf.SerMsgLen, chksum);

                            if (chksum == m_MsgChecksumCheckValue)
                            {
                                if (ReadHeader(ref m_RS485Serial.InputBuf, ref InputPckt, 0))
                                {
                                    if (ReadDataBytes(ref m_RS485Serial.InputBuf, ref InputPckt,
                                        m_MsgHeaderLength,
                                        (m_RS485Serial.InputBuf.SerMsgLen - (m_MsgHeaderLength + m_MsgChecksumLength))))
                                    {
                                        RetCode = true;
                                    }
                                }
                            }
                        }
                    }
                }
                return (RetCode);
            }
            #endregion

            #region private_func
            /**************/
            private bool WriteHeader(
                                ref Packet MsgPacket, ref RS485Serial.SerBuffer MsgBuffer,
                                int MsgBufOffset)
            {
                // The message type byte is stored raw, and the other three header fields are
                // stored as encoded 6-bit bytes.
                bool status = false;

                if (MsgBuffer.SerMsgBuf != null)
                {
                    if (MsgBufOffset >= 0)
                    {
                        if (MsgBuffer.ExtendSerMsgLen(MsgBufOffset + m_MsgHeaderLength))
                        {
                            status = true;
                            MsgBuffer.SerMsgBuf[MsgBufOffset + m_MsgHdrMsgTypeOff] = (byte)MsgPacket.MsgType;
                            MsgBuffer.SerMsgBuf[MsgBufOffset + m_MsgHdrDestAddrOff] =
                                                MsgPacket.EncodeDataByte(MsgPacket.DestAddr);
                            MsgBuffer.SerMsgBuf[MsgBufOffset + m_MsgHdrSrcAddrOff] =
                                                MsgPacket.EncodeDataByte(MsgPacket.SrcAddr);
                            MsgBuffer.SerMsgBuf[MsgBufOffset + m_MsgHdrMsgNumOff] =
                                                MsgPacket.EncodeDataByte(MsgPacket.MsgNum);
                        }
                    }
                }
                return (status);
            }

            /******************/
            private bool WriteDataBytes(
                                ref Packet MsgPacket, ref RS485Serial.SerBuffer MsgBuffer,
                                int MsgBufOffset)
            {
                // Copies PcktDataLen bytes unchanged after the header; the message builders have
                // already encoded them or turned them into hex text.
                bool status = false;

                if (MsgPacket.PcktData != null)
                {
                    if (MsgBuffer.SerMsgBuf != null)
                    {
                        if (MsgBufOffset >= 0)
                        {
                            int DataLength = MsgPacket.PcktDataLen;
                            if (DataLength >= 0)
                            {
                                if (MsgPacket.PcktData.Length >= DataLength)
                                {
                                    if (MsgBuffer.ExtendSerMsgLen(MsgBufOffset + DataLength))
                                    {
                                        status = true;
                                        for (int i = 0; i < DataLength; i++)
                                            MsgBuffer.SerMsgBuf[i + MsgBufOffset] = MsgPacket.PcktData[i];
                                    }
                                }
                            }
                        }
                    }
                }
                return (status);
            }

            /*************/
            private bool ReadHeader(
                            ref RS485Serial.SerBuffer MsgBuffer, ref Packet MsgPacket,
                            int MsgBufOffset)
            {
                // Decoded addresses and message numbers fall in 0..63, and the type byte is the
                // frame's start character. The catch turns any value the setters reject into
                // false.
                bool status = false;

                if (MsgBuffer.SerMsgBuf != null)
                {
                    if (MsgBufOffset >= 0)
                    {
                        if (MsgBuffer.SerMsgBuf.Length >= (MsgBufOffset + m_MsgHeaderLength))
                        {
                            status = true;
                            try
                            {
                                MsgPacket.MsgType = MsgBuffer.SerMsgBuf[MsgBufOffset + m_MsgHdrMsgTypeOff];
                                MsgPacket.DestAddr =
                                            MsgPacket.DecodeDataByte(MsgBuffer.SerMsgBuf[MsgBufOffset + m_MsgHdrDestAddrOff]);
                                MsgPacket.SrcAddr =
                                            MsgPacket.DecodeDataByte(MsgBuffer.SerMsgBuf[MsgBufOffset + m_MsgHdrSrcAddrOff]);
                                MsgPacket.MsgNum =
                                            MsgPacket.DecodeDataByte(MsgBuffer.SerMsgBuf[MsgBufOffset + m_MsgHdrMsgNumOff]);
                            }
                            catch (ArgumentException)
                            {
                                status = false;
                            }
                        }
                    }
                }
                return (status);
            }

            /*******************/
            private bool ReadDataBytes(
                                    ref RS485Serial.SerBuffer MsgBuffer, ref Packet MsgPacket,
                                    int MsgBufOffset, int DataLength)
            {
                // Reads DataLength bytes from MsgBufOffset and sets PcktDataLen to match, because
                // InputPckt was cleared before the wait began.
                bool status = false;

                if (MsgBuffer.SerMsgBuf != null)
                {
                    if (MsgPacket.PcktData != null)
                    {
                        if (MsgBufOffset >= 0)
                        {
                            if (DataLength >= 0)
                            {
                                if (MsgBuffer.SerMsgBuf.Length >= (MsgBufOffset + DataLength))
                                {
                                    if (MsgPacket.ExtendPcktDataLen(DataLength))
                                    {
                                        status = true;
                                        for (int i = 0; i < DataLength; i++)
                                            MsgPacket.PcktData[i] = MsgBuffer.SerMsgBuf[i + MsgBufOffset];
                                    }
                                }
                            }
                        }
                    }
                }
                return (status);
            }

            /********************************/
            private ushort InitializeChecksum()
            {
                ushort chksum = m_MsgChecksumInitValue;
                return (chksum);
            }

            /******************************/
            private ushort IterateChecksum(byte[] DataBuffer, int Offset, int Length,
                ushort PrevChecksum)
            {
                // Keeps two running sums modulo 255: each byte adds to the low sum, and each new
                // low sum adds to the high sum. PrevChecksum carries both sums between calls.
                // Example: bytes 0x01 and 0x41 give a low sum of 1 then 66, and a high sum of 1
                // then 67. Out-of-range arguments return PrevChecksum unchanged.
                ushort Checksum = PrevChecksum;
                if (DataBuffer != null)
                {
                    if ((Offset >= 0) && (Length >= 0))
                    {
                        if (DataBuffer.Length >= (Offset + Length))
                        {
                            int ChksumByteLo = Checksum & m_MsgChecksumByteMask;
                            int ChksumByteHi = (Checksum >> m_MsgChecksum2Pos) & m_MsgChecksumByteMask;
                            for (int CharIndex = 0; CharIndex < Length; CharIndex++)
                            {
                                ChksumByteLo = (ChksumByteLo + DataBuffer[Offset + CharIndex]) % m_MsgChecksumModulus;
                                ChksumByteHi = (ChksumByteHi + ChksumByteLo) % m_MsgChecksumModulus;
                            }
                            Checksum = (ushort)((ChksumByteLo & m_MsgChecksumByteMask) |
                                        ((ChksumByteHi & m_MsgChecksumByteMask) << m_MsgChecksum2Pos)
                                       );
                        }
                    }
                }
                return (Checksum);
            }

            /******************************/
            private ushort FinalizeChecksum(ushort PrevChecksum)
            {
                // In the hex calculations, m_MsgChecksumModulus is always 0xff, which makes
                // debugging easier...
                int ChksumLo = (PrevChecksum & m_MsgChecksumByteMask);
                // Chooses two check bytes that bring both sums to 0 modulo 255 once they are
                // appended. Continuing the example, low 66 and high 67 give LoChkNeg = 255 - 133 =
                // 122 and HiChkNeg = 255 - 188 = 67. Adding 122 and then 67 to the sums leaves low
                // 0 and high 0.
                int ChksumHi = ((PrevChecksum >> m_MsgChecksum2Pos) & m_MsgChecksumByteMask);
                int LoChkNeg = m_MsgChecksumModulus - ((ChksumLo + ChksumHi) % m_MsgChecksumModulus);
                int HiChkNeg = m_MsgChecksumModulus - ((ChksumLo + LoChkNeg) % m_MsgChecksumModulus);
                ushort NewChecksum = (ushort)(
                                     (LoChkNeg & m_MsgChecksumByteMask) |
                                     ((HiChkNeg & m_MsgChecksumByteMask) << m_MsgChecksum2Pos)
                                   );
                return (NewChecksum);
            }

            /********************/
            private bool WriteChecksum(ushort Checksum,
                                        ref RS485Serial.SerBuffer MsgBuffer, int Offset)
            {
                bool RetStat = false;

                if (MsgBuffer.SerMsgBuf != null)
                {
                    if (Offset >= 0)
                    {
                        // Reserves the encoded check length, three bytes.
                        if (MsgBuffer.ExtendSerMsgLen(Offset + m_MsgChecksumEncLength))
                        {
                            RetStat = true;
                            // Spreads 16 bits over three 6-bit encoded bytes: the low 6 bits of
                            // the low byte; then its top 2 bits combined with the high byte's low
                            // 4 bits shifted up by 2; then the high byte's top 4 bits. Example:
                            // check bytes 0x7A and 0x43 give 0x3A, 0x0D and 0x04, sent as 0x7A,
                            // 0x4D and 0x44.
                            int ChkLo = (Checksum & m_MsgChecksumByteMask);
                            int ChkHi = ((Checksum >> m_MsgChecksum2Pos) & m_MsgChecksumByteMask);

                            MsgBuffer.SerMsgBuf[Offset + m_MsgChecksumEnc1Off] =
                                            OutputPckt.EncodeDataByte(ChkLo & m_MsgEnc1Chk1Mask);
                            MsgBuffer.SerMsgBuf[Offset + m_MsgChecksumEnc2Off] =
                                            OutputPckt.EncodeDataByte(
                                                ((ChkLo & m_MsgEnc2Chk1Mask) >> m_MsgEnc2Chk1Pos) | ((ChkHi & m_MsgEnc2Chk2Mask) << m_MsgEnc2Chk2EncPos)
                                            );
                            MsgBuffer.SerMsgBuf[Offset + m_MsgChecksumEnc3Off] =
                                            OutputPckt.EncodeDataByte(
                                                (ChkHi & m_MsgEnc3Chk2Mask) >> m_MsgEnc3Chk2Pos
                                            );
                        }
                    }
                }
                return (RetStat);
            }

            /*********************/
            private bool DecodeChecksum(ref RS485Serial.SerBuffer MsgBuffer, int Offset)
            {
                // no new memory is allocated, only existing memory is decoded...
                bool RetStat = false;

                if (MsgBuffer.SerMsgBuf != null)
                {
                    if (Offset >= 0)
                    {
                        if (MsgBuffer.SerMsgBuf.Length >= ((Offset) + m_MsgChecksumLength))
                        {
                            RetStat = true;
                            // Reverses WriteChecksum. The low byte is b1 | b2 << 6, which keeps
                            // b2's low 2 bits in bits 6-7 after the byte cast; the high byte is b2
                            // >> 2 | b3 << 4. Example: 0x7A, 0x4D, 0x44 decode to 0x37A, cast to
                            // 0x7A, and to 3 | 0x40 = 0x43.
                            int ChkLo = InputPckt.DecodeDataByte(MsgBuffer.SerMsgBuf[Offset + m_MsgChecksumEnc1Off]);
                            ChkLo |= InputPckt.DecodeDataByte(MsgBuffer.SerMsgBuf[Offset + m_MsgChecksumEnc2Off]) << m_MsgEnc2Chk1Pos;
                            int ChkHi = InputPckt.DecodeDataByte(MsgBuffer.SerMsgBuf[Offset + m_MsgChecksumEnc2Off]) >> m_MsgEnc2Chk2EncPos;
                            ChkHi |= InputPckt.DecodeDataByte(MsgBuffer.SerMsgBuf[Offset + m_MsgChecksumEnc3Off]) << m_MsgEnc3Chk2Pos;
                            // The raw bytes overwrite the first two encoded positions and the
                            // length shrinks by one, so the frame now ends with the check bytes
                            // IterateChecksum expects.
                            MsgBuffer.SerMsgBuf[Offset + m_MsgChecksum1Off] = (byte)ChkLo;
                            MsgBuffer.SerMsgBuf[Offset + m_MsgChecksum2Off] = (byte)ChkHi;
                            MsgBuffer.SerMsgLen = Offset + m_MsgChecksumLength;
                        }
                    }
                }
                return (RetStat);
            }
            #endregion


            #region Packet Object
            // PACKET OBJECT (Global) DEFINITION...
            // Packet includes only portions of an RS-485 message and not the RS-485 message specific
            // parts (i.e. STX can message termination characters), hence the global name...
            public class Packet
            {
                #region public_const
                // Packet field ranges...
                public const int MsgTypeCmd = 0x01;				// Command message...
                public const int MsgTypeAck = 0x06;				// Acknowledge message...
                public const int MsgTypeNak = 0x15;				// Nak message (various causes)...
                #endregion

                #region private_const
                /// <summary>
                /// Addresses and message numbers are limited to 0..63 because each one travels as a
                /// single 6-bit encoded byte. The setters throw ArgumentException outside that
                /// range.
                /// </summary>
                private const int m_DestAddrMax = 63;			// Maximum Destination Address...
                private const int m_DestAddrMin = 0;			// Minimum Destination Address...
                private const int m_SrcAddrMax = 63;			// Maximum Source Address...
                private const int m_SrcAddrMin = 0;				// Minimum Source Address...
                private const int m_MsgNumMax = 63;				// Maximum message number...
                private const int m_MsgNumMin = 0;				// Minimum message number...

                // Message type characters...
                private const byte m_MsgTypeCmd = 0x01;			// Message type Command...
                private const byte m_MsgTypeAck = 0x06;			// Message type Ack...
                private const byte m_MsgTypeNak = 0x15;			// Message type NAK...
                #endregion

                #region private_var
                /// <summary>
                /// Holds the candidate number during NextMsgNum so it can wrap before the
                /// range-checked MsgNum setter sees it.
                /// </summary>
                int m_NextMsgNum;			// Working variable for the message number...
                #endregion


                // ********************
                // MEMBER VARIABLES...
                // ********************
                private byte _MsgType;
                public int MsgType			// Message type (Command, Ack, Nak, etc)...
                {
                    get { return _MsgType; }
                    set
                    {
                        if (!IsValidMsgType((byte)value))
                            throw new ArgumentException("Parameter out of range", "MsgType");
                        else
                            _MsgType = (byte)value;
                    }
                }

                private byte _DestAddr;
                public int DestAddr			// Destination Address...
                {
                    get { return _DestAddr; }
                    set
                    {
                        if ((value > m_DestAddrMax) || (value < m_DestAddrMin))
                            throw new ArgumentException("Parameter out of range", "DestAddr");
                        else
                            _DestAddr = (byte)value;
                    }
                }

                private byte _SrcAddr;
                public int SrcAddr			// Source Address...
                {
                    get { return _SrcAddr; }
                    set
                    {
                        if ((value > m_SrcAddrMax) || (value < m_SrcAddrMin))
                            throw new ArgumentException("Parameter out of range", "SrcAddr");
                        else
                            _SrcAddr = (byte)value;
                    }
                }


                private byte _MsgNum;
                public int MsgNum			// Message number...
                {
                    get { return _MsgNum; }
                    set
                    {
                        if ((value > m_MsgNumMax) || (value < m_MsgNumMin))
                            throw new ArgumentException("Parameter out of range", "MsgNum");
                        else
                            _MsgNum = (byte)value;
                    }
                }


                private int _PcktDataLen;
                public int PcktDataLen		// Length of the packet data portion...
                {
                    get { return _PcktDataLen; }
                    set
                    {
                        if ((PcktData == null) || (value > PcktData.Length) || (value < 0))
                            throw new ArgumentException("Parameter out of range", "PcktDataLen");
                        else
                            _PcktDataLen = value;
                    }
                }


                /// <summary>
                /// A fixed-size buffer. Only the first PcktDataLen bytes belong to the packet, and
                /// ClearPcktData does not zero the rest.
                /// </summary>
                public byte[] PcktData;		// Packet data portion...

                // Arrays needed...
                private byte[] m_MsgTypeChars = { m_MsgTypeCmd, m_MsgTypeAck, m_MsgTypeNak };

                // **************
                // CONSTRUCTOR...
                // **************
                public Packet(int PcktDataSize)
                {
                    // Allocate data buffer and initialize stuff...
                    PcktData = new byte[PcktDataSize];
                    // Message numbering starts at 0 for each new Packet.
                    PcktDataLen = 0;
                    MsgNum = m_MsgNumMin;
                }


                // ***************
                // PUBLIC METHODS
                // ***************
                public void NextMsgNum()
                {
                    // Counts from 0 to 63 and wraps, so 63 becomes 0. A reply is therefore matched
                    // against a number that is reused every 64 commands.
                    m_NextMsgNum = MsgNum;
                    m_NextMsgNum++;
                    if (m_NextMsgNum > m_MsgNumMax) m_NextMsgNum = m_MsgNumMin;
                    MsgNum = m_NextMsgNum;
                }

                public void ClearPcktData()
                {
                    // Only the length is reset. The builders then rely on ExtendPcktDataLen to set
                    // the new length.
                    PcktDataLen = 0;
                }

                /// <summary>
                /// Grows the length up to Length but never shrinks it. A negative length or one
                /// beyond the buffer returns false with no change.
                /// </summary>
                public bool ExtendPcktDataLen(int Length)
                {
                    bool RetStat = false;

                    if (PcktData != null)
                    {
                        if ((Length >= 0) && (Length <= PcktData.Length))
                        {
                            RetStat = true;
                            if (PcktDataLen < Length) PcktDataLen = Length;
                        }
                    }
                    return (RetStat);
                }

                /// <summary>
                /// Bits above the lowest six are dropped, so 64 encodes the same as 0, as 0x40.
                /// </summary>
                public byte EncodeDataByte(int DataValue)
                {
                    byte MsgDataByte = (byte)(DataValue & m_MsgDataByteDataMask);
                    MsgDataByte |= m_MsgDataByteSetBit;
                    return (MsgDataByte);
                }

                /// <summary>
                /// Strips the 0x40 marker and any bit above the sixth; 0x45, for example, gives 5.
                /// </summary>
                public int DecodeDataByte(byte DataByte)
                {
                    int DataValue = DataByte & m_MsgDataByteDataMask;
                    return (DataValue);
                }

                // ****************
                // PRIVATE METHODS
                // ****************
                private bool IsValidMsgType(byte Character)
                {
                    // A linear search over the three accepted type bytes.
                    bool RetStat = false;
                    for (int i = 0; i < m_MsgTypeChars.Length; i++)
                    {
                        if (Character == m_MsgTypeChars[i])
                        {
                            RetStat = true;
                            break;
                        }
                    }
                    return (RetStat);
                }
            }
            #endregion

            #region RS485 Serial Object
            // RS485 SERIAL OBJECT DEFINITION...
            private class RS485Serial
            {
                #region private_const
                // Objects needed...
                private const byte m_MsgTerm1 = m_ASCII_CR;
                private const byte m_MsgTerm2 = m_ASCII_LF;

                // Defaults for serial port settings...
                private const int m_BaudRateDef = 38400;
                private const System.IO.Ports.Parity m_ParityDef = System.IO.Ports.Parity.None;
                private const int m_DataBitsDef = 8;
                private const System.IO.Ports.StopBits m_StopBitsDef = System.IO.Ports.StopBits.One;
                private const System.IO.Ports.Handshake m_HandshakeDef = System.IO.Ports.Handshake.None;
                /// <summary>
                /// ReadTimeout applies to each ReadByte call, so WaitMessage gives up only after
                /// 3000 ms pass with no byte at all, not 3000 ms in total.
                /// </summary>
                private const int m_ReadTimeoutDef = 3000;
                private const int m_WriteTimeoutDef = 1000;
                #endregion

                #region private_var
                /// <summary>
                /// Null until OpenSerialPort runs; every open replaces it with a new SerialPort.
                /// </summary>
                private SerialPort m_ComPort;
                #endregion

                // Arrays needed...
                private byte[] m_MsgStartChars = { m_ASCII_SOH, m_ASCII_ACK, m_ASCII_NAK };
                /// <summary>
                /// Only CR ends a frame, both when writing in SendMessage and when reading in
                /// IsTermCharacter.
                /// </summary>
                private byte[] m_MsgTermination = { m_MsgTerm1 };
                /// <summary>
                /// The encoding affects only SerialPort's string and char methods, and this class
                /// reads and writes bytes only.
                /// </summary>
                private readonly Encoding m_EncodingDef = Encoding.UTF8;

                #region public_var
                /// <summary>
                /// InputBuf is refilled by each WaitMessage, and OutputBuf is rebuilt by each
                /// SendPacket.
                /// </summary>
                public SerBuffer InputBuf;			// Input data buffer structure...
                public SerBuffer OutputBuf;			// Output data buffer structure...
                #endregion

                // **************
                // CONSTRUCTOR...
                // **************
                public RS485Serial(int InputBufSize, int OutputBufSize)
                {
                    // The actual serial port is assigned elsewhere...
                    m_ComPort = null;

                    // Input/Output buffers...
                    // Allocate memory and intialize...
                    InputBuf = new SerBuffer(InputBufSize);
                    // The buffer sizes passed in are the packet size plus the 7-byte wrapper.
                    OutputBuf = new SerBuffer(OutputBufSize);
                }

                // Destructor...
                ~RS485Serial()
                {
                    // Runs only at garbage collection. ScanTags and GetTagData close the port
                    // themselves after each transaction.
                    if (m_ComPort != null)
                    {
                        if (m_ComPort.IsOpen)
                        {
                            m_ComPort.Close();
                        }
                        m_ComPort.Dispose();
                    }
                }

                // ***************
                // PUBLIC METHODS
                // ***************
                #region public_func
                /***************************************************/
                public bool OpenSerialPort(string ComPortString)
                {
                    // Closes any earlier port that is still open and creates a new SerialPort for
                    // the given name, so each transaction opens the port afresh.
                    bool RetStat = false;

                    // delete any ports that may have existed
                    if (m_ComPort != null)
                        if (m_ComPort.IsOpen)
                            m_ComPort.Close();
                    m_ComPort = null;

                    // create a new port and initialize
                    m_ComPort = new SerialPort(ComPortString, m_BaudRateDef, m_ParityDef, m_DataBitsDef, m_StopBitsDef);

                    if (m_ComPort != null)
                    {
                        RetStat = true;
                        // These settings are applied before Open, so the port opens with them
                        // already in place.
                        m_ComPort.Handshake = m_HandshakeDef;
                        m_ComPort.Encoding = m_EncodingDef;
                        m_ComPort.ReadTimeout = m_ReadTimeoutDef;
                        m_ComPort.WriteTimeout = m_WriteTimeoutDef;
                        // SerialPort.Open throws if the port is missing or busy. That is a
                        // failed open, so ScanTags and GetTagData return MsgStat_CannotOpenPort.
                        try
                        {
                            m_ComPort.Open();
                        }
                        catch (Exception)
                        {
                            RetStat = false;
                        }
                    }
                    return (RetStat);

                }

                /************************/
                public void CloseSerialPort()
                {
                    // The SerialPort object stays assigned, and the next OpenSerialPort replaces
                    // it.
                    if (m_ComPort != null)
                        if (m_ComPort.IsOpen)
                            m_ComPort.Close();
                }

                /***********************/
                public bool SendMessage()
                {
                    // Writes SerMsgLen bytes and then one CR. It returns false only when no port
                    // is open.
                    bool RetStat = false;

                    if (m_ComPort != null)
                    {
                        if (m_ComPort.IsOpen)
                        {
                            m_ComPort.Write(OutputBuf.SerMsgBuf, 0, OutputBuf.SerMsgLen);
                            m_ComPort.Write(m_MsgTermination, 0, m_MsgTermination.Length);
                            RetStat = true;
                        }
                    }

                    return (RetStat);
                }

                /***************/
                public bool WaitMessage()
                {
                    // intialize no message received and clear buffer...
                    InputBuf.ClearSerMsg();

                    // fill buffer w/chars. read in from port, w/timeout
                    int c;
                    // Collects one frame into InputBuf. Bytes before a start character are
                    // skipped, a start character restarts the frame at index 0 and is kept, and CR
                    // ends the frame without being stored. The method returns true with SerMsgLen
                    // set, or false once a read times out.
                    bool ReceivedMsgFlag = false;
                    if (m_ComPort != null)
                    {
                        if (m_ComPort.IsOpen)
                        {
                            bool TimeoutFlag = false;
                            bool PktInProcess = false;
                            int SerBufIndex = 0;
                            do
                            {
                                // read character from serial port (may timeout, if so
                                // set TimeoutFlag)
                                c = -1;
                                try
                                {
                                    c = m_ComPort.ReadByte();
                                }
                                catch (TimeoutException)
                                {
                                    TimeoutFlag = true;
                                }

                                // exit if no data present (c = -1)
                                if ((c != -1) && (!TimeoutFlag))
                                {

                                    // If its not start then
                                    //	(1) ignore (wait for start)
                                    //	or
                                    //	(2) if this is a valid termination character
                                    //			set len to size of buffer
                                    if (IsStartCharacter((byte)c))
                                    {
                                        // A start byte in mid-frame discards everything collected
                                        // so far and begins again; encoded bytes and hex text
                                        // never take start-character values.
                                        SerBufIndex = 0;
                                        PktInProcess = true;
                                    }
                                    else
                                    {
                                        if (PktInProcess)
                                        {
                                            if (IsTermCharacter((byte)c))
                                            {
                                                // SerBufIndex counts the stored bytes, start byte
                                                // included, so a start byte, 11 more bytes and then
                                                // CR give SerMsgLen 12.
                                                InputBuf.SerMsgLen = SerBufIndex;    // Now proper packet len...
                                                ReceivedMsgFlag = true;
                                                PktInProcess = false;
                                            }
                                        }
                                    }

                                    // if this is a valid character, start getting it...
                                    if (PktInProcess)
                                    {
                                        if (InputBuf.SerMsgBuf.Length > SerBufIndex)
                                        {
                                            InputBuf.SerMsgBuf[SerBufIndex] = (byte)c;
                                            SerBufIndex++;
                                        }
                                        else
                                        {
                                            // A frame longer than the buffer is dropped, and the
                                            // loop waits for the next start byte.
                                            PktInProcess = false;
                                            SerBufIndex = 0;
                                        }
                                    }
                                }
                            } while (!ReceivedMsgFlag && !TimeoutFlag);
                        }
                    }
                    return (ReceivedMsgFlag);
                }
                #endregion

                // ****************
                // PRIVATE METHODS
                // ****************
                private bool IsStartCharacter(byte Character)
                {
                    // A linear search over the three start bytes.
                    bool RetStat = false;
                    for (int i = 0; i < m_MsgStartChars.Length; i++)
                    {
                        if (Character == m_MsgStartChars[i])
                        {
                            RetStat = true;
                            break;
                        }
                    }
                    return (RetStat);
                }

                private bool IsTermCharacter(byte Character)
                {
                    // LF is not a terminator: outside a frame it is skipped, and inside a frame it
                    // is stored as data.
                    bool RetStat = false;
                    if (Character == m_MsgTerm1) RetStat = true;
                    return (RetStat);
                }



                // RS485 SERIAL BUFFER OBJECT (NESTED CLASS) DEFINITION...
                public class SerBuffer
                {
                    /// <summary>
                    /// The number of valid bytes in SerMsgBuf. The setter throws ArgumentException
                    /// outside 0 to the buffer length.
                    /// </summary>
                    private int _SerMsgLen;
                    public int SerMsgLen			// Length of data in serial message buffer...
                    {
                        get { return _SerMsgLen; }
                        set
                        {
                            if ((SerMsgBuf == null) || (value > SerMsgBuf.Length) || (value < 0))
                                throw new ArgumentException("Parameter out of range", "SerMsgLen");
                            else
                                _SerMsgLen = value;
                        }
                    }

                    public byte[] SerMsgBuf;		// Serial message buffer...

                    // **************
                    // CONSTRUCTOR...
                    // **************
                    public SerBuffer(int SerBufferSize)
                    {
                        SerMsgBuf = new byte[SerBufferSize];
                        SerMsgLen = 0;
                    }

                    // ***************
                    // PUBLIC METHODS
                    // ***************
                    public void ClearSerMsg()
                    {
                        SerMsgLen = 0;
                    }

                    /// <summary>
                    /// Grow-only. The frame writers call it with offset plus field length, so the
                    /// length follows the furthest byte written, and it returns false when that
                    /// would pass the buffer's end.
                    /// </summary>
                    public bool ExtendSerMsgLen(int Length)
                    {
                        bool RetStat = false;
                        if (SerMsgBuf != null)
                        {
                            if ((Length >= 0) && (Length <= SerMsgBuf.Length))
                            {
                                RetStat = true;
                                if (SerMsgLen < Length) SerMsgLen = Length;
                            }
                        }
                        return (RetStat);
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
