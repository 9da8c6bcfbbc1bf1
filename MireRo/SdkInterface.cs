using System;
using System.Runtime.InteropServices;

namespace MireRo
{
    /// <summary>
    /// The SDK interface.
    /// </summary>
    public abstract partial class SdkInterface
    {
        #region Class variables

        /// <summary>
        /// The printer model.
        /// </summary>
        private static string PrinterModel;
        /// <summary>
        /// The port.
        /// </summary>
        private static string Port;
        /// <summary>
        /// The I p_ adress.
        /// </summary>
        private static string IPAdress;
        /// <summary>
        /// The command.
        /// </summary>
        private MimeNexCLIBridge.PrinterCommand Command;

        /// <summary>
        /// The printers.
        /// </summary>
        public int Printers;
        /// <summary>
        /// The connection_ address_ model.
        /// </summary>
        public string[,] ConnectionAddressModel = new string[10,3];

        /// <summary>
        /// The initialize d_ printer.
        /// </summary>
        private bool Initialized_Printer = false;
        /// <summary>
        /// The i slot.
        /// </summary>
        private static int iSlot = new Int32();
        /// <summary>
        /// The i ID.
        /// </summary>
        private static int iID = new Int32();

        /// <summary>
        /// The lcd image byte size.
        /// </summary>
        private const int LCDImageByteSize = 8;
        /// <summary>
        /// The lcd image buffer size.
        /// </summary>
        private const int LCDImageBufferSize = 512;
        /// <summary>
        /// The lcd image width.
        /// </summary>
        private const int LCDImageWidth = 128;
        /// <summary>
        /// The lcd image height.
        /// </summary>
        private const int LCDImageHeight = 32;
        /// <summary>
        /// The binary.
        /// </summary>
        private static readonly System.Text.RegularExpressions.Regex binary = new System.Text.RegularExpressions.Regex("^[01]{8,8}$",
        System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// Initializes a new instance of the <see cref="MireRo.SdkInterface"/> class.
        /// </summary>
        protected SdkInterface()
        {
            // The command bridge is created once per instance; every M_, S_ and C_ method routes
            // through it, so it must exist before X_Initialize is called.
            this.Command = new MimeNexCLIBridge.PrinterCommand();
        }

        #endregion Class Constructors

        #region Initialize

        /// <summary>
        /// Initializes the set up of the SDK and sets up all the parameters necessary for operation of SDK.
        /// </summary>
        /// <param name="_PrinterModel">Type of printer model.</param>
        /// <param name="_Port">Type of connection prot.</param>
        /// <param name="_IPAdress">Ip Address of the printer.</param>
        /// <returns>Error Codes.</returns>
        public int X_Initialize(CommonCardPrinterData_PrinterModel _PrinterModel, CommonCardPrinterData_PrinterConnection _Port, string _IPAdress)
        {
            // Model, port and address are static, so a second instance that calls X_Initialize
            // overwrites the connection used by every other instance.
            PrinterModel = _PrinterModel.ToString();
            Port = _Port.ToString();
            IPAdress = _IPAdress;
            // A result of -1 from initializeX means the native layer could not be loaded; nothing
            // else is set up and the printer stays uninitialized.
            if (this.Command.initializeX(PrinterModel, Port) == -1)
            {
                return (Int32)CommonCardPrinterData_PrinterStatus.DLLNotLoaded;
            }
            // Only USB connections need a slot and ID lookup; LAN calls address the printer by
            // IPAdress alone.
            if (_Port == CommonCardPrinterData_PrinterConnection.USB)
            {
                // When no attached printer has the address, the library is released and nothing
                // is initialized, so no later call reaches a printer by a stale slot and ID.
                if (GetUSBSlotAndId() < 0)
                {
                    this.Command.Finish();
                    return (Int32)CommonCardPrinterData_PrinterStatus.CommunicationError;
                }
            }
            CommonCardPrinterData_PrinterStatus result = CommonCardPrinterData_PrinterStatus.Ready;
            // The flag is set before the model check so that every later call sees the printer as
            // initialized whenever IsMimeNex returns true.
            this.Initialized_Printer = true;
            // IsMimeNex always returns true as shown, so this branch always runs and the result
            // is Ready.
            if (IsMimeNex() == true)
            {
                this.Initialized_Printer = true;
                result = CommonCardPrinterData_PrinterStatus.Ready;
            }
            else
            {
                result = CommonCardPrinterData_PrinterStatus.PrinterNotInitialized;
            }
            return (Int32)result;
        }

        /// <summary>
        /// Detects if a swift printer is attached or not.
        /// </summary>
        /// <returns>The Mimenex.</returns>
        private bool IsMimeNex()
        {
            // The query reads into a 512-byte buffer pinned for the duration of the native call.
            Int32 iResult = 0;
            Byte[] bytes = new Byte[512];
            unsafe
            {
                fixed (byte* buf = bytes) 
                {
                    // The same call serves both ports: LAN uses IPAdress, USB uses iSlot and iID,
                    // so both must be set before this point.
                    Command.getVendorIdentifiation(IPAdress, ref iResult, iSlot, iID, buf);
                    if (Port == "USB")
                    {
                        // On USB the product code is taken as the 8 ASCII bytes starting at offset
                        // 8.
                        string product_code = System.Text.Encoding.ASCII.GetString(bytes, 8, 8);
                    }
                    else
                    {
                        // On LAN byte 2 holds the length of the product code that starts at offset
                        // 3, for example a length of 7 reads bytes 3 to 9.
                        string product_code = System.Text.Encoding.ASCII.GetString(bytes, 3, bytes[2]);
                    }
                }
                // The product code is not compared against anything, so any reply, including a
                // failed one, counts as a match.
                return true;
            }
        }

        #endregion Initialize

        #region Refresh Printer List

        /// <summary>
        /// refreshes the printer list connected to the system.
        /// </summary>
        public virtual void M_RefreshPrinterList()
        {
            // A refresh starts the list again.
            this.Printers = 0;
            this.ConnectionAddressModel = new string[10, 3];
            GetK60PrintersByUSB();
            GetK30PrintersByUSB();
            GetK60PrintersByLAN();
            GetK30PrintersByLAN();
        }

        /// <summary>
        /// Refresh the list of printer connected to the system and log the found printers if any or errors.
        /// </summary>
        /// <param name="listLog">List log.</param>
        public virtual void M_RefreshPrinterList(ref PrintersListLog listLog)
        {
            // Each log field holds the last return code of its own scan, so a failure in one port
            // type does not hide results from the others. A refresh starts the list again.
            this.Printers = 0;
            this.ConnectionAddressModel = new string[10, 3];
            listLog.K60USB = GetK60PrintersByUSB();
            listLog.K30USB = GetK30PrintersByUSB();
            listLog.K60LAN = GetK60PrintersByLAN();
            listLog.K30LAN = GetK30PrintersByLAN();
        }

        /// <summary>
        /// Gets the k60 printers by USB.
        /// </summary>
        /// <returns>Result of the last scan.</returns>
        private unsafe int GetK60PrintersByUSB()
        {
            // The K60 USB library has to be loaded before scanPrinter is called, because the scan
            // uses whichever library was loaded last.
            int ret = 0;
            ret = this.Command.LoadDLL_K60_USB();
            if (ret < 0)
            {
                return (Int32)CommonCardPrinterData_PrinterStatus.DLLNotLoaded;
            }
            // These locals hide the static iSlot and iID, so scanning never changes the printer
            // chosen by X_Initialize.
            int iSlot;
            int iID;
            // A negative result means no printer was found; the table and count are then left as
            // they were.
            ret = this.Command.scanPrinter(&iSlot, &iID);
            if (ret >= 0)
            {
                this.Printers = this.Printers + 1;
                this.ConnectionAddressModel[this.Printers - 1, 0] = "USB";
                this.ConnectionAddressModel[this.Printers - 1, 2] = "K60";
                // The address stores the ID as a one-based number, for example ID 0 becomes
                // "K60U1"; GetUSBSlotAndId later subtracts 1 to turn it back.
                this.ConnectionAddressModel[this.Printers - 1, 1] = "K60U" + (iID + 1).ToString();
                // The loop starts from the current count so the table never grows past its 10
                // rows, even when earlier scans already filled some of them.
                for (Int32 cnt = this.Printers; cnt < 10; cnt++)
                {
                    ret = this.Command.scanPrinterNext(&iSlot, &iID);
                    if (ret < 0)
                    {
                        break;
                    }
                    this.Printers = this.Printers + 1;
                    this.ConnectionAddressModel[this.Printers - 1, 0] = "USB";
                    this.ConnectionAddressModel[this.Printers - 1, 2] = "K60";
                    this.ConnectionAddressModel[this.Printers - 1, 1] = "K60U" + (iID + 1).ToString();
                }
            }
            // The return value is the last scan result, which is negative after the loop ends on
            // "no more printers", even if some printers were found.
            return ret;
        }

        /// <summary>
        /// Gets the k30 printers by USB.
        /// </summary>
        /// <returns>Result of the last scan.</returns>
        private unsafe int GetK30PrintersByUSB()
        {
            // This is the same as the K60 scan but loads the K30 USB library and labels rows "K30"
            // with a "K30U" address.
            int ret = 0;
            ret = this.Command.LoadDLL_K30_USB();
            if (ret < 0)
            {
                return (Int32)CommonCardPrinterData_PrinterStatus.DLLNotLoaded;
            }
            // These locals hide the static iSlot and iID, so this scan does not change the
            // selected printer.
            int iSlot;
            int iID;
            ret = this.Command.scanPrinter(&iSlot, &iID);
            // The K60 scan before this one may already have filled the table's 10 rows.
            if ((ret >= 0) && (this.Printers < 10))
            {
                this.Printers = this.Printers + 1;
                this.ConnectionAddressModel[this.Printers - 1, 0] = "USB";
                this.ConnectionAddressModel[this.Printers - 1, 2] = "K30";
                // The one-based ID in the address, for example ID 2 becomes "K30U3", is parsed
                // back by GetUSBSlotAndId.
                this.ConnectionAddressModel[this.Printers - 1, 1] = "K30U" + (iID + 1).ToString();
                // The count is capped at 10 rows to match the size of ConnectionAddressModel.
                for (Int32 cnt = this.Printers; cnt < 10; cnt++)
                {
                    ret = this.Command.scanPrinterNext(&iSlot, &iID);
                    if (ret < 0)
                    {
                        break;
                    }
                    this.Printers = this.Printers + 1;
                    this.ConnectionAddressModel[this.Printers - 1, 0] = "USB";
                    this.ConnectionAddressModel[this.Printers - 1, 2] = "K30";
                    this.ConnectionAddressModel[this.Printers - 1, 1] = "K30U" + (iID + 1).ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the k60 printers by LAN.
        /// </summary>
        /// <returns>Result of the printer list request.</returns>
        private int GetK60PrintersByLAN()
        {
            // A result of 0 from loading the library is the only case that goes on to list
            // printers; positive results return unchanged.
            int ret = 0;
            Int32 iAcquiredNum;
            // The reply has 104 bytes per printer, so 1040 bytes holds 10 printers, the same as
            // the table's row limit.
            Byte[] bytes = new Byte[1040];  //Maximum 10 Printers
            Byte[] Model_Temp = new Byte[16];
            ret = this.Command.LoadDLL_K60_LAN();
            if (ret < 0)
            {
                return (Int32)CommonCardPrinterData_PrinterStatus.DLLNotLoaded;
            }
            if (ret == 0)
            {
                unsafe
                {
                    fixed (byte* buf = bytes)
                    {
                        Int32 cnt = 0;
                        // printerList is called up to four times (cnt 0 to 3) while it returns 0,
                        // giving slow printers time to answer the broadcast.
                        do
                        {
                            ret = Command.printerList(buf, &iAcquiredNum);
                            cnt++;
                        } while ((cnt <= 3) && (ret == 0));
                        // Only a positive result is treated as a list; on 0 after all retries no
                        // rows are added.
                        if (ret > 0)
                        {
                            // The records read stop at the 10 the buffer holds and at the
                            // table's 10 rows, which earlier scans may have partly filled.
                            for (int i = 0; (i < iAcquiredNum) && (i < 10) && (this.Printers < 10); i++)
                            {
                                // Each printer record starts at i * 104; for example the third
                                // printer (i = 2) starts at byte 208.
                                Int32 cnt2 = i * 104;  //Each Printer gets 104Byte         
                                this.Printers = this.Printers + 1;
                                // The model name is the 16 bytes at offset 40 of the record, and
                                // only its first 7 characters are compared.
                                Array.Copy(bytes, cnt2 + 40, Model_Temp, 0, 16);
                                this.ConnectionAddressModel[this.Printers - 1, 0] = "LAN";
                                String Model = System.Text.Encoding.ASCII.GetString(Model_Temp, 0, 7);
                                this.ConnectionAddressModel[this.Printers - 1, 2] = "K60";
                                // Only "CX-7600" records get an address; other models still add a
                                // row, with a null address.
                                if (Model == "CX-7600")
                                {
                                    this.ConnectionAddressModel[this.Printers - 1, 1] = Convert.ToString(bytes[cnt2 + 24]) + "." + Convert.ToString(bytes[cnt2 + 25]) + "." + Convert.ToString(bytes[cnt2 + 26]) + "." + Convert.ToString(bytes[cnt2 + 27]);
                                }
                            }
                        }
                    }
                }
            }
            // A positive return here is the printer count reported by printerList, not a status
            // code.
            return ret;
        }

        /// <summary>
        /// Gets the k30 printers by LAN.
        /// </summary>
        /// <returns>Result of the printer list request.</returns>
        private int GetK30PrintersByLAN()
        {
            // This is the same as the K60 LAN scan, but it loads the K30 LAN library and matches
            // "CX-7000".
            int ret = 0;
            int iAcquiredNum;
            // The reply holds up to 10 printers at 104 bytes each.
            Byte[] bytes = new Byte[1040];  //Maximum 10 Printers
            Byte[] Model_Temp = new Byte[16];
            ret = this.Command.LoadDLL_K30_LAN();
            if (ret < 0)
            {
                return (Int32)CommonCardPrinterData_PrinterStatus.DLLNotLoaded;
            }
            if (ret == 0)
            {
                unsafe
                {
                    fixed (byte* buf = bytes)
                    {
                        // printerList is tried up to four times while it returns 0.
                        Int32 cnt = 0;
                        do
                        {
                            ret = Command.printerList(buf, &iAcquiredNum);
                            cnt++;
                        } while ((cnt <= 3) && (ret == 0));
                        if (ret > 0)
                        {
                            for (int i = 0; (i < iAcquiredNum) && (i < 10) && (this.Printers < 10); i++)
                            {
                                // Record offset works the same way, for example i = 1 starts at
                                // byte 104.
                                Int32 cnt2 = i * 104;  //Each Printer gets 104Byte         
                                this.Printers = this.Printers + 1;
                                Array.Copy(bytes, cnt2 + 40, Model_Temp, 0, 16);
                                this.ConnectionAddressModel[this.Printers - 1, 0] = "LAN";
                                String Model = System.Text.Encoding.ASCII.GetString(Model_Temp, 0, 7);
                                this.ConnectionAddressModel[this.Printers - 1, 2] = "K30";
                                // Rows for other models are still counted, but their address stays
                                // null.
                                if (Model == "CX-7000")
                                {
                                    // The IPv4 address comes from bytes 24 to 27 of the record.
                                    this.ConnectionAddressModel[this.Printers - 1, 1] = Convert.ToString(bytes[cnt2 + 24]) + "." + Convert.ToString(bytes[cnt2 + 25]) + "." + Convert.ToString(bytes[cnt2 + 26]) + "." + Convert.ToString(bytes[cnt2 + 27]);
                                }
                            }
                        }
                    }
                }
            }
            // The result is positive when printers were listed, and 0 or negative otherwise.
            return ret;
        }

        #endregion Refresh Printer List

        #region Printer Status

        /// <summary>
        /// Gets the current status of the Printer.
        /// </summary>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_PrinterStatus M_Status()
        {
            // Every public device call first checks this flag, so nothing reaches the native layer
            // before X_Initialize has succeeded.
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_PrinterStatus.PrinterNotInitialized;
            }
            // USB printers also need a non-empty IPAdress, because it holds the "…U<n>" USB
            // address as well as a LAN address.
            if (string.IsNullOrEmpty(IPAdress))
            {
                return CommonCardPrinterData_PrinterStatus.WrongParameters;
            }
            Int32 iBusy = 0;
            // The status comes back through iBusy; the call's own return value is ignored.
            Command.testUnitReadyX(IPAdress, ref iBusy);
            return (CommonCardPrinterData_PrinterStatus)iBusy;
        }
        #endregion

        #region Rezero

        /// <summary>
        /// Gets the USB slot and identifier.
        /// </summary>
        /// <returns>The USB slot and identifier.</returns>
        private unsafe int GetUSBSlotAndId()
        {
            // The result is -1 unless a connected printer whose ID matches the address is found.
            Int32 ret = -1;
            Int32 iRet = -1;
            if ((IPAdress == null) || (IPAdress == string.Empty))
            {
                return iRet;
            }
            // A USB address must contain "U", for example "K60U2"; LAN-style addresses are
            // rejected here.
            if (!IPAdress.Contains("U"))
            {
                return iRet;
            }
            // The whole number after the first 'U' is read, for example "K60U10" is printer 10.
            if (Int32.TryParse(IPAdress.Substring(IPAdress.IndexOf('U') + 1), out ret))
            {
                int slot;
                int id;
                bool bFound = false;
                // This turns the one-based number in the address back into the zero-based native
                // ID, for example "U2" becomes ID 1.
                ret--;
                // The enumeration uses whichever USB library was loaded last, so the model must
                // match the one used during the scan.
                iRet = Command.scanPrinter(&slot, &id);
                // An ID is tested only when the scan found a printer.
                do
                {
                    if ((iRet >= 0) && (id == ret))
                    {
                        bFound = true;
                        break;
                    }
                    iRet = Command.scanPrinterNext(&slot, &id);
                } while (iRet == 0);
                if (bFound)
                {
                    // The chosen slot and ID are kept statically and shared by every USB call from
                    // every instance.
                    iSlot = slot;
                    iID = id;
                    iRet = 0;
                }
                else
                {
                    iRet = -1;
                }
            }
            return iRet;
        }

        /// <summary>
        /// Sets the timing components found in the printer.
        /// </summary>
        /// <param name="iAction">Action required to be done.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult M_Rezero(CommonCardPrinterData_RezeroAction iAction)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            if (string.IsNullOrEmpty(IPAdress))
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 Status = 0;
            Int32 iBusy = 0;
            // LAN returns the device status through iBusy, and that only replaces a non-negative
            // call result; USB returns the status directly.
            if (Port == "LAN")
            {
                Status = Command.Rezero(IPAdress, ref iBusy, (Int32)iAction);
                if (Status >= 0)
                {
                    Status = iBusy;
                }
            }
            else
            {
                Status = Command.Rezero(iSlot, iID, (Int32)iAction);
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        #endregion Rezero

        #region Load/Move

        /// <summary>
        /// Loads a card to the required position in the printer.
        /// </summary>
        /// <param name="CardPosition">Card position required.</param>
        /// <param name="iFlip">The i flip.</param>
        /// <param name="iFilmInit">The i film init.</param>
        /// <param name="iImmed">The i immed.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult M_Load(CommonCardPrinterData_CardPosition CardPosition, CommonCardPrinterData_CardFlip iFlip, CommonCardPrinterData_FilmInit iFilmInit, CommonCardPrinterData_ImmediateFlag iImmed)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            if (string.IsNullOrEmpty(IPAdress))
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 iBusy = 0;
            // m_load is called with IPAdress and no slot or ID, so the USB path depends on how the
            // bridge handles the address; the result is read from iBusy.
            Command.m_load(IPAdress, ref iBusy, (Int32)CardPosition, (Int32)iFlip, (Int32)iFilmInit, (Int32)iImmed);
            return (CommonCardPrinterData_JobResult)iBusy;
        }

        /// <summary>
        /// Moves the card to a specific postion in the printer.
        /// </summary>
        /// <param name="CardPosition">Card position required.</param>
        /// <param name="iFlip">Card flip required.</param>
        /// <param name="iFilmInit">Inital film position required.</param>
        /// <param name="iImmed">Print immediate fashion.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult M_Move(CommonCardPrinterData_CardPosition CardPosition, CommonCardPrinterData_CardFlip iFlip, CommonCardPrinterData_FilmInit iFilmInit, CommonCardPrinterData_ImmediateFlag iImmed)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            if (string.IsNullOrEmpty(IPAdress))
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 iBusy = 0;
            // As with m_load, the result comes from iBusy and the return value is ignored.
            Command.m_move(IPAdress, ref iBusy, (Int32)CardPosition, (Int32)iFlip, (Int32)iFilmInit, (Int32)iImmed);
            return (CommonCardPrinterData_JobResult)iBusy;
        }
        #endregion Load/Move

        #region Print On Card

        /// <summary>
        /// Extracts the raw pixel bytes from the bitmap and checks that their size fits the printer model.
        /// </summary>
        /// <param name="bmp">Bitmap image.</param>
        /// <returns>Byte array.</returns>
        private Byte[] GetRGBbytes(System.Drawing.Bitmap bmp)
        {
            // A null bitmap gives null, which callers treat as a size mismatch.
            if (bmp == null)
            {
                return null;
            }
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
            // LockBits takes the bitmap's own pixel format, so the byte count reflects 1 byte per
            // pixel for 8bpp images or 3 for 24bpp images, plus any row padding.
            System.Drawing.Imaging.BitmapData bitmapData = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, bmp.PixelFormat);
            IntPtr ptr = bitmapData.Scan0;
            // Stride can be negative for bottom-up bitmaps, so its absolute value is used.
            Int32 bytes = System.Math.Abs(bitmapData.Stride) * bmp.Height;
            Byte[] rgbValues = new Byte[bytes];
            System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes);
            // The bits are unlocked right after copying, so the returned array is a copy that can
            // be used without the bitmap being locked.
            bmp.UnlockBits(bitmapData);
            if (PrinterModel == "K60")
            {
                // Integer division accepts any size from exactly 1x to just under 2x, or 3x to
                // just under 4x, the K60 plane size of 2072*1328 = 2,751,616 bytes, so row padding
                // does not cause a rejection.
                if ((bytes / (2072 * 1328)) != 1 && (bytes / (2072 * 1328)) != 3)
                {
                    return null;
                }
            }
            else if (PrinterModel == "K30")
            {
                // The K30 plane is 1036*664 = 687,904 bytes; the test allows sizes in the 1x or 3x
                // range.
                if ((bytes / (1036 * 664)) != 1 && (bytes / (1036 * 664)) != 3)
                {
                    return null;
                }
            }
            // For models other than K60 and K30 no size check is done.
            return rgbValues;
        }

