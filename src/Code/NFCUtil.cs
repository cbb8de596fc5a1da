using System;
using System.Text;
using System.Threading.Tasks;
using uFCoderMulti;
using Zodiac.ViewModels;

namespace Zodiac.Code
{
    /// <summary>
    /// The client's steps with the uFR reader: open and close it, and write the point's payload
    /// onto an initialised NTAG as one NDEF Text record.
    /// </summary>
    internal static class NFCUtil
    {
        // User memory of an NTAG starts at page 4; each page holds 4 bytes.
        private const byte bFirstUserPage = 4;
        private const int iPageSize = 4;

        internal static void read_dll_version()
        {
            try
            {
                vmConsole.fnConsoleMessageAdd("uFR reader library version: " + uFCoder.GetDllVersionStr());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, NFCUtil, [read_dll_version()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the reader off the UI thread. 0 (UFR_OK) means it opened.
        /// </summary>
        internal static async Task<int> reader_open()
        {
            try
            {
                DL_STATUS status = await Task.Run(() => uFCoder.ReaderOpen());

                if (status != DL_STATUS.UFR_OK)
                    vmConsole.fnConsoleMessageAdd("Reader open: " + status);

                return (int)status;
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, NFCUtil, [reader_open()] --> " + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Run once the reader has opened: logs which reader is connected.
        /// </summary>
        internal static void reader_open_do()
        {
            try
            {
                DL_STATUS status = uFCoder.GetReaderSerialNumber(out uint uiSerialNumber);

                if (status == DL_STATUS.UFR_OK)
                    vmConsole.fnConsoleMessageAdd("Reader opened, serial number " + uiSerialNumber.ToString("X8"));
                else
                    vmConsole.fnConsoleMessageAdd("Reader serial number: " + status);
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, NFCUtil, [reader_open_do()] --> " + ex.Message);
            }
        }

        internal static void reader_close_do()
        {
            try
            {
                vmConsole.fnConsoleMessageAdd("Reader closed: " + uFCoder.ReaderClose());
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, NFCUtil, [reader_close_do()] --> " + ex.Message);
            }
        }

        /// <summary>
        /// Writes sText as an NDEF message TLV holding one well-known Text record ("T", language
        /// "en", UTF-8), followed by the terminator TLV, page by page from page 4.
        /// </summary>
        internal static void write_text(string sText)
        {
            try
            {
                byte[] arrText = Encoding.UTF8.GetBytes(sText ?? "");
                byte[] arrLanguage = Encoding.ASCII.GetBytes("en");

                // Payload: status byte (UTF-8, language code length), language code, text.
                byte[] arrPayload = new byte[1 + arrLanguage.Length + arrText.Length];
                arrPayload[0] = (byte)arrLanguage.Length;
                Buffer.BlockCopy(arrLanguage, 0, arrPayload, 1, arrLanguage.Length);
                Buffer.BlockCopy(arrText, 0, arrPayload, 1 + arrLanguage.Length, arrText.Length);

                // Record: MB, ME, well-known type; a short record (SR) when the payload fits one
                // length byte.
                bool bShort = arrPayload.Length < 256;
                byte[] arrRecord = new byte[(bShort ? 4 : 7) + arrPayload.Length];
                int i = 0;
                arrRecord[i++] = (byte)(bShort ? 0xD1 : 0xC1);
                arrRecord[i++] = 0x01;
                if (bShort)
                {
                    arrRecord[i++] = (byte)arrPayload.Length;
                }
                else
                {
                    arrRecord[i++] = (byte)(arrPayload.Length >> 24);
                    arrRecord[i++] = (byte)(arrPayload.Length >> 16);
                    arrRecord[i++] = (byte)(arrPayload.Length >> 8);
                    arrRecord[i++] = (byte)arrPayload.Length;
                }
                arrRecord[i++] = (byte)'T';
                Buffer.BlockCopy(arrPayload, 0, arrRecord, i, arrPayload.Length);

                // TLV: type 0x03, a one-byte length, or 0xFF and two bytes; then terminator 0xFE.
                bool bShortTlv = arrRecord.Length < 255;
                byte[] arrTlv = new byte[(bShortTlv ? 2 : 4) + arrRecord.Length + 1];
                i = 0;
                arrTlv[i++] = 0x03;
                if (bShortTlv)
                {
                    arrTlv[i++] = (byte)arrRecord.Length;
                }
                else
                {
                    arrTlv[i++] = 0xFF;
                    arrTlv[i++] = (byte)(arrRecord.Length >> 8);
                    arrTlv[i++] = (byte)arrRecord.Length;
                }
                Buffer.BlockCopy(arrRecord, 0, arrTlv, i, arrRecord.Length);
                arrTlv[arrTlv.Length - 1] = 0xFE;

                byte[] arrKey = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

                for (int iOffset = 0; iOffset < arrTlv.Length; iOffset += iPageSize)
                {
                    byte[] arrPage = new byte[iPageSize];
                    Buffer.BlockCopy(arrTlv, iOffset, arrPage, 0, Math.Min(iPageSize, arrTlv.Length - iOffset));

                    DL_STATUS status = uFCoder.BlockWrite_PK(arrPage, (byte)(bFirstUserPage + iOffset / iPageSize), 0x60, arrKey);
                    if (status != DL_STATUS.UFR_OK)
                    {
                        vmConsole.fnConsoleMessageAdd("NDEF write failed at page " + (bFirstUserPage + iOffset / iPageSize) + ": " + status);
                        uFCoder.ReaderUISignal(2, 2);
                        return;
                    }
                }

                vmConsole.fnConsoleMessageAdd("NDEF text written, " + arrText.Length + " bytes");
            }
            catch (Exception ex)
            {
                vmConsole.fnConsoleMessageAdd("Exception in Zodiac Pro Client, NFCUtil, [write_text()] --> " + ex.Message);
            }
        }
    }
}
