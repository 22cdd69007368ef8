using System;
using System.Collections.Generic;
using System.Net;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class ServerModeTests
    {
        static HttpStatusCode Status(Action request)
        {
            var e = Assert.Throws<WebException>(request);
            return ((HttpWebResponse)e.Response).StatusCode;
        }

        [Fact]
        public void ServesSpotsOverHttpBetweenInitAndDeInit()
        {
            Assert.Throws<InvalidOperationException>(() => new API(18080).GetSpotCount());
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
                Assert.Equal(HttpStatusCode.BadRequest, Status(() => client.UploadString(url, "")));
                client.Headers[HttpRequestHeader.ContentType] = "text/x-dalreren-events";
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
                device.Post("['spot','create',{'spot_id':296928}]", presence.Replace("CODE", "a1"), "[1,2]", presence.Replace("CODE", "a2"));
                var first = device.Next<PresenceEvent>();
                Assert.Equal(296928, first.SpotId);
                Assert.Equal("a1", first.Presence.Item.Code);

                device.PostAs(296928, presence.Replace("CODE", "a3"));
                Assert.Equal("a3", device.Next<PresenceEvent>().Presence.Item.Code);
                Assert.Equal(new List<int> { 296928 }, device.Api.GetSpotIDs());
            }
        }
    }
}