        /// <summary>
        /// Enum designed according to LAN protocol to convert format into command required for printing.
        /// </summary>
        private enum LAN_ISO_Format
        {
            /// <summary>
            /// The to nop.
            /// </summary>
            T_NOP = 0,
            /// <summary>
            /// The t1_ unit6_ MA x_ char76.
            /// </summary>
            T1_Unit6_MAXChar76 = 0x16,
            /// <summary>
            /// The t1_ unit7_ MA x_ char69.
            /// </summary>
            T1_Unit7_MAXChar69 = 0x17,
            /// <summary>
            /// The t1_ unit6_ MA x_ char79.
            /// </summary>
            T1_Unit6_MAXChar79 = 0x18,
            /// <summary>
            /// The t2_ unit4_ MA x_ char37.
            /// </summary>
            T2_Unit4_MAXChar37 = 0x24,
            /// <summary>
            /// The t3_ unit4_ MA x_ char104.
            /// </summary>
            T3_Unit4_MAXChar104 = 0x34,
            /// <summary>
            /// The t3_ unit7_ MA x_ char69.
            /// </summary>
            T3_Unit7_MAXChar69 = 0x37,
            /// <summary>
            /// The t3_ unit6_ MA x_ char79.
            /// </summary>
            T3_Unit6_MAXChar79 = 0x36,
        }

