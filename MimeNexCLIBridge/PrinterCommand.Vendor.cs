/*
 * Calls a vendor printer library loaded at run time, resolving each export by name and invoking it
 * through an unmanaged function pointer of that export's signature. hDll, set by the
 * ImportFunction_* methods, serves every printer call; hScanDll, set by the LoadDLL_* methods,
 * serves only the printer scans, which fall back to hDll when it is null. Export finds a name,
 * Call and CallAt run it or answer -1 when it is missing, and CallAt also pins the address string
 * and the status. Smart card calls use winscard with static handles on USB and the library's
 * NetSCard exports on LAN.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MimeNexCLIBridge
{
    public partial class PrinterCommand
    {
        /// <summary>
        /// The library loaded last by LoadDLL_*, which scanPrinter, scanPrinterNext and printerList use until
        /// initializeX loads one.
        /// </summary>
        private unsafe HINSTANCE__* hScanDll;

        /// <summary>
        /// A vendor call that takes the printer's address and its status.
        /// </summary>
        private unsafe delegate int AddressedCall(IntPtr function, byte* IpAddr, int* ErrCode);

        /// <summary>
        /// Vendor functions by the first argument of CallNetworkPrintAPI, one table per form.
        /// </summary>
        private static readonly string[] TwoIntAPI = { "Rezero" };
        private static readonly string[] ThreeIntAPI = { "ICControl" };
        /// <summary>
        /// Each table maps the index n of the matching CallNetworkPrintAPI overload to an export
        /// name: with four ints, n = 0 calls "testUnitReady" and n = 2 calls "move". An n past the
        /// table's end throws IndexOutOfRangeException before any export is looked up.
        /// </summary>
        private static readonly string[] FourIntAPI = { "testUnitReady", "load", "move" };
        /// <summary>
        /// PlaneAPI serves both plane overloads, the one passing the plane as a pointer and the one
        /// passing an int in its place.
        /// </summary>
        private static readonly string[] PlaneAPI = { "imageOut", "printOnFilm", "printOnCard", "LUTOut", "securityPrint" };

        #region Library loading

        /// <summary>
        /// connectionType is 0 for the USB libraries and 1 for the LAN ones.
        /// getVendorIdentifiation, readPosition and writeMG choose their LAN form on 1, and each
        /// smart card method answers -10 unless the value is the one its path needs.
        /// </summary>
        private int ImportFunction_K30_USB() { return this.Import("K30_USB", 0); }
        private int ImportFunction_K30_LAN() { return this.Import("K30_LAN", 1); }
        private int ImportFunction_K60_USB() { return this.Import("K60_USB", 0); }
        private int ImportFunction_K60_LAN() { return this.Import("K60_LAN", 1); }

        /// <summary>
        /// Loads the vendor library of a model and connection for every call; 0 loaded, -1 not found.
        /// </summary>
        private unsafe int Import(string library, int connectionType)
        {
            // This frees any scan library first and leaves hScanDll null, so after an import
            // scanPrinter and printerList resolve their exports in the library loaded here.
            this.LoadDLL(null);
            this.hDll = NativeMethods.LoadLibrary(library);
            // ConnectionType is set even when loading fails. A failed LAN import still routes the
            // branching methods to their LAN forms, where the missing export answers -1.
            this.ConnectionType = connectionType;
            return this.hDll == null ? -1 : 0;
        }

        /// <summary>
        /// Each LoadDLL_* call only replaces the scan library. ConnectionType and the hDll used by
        /// printer calls come from the ImportFunction_* methods.
        /// </summary>
        public int LoadDLL_K60_USB() { return this.LoadDLL("K60_USB"); }
        public int LoadDLL_K30_USB() { return this.LoadDLL("K30_USB"); }
        public int LoadDLL_K60_LAN() { return this.LoadDLL("K60_LAN"); }
        public int LoadDLL_K30_LAN() { return this.LoadDLL("K30_LAN"); }

        /// <summary>
        /// Loads a vendor library for the printer scans, in place of the one loaded before (null frees it only);
        /// 0 loaded, -1 not found.
        /// </summary>
        private unsafe int LoadDLL(string library)
        {
            // Only one scan library is held at a time: the previous one is freed before the new
            // load. LoadDLL(null) stops after the free, leaves hScanDll null and answers -1.
            if (this.hScanDll != null)
                NativeMethods.FreeLibrary(this.hScanDll);
            this.hScanDll = library == null ? null : NativeMethods.LoadLibrary(library);
            return this.hScanDll == null ? -1 : 0;
        }

        /// <summary>
        /// Calls an export of the loaded library; -1 when no library or no such export is there.
        /// </summary>
        private unsafe int Call(string name, Func<IntPtr, int> call, bool scan = false)
        {
            // The delegate runs only when the export exists, so a missing library or name answers
            // -1 without touching any of the caller's pointers.
            IntPtr function = this.Export(name, scan);
            return function == IntPtr.Zero ? -1 : call(function);
        }

        /// <summary>
        /// Address of an export of the loaded library, or of the scan library; IntPtr.Zero when there is none.
        /// </summary>
        private unsafe IntPtr Export(string name, bool scan)
        {
            // The scan library is used only for scan calls, and only while it is loaded. For
            // example, after LoadDLL_K30_LAN and then ImportFunction_K60_USB, hScanDll is null
            // again, so scanPrinter resolves in K60_USB.
            HINSTANCE__* library = scan && this.hScanDll != null ? this.hScanDll : this.hDll;
            return library == null ? IntPtr.Zero : NativeMethods.GetProcAddress(library, name);
        }

        /// <summary>
        /// Calls an export that takes the printer's address and fills ErrCode with its status; without the
        /// export ErrCode is -1 too.
        /// </summary>
        private unsafe int CallAt(string name, string IpAddr, ref int ErrCode, AddressedCall call)
        {
            IntPtr function = this.Export(name, false);
            if (function == IntPtr.Zero)
            {
                ErrCode = -1;
                return -1;
            }
            fixed (byte* ip = Encoding.ASCII.GetBytes(IpAddr + "\0"))
            fixed (int* err = &ErrCode)
                return call(function, ip, err);
        }

        #endregion

        #region Network and addressed calls

        private unsafe int CallNetworkPrintAPI(int n, string IpAddr, ref int ErrCode, int a, int b)
        {
            // Every network form passes the address and the status pointer first, then its own
            // arguments in order. Here n indexes TwoIntAPI, whose only entry is "Rezero".
            return this.CallAt(TwoIntAPI[n], IpAddr, ref ErrCode, (f, ip, err) => ((delegate* unmanaged<byte*, int*, int, int, int>)f)(ip, err, a, b));
        }

        private unsafe int CallNetworkPrintAPI(int n, string IpAddr, ref int ErrCode, int a, int b, int c)
        {
            return this.CallAt(ThreeIntAPI[n], IpAddr, ref ErrCode, (f, ip, err) => ((delegate* unmanaged<byte*, int*, int, int, int, int>)f)(ip, err, a, b, c));
        }

        private unsafe int CallNetworkPrintAPI(int n, string IpAddr, ref int ErrCode, int a, int b, int c, int d)
        {
            return this.CallAt(FourIntAPI[n], IpAddr, ref ErrCode, (f, ip, err) => ((delegate* unmanaged<byte*, int*, int, int, int, int, int>)f)(ip, err, a, b, c, d));
        }

        /// <summary>
        /// The two plane overloads differ only in the fourth native argument: this one passes a
        /// pointer to the plane bytes, the next an int in the same slot. Both take their name from
        /// PlaneAPI, such as "imageOut" for n = 0.
        /// </summary>
        private unsafe int CallNetworkPrintAPI(int n, string IpAddr, ref int ErrCode, int iColor, byte* pbyPlane, int iLength, int iBuffer, int iDest, int iFlip, int Immed)
        {
            return this.CallAt(PlaneAPI[n], IpAddr, ref ErrCode, (f, ip, err) => ((delegate* unmanaged<byte*, int*, int, byte*, int, int, int, int, int, int>)f)(ip, err, iColor, pbyPlane, iLength, iBuffer, iDest, iFlip, Immed));
        }

        private unsafe int CallNetworkPrintAPI(int n, string IpAddr, ref int ErrCode, int iColor, int iPlane, int iLength, int iBuffer, int iDest, int iFlip, int Immed)
        {
            return this.CallAt(PlaneAPI[n], IpAddr, ref ErrCode, (f, ip, err) => ((delegate* unmanaged<byte*, int*, int, int, int, int, int, int, int, int>)f)(ip, err, iColor, iPlane, iLength, iBuffer, iDest, iFlip, Immed));
        }

        /// <summary>
        /// The USB library has the same functions in the same form, with the USB address ("K30U1") for the IP.
        /// </summary>
        private unsafe int CallUSBPrintAPI(int n, string IpAddr, ref int ErrCode, int a, int b, int c, int d)
        {
            // n indexes FourIntAPI here too, so n = 1 calls "load", and the status is written
            // through ErrCode exactly as on LAN.
            return this.CallNetworkPrintAPI(n, IpAddr, ref ErrCode, a, b, c, d);
        }

        /// <summary>
        /// Reads the vendor identification: LAN by IpAddr with its status in iResult, USB by slot and ID.
        /// </summary>
        public unsafe int getVendorIdentifiation(string IpAddr, ref int iResult, int iSlot, int iID, byte* pbyData)
        {
            // On USB, iResult is left as the caller set it and IpAddr is ignored; on LAN, slot and
            // ID are ignored.
            if (this.ConnectionType == 1)
                return this.CallAt("getVendorIdentification", IpAddr, ref iResult, (f, ip, err) => ((delegate* unmanaged<byte*, int*, byte*, int>)f)(ip, err, pbyData));
            return this.Call("getVendorIdentification", f => ((delegate* unmanaged<int, int, byte*, int>)f)(iSlot, iID, pbyData));
        }

        /// <summary>
        /// Reads the card position: LAN by IpAddr with its status in iBusy, USB by slot and ID.
        /// </summary>
        public unsafe int readPosition(string IpAddr, ref int iBusy, int iSlot, int iID, byte* pbyData)
        {
            // As in getVendorIdentifiation, iBusy is written only on the LAN path.
            if (this.ConnectionType == 1)
                return this.CallAt("readPosition", IpAddr, ref iBusy, (f, ip, err) => ((delegate* unmanaged<byte*, int*, byte*, int>)f)(ip, err, pbyData));
            return this.Call("readPosition", f => ((delegate* unmanaged<int, int, byte*, int>)f)(iSlot, iID, pbyData));
        }

        /// <summary>
        /// Writes one mag stripe track in the given format: LAN by IpAddr with its status in iBusy and the
        /// track taken from the format, USB by slot and ID.
        /// </summary>
        public unsafe int writeMG(string IpAddr, ref int iBusy, int iSlot, int iID, int MG_Format, byte* pbyData, int iLength)
        {
            // The LAN export takes a track number, computed from MG_Format by
            // GetMGTrackNumberForLAN, ahead of the format. The USB export gets the format alone.
            // Either way pbyData and iLength pass through unchanged.
            if (this.ConnectionType == 1)
                return this.CallAt("writeMG", IpAddr, ref iBusy, (f, ip, err) => ((delegate* unmanaged<byte*, int*, int, int, byte*, int, int>)f)(ip, err, this.GetMGTrackNumberForLAN(MG_Format), MG_Format, pbyData, iLength));
            return this.Call("writeMG", f => ((delegate* unmanaged<int, int, int, byte*, int, int>)f)(iSlot, iID, MG_Format, pbyData, iLength));
        }

        #endregion

        #region Printer scan

        public unsafe int scanPrinter(int* iSlot, int* iID)
        {
            // The true flag makes Export prefer the library of the last LoadDLL_* call, so scans
            // work with a scan library loaded even when no ImportFunction_* call has set hDll.
            return this.Call("scanPrinter", f => ((delegate* unmanaged<int*, int*, int>)f)(iSlot, iID), true);
        }

        public unsafe int scanPrinterNext(int* iSlot, int* iID)
        {
            return this.Call("scanPrinterNext", f => ((delegate* unmanaged<int*, int*, int>)f)(iSlot, iID), true);
        }

        /// <summary>
        /// Lists the LAN printers in 104-byte records; more than 0 when some are listed.
        /// </summary>
        public unsafe int printerList(byte* pbyData, int* iAcquiredNum)
        {
            // printerList also resolves in the scan library when one is loaded. pbyData is handed
            // over as is, so its size must match the records the export writes.
            return this.Call("printerList", f => ((delegate* unmanaged<byte*, int*, int>)f)(pbyData, iAcquiredNum), true);
        }

        #endregion

        #region USB calls

        /// <summary>
        /// The USB calls below resolve in hDll and pass slot and ID first. This Rezero is the USB
        /// form; the LAN one goes through CallNetworkPrintAPI and TwoIntAPI.
        /// </summary>
        public unsafe int Rezero(int iSlot, int iID, int iAction)
        {
            return this.Call("Rezero", f => ((delegate* unmanaged<int, int, int, int>)f)(iSlot, iID, iAction));
        }

        public unsafe int retransfer(int iSlot, int iID, int Immed)
        {
            return this.Call("retransfer", f => ((delegate* unmanaged<int, int, int, int>)f)(iSlot, iID, Immed));
        }

        public unsafe int retransferAndTurn(int iSlot, int iID, int Immed)
        {
            return this.Call("retransferAndTurn", f => ((delegate* unmanaged<int, int, int, int>)f)(iSlot, iID, Immed));
        }

        public unsafe int retransferAndEject(int iSlot, int iID, int Immed)
        {
            return this.Call("retransferAndEject", f => ((delegate* unmanaged<int, int, int, int>)f)(iSlot, iID, Immed));
        }

        public unsafe int print(int iSlot, int iID, int iColor, int iBuffer, int Immed)
        {
            return this.Call("print", f => ((delegate* unmanaged<int, int, int, int, int, int>)f)(iSlot, iID, iColor, iBuffer, Immed));
        }

        public unsafe int securityPrint(int iSlot, int iID, int iColor, int iBuffer, int Immed)
        {
            return this.Call("securityPrint", f => ((delegate* unmanaged<int, int, int, int, int, int>)f)(iSlot, iID, iColor, iBuffer, Immed));
        }

        public unsafe int ICControl_USB(int iSlot, int iID, int iICType, int iAction)
        {
            return this.Call("ICControl", f => ((delegate* unmanaged<int, int, int, int, int>)f)(iSlot, iID, iICType, iAction));
        }

        /// <summary>
        /// Sends one image plane; its length is the plane size of the model, as on LAN.
        /// </summary>
        public unsafe int imageOut(int iSlot, int iID, byte* pbyPlane, int iColor, int iBuffer)
        {
            // The length sent is fixed by the model, not by the caller. 687904 is 1036 × 664 and
            // 2751616 is 2072 × 1328, and any printer_model other than "K60", null included, gets
            // the smaller one. pbyPlane is passed as holding that many bytes.
            int iLength = PrinterCommand.printer_model != "K60" ? 687904 : 2751616;
            return this.Call("imageOut", f => ((delegate* unmanaged<int, int, int, byte*, int, int, int>)f)(iSlot, iID, iColor, pbyPlane, iLength, iBuffer));
        }

        public unsafe int defineLUT(int iSlot, int iID, int iColor, int iLength, byte* pbyTable)
        {
            return this.Call("defineLUT", f => ((delegate* unmanaged<int, int, int, int, byte*, int>)f)(iSlot, iID, iColor, iLength, pbyTable));
        }

        public unsafe int sendDiagnostic(int iSlot, int iID, int iTestMode, int iTestPattern, int iTestCount)
        {
            return this.Call("sendDiagnostic", f => ((delegate* unmanaged<int, int, int, int, int, int>)f)(iSlot, iID, iTestMode, iTestPattern, iTestCount));
        }

        public unsafe int writeBuffer(int iSlot, int iID, int iBufferID, byte* pbyData, int iLength)
        {
            return this.Call("writeBuffer", f => ((delegate* unmanaged<int, int, int, byte*, int, int>)f)(iSlot, iID, iBufferID, pbyData, iLength));
        }

        public unsafe int readBuffer(int iSlot, int iID, int iBufferID, byte* pbyData, int iLength)
        {
            return this.Call("readBuffer", f => ((delegate* unmanaged<int, int, int, byte*, int, int>)f)(iSlot, iID, iBufferID, pbyData, iLength));
        }

        #endregion

        #region Smart card by USB (winscard)

        /// <summary>
        /// Establishes the winscard context and takes the first reader for the later calls.
        /// </summary>
        public unsafe int M_SCardEstablishContext()
        {
            if (this.ConnectionType != 0)
                return -10;
            uint context = 0, length = 0;
            // The first SCardListReadersW call passes no buffer and only sets length to the size
            // of the reader list in characters. If either call fails, the static context and
            // reader buffer are left unchanged and the error is returned.
            int ret = NativeMethods.SCardEstablishContext(0, null, null, &context);
            if (ret == 0)
                ret = NativeMethods.SCardListReadersW(context, null, null, &length);
            if (ret != 0)
                return ret;
            // The context is static, so every PrinterCommand instance shares it and the reader
            // list, and a second establish replaces the handle the first one stored.
            PrinterCommand.hContext2 = context;
            // The previous reader buffer is released before the new one is taken; FreeHGlobal on a
            // zero pointer does nothing, which covers the first call. The size is length × 2 bytes
            // because each UTF-16 character takes two.
            Marshal.FreeHGlobal((IntPtr)PrinterCommand.mszReader2);
            PrinterCommand.mszReader2 = (char*)Marshal.AllocHGlobal((int)length * 2);
            return NativeMethods.SCardListReadersW(context, null, PrinterCommand.mszReader2, &length);
        }

        public unsafe int M_SCardConnect(uint dwShareMode, uint dwPreferredProtocols, uint* pdwActiveProtocol)
        {
            if (this.ConnectionType != 0)
                return -10;
            uint card;
            // The card handle is stored only on success, so after a failed connect Transmit still
            // uses any earlier handle. M_SCardEstablishContext must have run first to set the
            // context and the reader.
            int ret = NativeMethods.SCardConnectW(PrinterCommand.hContext2, PrinterCommand.mszReader2, dwShareMode, dwPreferredProtocols, &card, pdwActiveProtocol);
            if (ret == 0)
                PrinterCommand.hCardHandle2 = card;
            return ret;
        }

        /// <summary>
        /// Sends an APDU; the PCI numbers 1, 2 and 3 stand for the protocols T0, T1 and RAW.
        /// </summary>
        public unsafe int M_SCardTransmit(int iSendPci, byte* pbSendBuffer, int cbSendLength, ref int iRecvPci, byte* pbRecvBuffer, ref int pcbRecvLength)
        {
            if (this.ConnectionType != 0)
                return -10;
            // PCI 3 is sent as protocol 0x10000 and every other number as is, so 1 and 2 go out
            // unchanged. The receive request starts as a copy of the send one, and the API may
            // overwrite it.
            SCARD_IO_REQUEST send = new SCARD_IO_REQUEST { dwProtocol = iSendPci == 3 ? 0x10000u : (uint)iSendPci, cbPciLength = 8 };
            SCARD_IO_REQUEST recv = send;
            // pcbRecvLength goes in as the size of pbRecvBuffer and comes back as the number of
            // bytes received; it is written back even when the call fails. The returned protocol
            // is mapped back, 0x10000 to 3.
            uint length = (uint)pcbRecvLength;
            int ret = NativeMethods.SCardTransmit(PrinterCommand.hCardHandle2, &send, pbSendBuffer, (uint)cbSendLength, &recv, pbRecvBuffer, &length);
            pcbRecvLength = (int)length;
            iRecvPci = recv.dwProtocol == 0x10000u ? 3 : (int)recv.dwProtocol;
            return ret;
        }

        /// <summary>
        /// Reads the state of the reader: its name as bytes, the states and the ATR.
        /// </summary>
        public unsafe int M_SCardGetStatusChange(uint dwTimeout, sbyte* szReader, ref int iReaderLen, uint* pdwCurrentState, uint* pdwEventState, uint* pcbAtr, byte* pbAtr)
        {
            if (this.ConnectionType != 0)
                return -10;
            // Only the one stored reader is watched, with the caller's current state as the
            // starting point. On failure nothing is written to any output, iReaderLen included.
            SCARD_READERSTATEW state = new SCARD_READERSTATEW { szReader = PrinterCommand.mszReader2, dwCurrentState = *pdwCurrentState };
            int ret = NativeMethods.SCardGetStatusChangeW(PrinterCommand.hContext2, dwTimeout, &state, 1);
            if (ret != 0)
                return ret;
            // Each UTF-16 character of the reader name is narrowed to its low byte. The copy stops
            // at the NUL without writing one, so iReaderLen ends as the name's length: for "USB IC
            // Encoder 0" it is 16, and szReader needs room for 16 bytes.
            for (iReaderLen = 0; state.szReader[iReaderLen] != '\0'; iReaderLen++)
                szReader[iReaderLen] = (sbyte)state.szReader[iReaderLen];
            *pdwCurrentState = state.dwCurrentState;
            *pdwEventState = state.dwEventState;
            *pcbAtr = state.cbAtr;
            // cbAtr bytes of the ATR are copied, so pbAtr needs room for as many bytes as the
            // reader reports.
            for (int i = 0; i < state.cbAtr; i++)
                pbAtr[i] = state.rgbAtr[i];
            return 0;
        }

        #endregion

        #region Smart card by LAN (vendor library)

        public unsafe int M_NetSCardOpen(string IpAddr, string Model)
        {
            if (this.ConnectionType != 1)
                return -10;
            return this.Call("NetSCardOpen", f =>
            {
                // Both strings are pinned inside the delegate, which runs before Call returns, so
                // the pointers stay valid for the whole export call. Each gets a trailing NUL so
                // the export reads it as a C string.
                fixed (byte* ip = Encoding.ASCII.GetBytes(IpAddr + "\0"), model = Encoding.ASCII.GetBytes(Model + "\0"))
                    return ((delegate* unmanaged<byte*, byte*, int>)f)(ip, model);
            });
        }

        public unsafe int M_NetSCardConnect(uint dwShareMode, uint dwPreferredProtocols, uint* pdwActiveProtocol)
        {
            if (this.ConnectionType != 1)
                return -10;
            return this.Call("NetSCardConnect", f => ((delegate* unmanaged<uint, uint, uint*, int>)f)(dwShareMode, dwPreferredProtocols, pdwActiveProtocol));
        }

        public unsafe int M_NetSCardTransmit(int iSendPci, byte* pbSendBuffer, int cbSendLength, ref int iRecvPci, byte* pbRecvBuffer, ref int pcbRecvLength)
        {
            if (this.ConnectionType != 1)
                return -10;
            // The ref parameters are pinned and their pointers copied to plain locals because a
            // fixed local cannot be captured by the lambda. The export writes straight into the
            // caller's variables while the call stays inside the fixed block. Unlike the USB form,
            // the PCI values pass without the 3 to 0x10000 mapping.
            fixed (int* recvPci = &iRecvPci, recvLength = &pcbRecvLength)
            {
                int* pci = recvPci, length = recvLength;
                return this.Call("NetSCardTransmit", f => ((delegate* unmanaged<int, byte*, int, int*, byte*, int*, int>)f)(iSendPci, pbSendBuffer, cbSendLength, pci, pbRecvBuffer, length));
            }
        }

        public unsafe int M_NetSCardGetStatusChange(uint dwTimeout, sbyte* szReader, ref int iReaderLen, uint* pdwCurrentState, uint* pdwEventState, uint* pcbAtr, byte* pbAtr)
        {
            if (this.ConnectionType != 1)
                return -10;
            // As in M_NetSCardTransmit, iReaderLen is pinned and copied to a local for the lambda;
            // the other outputs are already pointers and pass straight through to the export.
            fixed (int* readerLength = &iReaderLen)
            {
                int* length = readerLength;
                return this.Call("NetSCardGetStatusChange", f => ((delegate* unmanaged<uint, sbyte*, int*, uint*, uint*, uint*, byte*, int>)f)(dwTimeout, szReader, length, pdwCurrentState, pdwEventState, pcbAtr, pbAtr));
            }
        }

        public unsafe int M_NetSCardSetAttrib(uint dwAttrId, byte* pbAttr, uint cbAttrLen)
        {
            if (this.ConnectionType != 1)
                return -10;
            return this.Call("NetSCardSetAttrib", f => ((delegate* unmanaged<uint, byte*, uint, int>)f)(dwAttrId, pbAttr, cbAttrLen));
        }

        public unsafe int M_NetSCardDisconnect(uint dwDisposition)
        {
            if (this.ConnectionType != 1)
                return -10;
            return this.Call("NetSCardDisconnect", f => ((delegate* unmanaged<uint, int>)f)(dwDisposition));
        }

        public unsafe int M_NetSCardClose()
        {
            if (this.ConnectionType != 1)
                return -10;
            return this.Call("NetSCardClose", f => ((delegate* unmanaged<int>)f)());
        }

        public unsafe int M_NetSCardFreeMemory(sbyte* pvMem)
        {
            if (this.ConnectionType != 1)
                return -10;
            return this.Call("NetSCardFreeMemory", f => ((delegate* unmanaged<sbyte*, int>)f)(pvMem));
        }

        #endregion
    }
}
