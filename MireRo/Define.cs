using System.Runtime.InteropServices;

namespace MireRo
{
    #region "Enum"
    /// <summary>
    /// Printer Model
    /// </summary>
    public enum CommonCardPrinterData_PrinterModel
    {
        /// <summary>
        /// K30
        /// </summary>
        K30 = 0,

        /// <summary>
        /// K60
        /// </summary>
        K60,
    }
	
    /// <summary>
    /// Printer Connection
    /// </summary>
	public enum CommonCardPrinterData_PrinterConnection
    {   
		/// <summary>
        /// usb
        /// </summary>
        USB = 0,

        /// <summary>
        /// LAN
        /// </summary>
        LAN
    }
	
	/// <summary>
    /// Status acquisition and error information
    /// </summary>
    public enum CommonCardPrinterData_PrinterStatus
    {
        #region "Printer status"
        /// <summary>
        /// Ready
        /// </summary>
        Ready = 0,

        /// <summary>
        /// Busy
        /// </summary>
        Busy = 1,

        /// <summary>
        /// Error
        /// </summary>
        Error = -1,

        /// <summary>
        /// Offline
        /// </summary>
        Offline = -2,

        /// <summary>
        /// Error(Other Device)
        /// </summary>
        ErrorOtherDevice = -6,

        /// <summary>
        /// Pause
        /// </summary>
        Paused = -7,

        /// <summary>
        /// Communication error
        /// </summary>
        CommunicationError = -8,

        /// <summary>
        /// It is the model and functions not supported.
        /// </summary>
        StatusNotSupported = -9,

        /// <summary>
        /// Parameter Error
        /// </summary>
        WrongParameters = -10,

        /// <summary>
        /// Printer initialization not executed.
        /// </summary>
        PrinterNotInitialized = -11,

        /// <summary>
        /// Printer DLL not loaded。
        /// </summary>
        DLLNotLoaded = -100,

        #endregion

        #region "Printer Error"
        /// <summary>
        /// Hopper Jam
        /// </summary>
        ErrorJamHopper = 0x39000,

        /// <summary>
        /// Turnover Jam
        /// </summary>
        ErrorJamTurnOver = 0x39100,

        /// <summary>
        /// MG Jam
        /// </summary>
        ErrorJamMG = 0x39200,

        /// <summary>
        /// Transfer Jam
        /// </summary>
        ErrorJamTransfer = 0x39300,

        /// <summary>
        /// Discharge Jam
        /// </summary>
        ErrorJamDischarge = 0x39400,

        /// <summary>
        /// Media Error
        /// </summary>
        ErrorMediaSearch = 0x3a100,

        /// <summary>
        /// MG Write Error
        /// </summary>
        ErrorMGWriteError = 0x3a800,

        /// <summary>
        /// Ink Error
        /// </summary>
        ErrorInkError = 0x3b000,

        /// <summary>
        /// Ink Error
        /// </summary>
        ErrorInkSearch = 0x3B100,

        /// <summary>
        /// Door open
        /// </summary>
        DoorOpen = 0x2D100,

        /// <summary>
        /// Cleaning
        /// </summary>
        TestingAndCleaning = 0x2DC00,

        /// <summary>
        /// Maintenance
        /// </summary>
        OnSettingMode = 0x2DD00,

        /// <summary>
        /// Heating (wait until ready)
        /// </summary>
        Preheating = 0x2DA00,

        /// <summary>
        /// Initializing
        /// </summary>
        Initializing = 0x2DB00,

        /// <summary>
        /// Sleeping (wait until ready)
        /// </summary>
        Sleeping = 0x2FD00,

        /// <summary>
        /// Ribbon being used up
        /// </summary>
        ErrorMediaRunOut = 0x42A200,

        /// <summary>
        /// Ribbon being used up
        /// </summary>
        ErrorInkRunbOut = 0x42B200,

        /// <summary>
        /// No card in printer 
        /// </summary>
        ErrorNoCard = 0x2D000,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfTransporting = 0x2D300,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfPrinting = 0x2D400,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfTransportingAndPrinting = 0x2D500,

        /// <summary>
        /// no encoding unit
        /// </summary>
        MGEncoderNotInstalled = 0x52D00,

        /// <summary>
        /// no IC encoding unit
        /// </summary>
        ICEncoderNotInstalled = 0x52C00,

        /// <summary>
        /// CommandSequenceError
        /// </summary>
        CommandSequenceError = 0x52A00
        #endregion
    }

