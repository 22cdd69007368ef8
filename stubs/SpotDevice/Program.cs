// SpotDevice: a stand-in for a Spot device, which these machines lack. It knows the framing and the
// two transports, not the messages: it sends the lines of its standard input, one each half second,
// and prints what it receives.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SpotDevice
{
    class Program
    {
        static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

        /// <summary>
        /// SpotDevice URL: posts to an API in server mode, such as http://127.0.0.1:8080/api/spots/23.
        /// SpotDevice PORT: listens on 127.0.0.1:PORT for an API in client mode.
        /// </summary>
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: SpotDevice URL | SpotDevice PORT");
                return 2;
            }
            new Thread(() => { string line; while ((line = Console.ReadLine()) != null) Lines.Enqueue(line); }) { IsBackground = true }.Start();
            if (int.TryParse(args[0], out port))
                Listen(port);
            else
                Post(args[0]);
            return 0;
        }

        /// <summary>The next input line followed by a blank line, or the blank line alone (keep-alive).</summary>
        static string NextMessage()
        {
            string line;
            return Lines.TryDequeue(out line) && line.Trim().Length > 0 ? line + "\n\n" : "\n\n";
        }

        static void Print(string received)
        {
            foreach (string message in received.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
                Console.WriteLine("<< " + message);
        }

        static void Post(string url)
        {
            while (true)
            {
                string message = NextMessage();
                try
                {
                    using (var client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "text/x-dalreren-events";
                        Print(client.UploadString(url, message == "\n\n" ? "" : message));
                    }
                }
                catch (WebException e)
                {
                    Console.Error.WriteLine(e.Message);
                }
                Thread.Sleep(500);
            }
        }

        static void Listen(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Console.Error.WriteLine("connected");
                    NetworkStream stream = client.GetStream();
                    new Thread(() => Read(stream)) { IsBackground = true }.Start();
                    try
                    {
                        while (true)
                        {
                            byte[] data = Encoding.ASCII.GetBytes(NextMessage());
                            stream.Write(data, 0, data.Length);
                            Thread.Sleep(500);
                        }
                    }
                    catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
                    {
                        Console.Error.WriteLine("disconnected");
                    }
                }
            }
        }

        static void Read(NetworkStream stream)
        {
            var buffer = new byte[4096];
            string received = "";
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    received += Encoding.ASCII.GetString(buffer, 0, count);
                    int end = received.LastIndexOf("\n\n");
                    if (end >= 0)
                    {
                        Print(received.Substring(0, end));
                        received = received.Substring(end + 2);
                    }
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException)
            {
            }
        }
    }
}
