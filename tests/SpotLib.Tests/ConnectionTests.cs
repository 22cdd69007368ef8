/*
 * Checks a server-mode Spot's life cycle. It comes online once its spot create is answered with a
 * config request and its config arrives, and it goes offline after it stops posting. A second test
 * checks that Spot IDs are listed in ascending order.
 */
using System.Collections.Generic;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void SpotComesOnlineWithItsConfigAndGoesOfflineWhenSilent()
        {
            using (var device = new Device(18083))
            {
                device.Post("['spot','create',{'spot_id':23,'mac':'00-00-5e-00-53-01'}]");
                // The whole reply is exactly the config request.
                Assert.Equal(Device.Json("['config', 'get', null]\n\n"), device.Receive("['config', 'get', null]"));

                device.Post("['config','create'," + Device.Config + "]");
                var online = device.Next<SpotEvent>();
                Assert.Equal(23, online.SpotId);
                Assert.True(online.IsConnected);
                Assert.True(device.Api.IsConnected(23));
                Assert.Equal(new List<int> { 23 }, device.Api.GetSpotIDs());
                Assert.Equal(1, device.Api.GetSpotCount());

                device.Post(Device.PresenceCreate);
                device.Next<PresenceEvent>();

                // Nothing is posted now, and up to 12 seconds are allowed for the disconnect
                // event.
                Assert.False(device.Next<SpotEvent>(12).IsConnected);
                Assert.False(device.Api.IsConnected(23));
                Dictionary<int, Presence> presences = null;
                // The event is raised before the presences are dropped.
                Assert.True(Device.Until(() => device.Api.GetPresences(23, out presences) && presences.Count == 0));
            }
        }

        [Fact]
        public void SpotIdsComeBackAscending()
        {
            using (var device = new Device(18084))
            {
                // Empty bodies are posted as 23, 296928 and 5, and Until retries the count for up
                // to five seconds.
                device.PostAs(23);
                device.PostAs(296928);
                device.PostAs(5);
                Assert.True(Device.Until(() => device.Api.GetSpotCount() == 3));
                // The IDs are sorted whatever the posting order.
                Assert.Equal(new List<int> { 5, 23, 296928 }, device.Api.GetSpotIDs());
            }
        }
    }
}