        /// <summary>
        /// enum designed according to USB protocol to convert format into command required for printing.
        /// </summary>
        private enum USB_ISO_Format
        {
            /// <summary>
            /// The to nop.
            /// </summary>
            T_NOP = 0,
            /// <summary>
            /// The t1_ unit6_ MA x_ char76.
            /// </summary>
            T1_Unit6_MAXChar76 = 0xa6,
            /// <summary>
            /// The t1_ unit7_ MA x_ char69.
            /// </summary>
            T1_Unit7_MAXChar69 = 0xa7,
            /// <summary>
            /// The t1_ unit6_ MA x_ char79.
            /// </summary>
            T1_Unit6_MAXChar79 = 0xa8,
            /// <summary>
            /// The t2_ unit4_ MA x_ char37.
            /// </summary>
            T2_Unit4_MAXChar37 = 0xb4,
            /// <summary>
            /// The t3_ unit4_ MA x_ char104.
            /// </summary>
            T3_Unit4_MAXChar104 = 0xc4,
            /// <summary>
            /// The t3_ unit7_ MA x_ char69.
            /// </summary>
            T3_Unit7_MAXChar69 = 0xc7,
            /// <summary>
            /// The t3_ unit6_ MA x_ char79.
            /// </summary>
            T3_Unit6_MAXChar79 = 0xc6,
        }

        /// <summary>
        /// Transfers the printed image onto the card and moves the card to the required destination.
        /// </summary>
        /// <param name="iDest">Destination where card to feed.</param>
        /// <param name="iFlip">Card flip.</param>
        /// <param name="Immed">Immediate flag.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult M_PrintOnCard(CommonCardPrinterData_CardDestination iDest, CommonCardPrinterData_CardFlip iFlip, CommonCardPrinterData_ImmediateFlag Immed)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 iStatus = -1;
            Int32 iBusy = 0;
            // On LAN, printing on the card always uses the mono-side mode, and the result is taken
            // from iBusy.
            if (Port.Equals("LAN"))
            {
                iStatus = Command.Print_On_Card(IPAdress, ref iBusy, (Int32)(CommonCardPrinterData_CPMode.MONO_SIDE), (Int32)iDest, (Int32)iFlip, (Int32)Immed);
                iStatus = iBusy;
            }
            else
            {
                // On USB the destination and flip choose between three separate native calls.
                if ((iDest == CommonCardPrinterData_CardDestination.RetransferPosition) && (iFlip == CommonCardPrinterData_CardFlip.NO))
                {
                    iStatus = Command.retransfer(iSlot, iID, (Int32)Immed);
                }
                else if ((iDest == CommonCardPrinterData_CardDestination.RetransferPosition) && (iFlip == CommonCardPrinterData_CardFlip.YES))
                {
                    iStatus = Command.retransferAndTurn(iSlot, iID, (Int32)Immed);
                }
                else if (iDest == CommonCardPrinterData_CardDestination.CardRelease)
                {
                    iStatus = Command.retransferAndEject(iSlot, iID, (Int32)Immed);
                }
            }
            return (CommonCardPrinterData_JobResult)iStatus;
        }

        /// <summary>
        /// Sets the color of the film and the image buffer to be printed based on immediate flag.
        /// </summary>
        /// <param name="iColor">Required Color .</param>
        /// <param name="iBuffer">Required buffer.</param>
        /// <param name="Immed">Required ImmediateFlag.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult M_PrintOnFilm(CommonCardPrinterData_PrintColor iColor, CommonCardPrinterData_ImageBuffer iBuffer, CommonCardPrinterData_ImmediateFlag Immed)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 Status;
            Int32 iBusy = 0;
            // USB returns the status directly; LAN returns it through iBusy and ignores the call's
            // return value.
            if (Port.Equals("USB"))
            {
                Status = Command.print(iSlot, iID, (Int32)iColor, (Int32)iBuffer, (Int32)Immed);
            }
            else
            {
                Status = Command.Print_On_Film(IPAdress, ref iBusy, (Int32)iColor, (Int32)iBuffer, (Int32)Immed);
                Status = iBusy;
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        #endregion Print on Card

        #region Security Erase

        /// <summary>
        /// Perfoms the securityy erase and returns the result.
        /// </summary>
        /// <param name="iColor">Required CommonCardPrinterData_PrintColor .</param>
        /// <param name="iBuffer">Required CommonCardPrinterData_ImageBuffer .</param>
        /// <param name="Immed">Required CommonCardPrinterData_ImmediateFlag .</param>
        /// <returns>Result.</returns>
        public virtual CommonCardPrinterData_JobResult M_SecurityErase(CommonCardPrinterData_PrintColor iColor, CommonCardPrinterData_ImageBuffer iBuffer,
                                                           CommonCardPrinterData_ImmediateFlag Immed)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 iSecSts = -1;
            Int32 iBusy = 0;
            // If the port is neither "LAN" nor "USB", the result stays -1.
            if (Port.Equals("LAN"))
            {
                iSecSts = Command.SecurityPrint_On_Card(IPAdress, ref iBusy, (Int32)iColor, (Int32)iBuffer, (Int32)Immed);
                iSecSts = iBusy;
            }
            else if (Port.Equals("USB"))
            {
                iSecSts = Command.securityPrint(iSlot, iID, (Int32)iColor, (Int32)iBuffer, (Int32)Immed);
            }
            return (CommonCardPrinterData_JobResult)iSecSts;
        }

        #endregion

        #region Read Position

        /// <summary>
        /// Gets the format specific to type of USB or LAN printer.
        /// </summary>
        /// <param name="_Format">MSG_ ISO_ Format.</param>
        /// <returns>The compatible ISO_Forma.</returns>
        private Int32 GetCompatibleISO_Format(MSG_ISO_Format _Format)
        {
            // The caller's format value is mapped to the code for the active port, and unknown
            // values become T_NOP (0).
            if (Port.Equals("USB"))
            {
                switch (_Format)
                {
                    case MSG_ISO_Format.T_NOP:
                        return (Int32)USB_ISO_Format.T_NOP;
                    case MSG_ISO_Format.T1_Unit6_MAXChar76:
                        return (Int32)USB_ISO_Format.T1_Unit6_MAXChar76;
                    case MSG_ISO_Format.T1_Unit7_MAXChar69:
                        return (Int32)USB_ISO_Format.T1_Unit7_MAXChar69;
                    case MSG_ISO_Format.T1_Unit6_MAXChar79:
                        return (Int32)USB_ISO_Format.T1_Unit6_MAXChar79;
                    case MSG_ISO_Format.T2_Unit4_MAXChar37:
                        return (Int32)USB_ISO_Format.T2_Unit4_MAXChar37;
                    case MSG_ISO_Format.T3_Unit4_MAXChar104:
                        return (Int32)USB_ISO_Format.T3_Unit4_MAXChar104;
                    case MSG_ISO_Format.T3_Unit7_MAXChar69:
                        return (Int32)USB_ISO_Format.T3_Unit7_MAXChar69;
                    case MSG_ISO_Format.T3_Unit6_MAXChar79:
                        return (Int32)USB_ISO_Format.T3_Unit6_MAXChar79;
                    default:
                        return (Int32)USB_ISO_Format.T_NOP;
                }
            }
            else
            {
                switch (_Format)
                {
                    case MSG_ISO_Format.T_NOP:
                        return (Int32)LAN_ISO_Format.T_NOP;
                    case MSG_ISO_Format.T1_Unit6_MAXChar76:
                        return (Int32)LAN_ISO_Format.T1_Unit6_MAXChar76;
                    case MSG_ISO_Format.T1_Unit7_MAXChar69:
                        return (Int32)LAN_ISO_Format.T1_Unit7_MAXChar69;
                    case MSG_ISO_Format.T1_Unit6_MAXChar79:
                        return (Int32)LAN_ISO_Format.T1_Unit6_MAXChar79;
                    case MSG_ISO_Format.T2_Unit4_MAXChar37:
                        return (Int32)LAN_ISO_Format.T2_Unit4_MAXChar37;
                    case MSG_ISO_Format.T3_Unit4_MAXChar104:
                        return (Int32)LAN_ISO_Format.T3_Unit4_MAXChar104;
                    case MSG_ISO_Format.T3_Unit7_MAXChar69:
                        return (Int32)LAN_ISO_Format.T3_Unit7_MAXChar69;
                    case MSG_ISO_Format.T3_Unit6_MAXChar79:
                        return (Int32)LAN_ISO_Format.T3_Unit6_MAXChar79;
                    default:
                        return (Int32)LAN_ISO_Format.T_NOP;
                }
            }
        }

        /// <summary>
        /// Writes each mag stripe track that has text, in the track's own format.
        /// </summary>
        /// <param name="magData">The mag data.</param>
        /// <returns>Error Codes.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult M_WriteMG(ref MagData magData)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            string[] tracks = { magData.track1, magData.track2, magData.track3 };
            MSG_ISO_Format[] formats = { magData.track1_format, magData.track2_format, magData.track3_format };
            Int32 Status = 0;
            // The writing stops at the first track the printer does not accept.
            for (Int32 i = 0; (i < 3) && (Status == 0); i++)
            {
                if (String.IsNullOrEmpty(tracks[i]))
                {
                    continue;
                }
                Int32 iBusy = 0;
                Byte[] data = System.Text.Encoding.ASCII.GetBytes(tracks[i]);
                fixed (byte* pdata = data)
                {
                    Status = Command.writeMG(IPAdress, ref iBusy, iSlot, iID, GetCompatibleISO_Format(formats[i]), pdata, data.Length);
                }
                // As with the other LAN calls, the result comes from iBusy.
                if (Port.Equals("LAN"))
                {
                    Status = iBusy;
                }
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        /// <summary>
        /// Method to return the current position of the card.
        /// </summary>
        /// <param name="Position">Card position.</param>
        /// <returns>Card position.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult M_ReadPosition(ref Int32 Position)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 Sts = 0;
            Int32 iBusy = 0;
            // The 8-byte reply has different layouts for LAN and USB; buf_pos stays -1 ("no card")
            // unless a layout below gives a position.
            Byte[] bytes = new Byte[8];
            Int32 buf_pos = -1;
            fixed (byte* buf = bytes)
            {
                // Both port identifiers are passed so that the bridge can use whichever one the
                // port needs.
                Sts = this.Command.readPosition(IPAdress, ref iBusy, iSlot, iID, buf);
                // On LAN the reply counts only when byte 0 is 1; byte 2 is then a state where 4
                // means no card and 0 means byte 3 holds the position.
                if ((Port.Equals("LAN")) && (bytes[0] == 1))
                {
                    if (bytes[2] == 4)
                    {
                        buf_pos = -1;
                    }
                    if (bytes[2] == 0)
                    {
                        buf_pos = bytes[3];
                    }
                    // On a valid LAN reply the returned status comes from iBusy.
                    Sts = iBusy;
                }
                // On USB the reply counts only on success; byte 0 is the state, with 4 for no card
                // and 0 meaning byte 7 holds the position.
                if ((Port.Equals("USB")) && (Sts == 0))
                {
                    if (bytes[0] == 4)
                    {
                        buf_pos = -1;
                    }
                    if (bytes[0] == 0)
                    {
                        buf_pos = bytes[7];
                    }
                }
            }
            Position = buf_pos;
            return (CommonCardPrinterData_JobResult)Sts;
        }

        #endregion Read Position

        #region IC Control

