namespace MireRo
{
    /// <summary>
    /// Constants
    /// </summary>
    internal static class Define
    {
        /// <summary>
        /// These return codes are separate from CommonCardPrinterData_PrinterStatus; for example,
        /// -1 here means DLL not found, but -1 there means Error, so the two must not be compared
        /// directly.
        /// </summary>
        public const int SUCSESS = 0;                   //Success
        public const int DLL_NOT_FOUND = -1;            //DLL not found
        public const int INVALID_PARAMETER = -2;        //Invalid parameters
        public const int INVALID_SUCSESS = -3;          //Invalid success
        public const int ERROR = -4;                    //Error 

        /// <summary>
        /// There is one byte for each 8-bit level, 0 to 255, so a table must be exactly 256 bytes
        /// long.
        /// </summary>
        public const int LUT_TABLE_SIZE = 256;			//Lamination setting value LUT size[byte]

    }
}
