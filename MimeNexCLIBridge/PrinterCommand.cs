/*
 * Wraps a printer's native library and a smart card connection behind calls that return int status
 * codes. initializeX picks a loader by model and connection string, but only while no library
 * handle is held. It also records the model in a static field that later sizes image transfers,
 * and Finish or Dispose frees the library again. Card and film commands branch on the integer
 * ConnectionType field: 1 routes to CallNetworkPrintAPI with an operation code, and other values
 * go to CallUSBPrintAPI or return -10. Most smart card wrappers require ConnectionType 0 and use
 * static handles shared by every instance.
 */
using System;

namespace MimeNexCLIBridge
{
    public partial class PrinterCommand : IDisposable
    {
        /// <summary>
        /// Static, so the model from the latest initializeX call applies to all instances; while it
        /// is null, imageOut uses the non-K60 length.
        /// </summary>
        private static string printer_model;
        private static unsafe uint* hContext;
        private static unsafe uint* hCardHandle;
        private static unsafe sbyte* mszReader;
        private static unsafe char* mszReader2;
        /// <summary>
        /// Card handle passed to every M_SCard wrapper below.
        /// </summary>
        private static uint hCardHandle2;
        private static uint hContext2;
        public unsafe HINSTANCE__* hDll;
        public unsafe HINSTANCE__* ic_hDll;
        /// <summary>
        /// 1 selects the network path and 0 enables the smart card wrappers. This is separate from
        /// the string parameter of the same name in initializeX.
        /// </summary>
        public int ConnectionType;

        private int ImportFunction_K60_USB_temp()
        {
            return -1;
        }

        /// <summary>
        /// Maps a magnetic format to a track number, for example 23 gives 1, 36 gives 2 and 54
        /// gives 3.
        /// </summary>
        private int GetMGTrackNumberForLAN(int MG_Format)
        {
            if (MG_Format >= 22 && MG_Format <= 24)
                return 1;
            if (MG_Format == 36)
                return 2;
            if (MG_Format == 52 || MG_Format == 54 || MG_Format == 55)
                return 3;
            // Unlisted formats return -1, except format 7, which returns 0.
            return MG_Format == 7 ? 0 : -1;
        }

        /// <summary>
        /// Assembles four bytes little-endian, so bytes 01 02 00 00 give 0x0201 = 513. A fourth
        /// byte of 0x80 or more makes the result negative.
        /// </summary>
        private unsafe int PrintersNumberBuffToInt(sbyte* buffer)
        {
            return (((byte)buffer[3] << 8 | (byte)buffer[2]) << 8 | (byte)buffer[1]) << 8 | (byte)buffer[0];
        }

        public unsafe PrinterCommand()
        {
            this.hDll = null;
            this.ic_hDll = null;
        }

        /// <summary>
        /// Ignores the FreeLibrary result and clears the handle regardless, unlike Finish.
        /// </summary>
        private unsafe void ReleaseLibrary()
        {
            if (this.hDll != null)
                NativeMethods.FreeLibrary(this.hDll);
            this.hDll = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseLibrary();
            }
        }

        public unsafe int canPrinterCommand()
        {
            return this.hDll == null ? 0 : 1;
        }

        /// <summary>
        /// If FreeLibrary reports failure, returns -1 and keeps the handle, so canPrinterCommand
        /// still answers 1.
        /// </summary>
        public unsafe int Finish()
        {
            if (this.hDll != null && NativeMethods.FreeLibrary(this.hDll) == 0)
                return -1;
            // Cleared as in ReleaseLibrary(), so that canPrinterCommand answers 0 and initializeX can load again.
            this.hDll = null;
            return 0;
        }

        /// <summary>
        /// Returns -1 when a library is already loaded or when the model or connection string is
        /// not recognized. A known model is stored even if the connection string matches neither
        /// "USB" nor "LAN".
        /// </summary>
        public unsafe int initializeX(string Model, string ConnectionType)
        {
            int result = -1;
            if (this.hDll == null)
            {
                if (Model == "K30")
                {
                    PrinterCommand.printer_model = "K30";
                    if (ConnectionType == "USB")
                        result = this.ImportFunction_K30_USB();
                    if (ConnectionType == "LAN")
                        result = this.ImportFunction_K30_LAN();
                }
                if (Model == "K60")
                {
                    PrinterCommand.printer_model = "K60";
                    if (ConnectionType == "USB")
                        result = this.ImportFunction_K60_USB();
                    if (ConnectionType == "LAN")
                        result = this.ImportFunction_K60_LAN();
                }
            }
            return result;
        }

        /// <summary>
        /// Operation 0 with -1 in every slot the check does not use.
        /// </summary>
        public int testUnitReadyX(string IpAddr, ref int ErrCode)
        {
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(0, IpAddr, ref ErrCode, -1, -1, -1, -1);
            else
                return this.CallUSBPrintAPI(0, IpAddr, ref ErrCode, -1, -1, -1, -1);
        }

        /// <summary>
        /// Uses the five-argument network overload with a trailing 0; there is no USB path, so
        /// other connection types get -10.
        /// </summary>
        public unsafe int Rezero(string IpAddr, ref int ErrCode, int iAction)
        {
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(0, IpAddr, ref ErrCode, iAction, 0);
            else
                return -10;
        }