    /// <summary>
    /// Lamination image output
    /// </summary>
    public enum CommonCardPrinterData_PrintColor
    {
        /// <summary>
        /// YMC Print
        /// </summary>
        YMC = 1,

        /// <summary>
        /// K Print
        /// </summary>
        K = 2,

        /// <summary>
        /// Overcoat Print
        /// </summary>
        UV = 4,

        /// <summary>
        /// Primary overcoat print
        /// </summary>
        PO = 8,

        /// <summary>
        /// MAC address lower - left with overcoat Print
        /// </summary>
        MAC_Addr_LL_with_UV = 0x24,         //0x20 + Bit2

        /// <summary>
        /// MAC Address upper right with overcoat Print
        /// </summary>
        MAC_Addr_UR_with_UV = 0x14,         //0x10 + Bit2

    }
	
	  /// <summary>
    /// Self Test Mode
    /// </summary>
    public enum CommonCardPrinterData_SelfTestMode : byte
    {
        /// <summary>
        /// The underlying type is byte, so each mode fits in one byte; a value above 0xFF cannot be
        /// cast into this enum.
        /// </summary>
        PrintingTest = 0x01,				/// Printing Test : Printing 
        LoadDischargeCardTest = 0x02,		/// Load Discharge Card Test : No Printing
        ContactICTest = 0x03,				/// Contact IC Test : No Printing 
        NonContactICTest = 0x04,			/// Non-Contact IC Test : No Printing  
        MGEncodingTest = 0x05,				/// MG Encoding Test : No Printing 
        /// <summary>
        /// DownloadReady is 0x10, not 0x06, so the modes are not a continuous range from 0x01.
        /// </summary>
        DownloadReady = 0x10				/// Download Ready : No Printing 
    }
	
    /// <summary>
    /// Self Test Pattern
    /// </summary>
    public enum CommonCardPrinterData_SelfTestPattern : byte
    {

        /// <summary>
        /// StepYMC and NoPrinting share the value 0x00, so a 0 read back cannot tell them apart,
        /// and Enum.ToString or Enum.GetName may return either name.
        /// </summary>
        StepYMC = 0x00,                         ///Step YMC (Check streak mark)
        RegistrationYMC = 0x01,                 ///Registration YMC (Check position adjustment)    
        AddressYMC = 0x02,                      ///Address YMC (Check vertical and horizontal dot address) 
        ColorYMCK = 0x03,                       ///Color YMCK (Check color adjustment)
        VthYMC = 0x04,                          ///Vth YMC (Check Vector correction full range) 
        GrayYMCK = 0x05,                        ///Gray YMCK (Check each 32 gradation)
        BlackYMC = 0x06,                        ///Black YMC (Check density)
        Standard = 0x07,                        ///Standard (High-resolution gradation default)
        AdjustYMC = 0x08,                       ///Adjust YMC (Check color density)
        /// <summary>
        /// AllPattern is 0x0F, above the settings printouts 0x09 to 0x0D, so the members are not in
        /// numeric order and a range check such as "value &lt;= AllPattern" also takes in those
        /// settings pages.
        /// </summary>
        AllPattern = 0x0F,                      ///All Pattern (Printing of all test pattern)
        PrinterUserModeSettings = 0x09,         ///Printer User Mode Settings
        PrinterNetworkSettings = 0x0A,          ///Printer Network Settings
        LaminatorUserModeSettings = 0x0B,       ///Laminator User Mode Settings   
        PrinterServiceModeSettings = 0x0C,       ///Printer Service Mode Settings
        LaminatorServiceModeSettings = 0x0D,  ///Laminator Service Mode Settings

        //Command without print
        NoPrinting = 0x00               ///No printing
    }
	
    /// <summary>
    /// These values are the same numbers as RetransferPosition and CardRelease in
    /// CommonCardPrinterData_CardPosition, so a cast between the two enums keeps their meaning for
    /// these two members.
    /// </summary>
    public enum CommonCardPrinterData_CardDestination
    {
        RetransferPosition = 0x00,      ///Retransfer Position
        CardRelease = 0x05,             ///Card Release 
    }

    /// <summary>
    /// Print on card mode
    /// </summary>
    public enum CommonCardPrinterData_CPMode
    {
        MONO_SIDE = 0x00,               ///The film is transferred to the card's upper side
    }

    /// <summary>
    /// Card flip (Support only for K60)
    /// </summary>
    public enum CommonCardPrinterData_CardFlip
    {
        NO = 0x00,     ///Don’t flip 
        YES = 0x01      ///Flip horizontally。 
    }

