/*
 * Holds one card reader's state as settable properties, with no logic of its own.
 */
namespace MireRo
{
	public class CommonCardPrinterData_SCardReaderState
	{
		public sbyte[] szReader { get; set; }
		public string   pvUserData { get; set; }
		public uint dwCurrentState { get; set; }
		public uint dwEventState { get; set; }
		/// <summary>
		/// Nothing here ties cbAtr to rgbAtr's length, so callers must keep them consistent.
		/// </summary>
		public uint cbAtr { get; set; }
		public byte[] rgbAtr { get; set; }
    }
}