        public int m_load(string IpAddr, ref int ErrCode, int CardPosition, int Flip, int FilmInit, int Immed)
        {
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(1, IpAddr, ref ErrCode, CardPosition, Flip, FilmInit, Immed);
            else
                return this.CallUSBPrintAPI(1, IpAddr, ref ErrCode, CardPosition, Flip, FilmInit, Immed);
        }

        public int m_move(string IpAddr, ref int ErrCode, int CardPosition, int Flip, int FilmInit, int Immed)
        {
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(2, IpAddr, ref ErrCode, CardPosition, Flip, FilmInit, Immed);
            else
                return this.CallUSBPrintAPI(2, IpAddr, ref ErrCode, CardPosition, Flip, FilmInit, Immed);
        }

        public unsafe int imageOut(string IpAddr, ref int ErrCode, int iColor, byte* pbyPlane, int iBuffer)
        {
            // The caller's buffer size is not used; the length comes from the stored model, with
            // only "K60" taking the larger value.
            int iLength = PrinterCommand.printer_model != "K60" ? 687904 : 2751616;
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(0, IpAddr, ref ErrCode, iColor, pbyPlane, iLength, iBuffer, -1, -1, -1);
            else
                return -10;
        }

        public unsafe int LUTOut(string IpAddr, ref int ErrCode, int iColor, byte* pbyPlane, int iLength)
        {
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(3, IpAddr, ref ErrCode, iColor, pbyPlane, iLength, -1, -1, -1, -1);
            else
                return -10;
        }

        public unsafe int Print_On_Film(string IpAddr, ref int ErrCode, int iColor, int iBuffer, int Immed)
        {
            // Passes a zero plane pointer and -1 length, because the image was already sent by
            // imageOut into buffer iBuffer.
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(1, IpAddr, ref ErrCode, iColor, 0, -1, iBuffer, -1, -1, Immed);
            else
                return -10;
        }

        public unsafe int Print_On_Card(string IpAddr, ref int ErrCode, int iBuffer, int iDest, int iFlip, int Immed)
        {
            // Card printing takes no colour, so 0 fills that slot; iDest and iFlip fill the slots
            // that film printing leaves at -1.
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(2, IpAddr, ref ErrCode, 0, 0, -1, iBuffer, iDest, iFlip, Immed);
            else
                return -10;
        }

        public unsafe int SecurityPrint_On_Card(string IpAddr, ref int ErrCode, int iColor, int iBuffer, int Immed)
        {
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(4, IpAddr, ref ErrCode, iColor, 0, -1, iBuffer, -1, -1, Immed);
            else
                return -10;
        }

        public int M_SCardDisconnect(uint dwDisposition)
        {
            if (this.ConnectionType != 0)
                return -10;
            // Returns 0 on success and -1 for any nonzero smart card result.
            return NativeMethods.SCardDisconnect(PrinterCommand.hCardHandle2, dwDisposition) == 0 ? 0 : -1;
        }

        public int M_SCardReleaseContext()
        {
            if (this.ConnectionType != 0)
                return -10;
            return NativeMethods.SCardReleaseContext(PrinterCommand.hContext2) == 0 ? 0 : -1;
        }

        public unsafe int M_SCardStatus(sbyte** mzReaderName, uint* pcchReaderLen, uint* pdwState, uint* pdwProtocol, byte* pbAtr, uint* pcbAtrLen)
        {
            if (this.ConnectionType != 0)
                return -10;
            *(int*)pcchReaderLen = -1;
            return NativeMethods.SCardStatusW(PrinterCommand.hCardHandle2, (char*)mzReaderName, pcchReaderLen, pdwState, pdwProtocol, pbAtr, pcbAtrLen);
        }

        public unsafe int M_SCardGetAttrib(uint dwAttrId, byte* pbAtr, uint* pcbAtrLen)
        {
            if (this.ConnectionType != 0)
                return -10;
            *(int*)pcbAtrLen = -1;
            return NativeMethods.SCardGetAttrib(PrinterCommand.hCardHandle2, dwAttrId, pbAtr, pcbAtrLen);
        }

        public unsafe int M_SCardSetAttrib(uint dwAttrId, byte* pbAtr, uint cbAtrLen)
        {
            if (this.ConnectionType != 0)
                return -10;
            int result = NativeMethods.SCardSetAttrib(PrinterCommand.hCardHandle2, dwAttrId, pbAtr, cbAtrLen);
            // A result of 50 is returned negated; every other result passes through unchanged.
            return result == 50 ? -50 : result;
        }

        public unsafe int M_SCardControl(uint ControlCode, void* SendBuffer, uint SendLength, void* ReceiveBuffer, uint ReceiveLength, uint* IpBytesReturned)
        {
            // Unlike the other smart card wrappers, this one does not check ConnectionType and
            // returns the raw WinSCard result.
            return NativeMethods.SCardControl(PrinterCommand.hCardHandle2, ControlCode, SendBuffer, SendLength, ReceiveBuffer, ReceiveLength, IpBytesReturned);
        }

        public unsafe int ICControl_LAN(string IpAddr, ref int ErrCode, int iICType, int iAction)
        {
            // Uses the same five-argument overload as Rezero, with the IC type and action followed
            // by 0.
            return this.ConnectionType == 1 ? this.CallNetworkPrintAPI(0, IpAddr, ref ErrCode, iICType, iAction, 0) : -10;
        }

        public void Dispose()
        {
            this.Dispose(true);
            // No finalizer is declared here, so Dispose(false) would release nothing. Suppressing
            // finalization only skips work for derived types.
            GC.SuppressFinalize(this);
        }
    }
}
