/*
 * Console run of the card printer SDK: it parses the model, port and address, prints the printer
 * list, initializes the chosen printer and reports its status. It then draws text on a blank white
 * card of the model's size and prints it with two mag stripe tracks before finishing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using MireRo;

namespace MireRoExample
{
    /// <summary>
    /// A caller of the card printer SDK: lists the printers, initializes one and prints a card with a mag stripe.
    /// Arguments: model (K30 or K60), port (USB or LAN), address (K30U1, K60U1 or an IP address).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Enum.Parse is case-sensitive here, so "k30" or an unknown port throws
            // ArgumentException before any printer call.
            CommonCardPrinterData_PrinterModel model = Enum.Parse<CommonCardPrinterData_PrinterModel>(args.Length > 0 ? args[0] : "K30");
            CommonCardPrinterData_PrinterConnection port = Enum.Parse<CommonCardPrinterData_PrinterConnection>(args.Length > 1 ? args[1] : "USB");
            string address = args.Length > 2 ? args[2] : port == CommonCardPrinterData_PrinterConnection.LAN ? "127.0.0.1" : model + "U1";

            CardPrinterSdk sdk = new CardPrinterSdk();
            sdk.M_RefreshPrinterList();
            for (int i = 0; i < sdk.Printers; i++)
            {
                Console.WriteLine("Printer " + i + ": " + sdk.ConnectionAddressModel[i, 0] + " " + sdk.ConnectionAddressModel[i, 1] + " " + sdk.ConnectionAddressModel[i, 2]);
            }
            // X_Initialize answers an int, which is cast to a status for printing. The run goes on
            // to print even if the status is not Ready.
            Console.WriteLine("X_Initialize: " + sdk.CardPrinterStatusToString((CommonCardPrinterData_PrinterStatus)sdk.X_Initialize(model, port, address)));
            Console.WriteLine("M_Status: " + sdk.CardPrinterStatusToString(sdk.M_Status()));

            // The blank card has the model's size, 2072 × 1328 for K60 and 1036 × 664 otherwise,
            // in 24-bit RGB, since the SDK refuses other sizes and formats.
            Bitmap blank = model == CommonCardPrinterData_PrinterModel.K60 ? new Bitmap(2072, 1328, PixelFormat.Format24bppRgb) : new Bitmap(1036, 664, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(blank))
            {
                graphics.Clear(Color.White);
            }
            Bitmap card = sdk.C_WriteStringToImage(blank, "Hello, card", "DejaVu Sans", 40, FontStyle.Bold, Color.DarkBlue, 40, 40);
            MagData magData = new MagData { track1 = "HELLO CARD", track1_format = MSG_ISO_Format.T1_Unit6_MAXChar76, track2 = "1234567890", track2_format = MSG_ISO_Format.T2_Unit4_MAXChar37 };
            Console.WriteLine("S_PrintWithMagOneside: " + sdk.CardPrinterErrorToString(sdk.S_PrintWithMagOneside(card, ref magData)));
            Console.WriteLine("M_Finish: " + sdk.CardPrinterErrorToString(sdk.M_Finish()));
        }
    }
}