    public enum CommonCardPrinterData_CardPosition
    {
        RetransferPosition = 0x00,      ///Retransfer Position
        ContactIcEncoder = 0x01,        ///Contact IC Encoder
        ContactlessIcEncoder = 0x02,    ///Contactless IC Encoder
        MgEncoder = 0x03,               ///MG Encoder
        NGCardOutlet = 0x04,            ///NG Card Outlet
        CardRelease = 0x05,              ///Card Release 
        /// <summary>
        /// WrongPosition (0x09) is not one of the places 0x00 to 0x05 a card can be moved to, so a
        /// position check should not treat it as a target.
        /// </summary>
        WrongPosition = 0x09
		
    }

    /// <summary>
    /// The action when media feeding is completed to ATR Encoder.
    /// </summary>
    public enum CommonCardPrinterData_ICControlAction
    {
        /// <summary>
        /// Contact is 0x00 and Release is 0x01; this enum has only these two values.
        /// </summary>
        Contact = 0x00,             /// Do ATR close after conveyance finish.
        Release=0x01                ///DO NOT close ATR after conveyance finish.
    }

    /// <summary>
    /// IC type control
    /// </summary>
    public enum CommonCardPrinterData_ICType
    {
        ContactIC = 0x00,       /// Contact IC
        NoContactIC = 0x01,     /// Contactless IC 
    }

    /// <summary>
    /// Image Buffer Type
    /// </summary>
    public enum CommonCardPrinterData_ImageBuffer
    {
        FirstBuffer = 0x00,
        SecondBuffer = 0x01,
    }
	
	  /// <summary>
    /// Write Error Type
    /// </summary>
    public enum CommonCardPrinterData_ImageColor
    {
        /// <summary>
        /// Colour planes here count from K = 0x00, unlike CommonCardPrinterData_PrintColor, where
        /// YMC, K, UV and PO are single bits 1, 2, 4 and 8; a value of one enum must not be cast to
        /// the other.
        /// </summary>
        K = 0x00,
        /// <summary>
        /// No colour plane.
        /// </summary>
        Undefine = -1,
        C = 0x01,
        M = 0x02,
        Y = 0x03,
        UV = 0x04,   ///OP  Over Coating
        PO = 0x05    ///Primary Over Coating
    }

    /// <summary>
    /// Trigger that card removal
    /// </summary>
    public enum CommonCardPrinterData_ImmediateFlag
    {
        AfterFinish = 0x00,         ///After printing is completed
        AfterRecognise = 0x01,       ///After reading is completed.
    
    }

    /// <summary>
    /// Button Status
    /// </summary>
    public enum CommonCardPrinterData_LastReleasedButton
    {
        NoAction = 0x00,        ///nothing
        LeftButton = 0x01,      ///left button
        CenterButton = 0x02,    ///center button
        RightButton = 0x03      ///right button
    }

    /// <summary>
    /// Initialization function
    /// </summary>
    public enum CommonCardPrinterData_RezeroAction
    {
        MechanicalInitialization = 0x00,     ///Carries out mechanical initialization
        RestoreFromPowerSave = 0x01          ///Return from power save mode
    }

    /// <summary>
    /// LCD control for backlight color
    /// </summary>
    public enum CommonCardPrinterData_LCDBacklightColor : byte
    {
        /// <summary>
        /// The underlying type is byte, and the colours take the range 0x00 to 0x07.
        /// </summary>
        SkyBlue = 0x00,         ///SkyBlue
        Blue = 0x01,            ///Blue
        LightBlue = 0x02,       ///LightBlue
        Green = 0x03,           ///DeepGreen
        BrightGreen = 0x04,     ///lightGreen
        Yellow = 0x05,          ///Yellow
        Purple = 0x06,          ///Purple
        Pink = 0x07,            ///Pink
        /// <summary>
        /// KeepCurrentColor is 0xFF, the largest byte value, and lies outside the colour range 0x00
        /// to 0x07.
        /// </summary>
        KeepCurrentColor = 0xFF ///Do not change the color (Command of the kind other than backlight color controls)
    }

    /// <summary>
    /// Printer firmware buffers of the LCD
    /// </summary>
    public enum CommonCardPrinterData_BufferID
    {
        LCD_STAMP_IMAGE = 0x20,         ///Backlight colour and 128x32 user display image
        LCD_TIMER = 0x21                ///Last released button and display timer; a zero timer releases the LCD
    }

