// STAND-IN for the DPDS printer supervision service, not the real service. It speaks JSON-RPC over
// TCP on 127.0.0.1 (one request per connection), answers the methods ClientRuntime.BusinessHelper
// sends and keeps the supervised devices in memory, so the client can be run and tested without DPDS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace Dpds
{
    /// <summary>
    /// In-memory DPDS stand-in. A device is "READY" once added, "BUSY" from CMD.SendCommand until
    /// CMD.GetStatus reports the command done; it also keeps its last event and last command.
    /// Errors: -32700 parse error, -32600 invalid request, -32601 unknown method, -32602 missing or
    /// bad parameter, -32000 unknown device, -32001 device already supervised.
    /// </summary>
    public sealed class DpdsStandIn
    {
        sealed class Device { public string State = "READY", Event, Command; }

        sealed class RpcException(int code, string message) : Exception(message) { public readonly int Code = code; }

        readonly TcpListener listener;
        readonly SortedDictionary<string, Device> devices = new SortedDictionary<string, Device>(StringComparer.Ordinal);

        DpdsStandIn(TcpListener listener) { this.listener = listener; }

        /// <summary>
        /// The port listened on (the one chosen by the system when Start was given 0).
        /// </summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Listens on 127.0.0.1:port (0 picks a free port) and serves on a background thread.
        /// </summary>
        public static DpdsStandIn Start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var server = new DpdsStandIn(listener);
            new Thread(server.AcceptLoop) { IsBackground = true, Name = "DPDS stand-in" }.Start();
            return server;
        }

        /// <summary>
        /// Stops listening; later connections are refused.
        /// </summary>
        public void Stop() => listener.Stop();

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        // The client sends no terminator and waits with the connection open, so the request ends
        // where the bytes form a complete JSON value; the answer is written at once, then closed.
        void Serve(TcpClient client)
        {
            using var stream = client.GetStream();
            stream.ReadTimeout = 5000;
            var request = new MemoryStream();
            var buffer = new byte[4096];
            try
            {
                while (!IsComplete(request.ToArray()) && (stream.Read(buffer, 0, buffer.Length) is int n and > 0))
                    request.Write(buffer, 0, n);
                byte[] answer = Encoding.UTF8.GetBytes(Handle(Encoding.UTF8.GetString(request.ToArray())));
                stream.Write(answer, 0, answer.Length);
            }
            catch (IOException) { }
            client.Close();
        }

        static bool IsComplete(byte[] bytes)
        {
            var reader = new Utf8JsonReader(bytes, false, default);
            try
            {
                while (reader.Read())
                    if (reader.CurrentDepth == 0 && reader.TokenType is not (JsonTokenType.StartObject or JsonTokenType.StartArray))
                        return true;
                return false;
            }
            catch (JsonException) { return true; } // not JSON: more bytes won't help; Handle answers a parse error
        }

        /// <summary>
        /// Answers one JSON-RPC request text with the response text: a string result, or an error
        /// object {"code","message"}.
        /// </summary>
        public string Handle(string request)
        {
            object id = null;
            try
            {
                using var doc = JsonDocument.Parse(request);
                JsonElement root = doc.RootElement;
                if (root.ValueKind != JsonValueKind.Object)
                    throw new RpcException(-32600, "invalid request");
                if (root.TryGetProperty("id", out JsonElement idElement))
                    id = idElement.Clone();
                root.TryGetProperty("params", out JsonElement p);
                lock (devices)
                    return JsonSerializer.Serialize(new { jsonrpc = "2.0", result = Call(Arg(root, "method"), p), id });
            }
            catch (JsonException) { return Error(id, -32700, "parse error"); }
            catch (RpcException e) { return Error(id, e.Code, e.Message); }
        }

        static string Error(object id, int code, string message) =>
            JsonSerializer.Serialize(new { jsonrpc = "2.0", error = new { code, message }, id });

        string Call(string method, JsonElement p)
        {
            string name = Arg(p, "device"), action = Arg(p, "action"), command = Arg(p, "command"), timeout = Arg(p, "timeout");
            Device device;
            Device Known() => devices.TryGetValue(Required(p, "device"), out Device d) ? d : throw new RpcException(-32000, "unknown device: " + name);
            switch (method)
            {
                case "ECHO.Echo":
                    return Arg(p, "data") ?? "";
                case "SUPERVISION.List":
                    Required(p, "device"); // the model; the stand-in supervises one kind of device
                    return string.Join(";", devices.Keys);
                case "SUPERVISION.AddDevice":
                    if (!devices.TryAdd(Required(p, "device"), new Device()))
                        throw new RpcException(-32001, "device already supervised: " + name);
                    return "added " + name;
                case "SUPERVISION.RemoveDevice":
                    Known();
                    devices.Remove(name);
                    return "removed " + name;
                case "SUPERVISION.GetState":
                    return Known().State;
                case "SUPERVISION.GetEvent":
                    return Known().Event ?? "NONE";
                case "SUPERVISION.SetEvent":
                    Known().Event = Required(p, "action");
                    return "event " + action + " set on " + name;
                case "CMD.SendCommand":
                    if (timeout != null && (!int.TryParse(timeout, out int t) || t < 0))
                        throw new RpcException(-32602, "bad timeout: " + timeout);
                    device = Known();
                    device.Command = Required(p, "command");
                    device.State = "BUSY";
                    return command + " sent to " + name + (timeout == null ? "" : " (timeout " + timeout + ")");
                case "CMD.GetStatus":
                    device = Known();
                    device.State = "READY";
                    return device.Command == null ? "no command" : device.Command + " done";
                default:
                    throw new RpcException(-32601, "unknown method: " + method);
            }
        }

        static string Arg(JsonElement e, string member) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(member, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        static string Required(JsonElement p, string member) =>
            string.IsNullOrEmpty(Arg(p, member)) ? throw new RpcException(-32602, "missing params." + member) : Arg(p, member);
    }

    internal static class Program
    {
        /// <summary>
        /// Serves the stand-in on 127.0.0.1 at the port given as first argument until killed.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: Dpds <port>");
                return 2;
            }
            DpdsStandIn server = DpdsStandIn.Start(port);
            Console.WriteLine("DPDS stand-in (not the real service) listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
