using System;
using System.Runtime.InteropServices;

namespace MimeNexCLIBridge
{
    /// <summary>
    /// Native module handle; only pointers to it are used.
    /// </summary>
    public struct HINSTANCE__
    {
    }

    /// <summary>
    /// Request header of a smart card transmission.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SCARD_IO_REQUEST
    {
        public uint dwProtocol;
        public uint cbPciLength;
    }

    /// <summary>
    /// State of one reader, as SCardGetStatusChangeW reads and fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct SCARD_READERSTATEW
    {
        public char* szReader;
        public void* pvUserData;
        public uint dwCurrentState;
        public uint dwEventState;
        public uint cbAtr;
        public fixed byte rgbAtr[36];
    }

    /// <summary>
    /// The module's native imports: loading and freeing a library, finding its exports, and winscard.
    /// </summary>
    public static unsafe class NativeMethods
    {
        /// <summary>
        /// Loads a library by name from the program's folder or the system's search path; null when it is not found.
        /// </summary>
        public static HINSTANCE__* LoadLibrary(string lpLibFileName)
        {
            IntPtr handle;
            return NativeLibrary.TryLoad(lpLibFileName, typeof(NativeMethods).Assembly, null, out handle) ? (HINSTANCE__*)handle : null;
        }

        /// <summary>
        /// Frees a loaded library; 0 when it failed.
        /// </summary>
        public static int FreeLibrary(HINSTANCE__* hLibModule)
        {
            if (hLibModule == null)
                return 0;
            NativeLibrary.Free((IntPtr)hLibModule);
            return 1;
        }

        /// <summary>
        /// Address of an export of the library; IntPtr.Zero when it has none of that name.
        /// </summary>
        public static IntPtr GetProcAddress(HINSTANCE__* hModule, string lpProcName)
        {
            IntPtr address;
            return NativeLibrary.TryGetExport((IntPtr)hModule, lpProcName, out address) ? address : IntPtr.Zero;
        }

        [DllImport("winscard")]
        public static extern int SCardEstablishContext(uint dwScope, void* pvReserved1, void* pvReserved2, uint* phContext);

        [DllImport("winscard")]
        public static extern int SCardListReadersW(uint hContext, char* mszGroups, char* mszReaders, uint* pcchReaders);

        [DllImport("winscard")]
        public static extern int SCardConnectW(uint hContext, char* szReader, uint dwShareMode, uint dwPreferredProtocols, uint* phCard, uint* pdwActiveProtocol);

        [DllImport("winscard")]
        public static extern int SCardTransmit(uint hCard, SCARD_IO_REQUEST* pioSendPci, byte* pbSendBuffer, uint cbSendLength, SCARD_IO_REQUEST* pioRecvPci, byte* pbRecvBuffer, uint* pcbRecvLength);

        [DllImport("winscard")]
        public static extern int SCardGetStatusChangeW(uint hContext, uint dwTimeout, SCARD_READERSTATEW* rgReaderStates, uint cReaders);

        [DllImport("winscard")]
        public static extern int SCardDisconnect(uint hCard, uint dwDisposition);

        [DllImport("winscard")]
        public static extern int SCardReleaseContext(uint hContext);

        [DllImport("winscard")]
        public static extern int SCardStatusW(uint hCard, char* mszReaderNames, uint* pcchReaderLen, uint* pdwState, uint* pdwProtocol, byte* pbAtr, uint* pcbAtrLen);

        [DllImport("winscard")]
        public static extern int SCardGetAttrib(uint hCard, uint dwAttrId, byte* pbAttr, uint* pcbAttrLen);

        [DllImport("winscard")]
        public static extern int SCardSetAttrib(uint hCard, uint dwAttrId, byte* pbAttr, uint cbAttrLen);

        [DllImport("winscard")]
        public static extern int SCardControl(uint hCard, uint dwControlCode, void* lpInBuffer, uint cbInBufferSize, void* lpOutBuffer, uint cbOutBufferSize, uint* lpBytesReturned);
    }
}
