using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class RawHitTests
    {
        [Fact]
        public void HitWithoutAntennaIsSkipped()
        {
            using (var device = new Device(18087))
            {
                device.Post("['hit','create',{'code':'000010a0','type':'tag','technology':'rfid','protocol':'epcgen2','signal_strength':-150,'time':'2017-08-03T10:00:00Z'}]",
                    "['hit','create',{'code':'000010a1','type':'tag','technology':'rfid','protocol':'epcgen2','antenna':2,'signal_strength':-150,'time':'2017-08-03T10:00:00Z'}]");
                Assert.Equal("000010a1", device.Next<RawHitEvent>().Hit.Item.Code);
            }
        }
    }
}
