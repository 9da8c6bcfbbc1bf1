/*
 * Builds JSON-RPC requests for supervision, echo and command calls and hands each to
 * EspfClientProcessor.Send. Send serializes the request, carries it over TCP or a named pipe, and
 * returns the reply's result or, when that is null, its error message. The static IP, Port and
 * CommType fields are shared by every call and must be set before the first request; CommType
 * picks the transport through CommProcType. Each request method fills one parameters object and
 * sets a fixed method name and id. It returns the server's string as is, except
 * GetSupervisedPrinter, which splits it into an array.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Drawing;
using ClientRuntime.EspfRequest;
using System.IO;

namespace ClientRuntime
{
    public static class BusinessHelper
    {        
        /// <summary>
        /// For TCP this is the host passed to TcpClient; for a pipe it is the server name given to
        /// NamedPipeClientStream.
        /// </summary>
        public static string IP;
        /// <summary>
        /// For TCP this is parsed with int.Parse as the port number; for a pipe it is used as the
        /// pipe name.
        /// </summary>
        public static string Port;
        public static string CommType;
        public static string Printer;
        public static string Model = "Quanolin Primacy";

        public static EspfCommunicationPocessType CommProcType
        {
            // Only the exact, case-sensitive "TCP" selects TCP; any other value, null included,
            // gives PIPE, so UNKNOWN never comes from here.
            get { return CommType == "TCP" ? EspfCommunicationPocessType.TCP : EspfCommunicationPocessType.PIPE; }
        }

        public static Color FgColor = Color.Black;
        public static Color BgColor = Color.WhiteSmoke;

        /// <summary>
        /// SetEvent
        /// </summary>
        public static string PrinterSetEvent(string sEvent, string printer)
        {
            // Both arguments are required, and an empty string is rejected with the same
            // NullReferenceException as null.
            if (string.IsNullOrEmpty(sEvent) || string.IsNullOrEmpty(printer))
                throw new NullReferenceException("BusinessHelper.PrinterSetEvent");
            
            // Each method sends its own fixed id, and Send returns the reply without comparing its
            // id to this one.
            string id = "225";
            var param = new EspfParamsSupervision { action = sEvent, device = printer };
            var request = new EspfSupervision { method = "SUPERVISION.SetEvent", id = id, parameters = param };
            string val = EspfClientProcessor.Send(IP, Port, CommProcType, request);
            return val;
        }

        /// <summary>
        /// getEvent
        /// </summary>
        public static string PrinterGetEvent(string printer)
        {
            if (string.IsNullOrEmpty(printer))
                throw new NullReferenceException("BusinessHelper.PrinterGetEvent");
           
            string id = "222";
            var param = new EspfParamsSupervision { device = printer };
            var request = new EspfSupervision { method = "SUPERVISION.GetEvent", id = id, parameters = param };
            string val = EspfClientProcessor.Send(IP, Port, CommProcType, request);
            return val;
        }

        /// <summary>
        /// PrinterGetState
        /// </summary>
        public static string PrinterGetState(string printer)
        {       
            if (string.IsNullOrEmpty(printer))
                throw new NullReferenceException("BusinessHelper.PrinterGetState");

            string id = "223";
            var param = new EspfParamsSupervision { device = printer };
            var request = new EspfSupervision { method = "SUPERVISION.GetState", id = id, parameters = param };
            string val = EspfClientProcessor.Send(IP, Port, CommProcType, request);
            return val;
        }

        /// <summary>
        /// Recherche des imprimantes supervisées
        /// </summary>
        public static string[] GetSupervisedPrinter(string model, string level)
        {            
            try
            {
                // This throw is caught by the handler below, so an empty model reaches the caller
                // as null, like any transport or parse failure.
                if (string.IsNullOrEmpty(model))
                    throw new NullReferenceException("BusinessHelper.GetSupervisedPrinter");

                string id = "220";
                var param = new EspfParamsSupervision { device = model, level = level };
                var request = new EspfSupervision { method = "SUPERVISION.List", id = id, parameters = param };
                string ret = EspfClientProcessor.Send(IP, Port, CommProcType, request);
                
                // A reply of "P1;P2" gives {"P1", "P2"}, while an empty result gives one empty
                // entry rather than an empty array.
                return ret.Split(new char[] { ';' });
            }
            catch (Exception)
            {
                return null;
            }            
        }
               

        /// <summary>
        /// Envoi une requete ECHO
        /// </summary>
        public static string SendEcho(string echo)
        {
            string id = "ECHO10";
            var param = new EspfParamsEcho { data = echo };
            var request = new EspfEcho { method = "ECHO.Echo", id = id, parameters = param };
            string val = EspfClientProcessor.Send(IP, Port, CommProcType, request);
            return val;
        }


        /// <summary>
        /// Ajouter ou supprimer le device au monitoring de DPDS
        /// </summary>
        public static string AddRemoveDevice(string device, bool needAdd)
        {
            string id = "SUPERVISION25";
            var param = new EspfParamsSupervision { device = device };
            // With needAdd true the device is added to monitoring; with false it is removed. No
            // argument check is made here.
            var request = new EspfSupervision { method = needAdd ? "SUPERVISION.AddDevice" : "SUPERVISION.RemoveDevice", id = id, parameters = param };
            string val = EspfClientProcessor.Send(IP, Port, CommProcType, request);
            return val;
        }


        /// <summary>
        /// Envoi une requete CMD
        /// </summary>
        public static string SendCommand(string device, string cmd, string timeout)
        {
            string id = "CMD42";
            // The timeout is forwarded as text without being parsed or checked.
            var param = new EspfParamsCmd { command = cmd, device = device, timeout = timeout };
            var request = new EspfCmd { method = "CMD.SendCommand", id = id, parameters = param };
            string val = EspfClientProcessor.Send(IP, Port, CommProcType, request);
            return val;
        }

        /// <summary>
        /// Envoi une requete CMD
        /// </summary>
        public static string GetStatus(string device)
        {
            string id = "CMD54";
            // Only device is set, so command and timeout stay null in the request.
            var param = new EspfParamsCmd { device = device };
            var request = new EspfCmd { method = "CMD.GetStatus", id = id, parameters = param };
            string val = EspfClientProcessor.Send(IP, Port, CommProcType, request);
            return val;
        }
        
        #region util

        /// <summary>
        /// Reads the stream to its end into a byte array of exactly the bytes read. The buffer
        /// starts at initialLength bytes, or 32768 when that is below 1, and doubles each time it
        /// fills.
        /// </summary>
        public static byte[] ReadFully(Stream stream, int initialLength)
        {
            // If we've been passed an unhelpful initial length, just
            // use 32K.
            if (initialLength < 1)
            {
                initialLength = 32768;
            }

            byte[] buffer = new byte[initialLength];
            int read = 0;

            int chunk;
            // Each Read fills only the free tail of the buffer, after the bytes already held.
            while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += chunk;

                // If we've reached the end of our buffer, check to see if there's
                // any more information
                if (read == buffer.Length)
                {
                    // When the buffer is full, one extra byte is read to tell a true end from more
                    // data. With initialLength 4 and a 5-byte stream, the fifth byte lands in an
                    // 8-byte buffer and read becomes 5.
                    int nextByte = stream.ReadByte();

                    // End of stream? If so, we're done
                    if (nextByte == -1)
                    {
                        // The stream ended exactly at the buffer size, so the full buffer is
                        // already the right length.
                        return buffer;
                    }

                    // Nope. Resize the buffer, put in the byte we've just
                    // read, and continue
                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    newBuffer[read] = (byte)nextByte;
                    buffer = newBuffer;
                    read++;
                }
            }
            // Buffer is now too big. Shrink it.
            byte[] ret = new byte[read];
            // Continuing the 5-byte example, the 8-byte buffer is cut to a 5-byte result.
            Array.Copy(buffer, ret, read);
            return ret;
        }

        /// <summary>
        /// Extension method that returns null or empty input unchanged and strings no longer than
        /// maxLength as they are. A negative maxLength makes Substring throw.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        #endregion
    }
}
