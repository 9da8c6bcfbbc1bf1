/*
 * Tests the BusinessHelper client, which sends JSON-RPC requests and returns the answer or the
 * error message as text, against a DpdsStandIn server. It also tests the local helpers ReadFully,
 * Truncate and RandomString. xunit builds a new class instance per test, so each test gets a fresh
 * server with no devices; the constructor points BusinessHelper's static address at it, and
 * Dispose stops it. Tests that need another peer or a stopped service change Port or stop the
 * server themselves, and the next constructor restores both.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ClientRuntime;
using ClientRuntime.EspfRequest;
using Dpds;
using Xunit;

namespace Tests
{
    /// <summary>
    /// BusinessHelper against the DPDS stand-in, started in-process on a free loopback port for
    /// each test. BusinessHelper.IP and Port are static, so every test using them stays in this
    /// class, whose tests xunit runs one at a time.
    /// </summary>
    public sealed class ClientRuntimeBusinessHelperTests : IDisposable
    {
        const string Printer = "P1";
        readonly DpdsStandIn server = DpdsStandIn.Start(0);

        public ClientRuntimeBusinessHelperTests()
        {
            BusinessHelper.IP = "127.0.0.1";
            BusinessHelper.Port = server.Port.ToString();
            BusinessHelper.CommType = "TCP";
        }

        public void Dispose() => server.Stop();

        [Fact]
        public void SendEchoReturnsTheData() => Assert.Equal("hello \"json\" é", BusinessHelper.SendEcho("hello \"json\" é"));

        [Fact]
        public void SendEchoReadsAnAnswerSentInTwoParts()
        {
            // A bare listener on a free port replaces the server for this test. It reads the
            // request once, then sends the answer in two writes 200 ms apart, so SendEcho passes
            // only if it keeps reading until the JSON is complete.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task service = Task.Run(() =>
            {
                using TcpClient client = listener.AcceptTcpClient();
                NetworkStream stream = client.GetStream();
                stream.Read(new byte[4096]);
                stream.Write("{\"jsonrpc\":\"2.0\",\"result\":\"hel"u8);
                Thread.Sleep(200);
                stream.Write("lo\",\"id\":\"1\"}"u8);
            });
            BusinessHelper.Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            Assert.Equal("hello", BusinessHelper.SendEcho("hello"));
            service.Wait();
            listener.Stop();
        }

        [Fact]
        public void AddRemoveDeviceAddsThenRemoves()
        {
            Assert.Equal("added P1", BusinessHelper.AddRemoveDevice(Printer, true));
            Assert.Equal("removed P1", BusinessHelper.AddRemoveDevice(Printer, false));
        }

        [Fact]
        public void GetSupervisedPrinterListsTheAddedDevices()
        {
            BusinessHelper.AddRemoveDevice("P2", true);
            BusinessHelper.AddRemoveDevice(Printer, true);
            // P2 is added before P1, yet the list is expected as P1, P2: sorted order, not
            // insertion order.
            Assert.Equal(new[] { "P1", "P2" }, BusinessHelper.GetSupervisedPrinter("model", "ALL"));
        }

        [Fact]
        public void PrinterGetStateIsReadyOnceAdded()
        {
            BusinessHelper.AddRemoveDevice(Printer, true);
            Assert.Equal("READY", BusinessHelper.PrinterGetState(Printer));
        }

        [Fact]
        public void PrinterGetEventReturnsTheEventSet()
        {
            BusinessHelper.AddRemoveDevice(Printer, true);
            Assert.Equal("NONE", BusinessHelper.PrinterGetEvent(Printer));
            Assert.Equal("event PAUSE set on P1", BusinessHelper.PrinterSetEvent("PAUSE", Printer));
            Assert.Equal("PAUSE", BusinessHelper.PrinterGetEvent(Printer));
        }

        [Fact]
        public void SendCommandMakesTheDeviceBusy()
        {
            BusinessHelper.AddRemoveDevice(Printer, true);
            // Right after SendCommand the device is BUSY, and the timeout argument shows up in the
            // reply text.
            Assert.Equal("CLEAN sent to P1 (timeout 30)", BusinessHelper.SendCommand(Printer, "CLEAN", "30"));
            Assert.Equal("BUSY", BusinessHelper.PrinterGetState(Printer));
        }

        [Fact]
        public void GetStatusReportsTheLastCommandDone()
        {
            BusinessHelper.AddRemoveDevice(Printer, true);
            Assert.Equal("no command", BusinessHelper.GetStatus(Printer));
            // A null timeout is accepted. Once GetStatus reports the command done, the state is
            // READY again, unlike just after the send.
            BusinessHelper.SendCommand(Printer, "CLEAN", null);
            Assert.Equal("CLEAN done", BusinessHelper.GetStatus(Printer));
            Assert.Equal("READY", BusinessHelper.PrinterGetState(Printer));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void EmptyPrinterThrowsBeforeSending(int call)
        {
            Action[] calls =
            {
                () => BusinessHelper.PrinterGetState(""),
                () => BusinessHelper.PrinterGetEvent(""),
                () => BusinessHelper.PrinterSetEvent("PAUSE", ""),
            };
            // LastRequest is cleared first so the final check proves the empty name threw before
            // any request was recorded.
            EspfClientProcessor.LastRequest = "";
            Assert.Throws<NullReferenceException>(calls[call]);
            Assert.Equal("", EspfClientProcessor.LastRequest);
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("model", true)]
        public void GetSupervisedPrinterAnswersNullOnFailure(string model, bool serviceDown)
        {
            // Two ways to fail are covered: an empty model with the service up, and a valid call
            // with the server stopped. Both come back as null rather than as an exception.
            if (serviceDown)
                server.Stop();
            Assert.Null(BusinessHelper.GetSupervisedPrinter(model, "ALL"));
        }

        [Fact]
        public void ErrorResponseReturnsTheErrorMessage()
        {
            // Error replies are returned as their message: an unknown device through a helper, and
            // an unknown method through EspfClientProcessor.Send with a hand-built request.
            Assert.Equal("unknown device: NOPE", BusinessHelper.PrinterGetState("NOPE"));
            var unknown = new EspfEcho { method = "ECHO.Nope", id = "1", parameters = new EspfParamsEcho() };
            Assert.Equal("unknown method: ECHO.Nope", EspfClientProcessor.Send(BusinessHelper.IP, BusinessHelper.Port, EspfCommunicationPocessType.TCP, unknown));
        }
    }

    /// <summary>
    /// The client's local helpers, which need no service.
    /// </summary>
    public sealed class ClientRuntimeUtilTests
    {
        [Theory]
        [InlineData(100, 16)] // grows 16 -> 128, then trimmed
        [InlineData(16, 16)]  // exact fit: the probe byte finds the end, buffer returned as is
        [InlineData(10, 0)]   // below 1: starts at 32768
        public void ReadFullyReadsTheWholeStream(int length, int initialLength)
        {
            // The data runs 0, 1, 2 and on, so a missing, repeated or shifted byte fails the
            // comparison.
            byte[] data = Enumerable.Range(0, length).Select(i => (byte)i).ToArray();
            Assert.Equal(data, BusinessHelper.ReadFully(new MemoryStream(data), initialLength));
        }

        /// <summary>
        /// Truncate is called as an extension on a null string and returns null; a string of
        /// exactly maxLength comes back whole.
        /// </summary>
        [Theory]
        [InlineData(null, 3, null)]
        [InlineData("abcdef", 3, "abc")]
        [InlineData("abc", 3, "abc")]
        public void TruncateCutsOnlyLongerStrings(string value, int maxLength, string expected) => Assert.Equal(expected, value.Truncate(maxLength));

        [Fact]
        public void RandomStringIsPrintableAscii()
        {
            string s = EspfClientProcessor.RandomString(2000);
            Assert.Equal(2000, s.Length);
            // Every character lies between space and '}', both included.
            Assert.All(s, c => Assert.InRange(c, ' ', '}'));
        }
    }
}
