/*
 * Checks that an item update posted after a presence raises an ItemEvent carrying the item's
 * nested extended data and its presence count.
 */
using System.Collections.Generic;
using System.Linq;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class ItemTests
    {
        [Fact]
        public void ItemUpdateCarriesExtendedDataAndPresenceCount()
        {
            using (var device = new Device(18081))
            {
                device.Post(Device.PresenceCreate,
                    "['item','updated',{'item_code':'000010a0','item_codetype':'smarttag','uwb_devices':{'dev_id_1':{'distance':{'value':123,'units':'cm'}}}}]");

                var e = device.Next<ItemEvent>();
                Assert.Equal(23, e.SpotId);
                Assert.Equal("000010a0", e.Item.Code);
                Assert.Equal(ItemCodeType.Smarttag, e.Item.CodeType);
                // ExtendedData is indexed key by key down the posted JSON, here reaching the
                // distance value 123.
                Assert.Equal(123, (int)e.Item.ExtendedData["uwb_devices"]["dev_id_1"]["distance"]["value"]);
                Assert.Equal(1u, e.PresencesCount);

                Dictionary<int, Presence> presences;
                device.Api.GetPresences(23, out presences);
                // The set lookup passes only if the event's item equals the item of a stored
                // presence.
                Assert.Contains(e.Item, new HashSet<Item>(presences.Values.Select(p => p.Item)));
            }
        }
    }
}
