using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.IO.Pipes;
using ClientRuntime.EspfRequest;

namespace ClientRuntime
{
    /// <summary>
    /// Processus de communication entre client runtime et dpds
    /// </summary>
    public static class EspfClientProcessor
    {
        /// <summary>
        /// Hold the last request and answer text for inspection. They are shared static state, so
        /// concurrent calls overwrite each other.
        /// </summary>
        public static string LastRequest = "";
        public static string LastAnswer = "";
             
        static Random random = new Random((int)DateTime.Now.Ticks);

        /// <summary>
        /// Envoi de requetes
        /// </summary>
        public static string Send(string ip, string port, EspfCommunicationPocessType ctype, object obj)
        {       
            // SERIALISATION
            try
            {
                LastRequest = SerializationTools.jsonSerialize(obj, obj.GetType());
                // The DTOs use a field named "parameters" and the JSON-RPC member is "params". Only
                // the quoted member name followed by its colon is renamed; inside a string value
                // the quotes are escaped, so user data stays as it is.
                LastRequest = LastRequest.Replace("\"parameters\":", "\"params\":");                
            }
            catch (Exception ex)
            {
                // The cast assumes obj derives from EspfRequest; any other type throws
                // InvalidCastException here instead.
                throw new Exception("Serialisation Error(Server Side) : " + ex.Message + "\r\n obj:>" + ((ClientRuntime.EspfRequest.EspfRequest)obj).method);
            }
            // Transport methods return an empty string on failure, which then fails
            // deserialization below with the empty answer shown.
            LastAnswer = SendRequest(ctype, ip, port, LastRequest);
            EspfResponse response = new EspfResponse();
            // DESERIALISATION
            try
            {                
                response = (EspfResponse)SerializationTools.jsonDeserialize(LastAnswer, typeof(EspfResponse));                
            }
            catch (Exception ex)
            {
                throw new Exception("Serialisation Error : " + ex.Message + "\r\n answer:>" + LastAnswer + "<\r\n");
            }

            // A response with neither result nor error throws a NullReferenceException here.
            if (response.result == null)
            {
                return response.error.message;
            }
            else
            {                
                return response.result;
            }            
        }

        /// <summary>
        /// Envoi de requête vers dpds selon la communication
        /// </summary>
        public static string SendRequest(EspfCommunicationPocessType ctype, string ip, string port, string request)
        {
            // Repeats the rename so that callers of SendRequest with raw serialized text also get
            // "params".
            request = request.Replace("\"parameters\":", "\"params\":");
            switch (ctype)
            { 
                case EspfCommunicationPocessType.TCP:            
                    return SendRequestTcp(ip, port, request);

                case EspfCommunicationPocessType.PIPE:
                    return SendRequestPipe(ip, port, request);

                default:
                    throw new Exception("Unknown Serialization Process");
            }
        }

        /// <summary>
        /// Envoi de requête
        /// </summary>
        public static string SendRequestTcp(string ip, string port, string request)
        {            
            // The port string must parse as an integer, and the connection opens before the try,
            // so connect failures propagate to the caller.
            var client = new TcpClient(ip, int.Parse(port));
            string val = string.Empty;
            try
            {
                var stream = client.GetStream();

                var data = System.Text.Encoding.UTF8.GetBytes(request);
                stream.Write(data, 0, data.Length);
                stream.Flush();

                // Buffer to store the response bytes.
                var answer = new Byte[1024];

                // Read the first batch of the TcpServer response bytes.
                int bytes = 0;
                
                bool tested = false;
                // Reads at least once, then keeps reading while data is already buffered, or while
                // the answer is not yet a whole JSON value and the connection is still open, so a
                // reply sent in several parts is read whole however long the pause between them.
                while (stream.DataAvailable || !tested || ((bytes > 0) && !IsCompleteJson(val)))
                {
                    // A read can split a multibyte UTF-8 character across chunks, and each chunk
                    // is decoded separately.
                    bytes = stream.Read(answer, 0, answer.Length);
                    val += System.Text.Encoding.UTF8.GetString(answer, 0, bytes);
                    tested = true;
                    System.Threading.Thread.Sleep(10);
                }                
                stream.Close();
            }
            catch (Exception)
            {                
            }
            finally
            {
                client.Close();
            }
            return val;
        }

        /// <summary>
        /// Envoi de requête
        /// </summary>
        public static string SendRequestPipe(string ip, string port, string request)
        {           
            string val = string.Empty;
            // Here ip is the pipe server name and port is the pipe name.
            var client = new NamedPipeClientStream(ip, port, PipeDirection.InOut);
            try
            {                
                // Waits at most 1000 ms; a timeout lands in the catch and yields an empty answer.
                client.Connect(1000);
                // Message mode must be set after connecting; IsMessageComplete then marks the end
                // of the reply.
                client.ReadMode = PipeTransmissionMode.Message;
                if (client.IsConnected)
                {
                    var data = System.Text.Encoding.UTF8.GetBytes(request);
                    client.Write(data, 0, data.Length);

                    int bytes = 0;
                    var answer = new Byte[1024];
                    do
                    {
                        bytes = client.Read(answer, 0, answer.Length);
                        val += System.Text.Encoding.UTF8.GetString(answer, 0, bytes);
                    }
                    while (!client.IsMessageComplete);
                }
            }
            catch (Exception)
            {                
            }            
            finally
            {
                client.Close();
                client.Dispose();
            }
            return val;
        }

        /// <summary>
        /// Tells whether the text is a whole JSON value, or text that more bytes cannot make one.
        /// </summary>
        static bool IsCompleteJson(string text)
        {
            var reader = new System.Text.Json.Utf8JsonReader(System.Text.Encoding.UTF8.GetBytes(text), false, default);
            try
            {
                while (reader.Read())
                {
                    if ((reader.CurrentDepth == 0) && (reader.TokenType != System.Text.Json.JsonTokenType.StartObject) && (reader.TokenType != System.Text.Json.JsonTokenType.StartArray))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (System.Text.Json.JsonException)
            {
                return true;
            }
        }

        /// <summary>
        /// Génère une chaine aléatoire (en local)
        /// </summary>
        /// <param name="size">longueur de la chaine</param>
        public static string RandomString(int size)
        {
            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < size; i++)
            {
                // The result falls in 32..125, which are printable ASCII characters.
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(94 * random.NextDouble() + 32)));
                builder.Append(ch);
            }
            return builder.ToString();
        }
    }
}
