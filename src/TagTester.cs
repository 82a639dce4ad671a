/*
 * Runs an RFID health test on one piece of apparel over RS485 and reports progress, messages and
 * the end of the run through events. A run first scans the antennas in turn with a mask on tag
 * type and apparel type, pools the IDs by their position-masked value, and picks a dominant ID
 * once it is seen often enough and clearly more than any rival. It then checks tag data where
 * configured, applies compensation rules, and rescans each missing position with a full-ID mask
 * until health reaches 100 or a stop or timeout flag ends the run. Those flags are guarded by an
 * Interlocked spin lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

using System.Runtime.CompilerServices;

namespace TagHealthTester
{
    /// <summary>
    /// One instance keeps the apparel configuration table and the state of the current run in
    /// fields. TestApparel clears that state at its start, and the helper methods below read and
    /// update it in place, so two runs on the same instance at once would share it.
    /// </summary>
    class TagTester
    {
        // Tag IDs
        private const int m_TagID_BitsPerByte = 8;
        /// <summary>
        /// The ID is 8 bytes with the tag position in byte 7. m_TagIDMask assumes this layout, so
        /// changing an offset or the length means updating it too.
        /// </summary>
        private const int m_TagIDOffset = 0;
        /// <summary>
        /// The offset and length constants only index into the raw ID. Scans compare whole bytes,
        /// so a length times m_TagID_BitsPerByte gives a mask length in bits; for example, tag type
        /// plus apparel type is (1 + 1) * 8 = 16 bits.
        /// </summary>
        private const int m_TagIDLength = 8;
        // *** Byte 0 ***
        private const int m_TagIDTagTypeOff = 0;
        private const int m_TagIDTagTypeLen = 1;
        // *** Byte 1 ***
        private const int m_TagIDApparelTypeOff = 1;
        private const int m_TagIDApparelTypeLen = 1;
        // *** Bytes 2-3 ***
        private const int m_TagIDCustomerIDOff = 2;
        private const int m_TagIDCustomerIDLen = 2;
        // *** Bytes 4-6 ***
        private const int m_TagIDSerialNumberOff = 4;
        private const int m_TagIDSerialNumberLen = 3;
        // *** Byte 7 ***
        private const int m_TagIDTagPositionOff = 7;
        /// <summary>
        /// Byte 7 is the only byte the position mask clears, so tags that differ only in their
        /// position share one dictionary key and are counted as one garment.
        /// </summary>
        private const int m_TagIDTagPositionLen = 1;

        // Tag IDs string names
        private const string m_TagIDStr_TagType = "Tag type";
        private const string m_TagIDStr_ApparelType = "Apparel type";
        private const string m_TagIDStr_CustomerID = "Customer ID";
        private const string m_TagIDStr_SerialNumber = "Serial number";
        private const string m_TagIDStr_TagPosition = "Tag position";

        // *** Apparel ***
        private const int m_TagIDApparelType_Vest14 = 1;
        private const int m_TagIDApparelType_Hat = 2;
        private const int m_TagIDApparelType_Vest15 = 3;
        private const int m_TagIDApparelType_BAPTag = 4;
        private const int m_TagIDApparelType_Dome5 = 5;
        private const int m_TagIDApparelType_AssetTag = 6;

        // *** Apparel string names ***
        private const string m_TagIDStr_ApparelType_Vest14 = "Vest (14 tag)";
        private const string m_TagIDStr_ApparelType_Hat = "Hard Hat";
        private const string m_TagIDStr_ApparelType_Vest15 = "Vest (15 tag)";
        private const string m_TagIDStr_ApparelType_BAPTag = "BAP Tag";
        private const string m_TagIDStr_ApparelType_Dome5 = "Dome (5 tag)";
        private const string m_TagIDStr_ApparelType_AssetTag = "Asset Tag";

        /// <summary>
        /// Position values span a whole byte, 0 to 255. The maximum doubles as the 0xFF byte mask
        /// in m_TagIDMask and as the low-byte mask in the hash comparer.
        /// </summary>
        private const int m_TagIDTagPosition_Min = 0;
        private const int m_TagIDTagPosition_Max = 255;

        // Operation parameters
        private const int m_OpBroadcastAddr = 0;
        /// <summary>
        /// The apparel search sends NumScans 2 at power level 0 with the short two-byte mask. The
        /// later per-position search uses NumScans 2 at power level 1 with the full eight-byte
        /// mask. Both levels are passed to RFID_RS485 as given.
        /// </summary>
        private const int m_OpFindApparelNumSelects = 2;
        private const int m_OpFindApparelPowerLevel = 0;
        private const int m_OpFindTagNumSelects = 2;
        private const int m_OpFindTagPowerLevel = 1;
        /// <summary>
        /// CheckTagData reads each dataset using this read count at power level 2.
        /// </summary>
        private const int m_OpNumReads = 63;
        private const int m_OpReadTagPowerLevel = 2;
        /// <summary>
        /// TestApparel rejects an antenna array with fewer entries than this, so an empty array
        /// never reaches the scan loop, where it is indexed.
        /// </summary>
        private const int m_OpAntennasMin = 1;

        // Apparel Types
        public const int ApparelTypeVest14 = m_TagIDApparelType_Vest14;
        /// <summary>
        /// These are public copies of the private apparel codes, for callers that fill
        /// StartTestApparelParms.ApparelType. Any other value makes the run end with an
        /// unknown-type message.
        /// </summary>
        public const int ApparelTypeHat = m_TagIDApparelType_Hat;
        public const int ApparelTypeVest15 = m_TagIDApparelType_Vest15;
        public const int ApparelTypeBAPTag = m_TagIDApparelType_BAPTag;
        public const int ApparelTypeDome5 = m_TagIDApparelType_Dome5;
        public const int ApparelTypeAssetTag = m_TagIDApparelType_AssetTag;

        // Events
        public event UpdateHealthBarHandler UpdateHealthBar;
        /// <summary>
        /// Carries text for the operator. The first line of each run passes Clear as true, and
        /// every later line passes false.
        /// </summary>
        public event OutputConsoleHandler OutputConsole;
        /// <summary>
        /// Raised once at the end of each TestApparel call, whichever exit path it takes, including
        /// parameter errors.
        /// </summary>
        public event TagTesterStoppedHandler TagTesterStopped;

        // Delegates
        public delegate void UpdateHealthBarHandler(int Health);
        public delegate void OutputConsoleHandler(string Text, bool Clear);
        public delegate void TagTesterStoppedHandler();

        // Member variables
        private byte[] m_TagIDMask;
        /// <summary>
        /// The configuration table searched by GetTagTestInfoIndex. The index that search returns
        /// is passed to every helper.
        /// </summary>
        private TagTestInfo[] m_TagTestInfo;
        /// <summary>
        /// Tallies, per position-masked tag ID, what the apparel search has seen. Arrays are
        /// reference types, so the ByteArrayComparer is what lets two separately read IDs with the
        /// same bytes land on the same key.
        /// </summary>
        private Dictionary<byte[], TagSelectData> m_TagIDs;
        /// <summary>
        /// Positions of the dominant ID that have been seen and have passed any data check. They
        /// drive the health figure and the missing-position list.
        /// </summary>
        private List<byte> m_DominantTagPositions;
        /// <summary>
        /// Missing positions counted as present because a compensation rule holds. Each
        /// CompMissingTags call rebuilds this list from scratch.
        /// </summary>
        private List<byte> m_CompTagPositions;
        /// <summary>
        /// The position-masked dominant ID, with byte 7 zero. It stays null until FindDominantTagID
        /// first succeeds.
        /// </summary>
        private byte[] m_DominantTagID;
        /// <summary>
        /// 0 when free, 1 when held. Interlocked.Exchange returns the old value, so a return of 0
        /// means the caller now owns the lock and must write 0 back.
        /// </summary>
        private int m_Interlock;
        /// <summary>
        /// Set by StopTestApparel, possibly from another thread, and read under the lock by the
        /// scan loop.
        /// </summary>
        private bool m_StopRequest;
        /// <summary>
        /// Set by TimeoutTestApparel and read under the lock in the same way as the stop flag.
        /// </summary>
        private bool m_Timeout;

        // -----------------------------------------------------------------------------------------
        // Constructors

        public TagTester()
        {
            // Bytes 0 to 6 are 255 (0xFF) and byte 7 is 0, so ANDing keeps everything but the
            // position. An ID ending in 0x0C thus becomes the same key as one ending in 0x03 when
            // the first seven bytes agree.
            m_TagIDMask = new byte[] { m_TagIDTagPosition_Max,
                                       m_TagIDTagPosition_Max,
                                       m_TagIDTagPosition_Max,
                                       m_TagIDTagPosition_Max,
                                       m_TagIDTagPosition_Max,
                                       m_TagIDTagPosition_Max, 
                                       m_TagIDTagPosition_Max,
                                       0
                                     };
            // Each entry gives, in order: apparel type, tag type, tag class, expected positions,
            // whether the dominance count uses unique positions, the minimum count, the dominance
            // fraction, data checks, compensation rules and the number of positions needed for
            // 100. GetTagTestInfoIndex takes the first entry with a matching apparel type, so only
            // that entry is ever used. Example: for the hard hat, 9 of its 10 positions already
            // give (9 * 100) / 9 = 100.
            m_TagTestInfo = new TagTestInfo[]
            {
                new TagTestInfo
                (
                    m_TagIDApparelType_Vest14, 1, 2,
                    new int[] // TagPositions
                    {
                        1,
                        2,
                        3,
                        4,
                        5,
                        6,
                        7,
                        8,
                        9,
                        10,
                        11,
                        12,
                        13,
                        14
                    },
                    true, // SelectUniquePos
                    4, // SelectMinTags
                    new TagTestInfo.Fraction(2, 1), // SelectDomFrac
                    null, // TagDataChecks
                    new TagTestInfo.TagCompRule[] // TagCompRules
                    {
                        new TagTestInfo.TagCompRule
                        (
                            1,
                            new int[] { 2, 5, 6 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            2,
                            new int[] { 1, 5, 6 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            3,
                            new int[] { 4, 7, 8 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            4,
                            new int[] { 3, 7, 8 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            5,
                            new int[] { 1, 2, 6 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            6,
                            new int[] { 1, 2, 5 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            7,
                            new int[] { 3, 4, 8 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            8,
                            new int[] { 3, 4, 7 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            9,
                            new int[] { 12 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            10,
                            new int[] { 11 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            11,
                            new int[] { 10 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            12,
                            new int[] { 9 }
                        )
                    },
                    14 // NumTagsPass
                ),
                new TagTestInfo
                (
                    m_TagIDApparelType_Hat, 1, 2,
                    new int[] // TagPositions
                    {
                        1,
                        2,
                        3,
                        4,
                        5,
                        6,
                        7,
                        8,
                        9,
                        10
                    },
                    true, // SelectUniquePos
                    4, // SelectMinTags
                    new TagTestInfo.Fraction(2, 1), // SelectDomFrac
                    null, // TagDataChecks
                    null, // TagCompRules
                    9 // NumTagsPass
                ),
                new TagTestInfo
                (
                    m_TagIDApparelType_Vest15, 1, 2,
                    new int[] // TagPositions
                    {
                        1,
                        2,
                        3,
                        4,
                        5,
                        6,
                        7,
                        8,
                        9,
                        10,
                        11,
                        12,
                        13,
                        14,
                        15
                    },
                    true, // SelectUniquePos
                    4, // SelectMinTags
                    new TagTestInfo.Fraction(2, 1), // SelectDomFrac
                    null, // TagDataChecks
                    new TagTestInfo.TagCompRule[] // TagCompRules
                    {
                        new TagTestInfo.TagCompRule
                        (
                            1,
                            new int[] { 2, 5, 6 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            2,
                            new int[] { 1, 5, 6 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            3,
                            new int[] { 4, 7, 8 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            4,
                            new int[] { 3, 7, 8 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            5,
                            new int[] { 1, 2, 6 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            6,
                            new int[] { 1, 2, 5 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            7,
                            new int[] { 3, 4, 8 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            8,
                            new int[] { 3, 4, 7 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            9,
                            new int[] { 13 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            10,
                            new int[] { 14, 15 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            11,
                            new int[] { 12 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            12,
                            new int[] { 11 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            13,
                            new int[] { 9 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            14,
                            new int[] { 10, 15 }
                        ),
                        new TagTestInfo.TagCompRule
                        (
                            15,
                            new int[] { 10, 14 }
                        )
                    },
                    15 // NumTagsPass
                ),
                new TagTestInfo
                (
                    m_TagIDApparelType_BAPTag, 2, 2,
                    new int[] { 1 }, // TagPositions
                    false, // SelectUniquePos
                    4, // SelectMinTags
                    new TagTestInfo.Fraction(2, 1), // SelectDomFrac
                    new TagTestInfo.TagDataCheck[] // TagDataChecks
                    {
                        new TagTestInfo.TagDataCheck
                        (
                            0, // Dataset
                            new TagTestInfo.TagDataCheck.DataCmp[]
                            {
                                new TagTestInfo.TagDataCheck.DataCmp(0xFFFF, 0xE001),
                                new TagTestInfo.TagDataCheck.DataCmp(0xFFFF, 0x8001),
                                new TagTestInfo.TagDataCheck.DataCmp(0x8200, 0x0000),
                                new TagTestInfo.TagDataCheck.DataCmp(0x0001, 0x0001)
                            }
                        )
                    },
                    null, // TagCompRules
                    1 // NumTagsPass
                ),
                new TagTestInfo
                (
                    m_TagIDApparelType_Dome5, 2, 2,
                    new int[] { 1, 2, 3, 4, 5 }, // TagPositions
                    false, // SelectUniquePos
                    4, // SelectMinTags
                    new TagTestInfo.Fraction(2, 1), // SelectDomFrac
                    new TagTestInfo.TagDataCheck[] // TagDataChecks
                    {
                        new TagTestInfo.TagDataCheck
                        (
                            0, // Dataset
                            new TagTestInfo.TagDataCheck.DataCmp[]
                            {
                                new TagTestInfo.TagDataCheck.DataCmp(0xFFFF, 0xE001),
                                new TagTestInfo.TagDataCheck.DataCmp(0xFFFF, 0x8001),
                                new TagTestInfo.TagDataCheck.DataCmp(0x8200, 0x0000),
                                new TagTestInfo.TagDataCheck.DataCmp(0x0001, 0x0001)
                            }
                        )
                    },
                    null, // TagCompRules
                    5 // NumTagsPass
                ),
                new TagTestInfo
                (
                    m_TagIDApparelType_AssetTag, 1, 2,
                    new int[] { 1 }, // TagPositions
                    false, // SelectUniquePos
                    4, // SelectMinTags
                    new TagTestInfo.Fraction(2, 1), // SelectDomFrac
                    null, // TagDataChecks
                    null, // TagCompRules
                    1 // NumTagsPass
                )
            };
            
            // Member variables
            m_TagIDs = new Dictionary<byte[], TagSelectData>(new ByteArrayComparer());
            // Keys are compared by content through ByteArrayComparer. Without it, each freshly
            // cloned array would become a new key.
            m_DominantTagPositions = new List<byte>();
            m_CompTagPositions = new List<byte>();
            m_DominantTagID = null;
            m_Interlock = 0;
            m_StopRequest = false;
            m_Timeout = false;
        }

        // -----------------------------------------------------------------------------------------
        // Public Methods

        public string ApparelTypeToString(int ApparelType)
        {
            // Any code not handled below, including 0 and negative values, gives "Unknown".
            string res = "Unknown";

            switch (ApparelType)
            {
                case m_TagIDApparelType_Vest14:
                    res = m_TagIDStr_ApparelType_Vest14;
                    break;
                case m_TagIDApparelType_Hat:
                    res = m_TagIDStr_ApparelType_Hat;
                    break;

                case m_TagIDApparelType_Vest15:
                    res = m_TagIDStr_ApparelType_Vest15;
                    break;

                case m_TagIDApparelType_BAPTag:
                    res = m_TagIDStr_ApparelType_BAPTag;
                    break;

                case m_TagIDApparelType_Dome5:
                    res = m_TagIDStr_ApparelType_Dome5;
                    break;

                case m_TagIDApparelType_AssetTag:
                    res = m_TagIDStr_ApparelType_AssetTag;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Takes object so that it fits ParameterizedThreadStart and can be the entry point of a
        /// worker thread. It blocks until TestApparel returns.
        /// </summary>
        public void StartTestApparel(object Parameters)
        {
            // Any other argument type throws InvalidCastException here, before the lock or any
            // event is touched. A null argument passes the cast and fails when its fields are
            // read.
            StartTestApparelParms parms = (StartTestApparelParms)Parameters;

            // lock interlock
            do
            {
            } while ( !(0 == Interlocked.Exchange(ref m_Interlock, 1)) );
            // The lock is spun on rather than tried once, so the reset always happens. Clearing
            // both flags here keeps a stop or timeout left over from the previous run from ending
            // this one at once.
            m_StopRequest = false;
            m_Timeout = false;
            // Releasing the lock before the run lets StopTestApparel and TimeoutTestApparel
            // acquire it while scans proceed.
            Interlocked.Exchange(ref m_Interlock, 0);

            TestApparel(parms.ComPortString, parms.SrcAddr, parms.AntAddr, parms.ApparelType);
        }

        /// <summary>
        /// Tries the lock once and returns false without setting the flag if another thread holds
        /// it at that moment, so a caller that must stop the run has to retry until it gets true.
        /// The loop sees the flag at its next check, which may come only after the current scan
        /// returns.
        /// </summary>
        public bool StopTestApparel()
        {
            bool res = false;
            if ( 0 == Interlocked.Exchange(ref m_Interlock, 1) )
            {
                m_StopRequest = true;
                res = true;
                Interlocked.Exchange(ref m_Interlock, 0);
            }
            return res;        
        }

        /// <summary>
        /// Makes the same single attempt as StopTestApparel. A timeout ends the run like a stop
        /// does, but the summary reports it as completed.
        /// </summary>
        public bool TimeoutTestApparel()
        {
            bool res = false;
            if ( 0 == Interlocked.Exchange(ref m_Interlock, 1) )
            {
                m_Timeout = true;
                res = true;
                Interlocked.Exchange(ref m_Interlock, 0);
            }
            return res;        
        }

        /// <summary>
        /// Argument bundle for StartTestApparel. AntAddr holds the RS485 addresses of the antennas
        /// scanned in turn, and SrcAddr is passed to RFID_RS485 as the source address.
        /// </summary>
        public class StartTestApparelParms
        {
            public String ComPortString;
            public int SrcAddr;
            public int[] AntAddr;
            public int ApparelType;

            public StartTestApparelParms()
            {
            }
        }

        // -----------------------------------------------------------------------------------------
        #region *** Private Methods ***

        private void TestApparel(String ComPortString, int SrcAddr, int[] AntAddr, int ApparelType)
        {
            // Performs one whole run on the calling thread. It validates the parameters, searches
            // for the dominant ID, then hunts missing positions, and always raises
            // TagTesterStopped at the end. Progress goes out only through the events.
            int NumAntAddrs;
            int i;

            // Set the scan parms
            RFID_RS485.ScanTagParms ScanParms = new RFID_RS485.ScanTagParms(0);
            RFID_RS485.TagReturn TagsReturn = new RFID_RS485.TagReturn();
            List<byte> MissingTags = null;

            // Get the tag test info index
            int TagTestInfoIndex = GetTagTestInfoIndex(ApparelType, TagTestInfo.TagTypeAny);

            // Clear is true only for this heading, so each run asks the console handler to clear
            // before writing.
            OnOutputConsole("--- Testing Tags ---", true);

            bool PerformedTest = false;
            int PrevHealth = 0;
            // Health starts at 0 and is reported before the parameter checks, so the bar resets
            // even when validation fails.
            OnUpdateHealthBar(PrevHealth);

            // Check Parms
            if (TagTestInfoIndex == -1)
            {
                // GetTagTestInfoIndex returns -1 for apparel codes absent from the table.
                OnOutputConsole("ERR: Program - unknown apparel type", false);
            }
            else if (AntAddr == null)
            {
                OnOutputConsole("ERR: Program - antenna array is null", false);
            }
            else if ((NumAntAddrs = AntAddr.Length) < m_OpAntennasMin)
            {
                // The assignment inside the condition sets NumAntAddrs, which the antenna rotation
                // uses later.
                OnOutputConsole("ERR: Program - no antennas defined", false);
            }
            else
            {
                PerformedTest = true;
                // A new reader object is created for each run, with the broadcast destination
                // address 0.
                RFID_RS485 RFIDCom = new RFID_RS485(SrcAddr, m_OpBroadcastAddr);

                // Results from a previous run are discarded before scanning starts.
                m_TagIDs.Clear();
                m_DominantTagPositions.Clear();
                m_CompTagPositions.Clear();

                // CurrAntAddrIndex picks the one antenna used in each loop pass.
                int CurrAntAddrIndex = 0;
                bool FoundDominantTagID = false;
                bool Complete = false;

                OnOutputConsole(String.Format("Searching for apparel type: {0}", ApparelTypeToString(m_TagTestInfo[TagTestInfoIndex].ApparelType)), false);
                String OutputStr;
                if (NumAntAddrs == 1)
                    OutputStr = "Using antenna with RS485 address: ";
                else
                    OutputStr = "Using antennas with RS485 addresses: ";
                // Builds the address list in the form "1, 2, 3" for the console.
                for (i = 0; i < NumAntAddrs; i++)
                {
                    if (i == 0)
                        OutputStr += String.Format("{0}", AntAddr[i]); 
                    else
                        OutputStr += String.Format(", {0}", AntAddr[i]); 
                }
                OnOutputConsole(OutputStr, false);
                OnOutputConsole(String.Format("Communicating on serial port: {0}", ComPortString), false);

                // Phase-one settings: an apparel search at power level 0, with extended tag
                // information requested.
                ScanParms.NumScans = m_OpFindApparelNumSelects;
                ScanParms.PowerLevel = m_OpFindApparelPowerLevel;
                ScanParms.TagClass = m_TagTestInfo[TagTestInfoIndex].TagClass; // Use 1 - EPC class Gen 1 tags, and 2: EPC Gen 2
                ScanParms.RetExtTagInfo = true;

                // Set mask
                if (m_TagTestInfo[TagTestInfoIndex].TagType == TagTestInfo.TagTypeAny)
                {
                    ScanParms.UseMask = false;
                }
                else
                {
                    // With a specific tag type, bytes 0 and 1 of the mask carry the tag type and
                    // apparel type, so only tags of that garment type answer. Every table entry
                    // has a specific tag type, so this branch is taken for all configured apparel.
                    ScanParms.MaskArray[m_TagIDTagTypeOff] = (byte)m_TagTestInfo[TagTestInfoIndex].TagType;
                    ScanParms.MaskArray[m_TagIDApparelTypeOff] = (byte)m_TagTestInfo[TagTestInfoIndex].ApparelType;
                    // The mask length is the tag type byte and the apparel type byte
                    ScanParms.MaskLen = (m_TagIDTagTypeLen + m_TagIDApparelTypeLen) * m_TagID_BitsPerByte;
                    ScanParms.UseMask = true;
                }

                // Each pass uses one antenna and then moves on, so with three antennas the order
                // is 0, 1, 2, 0 and so on. A failed scan only logs an error. The loop has no retry
                // limit and ends only on completion, a stop or a timeout.
                while ( !Complete && !IsStopRequested() && !IsTimeout() )
                {
                    // Phase one runs until FindDominantTagID succeeds. Its scans accumulate in
                    // m_TagIDs across antennas and passes, so counts can build up over several
                    // passes before the thresholds are met.
                    if ( !FoundDominantTagID )
                    {
                        int ScanRet;
                        if ((ScanRet = RFIDCom.ScanTags(ComPortString, AntAddr[CurrAntAddrIndex], ref ScanParms, ref TagsReturn)) < 0)
                        {
                            OnOutputConsole(String.Format("ERR: {0} -- Antenna RS485 address: {1}", RFIDCom.ReturnCodeToString(ScanRet), AntAddr[CurrAntAddrIndex]), false);
                        }
                        else
                        {
                            // Add the tags to the tag dictionary
                            AddApparelTagsDictionary(ref TagsReturn, TagTestInfoIndex);

                            // Find the dominant tag ID that meets the requirements
                            if (FindDominantTagID(TagTestInfoIndex))
                            {
                                // Completed this step
                                FoundDominantTagID = true;

                                // The ID printed has its position byte zeroed, so its last two hex
                                // digits are always 00.
                                OnOutputConsole(String.Format("{0} tag ID found: {1}", ApparelTypeToString(ApparelType), 
                                                        ByteArrayToString(m_DominantTagID, 0, m_DominantTagID.Length)), false);

                                // Check the tag data for the dominant tags
                                // This removes any data that does not match
                                // The positions are stored in the m_DominantTagPositions object
                                CheckDataDominantTags(ref RFIDCom, ComPortString, ref AntAddr, TagTestInfoIndex);

                                // Compensate for any missing tags on the apparel
                                // The positions are stored in the m_CompTagPositions object
                                CompMissingTags(TagTestInfoIndex);

                                // Calculate the health bar
                                PrevHealth = CalcHealth(m_TagTestInfo[TagTestInfoIndex].NumTagsPass);
                                OnUpdateHealthBar(PrevHealth);

                                // Health can already be 100 straight after phase one, for example
                                // a hard hat whose first scans saw 9 positions. The run then ends
                                // without any targeted scan.
                                if (PrevHealth == 100)
                                    Complete = true;

                                // Prepare for xfer 
                                ScanParms.NumScans = m_OpFindTagNumSelects;
                                ScanParms.PowerLevel = m_OpFindTagPowerLevel;
                                // From here on, the scan mask is the full 64-bit dominant ID.
                                // Phase two changes only its position byte between scans.
                                m_DominantTagID.CopyTo(ScanParms.MaskArray, 0);
                                ScanParms.MaskLen = (m_DominantTagID.Length * m_TagID_BitsPerByte);
                                ScanParms.UseMask = true;
                            }
                        }
                    }
                    else
                    {
                        // Returns the positions listed for the apparel but missing from
                        // m_DominantTagPositions. Positions counted only through compensation stay
                        // on this list and are still scanned for.
                        MissingTags = GetMissingTagPositions(TagTestInfoIndex);
                        // If there are any missing tags
                        if (MissingTags != null)
                        {
                            if (MissingTags.Count > 0)
                            {
                                // Each missing position gets one targeted scan on the current
                                // antenna within this pass. The stop and timeout checks between
                                // positions let a long list be cut short.
                                foreach (byte MissingTagPos in MissingTags)
                                {
                                    // See if we need to stop
                                    if (IsStopRequested())
                                        break;

                                    // See if we need to timeout
                                    if (IsTimeout())
                                        break;

                                    // Byte 7 of the mask is zero after the copy from
                                    // m_DominantTagID. Setting it to the missing position makes
                                    // the scan ask for exactly that tag, for example position 9 of
                                    // the dominant vest.
                                    ScanParms.MaskArray[m_TagIDTagPositionOff] = MissingTagPos;
                                    int ScanRet;
                                    if ((ScanRet = RFIDCom.ScanTags(ComPortString, AntAddr[CurrAntAddrIndex], ref ScanParms, ref TagsReturn)) < 0)
                                    {
                                        OnOutputConsole(String.Format("ERR: {0} -- Antenna RS485 address: {1}", RFIDCom.ReturnCodeToString(ScanRet), AntAddr[CurrAntAddrIndex]), false);
                                    }
                                    else
                                    {
                                        // Add the tags to the tag dictionary
                                        // Check the tag data
                                        CheckAddApparelTagsList(ref RFIDCom, ComPortString, AntAddr[CurrAntAddrIndex], TagTestInfoIndex, ref TagsReturn);

                                        // Compensate for any missing tags on the apparel
                                        // The positions are stored in the m_CompTagPositions object
                                        CompMissingTags(TagTestInfoIndex);

                                        // Calculate the heath bar and output
                                        PrevHealth = CalcHealth(m_TagTestInfo[TagTestInfoIndex].NumTagsPass);
                                        // Health is recomputed after each targeted scan, because
                                        // newly recorded positions can also enable compensation
                                        // rules.
                                        OnUpdateHealthBar(PrevHealth);

                                        // See if we finished
                                        if (PrevHealth == 100)
                                        {
                                            // Ends the foreach loop here and, through Complete,
                                            // the while loop.
                                            Complete = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The antenna advances after every pass in both phases, wrapping to 0 after
                    // the last one.
                    CurrAntAddrIndex++;
                    if (CurrAntAddrIndex >= NumAntAddrs)
                        CurrAntAddrIndex = 0;
                }

                // See if the timeout expired
                if (IsTimeout())
                    Complete = true;

                if (PerformedTest)
                {
                    // Complete is set either when health reaches 100 or by the timeout check
                    // above, so only a stop request leads to "Test interrupted".
                    if (Complete)
                        OnOutputConsole("Test completed", false);
                    else
                        OnOutputConsole("Test interrupted", false); 

                    // No dominant ID means phase one never met its thresholds, so no health figure
                    // is printed.
                    if (!FoundDominantTagID)
                        OnOutputConsole("No apparel found", false);
                    else
                    {
                        if (Complete)
                            OnOutputConsole(String.Format("{0} test results:", ApparelTypeToString(m_TagTestInfo[TagTestInfoIndex].ApparelType)), false);
                        else 
                            OnOutputConsole(String.Format("{0} partial test results:", ApparelTypeToString(m_TagTestInfo[TagTestInfoIndex].ApparelType)), false);

                        // PASS needs exactly 100, which CalcHealth reaches once found plus
                        // compensated positions meet NumTagsPass. Any lower figure is reported as
                        // FAIL, even after a timeout that counts as completed.
                        if (PrevHealth == 100)
                            OnOutputConsole(String.Format("PASS: {0}%", PrevHealth), false);
                        else
                            OnOutputConsole(String.Format("FAIL: {0}%", PrevHealth), false);
                    }
                }
            }

            // Raised on every path, including the parameter errors above, so listeners can use it
            // to mark the end of the run.
            OnTagTesterStopped();
        }

        /// <summary>
        /// Events are raised synchronously, on whichever thread runs the test.
        /// </summary>
        private void OnUpdateHealthBar(int Health)
        {
            if (UpdateHealthBar != null)
                UpdateHealthBar(Health);
        }

        private void OnOutputConsole(String Text, bool Clear)
        {
            if (OutputConsole != null)
                OutputConsole(Text, Clear);
        }

        private void OnTagTesterStopped()
        {
            if (TagTesterStopped != null)
                TagTesterStopped();
        }

        /// <summary>
        /// Spins until the lock is free, so the read always happens. The lock is held only for a
        /// single field read.
        /// </summary>
        private bool IsStopRequested()
        {
            bool res;
            // lock interlock
            do
            {
            } while ( !(0 == Interlocked.Exchange(ref m_Interlock, 1)) );
            res = m_StopRequest;
            Interlocked.Exchange(ref m_Interlock, 0);
            return res;
        }

        private bool IsTimeout()
        {
            bool res;
            // lock interlock
            do
            {
            } while ( !(0 == Interlocked.Exchange( ref m_Interlock, 1 )) );
            res = m_Timeout;
            Interlocked.Exchange( ref m_Interlock, 0 );
            return res;
        }

        /// <summary>
        /// Runs once, after the dominant ID is chosen. For each recorded position it rebuilds the
        /// full ID and tries CheckTagData on each antenna in order until one passes; if none does,
        /// it removes the position. With no data checks configured, it reads nothing and keeps
        /// every position.
        /// </summary>
        private bool CheckDataDominantTags(ref RFID_RS485 RFIDCom, String ComPortString, ref int[] AntAddr, int TagTestInfoIndex)
        {
            bool AllMatch = true;
            int NumAntAddrs;
            int i, j;
            bool AntMatch;

            // Make sure we have something to check for
            if (m_TagTestInfo[TagTestInfoIndex].TagDataChecks != null)
            {
                // Check an option doesn't match, so we need to remove all tags
                AllMatch = false;
                // Check that we have an object
                if (RFIDCom != null)
                {
                    // Check that we have an antenna array
                    if (AntAddr != null)
                    {
                        AllMatch = true;
                        // Clone the dominant tag ID array
                        byte[] TagID;
                        // The clone keeps m_DominantTagID itself with a zero position byte, while
                        // the copy receives each position in turn.
                        TagID = (byte[])m_DominantTagID.Clone();
                        // Grab the array of positions since we can potentially modify it
                        byte[] Positions = m_DominantTagPositions.ToArray();
                        // Check the data for each tag
                        for (i = 0; i < Positions.Length; i++)
                        {
                            // Update the dominant tag ID with the tag position
                            TagID[m_TagIDTagPositionOff] = Positions[i];
                            // Assume the antenna does not match
                            AntMatch = false;
                            // For each antenna, check if the data matches
                            for (j = 0; j < AntAddr.Length; j++)
                            {
                                // See if the check succeeds
                                if ( CheckTagData(ref RFIDCom, ComPortString, AntAddr[j], TagTestInfoIndex, TagID) )
                                {
                                    // Success so we can break out of the loop
                                    AntMatch = true;
                                    // One passing antenna is enough to keep the position, so later
                                    // antennas are not read.
                                    break;
                                }
                            }
                            // If the antenna does not match, then remove it
                            if (!AntMatch)
                            {
                                // Removing from the list is allowed here because the loop walks
                                // the snapshot array, not the list.
                                m_DominantTagPositions.Remove(Positions[i]);
                            }
                        }
                    }
                }
            }
            return AllMatch;
        }

        /// <summary>
        /// Reads each configured dataset of one tag, selected by its full eight-byte ID, and
        /// compares every returned word under a mask. It returns true without any reads when the
        /// apparel has no data checks. It returns false on a failed read, a word count that differs
        /// from the check length, or any mismatching word.
        /// </summary>
        private bool CheckTagData(ref RFID_RS485 RFIDCom, String ComPortString, int AntAddr, int TagTestInfoIndex, byte[] TagID)
        {
            bool DataMatch = true;
            int i, j;
            
            // Make sure we have something to check for
            if (m_TagTestInfo[TagTestInfoIndex].TagDataChecks != null)
            {
                // Check an option doesn't match, so we need to remove all tags
                DataMatch = false;
                // Check that we have an object
                if (RFIDCom != null)
                {
                    // Check that we have a Tag ID to look for
                    if (TagID != null)
                    {
                        DataMatch = true;
                        RFID_RS485.GetTagDataParms GetParms = new RFID_RS485.GetTagDataParms(0);
                        RFID_RS485.TagData GetData_returns = new RFID_RS485.TagData();
                        // Tag data parms
                        GetParms.NumReads = m_OpNumReads;
                        GetParms.PowerLevel = m_OpReadTagPowerLevel;
                        GetParms.TagClass = m_TagTestInfo[TagTestInfoIndex].TagClass;
                        GetParms.UseMask = true;
                        // The mask is the whole ID including the position, 8 * 8 = 64 bits, which
                        // selects a single tag.
                        TagID.CopyTo(GetParms.MaskArray, 0);
                        GetParms.MaskLen = TagID.Length * m_TagID_BitsPerByte;
                        // Check each dataset
                        for (i = 0; i < m_TagTestInfo[TagTestInfoIndex].TagDataChecks.Length; i++)
                        {
                            // Only the dataset changes between reads; the other parameters stay as
                            // set above.
                            GetParms.Dataset = m_TagTestInfo[TagTestInfoIndex].TagDataChecks[i].Dataset;
                            if ( RFIDCom.GetTagData(ComPortString, AntAddr, ref GetParms, ref GetData_returns) < 0 )
                            {
                                DataMatch = false;
                                break;
                            }
                            else
                            {
                                // Check the data length
                                if (GetData_returns.NumWords != m_TagTestInfo[TagTestInfoIndex].TagDataChecks[i].DataCheck.Length)
                                {
                                    // A word-count mismatch fails the tag outright, so a check
                                    // array must list every word the dataset returns.
                                    DataMatch = false;
                                    break;
                                }
                                else
                                {
                                    // Check each data
                                    for (j = 0; j < GetData_returns.NumWords; j++)
                                    {
                                        // Only bits set in DataMask are compared. For mask 0x00F0
                                        // and value 0x0030, the word 0x1234 gives (0x1234 ^
                                        // 0x0030) & 0x00F0 = 0x1204 & 0x00F0 = 0, a match. The
                                        // word 0x1254 gives 0x0060, a mismatch.
                                        if (((GetData_returns.Data[j] ^ m_TagTestInfo[TagTestInfoIndex].TagDataChecks[i].DataCheck[j].DataValue) &
                                             m_TagTestInfo[TagTestInfoIndex].TagDataChecks[i].DataCheck[j].DataMask) != 0)
                                        {
                                            DataMatch = false;
                                            break;
                                        }
                                    }
                                    // If anything is not matching, then stop doing tag checks
                                    if (!DataMatch)
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            return DataMatch;
        }

        /// <summary>
        /// A linear search that returns the index of the first entry with the given apparel type
        /// and, unless TagType is TagTypeAny, the given tag type. It returns -1 if nothing matches.
        /// </summary>
        private int GetTagTestInfoIndex(int ApparelType, int TagType)
        {
            int res = -1;
            for (int i = 0; i < m_TagTestInfo.Length; i++)
            {
                if (m_TagTestInfo[i].ApparelType == ApparelType)
                {
                    if ((TagType == TagTestInfo.TagTypeAny) ||
                        (m_TagTestInfo[i].TagType == TagType))
                    {
                        res = i;
                        break;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Builds a new list, never null, of the configured positions absent from
        /// m_DominantTagPositions, in table order. For example, a 5-position dome with 2 and 4
        /// recorded gives 1, 3, 5.
        /// </summary>
        private List<byte> GetMissingTagPositions(int TagTestInfoIndex)
        {
            List<byte> res = new List<byte>();
            if ((m_DominantTagPositions != null) && (m_CompTagPositions != null))
            {
                int TagPos;
                int[] TagPositions;
                TagPositions = m_TagTestInfo[TagTestInfoIndex].TagPositions;
                for (int i = 0; i < TagPositions.Length; i++)
                {
                    TagPos = TagPositions[i];
                    // Look in the set of meeting positions
                    if (!m_DominantTagPositions.Contains((byte)TagPos))
                    {
                        res.Add((byte)TagPos);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Health is (recorded + compensated) * 100 / ApparelNumTagsPass, using integer division,
        /// clamped to 0..100. For example, a 14-position vest with 10 recorded and 2 compensated
        /// gives 1200 / 14 = 85. A pass count of zero or less yields 0.
        /// </summary>
        private int CalcHealth(int ApparelNumTagsPass)
        {
            int SelectHealthSum, SelectHealth;
            int Health = 0;
            if (ApparelNumTagsPass > 0)
            {
                if (m_DominantTagPositions != null)
                {
                    SelectHealthSum = m_DominantTagPositions.Count;
                    if (m_CompTagPositions != null)
                    {
                        SelectHealthSum += m_CompTagPositions.Count;
                    }
                    // Calculate the apparel health with rounding down (i.e. don't round up)
                    Health = (SelectHealthSum * 100) / ApparelNumTagsPass;
                    if (Health < 0) Health = 0;
                    if (Health > 100) Health = 100;
                }
            }
            return Health;
        }

        /// <summary>
        /// Rebuilds m_CompTagPositions from the rules. A missing position counts when every one of
        /// its compensating positions is in m_DominantTagPositions; only recorded positions can
        /// compensate, never other compensated ones. With the 14-tag vest, if 9 is missing and 12
        /// is present, 9 is added; if 1 and 6 are both missing, 1 is not. Returns how many were
        /// added, which is 0 when the apparel has no rules.
        /// </summary>
        private int CompMissingTags(int TagTestInfoIndex)
        {
            int NumAdded = 0;
            int MissingTagPos;
            int[] CompTagPos;
            bool CompOk;

            int i;
            int j;

            // remove last time's records
            m_CompTagPositions.Clear();

            if (m_TagTestInfo[TagTestInfoIndex].TagCompRules != null)
            {
                int NumRules = m_TagTestInfo[TagTestInfoIndex].TagCompRules.Length;
                // For each rule
                for (i = 0; i < NumRules; i++)
                {
                    MissingTagPos = m_TagTestInfo[TagTestInfoIndex].TagCompRules[i].MissingTagPos;
                    CompTagPos = m_TagTestInfo[TagTestInfoIndex].TagCompRules[i].CompensatingTagPos;

                    // if the position is missing
                    if (!m_DominantTagPositions.Contains((byte)MissingTagPos))
                    {
                        // Assume the position can be compensated
                        CompOk = true;
                        // For each of the tag positions for compensation
                        for (j = 0; j < CompTagPos.Length; j++)
                        {
                            // if the tag is NOT there
                            if (!m_DominantTagPositions.Contains((byte)CompTagPos[j]))
                            {
                                // we cannot compensate for the tag position, goto the next MissingTagPos
                                CompOk = false;
                                break;
                            }
                        }
                        // If we could compensate
                        if (CompOk)
                        {
                            // Add to list
                            m_CompTagPositions.Add((byte)MissingTagPos);
                            NumAdded++;
                        }
                    }
                }
            }
            return NumAdded;
        }

        /// <summary>
        /// Handles the results of a targeted scan. Each returned tag whose position-masked ID
        /// equals the dominant ID, and whose position is not yet recorded, is data-checked on the
        /// antenna that saw it and recorded if it passes. Returns the number of positions added.
        /// </summary>
        private int CheckAddApparelTagsList(ref RFID_RS485 RFIDCom, String ComPortString, int AntAddr, int TagTestInfoIndex,  ref RFID_RS485.TagReturn Tags)
        {
            byte[] TagID = null;
            byte[] OrigTagID;

            byte TagPos;
            int NumAdded = 0;

            for (int i = 0; i < Tags.NumTags; i++)
            {

                // clone the array before masking it
                OrigTagID = (byte[])Tags.Tag[i].TagID.Clone();

                // save the tag position
                TagPos = OrigTagID[m_TagIDTagPositionOff];
                // Mask the dominant tag ID
                MaskArray(OrigTagID, m_TagIDMask, 0);

                // Compare with the current selected ID
                if ( AreArraysEqual(OrigTagID, 0, m_DominantTagID, 0, m_DominantTagID.Length) )
                {
                    // Compare any more tags to select (i.e. multiple tags are identical but not the target meeting position)
                    if ( !m_DominantTagPositions.Contains(TagPos) )
                    {
                        // Clone the original array before masking it
                        TagID = (byte[])Tags.Tag[i].TagID.Clone();
                        // The data check uses a fresh, unmasked copy, because the full ID with its
                        // position is what selects the tag, and OrigTagID has lost that byte.
                        if (CheckTagData(ref RFIDCom, ComPortString, AntAddr, TagTestInfoIndex, TagID))
                        {
                            // The Contains check above keeps a position from being recorded twice
                            // when several tags report it in one scan.
                            m_DominantTagPositions.Add(TagPos);
                            NumAdded++;
                        }
                    }
                }
            }
            return NumAdded;
        }

        

        /// <summary>
        /// Searches m_TagIDs for the ID with the highest count and for the runner-up count. Per
        /// SelectUniquePos, the count is either distinct positions or total reads. The leader wins
        /// only if its count reaches SelectMinTags and is at least SelectDomFrac times the
        /// runner-up. On success it stores a copy of the ID and its positions; on failure the
        /// previous choice is left unchanged.
        /// </summary>
        private bool FindDominantTagID(int TagTestInfoIndex)
        {
            TagSelectData TagSelect = new TagSelectData(new List<byte>(), 0);
            byte[] TagID = null;
            int TagCount;
            // Starting at -1 means an empty dictionary leaves both counts at -1, which fails the
            // minimum-count check.
            int InfoMostCommonTagCount = -1;
            int InfoSecondCommonTagCount = -1;
            
            // for all tags in the dictionary
            //  integrate info to find the most commonly seen tag ID (w/o position info)
            //  and its associated meeting positions
            foreach (KeyValuePair<byte[], TagSelectData> Tag in m_TagIDs)
            {
                // Check the type of select
                // Count the number of unique positions that were found
                if (m_TagTestInfo[TagTestInfoIndex].SelectUniquePos)
                    TagCount = Tag.Value.TagPositions.Count;
                // Count the total number of tags read
                else
                    TagCount = Tag.Value.TagTotalCnt;

                // save data of the tag ID with the highest count
                if (TagCount > InfoMostCommonTagCount)
                {
                    // Save second most common for later ratio comparison
                    InfoSecondCommonTagCount = InfoMostCommonTagCount;

                    // Save data of the most commonly seen tag ID
                    InfoMostCommonTagCount = TagCount;
                    // A strictly greater count is needed to take the lead. On a tie, the ID met
                    // first in dictionary order keeps the lead, and the tied count becomes the
                    // runner-up.
                    TagID = Tag.Key;
                    TagSelect = Tag.Value;
                }
                // no need to save meeting positions of 2nd commonly seen tag ID
                // just save the count
                else if (TagCount > InfoSecondCommonTagCount)
                {
                    // Save second most common for later ratio comparison
                    InfoSecondCommonTagCount = TagCount;
                }
            }

            bool MetReq = true;

            // first ensure we get a sufficient count of the most commonly seen tag (with position info masked off)
            if (InfoMostCommonTagCount < m_TagTestInfo[TagTestInfoIndex].SelectMinTags)
                MetReq = false;

            // second ensure that the ratio of commonly-seen-tag count to seen-second-most tag count >= 2
            if (InfoMostCommonTagCount * m_TagTestInfo[TagTestInfoIndex].SelectDomFrac.Denominator <
                InfoSecondCommonTagCount * m_TagTestInfo[TagTestInfoIndex].SelectDomFrac.Numerator)
                MetReq = false;

            // With the 2/1 fraction, the test above is Most * 1 < Second * 2. Counts 6 and 3 pass,
            // since 6 is not below 6. Counts 5 and 3 fail. A lone ID passes, because the runner-up
            // stays at -1.
            if (MetReq)
            {
                // Choose this tag ID
                m_DominantTagID = (byte[])TagID.Clone();
                m_DominantTagPositions.Clear();
                // The positions are copied into the dominant list, so later removals do not alter
                // the dictionary entry.
                m_DominantTagPositions.AddRange(TagSelect.TagPositions);
            }
            return MetReq;
        }

        /// <summary>
        /// Adds each scanned tag with the wanted apparel type, and the wanted tag type unless that
        /// is TagTypeAny, to m_TagIDs under its position-masked ID. Each add raises the read count
        /// and records the position once per distinct value. Tags of other apparel are ignored.
        /// </summary>
        private void AddApparelTagsDictionary(ref RFID_RS485.TagReturn Tags, int TagTestInfoIndex)
        {
            // TagSelectData is a struct, so TryGetValue hands back a copy. The count increment
            // must therefore be written back through the indexer, while added positions go
            // straight into the list the copy shares with the stored entry.
            TagSelectData TagData;
            byte TagType;
            byte ApparelID;
            byte TagPos;
            byte[] TagID = null;

            for (int i = 0; i < Tags.NumTags; i++)
            {
                // The clone keeps masking from changing the TagReturn buffer and gives the
                // dictionary a key array of its own.
                TagID = (byte[])Tags.Tag[i].TagID.Clone();
                // save the apparel ID
                ApparelID = TagID[m_TagIDApparelTypeOff];
                // if we have wanted apparel ID
                if ((ApparelID == m_TagTestInfo[TagTestInfoIndex].ApparelType))
                {
                    // Save the tag type
                    TagType = TagID[m_TagIDTagTypeOff];
                    // if we have chosen proper tag type
                    if ((m_TagTestInfo[TagTestInfoIndex].TagType == TagTestInfo.TagTypeAny) ||
                        (TagType == m_TagTestInfo[TagTestInfoIndex].TagType))
                    {
                        // save the tag position
                        TagPos = TagID[m_TagIDTagPositionOff];
                        // Mask the Tag ID before putting in dictionary
                        MaskArray(TagID, m_TagIDMask, 0);
                        // If the Tag ID already exists
                        if ( m_TagIDs.TryGetValue(TagID, out TagData) )
                        {
                            // Increment the tag count
                            TagData.TagTotalCnt++;
                            // If The tag position does not exist in the list of tag positions,
                            if ( !TagData.TagPositions.Contains(TagPos) )
                            {
                                // add it
                                TagData.TagPositions.Add(TagPos);
                            }
                            // Update the dictionary
                            m_TagIDs[TagID] = TagData;
                        }
                        // If the tag ID does not exist
                        else
                        {
                            // Add new tag into m_TagID
                            TagData = new TagSelectData(new List<byte>(), 0);
                            // Save the tag position
                            TagData.TagPositions.Add(TagPos);
                            // Increment the tag count
                            TagData.TagTotalCnt++;
                            // Add to dictionary
                            m_TagIDs[TagID] = TagData;
                        }
                    }
                }
            }
        }

        // Returns false if bad parms
        private bool MaskArray(byte[] Array, byte[] Mask, int Offset)
        {
            // ANDs Mask into Array starting at Offset, clipping at the array end. An offset at or
            // past the end changes nothing and still returns true. For example, an 8-byte ID with
            // m_TagIDMask at offset 0 has all 8 bytes masked.
            int i;
            int Len;
            bool res = false;
            if ((Array != null) && (Mask != null))
            {
                if (Offset >= 0)
                {
                    Len = Mask.Length;

                    if (Offset > Array.Length)
                        Len = 0;
                    else if (Offset + Len > Array.Length)
                        Len = Array.Length - Offset;
                    
                    for (i = 0; i < Len; i++)
                        Array[Offset + i] &= Mask[i];

                    res = true;
                }
            }
            return res;
        }

        // Returns false if it couldn't compare the arrays or if the arrays are not the same
        private bool AreArraysEqual(byte[] Array1, int Offset1, byte[] Array2, int Offset2, int Length)
        {
            // Returns false for null arrays, negative offsets, a zero length, or a range that runs
            // past either array; otherwise it compares byte by byte. For example, comparing a
            // 7-byte ID with the 8-byte dominant ID over 8 bytes fails the range check.
            bool res = false;
            if ((Array1 != null) && (Array2 != null))
            {
                if ((Offset1 >= 0) && (Offset2 >= 0) && (Length != 0))
                {
                    if (!(Offset1 + Length > Array1.Length))
                    {
                        if (!(Offset2 + Length > Array2.Length))
                        {
                            res = true;
                            for (int i = 0; i < Length; i++)
                            {
                                if (Array1[Offset1 + i] != Array2[Offset2 + i])
                                {
                                    res = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so {0x01, 0xAB} gives "01AB". Null or
        /// out-of-range input gives an empty string.
        /// </summary>
        private String ByteArrayToString(byte[] Array, int Offset, int Length)
        {
            String res = "";
            if (Array != null)
            {
                if ((Offset >= 0) && (Length >= 0))
                {
                    if (!(Offset + Length > Array.Length))
                    {
                        for (int i = 0; i < Length; i++)
                        {
                            res += Array[Offset + i].ToString("X2");
                        }
                    }
                }
            }
            return res;
        }

        // Apparel
        private class TagTestInfo
        {
            // TagType values
            public const int TagTypeAny = -1;

            /// <summary>
            /// Configuration for one apparel type, read by the helpers through the index from
            /// GetTagTestInfoIndex. TagType is written into mask byte 0 unless it is TagTypeAny
            /// (-1). TagClass goes to the reader unchanged.
            /// </summary>
            public int ApparelType;
            public int TagType;
            public int TagClass;
            /// <summary>
            /// TagPositions lists the positions GetMissingTagPositions hunts for. NumTagsPass is
            /// the divisor in CalcHealth.
            /// </summary>
            public int[] TagPositions;
            public bool SelectUniquePos;
            public int SelectMinTags;
            /// <summary>
            /// FindDominantTagID compares SelectDomFrac by cross-multiplying, so no division takes
            /// place.
            /// </summary>
            public Fraction SelectDomFrac;
            /// <summary>
            /// A null TagDataChecks means CheckTagData passes every tag. A null TagCompRules means
            /// nothing is compensated.
            /// </summary>
            public TagDataCheck[] TagDataChecks;
            public TagCompRule[] TagCompRules;
            public int NumTagsPass;

            public TagTestInfo(int i_ApparelType, int i_TagType, int i_TagClass, int[] i_TagPositions, bool i_SelectUniquePos, int i_SelectMinTags, Fraction i_SelectDomFrac, 
                                  TagDataCheck[] i_TagDataChecks, TagCompRule[] i_TagCompRules, int i_NumTagsPass)
            {
                ApparelType = i_ApparelType;
                TagType = i_TagType;
                TagClass = i_TagClass;
                TagPositions = i_TagPositions;
                SelectUniquePos = i_SelectUniquePos;
                SelectMinTags = i_SelectMinTags;
                SelectDomFrac = i_SelectDomFrac;
                TagDataChecks = i_TagDataChecks;
                TagCompRules = i_TagCompRules;
                NumTagsPass = i_NumTagsPass;
            }

            /// <summary>
            /// An integer ratio kept as two parts, so the dominance test stays in integer
            /// arithmetic.
            /// </summary>
            public struct Fraction
            {
                public int Numerator;
                public int Denominator;

                public Fraction(int i_Numerator, int i_Denominator)
                {
                    Numerator = i_Numerator;
                    Denominator = i_Denominator;
                }
            }

            /// <summary>
            /// Names one dataset to read and the expected words, with one DataCmp per word, in
            /// order.
            /// </summary>
            public class TagDataCheck
            {
                public int Dataset;
                public DataCmp[] DataCheck;

                public TagDataCheck(int i_Dataset, DataCmp[] i_DataCheck)
                {
                    Dataset = i_Dataset;
                    DataCheck = i_DataCheck;
                }

                /// <summary>
                /// A word matches when the bits set in DataMask equal the same bits of DataValue.
                /// </summary>
                public struct DataCmp
                {
                    public int DataMask;
                    public int DataValue;

                    public DataCmp(int i_DataMask, int i_DataValue)
                    {
                        DataMask = i_DataMask;
                        DataValue = i_DataValue;
                    }
                }
            }

            /// <summary>
            /// MissingTagPos counts as present when all of CompensatingTagPos are recorded.
            /// </summary>
            public class TagCompRule
            {
                public int MissingTagPos;
                public int[] CompensatingTagPos;

                public TagCompRule(int i_MissingTagPos, int[] i_CompensatingTagPos)
                {
                    MissingTagPos = i_MissingTagPos;
                    CompensatingTagPos = i_CompensatingTagPos;
                }
            }
        }

        // We really have to create our own comparer because the array object will compare references between members (not actual element values)
        private class ByteArrayComparer : IEqualityComparer<byte[]>
        {
            /// <summary>
            /// Compares by content. Two nulls are equal; a null and an array are not; arrays of
            /// different lengths are not; otherwise every byte must match.
            /// </summary>
            public bool Equals(byte[] Array1, byte[] Array2)
            {
                bool res = true;
                if (!((Array1 == null) && (Array2 == null)))
                {
                    res = false;
                    if ((Array1 != null) && (Array2 != null))
                    {
                        int InLen = Array1.Length;

                        if (InLen == Array2.Length)
                        {
                            res = true;
                            for (int i = 0; i < InLen; i++)
                            {
                                if (Array1[i] != Array2[i])
                                {
                                    res = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                return res;
            }

            /// <summary>
            /// Builds a content hash consistent with Equals. Two running sums start at 255; each
            /// byte is added to s1, and s1 is added to s2. After each step, both sums are folded by
            /// adding their bits above the low byte back into it. The result places s2 above s1:
            /// for example, {1} gives s1 = 1, s2 = 1 and a hash of 257. Null hashes to 0.
            /// </summary>
            public int GetHashCode(byte[] Array)
            {
                int res = 0;
                if (Array != null)
                {
                    int Len = Array.Length;
                    int s1 = m_TagIDTagPosition_Max;
                    int s2 = m_TagIDTagPosition_Max;

                    for (int i = 0; i < Len; i++)
                    {
                        s1 += Array[i];
                        s2 += s1;
                        s1 = (s1 & m_TagIDTagPosition_Max) + (s1 >> 8);
                        s2 = (s2 & m_TagIDTagPosition_Max) + (s2 >> 8);
                    }
                    s1 = (s1 & m_TagIDTagPosition_Max) + (s1 >> 8);
                    s2 = (s2 & m_TagIDTagPosition_Max) + (s2 >> 8);
                    res = (s2 << 8) | s1;
                }
                return res;
            }
        }

        /// <summary>
        /// Per-ID tally of the distinct positions seen and the total reads. As a struct it is
        /// copied on every dictionary read, but all copies share the List inside.
        /// </summary>
        private struct TagSelectData
        {
            public List<byte> TagPositions;
            public int TagTotalCnt;

            public TagSelectData(List<byte> i_TagPositions, int i_TagTotalCnt)
            {
                TagPositions = i_TagPositions;
                TagTotalCnt = i_TagTotalCnt;
            }
        }
        #endregion

    }

}
