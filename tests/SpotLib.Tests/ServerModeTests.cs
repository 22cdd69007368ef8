/*
 * Checks the HTTP side of server mode. The API answers only between Init and DeInit and rejects
 * wrong content types and methods. It routes a body's messages by the spot create inside it and
 * stops a body at its first malformed part. It also keeps trying until its port is free.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class ServerModeTests
    {
        /// <summary>
        /// Expects the request to fail with a WebException and returns the HTTP status of its
        /// response.
        /// </summary>
        static HttpStatusCode Status(Action request)
        {
            var e = Assert.Throws<WebException>(request);
            return ((HttpWebResponse)e.Response).StatusCode;
        }

        [Fact]
        public void ServesSpotsOverHttpBetweenInitAndDeInit()
        {
            // A call before Init throws InvalidOperationException, and so does a second Init.
            Assert.Throws<InvalidOperationException>(() => new API(18080).GetSpotCount());
            // Not in a using block, so Dispose can be called in the middle of the test and the API
            // checked after it.
            var device = new Device(18080);
            Assert.True(device.Api.IsInit);
            Assert.Throws<InvalidOperationException>(() => device.Api.Init());

            device.Post();
            Assert.True(Device.Until(() => device.Api.GetSpotCount() == 1));

            string url = "http://127.0.0.1:18080/api/spots/23";
            using (var client = new WebClient())
            {
                Assert.StartsWith("Server running normally", client.DownloadString(url));
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // A body sent as application/json is answered with 400.
                Assert.Equal(HttpStatusCode.BadRequest, Status(() => client.UploadString(url, "")));
                client.Headers[HttpRequestHeader.ContentType] = "text/x-dalreren-events";
                // A PUT with the right content type is answered with 405.
                Assert.Equal(HttpStatusCode.MethodNotAllowed, Status(() => client.UploadString(url, "PUT", "")));
            }

            device.Dispose();
            Assert.False(device.Api.IsInit);
            Assert.Throws<InvalidOperationException>(() => device.Api.GetSpotIDs());
        }

        [Fact]
        public void BodyFollowsTheSpotIdOfItsSpotCreateAndStopsAtAMalformedPart()
        {
            using (var device = new Device(18090))
            {
                string presence = Device.PresenceCreate.Replace("000010a0", "CODE");
                // The body is posted to 23, yet its spot create switches it to 296928. The part
                // [1,2] ends the body, so the a2 presence raises no event.
                device.Post("['spot','create',{'spot_id':296928}]", presence.Replace("CODE", "a1"), "[1,2]", presence.Replace("CODE", "a2"));
                var first = device.Next<PresenceEvent>();
                Assert.Equal(296928, first.SpotId);
                Assert.Equal("a1", first.Presence.Item.Code);
                // The reply is the next message for the ID in the body.
                Assert.Equal(Device.Json("['config', 'get', null]\n\n"), device.Post("['spot','create',{'spot_id':296928}]"));

                // Malformed JSON and a spot create without an ID are answered and stop the body too.
                Assert.Equal("", device.Post("['presence',", presence.Replace("CODE", "a2")));
                // A spot create that has no spot_id.
                Assert.Equal("", device.Post("['spot','create',null]", presence.Replace("CODE", "a2")));
                device.PostAs(296928, presence.Replace("CODE", "a3"));
                Assert.Equal("a3", device.Next<PresenceEvent>().Presence.Item.Code);
                // Only 296928 is known, though most bodies were posted to the URL for 23.
                Assert.Equal(new List<int> { 296928 }, device.Api.GetSpotIDs());
            }
        }

        [Fact]
        public void ListensOnceItsPortIsFree()
        {
            // Takes port 18100 on all interfaces so the API cannot bind it at first.
            var taken = new TcpListener(IPAddress.Any, 18100);
            taken.Start();
            var api = new API(18100);
            api.Init();
            // Its first tries meet the port taken.
            Thread.Sleep(500);
            taken.Stop();
            // Answers polls for up to five seconds, so the API must bind within that time once the
            // port is freed.
            Assert.True(Device.Answers(18100));
            api.DeInit();
        }
    }
}
