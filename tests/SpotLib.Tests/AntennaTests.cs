/*
 * Checks that a Spot's antenna states are read from its create and config messages, and that the
 * antenna setters change the disable mask sent to it. Each test brings Spot 23 online with
 * Device.Connect and reads the three antennas through States.
 */
using System.Collections.Generic;
using System.Linq;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class AntennaTests
    {
        /// <summary>
        /// Reads antennas 1 to 3 of Spot 23, in their connected or enabled state as asked, and
        /// asserts that every read succeeds.
        /// </summary>
        static bool[] States(Device device, bool connected)
        {
            return new uint[] { 1, 2, 3 }.Select(number =>
            {
                bool state;
                Assert.True(connected ? device.Api.GetRfidAntennaConnectedState(23, number, out state) : device.Api.GetRfidAntennaEnabledState(23, number, out state));
                return state;
            }).ToArray();
        }

        [Fact]
        public void SpotStateIsReadBackFromItsCreateAndConfig()
        {
            using (var device = new Device(18086))
            {
                device.Connect();
                string version;
                Assert.True(device.Api.GetFirmwareVersion(23, out version));
                Assert.Equal("1.2.3", version);
                List<Antenna> antennas;
                Assert.True(device.Api.GetRfidAntennaList(23, out antennas));
                Assert.Equal(new uint[] { 1, 2, 3 }, antennas.Select(a => a.Number));
                // Only the second rfid_swr value, 50, is above max_antenna_swr 30, and only
                // antenna 2 is expected not connected.
                Assert.Equal(new[] { true, false, true }, States(device, true));
                // The config's disable mask 4 is binary 100, so antenna 3 alone is disabled.
                Assert.Equal(new[] { true, true, false }, States(device, false));
                uint mask;
                Assert.True(device.Api.GetRfidAntennaDisableMask(23, out mask));
                Assert.Equal(4u, mask);
            }
        }

        [Fact]
        public void AntennasAreTurnedOnAndOffInTheConfigUpdate()
        {
            using (var device = new Device(18096))
            {
                device.Connect();
                Assert.True(device.Api.SetRfidAntennaEnabledState(23, 3, true));
                Assert.True(device.Api.SetRfidAntennaEnabledState(23, 1, false));
                // Disabling antenna 1 a second time changes nothing and returns false.
                Assert.False(device.Api.SetRfidAntennaEnabledState(23, 1, false));
                Assert.Equal(new[] { false, true, true }, States(device, false));
                // Enabling antenna 3 clears the bit worth 4 and disabling antenna 1 sets the bit
                // worth 1, so the mask sent is 1.
                device.Receive("'antenna_disable_mask':1,");

                Assert.True(device.Api.SetRfidAntennaDisableMask(23, 6));
                // Mask 6 is binary 110: antennas 2 and 3 are disabled and antenna 1 is enabled.
                Assert.Equal(new[] { true, false, false }, States(device, false));
                device.Receive("'antenna_disable_mask':6,");
            }
        }
    }
}
