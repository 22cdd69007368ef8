/*
 * Checks how settings reach a Spot through the senses linked in its control_schema. The config
 * used here links rd to bs1.
 */
using System;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class SenseTests
    {
        [Fact]
        public void LinkedSenseCarriesTheInventoryState()
        {
            using (var device = new Device(18091))
            {
                device.Connect();
                Assert.True(device.Api.SetRfidInventoryEnabledState(23, false));
                bool state;
                Assert.True(device.Api.GetRfidInventoryEnabledState(23, out state));
                Assert.False(state);
                // The disabled inventory goes out as the value 1 on bs1.
                device.Receive("['sense', 'update', {'bs1':1}]");
            }
        }

        [Fact]
        public void NewLinkTakesAFreeSenseAndSendsItsValue()
        {
            using (var device = new Device(18101))
            {
                device.Connect();
                // The extra true asks for a link: rmm takes bs2, the first free sense, and the
                // value sent on it is the mask 5.
                Assert.True(device.Api.SetRfidAntennaDisableMask(23, 5, true));
                Assert.Contains(Device.Json("'links':{'rd':'bs1','rmm':'bs2'}"), device.Receive("['config', 'update', "));
                device.Receive("['sense', 'update', {'bs2':5}]");
            }
        }

        [Fact]
        public void NewLinkWithAllSensesTakenThrows()
        {
            using (var device = new Device(18111))
            {
                // The links now fill bs1 to bs5, so no sense is free.
                device.Connect(Device.Config.Replace("{'rd':'bs1'}", "{'rd':'bs1','a':'bs2','b':'bs3','c':'bs4','d':'bs5'}"));
                // Assert.Throws checks the exact type, so the setter must throw Exception itself
                // and not a subclass.
                Assert.Throws<Exception>(() => device.Api.SetRfidAntennaEnabledState(23, 1, false, true));
            }
        }
    }
}
