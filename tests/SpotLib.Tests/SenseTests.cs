using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class SenseTests
    {
        [Fact]
        public void NewLinkTakesAFreeSenseAndSendsItsValue()
        {
            using (var device = new Device(18091))
            {
                device.Connect();
                Assert.True(device.Api.SetRfidAntennaDisableMask(23, 5, true));
                Assert.Contains(Device.Json("'links':{'rd':'bs1','rmm':'bs2'}"), device.Receive("['config', 'update', "));
                device.Receive("['sense', 'update', {'bs2':5}]");
            }
        }
    }
}
