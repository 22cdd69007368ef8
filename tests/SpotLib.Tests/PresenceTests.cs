/*
 * Drives presences for Spot 23 through posted messages and checks the PresenceEvents raised and
 * the stored counts. Presence rewrites the shared create message into other actions, codes and
 * proximities, AntennaPresence builds per-antenna messages, and Count reads the stored number
 * back. The tests cover plain create, update and delete, antenna presences replacing plain ones,
 * and ClearPresences muting creates until a sense update. They also cover a body whose unreadable
 * parts do not stop the parts after them.
 */
using System.Collections.Generic;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class PresenceTests
    {
        const string Create = Device.PresenceCreate;

        /// <summary>
        /// Replaces the action, the item code and the proximity in the create message; for example,
        /// Presence("update", "000010a1") gives an update for 000010a1 at near.
        /// </summary>
        static string Presence(string action, string code, string proximity = "near")
        {
            return Create.Replace("create", action).Replace("000010a0", code).Replace("far", proximity);
        }

        static string AntennaPresence(string action, string code)
        {
            // Always antenna 2 at near; only the action and the item code vary.
            return "['antenna_presence','" + action + "',{'antenna':2,'item_code':'" + code + "','item_technology':'smarttag','time':'2017-08-03T10:00:00Z','proximity':'near'}]";
        }

        /// <summary>
        /// Fails the test if the presences cannot be read.
        /// </summary>
        static int Count(Device device)
        {
            Dictionary<int, Presence> presences;
            Assert.True(device.Api.GetPresences(23, out presences));
            return presences.Count;
        }

        [Fact]
        public void PresencesAreCreatedUpdatedAndDeleted()
        {
            using (var device = new Device(18085))
            {
                device.Post(Create);
                var created = device.Next<PresenceEvent>();
                Assert.Equal(PresenceEventType.Create, created.Type);
                Assert.Equal(ProximityType.Far, created.Presence.Proximity);
                Assert.Equal(1, Count(device));

                device.Post(Presence("update", "000010a0"));
                var updated = device.Next<PresenceEvent>();
                Assert.Equal(PresenceEventType.Update, updated.Type);
                Assert.Equal(ProximityType.Near, updated.Presence.Proximity);
                // The set lookup tests equality, not identity: the updated presence must equal the
                // one created.
                Assert.Contains(updated.Presence, new HashSet<Presence> { created.Presence });

                device.Post(Presence("delete", "000010a0"));
                Assert.Equal(PresenceEventType.Delete, device.Next<PresenceEvent>().Type);
                Assert.Equal(0, Count(device));

                // An update for a code with no stored presence is reported as a create.
                device.Post(Presence("update", "000010a1"));
                var createdByUpdate = device.Next<PresenceEvent>();
                Assert.Equal(PresenceEventType.Create, createdByUpdate.Type);
                Assert.Equal("000010a1", createdByUpdate.Presence.Item.Code);
            }
        }

        [Fact]
        public void AntennaPresencesReplacePlainOnes()
        {
            using (var device = new Device(18095))
            {
                // The empty body registers Spot 23, and the setter is retried until the Spot is
                // known.
                device.Post();
                Assert.True(Device.Until(() => device.Api.SetAntennaPresencesEnabledState(23, true)));
                device.Post(Create, AntennaPresence("created", "000010b0"));
                // The plain create posted first raises no event, so the first event is the antenna
                // presence.
                var created = device.Next<PresenceEvent>();
                Assert.Equal(PresenceEventType.Create, created.Type);
                Assert.Equal(PresenceType.Antenna, created.Presence.Type);
                Assert.Equal(2u, created.Presence.AntennaNumber);
                Assert.Equal("000010b0", created.Presence.Item.Code);

                device.Post(AntennaPresence("changed-proximity", "000010b0"), AntennaPresence("deleted", "000010b0"));
                Assert.Equal(PresenceEventType.Update, device.Next<PresenceEvent>().Type);
                Assert.Equal(PresenceEventType.Delete, device.Next<PresenceEvent>().Type);
                // Nothing is left after the antenna delete, the plain create included.
                Assert.Equal(0, Count(device));
            }
        }

        [Fact]
        public void ClearPresencesSendsItsSenseAndIgnoresCreatesForAWhile()
        {
            using (var device = new Device(18105))
            {
                device.Connect();
                device.Post(Create);
                device.Next<PresenceEvent>();

                Assert.True(device.Api.ClearPresences(23));
                // The count is zero as soon as ClearPresences returns.
                Assert.Equal(0, Count(device));
                // This create is expected to be ignored: the next PresenceEvent is for 000010a2.
                device.Post(Presence("create", "000010a1"));
                // The new pc link takes the free sense bs2, next to the existing rd link on bs1.
                Assert.Contains(Device.Json("'links':{'rd':'bs1','pc':'bs2'}"), device.Receive("['config', 'update', "));
                device.Receive("['sense', 'update', {'bs2':");

                device.Post(Presence("create", "000010a2"));
                Assert.Equal("000010a2", device.Next<PresenceEvent>().Presence.Item.Code);
                // Only 000010a2 is stored.
                Assert.Equal(1, Count(device));
            }
        }

        [Fact]
        public void StatusWithoutOnlineAndUnreadablePresencesLeaveTheWorkerRunning()
        {
            using (var device = new Device(18115))
            {
                // An update with its time_last removed; its delete form follows it in the body.
                string noTime = Presence("update", "000010a1").Replace(",'time_last':'2017-08-03T10:00:01Z'", "");
                device.Post("['spot','update',{'reader_status':'ok','battery_voltage':'3.93'}]", noTime, noTime.Replace("update", "delete"), Create);
                // The status update and both unreadable presences raise nothing, and the create
                // after them still gets through.
                Assert.Equal("000010a0", device.Next<PresenceEvent>().Presence.Item.Code);
            }
        }
    }
}
