/*
 * Serves an HTTP endpoint under /api/spots/ on the given port, where spots poll by POSTing their
 * events to /api/spots/{id}. Each request body is handed to the parser, which adds decoded
 * messages to the received queue. All messages waiting in the outgoing queue are then sorted into
 * per-spot lists. The oldest message for the polling spot is returned as the reply body.
 * doWorkLoop owns the listener and waits for requests, while GetContext and HandleActualRequest
 * run on callback threads. The per-spot lists are shared between those threads under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Collections.Concurrent;

namespace SpotLib
{
    internal class SpotComTcpServer : ThreadBase
    {
        int _listenerPort;
        SpotProtocolParser _parser;
        ConcurrentQueue<SpotMessage> _messageQueue;
        /// <summary>
        /// Outgoing messages sorted by SpotID, each list in queue order, waiting until their spot
        /// polls.
        /// </summary>
        Dictionary<Int32, List<SpotMessage>> _spotRequests;


        HttpListener _listener;

        public SpotComTcpServer(ref ConcurrentQueue<SpotMessage> receivedMessageQueue, ref ConcurrentQueue<SpotMessage> messageQueue, int listenerPort = 8080) : base("SpotComTcpServer")
        {
            this._listenerPort = listenerPort;

            _parser = new SpotProtocolParser(ref receivedMessageQueue);
            _messageQueue = messageQueue;
            _spotRequests = new Dictionary<int, List<SpotMessage>>();

            if (!HttpListener.IsSupported)
            {
                throw new NotSupportedException("Needs Windows XP SP2, Server 2003 or later.");
            }
        }

        protected override void exitHandler()
        {
            if (_listener != null && _listener.IsListening)
            {
                _listener.Stop();
            }
        }

        protected override void doWorkLoop()
        {
            // The + host matches requests for any host name on this port.
            string prefix = "http://+:" + _listenerPort + "/api/spots/";
            _listener = new HttpListener();
            _listener.Prefixes.Clear();
            _listener.Prefixes.Add(prefix);
            _listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;

            try
            {
                _listener.Start();

                while (_listener.IsListening && !IsStopRequested)
                {
                    // Only one accept is pending at a time; the next is started once this one
                    // completes.
                    IAsyncResult result = _listener.BeginGetContext(new AsyncCallback(GetContext), _listener);

                    // Waits in five-second slices so a stop request is noticed even when no
                    // request arrives.
                    while (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5d)))
                    {
                        if (IsStopRequested)
                        {
                            break;
                        }
                    }
                }

                if (_listener != null && _listener.IsListening)
                {
                    _listener.Stop();
                }
            }
            catch (HttpListenerException ex)
            {
                // Only the access-denied case escapes doWorkLoop, wrapped in a new exception;
                // other listener errors end this call quietly.
                if (ex.ErrorCode == 5)
                {
                    throw new Exception("Access is denied. Please grand permissions to the URL. See API constructor documentation.", ex);
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                // Mono reports a port in use this way; like the listener errors above other than
                // access denied, it is dropped and the next loop tries again.
            }
            finally
            {
                // Runs on every exit path, so each doWorkLoop call builds and releases its own
                // listener.
                _listener.Close();
            }
        }


        /// <summary>
        /// EndGetContext throws once the listener has been stopped or closed, and those requests
        /// are dropped without a reply.
        /// </summary>
        private void GetContext(IAsyncResult result)
        {
            HttpListenerContext context = null;
            HttpListener listener = (HttpListener)result.AsyncState;

            if (listener == null || IsStopRequested)
            {
                return;
            }

            try
            {
                context = listener.EndGetContext(result);
            }
            catch (InvalidOperationException)
            {
                return;
            }
            catch (HttpListenerException)
            {
                return;
            }

            if (context == null)
            {
                return;
            }

            HandleActualRequest(context);
        }

        private void HandleActualRequest(HttpListenerContext context)
        {
            int newSpotID;
            string responseString = "";
            // Replies close the connection unless an accepted POST asked to keep it alive.
            context.Response.KeepAlive = false;
            context.Response.StatusCode = (int)HttpStatusCode.OK;

            if (context.Request.HttpMethod == "GET")
            {
                responseString = string.Format("Server running normally, Time: {0}", DateTime.Now);
            }
            else if (context.Request.HttpMethod == "POST")
            {
                // The content type must match exactly, otherwise the request gets 400 with no
                // body.
                if (context.Request.ContentType != "text/x-dalreren-events")
                {
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                    context.Response.Close();
                    return;
                }

                // "/api/spots/23" splits into "", "api", "spots" and "23", so the spot ID is at
                // index 3.
                string[] urlParts = context.Request.RawUrl.Split(new Char[] { '/' }); // like /api/spots/23
                if (urlParts.Length < 4)
                {
                    context.Response.StatusCode = (int)HttpStatusCode.BadRequest;
                    context.Response.Close();
                    return;
                }

                int spotId;
                Boolean isInt = Int32.TryParse(urlParts[3], out spotId);

                // A non-numeric ID or an ID of 0 skips all processing and gets 200 with an empty
                // body.
                if (spotId != 0 && isInt)
                {
                    string requestString = null;
                    try
                    {
                        using (StreamReader reader = new StreamReader(context.Request.InputStream))
                        {
                            requestString = reader.ReadToEnd();
                        }
                    }
                    catch (HttpListenerException)
                    {
                        context.Response.Abort();
                        return;
                    }

                    if (requestString != null)
                    {
                        _parser.Decode(spotId, requestString, out newSpotID);
                        // The reply goes to the ID the body's spot create gave, if it gave another.
                        spotId = newSpotID;
                    }
                    // Requests are handled on pool threads, one beside another.
                    lock (_spotRequests)
                    {
                        // Drains the whole shared queue, not just this spot's messages; others
                        // stay in their lists until their own spot polls.
                        while (_messageQueue.Count() > 0)
                        {
                            SpotMessage m;
                            if (_messageQueue.TryDequeue(out m))
                            {
                                if (!_spotRequests.ContainsKey(m.SpotID))
                                {
                                    _spotRequests[m.SpotID] = new List<SpotMessage>();
                                }
                                _spotRequests[m.SpotID].Add(m);
                            }
                            else
                            {
                                break;
                            }
                        }
                        // At most one message goes out per request. It leaves the list only if it
                        // encodes, so a spot with several waiting messages needs as many polls.
                        if (_spotRequests.ContainsKey(spotId))
                        {
                            List<SpotMessage> ml = _spotRequests[spotId];
                            if (ml.Count > 0)
                            {
                                SpotMessage nextMessage = ml[0];
                                string msgStr;
                                if (_parser.Encode(nextMessage, out msgStr))
                                {
                                    responseString = msgStr;
                                    ml.RemoveAt(0);
                                }
                            }
                        }
                    }
                    if (context.Request.KeepAlive)
                        context.Response.KeepAlive = true;
                }
            }
            else
            {
                // Methods other than GET and POST get 405 with no body.
                context.Response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                context.Response.Close();
                return;
            }

            // When there is no message for the spot, only the status line is sent.
            if (responseString.Length > 0)
            {
                byte[] buffer = Encoding.UTF8.GetBytes(responseString);


                // The length is set up front and chunking turned off, so the reply goes out as one
                // fixed-length body.
                context.Response.ContentLength64 = buffer.Length;
                context.Response.SendChunked = false;
                context.Response.Headers.Add(HttpResponseHeader.ContentType, "text/x-dalreren-events");
                try
                {
                    context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                    context.Response.OutputStream.Flush();
                    context.Response.OutputStream.Close();
                }
                catch (HttpListenerException)
                {
                    context.Response.Abort();
                    return;
                }
            }
            context.Response.Close();
        }
    }
}
