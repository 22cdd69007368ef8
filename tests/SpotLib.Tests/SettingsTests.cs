/*
 * Checks the settings API for Spot 23. Each setter's value must reach the Spot in a config update
 * and read back through the getters. Out-of-range values must throw ArgumentOutOfRangeException
 * before the Spot is looked up, and the Q limits must stay in order. Address checks apply only to
 * a static IP setup.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SpotLib;
using Xunit;

namespace SpotLib.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsReachTheSpotAndReadBack()
        {
            using (var device = new Device(18089))
            {
                device.Connect();
                API api = device.Api;
                Assert.True(api.SetRfidPower(23, 25));
                Assert.True(api.SetRfidRegion(23, RfidRegionType.USA));
                Assert.True(api.SetRfidChannel(23, 3));
                Assert.True(api.SetRfidMaxQ(23, 10));
                Assert.True(api.SetRfidMinQ(23, 2));
                Assert.True(api.SetRfidPeriodMs(23, 200));
                Assert.True(api.SetRfidContinuesEnabledState(23, true));
                Assert.True(api.SetRfidCodeMode(23, RfidCodeMode.CodeIsTID));
                Assert.True(api.SetRfidEnabledState(23, false));
                Assert.True(api.SetRfidFilterThreshold(23, -600));
                Assert.True(api.SetBluetoothEnabledState(23, false));
                Assert.True(api.SetBluetoothFilterThreshold(23, -700));
                Assert.True(api.SetFilterWindowSize(23, TechnologyType.Bluetooth, 30));
                Assert.True(api.SetFilterHysteresis(23, TechnologyType.Rfid, 7));
                Assert.True(api.SetProximityLevel(23, TechnologyType.Bluetooth, ProximityType.Near, -460));
                Assert.True(api.SetHoldTime(23, 60));
                Assert.True(api.SetHoldTimeAutomaticEnabledState(23, false));
                Assert.True(api.SetAntennaMaxSWR(23, 200));
                Assert.True(api.SetAntennaPresencesEnabledState(23, true));
                Assert.True(api.SetFirmwareUpdateEnabledState(23, false, 3600));
                Assert.True(api.ChangeIpSettings(23, false, "192.0.2.10", "255.255.255.0", "192.0.2.1", "192.0.2.2", "192.0.2.3"));

                // dns_secondary is the last field set, and the test expects the reply holding it
                // to carry every field below. Trim drops the trailing blank line, and element 2 of
                // the message array is the config object.
                var config = JArray.Parse(device.Receive("'dns_secondary':'192.0.2.3'").Trim())[2];
                // Enums go out as numbers, USA as 2 and CodeIsTID as 2. The Bluetooth switch lands
                // in bt_beacon_recv, and the firmware update setting lands in dashboard_reconnect
                // and dashboard_period_s.
                var expected = new Dictionary<string, object> {
                    { "rfid_power_dbm", 25 }, { "rfid_region", 2 }, { "rfid_channel", 3 }, { "rfid_max_q", 10 }, { "rfid_min_q", 2 },
                    { "rfid_period_ms", 200 }, { "rfid_continues", true }, { "rfid_code_mode", 2 }, { "rfid_enable", false },
                    { "rfid_threshold", -600 }, { "bt_beacon_recv", false }, { "bt_threshold", -700 }, { "bt_max_window_size", 30 },
                    { "rfid_hysteresis", 7 }, { "bt_near", -460 }, { "fixed_hold_delay_s", 60 }, { "auto_hold_delay", false },
                    { "max_antenna_swr", 200 }, { "ant_presence", true }, { "dashboard_reconnect", false }, { "dashboard_period_s", 3600 },
                    { "use_dhcp", false }, { "ip", "192.0.2.10" }, { "subnet", "255.255.255.0" }, { "gateway", "192.0.2.1" }, { "dns_primary", "192.0.2.2" } };
                foreach (var field in expected)
                    Assert.True(JToken.DeepEquals(JToken.FromObject(field.Value), config[field.Key]), field.Key);

                uint power, minQ, timeSec;
                int level;
                bool auto;
                string ip;
                // Each getter returns the value just set.
                Assert.True(api.GetRfidPower(23, out power) && power == 25);
                Assert.True(api.GetRfidMinQ(23, out minQ) && minQ == 2);
                Assert.True(api.GetProximityLevel(23, TechnologyType.Bluetooth, ProximityType.Near, out level) && level == -460);
                Assert.True(api.GetHoldTime(23, out timeSec, out auto) && timeSec == 60 && !auto);
                Assert.True(api.GetIpAddress(23, out ip) && ip == "192.0.2.10");

                // Spot 99 is unknown, so valid calls on it return false rather than throw.
                Assert.False(api.SetRfidPower(99, 25));
                Assert.False(api.GetRfidPower(99, out power));
            }
        }

        [Fact]
        public void SettersCheckTheirRangesAndTheQOrder()
        {
            using (var device = new Device(18099))
            {
                API api = device.Api;
                // Each call passes a value the setter must reject, mostly in pairs below and above
                // a range, such as 49 and 3001 for the period or 4 and 31 for the power. Spot 99
                // is unknown, so the range check must come before the Spot lookup.
                var outside = new List<Func<bool>> {
                    () => api.SetFirmwareUpdateEnabledState(99, true, 59), () => api.SetFirmwareUpdateEnabledState(99, true, 172801),
                    () => api.SetBluetoothFilterThreshold(99, -901), () => api.SetBluetoothFilterThreshold(99, -299),
                    () => api.SetRfidFilterThreshold(99, -901), () => api.SetRfidFilterThreshold(99, -299),
                    () => api.SetRfidPeriodMs(99, 49), () => api.SetRfidPeriodMs(99, 3001),
                    () => api.SetRfidPower(99, 4), () => api.SetRfidPower(99, 31),
                    () => api.SetRfidMinQ(99, 14), () => api.SetRfidMaxQ(99, 14),
                    () => api.SetRfidChannel(99, 0), () => api.SetRfidChannel(99, 5),
                    () => api.SetFilterWindowSize(99, TechnologyType.Rfid, 0), () => api.SetFilterWindowSize(99, TechnologyType.Rfid, 101),
                    () => api.SetFilterHysteresis(99, TechnologyType.Rfid, 101),
                    () => api.SetProximityLevel(99, TechnologyType.Rfid, ProximityType.Near, -801), () => api.SetProximityLevel(99, TechnologyType.Rfid, ProximityType.Near, -299),
                    () => api.SetHoldTime(99, 0), () => api.SetHoldTime(99, 3601),
                    () => api.SetAntennaMaxSWR(99, 4001),
                    () => api.SetRfidAntennaEnabledState(99, 0, true), () => api.SetRfidAntennaEnabledState(99, 26, true) };
                foreach (var set in outside)
                    Assert.Throws<ArgumentOutOfRangeException>(() => set());

                device.Post();
                // Retried until the empty post has registered Spot 23; max Q is then 4.
                Assert.True(Device.Until(() => api.SetRfidMaxQ(23, 4)));
                // Min Q 5 would exceed max Q 4.
                Assert.Throws<ArgumentOutOfRangeException>(() => api.SetRfidMinQ(23, 5));
                Assert.True(api.SetRfidMinQ(23, 3));
                // Max Q 2 would fall below min Q 3.
                Assert.Throws<ArgumentOutOfRangeException>(() => api.SetRfidMaxQ(23, 2));
            }
        }

        [Fact]
        public void ChangeIpSettingsChecksStaticAddressesOnly()
        {
            using (var device = new Device(18109))
            {
                API api = device.Api;
                // The gateway has only three parts, and the exception names the parameter.
                var e = Assert.Throws<ArgumentOutOfRangeException>(() => api.ChangeIpSettings(99, false, "192.0.2.10", "255.255.255.0", "192.0.2", "192.0.2.2", "192.0.2.3"));
                Assert.Equal("gateway", e.ParamName);
                // 256 is out of range for an octet of the secondary DNS.
                Assert.Equal("dnsSecondary", Assert.Throws<ArgumentOutOfRangeException>(() => api.ChangeIpSettings(99, false, "192.0.2.10", "255.255.255.0", "192.0.2.1", "192.0.2.2", "192.0.2.256")).ParamName);

                device.Post();
                Assert.True(Device.Until(() => api.ChangeIpSettings(23, false, "192.0.2.10", "255.255.255.0", "192.0.2.1", "192.0.2.2", "192.0.2.3")));
                // The DHCP form passes no addresses, so none are checked.
                Assert.True(api.ChangeIpSettings(23, true));
                bool dhcp;
                string ip;
                Assert.True(api.GetDHCPEnabledState(23, out dhcp) && dhcp);
                // The static address set before is still read back after switching to DHCP.
                Assert.True(api.GetIpAddress(23, out ip) && ip == "192.0.2.10");
            }
        }
    }
}