        /// <summary>
        /// Perfoms the request IC control action.
        /// </summary>
        /// <param name="iICType">The iI c_ type.</param>
        /// <param name="iAction">The i action.</param>
        /// <returns>The results.</returns>
        public virtual CommonCardPrinterData_JobResult M_ICControl(CommonCardPrinterData_ICType iICType, CommonCardPrinterData_ICControlAction iAction)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 Status;
            Int32 iBusy = 0;
            if (Port.Equals("USB"))
            {
                Status = Command.ICControl_USB(iSlot, iID, (Int32)iICType, (Int32)iAction);
            }
            else
            {
                Status = Command.ICControl_LAN(IPAdress, ref iBusy, (Int32)iICType, (Int32)iAction);
                Status = iBusy;
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        #endregion IC Control

        #region Finish

        /// <summary>
        /// Finishes this instance.
        /// </summary>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult M_Finish()
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            // This only needs the flag; it uses no address or slot.
            return (CommonCardPrinterData_JobResult)Command.Finish();
        }

        #endregion Finish

        #region Image Out

        /// <summary>
        /// Transfers the byte array  data, as it or it will create a  copy of the message.
        /// </summary>
        /// <param name="pbyPlane">Image data.</param>
        /// <param name="iColor">Required ImageColour .</param>
        /// <param name="iBuffer">Required buffer .</param>
        /// <returns>Error Codes.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult M_ImageOut(Byte[] pbyPlane, CommonCardPrinterData_ImageColor iColor, CommonCardPrinterData_ImageBuffer iBuffer)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            // A null plane counts as empty, so it fails the size check.
            Int32 datacnt = (pbyPlane == null) ? 0 : pbyPlane.Length;
            // A single plane must be exactly width*height bytes, for example 2,751,616 for K60;
            // other models are not checked.
            if (PrinterModel == "K60")
            {
                if (datacnt != (2072 * 1328))
                {
                    return CommonCardPrinterData_JobResult.WrongParameters;
                }
            }
            else if (PrinterModel == "K30")
            {
                if (datacnt != (1036 * 664))
                {
                    return CommonCardPrinterData_JobResult.WrongParameters;
                }
            }
            Int32 Status;
            Int32 iBusy = 0;
            fixed (byte* pdata = pbyPlane)
            {
                if (Port.Equals("USB"))
                {
                    Status = Command.imageOut(iSlot, iID, pdata, (Int32)iColor, (Int32)iBuffer);
                }
                else
                {
                    // LAN takes a bit-mask colour code from GetColorForLAN, while USB passes the
                    // enum value directly.
                    Status = Command.imageOut(IPAdress, ref iBusy, GetColorForLAN(iColor), pdata, (Int32)iBuffer);
                    Status = iBusy;
                }
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        #endregion Image Out

        #region Look up table setup

        /// <summary>
        /// Transfers the lookup table byte array data, or create a copy of the message.
        /// </summary>
        /// <param name="pbyPlane">The table data.</param>
        /// <param name="iColor">Required look up table color.</param>
        /// <param name="LUTLength">Length of the LUT byte array in message in bytes.</param>
        /// <returns>Error Codes.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult M_LutOut(Byte[] pbyPlane, CommonCardPrinterData_LUTColor iColor, Int32 LUTLength)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            // The length must be between 0 and 256, because a LUT has at most one entry per 8-bit
            // level; pbyPlane's real length is not checked.
            if ((LUTLength > Define.LUT_TABLE_SIZE) || (LUTLength < 0))
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 Status;
            Int32 iBusy = 0;
            fixed (byte* pdata = pbyPlane)
            {
                if (Port.Equals("USB"))
                {
                    Status = Command.defineLUT(iSlot, iID, (Int32)iColor, LUTLength, pdata);
                }
                else
                {
                    // The LAN LUT colour is a bit mask, the same as the image colours; USB uses
                    // the enum value.
                    Status = Command.LUTOut(IPAdress, ref iBusy, GetLUTColorForLAN(iColor), pdata, LUTLength);
                    Status = iBusy;
                }
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        /// <summary>
        /// Gets the look up table color for LAN.
        /// </summary>
        /// <param name="iColor">The i color.</param>
        /// <returns>The look up table color for LAN.</returns>
        private Int32 GetLUTColorForLAN(CommonCardPrinterData_LUTColor iColor)
        {
            // This returns -1 on any port other than LAN, where no mask is needed.
            if (Port == "LAN")
            {
                switch (iColor)
                {
                    case CommonCardPrinterData_LUTColor.Y:
                        return 1;
                    case CommonCardPrinterData_LUTColor.M:
                        return 2;
                    case CommonCardPrinterData_LUTColor.C:
                        return 4;
                    case CommonCardPrinterData_LUTColor.K:
                        return 8;
                    case CommonCardPrinterData_LUTColor.Undefine:
                    default:
                        return -1;
                }
            }
            else
            {
                return -1;
            }
        }
        #endregion Look up table

        /// <summary>
        /// Gets the color for lan.
        /// </summary>
        /// <param name="iColor">The i color.</param>
        /// <returns>The color for lan.</returns>
        private Int32 GetColorForLAN(CommonCardPrinterData_ImageColor iColor)
        {
            // LAN uses one bit per plane: Y=1, M=2, C=4, K=8, PO=0x20, UV=0x40; Undefine and any
            // other value give -1.
            if (Port == "LAN")
            {
                switch (iColor)
                {
                    case CommonCardPrinterData_ImageColor.Y:
                        return 1;
                    case CommonCardPrinterData_ImageColor.M:
                        return 2;
                    case CommonCardPrinterData_ImageColor.C:
                        return 4;
                    case CommonCardPrinterData_ImageColor.K:
                        return 8;
                    case CommonCardPrinterData_ImageColor.UV:
                        return 0x40;
                    case CommonCardPrinterData_ImageColor.PO:
                        return 0x20;
                    case CommonCardPrinterData_ImageColor.Undefine:
                    default:
                        return -1;
                }
            }
            else
            {
                return -1;
            }
        }

        #region Print

        /// <summary>
        /// Prints the on one side of the card.
        /// </summary>
        /// <param name="Image">The image.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult S_PrintOneside(System.Drawing.Bitmap Image)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            // Is_Image_Ok rejects images in the wrong format or with the wrong pixel count before
            // the card is moved.
            if (Is_Image_Ok(Image) == null)
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 pos = -1;
            CommonCardPrinterData_JobResult Sts = CommonCardPrinterData_JobResult.SendJobReady;
            Sts = M_ReadPosition(ref pos);
            if ((Int32)Sts < 0)
            {
                return Sts;
            }
            // Any known position above 0 is first moved to the retransfer position; position 0 is
            // left where it is.
            if (pos > 0)
            {
                M_Move(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO,
                        CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            }
            // A position of -1 means no card is inside, so a new card is loaded.
            if (pos == -1 && (Int32)Sts >= 0)
            {
                M_Load(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO,
                        CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            }
            // Only the Y, M and C planes are sent; for an 8bpp image C_GetYMCKfromBitmap fills
            // only K, so these planes stay null and M_ImageOut answers WrongParameters.
            YMCK_Data data = new YMCK_Data();
            C_GetYMCKfromBitmap(Image, ref data);
            // The job stops at the first step that fails and returns its result.
            Sts = M_ImageOut(data.Y, CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data.M, CommonCardPrinterData_ImageColor.M, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data.C, CommonCardPrinterData_ImageColor.C, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            // The whole image is put on the film before it is transferred to the card and ejected.
            Sts = M_PrintOnFilm(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.FirstBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_PrintOnCard(CommonCardPrinterData_CardDestination.CardRelease,
                             CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            return Sts;
        }

        /// <summary>
        /// Prints the on both sides of the card.
        /// </summary>
        /// <param name="Image1">The image.</param>
        /// <param name="Image2">The image 2.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult S_PrintBothside(System.Drawing.Bitmap Image1, System.Drawing.Bitmap Image2)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            if ((Is_Image_Ok(Image1) == null) || (Is_Image_Ok(Image2) == null))
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 pos = -1;
            CommonCardPrinterData_JobResult Sts = CommonCardPrinterData_JobResult.SendJobReady;
            Sts = M_ReadPosition(ref pos);
            if ((Int32)Sts < 0)
            {
                return Sts;
            }
            // The same preparation as single-sided printing: a card is moved or loaded to the
            // retransfer position.
            if (pos > 0)
            {
                M_Move(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO,
                        CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            }
            if (pos == -1 && (Int32)Sts >= 0)
            {
                M_Load(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO,
                        CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            }
            YMCK_Data data = new YMCK_Data();
            C_GetYMCKfromBitmap(Image1, ref data);
            Sts = M_ImageOut(data.Y, CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data.M, CommonCardPrinterData_ImageColor.M, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data.C, CommonCardPrinterData_ImageColor.C, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_PrintOnFilm(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.FirstBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            // Front side: after transfer the card is turned and stays at retransfer, ready for the
            // second side.
            Sts = M_PrintOnCard(CommonCardPrinterData_CardDestination.RetransferPosition,
                            CommonCardPrinterData_CardFlip.YES, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            YMCK_Data data2 = new YMCK_Data();
            C_GetYMCKfromBitmap(Image2, ref data2);
            // The back image uses the second buffer so it does not overwrite the front data.
            Sts = M_ImageOut(data2.Y, CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.SecondBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data2.M, CommonCardPrinterData_ImageColor.M, CommonCardPrinterData_ImageBuffer.SecondBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data2.C, CommonCardPrinterData_ImageColor.C, CommonCardPrinterData_ImageBuffer.SecondBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_PrintOnFilm(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.SecondBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            // Only after the second transfer is the card ejected.
            Sts = M_PrintOnCard(CommonCardPrinterData_CardDestination.CardRelease,
                            CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            return Sts;
        }

        /// <summary>
        /// Prints the with mag data on both sides on card.
        /// </summary>
        /// <param name="Image1">The image 1.</param>
        /// <param name="Image2">The image 2.</param>
        /// <param name="magData">The mag data.</param>
        /// <returns>Error codes.</returns>
        public virtual CommonCardPrinterData_JobResult S_PrintWithMagBothside(System.Drawing.Bitmap Image1, System.Drawing.Bitmap Image2,
                                                                  ref MagData magData)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            if ((Is_Image_Ok(Image1) == null) || (Is_Image_Ok(Image2) == null))
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 pos = -1;
            CommonCardPrinterData_JobResult Sts = CommonCardPrinterData_JobResult.SendJobReady;
            Sts = M_ReadPosition(ref pos);
            if ((Int32)Sts < 0)
            {
                return Sts;
            }
            // A card already inside is moved to the magnetic encoder unless it is already there.
            if ((pos >= 0) && (pos != (Int32)CommonCardPrinterData_CardPosition.MgEncoder))
            {
                Sts = M_Move(CommonCardPrinterData_CardPosition.MgEncoder, CommonCardPrinterData_CardFlip.NO,
                        CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            }
            // This load is skipped if the move failed, because Sts is then negative.
            if (pos == -1 && (Int32)Sts >= 0)
            {
                Sts = M_Load(CommonCardPrinterData_CardPosition.MgEncoder, CommonCardPrinterData_CardFlip.NO,
                        CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            }
            // The stripe is written only to a card that reached the encoder.
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
            {
                return Sts;
            }
            //Write Mag
            Sts = M_WriteMG(ref magData);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            // The fixed 3-second waits give the encoder and transport time to finish; no status is
            // polled.
            System.Threading.Thread.Sleep(3000);
            //Move Card to retransfer Position
            Sts = M_Move(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO,
                            CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            System.Threading.Thread.Sleep(3000);
            YMCK_Data data = new YMCK_Data();
            C_GetYMCKfromBitmap(Image1, ref data);
            Sts = M_ImageOut(data.Y, CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data.M, CommonCardPrinterData_ImageColor.M, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data.C, CommonCardPrinterData_ImageColor.C, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_PrintOnFilm(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.FirstBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            // The stripe is written first, then both sides are printed, with the same turn and
            // second-buffer sequence as S_PrintBothside.
            Sts = M_PrintOnCard(CommonCardPrinterData_CardDestination.RetransferPosition,
                            CommonCardPrinterData_CardFlip.YES, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            YMCK_Data data2 = new YMCK_Data();
            C_GetYMCKfromBitmap(Image2, ref data2);
            Sts = M_ImageOut(data2.Y, CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.SecondBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data2.M, CommonCardPrinterData_ImageColor.M, CommonCardPrinterData_ImageBuffer.SecondBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data2.C, CommonCardPrinterData_ImageColor.C, CommonCardPrinterData_ImageBuffer.SecondBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_PrintOnFilm(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.SecondBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_PrintOnCard(CommonCardPrinterData_CardDestination.CardRelease,
                            CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            return Sts;
        }

        /// <summary>
        /// Prints the with mag data on one side on card.
        /// </summary>
        /// <param name="Image">The image.</param>
        /// <param name="magData">The mag data.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult S_PrintWithMagOneside(System.Drawing.Bitmap Image, ref MagData magData)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            if (Is_Image_Ok(Image) == null)
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 pos = -1;
            CommonCardPrinterData_JobResult Sts = CommonCardPrinterData_JobResult.SendJobReady;
            Sts = M_ReadPosition(ref pos);
            if ((Int32)Sts < 0)
            {
                return Sts;
            }
            if ((pos >= 0) && (pos != (Int32)CommonCardPrinterData_CardPosition.MgEncoder))
            {
                Sts = M_Move(CommonCardPrinterData_CardPosition.MgEncoder, CommonCardPrinterData_CardFlip.NO,
                        CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            }
            if (pos == -1 && (Int32)Sts >= 0)
            {
                Sts = M_Load(CommonCardPrinterData_CardPosition.MgEncoder, CommonCardPrinterData_CardFlip.NO,
                        CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            }
            // This stops if the card could not reach the encoder, so the stripe is never written to
            // a card that is not there.
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
            {
                return Sts;
            }
            //Write Mag
            Sts = M_WriteMG(ref magData);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            // The 3-second waits let the write and the move finish before the next command.
            System.Threading.Thread.Sleep(3000);
            //Move Card to retransfer Position
            Sts = M_Move(CommonCardPrinterData_CardPosition.RetransferPosition, CommonCardPrinterData_CardFlip.NO,
                            CommonCardPrinterData_FilmInit.Adjusted, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            System.Threading.Thread.Sleep(3000);
            YMCK_Data data = new YMCK_Data();
            C_GetYMCKfromBitmap(Image, ref data);
            Sts = M_ImageOut(data.Y, CommonCardPrinterData_ImageColor.Y, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data.M, CommonCardPrinterData_ImageColor.M, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_ImageOut(data.C, CommonCardPrinterData_ImageColor.C, CommonCardPrinterData_ImageBuffer.FirstBuffer);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_PrintOnFilm(CommonCardPrinterData_PrintColor.YMC, CommonCardPrinterData_ImageBuffer.FirstBuffer, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            if (Sts != CommonCardPrinterData_JobResult.SendJobReady)
                return Sts;
            Sts = M_PrintOnCard(CommonCardPrinterData_CardDestination.CardRelease,
                            CommonCardPrinterData_CardFlip.NO, CommonCardPrinterData_ImmediateFlag.AfterFinish);
            return Sts;

        }
        #endregion Print on Both sides

        #region Bitmap generation

        /// <summary>
        /// Loads the image as per bit map image format.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Bitmap based on image path.</returns>
        public System.Drawing.Bitmap C_LoadImage(String path)
        {
            if (!this.Initialized_Printer)
            {
                return null;
            }
            try
            {
                // A file that cannot be read or cast to Bitmap throws, and the exception is turned
                // into null.
                System.Drawing.Bitmap myBitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromFile(path);
                // A loaded image that is not 24bpp or 8bpp, or that has the wrong size, also gives
                // null, and is disposed so that the file is not kept locked.
                if (Is_Image_Ok(myBitmap) == null)
                {
                    myBitmap.Dispose();
                    return null;
                }
                return myBitmap;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Determines whether this instance is image ok.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <returns>The image ok.</returns>
        private System.Drawing.Bitmap Is_Image_Ok(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
                return null;
            if ((bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb) &&
                (bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format8bppIndexed))
                return null;
            // Only the model's exact pixel count passes.
            Int32 Pix = bitmap.Height * bitmap.Width;//width* height = 2072 * 1328 for K60, width* height = 1036 * 664 for K30
            if ((PrinterModel == "K60") && (Pix != (2072 * 1328)))
            {
                return null;
            }
            else if ((PrinterModel == "K30") && (Pix != (1036 * 664)))
            {
                return null;
            }
            return bitmap;
        }

        /// <summary>
        /// Gets the ymck from bitmap.
        /// </summary>
        /// <param name="Image">The image.</param>
        /// <param name="ymckData">The ymck data.</param>
        /// <returns>The ym ck fromb itmap.</returns>
        public Int32 C_GetYMCKfromBitmap(System.Drawing.Bitmap Image, ref YMCK_Data ymckData)
        {
            Int32 ret = 0;
            if (Is_Image_Ok(Image) == null)
            {
                return -1;
            }
            // The bytes include row padding; with these widths (2072*3 and 1036*3 are multiples of
            // 4) a 24bpp image has none.
            Byte[] rgb = GetRGBbytes(Image);
            if (rgb == null)
            {
                return -1;
            }
            Int32 rgbcount = rgb.Length;

            if (PrinterModel == "K60")
            {
                // A count in the 1x range means an 8bpp image, so its bytes go straight to K as a
                // single plane and Y, M and C are left unset.
                if ((rgbcount / (2072 * 1328)) == 1)
                {
                    ymckData.K = new Byte[rgbcount];
                    System.Array.Copy(rgb, ymckData.K, rgbcount);
                    return 0;
                }
            }
            else if (PrinterModel == "K30")
            {
                if ((rgbcount / (1036 * 664)) == 1)
                {
                    ymckData.K = new Byte[rgbcount];
                    System.Array.Copy(rgb, ymckData.K, rgbcount);
                    return 0;
                }
            }


            // Otherwise the data is 3 bytes per pixel; each plane is the inverse of one channel,
            // for example a channel value of 200 gives 55.
            ymckData.Y = new Byte[rgbcount / 3];
            ymckData.M = new Byte[rgbcount / 3];
            ymckData.C = new Byte[rgbcount / 3];
            Int32 i = 0;
            for (Int32 cnt = 0; cnt < rgb.Length; cnt += 3)
            {
                // GDI+ stores 24bpp pixels as B, G, R, so the first byte, used here for Y, is
                // blue, which is right because yellow is the complement of blue.
                int data = 255 - rgb[cnt + 0];
                ymckData.Y[i] = Convert.ToByte(data);

                data = 255 - rgb[cnt + 1];
                ymckData.M[i] = Convert.ToByte(data);

                data = 255 - rgb[cnt + 2];
                ymckData.C[i] = Convert.ToByte(data);
                i++;
            }
            return ret;
        }

        /// <summary>
        /// Draws the text string to image.
        /// </summary>
        /// <param name="ImageBuf">The image buf.</param>
        /// <param name="Text">The text.</param>
        /// <param name="font">The font.</param>
        /// <param name="font_size">Size of the font.</param>
        /// <param name="style">The style.</param>
        /// <param name="color">The color.</param>
        /// <param name="UpperLeftX">The upper left X.</param>
        /// <param name="UpperLeftY">The upper left Y.</param>
        /// <returns>adjusted Drwan image.</returns>
        public System.Drawing.Bitmap C_WriteStringToImage(System.Drawing.Bitmap ImageBuf, string Text, string font, float font_size,
                                                        System.Drawing.FontStyle style, System.Drawing.Color color, float UpperLeftX, float UpperLeftY)
        {
            try
            {
                // The text is drawn into the caller's bitmap, so the input image itself is
                // changed.
                using System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(ImageBuf);
                using System.Drawing.Font MyFont = new System.Drawing.Font(font, font_size, style);
                using System.Drawing.SolidBrush sbrush = new System.Drawing.SolidBrush(color);
                gfx.DrawString(Text, MyFont, sbrush, UpperLeftX, UpperLeftY);
                gfx.Dispose();
                // The result is always rescaled to the card plane size of the current model and
                // always returned as 24bpp; any model other than K60 gets the K30 size.
                if (PrinterModel == "K60")
                {
                    ImageBuf = (System.Drawing.Bitmap)resizeImage(ImageBuf, new System.Drawing.Size(2072, 1328));//resize image to 86mmx54mm
                }
                else
                {
                    ImageBuf = (System.Drawing.Bitmap)resizeImage(ImageBuf, new System.Drawing.Size(1036, 664));//resize image to 86mmx54mm
                }
                return ImageBuf;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Resizes the image.
        /// </summary>
        /// <param name="imgToResize">The img to resize.</param>
        /// <param name="size">The size.</param>
        /// <returns>Adjusted image.</returns>
        private System.Drawing.Image resizeImage(System.Drawing.Image imgToResize, System.Drawing.Size size)
        {
            // A new 24bpp bitmap is always returned and the source is not disposed.
            System.Drawing.Bitmap newImage = new System.Drawing.Bitmap(size.Width, size.Height,
                System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(newImage))
            {
                gr.DrawImage(imgToResize, new System.Drawing.Rectangle(0, 0, newImage.Width, newImage.Height));
            }
            return newImage;
        }

        /// <summary>
        /// extracts the printer status from the message received.
        /// </summary>
        /// <param name="CardPrinterStatusString">Status information in string.</param>
        /// <returns>Printer Status.</returns>
        public CommonCardPrinterData_PrinterStatus StringToCardPrinterStatus(string CardPrinterStatusString)
        {
            // The matching is case-sensitive, and any unknown text gives StatusNotSupported.
            switch (CardPrinterStatusString)
            {
                case "Ready":
                    return CommonCardPrinterData_PrinterStatus.Ready;
                case "Initializing":
                    return CommonCardPrinterData_PrinterStatus.Initializing;
                case "ErrorNoCard":
                    return CommonCardPrinterData_PrinterStatus.ErrorNoCard;
                case "Offline":
                    return CommonCardPrinterData_PrinterStatus.Offline;
                case "Busy":
                    return CommonCardPrinterData_PrinterStatus.Busy;
                case "Preheating":
                    return CommonCardPrinterData_PrinterStatus.Preheating;
                case "ErrorOtherDevice":
                    return CommonCardPrinterData_PrinterStatus.ErrorOtherDevice;
                case "CommunicationError":
                    return CommonCardPrinterData_PrinterStatus.CommunicationError;
                case "Error":
                    return CommonCardPrinterData_PrinterStatus.Error;
                default:
                    return CommonCardPrinterData_PrinterStatus.StatusNotSupported;
            }
        }

        /// <summary>
        /// Converts the error code to string value.
        /// </summary>
        /// <param name="Stat">Error code.</param>
        /// <returns>Error code information.</returns>
        public String CardPrinterStatusToString(CommonCardPrinterData_PrinterStatus Stat)
        {
            switch (Stat)
            {
                case CommonCardPrinterData_PrinterStatus.Ready:
                    return "Ready";

                case CommonCardPrinterData_PrinterStatus.Offline:
                    return "Offline";

                case CommonCardPrinterData_PrinterStatus.Busy:
                    return "Busy";

                case CommonCardPrinterData_PrinterStatus.ErrorOtherDevice:
                    return "ErrorOtherDevice";

                case CommonCardPrinterData_PrinterStatus.CommunicationError:
                    return "CommunicationError";

                case CommonCardPrinterData_PrinterStatus.Error:
                    return "Error";

                case CommonCardPrinterData_PrinterStatus.DLLNotLoaded:
                    // This text ends with "!", unlike the enum name, so StringToCardPrinterStatus
                    // cannot parse it back; that method only accepts a subset of these strings
                    // anyway.
                    return "DLLNotLoaded!";

                case CommonCardPrinterData_PrinterStatus.PrinterNotInitialized:
                    return "PrinterNotInitialized";

                case CommonCardPrinterData_PrinterStatus.DoorOpen:
                    return "DoorOpen";

                case CommonCardPrinterData_PrinterStatus.TestingAndCleaning:
                    return "TestingAndCleaning";

                case CommonCardPrinterData_PrinterStatus.OnSettingMode:
                    return "OnSettingMode";

                case CommonCardPrinterData_PrinterStatus.Preheating:
                    return "Preheating";

                case CommonCardPrinterData_PrinterStatus.Initializing:
                    return "Initializing";

                case CommonCardPrinterData_PrinterStatus.ErrorNoCard:
                    return "ErrorNoCard";

                case CommonCardPrinterData_PrinterStatus.BusyOfTransporting:
                    return "BusyOfTransporting";

                case CommonCardPrinterData_PrinterStatus.BusyOfPrinting:
                    return "BusyOfPrinting";

                case CommonCardPrinterData_PrinterStatus.BusyOfTransportingAndPrinting:
                    return "BusyOfTransportingAndPrinting";

                case CommonCardPrinterData_PrinterStatus.ErrorJamHopper:
                    return "ErrorJam(Hopper)";

                case CommonCardPrinterData_PrinterStatus.ErrorJamTurnOver:
                    return "ErrorJam(TurnOver)";

                case CommonCardPrinterData_PrinterStatus.ErrorJamMG:
                    return "ErrorJam(MG)";

                case CommonCardPrinterData_PrinterStatus.ErrorJamTransfer:
                    return "ErrorJam(Transfer)";

                case CommonCardPrinterData_PrinterStatus.ErrorJamDischarge:
                    return "ErrorJam(Discharge)";

                case CommonCardPrinterData_PrinterStatus.ErrorMediaSearch:
                    return "ErrorMediaSearch";

                case CommonCardPrinterData_PrinterStatus.ErrorMGWriteError:
                    return "ErrorMGWriteError";

                case CommonCardPrinterData_PrinterStatus.ErrorInkError:
                    return "ErrorInkError";

                case CommonCardPrinterData_PrinterStatus.ErrorInkSearch:
                    return "ErrorInkSearch";

                case CommonCardPrinterData_PrinterStatus.Sleeping:
                    return "Sleeping";

                case CommonCardPrinterData_PrinterStatus.ErrorMediaRunOut:
                    return "ErrorMediaRunOut";

                case CommonCardPrinterData_PrinterStatus.ErrorInkRunbOut:
                    return "ErrorInkRunbOut";
                default:
                    return "StatusNotSupported";
            }
        }

        /// <summary>
        /// Converts Card Position to string value.
        /// </summary>
        /// <param name="CardPosition">Required card position.</param>
        /// <returns>Position Value.</returns>
        public String CardPositionToString(CommonCardPrinterData_CardPosition CardPosition)
        {
            switch (CardPosition)
            {
                case CommonCardPrinterData_CardPosition.RetransferPosition:
                    return "RetransferPosition";

                case CommonCardPrinterData_CardPosition.ContactIcEncoder:
                    return "ContactIcEncoder";

                case CommonCardPrinterData_CardPosition.ContactlessIcEncoder:
                    return "ContactlessIcEncoder";

                case CommonCardPrinterData_CardPosition.MgEncoder:
                    return "MgEncoder";

                case CommonCardPrinterData_CardPosition.NGCardOutlet:
                    return "NGCardOutlet";

                case CommonCardPrinterData_CardPosition.CardRelease:
                    return "CardRelease";

                default:
                    return "WrongParameters";
            }
        }

        /// <summary>
        /// Convert the error code received to string value.
        /// </summary>
        /// <param name="ErrCode">The Err code.</param>
        /// <returns>Error Value.</returns>
        public String CardPrinterErrorToString(CommonCardPrinterData_JobResult ErrCode)
        {
            switch (ErrCode)
            {
                case CommonCardPrinterData_JobResult.SendJobReady:
                    return "SendJobReady";

                case CommonCardPrinterData_JobResult.CannnotSendJob:
                    return "CannnotSendJob";

                case CommonCardPrinterData_JobResult.CommunicationError:
                    return "CommunicationError";

                case CommonCardPrinterData_JobResult.StatusNotSupported:
                    return "StatusNotSupported";

                case CommonCardPrinterData_JobResult.WrongParameters:
                    return "WrongParameters";

                case CommonCardPrinterData_JobResult.PrinterNotInitialized:
                    return "PrinterNotInitialized";

                case CommonCardPrinterData_JobResult.DoorOpen:
                    return "DoorOpen";

                case CommonCardPrinterData_JobResult.TestingAndCleaning:
                    return "TestingAndCleaning";

                case CommonCardPrinterData_JobResult.OnSettingMode:
                    return "OnSettingMode";

                case CommonCardPrinterData_JobResult.Preheating:
                    return "Preheating";

                case CommonCardPrinterData_JobResult.Initializing:
                    return "Initializing";

                case CommonCardPrinterData_JobResult.Sleeping:
                    return "Sleeping";

                case CommonCardPrinterData_JobResult.NoCard:
                    return "NoCard";

                case CommonCardPrinterData_JobResult.BusyOfTransporting:
                    return "BusyOfTransporting";

                case CommonCardPrinterData_JobResult.BusyOfPrinting:
                    return "BusyOfPrinting";

                case CommonCardPrinterData_JobResult.BusyOfTransportingAndPrinting:
                    return "BusyOfTransportingAndPrinting";

                case CommonCardPrinterData_JobResult.JamHopper:
                    return "Jam(Hopper)";

                case CommonCardPrinterData_JobResult.JamTurnOver:
                    return "Jam(TurnOver)";

                case CommonCardPrinterData_JobResult.JamMG:
                    return "Jam(MG)";

                case CommonCardPrinterData_JobResult.JamTransfer:
                    return "Jam(Transfer)";

                case CommonCardPrinterData_JobResult.JamDischarge:
                    return "Jam(Discharge)";

                case CommonCardPrinterData_JobResult.MediaSearch:
                    return "MediaSearch";

                case CommonCardPrinterData_JobResult.MGWriteError:
                    return "MGWriteError";

                case CommonCardPrinterData_JobResult.InkError:
                    return "InkError";

                case CommonCardPrinterData_JobResult.InkSearch:
                    return "InkSearch";

                case CommonCardPrinterData_JobResult.MediaRunOut:
                    return "MediaRunOut";

                case CommonCardPrinterData_JobResult.InkRunbOut:
                    return "InkRunbOut";

                case CommonCardPrinterData_JobResult.MGEncoderNotInstalled:
                    return "MGEncoderNotInstalled";

                case CommonCardPrinterData_JobResult.ICEncoderNotInstalled:
                    return "ICEncoderNotInstalled";

                case CommonCardPrinterData_JobResult.CommandSequenceError:
                    return "CommandSequenceError";

                default:
                    return "Undefined Error";
            }
        }

        #endregion Bitmap generation

        #region SmartCard interface

        /// <summary>
        /// Creates new Card reader stream.
        /// </summary>
        /// <returns>Value of error..</returns>
        public virtual long M_SCardOpen()
        {
            if (!this.Initialized_Printer)
            {
                return (long)CommonCardPrinterData_SCARD_ERROR.SCARD_E_NO_LISTENER;
            }
            long lErr = -1;
            // LAN opens a network card session on the printer at IPAdress; USB sets up a local
            // reader context.
            if (Port == "LAN")
            {
                lErr = Command.M_NetSCardOpen(IPAdress, PrinterModel);
            }
            else
            {
                lErr = this.Command.M_SCardEstablishContext();
            }
            return lErr;
        }

        /// <summary>
        /// Establishes the communications interface with card.
        /// </summary>
        /// <param name="mzReader">Reader Name.</param>
        /// <param name="dwShareMode">Share Mode.</param>
        /// <param name="dwPreferredProtocol">Preferred protocol of transmission.</param>
        /// <param name="dwActiveProtocol">Selected protocol for Transmision of Data.</param>
        /// <returns>Error Value.</returns>
        public virtual long M_SCardConnect(SByte[] mzReader, CommonCardPrinterData_SCARD_SHARE_MODE dwShareMode, CommonCardPrinterData_SCARD_PROTOCOL dwPreferredProtocol,
                                ref CommonCardPrinterData_SCARD_PROTOCOL dwActiveProtocol)
        {
            if (!this.Initialized_Printer)
            {
                return (long)CommonCardPrinterData_SCARD_ERROR.SCARD_E_NO_LISTENER;
            }
            // dwActiveProtocol is only changed when the connect succeeds.
            long lErr = -1;
            UInt32 iProtocol = 0;
            if (Port == "LAN")
            {
                unsafe
                {
                    // mzReader is not passed; the reader is the one opened by M_SCardOpen.
                    lErr = Command.M_NetSCardConnect((UInt32)dwShareMode, (UInt32)dwPreferredProtocol, &iProtocol);
                }
            }
            else
            {
                unsafe
                {
                    lErr = Command.M_SCardConnect((UInt32)dwShareMode, (UInt32)dwPreferredProtocol, &iProtocol);
                }
            }
            if (lErr == (Int64)CommonCardPrinterData_SCARD_ERROR.SCARD_S_SUCCESS)
            {
                dwActiveProtocol = (CommonCardPrinterData_SCARD_PROTOCOL)iProtocol;
            }
            return lErr;
        }

        /// <summary>
        /// Frees the memory.
        /// </summary>
        /// <param name="mzReader">The mz reader.</param>
        /// <returns>Error Codes.</returns>
        private unsafe long M_NetSCardFreeMemory(ref SByte[] mzReader)
        {
            long ret;
            fixed (sbyte* p = mzReader)
            {
                ret = Command.M_NetSCardFreeMemory(p);
            }
            return ret;
        }

        /// <summary>
        /// Exchanges the data since the pci's are connected.
        /// </summary>
        /// <param name="SendPci">Send pci.</param>
        /// <param name="apdu">The APDU.</param>
        /// <param name="apduLen">Length of the apdu.</param>
        /// <param name="RecvPci">Receive pci.</param>
        /// <param name="recvBuffer">Receive buffer.</param>
        /// <param name="recvBufferLen">Length of the receive buffer.</param>
        /// <returns>Error Values.</returns>
        public virtual unsafe long M_SCardTransmit(CommonCardPrinterData_SCARD_PCI SendPci, Byte[] apdu, Int32 apduLen, ref CommonCardPrinterData_SCARD_PCI RecvPci, ref Byte[] recvBuffer, ref Int32 recvBufferLen)
        {
            if (!this.Initialized_Printer)
            {
                return (long)CommonCardPrinterData_SCARD_ERROR.SCARD_E_NO_LISTENER;
            }
            long lErr = -1;
            int iProtocol = 0;
            // Both buffers stay pinned during the native call; recvBufferLen goes in as the buffer
            // size and comes back as the length received.
            fixed (Byte* pApdu = apdu)
            {
                fixed (Byte* pRecvBuffer = recvBuffer)
                {
                    if (Port == "LAN")
                    {
                        lErr = Command.M_NetSCardTransmit((Int32)SendPci, pApdu, apduLen, ref iProtocol, pRecvBuffer, ref recvBufferLen);
                    }
                    else
                    {
                        lErr = Command.M_SCardTransmit((Int32)SendPci, pApdu, apduLen, ref iProtocol, pRecvBuffer, ref recvBufferLen);
                    }
                }
            }
            // RecvPci is only replaced when the native call reports a protocol; otherwise the
            // caller's value is kept.
            if (iProtocol != 0)
            {
                RecvPci = (CommonCardPrinterData_SCARD_PCI)iProtocol;
            }
            return lErr;
        }

        /// <summary>
        /// Ensures that card get a dsiconenctions.
        /// </summary>
        /// <param name="dwDisposition">Disposition Required.</param>
        /// <returns>Error Value.</returns>
        public virtual long M_SCardDisconnect(CommonCardPrinterData_SCARD_DisconnectPosition dwDisposition)
        {
            if (!this.Initialized_Printer)
            {
                return (long)CommonCardPrinterData_SCARD_ERROR.SCARD_E_NO_LISTENER;
            }
            long lErr = -1;
            if (Port == "LAN")
            {
                lErr = Command.M_NetSCardDisconnect((UInt32)dwDisposition);
            }
            else
            {
                lErr = Command.M_SCardDisconnect((UInt32)dwDisposition);
            }
            return lErr;
        }

        /// <summary>
        /// Ensure that card is disconnected.
        /// </summary>
        /// <returns>Return value.</returns>
        public virtual long M_SCardClose()
        {
            if (!this.Initialized_Printer)
            {
                return (long)CommonCardPrinterData_SCARD_ERROR.SCARD_E_NO_LISTENER;
            }
            long lErr = -1;
            if (Port == "LAN")
            {
                lErr = Command.M_NetSCardClose();
            }
            else
            {
                lErr = Command.M_SCardReleaseContext();
            }
            return lErr;
        }

        /// <summary>
        /// Checks masking and change status.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="_SCardReaderState">The _ s card reader state.</param>
        /// <returns>Return value.</returns>
        public virtual unsafe long M_SCardGetStatusChange(UInt32 timeout, ref CommonCardPrinterData_SCardReaderState _SCardReaderState)
        {
            if (!this.Initialized_Printer)
            {
                return (long)CommonCardPrinterData_SCARD_ERROR.SCARD_E_NO_LISTENER;
            }
            long lErr = -1;
            // The reader name and ATR are received into fixed 512-byte buffers.
            SByte[] szReader = new SByte[512];
            UInt32 iCurrentState = 0;
            UInt32 iEventState = 0;
            UInt32 iAtrLen = 0;
            Byte[] Rgb_Atr = new Byte[512];
            Int32 iBufLen = 0;
            fixed (sbyte* szReaderPtr = &szReader[0])
            {
                fixed (byte* Rgb_AtrPtr = &Rgb_Atr[0])
                {
                    if (Port == "LAN")
                    {
                        lErr = Command.M_NetSCardGetStatusChange(timeout, szReaderPtr, ref iBufLen, &iCurrentState, &iEventState, &iAtrLen, Rgb_AtrPtr);
                    }
                    else
                    {
                        lErr = Command.M_SCardGetStatusChange(timeout, szReaderPtr, ref iBufLen, &iCurrentState, &iEventState, &iAtrLen, Rgb_AtrPtr);
                    }
                }
            }
            if (lErr == (Int64)CommonCardPrinterData_SCARD_ERROR.SCARD_S_SUCCESS)
            {
                // Only the iBufLen bytes that were returned are copied; a value above 512 would
                // make Array.Copy throw.
                _SCardReaderState.szReader = new SByte[iBufLen];
                Array.Copy(szReader, _SCardReaderState.szReader, iBufLen);
                _SCardReaderState.pvUserData = null;
                _SCardReaderState.dwCurrentState = iCurrentState;
                _SCardReaderState.dwEventState = iEventState;
                _SCardReaderState.cbAtr = iAtrLen;
                // An ATR length of 512 or more cannot fit the buffer, so rgbAtr is null while
                // cbAtr still shows the reported length.
                if (iAtrLen < 512)
                {
                    _SCardReaderState.rgbAtr = new Byte[iAtrLen];
                    Array.Copy(Rgb_Atr, _SCardReaderState.rgbAtr, iAtrLen);
                }
                else
                {
                    _SCardReaderState.rgbAtr = null;
                }
            }
            return lErr;
        }

        /// <summary>
        /// Sets the attribute based on its number.
        /// </summary>
        /// <param name="dwAttrId">Attribute id.</param>
        /// <param name="pbatr">Attribute data.</param>
        /// <param name="pcbAtrLen">Attribute length.</param>
        /// <returns>Result of the call.</returns>
        public virtual unsafe long M_SCardSetAttrib(CommonCardPrinterData_SCardAttribID dwAttrId, Byte[] pbatr, UInt32 pcbAtrLen)
        {
            if (!this.Initialized_Printer)
            {
                return (long)CommonCardPrinterData_SCARD_ERROR.SCARD_E_NO_LISTENER;
            }
            long lErr = -1;
            fixed (byte* pAtr = pbatr)
            {
                if (Port == "LAN")
                {
                    lErr = Command.M_NetSCardSetAttrib((UInt32)dwAttrId, pAtr, pcbAtrLen);
                }
                else
                {
                    lErr = Command.M_SCardSetAttrib((UInt32)dwAttrId, pAtr, pcbAtrLen);
                }
            }
            return lErr;
        }
        #endregion SmartCard

        /// <summary>
        /// Sends the self-test printing pattern to test print unit without a card.
        /// </summary>
        /// <param name="iTestMode">The i test mode.</param>
        /// <param name="iTestPattern">The i test pattern.</param>
        /// <param name="iTestCount">The i test count.</param>
        /// <returns>Result of the call.</returns>
        public virtual CommonCardPrinterData_JobResult M_SendDiagnostic(CommonCardPrinterData_SelfTestMode iTestMode, CommonCardPrinterData_SelfTestPattern iTestPattern, Int32 iTestCount)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 Status = -1;
            // The self-test is only sent over USB; on LAN the result is -1.
            if (Port == "USB")
            {
                Status = Command.sendDiagnostic(iSlot, iID, (Int32)iTestMode, (Int32)iTestPattern, iTestCount);
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        /// <summary>
        /// Writes data to buffer in the printer firmware.
        /// </summary>
        /// <param name="BufferID">The buffer ID.</param>
        /// <param name="pbyData">The byte data.</param>
        /// <param name="pbyDataLength">The byte data length.</param>
        /// <returns>Result of the call.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult M_WriteBuffer(Int32 BufferID, Byte[] pbyData, Int32 pbyDataLength)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 Status = -1;
            // Buffer writes are USB-only; on LAN the result is -1.
            if (Port == "USB")
            {
                fixed (byte* buf = pbyData)
                {
                    Status = Command.writeBuffer(iSlot, iID, BufferID, buf, pbyDataLength);
                }
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        /// <summary>
        /// Reads data from buffer in the printer firmware.
        /// </summary>
        /// <param name="BufferID">The buffer ID.</param>
        /// <param name="pbyData">The byte data.</param>
        /// <param name="pbyDataLength">The byte data length.</param>
        /// <returns>Result of call.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult M_ReadBuffer(Int32 BufferID, Byte[] pbyData, Int32 pbyDataLength)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 Status = -1;
            // Buffer reads are USB-only; on LAN the result is -1.
            if (Port == "USB")
            {
                fixed (byte* buf = pbyData)
                {
                    Status = Command.readBuffer(iSlot, iID, BufferID, buf, pbyDataLength);
                }
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        #region Lcd Control

        /// <summary>
        /// Send user display data to printer and sets the LCD backlight color and displays the LCD display and sleeps for required duration and return the result if not ok or else okay.
        /// </summary>
        /// <param name="imageLCD">The image lcd.</param>
        /// <param name="color">The color.</param>
        /// <param name="Duration">The duration.</param>
        /// <param name="lastReleasedButton">The last released button.</param>
        /// <returns>Error Codes.</returns>
        public virtual CommonCardPrinterData_JobResult S_CustomLcdDisplay(System.Drawing.Bitmap imageLCD, CommonCardPrinterData_LCDBacklightColor color,
                                                                Int32 Duration, ref CommonCardPrinterData_LastReleasedButton lastReleasedButton)
        {
            // The result of the display call is ignored; a failure shows up when the button
            // polling fails.
            S_DisplayLCDImage(imageLCD, color);
            CommonCardPrinterData_LastReleasedButton buf = CommonCardPrinterData_LastReleasedButton.NoAction;
            DateTime Time = DateTime.UtcNow;
            // The button is polled without a pause until Duration milliseconds have passed, or
            // stops at the first failed read.
            while (DateTime.UtcNow - Time < TimeSpan.FromMilliseconds(Duration))
            {
                if ((S_GetLastReleasedButton(ref buf) != CommonCardPrinterData_JobResult.SendJobReady))
                {
                    break;
                }
            }
            lastReleasedButton = buf;
            // The display is always released at the end, even after a polling failure.
            return S_ExitDisplay();
        }

        /// <summary>
        /// Requesting the LCD display from the printer as setting command to display the LCD image.
        /// </summary>
        /// <param name="imageLCD">The image lcd.</param>
        /// <param name="color">The color.</param>
        /// <returns>Error Codes.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult S_DisplayLCDImage(System.Drawing.Bitmap imageLCD, CommonCardPrinterData_LCDBacklightColor color)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            if (imageLCD == null)
            {
                return CommonCardPrinterData_JobResult.WrongParameters;
            }
            Int32 Status = -1;
            if (Port == "USB")
            {
                // The buffer is a 4-byte header (backlight colour, then three 255 bytes) followed
                // by the 512-byte image.
                Int32 bufferLength = LCDImageBufferSize + 4;
                Byte[] buffer = new Byte[bufferLength];
                Byte[] imageBuffer = GetLCDImageDataInByte(imageLCD);
                // The image is rejected unless it is exactly 128x32; 128*32 pixels at 1 bit each
                // gives 4096 / 8 = 512 bytes.
                if (imageBuffer == null || imageBuffer.Length != LCDImageBufferSize)
                {
                    return CommonCardPrinterData_JobResult.WrongParameters;
                }
                buffer[0] = (Byte)color;
                buffer[1] = 255;
                buffer[2] = 255;
                buffer[3] = 255;
                Array.Copy(imageBuffer, 0, buffer, 4, LCDImageBufferSize);
                fixed (byte* buf = buffer)
                {
                    Status = Command.writeBuffer(iSlot, iID, (Int32)CommonCardPrinterData_BufferID.LCD_STAMP_IMAGE, buf, bufferLength);
                }
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        /// <summary>
        /// Gets the LCD image data in terms of byte array.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <returns>The LC dimag edatainb yte.</returns>
        private Byte[] GetLCDImageDataInByte(System.Drawing.Bitmap image)
        {
            if (image == null)
            {
                return null;
            }
            if (image.Width != LCDImageWidth || image.Height != LCDImageHeight)
            {
                return null;
            }
            // The caller's bitmap is rotated in place, and turned back below; Rotate180FlipX is the
            // same as a vertical flip, so rows are sent bottom-first.
            image.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
            Byte[] imageBuffer = new Byte[LCDImageBufferSize];
            char[] imageByte = new char[LCDImageByteSize];
            Int32 indexInByte = 0;
            Int32 indexInBuffer = 0;
            for (Int32 y = 0; y < image.Height; y++)
            {
                for (Int32 x = 0; x < image.Width; x++)
                {
                    System.Drawing.Color px = image.GetPixel(x, y);
                    // A pixel whose channel average is below 128 becomes 0 (dark); otherwise it
                    // becomes 1.
                    if (((px.R + px.G + px.B) / 3) < 128)
                    {
                        imageByte[indexInByte] = '0';
                    }
                    else
                    {
                        imageByte[indexInByte] = '1';
                    }
                    indexInByte++;
                    // Every 8 pixels make one byte, with the leftmost pixel as the most
                    // significant bit, for example "10000000" becomes 128.
                    if (indexInByte == LCDImageByteSize)
                    {
                        imageBuffer[indexInBuffer] = (Byte)BinaryStringToDecimal(new String(imageByte));
                        indexInByte = 0;
                        indexInBuffer++;
                    }
                }
            }
            image.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipX);
            return imageBuffer;
        }

        /// <summary>
        /// Converts an eight digit binary string to its decimal value.
        /// </summary>
        /// <param name="binaryString">The binary string.</param>
        /// <returns>The decimal value, or -1 if the string is not valid.</returns>
        private Int32 BinaryStringToDecimal(string binaryString)
        {
            // The regex accepts exactly eight 0/1 characters; anything else gives -1.
            if (!String.IsNullOrEmpty(binaryString) && binary.IsMatch(binaryString))
            {
                return Convert.ToInt32(binaryString, 2);
            }
            return -1;
        }

        /// <summary>
        /// Gets the last released button as part of user interaction in LCD.
        /// </summary>
        /// <param name="LastReleasedButton">The last released button.</param>
        /// <returns> The result of the button  activity.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult S_GetLastReleasedButton(ref CommonCardPrinterData_LastReleasedButton LastReleasedButton)
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 Status = -1;
            if (Port == "USB")
            {
                // The button state is the first byte of the 4-byte LCD_TIMER buffer.
                Int32 bufferLength = 4;
                Byte[] buffer = new Byte[bufferLength];
                // The button is reset before reading, so a failed read reports NoAction.
                LastReleasedButton = CommonCardPrinterData_LastReleasedButton.NoAction;
                fixed (byte* buf = buffer)
                {
                    Status = Command.readBuffer(iSlot, iID, (Int32)CommonCardPrinterData_BufferID.LCD_TIMER, buf, bufferLength);
                    if (Status == (Int32)CommonCardPrinterData_JobResult.SendJobReady)
                    {
                        LastReleasedButton = (CommonCardPrinterData_LastReleasedButton)buffer[0];
                    }
                }
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        /// <summary>
        /// Releases the LCD from the user display by writing a zero timer to the printer.
        /// </summary>
        /// <returns>Error Codes.</returns>
        public virtual unsafe CommonCardPrinterData_JobResult S_ExitDisplay()
        {
            if (!this.Initialized_Printer)
            {
                return CommonCardPrinterData_JobResult.PrinterNotInitialized;
            }
            Int32 Status = -1;
            if (Port == "USB")
            {
                Byte[] buffer = new Byte[4];
                fixed (byte* buf = buffer)
                {
                    Status = Command.writeBuffer(iSlot, iID, (Int32)CommonCardPrinterData_BufferID.LCD_TIMER, buf, buffer.Length);
                }
            }
            return (CommonCardPrinterData_JobResult)Status;
        }

        /// <summary>
        /// Gets the image for LCD as part of user interaction.
        /// </summary>
        /// <param name="stampImage">The stamp image.</param>
        /// <param name="stampText">The stamp text.</param>
        /// <param name="stampImageInstruction">The stamp image instruction.</param>
        /// <param name="stampTextInstruction">The stamp text instruction.</param>
        /// <param name="leftButtonText">The left button text.</param>
        /// <param name="centerButtonText">The center button text.</param>
        /// <param name="rightButtonText">The right button text.</param>
        /// <returns>The image for LCD panel.</returns>
        public System.Drawing.Bitmap C_GetImageForLCD(System.Drawing.Bitmap stampImage, string stampText, CommonCardPrinterData_stampImageInstruction stampImageInstruction,
                                                    CommonCardPrinterData_stampTextInstruction stampTextInstruction, string leftButtonText, string centerButtonText, string rightButtonText)
        {
            try
            {
                System.Drawing.Bitmap img = null;
                // With no button text a plain white 128x32 canvas is used; otherwise a template
                // with buttons is built.
                if (String.IsNullOrEmpty(leftButtonText) && String.IsNullOrEmpty(centerButtonText) && String.IsNullOrEmpty(rightButtonText))
                {
                    img = new System.Drawing.Bitmap(LCDImageWidth, LCDImageHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(img);
                    graphics.FillRectangle(System.Drawing.Brushes.White, 0, 0, LCDImageWidth, LCDImageHeight);
                    graphics.Dispose();
                }
                else
                {
                    // The message is passed as empty, so the template only draws buttons, and
                    // stamp text is added afterwards.
                    img = getLcdImageTemplate(stampTextInstruction.font, "", leftButtonText, centerButtonText, rightButtonText);
                }
                // A failed helper returns null, which then throws in the next helper and is
                // caught, making the whole result null.
                if (stampImage != null)
                {
                    img = writeImageToLCDImage(img, stampImage, stampImageInstruction);
                }
                if (!String.IsNullOrEmpty(stampText))
                {
                    img = writeStringToLCDImage(img, stampText, stampTextInstruction);
                }
                return img;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the image to LCD image.
        /// </summary>
        /// <param name="ImageBuf">The image buf.</param>
        /// <param name="stampImage">The stamp image.</param>
        /// <param name="stampImageInstruction">The stamp image instruction.</param>
        /// <returns>The image for LCD panel.</returns>
        private System.Drawing.Bitmap writeImageToLCDImage(System.Drawing.Bitmap ImageBuf, System.Drawing.Bitmap stampImage, CommonCardPrinterData_stampImageInstruction stampImageInstruction)
        {
            try
            {
                System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(ImageBuf);
                // The stamp is scaled into the given rectangle; parts outside the 128x32 canvas
                // are clipped.
                gfx.DrawImage(stampImage, stampImageInstruction.x, stampImageInstruction.y, stampImageInstruction.width, stampImageInstruction.height);
                gfx.Dispose();
                return ImageBuf;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the string  to LCD image.
        /// </summary>
        /// <param name="ImageBuf">The image buf.</param>
        /// <param name="Text">The text.</param>
        /// <param name="stampTextInstruction">The stamp text instruction.</param>
        /// <returns>The image for LCD panel.</returns>
        private System.Drawing.Bitmap writeStringToLCDImage(System.Drawing.Bitmap ImageBuf, string Text, CommonCardPrinterData_stampTextInstruction stampTextInstruction)
        {
            try
            {
                System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(ImageBuf);
                System.Drawing.Font MyFont = new System.Drawing.Font(stampTextInstruction.font, stampTextInstruction.font_size, stampTextInstruction.style);
                System.Drawing.SolidBrush sbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                gfx.DrawString(Text, MyFont, sbrush, stampTextInstruction.UpperLeftX, stampTextInstruction.UpperLeftY);
                gfx.Dispose();
                // The result is redrawn to 128x32 24bpp, so the returned bitmap is a new object.
                ImageBuf = (System.Drawing.Bitmap)resizeImage(ImageBuf, new System.Drawing.Size(LCDImageWidth, LCDImageHeight));
                return ImageBuf;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the LCD image template.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="message">The message.</param>
        /// <param name="button1">The button1.</param>
        /// <param name="button2">The button2.</param>
        /// <param name="button3">The button3.</param>
        /// <returns>The LC dimag etemplate.</returns>
        private System.Drawing.Bitmap getLcdImageTemplate(string font, string message, string button1, string button2, string button3)
        {
            try
            {
                System.Drawing.Bitmap retImage = new System.Drawing.Bitmap(LCDImageWidth, LCDImageHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(retImage);
                gfx.FillRectangle(System.Drawing.Brushes.White, 0, 0, LCDImageWidth, LCDImageHeight);
                System.Drawing.Font font1 = new System.Drawing.Font(font, 4.50f, System.Drawing.FontStyle.Regular);
                System.Drawing.Font font2 = new System.Drawing.Font(font, 10.00f, System.Drawing.FontStyle.Bold);
                System.Drawing.Bitmap btnImage = null;
                bool isButtonCreated = false;
                Int32 buttonWidth;
                Int32 buttonHeight;
                if (!String.IsNullOrEmpty(button1))
                {
                    btnImage = createButton(button1, font1);
                    if (btnImage != null)
                    {
                        buttonWidth = btnImage.Width;
                        buttonHeight = btnImage.Height;
                        // A button is only drawn if it fits 32x10; createButton always makes
                        // exactly 32x10, so this always passes.
                        if (buttonWidth <= 32 && buttonHeight <= 10)
                        {
                            // The left button sits at x=4, with its bottom edge on row 30 (31 - 10
                            // = 21 as the top).
                            gfx.DrawImage(btnImage, 4, 31 - buttonHeight, buttonWidth, buttonHeight);
                        }
                        btnImage = null;
                        gfx.Save();
                        isButtonCreated = true;
                    }
                }
                if (!String.IsNullOrEmpty(button2))
                {
                    btnImage = createButton(button2, font1);
                    if (btnImage != null)
                    {
                        buttonWidth = btnImage.Width;
                        buttonHeight = btnImage.Height;
                        if (buttonWidth <= 32 && buttonHeight <= 10)
                        {
                            // The centre button is centred on the width: (128 - 32) / 2 = 48.
                            gfx.DrawImage(btnImage, (LCDImageWidth - buttonWidth) / 2, 31 - buttonHeight, buttonWidth, buttonHeight);
                        }
                        btnImage = null;
                        gfx.Save();
                        isButtonCreated = true;
                    }
                }
                if (!String.IsNullOrEmpty(button3))
                {
                    btnImage = createButton(button3, font1);
                    if (btnImage != null)
                    {
                        buttonWidth = btnImage.Width;
                        buttonHeight = btnImage.Height;
                        if (buttonWidth <= 32 && buttonHeight <= 10)
                        {
                            // The right button ends at x=124, mirroring the 4-pixel margin on the
                            // left.
                            gfx.DrawImage(btnImage, 124 - buttonWidth, 31 - buttonHeight, buttonWidth, buttonHeight);
                        }
                        btnImage = null;
                        gfx.Save();
                        isButtonCreated = true;
                    }
                }
                if (!String.IsNullOrEmpty(message))
                {
                    System.Drawing.SizeF size = gfx.MeasureString(message, font2);
                    float width = size.Width;
                    float height = size.Height;
                    float x = -1;
                    float y = -1;
                    // When there are buttons the message is centred in the top 20 rows; otherwise
                    // it is centred in the full 32.
                    if (isButtonCreated)
                    {
                        if (width <= LCDImageWidth && height <= 20)
                        {
                            x = (LCDImageWidth - width) / 2;
                            y = (20 - height) / 2;
                        }
                    }
                    else
                    {
                        if (width <= LCDImageWidth && height <= LCDImageHeight)
                        {
                            x = (LCDImageWidth - width) / 2;
                            y = (LCDImageHeight - height) / 2;
                        }
                    }
                    // A message that does not fit keeps x and y at -1 and is not drawn.
                    if (x != -1 && y != -1)
                    {
                        System.Drawing.SolidBrush sbrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
                        gfx.DrawString(message, font2, sbrush, x, y);
                        gfx.Save();
                    }
                }
                gfx.Dispose();
                return retImage;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the button for the user interaction in LCD.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="font">The font.</param>
        /// <returns>The create button.</returns>
        private System.Drawing.Bitmap createButton(String text, System.Drawing.Font font)
        {
            System.Drawing.Bitmap retImage = new System.Drawing.Bitmap(32, 10);
            System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(retImage);
            System.Drawing.Color bg = System.Drawing.Color.White;
            System.Drawing.Color fg = System.Drawing.Color.Black;
            System.Drawing.SizeF size = gfx.MeasureString(text, font);
            // A 1-pixel corner radius gives the 32x10 button slightly rounded corners; the text is
            // drawn white on black and centred.
            System.Drawing.Drawing2D.GraphicsPath path = RoundedRect(new System.Drawing.Rectangle(0, 0, 32, 10), 1);
            gfx.FillPath(new System.Drawing.SolidBrush(fg), path);
            System.Drawing.Brush sbrush = new System.Drawing.SolidBrush(bg);
            gfx.DrawString(text, font, sbrush, (32 - size.Width) / 2, (10 - size.Height) / 2);
            gfx.Save();
            path.Dispose();
            sbrush.Dispose();
            gfx.Dispose();
            return retImage;

        }

        /// <summary>
        /// Roundeds the rect.
        /// </summary>
        /// <param name="bounds">The bounds.</param>
        /// <param name="radius">The radius.</param>
        /// <returns>The rounded rectangle graphic path.</returns>
        public System.Drawing.Drawing2D.GraphicsPath RoundedRect(System.Drawing.Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            System.Drawing.Size size = new System.Drawing.Size(diameter, diameter);
            System.Drawing.Rectangle arc = new System.Drawing.Rectangle(bounds.Location, size);
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            // A radius of 0 gives a plain rectangle, because a zero-size arc rectangle cannot be
            // added.
            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }
            // top left arc  
            path.AddArc(arc, 180, 90);
            // top right arc  
            arc.X = bounds.Right - diameter;
            // Each corner uses a diameter-sized box placed against its corner of the bounds, and
            // the arcs are joined clockwise.
            path.AddArc(arc, 270, 90);
            // bottom right arc  
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            // bottom left arc 
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }

        #endregion LCD Control
    }
}