    /// <summary>
    /// LUTTable Select
    /// </summary>
    public enum CommonCardPrinterData_LUTColor
    {
        /// <summary>
        /// The values go up in steps of 2 (K 0, C 2, M 4, Y 6), so value / 2 gives the plane index
        /// 0 to 3; for example M = 0x04 gives 2.
        /// </summary>
        K = 0x00,    //0x00 + 0x0
        Undefine = -1, //No table
        C = 0x02,    //0x00 + 0x2
        M = 0x04,    //0x00 + 0x4
        Y = 0x06     //0x00 + 0x6
    }

    /// <summary>
    /// PrinterErrorCode
    /// </summary>
    public enum CommonCardPrinterData_PrinterErrorCode
    {
        #region "Printer Error"
        /// <summary>
        /// Hopper Jam
        /// </summary>
        JamHopper = 0x39000,

        /// <summary>
        /// Turnover Jam
        /// </summary>
        JamTurnOver = 0x39100,

        /// <summary>
        /// MG Jam
        /// </summary>
        JamMG = 0x39200,

        /// <summary>
        /// Transfer Jam
        /// </summary>
        JamTransfer = 0x39300,

        /// <summary>
        /// Discharge Jam
        /// </summary>
        JamDischarge = 0x39400,

        /// <summary>
        /// Media Error
        /// </summary>
        MediaSearch = 0x3a100,

        /// <summary>
        /// MG Write Error
        /// </summary>
        MGWriteError = 0x3a800,

        /// <summary>
        /// Ink Error
        /// </summary>
        InkError = 0x3b000,

        /// <summary>
        /// Ink Error
        /// </summary>
        InkSearch = 0x3B100,

        /// <summary>
        /// Door open
        /// </summary>
        DoorOpen = 0x2D100,

        /// <summary>
        /// Cleaning
        /// </summary>
        TestingAndCleaning = 0x2DC00,

        /// <summary>
        /// Maintenance
        /// </summary>
        OnSettingMode = 0x2DD00,

        /// <summary>
        /// Heating (wait until ready)
        /// </summary>
        Preheating = 0x2DA00,

        /// <summary>
        /// Initializing
        /// </summary>
        Initializing = 0x2DB00,

        /// <summary>
        /// Sleeping (wait until ready)
        /// </summary>
        Sleeping = 0x2FD00,

        /// <summary>
        /// Ribbon being used up
        /// </summary>
        MediaRunOut = 0x42A200,

        /// <summary>
        /// Ribbon being used up
        /// </summary>
        InkRunbOut = 0x42B200,

        /// <summary>
        /// No card in printer 
        /// </summary>
        NoCard = 0x2D000,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfTransporting = 0x2D300,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfPrinting = 0x2D400,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfTransportingAndPrinting = 0x2D500,

        /// <summary>
        /// no encoding unit
        /// </summary>
        MGEncoderNotInstalled = 0x52D00,

        /// <summary>
        /// no IC encoding unit
        /// </summary>
        ICEncoderNotInstalled = 0x52C00,

        /// <summary>
        /// CommandSequenceError
        /// </summary>
        CommandSequenceError = 0x52A00
        #endregion
    }

    /// <summary>
    /// Jobs Return
    /// </summary>
    public enum CommonCardPrinterData_JobResult
    {
        #region "JobResult"
        /// <summary>
        /// Jobs are ready to send
        /// </summary>
        SendJobReady = 0,

        /// <summary>
        /// Jobs can not send
        /// </summary>
        CannnotSendJob = -1,

        /// <summary>
        /// Communication error
        /// </summary>
        CommunicationError = -8,

        /// <summary>
        /// It is the model and functions not supported.
        /// </summary>
        StatusNotSupported = -9,

        /// <summary>
        /// Parameter Error
        /// </summary>
        WrongParameters = -10,

        /// <summary>
        /// Printer initialization not executed.
        /// </summary>
        PrinterNotInitialized = -11,

        #endregion

        #region "PrintingError"
        /// <summary>
        /// Hopper Jam
        /// </summary>
        JamHopper = 0x39000,

        /// <summary>
        /// Turnover Jam
        /// </summary>
        JamTurnOver = 0x39100,

        /// <summary>
        /// MG Jam
        /// </summary>
        JamMG = 0x39200,

        /// <summary>
        /// Transfer Jam
        /// </summary>
        JamTransfer = 0x39300,

        /// <summary>
        /// Discharge Jam
        /// </summary>
        JamDischarge = 0x39400,

        /// <summary>
        /// Media Error
        /// </summary>
        MediaSearch = 0x3a100,

