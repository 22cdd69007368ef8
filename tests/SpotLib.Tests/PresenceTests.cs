using System.Collections.Generic;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class PresenceTests
    {
        const string Create = "['presence','create',{'item_code':'000010a0','item_codetype':'smarttag','time_started':'2017-08-03T10:00:00Z','time_last':'2017-08-03T10:00:01Z','proximity':'near','hold_delay_s':3}]";

        [Fact]
        public void StatusWithoutOnlineLeavesTheWorkerRunning()
        {
            using (var device = new Device(18085))
            {
                device.Post("['spot','update',{'reader_status':'ok','battery_voltage':'3.93'}]", Create);
                Assert.Equal("000010a0", device.Next<PresenceEvent>().Presence.Item.Code);
            }
        }
    }
}
