using System;
using ClientRuntime;

namespace ClientRuntimeExample
{
    /// <summary>
    /// What a caller of ClientRuntime does: point BusinessHelper at a DPDS service (or its
    /// stand-in, stubs/Dpds) and send each kind of request once, printing every answer.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Arguments: [ip] [port], 127.0.0.1 and 5555 by default.
        /// </summary>
        static void Main(string[] args)
        {
            BusinessHelper.IP = args.Length > 0 ? args[0] : "127.0.0.1";
            BusinessHelper.Port = args.Length > 1 ? args[1] : "5555";
            BusinessHelper.CommType = "TCP";
            const string printer = "PRINTER-01";

            Console.WriteLine("SendEcho: " + BusinessHelper.SendEcho("hello"));
            Console.WriteLine("AddRemoveDevice (add): " + BusinessHelper.AddRemoveDevice(printer, true));
            string[] printers = BusinessHelper.GetSupervisedPrinter(BusinessHelper.Model, "ALL");
            Console.WriteLine("GetSupervisedPrinter: " + (printers == null ? "(failed)" : string.Join(", ", printers)));
            Console.WriteLine("PrinterGetState: " + BusinessHelper.PrinterGetState(printer));
            Console.WriteLine("PrinterSetEvent: " + BusinessHelper.PrinterSetEvent("PAUSE", printer));
            Console.WriteLine("PrinterGetEvent: " + BusinessHelper.PrinterGetEvent(printer));
            Console.WriteLine("SendCommand: " + BusinessHelper.SendCommand(printer, "CLEAN", "30"));
            Console.WriteLine("GetStatus: " + BusinessHelper.GetStatus(printer));
            Console.WriteLine("AddRemoveDevice (remove): " + BusinessHelper.AddRemoveDevice(printer, false));
        }
    }
}