        /// <summary>
        /// MG Write Error
        /// </summary>
        MGWriteError = 0x3a800,

        /// <summary>
        /// Ink Error
        /// </summary>
        InkError = 0x3b000,

        /// <summary>
        /// Ink Error
        /// </summary>
        InkSearch = 0x3B100,

        /// <summary>
        /// Door open
        /// </summary>
        DoorOpen = 0x2D100,

        /// <summary>
        /// Cleaning
        /// </summary>
        TestingAndCleaning = 0x2DC00,

        /// <summary>
        /// Maintenance
        /// </summary>
        OnSettingMode = 0x2DD00,

        /// <summary>
        /// Heating (wait until ready)
        /// </summary>
        Preheating = 0x2DA00,

        /// <summary>
        /// Initializing
        /// </summary>
        Initializing = 0x2DB00,

        /// <summary>
        /// Sleeping (wait until ready)
        /// </summary>
        Sleeping = 0x2FD00,

        /// <summary>
        /// Ribbon being used up
        /// </summary>
        MediaRunOut = 0x42A200,

        /// <summary>
        /// Ribbon being used up
        /// </summary>
        InkRunbOut = 0x42B200,

        /// <summary>
        /// No card in printer 
        /// </summary>
        NoCard = 0x2D000,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfTransporting = 0x2D300,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfPrinting = 0x2D400,

        /// <summary>
        /// Printer Busy
        /// </summary>
        BusyOfTransportingAndPrinting = 0x2D500,

        /// <summary>
        /// no encoding unit
        /// </summary>
        MGEncoderNotInstalled = 0x52D00,

        /// <summary>
        /// no IC encoding unit
        /// </summary>
        ICEncoderNotInstalled = 0x52C00,

        /// <summary>
        /// CommandSequenceError
        /// </summary>
        CommandSequenceError = 0x52A00

        #endregion
    }

    /// <summary>
    /// Lamination initial setting
    /// </summary>
    public enum CommonCardPrinterData_FilmInit
    {
        /// <summary>
        /// Only 0x00 and 0x01 are defined; any other number cast to this enum has no name.
        /// </summary>
        NotAdjusted = 0x00,         
        Adjusted = 0x01,      
    }

    #region "Smart Card" Enum
    /// <summary>
    /// Disconnection method of the IC card (in the specified disconnection method)
    /// </summary>
    public enum CommonCardPrinterData_SCARD_DisconnectPosition : uint
    {
        /// <summary>
        /// These values are the dwDisposition codes of SCardDisconnect in winscard, so they must
        /// keep these exact numbers.
        /// </summary>
        SCARD_LEAVE_CARD = 0x00000000,              //Don't do anything special on close
        SCARD_RESET_CARD = 0x00000001,              //Reset on close
        SCARD_UNPOWER_CARD = 0x00000002,            //Power down on close
        SCARD_EJECT_CARD = 0x00000003               //Close and eject card 
    }

    /// <summary>
    /// Results of the smart card calls
    /// </summary>
    public enum CommonCardPrinterData_SCARD_ERROR : uint
    {
        SCARD_S_SUCCESS = 0x00000000,               //No error
        SCARD_E_NO_LISTENER = 0x80100070            //The printer is not initialized, so no reader answers
    }

    /// <summary>
    /// Communication protocol of IC cards
    /// </summary>
    public enum CommonCardPrinterData_SCARD_PCI
    {
        /// <summary>
        /// These numbers (1, 2, 3) are not the protocol bit values of
        /// CommonCardPrinterData_SCARD_PROTOCOL; RAW is 3 here but 0x00010000 there, so the two
        /// enums must not be cast to each other.
        /// </summary>
        SCARD_PCI_T0 = 1,                           //T = 0 APDU is in transition. 
        SCARD_PCI_T1 = 2,                           //T = 1 I form block is in transition. 
        SCARD_PCI_RAW = 3                           //APDU is performed in a state that is strictly as is.
    }

