using System;
using System.Runtime.InteropServices;

namespace MimeNexCLIBridge
{
    public partial class PrinterCommand : IDisposable
    {
        private static string printer_model;
        private static unsafe uint* hContext;
        private static unsafe uint* hCardHandle;
        private static unsafe sbyte* mszReader;
        private static unsafe char* mszReader2;
        private static uint hCardHandle2;
        private static uint hContext2;
        public unsafe HINSTANCE__* hDll;
        public unsafe HINSTANCE__* ic_hDll;
        public int ConnectionType;

        private int ImportFunction_K60_USB_temp()
        {
            return -1;
        }

        private int GetMGTrackNumberForLAN(int MG_Format)
        {
            // Formats 22 to 24 map to track 1, 36 to track 2, and 52, 54 or 55 to track 3.
            if (MG_Format >= 22 && MG_Format <= 24)
                return 1;
            if (MG_Format == 36)
                return 2;
            if (MG_Format == 52 || MG_Format == 54 || MG_Format == 55)
                return 3;
            int num = 0;
            // Unlisted formats return ~0 = -1, except format 7, which returns 0.
            if (MG_Format != 7)
                num = ~num;
            return num;
        }

        private unsafe int PrintersNumberBuffToInt(sbyte* buffer)
        {
            // Assembles a little-endian 32-bit value from four bytes, lowest first. Each byte is
            // cast to byte before shifting, so a negative sbyte does not spread its sign. Bytes
            // 0x01,0x02,0x00,0x00 give 0x0201 = 513.
            return ((((int)(byte)*(buffer + 3) << 8 | (int)(byte)*(buffer + 2)) << 8 | (int)(byte)*(buffer + 1)) << 8 | (int)(byte)*buffer);
        }

        public unsafe PrinterCommand()
        {
            this.hDll = (HINSTANCE__*)null;
            this.ic_hDll = (HINSTANCE__*)null;
            this.hDll = (HINSTANCE__*)null;
            this.ic_hDll = (HINSTANCE__*)null;
        }

        private unsafe void nf()
        {
            HINSTANCE__* ptr = this.hDll;
            if (ptr != (HINSTANCE__*)null)
                Module1.FreeLibrary(ptr);
            // Cleared so that a later initializeX can load a library again.
            this.hDll = (HINSTANCE__*)null;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // With false nothing is released.
            if (A_0)
            {
                this.nf();
            }
        }

        public unsafe int canPrinterCommand()
        {
            int num = this.hDll == (HINSTANCE__*)null ? 0 : 1;
            return num;
        }

        public unsafe int Finish()
        {
            HINSTANCE__* ptr = this.hDll;
            if (ptr != (HINSTANCE__*)null && Module1.FreeLibrary(ptr) == 0)
                return -1;
            // Cleared as in nf(), so that canPrinterCommand answers 0 and initializeX can load again.
            this.hDll = (HINSTANCE__*)null;
            return 0;
        }

        public unsafe int initializeX(string Model, string ConnectionType)
        {
            int num = -1;
            // Returns -1 when a library is already loaded or the model or connection string is
            // unmatched. printer_model is still set for K30 or K60 even if the connection string
            // matches neither.
            if (this.hDll == (HINSTANCE__*)null)
            {
                if (Model == "K30")
                {
                    PrinterCommand.printer_model = "K30";
                    if (ConnectionType == "USB")
                        num = this.ImportFunction_K30_USB();
                    if (ConnectionType == "LAN")
                        num = this.ImportFunction_K30_LAN();
                }
                if (Model == "K60")
                {
                    PrinterCommand.printer_model = "K60";
                    if (ConnectionType == "USB")
                        num = this.ImportFunction_K60_USB();
                    if (ConnectionType == "LAN")
                        num = this.ImportFunction_K60_LAN();
                }
            }
            return num;
        }

