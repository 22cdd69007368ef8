/*
 * Plays a Spot that accepts the API's own connection in client mode and exchanges JSON messages
 * ending in blank lines over raw TCP. The test walks the handshake to a connected event. It then
 * resets the socket and checks that a config update whose write failed is sent on the next
 * connection. Last, it checks that DeInit works both with a peer and without one.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class ClientModeTests
    {
        /// <summary>
        /// Reads until the text ends with a blank line or the peer closes; several messages that
        /// arrive together come back as one string.
        /// </summary>
        static string Read(NetworkStream stream)
        {
            var buffer = new byte[4096];
            string received = "";
            int count;
            while (!received.EndsWith("\n\n") && (count = stream.Read(buffer, 0, buffer.Length)) > 0)
                received += Encoding.ASCII.GetString(buffer, 0, count);
            return received;
        }

        static void Write(NetworkStream stream, string message)
        {
            // Device.Json swaps single quotes for double quotes before the blank-line terminator
            // is added.
            byte[] data = Encoding.ASCII.GetBytes(Device.Json(message) + "\n\n");
            stream.Write(data, 0, data.Length);
        }

        [Fact]
        public void ConnectsToTheSpotAndStopsConnectedOrNot()
        {
            var listener = new TcpListener(IPAddress.Loopback, 18082);
            listener.Start();
            var api = new API("127.0.0.1", 18082);
            var spotEvents = new BlockingCollection<SpotEvent>();
            api.Spot += (s, e) => spotEvents.Add((SpotEvent)e);
            api.Init();
            // Poll takes microseconds, so this waits up to 10 seconds for the API's connection
            // attempt.
            Assert.True(listener.Server.Poll(10000000, SelectMode.SelectRead));
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                // A 5000 ms timeout makes a missing reply fail the test with an IOException
                // instead of hanging it.
                stream.ReadTimeout = 5000;
                Write(stream, Device.SpotCreate);
                Assert.Equal("[\"config\", \"get\", null]\n\n", Read(stream));
                Write(stream, "['config','create'," + Device.Config + "]");
                SpotEvent online;
                Assert.True(spotEvents.TryTake(out online, 5000));
                Assert.Equal(23, online.SpotId);
                Assert.True(online.IsConnected);

                // The Spot resets the connection: the config update whose write fails goes out on the next one.
                client.LingerState = new LingerOption(true, 0);
                client.Close();
                // The setter is expected to succeed even though the socket is gone.
                Assert.True(api.SetRfidPower(23, 25));
                using (TcpClient next = listener.AcceptTcpClient())
                {
                    next.GetStream().ReadTimeout = 5000;
                    Assert.Contains("\"rfid_power_dbm\":25", Read(next.GetStream()));
                }

                api.DeInit();
                Assert.False(api.IsInit);
            }
            listener.Stop();

            // Nothing listens on 18092, so DeInit must also stop an API that never connected.
            var unconnected = new API("127.0.0.1", 18092);
            unconnected.Init();
            unconnected.DeInit();
            Assert.False(unconnected.IsInit);
        }
    }
}
