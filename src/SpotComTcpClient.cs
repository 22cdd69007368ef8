/*
 * Keeps one TCP connection to a spot server, exchanging text messages with it through two queues
 * shared with the rest of the library. Each doWorkLoop call does one step. When not connected, it
 * waits three seconds and connects. When connected, it starts an asynchronous read if data is
 * waiting, writes at most one outgoing message, and drops the connection after five seconds
 * without a completed read. ReadCallback runs on another thread and shares the connection flags,
 * the text buffer and the last-read time with the worker. It splits incoming text into bracketed
 * blocks for the parser.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Collections.Concurrent;

namespace SpotLib
{
    internal class SpotComTcpClient : ThreadBase
    {
        int _serverPort;
        string _serverAddress;

        bool _SocketInitiated;
        bool _finishedReading;
        /// <summary>
        /// Closed and replaced on every reconnect.
        /// </summary>
        TcpClient _client;
        NetworkStream _stream;
        /// <summary>
        /// Holds text received but not yet decoded, kept between reads so a block split across two
        /// reads is joined again.
        /// </summary>
        string _receivedData = "";
        /// <summary>
        /// Passed to each Decode call and replaced by the ID it returns; reset to 0 on every new
        /// connection.
        /// </summary>
        int _spotID = 0;
        /// <summary>
        /// Set on connect and after each successful read only; doWorkLoop compares it against five
        /// seconds to detect a silent or lost peer.
        /// </summary>
        DateTime _lastMessageDT;
        SpotProtocolParser _parser;

        ConcurrentQueue<SpotMessage> _messageQueue;

        /// <summary>
        /// receivedMessageQueue goes to the parser, which adds decoded incoming messages to it.
        /// messageQueue holds messages waiting to be sent to the server.
        /// </summary>
        public SpotComTcpClient(ref ConcurrentQueue<SpotMessage> receivedMessageQueue, ref ConcurrentQueue<SpotMessage> messageQueue, string serverIp, int serverPort = 23)
            : base("SpotComTcpClient")
        {
            _serverPort = serverPort;
            _serverAddress = serverIp;
            _SocketInitiated = false;
            _spotID = 0;

            _parser = new SpotProtocolParser(ref receivedMessageQueue);
            _messageQueue = messageQueue;
            // Read buffer of 4096 bytes, reused by every ReadCallback call. At most one read is
            // pending at a time, so calls never share it at once.
            myReadBuffer = new Byte[4096];
        }

        protected override void exitHandler()
        {
            if (_client != null)
            {
                _stream.Close();
                _client.Close();
                _SocketInitiated = false;
                _finishedReading = false;
            }
        }

        /// <summary>
        /// One pass of the connection state machine; _SocketInitiated chooses between the reconnect
        /// branch and the read/write branch.
        /// </summary>
        protected override void doWorkLoop()
        {

            //if the socket connection is not initiated, do this
            if (!_SocketInitiated)
            {
                if (_client != null)
                {
                    _stream.Close();
                    _client.Close();
                }

                // The pause comes before every attempt, including the first, so a failing server
                // is retried at most once every three seconds.
                Thread.Sleep(3000);

                try
                {
                    _client = new TcpClient(_serverAddress, _serverPort);

                    _stream = _client.GetStream();
                    _stream.ReadTimeout = 5000;
                    _stream.WriteTimeout = 5000;
                    // _finishedReading starts true so the first pass may begin a read.
                    _SocketInitiated = _client.Connected;
                    _finishedReading = true;
                    _receivedData = "";
                    _spotID = 0;
                    _lastMessageDT = DateTime.Now;
                }
                catch (ArgumentNullException)
                {

                }
                catch (SocketException)
                {

                }
            }
            //if the socket connection is initiated, do this
            else
            {
                if (_client.Connected)
                {
                    //if there is something to read, read it
                    if (_stream.CanRead && _finishedReading && _stream.DataAvailable)
                    {
                        // The zero-length read only hands control to ReadCallback on a pool
                        // thread; the bytes themselves are read there with myReadBuffer.
                        Byte[] emptyBuffer = new Byte[0];
                        // Cleared before the read starts and set again only by a successful
                        // callback, so no second read begins while one is pending.
                        _finishedReading = false;
                        try
                        {
                            _stream.BeginRead(emptyBuffer, 0, emptyBuffer.Length, new AsyncCallback(ReadCallback), _stream);
                        }
                        catch (System.IO.IOException)
                        {
                            _SocketInitiated = false;
                        }
                    }


                    if (_stream.CanWrite)
                    {
                        if (_messageQueue.Count() > 0)
                        {
                            SpotMessage m;
                            // The message leaves the queue once it is written, so one whose write
                            // fails goes out again on the next connection.
                            if (_messageQueue.TryPeek(out m))
                            {
                                string str;

                                if (_parser.Encode(m, out str))
                                {
                                    if (_stream.CanWrite)
                                    {

                                        // Send the message to the connected TcpServer. 
                                        Byte[] data = System.Text.Encoding.ASCII.GetBytes(str);
                                        try
                                        {
                                            _stream.Write(data, 0, data.Length);
                                            _stream.Flush();
                                            _messageQueue.TryDequeue(out m);
                                        }
                                        catch (Exception)
                                        {
                                            _SocketInitiated = false;
                                        }
                                    }
                                    else
                                    {
                                        _SocketInitiated = false;
                                    }
                                }
                            }
                            else
                            {
                                Thread.Sleep(100);
                            }
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                    else
                    {
                        _SocketInitiated = false;
                    }

                    //we didn't receive anything, so connection is probably lost
                    if (DateTime.Now - _lastMessageDT > TimeSpan.FromSeconds(5) && _SocketInitiated)
                    {
                        _SocketInitiated = false;
                        // end the loop so thread and connection can be reinitiated in the next loop.
                        return;
                    }
                }
                else
                {
                    _SocketInitiated = false;
                    return;
                }
            }
        }

        Byte[] myReadBuffer;

        /// <summary>
        /// Drains all available bytes and decodes every complete bracketed block. On an IO or
        /// disposed-stream error it clears _SocketInitiated and leaves _finishedReading false; the
        /// next reconnect resets both.
        /// </summary>
        private void ReadCallback(IAsyncResult ar)
        {

            NetworkStream stream = (NetworkStream)ar.AsyncState;
            // The stream can be closed or reset at any point here, by the peer or by a reconnect
            // or exit on the worker thread.
            try
            {
                stream.EndRead(ar);
                while (stream.DataAvailable)
                {
                    Int32 bytesRead = stream.Read(myReadBuffer, 0, myReadBuffer.Length);
                    _receivedData += System.Text.Encoding.ASCII.GetString(myReadBuffer, 0, bytesRead);


                    // Splits on blank lines. For example, "[a]\n\n[b]\n\n[c" gives "[a]", "[b]"
                    // and "[c". The first two are decoded, and "[c" is kept to be completed by the
                    // next read. A trailing separator yields an empty piece, which is dropped.
                    string[] strings = _receivedData.Split(new[] { "\n\n" }, StringSplitOptions.None);
                    _receivedData = "";
                    foreach (string s in strings)
                    {
                        if (s.StartsWith("[") && s.EndsWith("]"))
                        {
                            _parser.Decode(_spotID, s, out _spotID);
                        }
                        else if (s.Length > 0)
                        {
                            // Pieces that are not whole bracketed blocks are joined back without
                            // their separator and wait for more data.
                            _receivedData += s;
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
                _SocketInitiated = false;
                return;
            }
            catch (System.ObjectDisposedException)
            {
                _SocketInitiated = false;
                return;
            }
            _lastMessageDT = DateTime.Now;
            _finishedReading = true;
        }
    }
}