        public int testUnitReadyX(string IpAddr, ref int ErrCode)
        {
            // Type 1 goes to the network API and any other value to USB. The -1 arguments fill the
            // unused parameters.
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(0, IpAddr, ref ErrCode, -1, -1, -1, -1);
            else
                return this.CallUSBPrintAPI(0, IpAddr, ref ErrCode, -1, -1, -1, -1);
        }

        public unsafe int Rezero(string IpAddr, ref int ErrCode, int iAction)
        {
            // Network only; other connection types return -10.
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
            int num = 687904;
            // printer_model is static, so the last initializeX on any instance decides the length.
            // K60 uses 2751616, four times 687904. Every other model, or no initialisation at all,
            // uses 687904.
            int iLength = PrinterCommand.printer_model != "K60" ? num : 2751616;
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
            if (this.ConnectionType == 1)
                return this.CallNetworkPrintAPI(1, IpAddr, ref ErrCode, iColor, 0, -1, iBuffer, -1, -1, Immed);
            else
                return -10;
        }

        public unsafe int Print_On_Card(string IpAddr, ref int ErrCode, int iBuffer, int iDest, int iFlip, int Immed)
        {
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
            // Smart card calls apply only to connection type 0; any other type returns -10.
            if (this.ConnectionType != 0)
                return -10;
            int num1 = Module1.SCardDisconnect(PrinterCommand.hCardHandle2, dwDisposition);
            int num2 = -1;
            // ~(-1) is 0, so this returns 0 on success and -1 for any nonzero smart card result.
            if (0 == num1)
                num2 = ~num2;
            return num2;
        }

        public int M_SCardReleaseContext()
        {
            if (this.ConnectionType != 0)
                return -10;
            int num1 = Module1.SCardReleaseContext(PrinterCommand.hContext2);
            int num2 = -1;
            // Returns 0 on success and -1 for any failure code.
            if (0 == num1)
                num2 = ~num2;
            return num2;
        }

        public unsafe int M_SCardStatus(sbyte** mzReaderName, uint* pcchReaderLen, uint* pdwState, uint* pdwProtocol, byte* pbAtr, uint* pcbAtrLen)
        {
            if (this.ConnectionType != 0)
                return -10;
            *(int*)pcchReaderLen = -1;
            return Module1.SCardStatusW(PrinterCommand.hCardHandle2, (char*)mzReaderName, pcchReaderLen, pdwState, pdwProtocol, pbAtr, pcbAtrLen);
        }

        public unsafe int M_SCardGetAttrib(uint dwAttrId, byte* pbAtr, uint* pcbAtrLen)
        {
            if (this.ConnectionType != 0)
                return -10;
            *(int*)pcbAtrLen = -1;
            return Module1.SCardGetAttrib(PrinterCommand.hCardHandle2, dwAttrId, pbAtr, pcbAtrLen);
        }

        public unsafe int M_SCardSetAttrib(uint dwAttrId, byte* pbAtr, uint cbAtrLen)
        {
            if (this.ConnectionType != 0)
                return -10;
            int num1 = Module1.SCardSetAttrib(PrinterCommand.hCardHandle2, dwAttrId, pbAtr, cbAtrLen);
            // A result of 50 is returned negated as -50. Every other code, including 0 for
            // success, passes through unchanged.
            int num2 = num1 == 50 ? -50 : num1;
            return num2;
        }

        public unsafe int M_SCardControl(uint ControlCode, void* SendBuffer, uint SendLength, void* ReceiveBuffer, uint ReceiveLength, uint* IpBytesReturned)
        {
            return Module1.SCardControl(PrinterCommand.hCardHandle2, ControlCode, SendBuffer, SendLength, ReceiveBuffer, ReceiveLength, IpBytesReturned);
        }

        public unsafe int ICControl_LAN(string IpAddr, ref int ErrCode, int iICType, int iAction)
        {
            int num = this.ConnectionType == 1 ? this.CallNetworkPrintAPI(0, IpAddr, ref ErrCode, iICType, iAction, 0) : -10;
            return num;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize((object)this);
        }
    }
}
