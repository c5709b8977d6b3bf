/*
 * Groups byte constants for the LCP protocol: baud and transmit-enable selector codes, message and
 * data size limits, node addressing, status byte bit flags and response codes that results can be
 * compared against.
 */
namespace LiquidControls
{
    // PCE constant corresponding to LCP.h in *IPL_LCPLib_4.1.8 zip*
    public static class LCPCE
    {
        /// <summary>
        /// Nested static class, so values are referenced as LCPCE.LCPConstants.Name.
        /// </summary>
        public static class LCPConstants
        {
            public const byte LCP_PID_Host = 0;
            /// <summary>
            /// Baud selectors run from 0 (115200) down in speed to 5 (2400); LCP_NumBauds is the
            /// count, 6, usable as an exclusive upper bound.
            /// </summary>
            public const byte LCP_Baud115200 = 0;
            public const byte LCP_Baud57600 = 1;
            public const byte LCP_Baud19200 = 2;
            public const byte LCP_Baud9600 = 3;
            public const byte LCP_Baud4800 = 4;
            public const byte LCP_Baud2400 = 5;
            public const byte LCP_NumBauds = 6;

            /// <summary>
            /// Transmit-enable selectors run from 0 to 6, and LCP_NumTXEnables is their count, 7,
            /// usable as an exclusive upper bound.
            /// </summary>
            public const byte LCP_TXEnableNone = 0;
            public const byte LCP_TXEnable_RTS = 1;
            public const byte LCP_TXEnableRTS = 2;
            public const byte LCP_TXEnable_DTR = 3;
            public const byte LCP_TXEnableDTR = 4;
            public const byte LCP_TXEnable_RTS_DTR = 5;
            public const byte LCP_TXEnableRTSDTR = 6;
            public const byte LCP_NumTXEnables = 7;

            public const byte LCP_MsgOverhead = 8;
            public const byte LCP_MsgOverheadLimit = 14;
            public const int LCP_MsgSizeLimit = 523;
            /// <summary>
            /// 255 is the largest value a byte holds, so a data length always fits in one byte.
            /// </summary>
            public const byte LCP_DataSizeLimit = 255;
            /// <summary>
            /// Node address 0 is the broadcast value, and the address limit 255 is also the byte
            /// maximum.
            /// </summary>
            public const byte LCP_BroadcastNode = 0;
            public const byte LCP_NodeAddressLimit = 255;

            public const byte LCPZ_NameAndRevision = 15;

            public const byte LCP_StatusMsgID = 1;

            // LCP Status Byte

            public const byte LCP_StatusSynchronize = 0x02;
            /// <summary>
            /// CheckRequest and Busy share bit 0x04, and AbortRequest and Aborted share 0x08, so
            /// testing a status byte against one flag also matches its pair.
            /// </summary>
            public const byte LCP_StatusCheckRequest = 0x04;
            public const byte LCP_StatusBusy = 0x04;
            public const byte LCP_StatusAbortRequest = 0x08;
            public const byte LCP_StatusAborted = 0x08;
            public const byte LCP_StatusNoRequest = 0x10;
            /// <summary>
            /// Each status flag is a single bit, so flags are tested with a bitwise AND, e.g.
            /// (status &amp; LCP_StatusReply) != 0.
            /// </summary>
            public const byte LCP_StatusOverrun = 0x20;
            public const byte LCP_StatusUnsupported = 0x40;
            public const byte LCP_StatusReply = 0x80;

            // LCP PCE Response Codes

            public const byte LCPR_OK = (byte)0x00;

            /// <summary>
            /// Error codes run without gaps from 0xC8 to 0xD9; LCPR_OK, 0, is the only success code
            /// defined here.
            /// </summary>
            public const byte LCPR_AlreadyInstalled = (byte)0xC8;
            public const byte LCPR_BadNameAndRevision = (byte)0xC9;
            public const byte LCPR_BadNodeAddress = (byte)0xCA;
            public const byte LCPR_BadBaseAddress = (byte)0xCB;
            public const byte LCPR_BadIRQ = (byte)0xCC;
            public const byte LCPR_BadBaudRate = (byte)0xCD;
            public const byte LCPR_BadTimeout = (byte)0xCE;
            public const byte LCPR_BadTXEnable = (byte)0xCF;

            public const byte LCPR_NULLPointer = (byte)0xD0;
            public const byte LCPR_NoRequestActive = (byte)0xD1;
            public const byte LCPR_NoResponse = (byte)0xD2;
            public const byte LCPR_RequestAborted = (byte)0xD3;
            public const byte LCPR_UnsupportedCommand = (byte)0xD4;
            public const byte LCPR_BufferOverflow = (byte)0xD5;
            public const byte LCPR_Busy = (byte)0xD6;
            public const byte LCPR_NotInstalled = (byte)0xD7;
            public const byte LCPR_MemoryAllocation = (byte)0xD8;
            public const byte LCPR_MissingMHz = (byte)0xD9;
        }
    }
}
