// Stand-in for the uFR reader library (uFCoderMulti.uFCoder), which wraps the reader maker's
// native DLL; on a real Windows install the maker's library replaces it. It holds only the members
// that the Zodiac client calls, and simulates one reader with one NTAG213 tag in memory: pages are
// written and read back, and the lock bytes make pages read-only as on a real tag. Each ReaderOpen
// places a fresh blank tag on the reader, as a user places a new tag for each point.
using System;

namespace uFCoderMulti
{
    public enum DL_STATUS
    {
        UFR_OK = 0,
        UFR_READER_NOT_OPENED,
        UFR_NO_CARD,
        UFR_PARAMETERS_ERROR,
        UFR_WRITE_PROTECTED_PAGE
    }

    public enum DLOGIC_CARD_TYPE
    {
        DL_NO_CARD = 0,
        DL_NTAG_203,
        DL_NTAG_210,
        DL_NTAG_212,
        DL_NTAG_213,
        DL_NTAG_215,
        DL_NTAG_216
    }

    public static class uFCoder
    {
        private const int iPageSize = 4;
        // NTAG213: pages 0 to 44; user memory is pages 4 to 39.
        private const int iPageCount = 45;
        private const int iDynamicLockPage = 40;

        private static bool bReaderOpen = false;
        private static byte[] arrTag = fnNewTag();

        private static byte[] fnNewTag()
        {
            byte[] arrPages = new byte[iPageCount * iPageSize];
            // Pages 0 and 1 hold the tag's serial number.
            byte[] arrUid = { 0x04, 0x5A, 0x13, 0x21, 0x7C, 0x42, 0x80, 0x01 };
            Buffer.BlockCopy(arrUid, 0, arrPages, 0, arrUid.Length);
            return arrPages;
        }

        public static string GetDllVersionStr()
        {
            return "uFCoder stand-in " + typeof(uFCoder).Assembly.GetName().Version;
        }

        public static DL_STATUS ReaderOpen()
        {
            arrTag = fnNewTag();
            bReaderOpen = true;
            return DL_STATUS.UFR_OK;
        }

        public static DL_STATUS ReaderClose()
        {
            bReaderOpen = false;
            return DL_STATUS.UFR_OK;
        }

        public static DL_STATUS GetReaderSerialNumber(out uint lpulSerialNumber)
        {
            lpulSerialNumber = bReaderOpen ? 0x5A000001u : 0u;
            return bReaderOpen ? DL_STATUS.UFR_OK : DL_STATUS.UFR_READER_NOT_OPENED;
        }

        public static DL_STATUS ReaderUISignal(byte light_signal_mode, byte beep_signal_mode)
        {
            return bReaderOpen ? DL_STATUS.UFR_OK : DL_STATUS.UFR_READER_NOT_OPENED;
        }

        public static unsafe DL_STATUS GetDlogicCardType(byte* lpucCardType)
        {
            if (!bReaderOpen)
                return DL_STATUS.UFR_READER_NOT_OPENED;

            *lpucCardType = (byte)DLOGIC_CARD_TYPE.DL_NTAG_213;
            return DL_STATUS.UFR_OK;
        }

        /// <summary>
        /// Writes the capability container (NDEF, 144 bytes of data) and an empty NDEF message.
        /// </summary>
        public static DL_STATUS ndef_card_initialization()
        {
            DL_STATUS status = BlockWrite_PK(new byte[] { 0xE1, 0x10, 0x12, 0x00 }, 3, 0x60, null);
            if (status != DL_STATUS.UFR_OK)
                return status;

            return BlockWrite_PK(new byte[] { 0x03, 0x00, 0xFE, 0x00 }, 4, 0x60, null);
        }

        /// <summary>
        /// Reads one 4-byte page into the start of data. The key is not checked.
        /// </summary>
        public static DL_STATUS BlockRead_PK(byte[] data, byte block_address, byte auth_mode, byte[] key)
        {
            if (!bReaderOpen)
                return DL_STATUS.UFR_READER_NOT_OPENED;
            if (block_address >= iPageCount || data == null || data.Length < iPageSize)
                return DL_STATUS.UFR_PARAMETERS_ERROR;

            Buffer.BlockCopy(arrTag, block_address * iPageSize, data, 0, iPageSize);
            return DL_STATUS.UFR_OK;
        }

        /// <summary>
        /// Writes the first bytes of data (up to 4) to one page. Pages 0 and 1 are read-only; the
        /// lock bytes in pages 2 and 40 can only be set, and once set they protect their pages.
        /// </summary>
        public static DL_STATUS BlockWrite_PK(byte[] data, byte block_address, byte auth_mode, byte[] key)
        {
            if (!bReaderOpen)
                return DL_STATUS.UFR_READER_NOT_OPENED;
            if (block_address >= iPageCount || data == null)
                return DL_STATUS.UFR_PARAMETERS_ERROR;
            if (block_address < 2 || fnIsLocked(block_address))
                return DL_STATUS.UFR_WRITE_PROTECTED_PAGE;

            int iOffset = block_address * iPageSize;
            for (int i = 0; i < Math.Min(data.Length, iPageSize); i++)
            {
                if (block_address == 2 || block_address == iDynamicLockPage)
                    arrTag[iOffset + i] |= data[i];
                else
                    arrTag[iOffset + i] = data[i];
            }
            return DL_STATUS.UFR_OK;
        }

        private static bool fnIsLocked(int iPage)
        {
            if (iPage >= 3 && iPage <= 15)
                return arrTag[2 * iPageSize + 2] != 0 || arrTag[2 * iPageSize + 3] != 0;
            if (iPage >= 16 && iPage < iDynamicLockPage)
                return arrTag[iDynamicLockPage * iPageSize] != 0;
            return false;
        }
    }
}