    /// <summary>
    /// In the case of selecting a communication protocol of IC cards
    /// </summary>
    public enum CommonCardPrinterData_SCARD_PROTOCOL : uint
    {
        /// <summary>
        /// These are winscard protocol bits and can be OR-ed together; for example, T0 | T1 =
        /// 0x00000003 lets the reader choose either protocol.
        /// </summary>
        SCARD_PROTOCOL_UNDEFINED = 0x00000000,       //There is no communication protocol defined. 
        SCARD_PROTOCOL_T0 = 0x00000001,              //T=0 Communication protocols on cards defined in ISO/IEC 7816-3 
        SCARD_PROTOCOL_T1 = 0x00000002,              //T=1 communication protocol of the card, as defined in ISO/IEC 7816-3 
        SCARD_PROTOCOL_RAW = 0x00010000              //New sixteenth bit to dispose of iso for protocol direct communication.
    }
    /// <summary>
    /// Access Mode
    /// </summary>
    public enum CommonCardPrinterData_SCARD_SHARE_MODE : uint
    {
        /// <summary>
        /// These are the dwShareMode values of SCardConnect in winscard. With SCARD_SHARE_DIRECT,
        /// no protocol needs to be agreed with the card.
        /// </summary>
        SCARD_SHARE_EXCLUSIVE = 0x00000001,                    /// This application is not willing to share this card with other applications.
        SCARD_SHARE_SHARED = 0x00000002,                       /// This application is willing to share this card with other applications.
        SCARD_SHARE_DIRECT = 0x00000003                        /// This application demands direct control of the reader, so it is not available to other applications.
    }
    #endregion

    /// <summary>
    /// Individual attribute ID
    /// </summary>
    public enum CommonCardPrinterData_SCardAttribID : uint
    {
        /// <summary>
        /// Each winscard attribute ID holds the attribute class in the high 16 bits and the tag in
        /// the low 16 bits; for example, 0x00090303 is class 0x0009, tag 0x0303. The values must
        /// stay the same for SCardGetAttrib and SCardSetAttrib to work.
        /// </summary>
        SCARD_ATTR_ICC_PRESENCE = 0x00090300,               //Current status IC card in the reader(Obtain only. Do not setting permission)
        SCARD_ATTR_MAX_DATA_RATE = 0x00030124,              //Maximum transfer rate used for exchange protocol between the equipment of the reader and IC card (Obtain only. Do not setting permission)
        SCARD_ATTR_CHANNEL_ID = 0x00020110,                 //Data channel used by and by the reader
        SCARD_ATTR_CURRENT_PROTOCOL_TYPE = 0x00080201,      //Communication protocol currently being used in the IC card(Obtain only. Do not setting permission)
        SCARD_ATTR_DEFAULT_DATA_RATE = 0x00030123,          //Default transfer speed of the communication protocol between the reader and the device IC card.
        SCARD_ATTR_CURRENT_EBC_ENCODING = 0x0008020B,       //Error block check encoding currently being used in the IC card(Obtain only. Do not setting permission)
        SCARD_ATTR_CURRENT_CWT = 0x0008020A,                //CWT(Character Waiting Time)currently being used in the communication between the equipment of the reader and IC cards.
        SCARD_ATTR_CHARACTERISTICS = 0x00060150,            //Structure of the reader.
        SCARD_ATTR_MAX_IFSD = 0x00030125,                   //Maximum to send between the<laptop><reader> and<reader>(value obtained from <IC card> by the <laptop>)in one frame IFSD(Information Field Size - Device)of IFSD communication protocol T=1.
        SCARD_ATTR_POWER_MGMT_SUPPORT = 0x00040131,         //If the device supports Suspend / Power-rule of Power to Resume(Windows)(Obtain only. Do not setting permission)
        SCARD_ATTR_PROTOCOL_TYPES = 0x00030120,             //Communication protocol to be used (Not used in T = 1)
        SCARD_ATTR_CURRENT_BWT = 0x00080209,                //BWT(Block Wait Time)currently being used in the communication between the equipment of the reader and IC cards.
        SCARD_ATTR_DEFAULT_CLK = 0x00030121,                //Default clock used in selected communication protocol.
        SCARD_ATTR_MAX_CLK = 0x00030122,                    //Maximum clock used in selected communication protocol.
        SCARD_ATTR_ATR_STRING = 0x00090303,                 //ATR string of IC cards(Obtain only. Do not setting permission)
        SCARD_ATTR_VENDOR_NAME = 0x00010100,                //Product vendor(Obtain only. Do not setting permission)
        SCARD_ATTR_CURRENT_IFSC = 0x00080207,               //Communication protocol set by the equipment of the reader  IFSC of T=1(Information Field Size - Carry)
        SCARD_ATTR_ICC_TYPE_PER_ATR = 0x00090304,           //IC card type information specified in Init time (Obtain only. Do not setting permission)
        SCARD_ATTR_ICC_INTERFACE_STATUS = 0x00090301        //Electrical interface state of IC cards (Obtain only. Do not setting permission)
    }
    #endregion

}
