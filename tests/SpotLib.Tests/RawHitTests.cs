/*
 * Checks that posted hits raise RawHitEvents with their fields mapped, and that enabling raw hits
 * sends send_hits to the Spot.
 */
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class RawHitTests
    {
        [Fact]
        public void HitsAreReportedAndTurnedOnAtTheSpot()
        {
            using (var device = new Device(18087))
            {
                device.Connect();
                device.Post("['hit','create',{'code':'000010a0','type':'tag','technology':'rfid','protocol':'epcgen2','signal_strength':-150,'time':'2017-08-03T10:00:00Z'}]",
                    "['hit','create',{'code':'000010a1','type':'tag','technology':'rfid','protocol':'epcgen2','antenna':2,'signal_strength':-150,'time':'2017-08-03T10:00:00Z'}]");
                // The first hit has no antenna and is expected to raise no event, so the first
                // RawHitEvent is for 000010a1.
                var hit = device.Next<RawHitEvent>().Hit;
                Assert.Equal("000010a1", hit.Item.Code);
                Assert.Equal(ItemCodeType.Tag, hit.Item.CodeType);
                Assert.Equal(ItemCodeProtocol.EPCGen2, hit.Item.CodeProtocol);
                Assert.Equal(ItemCodeTechnology.RFID, hit.Item.CodeTechnology);
                Assert.Equal(2u, hit.AntennaNumber);
                // RSSI is the posted signal_strength.
                Assert.Equal(-150, hit.RSSI);

                Assert.True(device.Api.SetRawHitEventsEnabledState(23, true));
                // Keep-alives are posted until a reply carries the setting.
                device.Receive("'send_hits':true");
            }
        }
    }
}
